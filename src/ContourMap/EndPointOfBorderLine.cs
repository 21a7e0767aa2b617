/*
 * Search point for a border line end on the grid's top edge, holding two border line references.
 */
using System;

namespace ContourMap
{
	/// <summary>
	/// [实体类]: 搜索到的网格矩阵最上边与边界线交点数据类型，当有多处交点时按x从左至右顺序排列
	/// </summary>
	[Serializable()]
	public class EndPointOfBorderLine : SearchPoint
	{
		public EndPointOfBorderLine()
		{
			this.pointtype = PointType.eEndPointOfBorderLine;
		}
		public EndPointOfBorderLine(double x, double y)
		{
			// pointtype is set by the implicit base constructor.
			this.x = x;
			this.y = y;
			this._elevation = 0;
		}
		public BorderLine2 borderline1;
		public BorderLine2 borderline2;
	}
}
