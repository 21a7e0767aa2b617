/*
 * Search point for a fault line node found on the grid's top edge, tagged with its type and
 * holding that fault line; coordinates start at zero elevation.
 */
using System;

namespace ContourMap
{
	/// <summary>
	/// 搜索到的网格矩阵最上边与断层线节点交点数据类型，当有多处交点时按x从左至右顺序排列
	/// </summary>
	[Serializable()]
	public class NodePointOfFaultLine : SearchPoint
	{
		public NodePointOfFaultLine()
		{
            this.pointtype = PointType.eNodePointOfFaultLine;
		}
		public NodePointOfFaultLine(double x, double y)
		{
            this.pointtype = PointType.eNodePointOfFaultLine;
			this.x = x;
			this.y = y;
			this._elevation = 0;
		}
		public FaultLine faultline;
	}
}
