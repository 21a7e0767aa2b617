/*
 * Round-trips a drawn map through Export and Import and checks that grid, interpolated values and
 * isoline levels survive. It also checks that kriging and the spline in tension each fill a grid
 * near the function the samples came from, and that a kriging export imports into a map.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;

namespace ContourMap.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// The isoline levels as doubles, sorted so that table order plays no part in the
        /// comparison.
        /// </summary>
        private static List<double> Elevations(Isolines map)
        {
            List<double> elevations = new List<double>();
            foreach (object key in map.IsolineHashtable.Keys)
            {
                elevations.Add((double)key);
            }
            elevations.Sort();
            return elevations;
        }

        [Fact]
        public void ExportedMapImportsWithTheSameGridAndIsolines()
        {
            Isolines map = MapTests.NewMap();
            MapTests.Render(map).Dispose();
            string file = Path.GetTempFileName();
            using (StreamWriter writer = new StreamWriter(file))
            {
                map.Export(writer);
            }

            // A fresh map built only from the written file.
            Isolines imported = new Isolines();
            imported.Import(file);
            MapTests.Render(imported).Dispose();

            List<GridPoint> grid = map.GriddingGeometrization.GridDataList;
            List<GridPoint> read = imported.GriddingGeometrization.GridDataList;
            Assert.Equal(grid.Count, read.Count);
            // Every 97th grid node is compared rather than all of them.
            for (int i = 0; i < grid.Count; i += 97)
            {
                Assert.Equal(grid[i].Elevation, read[i].Elevation, 1e-6);
                Assert.Equal(grid[i].X, read[i].X, 1e-6);
            }
            // Interpolation between nodes must agree as well, not only the nodes themselves.
            Assert.Equal(map.GetValueByPosition(157, 150), imported.GetValueByPosition(157, 150), 1e-6);
            Assert.Equal(Elevations(map), Elevations(imported));
            Assert.True(imported.GetIsoline(70).GetSubIsolineCount() > 0);
        }

        [Fact]
        public void GriddersFillTheGridOnTheirOwnAndKrigingExportsForImport()
        {
            DataTable samples = MapTests.SamplingTable();
            Kriging kriging = new Kriging(samples);
            // The gridder runs on its own, without an Isolines map around it.
            kriging.Start();
            GridGeometrization grid = kriging.grid_geometrization;
            GridPoint node = grid.GetGridPoint(grid.LineCount / 2, grid.ColumnCount / 2);
            // The centre node must lie within 2 of the function that produced the samples.
            Assert.InRange(node.Elevation, MapTests.Value(node.X, node.Y) - 2, MapTests.Value(node.X, node.Y) + 2);

            string file = Path.GetTempFileName();
            kriging.Export(file);
            Isolines imported = new Isolines();
            imported.Import(file);
            // After import, Update traces the isolines from the read grid; the node at the same
            // row and column must hold the same value.
            imported.Update();
            Assert.Equal(node.Elevation, imported.GriddingGeometrization.GetGridPoint(node.ii, node.jj).Elevation, 1e-6);
            Assert.True(imported.IsolineHashtable.Count > 3);

            // The fault lines are loaded from the table of the faulted test map.
            FaultLines faultlines = new FaultLines(null);
            faultlines.Load(FaultTests.NewFaultedMap().FaultDataTable);
            CurvatureSplineInTension spline = new CurvatureSplineInTension(samples, faultlines);
            spline.Start();
            grid = spline.grid_geometrization;
            node = grid.GetGridPoint(grid.LineCount / 2, grid.ColumnCount / 4);
            // The spline is held to a looser bound of 10.
            Assert.InRange(node.Elevation, MapTests.Value(node.X, node.Y) - 10, MapTests.Value(node.X, node.Y) + 10);
        }
    }
}
