/*
 * A border or fault line held as a list of SearchPoint, into which extra points are inserted in
 * two phases. FindInsertPosition picks a segment with GetInsertVector and queues the point in
 * searching_point_list. It stores the target index in user_data and the distance from the segment
 * start in user_data2. FinishInsertSearchPoint then sorts the queue and splices the points into
 * the line. IndexMaxValue is n-1 for a border line and 2·(n-1) for a fault line, where n counts
 * the source points.
 */
using System;
using System.Collections.Generic;
using Utilities.Geometry;
using Utilities.Dispose;

namespace ContourMap
{
	/// <summary>
	/// 查找的边界线或者断层线
	/// </summary>
	[global::System.Serializable]
	internal class SearchLine : List<SearchPoint>, IDisposable
	{
		#region Dispose
		[NonSerialized]
		bool disposed = false;
		~SearchLine()
		{
			Dispose(false);
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;
			if (disposing)
			{
				borderline = null;
				faultline = null;
				if (searching_point_list != null)
				{
					foreach (var point in searching_point_list)
					{
						point.Dispose();
					}
					searching_point_list.Clear();
					searching_point_list = null;
				}
				foreach (var point in this)
				{
					point.Dispose();
				}
				Clear();
			}
			disposed = true;
		}
		#endregion
		#region EnumType
		public enum Type
		{
			eBorderLine,
			eFaultLine
		}
		#endregion
		#region Members
		public SearchLine.Type type;
		
		public int SourcePointCount
		{
			get
			{
				if (type == Type.eBorderLine)
				{
					return borderline.Count;
				}
				else
				{
					return faultline.Count;
				}
			}
		}
		
		public int IndexMaxValue
		{
			get
			{
				if (type == Type.eBorderLine)
				{
					return SourcePointCount - 1;
				}
				else
				{
					return (SourcePointCount - 1) * 2;
				}
			}
		}
		
		public BorderLine2 borderline;
		public FaultLine faultline;
		public List<SearchPoint> searching_point_list = new List<SearchPoint>();
		#endregion
		#region Construct
		public SearchLine() : base()
		{
			this.type = SearchLine.Type.eBorderLine;
		}
		
		public SearchLine(SearchLine.Type type) : base()
		{
			this.type = type;
		}

		/// <summary>
		/// Each pass takes the leading run of points that share one user_data and inserts them at
		/// that index plus offset. The offset grows by the run length to cover earlier insertions.
		/// This needs the sort to group equal user_data values in ascending order. Values 2, 2 and
		/// 5 insert two points at index 2, then one at 7.
		/// </summary>
		public void FinishInsertSearchPoint()
		{
			searching_point_list.Sort(SearchPoint.Comparer);
			var offset = 0;
			while (searching_point_list.Count > 0)
			{
				var index1 = 0;
				var insert_point_index = (int)searching_point_list[0].user_data;
				while (index1 + 1 < searching_point_list.Count)
				{
					var p = searching_point_list[index1 + 1];
					if ((int)p.user_data != insert_point_index)
					{
						break;
					}
					index1++;
				}
				var count = index1 + 1;
				if (count > 0)
				{
					this.InsertRange(insert_point_index + offset, searching_point_list.GetRange(0, count));
					searching_point_list.RemoveRange(0, count);
					offset += count;
				}
			}
			searching_point_list.Clear();
		}
		
		/// <summary>
		/// 在边界线上寻找插入点位置
		/// </summary>
		/// <param name="point"></param>
		/// <param name="last_point"></param>
		/// <param name="index"></param>
		public void FindInsertPosition(SearchPoint point, Point last_point, int index)
		{
			int start = 0;
			int end = 0;
			GetInsertVector(last_point, index, out start, out end);
			
			// user_data is the end index, so the point goes in before this[end]. user_data2 is
			// stored for the sort.
			point.user_data = end;
			point.user_data2 = Lines.TwoPointDistance(point, this[start]);

			searching_point_list.Add(point);
		}
		
		/// <param name="index"></param>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <param name="direction">0:get value from index to index+1 as the insert vector, 1:get value from index2 to index2-1 as the insert vector</param>
		private void SetStartEndByDirection(int index, out int start, out int end, int direction)
		{
			// Direction 0 keeps the segment (index, index+1); direction 1 mirrors it from
			// IndexMaxValue. For a fault line of 4 points, IndexMaxValue is 6, and index 1 gives
			// start 4 and end 5.
			if (direction == 0)
			{
				start = index;
				end = start + 1;
			}
			else
			{
				start = IndexMaxValue - (index + 1);
				end = start + 1;
			}
		}
		
		/// <summary>
		/// The sign of GetValueFromLine tells which side of segment index..index+1 last_point lies
		/// on. That side and the segment's orientation choose the direction, and for each
		/// orientation the two sides choose opposite directions. Vertical segments are handled
		/// before the slope is computed, so K never divides by zero. A zero result is treated like
		/// a negative one, and a horizontal segment (K=0) takes the non-positive slope branch.
		/// </summary>
		private void GetInsertVector(Point last_point, int index, out int start, out int end)
		{
			var v1 = this[index];
			var v2 = this[index + 1];
			var result = Lines.GetValueFromLine(last_point, v1, v2);
			if (result > 0)
			{
				if (v1.X == v2.X)
				{
					if (v1.Y > v2.Y)
					{// 弧线方向 ， 垂直向下
						SetStartEndByDirection(index, out start, out end, 0);
					}
					else
					{// 弧线方向 ， 垂直向上
						SetStartEndByDirection(index, out start, out end, 1);
					}
				}
				else
				{
					var K = (v1.Y - v2.Y) / (v1.X - v2.X);
					if (K > 0)
					{
						if (v1.X > v2.X)
						{// 弧线方向 ， 斜向左下
							SetStartEndByDirection(index, out start, out end, 1);
						}
						else
						{// 弧线方向 ， 斜向右上
							SetStartEndByDirection(index, out start, out end, 0);
						}
					}
					else
					{
						if (v1.X > v2.X)
						{// 弧线方向 ， 斜向左上
							SetStartEndByDirection(index, out start, out end, 1);
						}
						else
						{// 弧线方向 ， 斜向右下
							SetStartEndByDirection(index, out start, out end, 0);
						}
					}
				}
			}
			else
			{
				if (v1.X == v2.X)
				{
					if (v1.Y > v2.Y)
					{// 弧线方向 ， 垂直向下
						SetStartEndByDirection(index, out start, out end, 1);
					}
					else
					{// 弧线方向 ， 垂直向上
						SetStartEndByDirection(index, out start, out end, 0);
					}
				}
				else
				{
					var K = (v1.Y - v2.Y) / (v1.X - v2.X);
					if (K > 0)
					{
						if (v1.X > v2.X)
						{// 弧线方向 ， 斜向左下
							SetStartEndByDirection(index, out start, out end, 0);
						}
						else
						{// 弧线方向 ， 斜向右上
							SetStartEndByDirection(index, out start, out end, 1);
						}
					}
					else
					{
						if (v1.X > v2.X)
						{// 弧线方向 ， 斜向左上
							SetStartEndByDirection(index, out start, out end, 0);
						}
						else
						{// 弧线方向 ， 斜向右下
							SetStartEndByDirection(index, out start, out end, 1);
						}
					}
				}
			}
		}
		
		#endregion
	}
}
