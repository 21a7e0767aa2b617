/*
 * Chooses which samples feed the interpolation at each grid point. Load fixes the mode: either
 * every sample is used, or a four-quadrant selection, which is forced above 250 samples, and in
 * that case it also sizes the quadrants. Calculate then fills the reference list for each grid
 * point with up to 16 nearest samples from each of four squares around it. It uses each sample's
 * Other value as a temporary claim flag and clears it afterwards. The two getters expose the
 * chosen samples, and Load must run before Calculate because it creates the list.
 */
using System;
using System.Drawing;

namespace ContourMap
{
    /// <summary>
    /// 插值时的搜索策略,对于每个网格点，只有采用全插值方式时，参与的样点列表是固定的
    /// 四平均方式选择有效样点时，根据每个格点在每个区域中选择最近的16个样点，所以参与的样点列表是变化的
    /// </summary>
    internal class SearchStrategy
    {
        /// <summary>
        /// 4平均方式选择样点时参与的样点个数
        /// </summary>
        public const int c_4average_point_count = 64;
        /// <summary>
        /// 这个值表示在全插值模式下可处理的最大样本个数
        /// </summary>
        public const int c_all_max_point_count = 250;
        public enum SEARCHSTRATEGY { eAll, e4Average }; // 搜索类型，对网格化模块，参与插值的限制条件是距离网格点最近的250个离散点参与插值
        /// <summary>
        /// 搜索类型
        /// eAll: 全部样点参与插值；
        /// e4Average: 按四个区域分别选择最近的样点参与插值。
        /// </summary>
        public SearchStrategy.SEARCHSTRATEGY search_strategy;
        /// <summary>
        /// 网格化中当前网格点
        /// </summary>
        public Point grid_point;
        /// <summary>
        /// 网格化中的搜索半径
        /// </summary>
        public double search_radius;
        public SamplingData sampling_data;
        public GridGeometrization grid_geometrization;
        public ReferencePointList reference_pointlist = null;  // 在此网格点上采用4平均方式插值的参考点列表
        /// <summary>
        /// 按距离成比例选择最小值
        /// </summary>
        protected bool isSelectMinDis = true;
        public SearchStrategy()
        {
            search_strategy = SearchStrategy.SEARCHSTRATEGY.eAll;
        }

        public SearchStrategy(SearchStrategy.SEARCHSTRATEGY search_strategy)
        {
            this.search_strategy = search_strategy;
        }

        public void Load(SamplingData sampling_data, GridGeometrization grid_geometrization)
        {
            this.sampling_data = sampling_data;
            this.grid_geometrization = grid_geometrization;

            // 如果超出了最大样点数，强制使用4平均方式
            if (search_strategy == SEARCHSTRATEGY.e4Average || sampling_data.GetSamplingCount() > c_all_max_point_count)
            {
                search_strategy = SEARCHSTRATEGY.e4Average;
                int i;
                // The minimum and maximum start at opposite extremes, so the first sample replaces
                // both.
                double[] minDis = new double[] { Double.MaxValue, Double.MaxValue, Double.MaxValue, Double.MaxValue };
                double[] maxDis = new double[] { Double.MinValue, Double.MinValue, Double.MinValue, Double.MinValue };
                double[] radius = new double[4];
                // For each of the four border points supplied by grid_geometrization, finds the
                // nearest and farthest sample distance.
                for (i = 0; i < 4; i++)
                {
                    Point pt = grid_geometrization.GetRectangleBorderPoint(i);
                    for (int j = 0; j < sampling_data.GetSamplingCount(); j++)
                    {
                        SamplingPoint pt2 = sampling_data.GetSamplingPosition(j);
                        double dis = Utilities.Geometry.Lines.TwoPointDistance(pt2, pt);
                        if (minDis[i] > dis)
                        {
                            minDis[i] = dis;
                        }
                        if (maxDis[i] < dis)
                        {
                            maxDis[i] = dis;
                        }
                    }
                }
                for (i = 0; i < 4; i++)
                {
                    // The midpoint of each range, for example 2 and 10 give 6. With no samples
                    // both stay at their start values and sum to 0, because Double.MinValue is the
                    // negative of Double.MaxValue.
                    radius[i] = (minDis[i] + maxDis[i]) / 2;
                }
                // The largest of the four midpoints becomes the square side used for every grid
                // point.
                search_radius = Math.Max(radius[0], radius[1]);
                search_radius = Math.Max(search_radius, radius[2]);
                search_radius = Math.Max(search_radius, radius[3]);
                reference_pointlist = new ReferencePointList();
            }
        }

