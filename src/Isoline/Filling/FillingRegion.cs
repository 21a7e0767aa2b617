/*
 * Builds fillable areas between isolines. A FillingRegion is an ordered list of SubIsolineToRegion
 * pieces, each either a sub-isoline walked in a chosen direction or a straight connector, and
 * UpdatePathAndRegion chains them into one closed GraphicsPath and a Region made from it. Path and
 * Region are built lazily and rebuilt whenever the invalidate flag is set. FillingRegionList sets
 * that flag from its sub-isolines' own flags and then fills every region that has an isoline with
 * that isoline's brush under a transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Isoline.Filling
{
    /// <summary>
    /// One boundary piece of a region: with a sub-isoline, the path runs from last_point to the
    /// sub-isoline's start in the chosen direction and then along it; with a null sub-isoline it is
    /// a straight segment from last_point to next_point.
    /// </summary>
    public class SubIsolineToRegion
    {
        /// <summary>
        /// eHeadToTail enters the sub-isoline at point 0; eTailToHead enters at its last point.
        /// </summary>
        public enum Dir
        {
            eHeadToTail = 0,
            eTailToHead = 1,
        }
        public Dir dir;
        public SubIsoline subisoline;
        public System.Drawing.PointF last_point;  //起点
        /// <summary>
        /// UpdatePathAndRegion reads it only for entries with a null subisoline, as the connector's
        /// end.
        /// </summary>
        public System.Drawing.PointF next_point;

        public SubIsolineToRegion(Dir dir, SubIsoline subisoline)
        {
            this.dir = dir;
            this.subisoline = subisoline;
        }

        public SubIsolineToRegion(SubIsoline subisoline)
        {
            this.dir = Dir.eHeadToTail;
            this.subisoline = subisoline;
        }
    }
    //填充区域
    public class FillingRegion
    {
        public enum RegionType
        {
            eOpen = 0,
            eClosed = 1,
        }

        /// <summary>
        /// eClosed uses only the first list entry, which must hold a sub-isoline; eOpen chains all
        /// entries in order.
        /// </summary>
        public RegionType region_type;
        public List<SubIsolineToRegion> subisolineToRegionList = new List<SubIsolineToRegion>();

        public Isoline isoline;

        private System.Drawing.Drawing2D.GraphicsPath path;
        private System.Drawing.Region region;
        /// <summary>
        /// Set to force the next Path or Region read to rebuild both.
        /// </summary>
        public bool invalidate = false;

        public System.Drawing.Drawing2D.GraphicsPath Path
        {
            get
            {
                // One rebuild updates both path and region and clears the flag, so reading Region
                // right after Path does not rebuild again.
                if (path == null || invalidate == true)
                {
                    UpdatePathAndRegion();
                    invalidate = false;
                }
                return path;
            }
        }

        public System.Drawing.Region Region
        {
            get
            {
                if (region == null || invalidate == true)
                {
                    UpdatePathAndRegion();
                    invalidate = false;
                }
                return region;
            }
        }

        /// <summary>
        /// Sorts by XMinValue. Regions whose first entry has no sub-isoline compare equal to
        /// everything.
        /// </summary>
        public static int XMinValueComparer(FillingRegion region1, FillingRegion region2)
        {
            // Indexes entry 0, so every region compared needs at least one entry.
            if (region1.subisolineToRegionList[0].subisoline != null && region2.subisolineToRegionList[0].subisoline != null)
            {
                return region1.subisolineToRegionList[0].subisoline.XMinValue.CompareTo(region2.subisolineToRegionList[0].subisoline.XMinValue);
            }
            return 0;
        }

        public void UpdatePathAndRegion()
        {
            // The path object is kept and reset instead of replaced, so a reference obtained from
            // Path sees later rebuilds.
            if (path == null)
            {
                path = new System.Drawing.Drawing2D.GraphicsPath();
            }

            if (region_type == RegionType.eClosed)
            {
                // With an empty list the path keeps its previous contents and the region below is
                // rebuilt from them.
                if (subisolineToRegionList.Count > 0)
                {
                    SubIsoline subisoline = subisolineToRegionList[0].subisoline;
                    path.Reset();
                    path.StartFigure();
                    if (subisoline.Count > 0)
                    {
                        PointF[] points = subisoline.ToPointArray(0, subisoline.Count);
                        if (subisoline.IsSmoothing == true)
                        {
                            Filling.Helper.InterpolationSmoothingCurve(path, points, true, null);
                        }
                        else
                        {
                            path.AddLines(points);
                            // Without smoothing, this segment joins the last point back to the
                            // first so the ring is explicit before CloseFigure.
                            path.AddLine(subisoline[subisoline.Count - 1].ToStdPoint(), subisoline[0].ToStdPoint());
                        }
                    }
                    path.CloseFigure();
                }
            }
            else
            {
                if (subisolineToRegionList.Count > 0)
                {
                    path.Reset();
                    path.StartFigure();
                    for (int i = 0; i < subisolineToRegionList.Count; ++i)
                    {
                        SubIsolineToRegion subisolineToRegion = subisolineToRegionList[i];
                        SubIsoline subisoline = subisolineToRegion.subisoline;
                        if (subisoline != null)
                        {
                            if (subisolineToRegion.dir == SubIsolineToRegion.Dir.eHeadToTail)
                            {
                                // Connects last_point to the head of this sub-isoline before
                                // adding its points, so the figure stays continuous.
                                path.AddLine(subisolineToRegion.last_point, subisoline[0].ToStdPoint());
                                PointF[] points = subisoline.ToPointArray(0, subisoline.Count);
                                if (subisoline.IsSmoothing == true)
                                {
                                    Filling.Helper.InterpolationSmoothingCurve(path, points, false, null);
                                }
                                else
                                {
                                    path.AddLines(points);
                                }
                            }
                            else
                            {
                                // The tail is the entry point here, and the points that follow run
                                // back toward the head.
                                path.AddLine(subisolineToRegion.last_point, subisoline[subisoline.Count - 1].ToStdPoint());
                                PointF[] points = subisoline.ToReversePointArray(subisoline.Count - 1, subisoline.Count);
                                if (subisoline.IsSmoothing == true)
                                {
                                    Filling.Helper.InterpolationSmoothingCurve(path, points, false, null);
                                }
                                else
                                {
                                    path.AddLines(points);
                                }
                            }
                        }
                        else
                        {
                            path.AddLine(subisolineToRegion.last_point, subisolineToRegion.next_point);
                        }
                    }
                    // Joins the end of the final piece back to the figure's first point.
                    path.CloseFigure();
                }
            }


            // A new Region is built on every update; the previous one is disposed.
            if (region != null)
            {
                region.Dispose();
            }
            region = new System.Drawing.Region(path);
        }

    }

    //填充区域列表
    public class FillingRegionList : List<FillingRegion>
    {
        public void FillRegions(Graphics g, TransformMatrix matrix)
        {
            // Invalidation is propagated first so the Region getter rebuilds only regions whose
            // sub-isolines changed.
            this.CheckAllRegionInvalidate();

            // Regions are filled under a copy of the given matrix, and the transform is reset
            // afterwards so later drawing on g is not affected.
            g.Transform = matrix.matrix.Clone();
            for (int i = 0; i < this.Count; ++i)
            {
                FillingRegion region = this[i];
                // Regions without an owning isoline have no brush and are skipped.
                if (region.isoline != null)
                {
                    g.FillRegion(region.isoline.brush, region.Region);
                }
            }
            g.ResetTransform();
        }

        public void CheckAllRegionInvalidate()
        {

            // A region becomes invalid when any sub-isoline it uses is flagged; the inner loop
            // stops at the first flag it acts on, and the sub-isoline flags themselves are left
            // set.
            for (int i = 0; i < this.Count; ++i)
            {
                FillingRegion fillingRegion = this[i];
                for (int j = 0; j < fillingRegion.subisolineToRegionList.Count; ++j)
                {
                    SubIsoline subisoline0 = fillingRegion.subisolineToRegionList[j].subisoline;
                    if (subisoline0 != null)
                    {
                        if (subisoline0.invalidate == true)
                        {
                            if (fillingRegion.invalidate == false)
                            {
                                fillingRegion.invalidate = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

    }
}
