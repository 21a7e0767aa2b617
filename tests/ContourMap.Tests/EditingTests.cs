/*
 * Drives selection, vertex dragging and deletion, and label editing through the mouse handlers,
 * rendering between calls as a host would, and checks the line's points, path, length and labels
 * after each step.
 */
using System.Drawing;
using Xunit;
using GeometryPoint = Utilities.Geometry.Point;

namespace ContourMap.Tests
{
    /// <summary>
    /// The mouse handlers as a host calls them after a Draw; world and screen points are the same
    /// through the identity transform. Three levels keep the lines far apart.
    /// </summary>
    public class EditingTests
    {
        private static Isolines NewSparseMap()
        {
            Isolines map = MapTests.NewMap();
            map.Update();
            map.levels.CustomGetLevels(40, 100, 30);
            MapTests.Render(map).Dispose();
            return map;
        }

        /// <summary>
        /// The position of a vertex shifted by (dx, dy) in world units.
        /// </summary>
        private static GeometryPoint At(SubIsoline line, int index, double dx, double dy)
        {
            return new GeometryPoint(line[index].point.X + dx, line[index].point.Y + dy);
        }

        [Fact]
        public void LineIsSelectedAndItsVertexDraggedAndDeleted()
        {
            Isolines map = NewSparseMap();
            SubIsoline line = map.GetIsoline(70).GetSubIsoline(0);
            // A middle vertex, so both neighbours index - 1 and index + 1 exist.
            int index = line.Count / 2;
            GeometryPoint p = At(line, index, 0, 0);
            // 30 units across the line, beyond the 40-unit hit pen around its old path.
            double dx = line[index + 1].point.X - line[index - 1].point.X;
            double dy = line[index + 1].point.Y - line[index - 1].point.Y;
            double norm = System.Math.Sqrt(dx * dx + dy * dy);
            // (dx, dy) between the neighbours approximates the tangent; (-dy, dx) / norm is the
            // unit normal, scaled to 30 units.
            GeometryPoint q = At(line, index, -30 * dy / norm, 30 * dx / norm);
            // A 40-unit pen reaches 20 units on each side, so a point 30 units off the path falls
            // outside it.
            Assert.False(line.Path.IsOutlineVisible(q.ToPointF(), new Pen(Color.Black, 40)));

            // A double-click on the line selects it as a whole.
            Assert.True(map.OnMouseDoubleClick(p, p));
            Assert.Same(line, map.cur_selected_subisoline);
            MapTests.Render(map).Dispose();
            // With the line selected, a press on one of its vertices picks that vertex as the
            // control point.
            Assert.True(map.OnMouseDown(p, p));
            IsolinePoint picked = line.cur_selected_controlpoint;
            Assert.NotNull(picked);
            PointF old_vertex = picked.ToStdPoint();
            MapTests.Render(map).Dispose();
            // The dragged vertex lands exactly on the pointer position.
            Assert.True(map.OnMouseMove(q, q));
            Assert.Equal(q.X, picked.point.X);
            Assert.Equal(q.Y, picked.point.Y);
            MapTests.Render(map).Dispose();

            // A host's double-click begins with a press at the same place.
            int count = line.Count;
            Assert.True(map.OnMouseDown(q, q));
            MapTests.Render(map).Dispose();
            // A double-click on the picked vertex deletes it, shortening the line by one.
            Assert.True(map.OnMouseDoubleClick(q, q));
            Assert.Equal(count - 1, line.Count);
            Assert.DoesNotContain(picked, line);
            MapTests.Render(map).Dispose();
            // The line's path, which the hit test uses, has dropped the vertex.
            Assert.DoesNotContain(line.Path.PathPoints, v => Near(v, old_vertex) || Near(v, q.ToPointF()));
            // The deleted vertex is no longer there to drag.
            Assert.False(map.OnMouseMove(p, p));
        }

        /// <summary>
        /// Sum of the straight segments between consecutive vertices; a line of zero or one vertex
        /// gives 0.
        /// </summary>
        private static double Polyline(SubIsoline line)
        {
            double length = 0;
            for (int i = 0; i + 1 < line.Count; i++)
            {
                length += Utilities.Geometry.Lines.TwoPointDistance(line[i].point, line[i + 1].point);
            }
            return length;
        }