        /// <summary>
        /// 根据4平均方式获得下一个区域
        /// 0号区域:左下区域
        /// 1号区域:右下区域
        /// 2号区域:左上区域
        /// 3号区域:右上区域
        /// </summary>
        /// <param name="next">下一区域的编号</param>
        /// <returns>下一区域</returns>
        private RectangleF NextRectangleRegion(int next)
        {
            // Builds a square of side search_radius with grid_point as its shared corner; next
            // picks the quadrant by the signs of X and Y. Any other value leaves X and Y at 0.
            RectangleF rectangle = new RectangleF();
            rectangle.Width = (float)this.search_radius;
            rectangle.Height = (float)this.search_radius;
            if (next == 0)
            {
                rectangle.X = (float)this.grid_point.X - rectangle.Width;
                rectangle.Y = (float)this.grid_point.Y - rectangle.Height;
            }
            else
            {
                if (next == 1)
                {
                    rectangle.X = (float)this.grid_point.X;
                    rectangle.Y = (float)this.grid_point.Y - rectangle.Height;
                }
                else
                {
                    if (next == 2)
                    {
                        rectangle.X = (float)this.grid_point.X - rectangle.Width;
                        rectangle.Y = (float)this.grid_point.Y;
                    }
                    else
                    {
                        if (next == 3)
                        {
                            rectangle.X = (float)this.grid_point.X;
                            rectangle.Y = (float)this.grid_point.Y;
                        }
                    }
                }
            }
            // Inflating by 2 on each side makes the side search_radius + 4, so neighbouring
            // squares overlap near the grid point's axes. Calculate keeps a sample in the overlap
            // from being added twice.
            rectangle.Inflate(2f, 2f);
            return rectangle;
        }
        /// <summary>
        /// 简单的选择排序算法，选择select_count个最近的点
        /// </summary>
        /// <param name="list"></param>
        /// <param name="select_count"></param>
        private void SimpleSelectSort(ReferencePointList list, int select_count)
        {
            int i, j, k;
            PointElement tempPt;
            // Partial selection sort: position i receives the smallest dis among i..end, and the
            // loop stops after select_count positions. Example: with 40 entries and a count of 16,
            // the first 16 end up as the 16 nearest in ascending order, and the other 24 stay
            // unordered.
            for (i = 0; i < list.Count - 1; i++)
            {
                if (i < select_count)
                {
                    k = i;
                    for (j = i + 1; j < list.Count; j++)
                    {
                        if (list[j].dis < list[k].dis) k = j;
                    }
                    tempPt = list[k];
                    list[k] = list[i];
                    list[i] = tempPt;
                }
                else
                {
                    return;
                }
            }
        }
        /// <summary>
        /// 根据当前网格点，计算对应的插值方案和列表
        /// </summary>
        /// <param name="grid_point"></param>
        public void Calculate(Point grid_point)
        {
            // In eAll mode only the grid point is stored, and the getters read the full sample
            // list.
            this.grid_point = grid_point;
            if (search_strategy == SearchStrategy.SEARCHSTRATEGY.e4Average)
            {
                // Cleared on each call, so the list holds only the current grid point's choice.
                reference_pointlist.Clear();
                for (int i = 0; i < 4; i++)
                {
                    ReferencePointList refList = new ReferencePointList();
                    RectangleF next_region = NextRectangleRegion(i);
                    for (int j = 0; j < sampling_data.GetSamplingCount(); j++)
                    {
                        SamplingPoint pt = sampling_data.GetSamplingPosition(j);
                        // Other == 0 means no earlier quadrant in this call has claimed the
                        // sample. Because quadrants run 0 to 3, a sample in an overlap goes to the
                        // lowest-numbered square that contains it.
                        if (pt.Other == 0.0 && next_region.Contains(new PointF((float)pt.X, (float)pt.Y)))
                        {
                            double dis = Utilities.Geometry.Lines.TwoPointDistance(pt, grid_point);
                            PointElement pte = new PointElement(pt, dis);
                            pt.Other = 1.0;
                            refList.Add(pte);
                        }
                    }
                    if (refList.Count != 0)
                    {
                        //按照距离取每个区域最近的16个点
                        SimpleSelectSort(refList, SearchStrategy.c_4average_point_count / 4);
                        // GetRange needs a count no larger than the list, hence the branch for
                        // quadrants with 16 or fewer samples.
                        if (refList.Count > c_4average_point_count / 4)
                            reference_pointlist.AddRange(refList.GetRange(0, SearchStrategy.c_4average_point_count / 4));
                        else
                            reference_pointlist.AddRange(refList);
                    }
                }
                //重置
                for (int j = 0; j < sampling_data.GetSamplingCount(); j++)
                {
                    sampling_data.GetSamplingPosition(j).Other = 0.0;
                }
                // No sample fell in any quadrant; the error text comes from localized resources.
                if (reference_pointlist.Count == 0)
                {
                    string r = Global.GlobalResource.GetResourceValue(Global.GlobalCulture.CurrentCulture, "ContourMap.SearchStrategy", "Message1");
                    string errmsg = String.Format(r, "SearchStrategy");
                    throw new InvalidOperationException(errmsg);
                }
            }
        }
        /// <summary>
        /// 获得当前参与插值的个数 
        /// </summary>
        /// <returns></returns>
        public int GetReferencePointCount()
        {
            if (search_strategy == SEARCHSTRATEGY.eAll)
            {
                return sampling_data.GetSamplingCount();
            }
            else
            {
                if (search_strategy == SEARCHSTRATEGY.e4Average)
                {
                    // Calculate adds at most 4 × 16 = 64 entries, which matches this cap.
                    if (reference_pointlist.Count > c_4average_point_count)
                    {
                        return c_4average_point_count;
                    }
                    else
                    {
                        return reference_pointlist.Count;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// 获得当前参与插值的样点列表中指定id的样点
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SamplingPoint GetReferencePointByIndex(int id)
        {
            // id must be below GetReferencePointCount. In e4Average mode the item is a
            // PointElement copy, not the original sample.
            if (search_strategy == SEARCHSTRATEGY.eAll)
            {
                return sampling_data.SamplingDataList[id];
            }
            else
            {
                if (search_strategy == SEARCHSTRATEGY.e4Average)
                {
                    return reference_pointlist[id];
                }
            }
            return null;
        }
    }
}
