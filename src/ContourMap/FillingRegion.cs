/*
 * Builds the filled areas between isolines as GDI+ paths and regions in world coordinates and
 * paints them. A FillingRegion holds SubIsolineToRegion entries, each a piece of isoline with a
 * direction and two connecting points. A closed region takes its outline from its first entry
 * alone. An open region chains all its entries, joining them with straight connectors. Path and
 * Region are cached and rebuilt on read when null or flagged. FillingRegionList.FillRegions first
 * turns changed sub-isoline flags into region flags, then fills each region with its isoline's
 * brush after transforming a clone to the screen.
 */
using System;
using System.Collections.Generic;

using Utilities.Geometry;
using Utilities.Transform;

namespace ContourMap
{
    /// <summary>
    /// One leg of a region outline: a sub-isoline and the direction in which it is walked.
    /// </summary>
    [Serializable]
    class SubIsolineToRegion : Utilities.Dispose.ResourceDispose
    {
        public enum Dir { eHeadToTail, eTailToHead };
        public Dir dir;
        public SubIsoline subisoline;

        /// <summary>
        /// last_point is where the connector into this leg starts. next_point is the connector's
        /// end, used only when the leg's sub-isoline is null or empty.
        /// </summary>
        public Point last_point;
        public Point next_point;

        public SubIsolineToRegion(Dir dir, SubIsoline subisoline)
        {
            this.dir = dir;
            this.subisoline = subisoline;
        }

        /// <summary>
        /// Without a direction the leg is walked from its first point to its last.
        /// </summary>
        public SubIsolineToRegion(SubIsoline subisoline)
        {
            this.dir = Dir.eHeadToTail;
            this.subisoline = subisoline;
        }

        /// <summary>
        /// Guards against a second Dispose. It is marked NonSerialized, so it is false again after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private Boolean disposed2 = false;

        protected override void Dispose(Boolean disposing)
        {
            if (disposed2)
                return;
            if (disposing)
            {
                // Only the reference is dropped. The sub-isoline itself is not disposed here, so
                // it stays usable by other regions.
                subisoline = null;
            }
            base.Dispose(disposing);
            disposed2 = true;
        }
    }

    /// <summary>
    /// region_type decides how subisolineToRegionList is read. eClosed uses only entry 0; eOpen
    /// joins every entry in list order into one figure.
    /// </summary>
    [Serializable]
    class FillingRegion : Utilities.Dispose.ResourceDispose
    {
        public enum RegionType { eOpen, eClosed };
        public RegionType region_type;
        public Isoline isoline;
        public List<SubIsolineToRegion> subisolineToRegionList = new List<SubIsolineToRegion>();

        [NonSerialized]
        private System.Drawing.Drawing2D.GraphicsPath path;
        [NonSerialized]
        private System.Drawing.Region region;
        /// <summary>
        /// Set by FillingRegionList when a sub-isoline used here has changed, and cleared by
        /// whichever getter rebuilds first. One rebuild refreshes both Path and Region.
        /// </summary>
        [NonSerialized]
        public bool invalidate = false;

        public System.Drawing.Drawing2D.GraphicsPath Path
        {
            get
            {
                if (path == null || invalidate)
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
                if (region == null || invalidate)
                {
                    UpdatePathAndRegion();
                    invalidate = false;
                }
                return region;
            }
        }

        /// <summary>
        /// Path and region are not serialized. Nulling them, with the flag cleared, makes the first
        /// read after loading rebuild both.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            path = null;
            region = null;

            invalidate = false;
        }

        /// <summary>
        /// Sorts by the first sub-isoline's XMinValue. The list must not be empty.
        /// </summary>
        public static int XMinValueComparer(FillingRegion region1, FillingRegion region2)
        {
            // When either first sub-isoline is null the result is 0, so such a region compares
            // equal to every other one.
            if (region1.subisolineToRegionList[0].subisoline != null && region2.subisolineToRegionList[0].subisoline != null)
            {
                return region1.subisolineToRegionList[0].subisoline.XMinValue.CompareTo(region2.subisolineToRegionList[0].subisoline.XMinValue);
            }
            return 0;
        }

