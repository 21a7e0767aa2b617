// Stand-in: MathNet.Numerics.Approximate (ControlPoint, QuadraticBSpline) is in no served
// Math.NET release. This is a small replacement with only the members ContourMap calls.
using System.Collections.Generic;
using System.Drawing;

namespace MathNet.Numerics.Approximate
{
    public struct ControlPoint
    {
        public static readonly ControlPoint Zero = new ControlPoint();

        public double x;
        public double y;
    }

    /// <summary>
    /// A uniform quadratic B-spline over the control points.
    /// </summary>
    public class QuadraticBSpline
    {
        /// <summary>
        /// Points computed on each curve segment.
        /// </summary>
        private const int c_segment_steps = 8;

        private readonly ControlPoint[] control_points;

        public QuadraticBSpline(ControlPoint[] control_points)
        {
            this.control_points = control_points;
        }

        /// <summary>
        /// The curve as a polyline. Segment i runs from the midpoint of control points i and i+1
        /// to the midpoint of i+1 and i+2. An open curve repeats its end points, so that it
        /// starts at the first control point and ends at the last; a closed one wraps round and
        /// ends where it starts.
        /// </summary>
        public PointF[] ToStandardSmoothCurve(bool closed)
        {
            int count = control_points.Length;
            List<ControlPoint> points = new List<ControlPoint>(control_points);
            if (closed)
            {
                points.Add(control_points[0]);
                points.Add(control_points[1 % count]);
            }
            else
            {
                points.Insert(0, control_points[0]);
                points.Add(control_points[count - 1]);
            }
            List<PointF> curve = new List<PointF>(count * c_segment_steps + 1);
            for (int i = 0; i < count; i++)
            {
                for (int k = (i == 0 ? 0 : 1); k <= c_segment_steps; k++)
                {
                    double t = (double)k / c_segment_steps;
                    double b0 = 0.5 * (1 - t) * (1 - t);
                    double b1 = 0.5 + t - t * t;
                    double b2 = 0.5 * t * t;
                    curve.Add(new PointF(
                        (float)(b0 * points[i].x + b1 * points[i + 1].x + b2 * points[i + 2].x),
                        (float)(b0 * points[i].y + b1 * points[i + 1].y + b2 * points[i + 2].y)));
                }
            }
            return curve.ToArray();
        }
    }
}
