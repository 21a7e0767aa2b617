/*
 * Chooses which sample points feed the interpolation of one grid node. With at most 250 samples
 * every sample is used. Above that, the constructor derives a search radius from four points the
 * grid returns for indices 0 to 3. Each Calculate call then gathers samples from the four squares
 * of that size touching the grid node: at most 16 per square, nearest first, and at most 64 in
 * total. Callers set the strategy up once, call Calculate for each node, then read the chosen
 * points through GetReferencePointCount and GetReferencePointByIndex.
 */
namespace Isoline.Gridding
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Isoline.Geometry;

    /// <summary>
    /// 查找当前网格点对应的样本点集
    /// </summary>
    public class SearchStrategy
    {
        /// <summary>
        /// 查找策略
        /// </summary>
        public enum SEARCHSTRATEGY
        {
            /// <summary>
            /// 所有点
            /// </summary>
            eAll = 0,
            /// <summary>
            /// 四分查找
            /// </summary>
            e4Average = 1,
        }

        /// <summary>
        /// 使用全部采样点的最大采样点数量
        /// </summary>
        public const int c_all_max_point_count = 250;

        /// <summary>
        /// 四分查找时最多返回的参考点数量
        /// </summary>
        public const int c_4average_point_count = 64;

        /// <summary>
        /// 当前查找策略
        /// </summary>
        public SEARCHSTRATEGY search_strategy;

        /// <summary>
        /// 当前网格点
        /// </summary>
        public Point grid_point;

        /// <summary>
        /// 搜索半径
        /// </summary>
        public float search_radius;

        /// <summary>
        /// 采样点集
        /// </summary>
        public SamplingData sampling_data;

        /// <summary>
        /// 当前网格数据
        /// </summary>
        public GridGeometrization grid_geometrization;

        /// <summary>
        /// 参考样本点集,如果是全域查找策略则为空
        /// 该查找点集需要事先排序
        /// </summary>
        public ReferencePointList reference_pointlist;

        /// <summary>
        /// 参考点的选取模式
        /// true：计算与网格点的距离并按距离排序
        /// false：不计算距离
        /// </summary>
        protected bool isSelectMinDis = true;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SearchStrategy()
        {
            // Only the strategy is set here; sampling_data and grid_geometrization stay null until
            // they are assigned.
            search_strategy = SEARCHSTRATEGY.eAll;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sampling_data">采样点集</param>
        public SearchStrategy(SamplingData sampling_data, GridGeometrization grid_geometrization)
        {
            this.sampling_data = sampling_data;
            this.grid_geometrization = grid_geometrization;
            this.search_strategy = SEARCHSTRATEGY.eAll;

            // Above 250 samples the quadrant search is used. At 250 or fewer every sample is a
            // reference point, and no radius or list is prepared.
            if (sampling_data.GetSamplingCount() > c_all_max_point_count)
            {
                this.search_strategy = SEARCHSTRATEGY.e4Average;
                int i = 0;
                float[] min_dis_list = new float[4];
                float[] max_dis_list = new float[4];
                float[] ref_dis_list = new float[4];
                for (i = 0; i < 4; ++i)
                {
                    // For each of the four grid points, the inner loop finds the nearest and the
                    // farthest sample distance; j == 0 seeds both values.
                    Point arbitrary_grid_point = grid_geometrization.GetRectangleBorderPoint(i);
                    for (int j = 0; j < sampling_data.GetSamplingCount(); ++j)
                    {
                        Point sampling_point = sampling_data.GetSamplingPosition(j);
                        float temp_dis = Kriging.GetDistance(sampling_point, arbitrary_grid_point);
                        if (j == 0)
                        {
                            min_dis_list[i] = temp_dis;
                        }
                        else
                        {
                            if (min_dis_list[i] > temp_dis)
                            {
                                min_dis_list[i] = temp_dis;
                            }
                        }

                        if (j == 0)
                        {
                            max_dis_list[i] = temp_dis;
                        }
                        else
                        {
                            if (max_dis_list[i] < temp_dis)
                            {
                                max_dis_list[i] = temp_dis;
                            }
                        }
                    }
                }

                for (i = 0; i < 4; ++i)
                {
                    // Each reference distance is the midpoint of that point's nearest and farthest
                    // sample; e.g. nearest 10 and farthest 90 give 50.
                    ref_dis_list[i] = (min_dis_list[i] + max_dis_list[i]) / 2.0f;
                }
                // The radius is the largest of the four midpoints, and it becomes the side length
                // of every quadrant square in NextRectangleRegion.
                search_radius = Math.Max(ref_dis_list[0], ref_dis_list[1]);
                search_radius = Math.Max(search_radius, ref_dis_list[2]);
                search_radius = Math.Max(search_radius, ref_dis_list[3]);

                // The list is only created for the quadrant strategy; each Calculate call clears
                // it and fills it again.
                reference_pointlist = new ReferencePointList();
            }
        }

        /// <summary>
        /// 获取下一个矩形区域
        /// </summary>
        /// <returns></returns>
        protected RectangleF NextRectangleRegion(int next)
        {
            // Builds one square of side search_radius with the grid node at a corner. Square 0
            // lies toward smaller X and Y, 1 toward larger X and smaller Y, 2 toward smaller X and
            // larger Y, and 3 toward larger X and Y. Any other value leaves the square at X = 0, Y
            // = 0.
            RectangleF rect = new RectangleF ();
            rect.Width = rect.Height = search_radius;

            if (next == 0)
            {
                rect.X = grid_point.X - rect.Width;
                rect.Y = grid_point.Y - rect.Height;
            }
            else if (next == 1)
            {
                rect.X = grid_point.X;
                rect.Y = grid_point.Y - rect.Height;
            }
            else if (next == 2)
            {
                rect.X = grid_point.X - rect.Width;
                rect.Y = grid_point.Y;
            }
            else if (next == 3)
            {
                rect.X = grid_point.X;
                rect.Y = grid_point.Y;
            }
            // Inflate grows each side by 2, so neighbouring squares overlap in a band 4 wide along
            // the node's axes; e.g. node (100,100), radius 50 and next 0 give (50,50,50,50), then
            // (48,48,54,54).
            rect.Inflate(2, 2);

            return rect;
        }

        /// <summary>
        /// 简单选择排序
        /// </summary>
        /// <param name="list"></param>
        /// <param name="select_count">是否按照指定数量选择且排序</param>
        public void SimpleSelectSort( ReferencePointList list, int select_count )
        {
            // Partial selection sort on dis. Pass i swaps the smallest remaining entry into slot
            // i, and passes stop once select_count slots are filled, so only the first
            // select_count entries end up ascending. E.g. dis [5,2,9,1] with select_count 2
            // becomes [1,2,9,5]. A list no longer than select_count is sorted fully.
            for (int i = 0; i < list.Count - 1; ++i)
            {
                if ( i < select_count )
                {
                    int smallest_value_index = i;
                    for (int j = i + 1; j < list.Count; ++j)
                    {
                        if (list[j].dis < list[smallest_value_index].dis)
                            smallest_value_index = j;
                    }

                    PointElement temp = list[smallest_value_index];
                    list[smallest_value_index] = list[i];
                    list[i] = temp;
                }
                else
                {
                    return ;
                }
            }
        }

        /// <summary>
        /// 计算找到参考点集
        /// </summary>
        /// <param name="grid_point">当前网格点</param>
        public void Calculate(Point grid_point)
        {
            // The node is stored first because NextRectangleRegion and the distance step read it;
            // under the all-samples strategy nothing else happens.
            this.grid_point = grid_point;

            if (search_strategy == SEARCHSTRATEGY.e4Average)
            {
                reference_pointlist.Clear();

                // Per-square cap: four squares of at most 16 each keep the list within
                // c_4average_point_count (64).
                const int c_average_point_count = 16;
                for (int i = 0; i < 4; ++i)
                {
                    ReferencePointList temp_value_list = new ReferencePointList();
                    RectangleF rect = NextRectangleRegion(i);
                    for (int j = 0; j < sampling_data.GetSamplingCount(); ++j)
                    {
                        Point sampling_pt = sampling_data.GetSamplingPosition(j);
                        // A nonzero Other flag means an earlier square in this call already took
                        // the sample, so overlapping squares never add one sample twice.
                        if (sampling_pt.Other != 0)
                            continue;

                        if (rect.Contains(new PointF(sampling_pt.X, sampling_pt.Y)))
                        {
                            float dis = 0.0f;
                            // With distance selection off, dis stays 0 and no sort runs, so the
                            // first 16 samples found in sampling order are kept.
                            if (isSelectMinDis)
                            {
                                dis = Kriging.GetDistance(sampling_pt, grid_point);
                            }

                            PointElement pt_value = new PointElement(sampling_pt, dis);

                            // Every sample in the square is kept; when sorting by distance, the
                            // nearest 16 of them are picked below.
                            sampling_pt.Other = 1;
                            temp_value_list.Add(pt_value);
                        }
                    }

                    if (isSelectMinDis)
                    {
                        SimpleSelectSort(temp_value_list, c_average_point_count);
                    }

                    if (temp_value_list.Count != 0)
                    {
                        if (temp_value_list.Count <= c_average_point_count)
                        {
                            reference_pointlist.AddRange(temp_value_list);
                        }
                        else
                        {
                            // Only the 16 nearest are copied, which the partial sort placed at the
                            // front.
                            reference_pointlist.AddRange(temp_value_list.GetRange(0, c_average_point_count));
                        }
                    }
                }
                // Clears the marks set above on every sample, so the next Calculate call starts
                // with all samples available.
                for (int i = 0; i < sampling_data.GetSamplingCount(); ++i)
                {
                    Point sampling_pt = sampling_data.GetSamplingPosition(i);
                    sampling_pt.Other = 0;
                }

                // A node with no sample in any of its four squares cannot be interpolated, so the
                // call throws InvalidOperationException and leaves the list empty.
                if (reference_pointlist.Count == 0)
                {
                    string error = string.Format("函数：SearchStrategy 具体：经过4分搜索，并没有找到相应的参考采样点，无法计算该网格点的值");
                    throw new System.InvalidOperationException(error);
                }
            }
        }

        /// <summary>
        /// 获取参考采样点
        /// </summary>
        /// <returns></returns>
        public int GetReferencePointCount()
        {
            if (search_strategy == SEARCHSTRATEGY.eAll)
            {
                return sampling_data.GetSamplingCount();
            }
            else if (search_strategy == SEARCHSTRATEGY.e4Average)
            {
                // Caps the count at 64; since Calculate adds at most 16 per square, the list never
                // holds more than that.
                if (reference_pointlist.Count > c_4average_point_count)
                {
                    return c_4average_point_count;
                }
                else
                {
                    return reference_pointlist.Count;
                }
            }
            // Reached only for a strategy value outside the two enum members.
            return 0;
        }

        /// <summary>
        /// 根据索引获取采样点
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Point GetReferencePointByIndex(int id)
        {
            if (search_strategy == SEARCHSTRATEGY.eAll)
            {
                // id must lie in 0 to GetReferencePointCount() - 1; under the all-samples strategy
                // it indexes the sample list directly.
                return sampling_data.SamplingDataList[id];
            }
            else if (search_strategy == SEARCHSTRATEGY.e4Average)
            {
                // Returns the PointElement gathered by the last Calculate call, carrying its
                // distance to that node.
                return reference_pointlist[id];
            }
            return null;
        }
    }

    /// <summary>
    /// 参考采样点，这里面附加了当前网格点与该采样点之间的距离
    /// 用于辅助排序处理
    /// </summary>
    public class PointElement : Point
    {
        public float dis;    // 当前网格点与该采样点之间的距离

        /// <summary>
        /// Copies the sample's X, Y, elevation and empty flag into a new point and attaches its
        /// distance to the current grid node, the value SimpleSelectSort orders by.
        /// </summary>
        public PointElement(Point pt, float dis)
            : base(pt.X, pt.Y, pt.Elevation, pt.IsEmpty)
        {
            this.dis = dis;
        }
    }

    /// <summary>
    /// 查找的参考点集合列表
    /// </summary>
    public class ReferencePointList : List<PointElement>
    {
    }
}
