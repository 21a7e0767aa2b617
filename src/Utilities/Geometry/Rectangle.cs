/*
 * An axis-aligned box created only through its static factories, which store the min and max
 * corners. Contains counts points on the edges as inside.
 */
using System;

namespace Utilities.Geometry
{
    /// <summary>
    /// An axis-aligned rectangle with double coordinates; its edges count as inside.
    /// </summary>
    [Serializable]
    public class Rectangle
    {
        private double x_min;
        private double y_min;
        private double x_max;
        private double y_max;

        private Rectangle(double x_min, double y_min, double x_max, double y_max)
        {
            this.x_min = x_min;
            this.y_min = y_min;
            this.x_max = x_max;
            this.y_max = y_max;
        }

        /// <summary>
        /// The rectangle spanned by two opposite corners, given in any order.
        /// </summary>
        public static Rectangle FromDiagonalPoint(double x1, double y1, double x2, double y2)
        {
            // The corners are normalised. For example, (5, 1) and (2, 4) give x from 2 to 5 and y
            // from 1 to 4.
            return new Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Max(x1, x2), Math.Max(y1, y2));
        }

        public static Rectangle FromCentralPoint(double center_x, double center_y, double width, double height)
        {
            // For example, centre (10, 10) with width 4 and height 2 gives x from 8 to 12 and y
            // from 9 to 11. A negative width or height puts min above max, and then Contains is
            // false for every point.
            return new Rectangle(center_x - width * 0.5, center_y - height * 0.5, center_x + width * 0.5, center_y + height * 0.5);
        }

        public static Rectangle FromCentralPoint(Point center, double width, double height)
        {
            return FromCentralPoint(center.X, center.Y, width, height);
        }

        /// <summary>
        /// Uses inclusive comparisons, so a zero-size rectangle still contains its own single
        /// point.
        /// </summary>
        public bool Contains(Point p)
        {
            return p.X >= x_min && p.X <= x_max && p.Y >= y_min && p.Y <= y_max;
        }
    }
}
