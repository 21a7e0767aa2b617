/*
 * Search point for a fault line end found on the grid's top edge, tagged with its type and holding
 * the fault line it belongs to; coordinates start at zero elevation.
 */
using System;

namespace ContourMap
{
	/// <summary>
	/// [实体类]: 搜索到的网格矩阵最上边与断层线端点交点数据类型，当有多处交点时按x从左至右顺序排列
	/// </summary>
	[Serializable()]
	public class EndPointOfFaultLine : SearchPoint
	{
		public EndPointOfFaultLine()
		{
			this.pointtype = PointType.eEndPointOfFaultLine;
		}
		public EndPointOfFaultLine(double x, double y)
		{
			this.pointtype = PointType.eEndPointOfFaultLine;
			this.x = x;
			this.y = y;
			this._elevation = 0;
		}
		public FaultLine faultline;
	}
}
