/*
 * A point on a fault line with elevation zero, marked eNormal when loaded from data or eAdded when
 * created by joining one fault to another; an added point holds its join record in search_point.
 */
using System;
using System.Drawing;
using Utilities.Geometry;
using Utilities.Dispose;

namespace ContourMap
{
	/// <summary>
	/// 断层点
	/// </summary>
	[global::System.Serializable]
	public class FaultPoint : Point
	{
		[NonSerialized]
		bool disposed2 = false;
		protected override void Dispose(bool disposing)
		{
			if (disposed2) return;
			if (disposing)
			{
				search_point = null;
			}
			base.Dispose(disposing);
			disposed2 = true;
		}
		public enum TYPE
		{
			eNormal,
			eAdded,
		}
		public TYPE type = TYPE.eNormal;
		public FaultLineAndFaultLine search_point;
		public FaultPoint(double x, double y)
		{
			this.x = x;
			this.y = y;
			this._elevation = 0;
		}
		
		public FaultPoint(double x, double y, TYPE type)
		{
			this.x = x;
			this.y = y;
			this._elevation = 0;
			this.type = type;
		}
	}
}
