/*
 * Checks that settings changed on a map after it has already been drawn alter the next render.
 * Each test builds a map with MapTests.NewMap, renders it with MapTests.Render, changes a setting
 * and renders again. It then compares the bitmaps with MapTests.Differences or inspects the traced
 * isolines and their labels. The Draws helper runs a change and a render on a separate thread with
 * a five-second limit, so a hang fails the test instead of stalling the run.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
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
                // Each setting change is followed by its own render, so every step must change the
                // pixels of the picture drawn just before it.
                map.smoothing.SmoothingWay = Smoothing.eSmoothingWay.eMeanValue;
                using (Bitmap mean = MapTests.Render(map))
                {
                    // Only the degree changes here while the way stays at mean value, so a
                    // difference shows the degree is read again on each draw.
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
                // Going back to no smoothing must reproduce the first picture with zero differing
                // pixels, so no smoothed state may linger from the earlier draws.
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
            // The first render comes before the custom levels, so the levels are replaced on a map
            // that has already been traced.
            MapTests.Render(map).Dispose();
            // From 40 to 100 in steps of 20 gives the four elevations 40, 60, 80 and 100 that are
            // asserted below.
            map.levels.CustomGetLevels(40, 100, 20);
            MapTests.Render(map).Dispose();

            List<double> elevations = new List<double>();
            // The keys are cast straight to double, so this relies on the table being keyed by the
            // boxed elevation.
            foreach (object key in map.IsolineHashtable.Keys)
            {
                elevations.Add((double)key);
            }
            elevations.Sort();
            Assert.Equal(new double[] { 40, 60, 80, 100 }, elevations);
            // Level i is expected at gradient position i/4, so 40, 60, 80 and 100 take the colours
            // at 0, 0.25, 0.5 and 0.75.
            for (int i = 0; i < 4; i++)
            {
                Utilities.Drawing.SolidBrush brush = (Utilities.Drawing.SolidBrush)map.GetIsoline(elevations[i]).brush;
                Assert.Equal(map.levels.GradientColor.InterpolateColor(i / 4f), brush.Color);
            }
        }

        /// <summary>
        /// A loop with no step never ends: the change and the draw are given a while, then
        /// stopped and counted as hung.
        /// </summary>
        private static void Draws(Isolines map, System.Action change)
        {
            // An exception on the worker thread would not fail the test by itself, so it is
            // captured here and asserted after the join.
            System.Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    change();
                    MapTests.Render(map).Dispose();
                }
                catch (System.Exception e)
                {
                    error = e;
                }
            });
            thread.Start();
            // Join returns false if the thread is still running after five seconds.
            bool done = thread.Join(5000);
            if (!done)
            {
                thread.Abort();
            }
            // The timeout is asserted before the error, so a hang is reported as a hang rather
            // than as a missing exception.
            Assert.True(done);
            Assert.Null(error);
        }

        [Fact]
        public void LevelsWithNoStepAFlatGridOrFewerLevelsToApplyStillDraw()
        {
            Isolines map = MapTests.NewMap();
            MapTests.Render(map).Dispose();
            // A step of zero is the case that would loop forever if the level generation never
            // advanced.
            Draws(map, () => map.levels.CustomGetLevels(40, 100, 0));

            // Applied levels that are fewer than the map's keep the map's own for the rest.
            map.levels.CustomGetLevels(40, 100, 20);
            // The clone is trimmed instead of map.levels itself, so the map still holds four
            // levels when the shorter list is applied.
            Levels fewer = map.levels.Clone();
            fewer.RemoveAt(3);
            Draws(map, () => map.levels.Apply(fewer));
            Assert.Equal(4, map.IsolineHashtable.Count);

            // A grid whose nodes all hold the same value, through export and import.
            string file = Path.GetTempFileName();
            using (StreamWriter writer = new StreamWriter(file))
            {
                map.Export(writer);
            }
            List<string> lines = new List<string>(File.ReadAllLines(file));
            // The node lines start just after the second blank line: the inner IndexOf finds the
            // first blank line and the outer one searches past it.
            int nodes = lines.IndexOf("", lines.IndexOf("") + 1) + 1;
            for (int i = nodes; i < lines.Count && lines[i].Length > 0; i++)
            {
                // Everything up to and including the last space or comma is kept and the final
                // field is replaced, so a line such as "1, 2, 63.5" becomes "1, 2, 5".
                lines[i] = lines[i].Substring(0, lines[i].LastIndexOfAny(new[] { ' ', ',' }) + 1) + "5";
            }
            File.WriteAllLines(file, lines);
            Isolines flat = new Isolines();
            Draws(flat, () => flat.Import(file));
            // Every node now holds 5, so a value read anywhere on the imported grid must come back
            // as 5 within rounding.
            Assert.InRange(flat.GetValueByPosition(157, 150), 4.99, 5.01);
        }

        [Fact]
        public void LabelsSwitchedOnAfterAFirstDrawAppearOnTheLines()
        {
            Isolines map = MapTests.NewMap();
            using (Bitmap without = MapTests.Render(map))
            {
                map.link_notes.IsLinkNoteVisible = true;
                // Labels are switched on first and the interval is changed on a later draw, so
                // both settings are exercised after a first render.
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
            // New levels traced while labels are hidden yield lines that have no labels yet.
            map.levels.CustomGetLevels(40, 100, 10);
            MapTests.Render(map).Dispose();
            map.link_notes.IsLinkNoteVisible = true;
            using (Bitmap shown = MapTests.Render(map))
            {
                Assert.True(map.GetIsoline(70).GetSubIsoline(0).LinkNoteList.Count > 1);

                // A copy of the label settings, once released, leaves the map's font to it.
                map.link_notes.Clone().Dispose();
                using (Bitmap again = MapTests.Render(map))
                {
                    Assert.Equal(0, MapTests.Differences(shown, again));
                }
            }
        }
    }
}