        /// <summary>
        /// Reuses the existing GraphicsPath and clears it with Reset. With an empty entry list
        /// nothing is reset, so the Region is rebuilt from whatever the path already holds; a newly
        /// created path is empty.
        /// </summary>
        private void UpdatePathAndRegion()
        {
            if (path == null)
            {
                path = new System.Drawing.Drawing2D.GraphicsPath();
            }
            SubIsoline subisoline;
            System.Drawing.PointF[] point_float_array;
            // A closed region is the polygon of its first sub-isoline. B-spline smoothing is asked
            // for a closed curve here.
            if (region_type == RegionType.eClosed)
            {
                if (subisolineToRegionList.Count > 0)
                {
                    subisoline = subisolineToRegionList[0].subisoline;
                    path.Reset();
                    path.StartFigure();

                    // An empty sub-isoline leaves an empty figure, which gives an empty Region.
                    if (subisoline.Count > 0)
                    {
                        point_float_array = subisoline.ToPointArray();
                        if (subisoline.isoline.isolines.smoothing.SmoothingWay == Smoothing.eSmoothingWay.eBspline)
                        {
                            Helper.InterpolationSmoothingCurve(path, point_float_array, true);
                        }
                        else
                        {
                            path.AddPolygon(point_float_array);
                        }
                    }

                    path.CloseFigure();
                }
            }
            else
            {
                // Each leg adds a connector from its last_point to its first point in walking
                // order, then its own points; CloseFigure then joins the end back to the start.
                // For example, leg A head-to-tail P0..P3 then leg B tail-to-head Q0..Q2 traces
                // A.last_point to P0, P0..P3, B.last_point to Q2, Q2..Q0, and back.
                if (subisolineToRegionList.Count > 0)
                {
                    path.Reset();
                    path.StartFigure();

                    for (int i = 0; i < subisolineToRegionList.Count; i++)
                    {
                        SubIsolineToRegion subisoline_to_region = subisolineToRegionList[i];
                        subisoline = subisoline_to_region.subisoline;
                        if (subisoline != null && subisoline.Count > 0)
                        {
                            if (subisoline_to_region.dir == SubIsolineToRegion.Dir.eHeadToTail)
                            {
                                path.AddLine(subisoline_to_region.last_point.ToPointF(), subisoline[0].ToStdPoint());
                                point_float_array = subisoline.ToPointArray();
                                if (subisoline.isoline.isolines.smoothing.SmoothingWay == Smoothing.eSmoothingWay.eBspline)
                                {
                                    Helper.InterpolationSmoothingCurve(path, point_float_array, false);
                                }
                                else
                                {
                                    path.AddLines(point_float_array);
                                }
                            }
                            else
                            {
                                // Walking tail to head, the connector goes to the last point and
                                // the points are added reversed.
                                path.AddLine(subisoline_to_region.last_point.ToPointF(), subisoline[subisoline.Count - 1].ToStdPoint());
                                point_float_array = subisoline.ToReversePointArray();
                                if (subisoline.isoline.isolines.smoothing.SmoothingWay == Smoothing.eSmoothingWay.eBspline)
                                {
                                    Helper.InterpolationSmoothingCurve(path, point_float_array, false);
                                }
                                else
                                {
                                    path.AddLines(point_float_array);
                                }
                            }
                        }
                        else
                        {
                            // A null or empty sub-isoline still keeps the outline connected with a
                            // straight segment between its two stored points.
                            path.AddLine(subisoline_to_region.last_point.ToPointF(), subisoline_to_region.next_point.ToPointF());
                        }
                    }

                    path.CloseFigure();
                }
            }
            // The Region is built again after every path rebuild; the earlier Region is disposed.
            if (region != null)
            {
                region.Dispose();
            }
            // The Region stays in world coordinates. FillRegions transforms only a clone of it.
            region = new System.Drawing.Region(path);
        }

