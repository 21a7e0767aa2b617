/*
 * A point carrying a lambda value, -MinValue by default; Comparer orders points by ascending
 * lambda and suits List.Sort.
 */
using System;
using System.Collections.Generic;
using Utilities.Geometry;
using Utilities.Dispose;

namespace ContourMap
{
	/// <summary>
	/// 线交叉调整时使用的点
	/// </summary>
	[Serializable]
	public class LambdaPoint : ContourMap.Point
	{
		public double Lambda
		{
			get { return lambda; }
			set { lambda = value; }
		}
		protected double lambda = double.MinValue;
		public LambdaPoint(double x, double y, double lambda)
		{
			this.X = x;
			this.Y = y;
			this.Lambda = lambda;
		}
		public static int Comparer(LambdaPoint p1, LambdaPoint p2)
		{
			if (p1.lambda == p2.lambda)
			{
				return 0;
			}
			else if (p1.lambda < p2.lambda)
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
