/*
 * Holds a mutable 2D sample point with an elevation, a secondary value and an empty flag, and
 * converts it to System.Drawing.PointF for drawing and transforms. Equality looks only at X and Y,
 * while Compare orders points by elevation and then by the secondary value, so the two answer
 * different questions.
 */
using System;
using System.Drawing;

namespace Isoline.Geometry
{
    public class Point: IEquatable<Point>, ICloneable
    {
        protected float _x, _y;
        protected float _elevation;
        protected float _other;
        /// <summary>
        /// Only the four-argument constructor can set this to true; every other constructor leaves
        /// it false.
        /// </summary>
        protected bool _isempty = false;

        public Point()
        {
            _x = 0;
            _y = 0;
            _elevation = 0;
            _other = 0;
        }

        public Point(float x, float y)
        {
            _x = x;
            _y = y;
            _elevation = 0;
            _other = 0;
        }

        public Point(float x, float y, float elevation)
        {
            _x = x;
            _y = y;
            _elevation = elevation;
            _other = 0;
            _isempty = false;
        }

        public Point(float x, float y, float elevation, bool empty)
        {
            _x = x;
            _y = y;
            _elevation = elevation;
            _other = 0;
            _isempty = empty;
        }

        /// <summary>
        /// The copy carries X, Y and elevation only; Other and the empty flag start at their
        /// defaults of 0 and false in the new point.
        /// </summary>
        public Point Clone()
        {
            Point point = new Point(_x, _y, _elevation);
            return point;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public System.Drawing.PointF ToStdPoint()
        {
            PointF pt = new PointF(_x, _y);
            return pt;
        }

        /// <summary>
        /// Writes into a PointF the caller already holds, so an array of PointF can be filled in
        /// place, as TransformMatrix.TransformPointArray does.
        /// </summary>
        public void ToStdPoint(ref PointF pt)
        {
            pt.X = _x;
            pt.Y = _y;
        }

        public float X
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }

        public float Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }

        public float Elevation
        {
            get
            {
                return _elevation;
            }
            set
            {
                _elevation = value;
            }
        }

        /// <summary>
        /// Serves as the tie-breaker in Compare when two elevations are equal.
        /// </summary>
        public float Other
        {
            get
            {
                return _other;
            }
            set
            {
                _other = value;
            }
        }

        public bool IsEmpty
        {
            get { return _isempty; }
            set { _isempty = value; }
        }

        /// <summary>
        /// Exact float comparison of X and Y; elevation, Other and the empty flag are ignored, so
        /// two samples at the same place with different values count as equal.
        /// </summary>
        public bool Equals(Point other)
        {
            return (X == other.X && Y == other.Y);
        }

        public bool Equals_Elevation(Point other)
        {
            return (Elevation == other.Elevation);
        }

        public override string ToString()
        {
            // Writes X, Y and elevation with nine decimals, separated by spaces, in the same
            // three-field layout that SamplingData.Load and Import split back apart.
            return string.Format("{0:F9} {1:F9} {2:F9}", _x, _y, _elevation);
        }

        /// <summary>
        /// Sorts by elevation first and uses Other only to break ties: elevations 5 and 5 with
        /// Other 2 and 3 give -1, while elevations 4 and 5 give -1 whatever Other holds. The
        /// signature fits Comparison&lt;Point&gt;, so it can be passed to List.Sort.
        /// </summary>
        public static int Compare(Point pt1, Point pt2)
        {
            if (pt1.Elevation == pt2.Elevation)
            {
                if (pt1.Other == pt2.Other)
                {
                    return 0;
                }
                else if (pt1.Other < pt2.Other)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            else if (pt1.Elevation < pt2.Elevation)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
    }
}
