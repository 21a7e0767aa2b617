/*
 * Checks that the static loaders of sampling points, fault lines and boundary read space, comma
 * and tab separated lines into tables up to the first blank line, and that the instance loaders
 * build their objects from those tables.
 */
using System.Data;
using System.IO;
using Xunit;

namespace ContourMap.Tests
{
    public class LoaderTests
    {
        private static string WriteFile(string text)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void StaticLoadersReadTheirLayoutsUpToTheFirstBlankLine()
        {
            // The line after the blank line is not read. A line of three values gets an empty JH;
            // the one with four takes its first value as JH.
            DataTable samples = SamplingData.Load(WriteFile("101 201 5.5\nW2,102,202,6.5\n103\t203\t7.5\n\n104 204 8.5\n"));
            Assert.Equal(3, samples.Rows.Count);
            Assert.Equal("", samples.Rows[0]["JH"]);
            Assert.Equal(5.5, samples.Rows[0]["Z"]);
            Assert.Equal("W2", samples.Rows[1]["JH"]);
            Assert.Equal(102.0, samples.Rows[1]["X"]);
            Assert.Equal(203.0, samples.Rows[2]["Y"]);
            SamplingData sampling_data = new SamplingData();
            sampling_data.Load(samples);
            Assert.Equal(3, sampling_data.GetSamplingCount());

            DataTable faults = FaultLines.Load(WriteFile("10 20 1\n30,40,1\n50\t60\t2\n\n70 80 3\n"));
            Assert.Equal(3, faults.Rows.Count);
            Assert.Equal(2, faults.Rows[2]["线ID"]);
            Assert.Equal(30.0, faults.Rows[1]["横坐标"]);
            FaultLines faultlines = new FaultLines(null);
            faultlines.Load(faults);
            // Line ids 1, 1 and 2 give two fault lines, the first with two points.
            Assert.Equal(2, faultlines.Count);
            Assert.Equal(2, faultlines[0].Count);

            // Boundary lines hold only x and y, with the same three separators and the same stop
            // at the blank line.
            DataTable outline = Boundary.Load(WriteFile("1 2\n3,4\n5\t6\n\n7 8\n"));
            Assert.Equal(3, outline.Rows.Count);
            Assert.Equal(6.0, outline.Rows[2]["纵坐标"]);
            Boundary boundary = new Boundary();
            boundary.Load(outline);
            Assert.Equal(3, boundary.Count);
        }
    }
}
