/*
 * Search point where a fault line crosses a contour line, tagged with its type and holding both
 * lines; the coordinate constructor starts elevation at zero.
 */
using System;

namespace ContourMap
{
	/// <summary>
	/// [实体类]: 搜索到的断层线与等值线的交点数据类型，当有多处交点时按x从左至右顺序排列
	/// </summary>
	[Serializable()]
	public class FaultLineAndSubIsoline : SearchPoint
	{
		public FaultLineAndSubIsoline()
		{
			this.pointtype = PointType.eFaultLineAndSubIsoline;
		}
		public FaultLineAndSubIsoline(double x, double y)
		{
			this.pointtype = PointType.eFaultLineAndSubIsoline;
			this.x = x;
			this.y = y;
			this._elevation = 0;
		}
		public FaultLine faultline;
		public SubIsoline subisoline;
	}
}
