/*
 * Represents a contour point: a position with its level value, the edge built from two point
 * indices that it is tied to, whether it belongs to a closed line, and a link back to its
 * SubIsoline.
 */
using System;
using Isoline.Geometry;

namespace Isoline
{
    public class IsolinePoint: IEquatable<IsolinePoint>, ICloneable
    {
        public SubIsoline subisoline;
        public bool is_link_note = false;
        public Point point;
        public Edge edge;
        public bool closed;
        public float elevation;
        public object user_data = null;

       

        public IsolinePoint(float elevation, bool closed, float x, float y, int point1, int point2)
        {
            this.closed = closed;
            this.elevation = elevation;
            point = new Point(x, y);
            edge = new Edge(point1, point2);
        }

        public IsolinePoint(float elevation, bool closed, Point point, Edge edge)
        {
            this.closed = closed;
            this.elevation = elevation;
            this.point = point;
            this.edge = edge;
        }

        /// <summary>
        /// Copies the position and edge as new objects but shares the SubIsoline reference;
        /// is_link_note and user_data are not copied and start at their defaults.
        /// </summary>
        public IsolinePoint(IsolinePoint isoline_point)
        {
            closed = isoline_point.closed;
            elevation = isoline_point.elevation;
            point = isoline_point.point.Clone();
            edge = isoline_point.edge.Clone();
            subisoline = isoline_point.subisoline;
        }

        /// <summary>
        /// Only the X and Y of the position decide equality; elevation, edge and the closed flag
        /// are ignored.
        /// </summary>
        public bool Equals(IsolinePoint other)
        {
            return point.Equals(other.point);
        }

        /// <summary>
        /// Unlike the copy constructor, the clone has no SubIsoline link.
        /// </summary>
        public IsolinePoint Clone()
        {
            IsolinePoint isoline_point = new IsolinePoint(elevation, closed, point.Clone(), edge.Clone());
            return isoline_point;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool IsClosed()
        {
            return closed;
        }

        public System.Drawing.PointF ToStdPoint()
        {
            return point.ToStdPoint();
        }
    }


}
