/*
 * Loads a fault line from a text file into the test map and checks that it stays hidden until its
 * switch is on, that the spline in tension marks fault edges, that isolines end on the fault, and
 * that the grid view draws with it.
 */
using System;
using System.Drawing;
using System.IO;
using Utilities.Geometry;
using Xunit;

namespace ContourMap.Tests
{
    public class FaultTests
    {
        internal static Isolines NewFaultedMap()
        {
            string file = Path.GetTempFileName();
            // Three points on one line with id 1, in the "x y id" layout.
            File.WriteAllText(file, "160 90 1\n190 200 1\n230 330 1\n");
            Isolines map = MapTests.NewMap();
            map.FaultDataTable = FaultLines.Load(file);
            return map;
        }

        [Fact]
        public void FaultFromFileGridsWithTheSplineStopsIsolinesAndIsDrawnRed()
        {
            Isolines map = NewFaultedMap();
            using (Bitmap hidden = MapTests.Render(map))
            {
                // (175, 145) lies on the fault: on the segment from (160, 90) to (190, 200), y =
                // 145 is halfway, so x = 160 + 0.5 * 30 = 175.
                Assert.NotEqual(Color.Red.ToArgb(), hidden.GetPixel(175, 145).ToArgb());
            }
            map.IsDrawFaultLines = true;
            using (Bitmap shown = MapTests.Render(map))
            {
                Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(175, 145).ToArgb());
            }

            // Only the spline in tension marks the grid edges that the fault cuts.
            Assert.Contains(map.EdgeSearchList, e => e.IsFault());
            // The fault's points as written to the file, one segment per consecutive pair.
            Utilities.Geometry.Point[] fault = { new Point(160, 90), new Point(190, 200), new Point(230, 330) };
            int stopped = 0;
            foreach (System.Collections.DictionaryEntry item in map.IsolineHashtable)
            {
                Isoline isoline = (Isoline)item.Value;
                for (int i = 0; i < isoline.GetSubIsolineCount(); i++)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    foreach (IsolinePoint end in new[] { subisoline[0], subisoline[subisoline.Count - 1] })
                    {
                        for (int k = 0; k < 2; k++)
                        {
                            // The end point's value from Lines.GetValueFromLine divided by the
                            // segment's length is taken as its distance from that segment.
                            double distance = Lines.GetValueFromLine(end.point, fault[k], fault[k + 1]) / Lines.TwoPointDistance(fault[k], fault[k + 1]);
                            // An end counts when it is within half a unit of a segment and within
                            // that segment's y range.
                            if (Math.Abs(distance) < 0.5 && end.point.Y >= fault[k].Y && end.point.Y <= fault[k + 1].Y)
                            {
                                stopped++;
                            }
                        }
                    }
                }
            }
            // More than two isoline ends must stop on the fault.
            Assert.True(stopped > 2);

            // The grid's own view draws with the fault edges on it.
            using (Bitmap grid = new Bitmap(400, 400))
            using (Graphics g = Graphics.FromImage(grid))
            {
                // Draws into a throwaway bitmap; the test expects only that drawing the grid with
                // fault edges completes.
                map.GriddingGeometrization.Draw(g, new Utilities.Transform.TransformMatrix());
            }
        }
    }
}
