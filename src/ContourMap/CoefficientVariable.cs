/*
 * Holds one term of a linear expression: a coefficient times the grid unknown indexed by i and j,
 * with an optional grid point reference that is dropped on dispose.
 */
using System;
using Utilities.Dispose;

namespace ContourMap
{
	/// <summary>
	/// 系数变量类，一般地：系数存储在coefficient，变量的脚标存储在i、j
	/// </summary>
	[Serializable()]
	public class CoefficientVariable : ResourceDispose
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
				this.point = null;
			}
			base.Dispose(disposing);
			disposed2 = true;
		}
		#endregion

		/// <summary>
		/// 如果是常数CoefficientVariable，那么该type是将点放入的主要的type
		/// </summary>
		public GridPoint point = null;
		public bool common = true;

		public double coefficient;
		public int i;
		public int j;
		public CoefficientVariable(double coefficient)
		{
			this.coefficient = coefficient;
			// Indices of -1 mark a term with no grid unknown, which is what the single-argument
			// constructor builds.
			this.i = -1;
			this.j = -1;
		}
		public CoefficientVariable(double coefficient, int i, int j)
		{
			this.coefficient = coefficient;
			this.i = i;
			this.j = j;
		}
	}
}
