/*
 * Checks that a rectangular boundary table clips the drawn map, and that switching the boundary
 * off draws the whole map again.
 */
using System.Data;
using System.Drawing;
using Xunit;

namespace ContourMap.Tests
{
    public class BoundaryTests
    {
        [Fact]
        public void MapIsClippedToTheBoundaryWhileItIsUsed()
        {
            DataTable outline = new DataTable();
            outline.Columns.Add("横坐标", typeof(double));
            outline.Columns.Add("纵坐标", typeof(double));
            outline.Rows.Add(80, 80);
            outline.Rows.Add(200, 80);
            outline.Rows.Add(200, 330);
            outline.Rows.Add(80, 330);
            Isolines map = MapTests.NewMap();
            map.BoundaryDataTable = outline;

            using (Bitmap clipped = MapTests.Render(map))
            {
                Assert.False(MapTests.IsWhite(clipped.GetPixel(150, 200)));
                // Columns from 201 on lie right of the outline's x = 200 edge, so nothing may be
                // painted there.
                Assert.Equal(0, MapTests.Count(clipped, c => !MapTests.IsWhite(c), 201));
            }
            map.IsUseBoundary = false;
            using (Bitmap whole = MapTests.Render(map))
            {
                // x = 260 lies outside the outline but inside the samples' extent, which reaches x
                // = 307.
                Assert.False(MapTests.IsWhite(whole.GetPixel(260, 200)));
            }
        }
    }
}
