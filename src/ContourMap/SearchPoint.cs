/*
 * Extends Point with a type tag, a searched flag and two untyped slots for search results.
 * Comparer orders points by an int insert index held in user_data, then by a double distance held
 * in user_data2. Disposal clears both slots before the base Point cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utilities.Dispose;

namespace ContourMap
{
	/// <summary>
	/// 搜索到的点类，当有多处交点时按x从左至右顺序排列
	/// </summary>
	[Serializable()]
	public class SearchPoint : Point
	{
		#region 释放资源
		/// <summary>
		/// 释放资源。
		/// </summary>
		/// <param name="disposing"></param>
		[NonSerialized]
		private bool disposed2 = false;
		protected override void Dispose(bool disposing)
		{
			if (disposed2) return;

			if (disposing)
			{
				this.user_data = null;
				this.user_data2 = null;
			}
			base.Dispose(disposing);
			disposed2 = true;
		}
		#endregion

		public bool searched = false;
		/// <summary>
		/// Both slots are NonSerialized, so after deserialization they are null, and Comparer
		/// cannot read them until they are set again.
		/// </summary>
		[NonSerialized()]
		public object user_data = null;
		[NonSerialized()]
		public object user_data2 = null;
		public enum PointType
		{
			eEndPointOfBorderLine,                // 边界线端点
			eBorderLineAndSubisoline,             // 边界线与等值线交点
			eNodePointOfFaultLine,                // 断层线节点
			eEndPointOfFaultLine,                 // 断层线端点
			eFaultLineAndSubIsoline,              // 断层线与等值线交点
			eFaultLineAndFaultLine,               // 断层线与断层线交点
		}
		public SearchPoint.PointType pointtype;

		public SearchPoint()
		{
			// Derived parameterless constructors run after this one and replace the type tag.
			this.pointtype = PointType.eEndPointOfBorderLine;
			this.x = 0;
			this.y = 0;
			this._elevation = 0;
		}
		public SearchPoint(SearchPoint.PointType pointtype)
		{
			this.pointtype = pointtype;
			this.x = 0;
			this.y = 0;
			this._elevation = 0;
		}
		public SearchPoint(SearchPoint.PointType pointtype, double x, double y)
		{
			this.pointtype = pointtype;
			this.x = x;
			this.y = y;
			this._elevation = 0;
		}
		public SearchPoint(SearchPoint.PointType pointtype, double x, double y, double elevation)
		{
			this.pointtype = pointtype;
			this.x = x;
			this.y = y;
			this._elevation = elevation;
		}
		/// <summary>
		/// 比较函数传给控件IComparable
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <returns></returns>
		static public int Comparer(SearchPoint p1, SearchPoint p2)
		{
			// Unboxing requires user_data to hold an int and user_data2 a double; null or any
			// other boxed type throws.
			int insert_index1 = (int)p1.user_data;
			double distance1 = (double)p1.user_data2;
			int insert_index2 = (int)p2.user_data;
			double distance2 = (double)p2.user_data2;

			// Example: indexes 2 and 2 with distances 5.0 and 3.0 return 1; indexes 1 and 2 return
			// -1 whatever the distances.
			if (insert_index1 == insert_index2)
			{
				if (distance1 == distance2)
				{
					return 0;
				}
				else if (distance1 < distance2)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			else
			{
				if (insert_index1 < insert_index2)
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
}
