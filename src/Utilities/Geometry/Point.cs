/*
 * A mutable plane point with double coordinates. It converts to System.Drawing.PointF, gives
 * midpoints, and supplies Comparison methods that order points by x or by y.
 */
using System;
using System.Drawing;
using Utilities.Dispose;

namespace Utilities.Geometry
{
    /// <summary>
    /// A point in the plane with double coordinates.
    /// </summary>
    [Serializable]
    public class Point : ResourceDispose
    {
        protected double x;
        protected double y;

        /// <summary>
        /// Both coordinates default to 0.
        /// </summary>
        public Point()
        {
        }

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X
        {
            get { return x; }
            set { x = value; }
        }

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Coordinates are narrowed to float. For example, 16777217 becomes 16777216.
        /// </summary>
        public PointF ToPointF()
        {
            return new PointF((float)x, (float)y);
        }

        /// <summary>
        /// Returns a separate instance, so changing the copy leaves this point unchanged.
        /// </summary>
        public Point Clone()
        {
            return new Point(x, y);
        }

        /// <summary>
        /// True when both coordinates are equal.
        /// </summary>
        public bool Equals(Point other)
        {
            // Compares exactly, with no tolerance, so computed points that differ by rounding are
            // not equal.
            return other != null && x == other.x && y == other.y;
        }

        /// <summary>
        /// The midpoint of a and b.
        /// </summary>
        public static Point GetCentralPoint(Point a, Point b)
        {
            return new Point((a.x + b.x) * 0.5, (a.y + b.y) * 0.5);
        }

        public static PointF[] ToPointFArray(Point[] points)
        {
            PointF[] result = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i] = points[i].ToPointF();
            }
            return result;
        }

        /// <summary>
        /// Suitable as a Comparison&lt;Point&gt; for List.Sort. Ties on x keep no particular order.
        /// </summary>
        public static int XComparer(Point a, Point b)
        {
            return a.x.CompareTo(b.x);
        }

        public static int YComparer(Point a, Point b)
        {
            return a.y.CompareTo(b.y);
        }
    }
}
