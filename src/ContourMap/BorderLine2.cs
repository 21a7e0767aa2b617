/*
 * Keeps a border line as an ordered point list, with helpers to grow either end, read its ends,
 * test a point against the first segment and measure distance from the start.
 */
using System;
using System.Collections.Generic;
using Utilities.Geometry;

namespace ContourMap
{
	/// <summary>
	/// 边界线
	/// </summary>
	[Serializable()]
	public class BorderLine2 : List<Point>
    {
		public BorderLine2()
		{
		}
        /// <summary>
        /// 在链头上插入链尾的数据
        /// </summary>
        /// <param name="pt"></param>
		public void SetStartPoint(Point pt)
		{
			// Inserting at index 0 shifts every existing point one place, so prepending costs time
			// in proportion to the length.
			this.Insert(0, pt);
		}
        /// <summary>
        /// 在链尾插值
        /// </summary>
        /// <param name="pt"></param>
		public void SetEndPoint(Point pt)
		{
			this.Add(pt);
		}

		public Point GetStartPoint()
		{
			if (this.Count > 0)
			{
				return this[0];
			}
			else
				return null;
		}
		public Point GetEndPoint()
		{
			if (this.Count > 0)
            {
                return this[this.Count - 1];
            }
            else
                return null;
		}
		public bool Contains(Point pt)
		{
			if (this.Count >= 2)
			{
				// pt counts as on the line when Lines.GetValueFromLine against the first two
				// points returns exactly 0; this hides List<Point>.Contains, which calls through a
				// List<Point> reference still use.
				return Lines.GetValueFromLine(pt, this[0], this[1]) == 0;
			}
			return false;
		}
		public double GetDistanceFromStartPoint(Point pt)
		{
			Point start = this.GetStartPoint();
			return Lines.TwoPointDistance(pt, start);
		}
    }
}
