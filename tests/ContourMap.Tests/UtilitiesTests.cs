/*
 * Unit tests for the geometry and colour helpers: segment and line intersection, scan-line
 * crossings, gradient interpolation and equality, sorting of sampling points, the length of a
 * closed line, and building and painting a selection region. Each test builds small inputs by
 * hand, with P as a shorthand for a point. Each checks exact results worked out from those
 * coordinates.
 */
using System.Drawing;
using Utilities.Color;
using Utilities.Geometry;
using Xunit;
using GeometryPoint = Utilities.Geometry.Point;

namespace ContourMap.Tests
{
    /// <summary>
    /// The geometry and colour rules that tracing, faults, editing and filling rest on.
    /// </summary>
    public class UtilitiesTests
    {
        private static GeometryPoint P(double x, double y)
        {
            return new GeometryPoint(x, y);
        }

        [Fact]
        public void SegmentsAndLinesIntersectOnlyWhereTheyMeet()
        {
            Assert.True(Lines.IsIntersect(P(0, 0), P(10, 10), P(0, 10), P(10, 0)));
            // Segments that only touch at an end point still count as intersecting.
            Assert.True(Lines.IsIntersect(P(0, 0), P(10, 0), P(10, 0), P(10, 5)));
            // The vertical segment at x = 11 lies past the end of the first segment at x = 10.
            Assert.False(Lines.IsIntersect(P(0, 0), P(10, 0), P(11, -5), P(11, 5)));
            // Collinear segments count when they overlap and not when a gap separates them, as in
            // the next assertion.
            Assert.True(Lines.IsIntersect(P(0, 0), P(10, 0), P(5, 0), P(20, 0)));
            Assert.False(Lines.IsIntersect(P(0, 0), P(10, 0), P(11, 0), P(20, 0)));

            // The line through the first pair reaches a segment the segment itself does not.
            Assert.True(Lines.IsLineIntersect(P(0, 0), P(1, 0), P(5, -1), P(5, 1)));
            // The segment from y = 1 to 2 lies wholly on one side of the line y = 0, so the line
            // does not reach it.
            Assert.False(Lines.IsLineIntersect(P(0, 0), P(1, 0), P(5, 1), P(5, 2)));
            // These are parallel, so there is no crossing and PointOfIntersect returns null.
            Assert.False(Lines.IsLineIntersect(P(0, 0), P(1, 0), P(0, 1), P(5, 1)));
            Assert.Null(Lines.PointOfIntersect(P(0, 0), P(1, 0), P(0, 1), P(5, 1)));

            // Uneven coordinates make the crossing a computed, rounded value, which
            // PointInLineSegment must still accept as lying on the segment.
            GeometryPoint cross = Lines.PointOfIntersect(P(0.1, 0.3), P(7.7, 9.1), P(0.2, 8.9), P(9.3, 0.4));
            Assert.True(Lines.PointInLineSegment(cross, P(0.1, 0.3), P(7.7, 9.1)));
            Assert.False(Lines.PointInLineSegment(P(11, 11), P(0, 0), P(10, 10)));
            Assert.False(Lines.PointInLineSegment(P(5, 5.1), P(0, 0), P(10, 10)));

            // GetValueFromLine gives opposite signs on the two sides of the line and zero on it,
            // even beyond the two points that define it.
            Assert.True(Lines.GetValueFromLine(P(0, 1), P(0, 0), P(1, 0)) * Lines.GetValueFromLine(P(0, -1), P(0, 0), P(1, 0)) < 0);
            Assert.Equal(0, Lines.GetValueFromLine(P(3, 0), P(0, 0), P(1, 0)));
        }

        [Fact]
        public void ScanLinesGiveThePositionAlongTheSegment()
        {
            double x = 0, lambda = 0;
            // Scanning at y = 5 across (0,0) to (10,20) gives lambda 5/20 = 0.25 and x = 0.25 × 10
            // = 2.5.
            Assert.True(Lines.HorizontalLineAndLine(P(0, 0), P(10, 20), 5, ref x, ref lambda));
            Assert.Equal(2.5, x);
            Assert.Equal(0.25, lambda);
            // y = 25 lies outside the segment's y range of 0 to 20, and a horizontal segment on
            // the scan line gives no single crossing.
            Assert.False(Lines.HorizontalLineAndLine(P(0, 0), P(10, 20), 25, ref x, ref lambda));
            Assert.False(Lines.HorizontalLineAndLine(P(0, 5), P(10, 5), 5, ref x, ref lambda));

            double y = 0;
            // Scanning at x = 7.5 gives lambda 7.5/10 = 0.75 and y = 0.75 × 20 = 15.
            Assert.True(Lines.VerticalLineAndLine(P(0, 0), P(10, 20), 7.5, ref y, ref lambda));
            Assert.Equal(15, y);
            Assert.Equal(0.75, lambda);
        }

