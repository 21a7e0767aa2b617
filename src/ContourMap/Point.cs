/*
 * Represents a 2-D coordinate with an elevation on top of the geometry library's Point, plus a
 * sampling-point subclass. The subclass adds a name, an empty flag and a non-serialized scratch
 * value that the search strategy uses as a per-sample mark.
 */
using System;

namespace ContourMap
{
    /// <summary>
    /// 二维坐标点类和样点类
    /// </summary>
    [Serializable]
    public class Point : Utilities.Geometry.Point
    {
        protected double _elevation = 0.0;
        /// <summary>
        /// 高程值
        /// </summary>
        public double Elevation
        {
            get { return _elevation; }
            set { this._elevation = value; }
        }
        public Point()
        {
            this.x = 0.0;
            this.y = 0.0;
            this._elevation = 0.0;
        }

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
            this._elevation = 0.0;
        }

        public Point(double x, double y, double elevation)
        {
            this.x = x;
            this.y = y;
            this._elevation = elevation;
        }


        /// <summary>
        /// Returns a new instance holding the same x, y and elevation.
        /// </summary>
        public Point Clone()
        {
            Point pt = new Point(x, y, _elevation);
            return pt;
        }

        /// <summary>
        /// Overload that compares X and Y only, each within 0.01; elevation is ignored. other must
        /// not be null.
        /// </summary>
        public bool Equals(Point other)
        {
            return Math.Abs(this.X - other.X) < 0.01 && Math.Abs(this.Y - other.Y) < 0.01;
        }

        /// <summary>
        /// Compares elevation alone, within 1e-6; the coordinates are ignored.
        /// </summary>
        public bool Equals_Elevation(Point other)
        {
            return Math.Abs(this.Elevation - other.Elevation) < 0.000001;
        }

        public override string ToString()
        {
            // Writes x, y and elevation separated by spaces, each with nine decimals.
            return String.Format("{0:F9} {1:F9} {2:F9}", this.x, this.y, this._elevation);
        }

        /// <summary>
        /// Both Add and Subtract change pt in place by offset's X and Y; elevation is left
        /// unchanged.
        /// </summary>
        static public void Add(ContourMap.Point pt, ContourMap.Point offset)
        {
            pt.X += offset.X;
            pt.Y += offset.Y;
        }

        static public void Subtract(ContourMap.Point pt, ContourMap.Point offset)
        {
            pt.X -= offset.X;
            pt.Y -= offset.Y;
        }

    }

    /// <summary>
    /// 样点类, 带高程值和是否样点是否为无效点的判断
    /// 派生于ContourMap.Point
    /// </summary>
    [Serializable]
    public class SamplingPoint : ContourMap.Point
    {
        /// <summary>
        /// 中间值，用于搜索器里存放临时距离及其他一些用途
        /// </summary>
        [NonSerialized]
        protected double _other;
        /// <summary>
        /// Used by SearchStrategy.Calculate as a claim flag: it is set to 1 while a grid point's
        /// quadrants are filled and reset to 0 afterwards.
        /// </summary>
        public double Other { get { return _other; } set { _other = value; } }
        /// <summary>
        /// 样点的名称: 站名
        /// </summary>
        public string name;
        /// <summary>
        /// 是否为空，用于分区等功能
        /// </summary>
        public bool IsEmpty { get { return _isempty; } set { _isempty = value; } }
        protected bool _isempty = false;

        public SamplingPoint()
        {
            this.x = 0.0;
            this.y = 0.0;
            this._elevation = 0.0;
        }

        public SamplingPoint(double x, double y, double elevation)
        {
            this.x = x;
            this.y = y;
            this._elevation = elevation;
        }

        public SamplingPoint(double x, double y, double elevation, bool empty)
        {
            this.x = x;
            this.y = y;
            this._elevation = elevation;
            this._isempty = empty;
        }


        /// <summary>
        /// Hides Point.Clone. It also copies the name and empty flag, but Other starts at its
        /// default.
        /// </summary>
        public new SamplingPoint Clone()
        {
            SamplingPoint pt = new SamplingPoint(x, y, _elevation, _isempty);
            pt.name = name;
            return pt;
        }

    }
}
