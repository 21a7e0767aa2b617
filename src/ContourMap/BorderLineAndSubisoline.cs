/*
 * Search point where a border line crosses a contour line, tagged with its type and holding both
 * lines; the coordinate constructor starts elevation at zero.
 */
using System;

namespace ContourMap
{
	/// <summary>
	/// [实体类]: 搜索到的边界线与等值线交点数据类型，当有多处交点时按x从左至右顺序排列
	/// </summary>
	[Serializable()]
	public class BorderLineAndSubisoline : SearchPoint
	{
		public BorderLineAndSubisoline()
		{
			this.pointtype = PointType.eBorderLineAndSubisoline;
		}
		public BorderLineAndSubisoline(double x, double y)
		{
			this.pointtype = PointType.eBorderLineAndSubisoline;
			this.x = x;
			this.y = y;
			this._elevation = 0;
		}
		public BorderLine2 borderline;
		public SubIsoline subisoline;
	}
}
