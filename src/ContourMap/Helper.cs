/*
 * Turns a point list into a smooth curve and either appends it to a GraphicsPath or draws it on a
 * Graphics with the given pen, using one of three schemes: polynomials over two-segment windows, a
 * sliding polynomial per segment, or a quadratic B-spline. It also has a point-in-polygon test
 * built on GraphicsPath. The processor is matched by exact runtime type, so any other object gets
 * nothing added or drawn. All methods are static and share no state.
 */
using MathNet.Numerics.Interpolation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using MathNet.Numerics.Approximate;

namespace ContourMap
{
    public class Helper
    {

        /// <summary>
        /// Fits one polynomial per window of three or four points and samples it at ten equal
        /// steps. Consecutive windows share their end point, so the pieces join.
        /// </summary>
        public static void InterpolationSmoothingCurve3(object processor, PointF[] pointf, bool closed, Pen pen)
        {
            if (pointf.Length < 3 || processor == null)
                return;
            IInterpolation interX = null;

            IInterpolation interY = null;

            // Closed input loops while j+2 <= Length; open input loops while j+2 < Length. With 5
            // open points the windows are 0..2 and 2..4; with 5 closed points they are 0..2 and
            // 2,3,4,0.
            for (int j = 0; !(j + 2 > pointf.Length || !closed) || (j + 2 < pointf.Length && !closed); j += 2)
            {
                List<PointF> window_points = new List<PointF>(4);
                window_points.Add(pointf[j]);
                window_points.Add(pointf[j + 1]);
                // The modulo only wraps when closed and j+2 == Length, which makes the last window
                // end on the first point.
                window_points.Add(pointf[((j + 2) + pointf.Length) % pointf.Length]);
                // A fourth point is added only to reach the last point: the first point when
                // closed and j == Length-3, or the final point when open and j == Length-4.
                if (pointf.Length - j - 3 == 0)
                {
                    if (closed)
                    {
                        window_points.Add(pointf[((j + 3) + pointf.Length) % pointf.Length]);
                    }
                }
                else if (pointf.Length - j - 3 == 1)
                {
                    if (!closed)
                    {
                        window_points.Add(pointf[((j + 3) + pointf.Length) % pointf.Length]);
                    }
                }
                IList<double> x = new List<double>(window_points.Count);
                IList<double> y = new List<double>(window_points.Count);
                for (int i = 0; i < window_points.Count; i++)
                {
                    x.Add(window_points[i].X);
                    y.Add(window_points[i].Y);
                }
                // Nodes are spread evenly over [0,10] whatever the window size, so the loop below
                // covers the whole window.
                interX = Barycentric.InterpolatePolynomialEquidistant(0, 10, x);
                interY = Barycentric.InterpolatePolynomialEquidistant(0, 10, y);
                // Ten segments from k to k+1 run across parameter 0..10. Coordinates are cut to
                // int, so the curve snaps to whole pixels.
                for (double k = 0; k < 10; k++)
                {
                    if (processor.GetType() == typeof(System.Drawing.Drawing2D.GraphicsPath))
                    {
                        GraphicsPath gp = processor as GraphicsPath;
                        gp.AddLine((int)interX.Interpolate(k), (int)interY.Interpolate(k), (int)interX.Interpolate(k + 1), (int)interY.Interpolate(k + 1));
                    }
                    else if (processor.GetType() == typeof(System.Drawing.Graphics))
                    {
                        Graphics gr = processor as Graphics;
                        gr.DrawLine(pen, (int)interX.Interpolate(k), (int)interY.Interpolate(k), (int)interX.Interpolate(k + 1), (int)interY.Interpolate(k + 1));
                    }
                }
            }
        }






