using System;
using System.Data;
using System.Drawing;
using ContourMap;
using Utilities.Transform;
using Xunit;

namespace ContourMap.Tests
{
    public class MapTests
    {
        internal static DataTable SamplingTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("JH", typeof(string));
            dt.Columns.Add("X", typeof(double));
            dt.Columns.Add("Y", typeof(double));
            dt.Columns.Add("Z", typeof(double));
            int n = 0;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    double x = 100 + 50 * j + 7 * (i % 2);
                    double y = 100 + 50 * i + 5 * (j % 2);
                    double z = 10 + 0.2 * x + 0.1 * y + 20 * Math.Sin(x / 60.0) * Math.Cos(y / 70.0);
                    dt.Rows.Add("W" + (n++), x, y, z);
                }
            }
            return dt;
        }

        [Fact]
        public void DrawsContourMapFromSamplingPoints()
        {
            Isolines map = new Isolines();
            map.SamplingDataTable = SamplingTable();
            using (Bitmap bitmap = new Bitmap(400, 400))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                map.Draw(g, new TransformMatrix());
                Assert.True(map.IsolineHashtable.Count > 3);
                Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(200, 200).ToArgb());
            }
        }

        [Fact]
        public void TableWithFewerThanTwoNonZeroPointsThrowsTheResourceMessage()
        {
            DataTable dt = SamplingTable();
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["Z"] = 0.0;
            }
            Isolines map = new Isolines();
            map.SamplingDataTable = dt;
            Exception e = Assert.Throws<Exception>(() => map.Update());
            Assert.Equal(Global.GlobalResource.GetResourceValue(Global.GlobalCulture.CurrentCulture, "ContourMap.SamplingData", "Message1"), e.Message);
            Assert.False(string.IsNullOrEmpty(e.Message));
        }
    }
}
