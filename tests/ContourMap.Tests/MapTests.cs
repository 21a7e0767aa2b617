/*
 * Holds the shared fixtures the other test classes draw on (a 25-well table, the function that
 * produced it, a 400 x 400 render and pixel counters) and tests drawing, update errors, traced
 * isolines, interpolation, display switches, serialization and Dispose.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Utilities.Transform;
using Xunit;

// libgdiplus draws safely from one thread at a time, so the test classes do not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ContourMap.Tests
{
    public class MapTests
    {
        /// <summary>
        /// 25 wells on a slightly skewed 5 x 5 pattern from 100 to 307; the map fits a 400 x 400
        /// bitmap through the identity transform.
        /// </summary>
        internal static DataTable SamplingTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("JH", typeof(string));
            dt.Columns.Add("X", typeof(double));
            dt.Columns.Add("Y", typeof(double));
            dt.Columns.Add("Z", typeof(double));
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    // Odd rows shift 7 units right and odd columns 5 units down, so x runs 100 to
                    // 307 and y 100 to 305.
                    double x = 100 + 50 * j + 7 * (i % 2);
                    double y = 100 + 50 * i + 5 * (j % 2);
                    dt.Rows.Add("W" + (i * 5 + j), x, y, Value(x, y));
                }
            }
            return dt;
        }

        internal static double Value(double x, double y)
        {
            // A tilted plane plus a sine-cosine wave, giving the map several hills and troughs to
            // contour.
            return 10 + 0.2 * x + 0.1 * y + 20 * Math.Sin(x / 60.0) * Math.Cos(y / 70.0);
        }

        internal static Isolines NewMap()
        {
            Isolines map = new Isolines();
            map.SamplingDataTable = SamplingTable();
            return map;
        }

        internal static Bitmap Render(Isolines map)
        {
            // Each call makes a new bitmap, which the caller disposes.
            Bitmap bitmap = new Bitmap(400, 400);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // libgdiplus cannot cut label boxes out of an infinite clip, so the bitmap's bounds are set.
                g.SetClip(new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                // The identity transform makes world coordinates the bitmap's pixel coordinates.
                map.Draw(g, new TransformMatrix());
            }
            return bitmap;
        }

        /// <summary>
        /// The pixels that pass test, in the columns from from_x on.
        /// </summary>
        internal static int Count(Bitmap bitmap, Func<Color, bool> test, int from_x = 0)
        {
            int count = 0;
            for (int x = from_x; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    if (test(bitmap.GetPixel(x, y)))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Counts pixels whose ARGB values differ; b is read with a's size, so both must be at
        /// least as large as a.
        /// </summary>
        internal static int Differences(Bitmap a, Bitmap b)
        {
            int count = 0;
            for (int x = 0; x < a.Width; x++)
            {
                for (int y = 0; y < a.Height; y++)
                {
                    if (a.GetPixel(x, y).ToArgb() != b.GetPixel(x, y).ToArgb())
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        internal static bool IsWhite(Color c)
        {
            // Compared by ARGB, since Color equality also compares whether a color is a named one,
            // so a pixel read back would never equal Color.White.
            return c.ToArgb() == Color.White.ToArgb();
        }

        internal static bool IsBlack(Color c)
        {
            return c.ToArgb() == Color.Black.ToArgb();
        }

        [Fact]
        public void DrawsContourMapFromSamplingPoints()
        {
            Isolines map = NewMap();
            using (Bitmap bitmap = Render(map))
            {
                Assert.True(map.IsolineHashtable.Count > 3);
                Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(200, 200).ToArgb());
                // The black isolines must cover more than 500 pixels.
                Assert.True(Count(bitmap, IsBlack) > 500);
            }
        }

        [Fact]
        public void TableWithFewerThanTwoNonZeroPointsThrowsTheResourceMessage()
        {
            DataTable dt = SamplingTable();
            // Leaves only the first row's Z non-zero.
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["Z"] = 0.0;
            }
            Isolines map = new Isolines();
            map.SamplingDataTable = dt;
            // Update must throw a plain Exception whose message is the ContourMap.SamplingData
            // Message1 text; the next assertion also requires that text to exist.
            Exception e = Assert.Throws<Exception>(() => map.Update());
            Assert.Equal(Global.GlobalResource.GetResourceValue(Global.GlobalCulture.CurrentCulture, "ContourMap.SamplingData", "Message1"), e.Message);
            Assert.False(string.IsNullOrEmpty(e.Message));
        }

        [Fact]
        public void UpdateTracesIsolinesAtTheirElevationsWithinTheExtent()
        {
            // A point of zero value only widens the extent; one on an axis is dropped.
            DataTable dt = SamplingTable();
            dt.Rows.Add("E", 330.0, 320.0, 0.0);
            dt.Rows.Add("N", 0.0, 50.0, 70.0);
            Isolines map = new Isolines();
            map.SamplingDataTable = dt;
            map.Update();

            RectangleF extent = map.GetRectangle();
            // A left edge between 80 and 100 shows a margin below the smallest x of 100 and that
            // the point at x = 0 was dropped; right and bottom reach past the zero-value point at
            // (330, 320).
            Assert.True(extent.Left < 100 && extent.Left > 80 && extent.Top < 100 && extent.Right > 330 && extent.Bottom > 320);
            // The grid holds 100 lines of ColumnCount nodes each.
            Assert.Equal(100 * map.GriddingGeometrization.ColumnCount, map.GriddingGeometrization.GridDataList.Count);

            int points = 0;
            foreach (DictionaryEntry item in map.IsolineHashtable)
            {
                Isoline isoline = map.GetIsoline((double)item.Key);
                for (int i = 0; i < isoline.GetSubIsolineCount(); i++)
                {
                    foreach (IsolinePoint p in isoline.GetSubIsoline(i))
                    {
                        Assert.Equal(isoline.elevation, p.elevation);
                        // On the last grid line or column the value is not defined.
                        if (p.point.X > extent.Right - 0.01 || p.point.Y > extent.Bottom - 0.01)
                        {
                            continue;
                        }
                        // Each traced point must interpolate to within 0.5 of its isoline's level.
                        Assert.InRange(map.GetValueByPosition(p.point.X, p.point.Y), isoline.elevation - 0.5, isoline.elevation + 0.5);
                        points++;
                    }
                }
            }
            // More than 100 points must have been checked.
            Assert.True(points > 100);
        }

        [Fact]
        public void ValueByPositionInterpolatesTheGridAndIsMinValueOutside()
        {
            Isolines map = NewMap();
            map.Update();

            Assert.InRange(map.GetValueByPosition(157, 150), Value(157, 150) - 1, Value(157, 150) + 1);
            Assert.InRange(map.GetValueByPosition(250, 305), Value(250, 305) - 1, Value(250, 305) + 1);
            // Points outside the grid, left of and above it at (50, 50) or below it at (200, 400),
            // give double.MinValue.
            Assert.Equal(double.MinValue, map.GetValueByPosition(50, 50));
            Assert.Equal(double.MinValue, map.GetValueByPosition(200, 400));
        }

        [Fact]
        public void DisplaySwitchesChangeWhatIsPainted()
        {
            Isolines map = NewMap();
            using (Bitmap all = Render(map))
            {
                map.IsFilled = false;
                using (Bitmap lines = Render(map))
                {
                    // Without fills, more than 20000 more pixels stay white.
                    Assert.True(Count(lines, IsWhite) > Count(all, IsWhite) + 20000);
                    Assert.True(Count(lines, IsBlack) > 500);
                }

                map.IsFilled = true;
                map.IsDrawLine = false;
                using (Bitmap fills = Render(map))
                {
                    // With lines off, no black is left; well W0 sits at exactly (100, 100), which
                    // is not red until sampling points are shown.
                    Assert.Equal(0, Count(fills, IsBlack));
                    Assert.NotEqual(Color.Red.ToArgb(), fills.GetPixel(100, 100).ToArgb());
                }

                map.IsDrawSamplingPoint = true;
                using (Bitmap points = Render(map))
                {
                    Assert.Equal(Color.Red.ToArgb(), points.GetPixel(100, 100).ToArgb());
                }
            }
        }

        [Fact]
        public void SerializedMapDrawsTheSameAfterRestoreAndDisposeReleasesIt()
        {
            Isolines map = NewMap();
            using (Bitmap before = Render(map))
            using (MemoryStream stream = new MemoryStream())
            {
                // A BinaryFormatter round trip, after which the restored map must render pixel for
                // pixel the same.
                new BinaryFormatter().Serialize(stream, map);
                stream.Position = 0;
                Isolines restored = (Isolines)new BinaryFormatter().Deserialize(stream);
                using (Bitmap after = Render(restored))
                {
                    Assert.Equal(map.IsolineHashtable.Count, restored.IsolineHashtable.Count);
                    Assert.Equal(0, Differences(before, after));
                }
                // Dispose leaves the isoline table and the grid null.
                restored.Dispose();
                Assert.Null(restored.IsolineHashtable);
                Assert.Null(restored.GriddingGeometrization);
            }
        }
    }
}
