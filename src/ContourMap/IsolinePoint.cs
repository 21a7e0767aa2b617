/*
 * An isoline point pairs a geometry point with an elevation and optional links to where it lies: a
 * grid edge, a grid point, a fault line with a vertex index, and the SubIsoline holding it.
 * IsOwnerEdge and IsOwnerFaultLine report whether those links are set. Equality uses position
 * only. The copy constructor carries the links over while Clone does not, and Dispose disposes the
 * position and drops the links.
 */
using System;

using Utilities.Geometry;

namespace ContourMap
{
    [Serializable]
    public class IsolinePoint : IEquatable<IsolinePoint>, ICloneable, IDisposable
    {
        public SubIsoline subisoline;
        public Utilities.Geometry.Point point;
        public double elevation;

        #region IsolinePoint 属性
        //得到对应点所在的边
        public Edge OwnerEdge
        {
            get { return edge; }
            set { edge = value; }
        }
        public GridPoint OwnerGridPoint
        {
            get { return grid_point; }
            set { grid_point = value; }
        }
        public FaultLine OwnerFaultLine
        {
            get { return faultline; }
            set { faultline = value; }
        }
        public int OwnerPointIndex
        {
            get { return pointindex; }
            set { pointindex = value; }
        }

        public bool IsOwnerEdge
        {
            get
            {
                return !(this.OwnerEdge == null);
            }
        }

        public bool IsOwnerFaultLine
        {
            get
            {
                return !(this.OwnerFaultLine == null);
            }
        }
        #endregion

        protected Edge edge = null;
        protected GridPoint grid_point = null;
        protected FaultLine faultline = null;
        /// <summary>
        /// -1 means no index has been set.
        /// </summary>
        protected int pointindex = -1;

        public bool is_link_note = false;

        [NonSerialized]
        public object user_data = null;

        public IsolinePoint(double elevation, double x, double y)
        {
            this.elevation = elevation;
            this.point = new Utilities.Geometry.Point(x, y);
        }

        /// <summary>
        /// The given point object itself is stored, so a later change through either reference is
        /// seen by both, and disposing this isoline point disposes it.
        /// </summary>
        public IsolinePoint(double elevation, Utilities.Geometry.Point point)
        {
            this.elevation = elevation;
            this.point = point;
        }

        /// <summary>
        /// The position is cloned, but the edge, grid point, fault line and SubIsoline references
        /// are shared with the source; is_link_note and user_data keep their defaults.
        /// </summary>
        public IsolinePoint(IsolinePoint isoline_point)
        {
            this.elevation = isoline_point.elevation;
            this.point = isoline_point.point.Clone();
            this.OwnerEdge = isoline_point.OwnerEdge;
            this.OwnerGridPoint = isoline_point.OwnerGridPoint;
            this.OwnerFaultLine = isoline_point.OwnerFaultLine;
            this.OwnerPointIndex = isoline_point.OwnerPointIndex;

            this.subisoline = isoline_point.subisoline;
        }

        #region IEquatable<IsolinePoint> 成员

        /// <summary>
        /// Elevation and links are ignored; other must not be null.
        /// </summary>
        public bool Equals(IsolinePoint other)
        {
            return this.point.Equals(other.point);
        }

        #endregion

        #region ICloneable 成员

        /// <summary>
        /// Only elevation and a cloned position are copied, so the copy has no owner links, no
        /// SubIsoline and an index of -1. SubIsoline builds its saved originals this way.
        /// </summary>
        public IsolinePoint Clone()
        {
            IsolinePoint isoline_point = new IsolinePoint(elevation, point.Clone());
            return isoline_point;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        public System.Drawing.PointF ToStdPoint()
        {
            return this.point.ToPointF();
        }

        #region IDisposeab

        [NonSerialized]
        private Boolean disposed = false;

        ~IsolinePoint()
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

        /// <summary>
        /// Disposes the position object, so a position passed to the elevation-and-point
        /// constructor and still used elsewhere is disposed too. The finalizer path only sets the
        /// flag.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (this.disposed)
                return;

            if (disposing)
            {
                subisoline = null;

                if (point != null)
                {
                    point.Dispose();
                    point = null;
                }

                this.edge = null;
                this.grid_point = null;
                this.faultline = null;
            }
            disposed = true;
        }

        #endregion
    }
}
