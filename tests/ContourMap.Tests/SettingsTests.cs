using System.Collections.Generic;
using System.Drawing;
using Xunit;

namespace ContourMap.Tests
{
    /// <summary>
    /// Settings changed after the first Draw take effect on the next one.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void SmoothingSettingsChangeTheDrawnLines()
        {
            Isolines map = MapTests.NewMap();
            using (Bitmap plain = MapTests.Render(map))
            {
                map.smoothing.SmoothingWay = Smoothing.eSmoothingWay.eMeanValue;
                using (Bitmap mean = MapTests.Render(map))
                {
                    map.smoothing.MeanValueSmoothingDegree = 30;
                    using (Bitmap smoother = MapTests.Render(map))
                    {
                        Assert.True(MapTests.Differences(plain, mean) > 0);
                        Assert.True(MapTests.Differences(mean, smoother) > 0);
                    }
                    map.smoothing.SmoothingWay = Smoothing.eSmoothingWay.eBspline;
                    using (Bitmap spline = MapTests.Render(map))
                    {
                        map.smoothing.ReduceFactor = 6;
                        using (Bitmap reduced = MapTests.Render(map))
                        {
                            Assert.True(MapTests.Differences(mean, spline) > 0);
                            Assert.True(MapTests.Differences(spline, reduced) > 0);
                        }
                    }
                }
                map.smoothing.SmoothingWay = Smoothing.eSmoothingWay.eNone;
                using (Bitmap restored = MapTests.Render(map))
                {
                    Assert.Equal(0, MapTests.Differences(plain, restored));
                }
            }
        }

        [Fact]
        public void CustomLevelsAreTracedAndColouredByTheGradient()
        {
            Isolines map = MapTests.NewMap();
            MapTests.Render(map).Dispose();
            map.levels.CustomGetLevels(40, 100, 20);
            MapTests.Render(map).Dispose();

            List<double> elevations = new List<double>();
            foreach (object key in map.IsolineHashtable.Keys)
            {
                elevations.Add((double)key);
            }
            elevations.Sort();
            Assert.Equal(new double[] { 40, 60, 80, 100 }, elevations);
            for (int i = 0; i < 4; i++)
            {
                Utilities.Drawing.SolidBrush brush = (Utilities.Drawing.SolidBrush)map.GetIsoline(elevations[i]).brush;
                Assert.Equal(map.levels.GradientColor.InterpolateColor(i / 4f), brush.Color);
            }
        }

        [Fact]
        public void LabelsSwitchedOnAfterAFirstDrawAppearOnTheLines()
        {
            Isolines map = MapTests.NewMap();
            using (Bitmap without = MapTests.Render(map))
            {
                map.link_notes.IsLinkNoteVisible = true;
                MapTests.Render(map).Dispose();
                map.link_notes.LinkNoteInterval = 40;
                using (Bitmap with = MapTests.Render(map))
                {
                    Assert.True(map.GetIsoline(70).GetSubIsoline(0).LinkNoteList.Count > 1);
                    Assert.True(MapTests.Differences(without, with) > 100);
                }
            }

            // Lines traced while the labels are hidden get theirs when the labels are shown.
            map.link_notes.IsLinkNoteVisible = false;
            map.levels.CustomGetLevels(40, 100, 10);
            MapTests.Render(map).Dispose();
            map.link_notes.IsLinkNoteVisible = true;
            MapTests.Render(map).Dispose();
            Assert.True(map.GetIsoline(70).GetSubIsoline(0).LinkNoteList.Count > 1);
        }
    }
}