        [Fact]
        public void GradientInterpolatesBetweenItsStopsAndComparesByValue()
        {
            GradientColor gradient = new GradientColor();
            gradient.Add(new InterpolationColor(Color.FromArgb(255, 0, 255, 0), 0f));
            gradient.Add(new InterpolationColor(Color.FromArgb(255, 255, 255, 0), 0.5f));
            gradient.Add(new InterpolationColor(Color.FromArgb(255, 255, 0, 0), 1f));

            Assert.Equal(Color.FromArgb(255, 0, 255, 0), gradient.InterpolateColor(0f));
            // Position 0.25 is halfway between the stops at 0 and 0.5, so red is 127.5 and is
            // expected as 128. Position 0.75 likewise gives green 128.
            Assert.Equal(Color.FromArgb(255, 128, 255, 0), gradient.InterpolateColor(0.25f));
            Assert.Equal(Color.FromArgb(255, 255, 128, 0), gradient.InterpolateColor(0.75f));
            // A position past the last stop gives the last stop's colour.
            Assert.Equal(Color.FromArgb(255, 255, 0, 0), gradient.InterpolateColor(1.5f));

            GradientColor copy = gradient.Clone();
            // The copy is a separate object, so equality here compares the stops by value, and
            // removing one stop makes the two differ.
            Assert.True(gradient.Equals(copy));
            copy.RemoveAt(1);
            Assert.False(gradient.Equals(copy));
        }

        [Fact]
        public void SamplingPointsSortByYThenX()
        {
            SamplingData data = new SamplingData();
            data.SamplingDataList.Add(new SamplingPoint(5, 2, 1));
            data.SamplingDataList.Add(new SamplingPoint(3, 1, 1));
            data.SamplingDataList.Add(new SamplingPoint(4, 2, 1));
            data.SamplingDataList.Add(new SamplingPoint(1, 2, 1));
            data.SamplingDataList.Add(new SamplingPoint(2, 3, 1));
            // Sorted by Y and then by X, the points are (3,1), (1,2), (4,2), (5,2), (2,3), which
            // gives the X order 3, 1, 4, 5, 2. The bounds are then XMin 1 and YMax 3.
            data.Sort();
            Assert.Equal(new double[] { 3, 1, 4, 5, 2 }, data.SamplingDataList.ConvertAll(p => p.X).ToArray());
            Assert.Equal(1, data.XMin);
            Assert.Equal(3, data.YMax);
        }

        [Fact]
        public void ClosedLineLengthIsItsPerimeter()
        {
            SubIsoline square = new SubIsoline();
            // With the line marked closed, the edge from the last corner back to the first counts,
            // giving 4 × 10 = 40 instead of 30.
            square.IsClosed = true;
            foreach (GeometryPoint corner in new[] { P(0, 0), P(10, 0), P(10, 10), P(0, 10) })
            {
                square.Add(new IsolinePoint(5, corner));
            }
            Assert.Equal(40, square.Length, 6);
        }

        [Fact]
        public void SelectionRegionTakesAndLosesOnlyTheShapeGivenAndIsPainted()
        {
            MarchingLine selection = new MarchingLine();
            Assert.True(selection.IsEmptyOutline());
            selection.AddRectangle(new RectangleF(0, 0, 100, 100));
            // The ellipse spans x 80 to 120 and y 40 to 60, so (85,50) is cut out of the square
            // while (20,20) is kept.
            selection.RemoveEllipse(new RectangleF(80, 40, 40, 20));
            Assert.True(selection.Region.IsVisible(20, 20));
            Assert.False(selection.Region.IsVisible(85, 50));
            // Adding the triangle neither restores the cut-out area nor fills the gap between the
            // shapes. At y = 10 the triangle covers x from 210 to 300, so (290,10) is inside it.
            selection.AddPolygon(new[] { new PointF(200, 0), new PointF(300, 0), new PointF(300, 100) });
            Assert.False(selection.Region.IsVisible(85, 50));
            Assert.False(selection.Region.IsVisible(110, 50));
            Assert.True(selection.Region.IsVisible(290, 10));

            using (Bitmap bitmap = new Bitmap(400, 200))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // Painting the region must leave at least one non-white pixel on the white bitmap.
                selection.OnPaint(g);
                Assert.True(MapTests.Count(bitmap, c => !MapTests.IsWhite(c)) > 0);
            }
        }
    }
}
