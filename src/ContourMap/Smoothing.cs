/*
 * Smoothing settings for a set of isolines: the method (none, mean value or B-spline), the mean
 * value degree (10 by default) and a reduce factor (1 by default). Changing any of them through
 * its property sets smoothing_changed, while writing the public fields directly does not. Clone
 * copies the three settings into a new object that shares the isolines reference, and its
 * smoothing_changed starts false.
 */
using System;
using Utilities.Dispose;

namespace ContourMap
{
	[global::System.Serializable]
	public class Smoothing : Utilities.Dispose.ResourceDispose
	{
		#region Dispose
		[NonSerialized]
		bool disposed2 = false;
		protected override void Dispose(bool disposing)
		{
			if (disposed2) return;
			if (disposing)
			{
				isolines = null;
			}
			base.Dispose(disposing);
			disposed2 = true;
		}
		#endregion
		
		public enum eSmoothingWay
		{
			/// <summary>
			/// 无平滑
			/// </summary>
			eNone = 0, 
			/// <summary>
			/// 平均值平滑
			/// </summary>
			eMeanValue = 1,
			/// <summary>
			/// b样条
			/// </summary>
			eBspline = 2,
		}
		
		#region Members
		public Isolines isolines;
		protected eSmoothingWay smoothing_way;
		/// <summary>
		/// SmoothingWay property
		/// </summary>
		public eSmoothingWay SmoothingWay
		{
			get { return smoothing_way; }
			set
			{
				smoothing_way = value;
				smoothing_changed = true;
			}
		}
		
		public int MeanValueSmoothingDegree
		{
			get { return mean_value_smoothing_degree; }
			set
			{
				mean_value_smoothing_degree = value;
				smoothing_changed = true;
			}
		}
		public int ReduceFactor
		{
			get { return reduce_factor; }
			set
			{
				reduce_factor = value;
				smoothing_changed = true;
			}
		}

		
		public bool smoothing_changed = false;
		public int mean_value_smoothing_degree = 10;
		private int reduce_factor = 1;
		#endregion
		
		#region 构造函数和析构函数

		public Smoothing(Isolines isolines)
		{
			this.isolines = isolines;
		}

		public void Clear()
		{

		}
		#endregion

		/// <summary>
		///  深表copy
		/// </summary>
		/// <returns></returns>
		public Smoothing Clone()
		{
			Smoothing s = new Smoothing(isolines);
			s.smoothing_way = smoothing_way;
			s.mean_value_smoothing_degree = mean_value_smoothing_degree;
			s.reduce_factor = reduce_factor;
			return s;
		}
	}
}