        [NonSerialized]
        private Boolean disposed2 = false;

        protected override void Dispose(Boolean disposing)
        {
            if (disposed2)
                return;
            if (disposing)
            {
                // Each entry's Dispose only drops its sub-isoline reference; the list is then
                // cleared and nulled.
                if (subisolineToRegionList != null)
                {
                    foreach (SubIsolineToRegion subiso2reg in subisolineToRegionList)
                    {
                        subiso2reg.Dispose();
                    }
                    subisolineToRegionList.Clear();
                    subisolineToRegionList = null;
                }

                isoline = null;

                // The GDI+ path and region hold native handles, so they are disposed here rather
                // than left to the collector.
                if (path != null)
                {
                    path.Dispose();
                    path = null;
                }
                if (region != null)
                {
                    region.Dispose();
                    region = null;
                }
            }
            base.Dispose(disposing);
            disposed2 = true;
        }
    }

    /// <summary>
    /// Regions are filled in list order, so a later region paints over an earlier one where they
    /// overlap.
    /// </summary>
    [Serializable]
    class FillingRegionList : List<FillingRegion>, IDisposable
    {
        public void FillRegions(System.Drawing.Graphics g, TransformMatrix matrix)
        {
            // Must run before any Region is read; otherwise a changed sub-isoline would not cause
            // a rebuild and the stale cached region would be filled.
            CheckAllRegionInvalidate();
            for (int i = 0; i < this.Count; i++)
            {
                FillingRegion fillregion = this[i];

                // A region without an isoline has no brush and is skipped.
                if (fillregion.isoline != null)
                {
                    try
                    {
                        // Region.Transform changes the region in place, so a clone is transformed
                        // and then disposed after the fill, which keeps the cached world region
                        // unchanged.
                        using (System.Drawing.Region clone = fillregion.Region.Clone())
                        {
                            clone.Transform(matrix.matrix);
                            g.FillRegion(fillregion.isoline.brush.ToBrush(), clone);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Two passes: first mark every region that touches a changed sub-isoline, then clear the
        /// sub-isoline flags and drop their cached paths and lengths, which are then rebuilt on the
        /// next read.
        /// Clearing in one pass would hide a change from a later region sharing that sub-isoline.
        /// </summary>
        private void CheckAllRegionInvalidate()
        {
            for (int i = 0; i < this.Count; i++)
            {
                FillingRegion fillRegion = this[i];
                for (int j = 0; j < fillRegion.subisolineToRegionList.Count; j++)
                {
                    SubIsoline subIsoline = fillRegion.subisolineToRegionList[j].subisoline;
                    if (subIsoline != null && subIsoline.invalidate)
                    {
                        if (!fillRegion.invalidate)
                        {
                            fillRegion.invalidate = true;
                            break;
                        }
                    }
                }
            }

            for (int i = 0; i < this.Count; i++)
            {
                FillingRegion fillRegion = this[i];
                for (int j = 0; j < fillRegion.subisolineToRegionList.Count; j++)
                {
                    SubIsoline subIsoline = fillRegion.subisolineToRegionList[j].subisoline;
                    if (subIsoline != null && subIsoline.invalidate)
                    {
                        subIsoline.invalidate = false;
                        subIsoline.path = null;
                        subIsoline.length = double.MinValue;
                    }
                }
            }
        }

        #region IDisposable接口

        [NonSerialized]
        private Boolean disposed = false;

        /// <summary>
        /// The finalizer passes false, which only sets the flag; the regions are disposed only
        /// through an explicit Dispose.
        /// </summary>
        ~FillingRegionList()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            if (this.disposed)
                return;
            if (disposing)
            {
                // Each region releases its own path and region before the list is emptied.
                foreach (FillingRegion iter in this)
                {
                    iter.Dispose();
                }
                this.Clear();
            }
            disposed = true;
        }

        #endregion
    }
}
