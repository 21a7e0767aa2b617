using System;

namespace Utilities.Geometry
{
    /// <summary>
    /// Computations on points, segments and lines in the plane.
    /// </summary>
    public static class Lines
    {
        /// <summary>
        /// Distance within which a point selects a segment.
        /// </summary>
        private const double c_select_distance = 8;

        public static double TwoPointDistance(Point a, Point b)
        {
            return Math.Sqrt(TwoPointDistance2(a, b));
        }

        public static double TwoPointDistance(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The squared distance.
        /// </summary>
        public static double TwoPointDistance2(Point a, Point b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// The cross product (b - a) x (p - a): 0 when p lies on the line through a and b, and of
        /// opposite signs for points on opposite sides of it.
        /// </summary>
        public static double GetValueFromLine(Point p, Point a, Point b)
        {
            return (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);
        }

        /// <summary>
        /// The point where the line through a1 and a2 meets the line through b1 and b2, or null
        /// when the lines are parallel.
        /// </summary>
        public static Point PointOfIntersect(Point a1, Point a2, Point b1, Point b2)
        {
            double denominator = (a2.X - a1.X) * (b2.Y - b1.Y) - (a2.Y - a1.Y) * (b2.X - b1.X);
            if (denominator == 0)
            {
                return null;
            }
            double t = ((b1.X - a1.X) * (b2.Y - b1.Y) - (b1.Y - a1.Y) * (b2.X - b1.X)) / denominator;
            return new Point(a1.X + t * (a2.X - a1.X), a1.Y + t * (a2.Y - a1.Y));
        }

        /// <summary>
        /// True when the segments a1-a2 and b1-b2 have a point in common.
        /// </summary>
        public static bool IsIntersect(Point a1, Point a2, Point b1, Point b2)
        {
            double d1 = GetValueFromLine(b1, a1, a2);
            double d2 = GetValueFromLine(b2, a1, a2);
            if (d1 == 0 && d2 == 0)
            {
                return PointInLineSegment(b1, a1, a2) || PointInLineSegment(b2, a1, a2)
                    || PointInLineSegment(a1, b1, b2);
            }
            double d3 = GetValueFromLine(a1, b1, b2);
            double d4 = GetValueFromLine(a2, b1, b2);
            return d1 * d2 <= 0 && d3 * d4 <= 0;
        }

        /// <summary>
        /// True when the line through a1 and a2 crosses the segment b1-b2 in one point.
        /// </summary>
        public static bool IsLineIntersect(Point a1, Point a2, Point b1, Point b2)
        {
            double d1 = GetValueFromLine(b1, a1, a2);
            double d2 = GetValueFromLine(b2, a1, a2);
            return d1 * d2 <= 0 && d1 != d2;
        }

        /// <summary>
        /// True when p lies on the segment a-b, allowing for rounding in computed points.
        /// </summary>
        public static bool PointInLineSegment(Point p, Point a, Point b)
        {
            double length2 = TwoPointDistance2(a, b);
            double tolerance = 1e-9 * Math.Max(1.0, Math.Max(Math.Max(Math.Abs(a.X), Math.Abs(a.Y)), Math.Max(Math.Abs(b.X), Math.Abs(b.Y))));
            if (length2 == 0)
            {
                return TwoPointDistance(p, a) <= tolerance;
            }
            double length = Math.Sqrt(length2);
            if (Math.Abs(GetValueFromLine(p, a, b)) / length > tolerance)
            {
                return false;
            }
            double t = ((p.X - a.X) * (b.X - a.X) + (p.Y - a.Y) * (b.Y - a.Y)) / length2;
            return t >= -tolerance / length && t <= 1 + tolerance / length;
        }

        /// <summary>
        /// Where the horizontal line at y crosses the segment a-b: x, and lambda, the position
        /// along the segment from 0 at a to 1 at b. False for no crossing or a horizontal segment.
        /// </summary>
        public static bool HorizontalLineAndLine(Point a, Point b, double y, ref double x, ref double lambda)
        {
            if (a.Y == b.Y)
            {
                return false;
            }
            double t = (y - a.Y) / (b.Y - a.Y);
            if (t < 0 || t > 1)
            {
                return false;
            }
            x = a.X + t * (b.X - a.X);
            lambda = t;
            return true;
        }

        /// <summary>
        /// Where the vertical line at x crosses the segment a-b: y, and lambda as above. It is the
        /// horizontal case with x and y swapped.
        /// </summary>
        public static bool VerticalLineAndLine(Point a, Point b, double x, ref double y, ref double lambda)
        {
            return HorizontalLineAndLine(new Point(a.Y, a.X), new Point(b.Y, b.X), x, ref y, ref lambda);
        }

        /// <summary>
        /// True when p is within the select distance of the segment a-b.
        /// </summary>
        public static bool SelectLine(Point p, Point a, Point b)
        {
            double length2 = TwoPointDistance2(a, b);
            double t = 0;
            if (length2 > 0)
            {
                t = ((p.X - a.X) * (b.X - a.X) + (p.Y - a.Y) * (b.Y - a.Y)) / length2;
                t = Math.Max(0, Math.Min(1, t));
            }
            double dx = a.X + t * (b.X - a.X) - p.X;
            double dy = a.Y + t * (b.Y - a.Y) - p.Y;
            return dx * dx + dy * dy <= c_select_distance * c_select_distance;
        }

        /// <summary>
        /// The angle of the line's slope in radians, from -PI/2 to PI/2.
        /// </summary>
        public static double GetSlopeAngleFromLine(Point a, Point b)
        {
            if (b.X == a.X)
            {
                return Math.PI / 2;
            }
            return Math.Atan((b.Y - a.Y) / (b.X - a.X));
        }
    }
}
