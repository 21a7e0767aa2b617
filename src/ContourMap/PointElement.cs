/*
 * Pairs a copy of a sample's coordinates, elevation and empty flag with its distance to the
 * current grid point, and collects such pairs in a list.
 */
namespace ContourMap
{
    /// <summary>
    /// 用于成比例选择最近样点，该类保存的是样点和样点与当前参与插值点的距离
    /// </summary>
    internal class PointElement : ContourMap.SamplingPoint
    {
        public double dis;

        /// <summary>
        /// The sample's name and Other value are not carried over.
        /// </summary>
        public PointElement(ContourMap.SamplingPoint pt, double dis)
            : base(pt.X, pt.Y, pt.Elevation, pt.IsEmpty)
        {
            this.dis = dis;
        }
    }
    internal class ReferencePointList : System.Collections.Generic.List<PointElement>
    {
        public ReferencePointList()
            : base()
        {
        }
    }
}
