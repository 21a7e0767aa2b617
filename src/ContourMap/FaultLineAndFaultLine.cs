/*
 * Describes a crossing of two fault lines as a search point, recording each line and the start and
 * end indices of the crossed segment, plus an optional InsertParameter. InsertParameter groups two
 * fault lines, an index and two points. Disposal drops references and disposes the InsertParameter
 * before passing to the base classes.
 */
using System;
using Utilities.Dispose;

namespace ContourMap
{
	/// <summary>
	/// [实体类]: 断层线与断层线的交点数据类型，当有多处交点时按x从左至右顺序排列
	/// </summary>
	[Serializable()]
	public class FaultLineAndFaultLine : SearchPoint
	{
		#region 释放资源
		/// <summary>
		/// 释放资源。
		/// </summary>
		/// <param name="disposing"></param>
		[NonSerialized]
		private bool disposed3 = false;
		protected override void Dispose(bool disposing)
		{
			// Each class level keeps its own flag, so a repeated call skips this level's cleanup
			// while the base levels check their own flags.
			if (disposed3) return;

			if (disposing)
			{
				this.faultline = null;

				this.other_faultline = null;
				if (this.insert_parameter != null)
				{
					this.insert_parameter.Dispose();
					this.insert_parameter = null;
				}
			}
			base.Dispose(disposing);
			disposed3 = true;
		}
		#endregion

		public FaultLineAndFaultLine()
		{
			this.pointtype = PointType.eFaultLineAndFaultLine;
		}
		public FaultLineAndFaultLine(double x, double y)
		{
			this.pointtype = PointType.eFaultLineAndFaultLine;
			this.x = x;
			this.y = y;
			this._elevation = 0;
		}
		public FaultLine faultline;          // 断层线1
		public int start;                    // 断层线1上某线段起点的index
		public int end;                      // 断层线1上某线段终点的index

		public FaultLine other_faultline;    // 断层线2
		public int other_start;              // 断层线2上某线段起点的index
		public int other_end;                // 断层线2上某线段终点的index
		public InsertParameter insert_parameter = null;					// 插入点

		/// <summary>
		/// 复制other到this
		/// </summary>
		/// <param name="other"></param>
		public void Clone(FaultLineAndFaultLine other)
		{
			// The copy is shallow: both instances then share the fault lines and insert_parameter,
			// so disposing either one disposes the shared InsertParameter for both.
			this.X = other.X;
			this.Y = other.Y;
			this.Elevation = other.Elevation;
			this.faultline = other.faultline;
			this.start = other.start;
			this.end = other.end;
			this.other_faultline = other.other_faultline;
			this.other_start = other.other_start;
			this.other_end = other.other_end;
			this.insert_parameter = other.insert_parameter;
		}
	}
	/// <summary>
	/// 参数链表
	/// </summary>
	[Serializable()]
	public class InsertParameter : ResourceDispose
	{
		/// <summary>
		/// 释放资源。
		/// </summary>
		/// <param name="disposing"></param>
		[NonSerialized]
		private bool disposed2 = false;
		/// <summary>
		/// Only clears references; the fault lines and points are not disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed2) return;

			if (disposing)
			{
				this.faultline = null;
				this.other_faultline = null;
				this.intersection_point = null;
				this.last_point = null;
			}
			base.Dispose(disposing);
			disposed2 = true;
		}

		public FaultLine faultline;
		public FaultLine other_faultline;
		public int other_start;
		public Point intersection_point;
		public Point last_point;
	}
}
