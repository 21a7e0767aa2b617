/*
 * Static drawing and plane-geometry helpers. Three smoothing routines turn a point array into
 * short straight segments and send them to a processor whose exact runtime type, compared with
 * GetType(), picks the output: DrawXORLine in blue on GDI.GDIDraw, AddLine on GraphicsPath, or
 * DrawLine with the given pen on Graphics; any other type draws nothing, and every coordinate is
 * truncated to int. The remaining methods test segments: a bounding-box check, a signed
 * side-of-line value, a straddle-based crossing test built on that value, and a slope angle.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Isoline
{
	/** 一些辅助方法
	*/
	
	public class Helper
	{
        // 插值画线
        public static void InterpolationSmoothingCurve3(object processor, PointF[] pointf, bool closed, Pen pen)
        {
            // Fewer than three points or a null processor draws nothing; a null pointf array
            // throws here because Length is read first.
            if (pointf.Length < 3 || processor == null)
            {
                return;
            }
            // One equidistant polynomial per coordinate, re-initialised for every window.
            MathNet.Numerics.Interpolation.Algorithms.EquidistantPolynomialInterpolation intp1
                = new MathNet.Numerics.Interpolation.Algorithms.EquidistantPolynomialInterpolation();

            MathNet.Numerics.Interpolation.Algorithms.EquidistantPolynomialInterpolation intp2
                = new MathNet.Numerics.Interpolation.Algorithms.EquidistantPolynomialInterpolation();

            // Windows start at every second point, so neighbouring windows share an end point.
            // Open input of 5 points gives windows at 0 and 2; closed input of 5 also gives 0 and
            // 2, the second wrapping round to point 0.
            for (int i = 0; (i + 2 <= pointf.Length && closed) || (i + 2 < pointf.Length && !closed); i += 2)
            {
                List<PointF> localpoints = new List<PointF>(4);
                localpoints.Add(pointf[i]);
                localpoints.Add(pointf[i + 1]);
                localpoints.Add(pointf[(i + 2 + pointf.Length) % pointf.Length]);
                // A fourth point is added only when it is the last point of open input or the
                // wrap-around point of closed input: open length 4 takes points 0 to 3 in one
                // window, closed length 5 at i = 2 takes 2, 3, 4, 0.
                if (((pointf.Length - i - 3) == 0))
                {
                    if (closed)
                    {
                        localpoints.Add(pointf[(i + 3 + pointf.Length) % pointf.Length]);
                    }
                }
                else if (((pointf.Length - i - 3) == 1))
                {
                    if (!closed)
                    {
                        localpoints.Add(pointf[(i + 3 + pointf.Length) % pointf.Length]);
                    }
                }

                IList<double> xls = new List<double>(localpoints.Count);
                IList<double> yls = new List<double>(localpoints.Count);
                for (int j = 0; j < localpoints.Count; j++)
                {
                    xls.Add(localpoints[j].X);
                    yls.Add(localpoints[j].Y);
                }
                // Samples are spread evenly over parameter 0 to 10, so the polynomial passes
                // through the window points at equal parameter steps whatever their real
                // distances.
                intp1.Init(0, 10, xls);
                intp2.Init(0, 10, yls);

                // Ten unit steps draw the window as ten straight pieces from parameter 0 to 10.
                for (double j = 0; j < 10; j++)
                {
                    if (processor.GetType() == typeof(GDI.GDIDraw))
                    {
                        GDI.GDIDraw route = processor as GDI.GDIDraw;
                        route.DrawXORLine((int)intp1.Interpolate(j), (int)intp2.Interpolate(j),
                            (int)intp1.Interpolate(j + 1), (int)intp2.Interpolate(j + 1),
                            System.Drawing.Color.Blue);
                    }
                    else if (processor.GetType() == typeof(System.Drawing.Drawing2D.GraphicsPath))
                    {
                        System.Drawing.Drawing2D.GraphicsPath graph = processor as System.Drawing.Drawing2D.GraphicsPath;
                        graph.AddLine((int)intp1.Interpolate(j), (int)intp2.Interpolate(j),
                            (int)intp1.Interpolate(j + 1), (int)intp2.Interpolate(j + 1));
                    }
                    else if (processor.GetType() == typeof(System.Drawing.Graphics))
                    {
                        System.Drawing.Graphics graph = processor as System.Drawing.Graphics;
                        graph.DrawLine(pen, (int)intp1.Interpolate(j), (int)intp2.Interpolate(j),
                            (int)intp1.Interpolate(j + 1), (int)intp2.Interpolate(j + 1));
                    }
                }
            }
        }

        // 插值画线
        public static void InterpolationSmoothingCurve2(object processor, PointF[] pointf, bool closed, Pen pen)
        {
            // Same guard as InterpolationSmoothingCurve3.
            if (pointf.Length < 3 || processor == null)
            {
                return;
            }

            MathNet.Numerics.Interpolation.Algorithms.PolynomialInterpolation intp1
                = new MathNet.Numerics.Interpolation.Algorithms.PolynomialInterpolation();

            MathNet.Numerics.Interpolation.Algorithms.PolynomialInterpolation intp2
                = new MathNet.Numerics.Interpolation.Algorithms.PolynomialInterpolation();
            // Each pass draws the piece from pointf[i] to pointf[i + 1] using a polynomial through
            // up to four neighbours i - 1 to i + 2; closed input wraps indices, so the last pass
            // joins the final point to the first.
            for (int i = 0; i < pointf.Length; i++)
            {
                List<PointF> localpoints = new List<PointF>(4);
                if (closed)
                {
                    localpoints.Add(pointf[(i - 1 + pointf.Length) % pointf.Length]);
                    localpoints.Add(pointf[(i + pointf.Length) % pointf.Length]);
                    localpoints.Add(pointf[(i + 1 + pointf.Length) % pointf.Length]);
                    localpoints.Add(pointf[(i + 2 + pointf.Length) % pointf.Length]);
                }
                else
                {
                    // Open input drops neighbours that fall outside the array, leaving 2 to 4
                    // points.
                    if (i - 1 >= 0)
                    {
                        localpoints.Add(pointf[i - 1]);
                    }
                    localpoints.Add(pointf[i]);
                    if (i + 1 < pointf.Length)
                    {
                        localpoints.Add(pointf[i + 1]);
                    }
                    if (i + 2 < pointf.Length)
                    {
                        localpoints.Add(pointf[i + 2]);
                    }
                }
                IList<double> ts = new List<double>(localpoints.Count);
                IList<double> xs = new List<double>(localpoints.Count);
                IList<double> ys = new List<double>(localpoints.Count);
                for (int j = 0; j < localpoints.Count; j++)
                {
                    // Parameters are spaced 10 apart so pointf[i] always sits at t = (i + 1) * 10;
                    // at i = 0 with no i - 1 neighbour the window shifts one slot. Example open: i
                    // = 0 puts points 0, 1, 2 at t = 10, 20, 30; i = 2 puts points 1 to 4 at 20 to
                    // 50.
                    if (i == 0 && !closed)
                    {
                        ts.Add((i + j + 1) * 10);
                    }
                    else
                    {
                        ts.Add((i + j) * 10);
                    }
                    xs.Add(localpoints[j].X);
                    ys.Add(localpoints[j].Y);
                }
                // A two-point window occurs only for the last point of open input, where no piece
                // follows, so it is skipped.
                if (localpoints.Count >= 3)
                {
                    intp1.Init(ts, xs);
                    intp2.Init(ts, ys);
                    // Ten unit steps from (i + 1) * 10 to (i + 2) * 10 cover exactly the span
                    // between pointf[i] and pointf[i + 1].
                    for (double j = (i + 1) * 10; j < (i + 2) * 10; j = j + 1)
                    {
                        if (processor.GetType() == typeof(GDI.GDIDraw))
                        {
                            GDI.GDIDraw route = processor as GDI.GDIDraw;
                            route.DrawXORLine((int)intp1.Interpolate(j), (int)intp2.Interpolate(j),
                                (int)intp1.Interpolate(j + 1), (int)intp2.Interpolate(j + 1),
                                System.Drawing.Color.Blue);
                        }
                        else if (processor.GetType() == typeof(System.Drawing.Drawing2D.GraphicsPath))
                        {
                            System.Drawing.Drawing2D.GraphicsPath graph = processor as System.Drawing.Drawing2D.GraphicsPath;
                            graph.AddLine((int)intp1.Interpolate(j), (int)intp2.Interpolate(j),
                                (int)intp1.Interpolate(j + 1), (int)intp2.Interpolate(j + 1));
                        }
                        else if (processor.GetType() == typeof(System.Drawing.Graphics))
                        {
                            System.Drawing.Graphics graph = processor as System.Drawing.Graphics;
                            graph.DrawLine(pen, (int)intp1.Interpolate(j), (int)intp2.Interpolate(j),
                                (int)intp1.Interpolate(j + 1), (int)intp2.Interpolate(j + 1));
                        }
                    }
                }
            }
        }

        // 插值平滑
        public static void InterpolationSmoothingCurve(object processor, PointF[] pointf, bool closed, Pen pen)
        {
            // Unlike the other two routines this accepts one or two points; what is drawn then
            // depends on ToSmoothCurve.
            if (processor == null || pointf.Length <= 0)
            {
                return;
            }
            // 首先转换成ControlPoint类型              
            MathNet.Numerics.Approximate.ControlPoint[] cp = new MathNet.Numerics.Approximate.ControlPoint[pointf.Length];
            for (int i = 0; i < pointf.Length; i++)
            {
                cp[i] = MathNet.Numerics.Approximate.ControlPoint.Zero;
                cp[i].x = pointf[i].X; cp[i].y = pointf[i].Y;
            }
            MathNet.Numerics.Approximate.QuadraticBSpline QBS = new MathNet.Numerics.Approximate.QuadraticBSpline();
            QBS.Init(cp);

            // The returned points are joined in order with straight lines; a null result or a
            // single point draws nothing.
            List<MathNet.Numerics.Approximate.ControlPoint> ls=QBS.ToSmoothCurve(closed);

            if (ls != null)
            {
                // 直接连结各点
                for (int i = 0; i < (ls.Count - 1); i++)
                {
                    if (processor.GetType() == typeof(GDI.GDIDraw))
                    {
                        GDI.GDIDraw route = processor as GDI.GDIDraw;
                        route.DrawXORLine((int)ls[i].x, (int)ls[i].y, (int)ls[i + 1].x, (int)ls[i + 1].y,
                            System.Drawing.Color.Blue);
                    }
                    else if (processor.GetType() == typeof(System.Drawing.Drawing2D.GraphicsPath))
                    {
                        System.Drawing.Drawing2D.GraphicsPath graph = processor as System.Drawing.Drawing2D.GraphicsPath;
                        graph.AddLine((int)ls[i].x, (int)ls[i].y, (int)ls[i + 1].x, (int)ls[i + 1].y);
                    }
                    else if (processor.GetType() == typeof(System.Drawing.Graphics))
                    {
                        System.Drawing.Graphics graph = processor as System.Drawing.Graphics;
                        graph.DrawLine(pen, (int)ls[i].x, (int)ls[i].y, (int)ls[i + 1].x, (int)ls[i + 1].y);
                    }
                }
            }
        }

		// 判断一个点是否在一条线段上
		public static bool PointInLine(PointF point, PointF host1, PointF host2) {
			// Each product is zero or negative only when that coordinate lies between the two host
			// values, so the result is true for any point inside or on the segment's axis-aligned
			// bounding box; host (0,0),(4,2) and point (2,1) give -4 and -1, so true.
			float x = (point.X-host1.X)*(point.X-host2.X);
			float y = (point.Y-host1.Y)*(point.Y-host2.Y);

			return x<=0 && y<=0;
		}
		
		// 判断一条线段是否被某个坐标系带入之后存在正值和负值
		public static float GetValueFromLine(PointF point, PointF host1, PointF host2) {
			// Vertical and horizontal host lines are handled first so no division by a zero X
			// difference happens; the result is the signed offset along X or Y.
			if (host1.X == host2.X) {
				return point.X-host1.X;
			}
			else if (host1.Y == host2.Y) {
				return point.Y-host1.Y;
			}
			else {
				// Otherwise returns point.Y minus the line's Y at point.X, with slope (y1 -
				// y2)/(x1 - x2) and intercept (x1*y2 - x2*y1)/(x1 - x2); zero means on the line
				// and the sign gives the side. Example: host (0,0),(2,2) and point (1,3) give 3 -
				// 1 = 2.
				return point.Y - ( (host1.Y-host2.Y)/ (host1.X-host2.X) * point.X
			                    + (host1.X*host2.Y-host2.X*host1.Y)/ (host1.X-host2.X) );
			}
		}
		
		// 判断两条线段是否交叉
		public static bool IsIntersect(PointF guest1, PointF guest2, PointF host1, PointF host2) {
			// Each segment's end points must give values of opposite sign, or zero, against the
			// other segment's line; the <= 0 makes touching ends and an end lying on the other
			// line count as crossing.
			if (    (GetValueFromLine(guest1, host1, host2) * GetValueFromLine(guest2, host1, host2) <= 0)
			     && (GetValueFromLine(host1, guest1, guest2) * GetValueFromLine(host2, guest1, guest2) <= 0) ) {
				return true;
			}
            return false;
		}
		
		// 获得线段的倾斜角
		public static float GetSlopeAngleFromLine(PointF p1, PointF p2) {
			// Vertical segments return pi/2 directly; otherwise Atan of the slope lies strictly
			// between -pi/2 and pi/2, so direction is lost: (0,0)-(1,1) and (1,1)-(0,0) both give
			// pi/4.
			if (p1.X == p2.X) {
				return (float)(Math.PI/2);
			}
			double angle = (p1.Y-p2.Y)/(p1.X-p2.X);
			return (float)Math.Atan(angle);
		}
	}
}