        /// <summary>
        /// 局部拉格朗日插值绘制
        /// </summary>
        /// <param name="closed">曲线是否闭合</param>
        public static void InterpolationSmoothingCurve2(object processor, PointF[] pointf, bool closed, Pen pen)
        {
            if (pointf.Length < 3 || processor == null)
                return;
            IInterpolation interX = null;
            IInterpolation interY = null;
            // Each pass draws only the span from point j to point j+1. The fitted window runs from
            // j-1 to j+2 so that span has neighbours on both sides.
            for (int j = 0; j < pointf.Length; j++)
            {
                List<PointF> window_points = new List<PointF>(4);
                if (closed)
                { 
                    window_points.Add(pointf[(j - 1 + pointf.Length) % pointf.Length]);
                    window_points.Add(pointf[(j + pointf.Length) % pointf.Length]);
                    window_points.Add(pointf[(j + 1 + pointf.Length) % pointf.Length]);
                    window_points.Add(pointf[(j + 2 + pointf.Length) % pointf.Length]);
                }
                else
                {
                    if (!(j - 1 < 0))
                        window_points.Add(pointf[j - 1]);
                    window_points.Add(pointf[j]);
                    if(j+1<pointf.Length)
                        window_points.Add(pointf[j + 1]);
                    if(j+2<pointf.Length)
                        window_points.Add(pointf[j + 2]);
                }
                IList<double> T = new List<double>(window_points.Count);
                IList<double> x = new List<double>(window_points.Count);
                IList<double> y = new List<double>(window_points.Count);


                for (int i = 0; i < window_points.Count; i++)
                {
                    if (j == 0 && !closed)
                    {
                        // At the open start there is no j-1. Shifting by one keeps point j at
                        // parameter (j+1)*10, which is where the drawing loop below expects it.
                        T.Add((j + i + 1)*10);
                    }
                    else
                    {
                        T.Add((j + i) * 10);
                    }
                    x.Add(window_points[i].X);
                    y.Add(window_points[i].Y);
                }
                // An open curve's last point gives a two-point window and is skipped; it has no
                // following span anyway.
                if (window_points.Count < 3)
                    continue;
                interX = MathNet.Numerics.Interpolate.Polynomial(T, x);
                interY = MathNet.Numerics.Interpolate.Polynomial(T, y);
                // Parameters (j+1)*10 to (j+2)*10 go from point j to point j+1 in ten one-unit
                // steps. For closed input the final pass wraps from the last point back to the
                // first.
                for (double t = (j + 1) * 10; t < (j + 2) * 10; t++)
                {
                    if (processor.GetType() == typeof(System.Drawing.Drawing2D.GraphicsPath))
                    {
                        GraphicsPath gp = processor as GraphicsPath;
                        gp.AddLine((int)interX.Interpolate(t), (int)interY.Interpolate(t), (int)interX.Interpolate(t+1), (int)interY.Interpolate(t+1));
                    }
                    else if (processor.GetType() == typeof(System.Drawing.Graphics))
                    {
                        Graphics gr = processor as Graphics;
                        gr.DrawLine(pen, (int)interX.Interpolate(t), (int)interY.Interpolate(t), (int)interX.Interpolate(t + 1), (int)interY.Interpolate(t + 1));
                    }
                }
            }
        }
        /// <summary>
        /// 样条插值
        /// </summary>
        public static void InterpolationSmoothingCurve(object processor, PointF[] pointf, bool closed, Pen pen = null)
        {
            if (processor == null || pointf.Length <= 0)
                return ;
            // Copies each point's coordinates into a control point for the spline. The curve's
            // shape and its closing come from ToStandardSmoothCurve.
            ControlPoint[] control_points = new ControlPoint[pointf.Length];
            for (int i = 0; i < pointf.Length; i++)
            {
                control_points[i] = ControlPoint.Zero;
                control_points[i].x = pointf[i].X;
                control_points[i].y = pointf[i].Y;
            }
            QuadraticBSpline bSpline = new QuadraticBSpline(control_points);
            if (processor.GetType() == typeof(System.Drawing.Drawing2D.GraphicsPath))
            {
                GraphicsPath gp = processor as GraphicsPath;
                gp.AddLines(bSpline.ToStandardSmoothCurve(closed));
            }
            else if (processor.GetType() == typeof(System.Drawing.Graphics))
            {
                Graphics gr = processor as Graphics;
                gr.DrawLines(pen, bSpline.ToStandardSmoothCurve(closed));
            }
        }

        // 判断点是否在多边形内部
        // In some cases may use ray intersection test, this is not good at hole existed.
        public static bool PointInPolygon(Point test_point, List<Point> point_list)
        {
            if (point_list.Count < 3) return false;
            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            // Adds an edge for each consecutive pair. CloseFigure then joins the last point back
            // to the first.
            for (int i = 0; i < point_list.Count - 1; i++)
            {
                path.AddLine(point_list[i].ToPointF(), point_list[i + 1].ToPointF());
            }
            path.CloseFigure();
            // IsVisible tests against the path's filled interior. The path is disposed afterwards,
            // as it owns a native handle.
            bool visible = path.IsVisible(test_point.ToPointF());
            path.Dispose();
            return visible;
        }


    }
}