        [Fact]
        public void DraggedLineKeepsItsLengthCurrentAndSmoothingStartsFromTheTracedPoints()
        {
            Isolines map = NewSparseMap();
            SubIsoline line = map.GetIsoline(70).GetSubIsoline(0);
            // The cached Length must agree with the polyline to six decimal places both before and
            // after each drag.
            Assert.Equal(Polyline(line), line.Length, 6);
            GeometryPoint p = At(line, line.Count / 2, 0, 0);
            Assert.True(map.OnMouseDoubleClick(p, p));
            MapTests.Render(map).Dispose();
            Assert.True(map.OnMouseDown(p, p));
            int picked = line.cur_selected_index;
            // Remembers where tracing put the picked vertex, before any drag moves it.
            GeometryPoint traced = At(line, picked, 0, 0);
            MapTests.Render(map).Dispose();
            // 20 units down from the vertex's current position.
            GeometryPoint q = At(line, picked, 0, 20);
            Assert.True(map.OnMouseMove(q, q));
            MapTests.Render(map).Dispose();
            Assert.Equal(Polyline(line), line.Length, 6);
            // Without fills, the next Draw leaves the line marked as changed.
            map.IsFilled = false;
            MapTests.Render(map).Dispose();
            // Read again from the moved vertex, so this second drag goes another 20 units.
            q = At(line, picked, 0, 20);
            Assert.True(map.OnMouseMove(q, q));
            MapTests.Render(map).Dispose();
            Assert.Equal(Polyline(line), line.Length, 6);

            // Switching mean-value smoothing on and off again must rebuild the line from the
            // traced points, so the picked vertex is back where tracing put it and both drags are
            // gone.
            map.smoothing.SmoothingWay = Smoothing.eSmoothingWay.eMeanValue;
            MapTests.Render(map).Dispose();
            map.smoothing.SmoothingWay = Smoothing.eSmoothingWay.eNone;
            MapTests.Render(map).Dispose();
            Assert.Equal(traced.X, line[picked].point.X);
            Assert.Equal(traced.Y, line[picked].point.Y);
            // After that rebuild the selected control point is either cleared or still one of the
            // line's points.
            Assert.True(line.cur_selected_controlpoint == null || line.Contains(line.cur_selected_controlpoint));
        }

        /// <summary>
        /// Within 0.01 on both axes.
        /// </summary>
        private static bool Near(PointF a, PointF b)
        {
            return System.Math.Abs(a.X - b.X) < 0.01 && System.Math.Abs(a.Y - b.Y) < 0.01;
        }

        [Fact]
        public void LabelsAreAddedMovedDeletedAndPlacedAcrossACut()
        {
            Isolines map = NewSparseMap();
            // Labels must be both visible and editable for the double-click below to add one.
            map.link_notes.IsLinkNoteVisible = true;
            map.IsEditLinkNote = true;
            MapTests.Render(map).Dispose();
            SubIsoline line = map.GetIsoline(70).GetSubIsoline(0);
            Assert.Empty(line.LinkNoteList);

            // Half a unit off a vertex a third of the way along, close enough to hit the line; the
            // double-click adds exactly one label.
            GeometryPoint p = At(line, line.Count / 3, 0.5, 0);
            Assert.True(map.OnMouseDoubleClick(p, p));
            LinkNote note = Assert.Single(line.LinkNoteList);
            MapTests.Render(map).Dispose();

            // A press on the label selects it.
            Assert.True(map.OnMouseDown(p, p));
            Assert.Same(note, map.cur_selected_link_note);
            int target = 2 * line.Count / 3;
            GeometryPoint q = At(line, target, 0, 0);
            Assert.True(map.OnMouseMove(q, q));
            // Dragging to the vertex two thirds along attaches the label at that vertex or the one
            // before it.
            Assert.InRange(note.control_point_index, target - 1, target);
            MapTests.Render(map).Dispose();

            // A double-click on the selected label deletes it.
            Assert.True(map.OnMouseDoubleClick(q, q));
            Assert.Empty(line.LinkNoteList);

            RectangleF extent = map.GetRectangle();
            // A horizontal cut across the full width at y = 200 labels where it crosses the lines;
            // three labels are expected in all over levels 40, 70 and 100.
            Assert.True(map.AddIsolineNote(new Point(extent.Left, 200), new Point(extent.Right, 200)));
            int labels = 0;
            foreach (double elevation in new double[] { 40, 70, 100 })
            {
                Isoline isoline = map.GetIsoline(elevation);
                for (int i = 0; i < isoline.GetSubIsolineCount(); i++)
                {
                    labels += isoline.GetSubIsoline(i).LinkNoteList.Count;
                }
            }
            Assert.Equal(3, labels);
        }
    }
}
