using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Point = Utilities.Geometry.Point;

namespace Utilities.Transform
{
    /// <summary>
    /// The world-to-screen transform: matrix maps world coordinates to screen coordinates.
    /// </summary>
    public class TransformMatrix
    {
        public Matrix matrix;

        public TransformMatrix()
        {
            matrix = new Matrix();
        }

        public bool IsIdentity
        {
            get { return matrix.IsIdentity; }
        }

        /// <summary>
        /// Moves the point from world to screen coordinates in place.
        /// </summary>
        public void WorldToScreen(Point p)
        {
            WorldToScreen(new Point[] { p });
        }

        /// <summary>
        /// Moves every point from world to screen coordinates in place.
        /// </summary>
        public void WorldToScreen(IEnumerable<Point> points)
        {
            List<Point> list = new List<Point>(points);
            PointF[] screen = new PointF[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                screen[i] = list[i].ToPointF();
            }
            matrix.TransformPoints(screen);
            for (int i = 0; i < list.Count; i++)
            {
                list[i].X = screen[i].X;
                list[i].Y = screen[i].Y;
            }
        }
    }
}
