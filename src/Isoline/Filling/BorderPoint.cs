namespace Isoline.Filling
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Isoline.Geometry;
    
    /// <summary>
    /// 边界上的每一个点
    /// 该点可能是边界本身的拐点（也有可能不是拐点），也有可能是等值线和边界的相交点
    /// </summary>
    public class BorderPoint : IsolinePoint
    {
        /// <summary>
        /// 当前边界点的两种状态
        /// eIsolineStartPoint:该点只是等值线的开始点
        /// eIsolineEndPoint:该点只是等值线的结束点
        /// eBorderVertexPoint:该点是边界自身的拐点
        /// </summary>
        public enum TYPE
        {
            eIsolineStartPoint = 0,
            eIsolineEndPoint = 1,
            eBorderVertexPoint = 2,
        };

        /// <summary>
        /// 当前边界点归属状态
        /// </summary>
        public TYPE type;

        /// <summary>
        /// 是否被遍历过了
        /// </summary>
        public bool used;

        /// <summary>
        /// 构造函数
        /// </summary>
        public BorderPoint(Point point)
            : base (0,false,point,null)
		{
            // A point built from raw geometry is taken to be a border vertex; one built from an
            // isoline point starts as an isoline start point.
            type = TYPE.eBorderVertexPoint;
            used = false;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BorderPoint(IsolinePoint isoline_point)
            : base(isoline_point)
        {
            type = TYPE.eIsolineStartPoint;
            used = false;
        }

        /// <summary>
        /// 判断两个边界点是否相等
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(BorderPoint other)
        {
            // Equality is by coordinates only, so two points with different type or used flags
            // still compare equal.
            return this.point.Equals( other.point );
        }

        /// <summary>
        /// 克隆当前这个边界点
        /// </summary>
        /// <returns></returns>
        public new BorderPoint Clone()
        {
            // The copy is made through the IsolinePoint constructor, so its type is reset to
            // eIsolineStartPoint and used to false, whatever this point holds.
            BorderPoint new_value = new BorderPoint(base.Clone());

            return new_value;
        }
    }

    /// <summary>
    /// 封闭边界的边界点列表
    /// 边界之所以比较特别是因为该边界本身也有可能由等值线组成
    /// </summary>
    public class BorderPointList : List<BorderPoint>
    {

    }
}
