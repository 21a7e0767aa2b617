/*
 * Grids scattered sample elevations with a curvature-and-tension finite-difference scheme that
 * respects fault lines. Start runs the stages in a fixed order: it marks small grid cells at fault
 * ends, then builds virtual points for grid points cut off from neighbours by a fault or the grid
 * border while grouping them into connected regions. It then gives every grid point and virtual
 * point an iterative equation, seeds elevations, relaxes them with repeated in-place sweeps until
 * the largest change is small, and finally averages values at fault ends. The stages share state
 * through grid_geometrization's grid points and its VirtualPointList, whose fault entries come
 * before its border entries.
 */
using System;
using System.Collections.Generic;

using Utilities.Geometry;
using Utilities.Time;
using Utilities.Log;

namespace ContourMap
{
    /// <summary>
    /// Start appends to per-point equation and virtual point lists and to the region list, and
    /// clears none of them, so each call adds to what earlier calls built.
    /// </summary>
    public class CurvatureSplineInTension
    {
        /// <summary>
        /// Regions of IDs built while virtual points are created. Afterwards each assigned grid
        /// point ID is replaced by its region's smallest ID.
        /// </summary>
        private ConnectedRegions connected_regions = new ConnectedRegions();

        //  这个变量存储所有断层的断层两端的点的[距离断层较近的网格点]与[相应该的距离断层较远的点]
        //  这块技术称为构建断层附近点字典
        private FaultEndPointRectangles fault_endpoint_rectangles = new FaultEndPointRectangles();

        //  迭代的最大次数
        private int iterative_max_count = 500;
        //  迭代的最小次数
        private int iterative_min_count = 100;
        //  收敛条件门槛值
        public double iterative_precision
        {
            get
            {
                // Scales with the grid's elevation range: a range from 100 to 600 gives a
                // threshold of 0.5.
                return (grid_geometrization.ElevationMaxValue - grid_geometrization.ElevationMinValue) * 1e-3;
            }
        }

        //------------------系数-------------
        //  张力张度
        private double alpha2 = double.MinValue;
        public double Alpha2
        {
            get
            {
                // double.MinValue marks not yet computed. The value is the square of the grid's
                // Alpha, so an Alpha of 0.5 gives 0.25 and, through Alpha4, 0.0625.
                if (alpha2 == double.MinValue)
                {
                    alpha2 = this.grid_geometrization.Alpha * this.grid_geometrization.Alpha;
                }
                return alpha2;
            }
        }
        private double alpha4 = double.MinValue;
        public double Alpha4
        {
            get
            {
                // Reading Alpha2 here also fills that cache if it is still empty.
                if (alpha4 == double.MinValue)
                {
                    alpha4 = Alpha2 * Alpha2;
                }
                return alpha4;
            }
        }

        //  关系式TI  与张力张度之间的一个联系式
        //  当这个值越大，张力张度的影响越大，这在边界线的走向往往非常重要，因为边界会往切向形式偏移，但切向张度并没有我们希望的那么大
        //  出于ＴＩ是一个联系式的关系，我们在选取ＴＩ值时需要统筹考虑
        private float _TI = 0f;
        /// <summary>
        /// _TI and _TB are only given their initial 0f in this class, so every coefficient below is
        /// evaluated with TI = 0 and TB = 0.
        /// </summary>
        public float TI
        {
            get
            {
                return _TI;
            }
        }
        private float _TB = 0f;
        public float TB
        {
            get
            {
                return _TB;
            }
        }
        //------------------系数-------------

        //------------------五个方程--------------
        //1.内点本身
        private Expression self = null;
        public Expression Self
        {
            get
            {
                // Built on the first read and cached, so later changes to Alpha are not picked up.
                // The twelve coefficients come in groups that share a value: two of 1 - TI, two of
                // that times Alpha4, four of 2 Alpha2 (1 - TI), two of the diagonal term below,
                // and two of that term times Alpha2.
                if (self == null)
                {
                    Expression expression = new Expression();
                    expression.weight = 0.1;
                    double coefficient = 1 - this.TI;
                    CoefficientVariable coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient *= this.Alpha4;
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient = (1 - this.TI) * (2 * this.Alpha2);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient = -(4 * (1 + Alpha2) * (1 - TI) + TI);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient *= Alpha2;
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    // With Alpha = 1 and TI = 0, the raw coefficients are 1, 1, 1, 1, four of 2,
                    // and four of -8, summing to -20, and w = -1/20 = -0.05.
                    double w = -1.0 / (((6.0 + 8.0 * Alpha2 + 6.0 * Alpha4) * (1.0 - TI) + 2.0 * (1 + Alpha2) * TI));
                    expression.MultiplyBy(w);
                    self = expression;
                }
                return self;
            }
        }

        private Expression inner = null;
        //2.内点附近的点，该附近点在网格线上
        public Expression Inner
        {
            get
            {
                if (inner == null)
                {
                    Expression expression = new Expression();
                    expression.weight = 0.4;
                    // The two coefficients always sum to 1, since (2 - 2TB) - (1 - 0.5TB) = 1 -
                    // 1.5TB; with TB = 0 they are 2 and -1. A TB of 2/3 would make the denominator
                    // zero.
                    double coefficient = 2 * (1 - TB) / (1 - 1.5 * TB);
                    CoefficientVariable coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient = -(1 - 0.5 * TB) / (1 - 1.5 * TB);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    inner = expression;
                }
                return inner;
            }
        }

        private Expression center = null;
        //3.内点附近的点，该附近点在中心的网格线上
        public Expression Center
        {
            get
            {
                if (center == null)
                {
                    Expression expression = new Expression();
                    expression.weight = -0.1;
                    // Coefficients 1, 1 and -1, which sum to 1. They depend on neither Alpha nor
                    // TB.
                    CoefficientVariable coefficient_variable = new CoefficientVariable(1);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(1);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(-1);
                    expression.Add(coefficient_variable);
                    center = expression;
                }
                return center;
            }
        }

        private Expression outer = null;
        //4.内点附近的点，该附近点在外面
        public Expression Outer
        {
            get
            {
                if (outer == null)
                {
                    Expression expression = new Expression();
                    expression.weight = -0.05;
                    // The seven coefficients sum to 1 because the Alpha2 pairs and the ±2(1 +
                    // Alpha2) pair cancel, leaving the leading 1. With Alpha = 1 they are 1, 1, 1,
                    // -1, -1, -4 and 4.
                    CoefficientVariable coefficient_variable = new CoefficientVariable(1);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(this.Alpha2);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(this.Alpha2);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(-this.Alpha2);
                    expression.Add(coefficient_variable);
                    coefficient_variable = new CoefficientVariable(-this.Alpha2);
                    expression.Add(coefficient_variable);
                    double coefficient = -2 * (1 + this.Alpha2);
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    coefficient = -coefficient;
                    coefficient_variable = new CoefficientVariable(coefficient);
                    expression.Add(coefficient_variable);
                    outer = expression;
                }
                return outer;
            }
        }
        //------------------五个方程--------------

        public SamplingData sampling_data = null;
        //------------------------------------------------------

        public GridGeometrization grid_geometrization = null;

        public FaultLines faultlines = null;

        //  构造函数
        public CurvatureSplineInTension(System.Data.DataTable dataTable, FaultLines faultlines)
        {
            // Timer.Add returns a handle whose elapsed time is logged when the constructor ends;
            // every stage below follows the same pattern.
            int time = Timer.Instance.Add();

            //  初始化采样数据
            this.sampling_data = new SamplingData();
            this.sampling_data.Load(dataTable);

            //  初始化的网格化数据
            grid_geometrization = new GridGeometrization();
            // The sample data must be loaded before the grid is initialized from it, and the
            // nearest-sample search runs only once the grid exists.
            grid_geometrization.Initialize(this.sampling_data, faultlines, 100, 100);
            grid_geometrization.FindNearestSamplingPoint(faultlines);

            this.faultlines = faultlines;

            // Both collections start empty, so Start builds the rectangles and regions from
            // nothing.
            connected_regions.Clear();
            fault_endpoint_rectangles.Clear();

            Logger.Instance.PrintLine("CurvatureSplineInTension()", Timer.Instance.Elapse(time));
        }

        //------------------------------------------------------

        //---------------------步骤1：处理各种情况下的垂直边界点-------

        //  获取两个断层点之间的边，如果没有返回空
        public Edge GetEdgeByTwoGridPoint(int i1, int j1, int i2, int j2)
        {
            return grid_geometrization.GetEdgeByTwoGridPoint(i1, j1, i2, j2);
        }

        //  判断两个断层点之间的边是否为断层边
        public bool IsFaultEdge(int i1, int j1, int i2, int j2)
        {
            Edge edge = this.GetEdgeByTwoGridPoint(i1, j1, i2, j2);

            // A missing edge between the two indices counts as not a fault, so such pairs are
            // never treated as blocked.
            return edge != null ? edge.IsFault() : false;
        }

        //  该方法构造的字典形式为<这个网格点，远离断层的点>
        private void ParseGridPointsNearbyFaultEndPoint(Point start_point, Point end_point)
        {
            //  矩形区域----范围4个坐标，顺时针计数，第一个是左上角
            int[] arrayx = new int[] { 0, +1, +1, 0 };
            int[] arrayy = new int[] { 0, 0, +1, +1 };

            int end_point_index_i = -1;
            int end_point_index_j = -1;
            // PointInGrid writes the indices of the cell corner for the endpoint. The rectangle
            // spans that corner and the three points one step further along i, j, or both. An
            // endpoint outside the grid records nothing.
            if (grid_geometrization.PointInGrid(end_point, ref end_point_index_i, ref end_point_index_j))
            {
                GridPoint grid_point = grid_geometrization.GetGridPoint(end_point_index_i, end_point_index_j);

                // The corner's neighbourhood object decides connectivity. A rectangle forms only
                // if each other corner that exists on the grid is connected to this corner.
                CenterNearbyGridPoints cnels = new CenterNearbyGridPoints(grid_point, grid_geometrization, this);

                bool is_full = true;
                //  这里i初值1, 因为第一个表示点本身
                for (int i = 1; i < arrayx.Length; i++)
                {
                    GridPoint gp = grid_geometrization.GetGridPoint(end_point_index_i + arrayx[i], end_point_index_j + arrayy[i]);
                    // Corners that fall off the grid do not count against is_full, and the adding
                    // loop below leaves them out of the rectangle.
                    if (gp != null)
                    {
                        if (!cnels.IsConnection(grid_point, gp))
                        {
                            is_full = false;
                            break;
                        }
                    }
                }

                if (is_full)
                {
                    //  无重复点
                    bool repeat_grid_point = false;
                    // Rectangles are deduplicated by reference to their corner grid point. Two
                    // fault ends in the same cell therefore produce one rectangle, which keeps the
                    // first fault's endpoints.
                    for (int i = 0; i < fault_endpoint_rectangles.Count; i++)
                    {
                        if (grid_point == fault_endpoint_rectangles[i].left_top_grid_point)
                        {
                            repeat_grid_point = true;
                            break;
                        }
                    }

                    if (!repeat_grid_point)
                    {
                        FaultEndPointRectangle fault_endpoint_rectangle = new FaultEndPointRectangle(grid_point, start_point, end_point);

                        //  小矩形区域的4个点都被添加进列表
                        for (int i = 0; i < arrayx.Length; i++)
                        {
                            GridPoint gp = this.grid_geometrization.GetGridPoint(end_point_index_i + arrayx[i], end_point_index_j + arrayy[i]);
                            if (gp == null)
                            {
                                continue;
                            }
                            // Each existing corner is pointed at this rectangle, replacing any
                            // rectangle a neighbouring cell gave it earlier.
                            gp.FaultEndPointRectangle = fault_endpoint_rectangle;
                            fault_endpoint_rectangle.four_grid_points.Add(gp);
                        }
                        fault_endpoint_rectangles.AddFaultEndPointRectangle(fault_endpoint_rectangle);
                    }
                }
            }

        }

        private void ParseGridPointsNearbyFaultEndPoint()
        {
            int time = Timer.Instance.Add();

            //  断层只要起点和终点两个点
            if (this.faultlines != null)
            {
                // A null faultlines builds no rectangles, so no grid point gets a
                // FaultEndPointRectangle here.
                for (int i = 0; i < this.faultlines.Count; i++)
                {
                    FaultLine faultline = this.faultlines[i];

                    // Faults with fewer than two points are skipped. For the rest, each end is
                    // paired with its adjacent vertex: a fault A-B-C-D yields (B, A) and (C, D),
                    // and a two-point fault A-B yields (B, A) and (A, B). Each pair later defines
                    // the line for the side test.
                    if (faultline.Count >= 2)
                    {
                        this.ParseGridPointsNearbyFaultEndPoint(faultline[1], faultline[0]);
                        this.ParseGridPointsNearbyFaultEndPoint(faultline[faultline.Count - 2], faultline[faultline.Count - 1]);
                    }
                }
            }

            Logger.Instance.PrintLine("ParseGridPointsNearbyFaultEndPoint()", Timer.Instance.Elapse(time));
        }

        //  如果该节点还没有连通分量，根据附近的点来构建
        private void SetGridPointConnectedRegionID(GridPoint center_grid_point, List<GridPoint> connected_grid_point_list)
        {
            // int.MinValue means no region yet; a point that already has an ID keeps it.
            if (center_grid_point.ConnectedRegionID == int.MinValue)
            {
                int i = 0;
                for (; i < connected_grid_point_list.Count; i++)
                {
                    int connected_region_id = connected_grid_point_list[i].ConnectedRegionID;
                    ConnectedRegion cr = connected_regions.GetConnectedRegionByID(connected_region_id);
                    if (cr != null)
                    {
                        // The first neighbour whose ID belongs to a known region gives the centre
                        // its ID, and every other neighbour's ID is merged into that region. For
                        // example, neighbours 4 and 9 with 4 known put the centre in 4's region
                        // and add 9 to it.
                        center_grid_point.ConnectedRegionID = connected_region_id;

                        for (int j = 0; j < connected_grid_point_list.Count; j++)
                        {
                            if (i != j)
                            {
                                cr.AddConnectedRegionID(connected_grid_point_list[j].ConnectedRegionID);
                            }
                        }
                        break;
                    }
                }

                if (center_grid_point.ConnectedRegionID == int.MinValue)
                {
                    // With no usable neighbour, a fresh ID comes from the counter and a
                    // single-member region is registered for it.
                    center_grid_point.ConnectedRegionID = this.connected_regions.AutoCreateConnectedRegionID();

                    ConnectedRegion cr = new ConnectedRegion();
                    cr.Add(center_grid_point.ConnectedRegionID);
                    connected_regions.Add(cr);
                }
            }
        }

        //  给定一个中心节点，获取其附近的所有节点，从这其中获取虚拟点集合（处理近似平行的情况下）
        private bool AddVirtualPoint(GridPoint center_grid_point, GridPoint grid_point, List<GridPoint> connected_grid_point_list)
        {
            //	判断是否已经存在该虚拟点
            for (int j = 0; j < grid_point.VirtualPointListOfGridPoint.Count; j++)
            {
                // grid_point is the point across the fault. Its existing virtual points are
                // searched for one with a member connected to the centre, judged within
                // grid_point's neighbourhood, so points on the same side share one virtual point.
                VirtualPoint virtual_point = grid_point.VirtualPointListOfGridPoint[j];
                for (int k = 0; k < virtual_point.GridPointList.Count; k++)
                {
                    GridPoint old_grid_point = virtual_point.GridPointList[k];
                    CenterNearbyGridPoints cnels = new CenterNearbyGridPoints(grid_point, this.grid_geometrization, this);
                    if (cnels.IsConnection(center_grid_point, old_grid_point))
                    {
                        // Joining an existing virtual point returns false; the centre's region ID
                        // is still set.
                        virtual_point.GridPointList.Add(center_grid_point);

                        center_grid_point.VirtualPointList.Add(virtual_point);

                        this.SetGridPointConnectedRegionID(center_grid_point, connected_grid_point_list);

                        return false;
                    }
                }
            }

            //	创建该虚拟点
            VirtualPoint v = new VirtualPoint(center_grid_point, grid_point);
            // A new virtual point is registered in three places, the centre's list, the
            // across-fault point's list and the grid's VirtualPointList, and the method returns
            // true.
            v.GridPointList.Add(center_grid_point);

            center_grid_point.VirtualPointList.Add(v);
            grid_point.VirtualPointListOfGridPoint.Add(v);

            grid_geometrization.VirtualPointList.Add(v);

            this.SetGridPointConnectedRegionID(center_grid_point, connected_grid_point_list);

            return true;
        }

        private void CreateVirtualPointList()
        {
            int time = Timer.Instance.Add();

            // Each grid point is examined once in raster order, and IDs given to earlier points
            // feed the region merging of later ones.
            for (int i = 0; i < grid_geometrization.LineCount; i++)
            {
                for (int j = 0; j < grid_geometrization.ColumnCount; j++)
                {
                    GridPoint center_grid_point = grid_geometrization.GetGridPoint(i, j);
                    //  这个链表内的点，是连通的，中心节点和该节点附近的节点将进行连接，必须是点存在且属于一个网格线的
                    List<GridPoint> connected_grid_point_list = new List<GridPoint>();
                    //  断层边界点集合
                    List<GridPoint> bordered_grid_point_list = new List<GridPoint>();

                    //  检测紧密邻居，如果出现4―13位置为空，应构建边界点
                    for (int k = (int)CenterNearbyGridPoints.CircleType.inner; k < (int)CenterNearbyGridPoints.CircleType.outer; k++)
                    {
                        // Offsets come from the shared tables in CenterNearbyGridPoints; this loop
                        // covers entries from inner up to, but not including, outer.
                        int ii = center_grid_point.ii + CenterNearbyGridPoints.ii_nearpoint_index[k];
                        int jj = center_grid_point.jj + CenterNearbyGridPoints.jj_nearpoint_index[k];
                        GridPoint nearby_grid_point = grid_geometrization.GetGridPoint(ii, jj);
                        //  判断位置是否为空
                        if (nearby_grid_point == null)
                        {
                            // An off-grid neighbour may be stood in for by a border virtual point.
                            // When one exists, it takes this position's indices and records the
                            // centre as a member.
                            VirtualPoint virtual_point = grid_geometrization.GetBorderVirtualPoint(ii, jj);
                            if (virtual_point != null)
                            {
                                virtual_point.ii = ii;
                                virtual_point.jj = jj;

                                virtual_point.GridPointList.Add(center_grid_point);
                                center_grid_point.VirtualPointList.Add(virtual_point);
                            }
                        }
                        else
                        {
                            //  如果两个点之间存在断层, 2006年10月15日
                            if (this.IsFaultEdge(center_grid_point.ii, center_grid_point.jj,
                                nearby_grid_point.ii, nearby_grid_point.jj))
                            {
                                // A neighbour across a fault edge is not connected. It is
                                // collected so that a virtual point can stand in for it after both
                                // loops.
                                bordered_grid_point_list.Add(nearby_grid_point);
                            }
                            else
                            {
                                //  如果连通分量为空或者是一个坏点，那么不加
                                if (nearby_grid_point.ConnectedRegionID != int.MinValue)
                                {
                                    //  判断该点是否存在要添加的连通分量的临界判断代码，2006年10月15日
                                    bool continue_grid_point = false;

                                    //  这个判断是核心的判断，判断是否选取连接的点到三连通域中去
                                    //  如果这个点和中心点均在一个断层端口附近的小矩形中，这接着判断是否横在断层上，如果横在上面则不添加到三连通域中去
                                    //  判断这个点是否在该点中心的端口矩形中，因为对于端口外的点，无所谓横在断层上还是连接的点在和这个节点在一个连通区域中
                                    if (nearby_grid_point.FaultEndPointRectangle != null && center_grid_point.FaultEndPointRectangle == nearby_grid_point.FaultEndPointRectangle)
                                    {
                                        //  如果这两个端点位于不同的边，那么不连
                                        if (Lines.GetValueFromLine(nearby_grid_point, nearby_grid_point.FaultEndPointRectangle.fault_start_point, nearby_grid_point.FaultEndPointRectangle.fault_end_point) *
                                            Lines.GetValueFromLine(center_grid_point, nearby_grid_point.FaultEndPointRectangle.fault_start_point, nearby_grid_point.FaultEndPointRectangle.fault_end_point) < 0)
                                        {
                                            // The side test applies only when both points share
                                            // one fault-end rectangle, and a negative product
                                            // excludes the neighbour. Points outside a rectangle,
                                            // or in different rectangles, skip it.
                                            continue_grid_point = true;
                                        }
                                    }

                                    for (int l = 0; l < connected_grid_point_list.Count; l++)
                                    {
                                        // Only one neighbour per region ID is kept, so
                                        // SetGridPointConnectedRegionID sees distinct IDs.
                                        if (connected_grid_point_list[l].ConnectedRegionID == nearby_grid_point.ConnectedRegionID)
                                        {
                                            continue_grid_point = true;
                                            break;
                                        }
                                    }

                                    if (!continue_grid_point)
                                    {
                                        connected_grid_point_list.Add(nearby_grid_point);
                                    }
                                }
                            }
                        }
                    }

                    //  4―13位置的连通域的一致性判断
                    for (int k = (int)CenterNearbyGridPoints.CircleType.outer; k < (int)CenterNearbyGridPoints.CircleType.count; k++)
                    {
                        // Each entry from outer to count is paired with the table entry eight
                        // positions earlier, bordered_point1. A fault edge from the centre to
                        // bordered_point1, or from bordered_point1 to bordered_point2, makes
                        // bordered_point2 a bordered point.
                        GridPoint bordered_point1 = grid_geometrization.GetGridPoint(center_grid_point.ii + CenterNearbyGridPoints.ii_nearpoint_index[k - 8], center_grid_point.jj + CenterNearbyGridPoints.jj_nearpoint_index[k - 8]);

                        int ii = center_grid_point.ii + CenterNearbyGridPoints.ii_nearpoint_index[k];
                        int jj = center_grid_point.jj + CenterNearbyGridPoints.jj_nearpoint_index[k];
                        GridPoint bordered_point2 = grid_geometrization.GetGridPoint(ii, jj);

                        bool continue_grid_point = true;

                        if (bordered_point2 != null && bordered_point1 != null)
                        {
                            if (this.IsFaultEdge(center_grid_point.ii, center_grid_point.jj,
                                bordered_point1.ii, bordered_point1.jj) || this.IsFaultEdge(bordered_point1.ii, bordered_point1.jj, bordered_point2.ii, bordered_point2.jj))
                            {
                                // The point goes to AddVirtualPoint later, and clearing
                                // continue_grid_point keeps it out of the connected list.
                                bordered_grid_point_list.Add(bordered_point2);

                                continue_grid_point = false;
                            }
                        }
                        else
                        {
                            // If either point is off the grid, an existing border virtual point at
                            // the outer position takes its place, and the point is not considered
                            // for connection.
                            VirtualPoint virtual_point = grid_geometrization.GetBorderVirtualPoint(ii, jj);
                            if (virtual_point != null)
                            {
                                virtual_point.ii = ii;
                                virtual_point.jj = jj;

                                virtual_point.GridPointList.Add(center_grid_point);
                                center_grid_point.VirtualPointList.Add(virtual_point);

                                continue_grid_point = false;
                            }
                        }

                        // Beyond here, the same side-of-fault and one-per-region filtering as in
                        // the first loop decides whether bordered_point2 joins the connected list.
                        if (continue_grid_point)
                        {
                            //  如果连通分量为空或者是一个坏点，那么不加
                            if (bordered_point2.ConnectedRegionID != int.MinValue)
                            {
                                //  重复判断2006年10月15日
                                bool continue_grid_point2 = false;

                                //  这个判断是核心的判断，判断是否选取连接的点到三连通域中去
                                //  如果这个点和中心点均在一个断层端口附近的小矩形中，这接着判断是否横在断层上，如果横在上面则不添加到三连通域中去
                                //  判断这个点是否在该点中心的端口矩形中，因为对于端口外的点，无所谓横在断层上还是连接的点在和这个节点在一个连通区域中
                                if (bordered_point2.FaultEndPointRectangle != null && center_grid_point.FaultEndPointRectangle == bordered_point2.FaultEndPointRectangle)
                                {
                                    //  如果这两个端点位于不同的边，那么不连
                                    if (Lines.GetValueFromLine(bordered_point2, bordered_point2.FaultEndPointRectangle.fault_start_point, bordered_point2.FaultEndPointRectangle.fault_end_point) *
                                        Lines.GetValueFromLine(center_grid_point, bordered_point2.FaultEndPointRectangle.fault_start_point, bordered_point2.FaultEndPointRectangle.fault_end_point) < 0)
                                    {
                                        continue_grid_point2 = true;
                                    }
                                }

                                for (int l = 0; l < connected_grid_point_list.Count; l++)
                                {
                                    if (connected_grid_point_list[l].ConnectedRegionID == bordered_point2.ConnectedRegionID)
                                    {
                                        continue_grid_point2 = true;
                                        break;
                                    }
                                }

                                if (!continue_grid_point2)
                                {
                                    connected_grid_point_list.Add(bordered_point2);
                                }
                            }
                        }
                    }

                    // Virtual points are made only after both loops, so the connected list is
                    // complete when the centre's region is set. A centre with no bordered points
                    // gets no ID in this pass.
                    for (int k = 0; k < bordered_grid_point_list.Count; k++)
                    {
                        GridPoint bordered_point = bordered_grid_point_list[k];
                        this.AddVirtualPoint(center_grid_point, bordered_point, connected_grid_point_list);
                    }
                }
            }

            // Border virtual points are appended after all fault virtual points. Later stages rely
            // on this order and treat the last BorderVirtualPointList.Count entries as border
            // points.
            grid_geometrization.VirtualPointList.AddRange(grid_geometrization.BorderVirtualPointList.GetRange(0, grid_geometrization.BorderVirtualPointList.Count));

            for (int i = 0; i < grid_geometrization.LineCount; i++)
            {
                for (int j = 0; j < grid_geometrization.ColumnCount; j++)
                {
                    GridPoint grid_point = grid_geometrization.GetGridPoint(i, j);
                    // Each assigned ID is replaced by the smallest ID of its region, so merged
                    // regions share one ID; a region {2, 5, 9} maps all three to 2.
                    if (grid_point.ConnectedRegionID != int.MinValue)
                    {
                        ConnectedRegion cr = connected_regions.GetConnectedRegionByID(grid_point.ConnectedRegionID);
                        if (cr != null)
                        {
                            grid_point.ConnectedRegionID = cr.ConnectedRegionID;
                        }
                    }
                }
            }

            Logger.Instance.PrintLine("CreateVirtualPointList()", Timer.Instance.Elapse(time));
        }

        private void CreateIterativeEquations()
        {
            int time = Timer.Instance.Add();

            //  对于每个网格节点，如果这个点存在，可计算就可计算
            for (int i = 0; i < grid_geometrization.LineCount; i++)
            {
                for (int j = 0; j < grid_geometrization.ColumnCount; j++)
                {
                    GridPoint grid_point = grid_geometrization.GetGridPoint(i, j);

                    CenterNearbyGridPoints cnels = new CenterNearbyGridPoints(grid_point, this.grid_geometrization, this);

                    // Every grid point gets an equation from its own neighbourhood object,
                    // appended to IterativeEquationList rather than replacing it.
                    Expression expression = cnels.GetIterativeEquationOfGridPoint(grid_point);
                    grid_point.IterativeEquationList.Add(expression);
                }
            }

            //  创建迭代方程
            for (int i = 0; i < grid_geometrization.VirtualPointList.Count; i++)
            {
                // Entries below Count minus BorderVirtualPointList.Count are fault virtual points,
                // which depends on the border points having been appended last.
                VirtualPoint virtual_point = grid_geometrization.VirtualPointList[i];
                //  对于断层，一个虚拟点可能对应1或2个网格点（断层两端的时候）
                if (i < grid_geometrization.VirtualPointList.Count - grid_geometrization.BorderVirtualPointList.Count)
                {
                    for (int j = 0; j < virtual_point.GridPointList.Count; j++)
                    {
                        GridPoint grid_point = virtual_point.GridPointList[j];

                        //  节点如果是网格点
                        CenterNearbyGridPoints cnels = new CenterNearbyGridPoints(grid_point, this.grid_geometrization, this);

                        // A fault virtual point gets one equation per member, each built from that
                        // member's neighbourhood. GridPointCreatorList stores the member at the
                        // same index so the solver can pair them.
                        Expression expression = cnels.GetIterativeEquationOfGridPoint(grid_point);
                        virtual_point.IterativeEquationList.Add(expression);
                        virtual_point.GridPointCreatorList.Add(grid_point);
                    }

                    //  如果是断层两端虚拟点，那么包括所有的断层端口矩形中的所有点
                    GridPoint virtua_grid_point = this.grid_geometrization.GetGridPoint(virtual_point.ii, virtual_point.jj);
                    // If the grid point at the virtual point's position lies in a fault-end
                    // rectangle and some member is one of that rectangle's corners, every other
                    // corner adds an equation too, evaluated for that grid point.
                    if (virtua_grid_point.FaultEndPointRectangle != null)
                    {
                        bool virtua_grid_point_is_in_rect = false;
                        for (int j = 0; j < virtual_point.GridPointList.Count; j++)
                        {
                            if (virtua_grid_point.FaultEndPointRectangle.four_grid_points.IndexOf(virtual_point.GridPointList[j]) != -1)
                            {
                                virtua_grid_point_is_in_rect = true;
                                break;
                            }
                        }

                        if (virtua_grid_point_is_in_rect)
                        {
                            for (int j = 0; j < virtua_grid_point.FaultEndPointRectangle.four_grid_points.Count; j++)
                            {
                                GridPoint grid_point = virtua_grid_point.FaultEndPointRectangle.four_grid_points[j];
                                if (virtual_point.GridPointList.IndexOf(grid_point) == -1)
                                {
                                    CenterNearbyGridPoints cnels = new CenterNearbyGridPoints(grid_point, this.grid_geometrization, this);

                                    Expression expression = cnels.GetIterativeEquationOfGridPoint(virtua_grid_point);
                                    virtual_point.IterativeEquationList.Add(expression);
                                    virtual_point.GridPointCreatorList.Add(grid_point);
                                }
                            }
                        }
                    }
                }
                else
                {
                    //  如果有多重解，选择ii8 > ii4 > ii2 > ii2m > iim
                    //  如果节点偏离该区域：4―13，则为该虚拟点的方程添加一个重叠点
                    CenterNearbyGridPoints cnels = new CenterNearbyGridPoints(virtual_point, this.grid_geometrization, this);

                    // Among members found in the virtual point's neighbourhood (index not -1), the
                    // smallest index wins and ties keep the first found. If none qualifies, the
                    // border virtual point gets no equation here.
                    int min_ii = int.MaxValue;
                    GridPoint min_grid_point = null;
                    for (int j = 0; j < virtual_point.GridPointList.Count; j++)
                    {
                        GridPoint grid_point = virtual_point.GridPointList[j];
                        int index = cnels.GetNearbyIndexOfGridPoint(grid_point);
                        if (index != -1)
                        {
                            if (index < min_ii)
                            {
                                min_ii = index;
                                min_grid_point = grid_point;
                            }
                        }
                    }

                    if (min_grid_point != null)
                    {
                        CenterNearbyGridPoints cn_el = new CenterNearbyGridPoints(min_grid_point, this.grid_geometrization, this);
                        // The chosen member's neighbourhood builds the equation for the virtual
                        // point itself, and the member is recorded as its only creator.
                        Expression expression = cn_el.GetIterativeEquationOfGridPoint(virtual_point);
                        virtual_point.IterativeEquationList.Add(expression);
                        virtual_point.GridPointCreatorList.Add(min_grid_point);
                    }
                }
            }


            for (int i = 0; i < grid_geometrization.LineCount; i++)
            {
                for (int j = 0; j < grid_geometrization.ColumnCount; j++)
                {
                    GridPoint grid_point = grid_geometrization.GetGridPoint(i, j);

                    // Around each fault-end grid point that has virtual points, every grid
                    // neighbour in the full table range is set to -1 unless one of its virtual
                    // points lies inside InRegion. This overwrites the region ID given earlier,
                    // and GetCorrespondingPoint checks for -1 first.
                    if (grid_point.VirtualPointList != null && grid_point.VirtualPointList.Count > 0)
                    {
                        //  如果该网格点为断层边附近的点，那么4―13内的点的connected_region_id应该改为-1
                        if (grid_point.FaultEndPointRectangle != null)
                        {
                            for (int k = (int)CenterNearbyGridPoints.CircleType.inner; k < (int)CenterNearbyGridPoints.CircleType.count; k++)
                            {
                                int ii = grid_point.ii + CenterNearbyGridPoints.ii_nearpoint_index[k];
                                int jj = grid_point.jj + CenterNearbyGridPoints.jj_nearpoint_index[k];
                                GridPoint near_grid_point = grid_geometrization.GetGridPoint(ii, jj);
                                if (near_grid_point == null)
                                {
                                    continue;
                                }
                                bool change_to_negative = true;

                                if (near_grid_point.VirtualPointList != null)
                                {
                                    for (int l = 0; l < near_grid_point.VirtualPointList.Count; l++)
                                    {
                                        if (this.grid_geometrization.InRegion(near_grid_point.VirtualPointList[l].ii, near_grid_point.VirtualPointList[l].jj))
                                        {
                                            change_to_negative = false;
                                            break;
                                        }
                                    }
                                }

                                if (change_to_negative)
                                {
                                    near_grid_point.ConnectedRegionID = -1;
                                }
                            }

                        }
                    }
                }
            }

            Logger.Instance.PrintLine("CreateIterativeEquations()", Timer.Instance.Elapse(time));
        }

        private void SetStartValue()
        {
            int time = Timer.Instance.Add();

            // Grid start values come from grid_geometrization. Each virtual point then starts at
            // its first member's elevation, so every virtual point needs at least one member.
            grid_geometrization.SetGridPointStartValue(faultlines);

            for (int i = 0; i < grid_geometrization.VirtualPointList.Count; i++)
            {
                VirtualPoint virtual_point = grid_geometrization.VirtualPointList[i];
                virtual_point.Elevation = virtual_point.GridPointList[0].Elevation;
            }

            Logger.Instance.PrintLine("SetStartValue()", Timer.Instance.Elapse(time));
        }

        /// <summary>
        /// Resolves the point at (ii, jj) as seen from virtual_point. It tries, in turn, a grid
        /// point there marked -1, a member of virtual_point at those indices, and then a virtual
        /// point on the grid point there whose first member shares virtual_point's first member's
        /// region ID. It returns null when all three fail; returning a VirtualPoint as a GridPoint
        /// shows that VirtualPoint derives from GridPoint.
        /// </summary>
        private GridPoint GetCorrespondingPoint(VirtualPoint virtual_point, int ii, int jj)
        {
            GridPoint grid_point = null;
            if (grid_point == null)
            {
                GridPoint gp = this.grid_geometrization.GetGridPointByIndex(ii, jj);
                if (gp != null)
                {
                    if (gp.ConnectedRegionID == -1)
                    {
                        grid_point = gp;
                    }
                }
            }

            if (grid_point == null)
            {
                for (int i = 0; i < virtual_point.GridPointList.Count; i++)
                {
                    GridPoint gp = virtual_point.GridPointList[i];
                    if (gp.ii == ii && gp.jj == jj)
                    {
                        grid_point = gp;
                        break;
                    }
                }
            }

            if (grid_point == null)
            {
                GridPoint gp = this.grid_geometrization.GetGridPointByIndex(ii, jj);
                if (gp != null)
                {
                    for (int i = 0; i < gp.VirtualPointListOfGridPoint.Count; i++)
                    {
                        VirtualPoint vp = gp.VirtualPointListOfGridPoint[i];
                        if (vp.GridPointList[0].ConnectedRegionID == virtual_point.GridPointList[0].ConnectedRegionID)
                        {
                            grid_point = vp;
                            break;
                        }
                    }
                }
            }
            return grid_point;
        }

        private void SolveIterativeEquations()
        {
            int time = Timer.Instance.Add();

            this.GaussSeidel();

            Logger.Instance.PrintLine("SolveIterativeEquations()", Timer.Instance.Elapse(time));
        }

        private void GaussSeidel()
        {
            int iterativeCount = 0;

            // float.MinValue is the most negative float, so the first absolute difference of a
            // sweep always replaces it.
            double max_change = float.MinValue;
            List<GridPoint> watched_grid_points = new List<GridPoint>();

            // These fixed grid indices are checked below for fault virtual points that touch them;
            // their change counts toward the convergence measure like any other.
            watched_grid_points.Add(this.grid_geometrization.GetGridPoint(26, 36));
            watched_grid_points.Add(this.grid_geometrization.GetGridPoint(27, 37));
            watched_grid_points.Add(this.grid_geometrization.GetGridPoint(27, 38));
            watched_grid_points.Add(this.grid_geometrization.GetGridPoint(28, 39));

            // Each sweep updates elevations in place, so points later in the scan already use
            // values from this sweep. Grid points are updated first, then virtual points.
            do
            {
                max_change = float.MinValue;

                for (int i = 0; i < grid_geometrization.LineCount; i++)
                {
                    for (int j = 0; j < grid_geometrization.ColumnCount; j++)
                    {
                        GridPoint grid_point = grid_geometrization.GetGridPoint(i, j);
                        // Points with IsIteritive false keep their elevation. Otherwise the new
                        // value is the sum, over every equation, of coefficient times neighbour
                        // elevation, counting only variables flagged common.
                        if (grid_point.IsIteritive)
                        {
                            double elevation = 0;

                            for (int k = 0; k < grid_point.IterativeEquationList.Count; k++)
                            {
                                Expression expression = grid_point.IterativeEquationList[k];

                                for (int l = 0; l < expression.Count; l++)
                                {
                                    CoefficientVariable coefficient_variable = expression[l];

                                    if (!coefficient_variable.common)
                                    {
                                        continue;
                                    }

                                    // The neighbour behind a variable is resolved once and cached
                                    // on the variable, and a virtual point the grid point owns at
                                    // (i, j) takes precedence over the plain grid point there.
                                    if (coefficient_variable.point == null)
                                    {
                                        VirtualPoint virtual_point = grid_point.GetVirtualPointByIndex(coefficient_variable.i, coefficient_variable.j);
                                        if (virtual_point == null)
                                        {
                                            coefficient_variable.point = this.grid_geometrization.GetGridPointByIndex(coefficient_variable.i, coefficient_variable.j);
                                        }
                                        else
                                        {
                                            coefficient_variable.point = virtual_point;
                                        }
                                    }
                                    elevation += coefficient_variable.coefficient * coefficient_variable.point.Elevation;
                                }
                            }

                            // The largest absolute change over all points in a sweep is the
                            // convergence measure.
                            if (Math.Abs(elevation - grid_point.Elevation) > max_change)
                            {
                                max_change = Math.Abs(elevation - grid_point.Elevation);
                            }
                            grid_point.Elevation = elevation;
                        }
                    }
                }

                for (int i = 0; i < this.grid_geometrization.VirtualPointList.Count; i++)
                {
                    double elevation = 0;
                    VirtualPoint virtual_point = this.grid_geometrization.VirtualPointList[i];

                    // Fault virtual points average the results of their equations. Each has at
                    // least one member and so at least one equation, so the divisor is never zero.
                    if (i < this.grid_geometrization.VirtualPointList.Count - this.grid_geometrization.BorderVirtualPointList.Count)
                    {
                        for (int j = 0; j < virtual_point.IterativeEquationList.Count; j++)
                        {
                            Expression expression = virtual_point.IterativeEquationList[j];

                            // GridPointCreatorList is index-aligned with IterativeEquationList, so
                            // the j-th equation resolves neighbours through the j-th creator's
                            // virtual points.
                            GridPoint grid_point = virtual_point.GridPointCreatorList[j];
                            if (grid_point.IsIteritive)
                            {
                                // Unlike in the grid-point sweep, every variable is summed here
                                // regardless of common.
                                for (int k = 0; k < expression.Count; k++)
                                {
                                    CoefficientVariable coefficient_variable = expression[k];

                                    if (coefficient_variable.point == null)
                                    {

                                        VirtualPoint vp1 = grid_point.GetVirtualPointByIndex(coefficient_variable.i, coefficient_variable.j);
                                        if (vp1 == null)
                                        {
                                            coefficient_variable.point = this.grid_geometrization.GetGridPointByIndex(coefficient_variable.i, coefficient_variable.j);
                                        }
                                        else
                                        {
                                            coefficient_variable.point = vp1;
                                        }
                                    }

                                    elevation += coefficient_variable.coefficient * coefficient_variable.point.Elevation;
                                }
                            }
                            else
                            {
                                // A creator that is not iterated contributes its own elevation
                                // instead of its equation; for example, creators giving 10 and 14
                                // average to 12.
                                elevation += grid_point.Elevation;
                            }
                        }
                        elevation /= virtual_point.IterativeEquationList.Count;

                        for (int j = 0; j < virtual_point.GridPointList.Count; j++)
                        {
                            // A virtual point with a member among the watched grid points feeds
                            // its change into max_change here, before the general check below.
                            if (watched_grid_points.IndexOf(virtual_point.GridPointList[j]) != -1)
                            {
                                max_change = Math.Max(max_change, Math.Abs(elevation - virtual_point.Elevation));
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A border virtual point uses its single equation, built from its one
                        // creator's neighbourhood, with every variable summed.
                        Expression expression = virtual_point.IterativeEquationList[0];

                        GridPoint grid_point = virtual_point.GridPointCreatorList[0];
                        for (int k = 0; k < expression.Count; k++)
                        {
                            CoefficientVariable coefficient_variable = expression[k];

                            if (coefficient_variable.point == null)
                            {
                                VirtualPoint vp1 = grid_point.GetVirtualPointByIndex(coefficient_variable.i, coefficient_variable.j);
                                if (vp1 == null)
                                {
                                    coefficient_variable.point = this.grid_geometrization.GetGridPointByIndex(coefficient_variable.i, coefficient_variable.j);
                                }
                                else
                                {
                                    coefficient_variable.point = vp1;
                                }
                            }
                            elevation += coefficient_variable.coefficient * coefficient_variable.point.Elevation;
                        }
                    }

                    if (Math.Abs(elevation - virtual_point.Elevation) > max_change)
                    {
                        max_change = Math.Abs(elevation - virtual_point.Elevation);
                    }

                    virtual_point.Elevation = elevation;
                }

                // Sweeps stop once no point moves more than iterative_precision, or after 500
                // sweeps. With a threshold of 0.5, a sweep whose largest change is 0.4 ends the
                // loop.
                iterativeCount++;

            } while (max_change > this.iterative_precision
                && iterativeCount < iterative_max_count);

            Logger.Instance.PrintLine(string.Format("Iterative Count:{0}", iterativeCount));
        }


        //  该方法构造的字典形式为<这个网格点，在断层上的虚拟点,这个点为断层的两个端点之一
        private void AverageGridPointsNearbyFaultEndPoint()
        {
            int time = Timer.Instance.Add();

            // Only fault virtual points are visited, using the same ordering as the solver.
            for (int i = 0; i < this.grid_geometrization.VirtualPointList.Count - this.grid_geometrization.BorderVirtualPointList.Count; i++)
            {
                VirtualPoint virtual_point = this.grid_geometrization.VirtualPointList[i];

                GridPoint virtual_grid_point = this.grid_geometrization.GetGridPoint(virtual_point.ii, virtual_point.jj);
                if (virtual_grid_point != null)
                {
                    if (virtual_grid_point.FaultEndPointRectangle != null)
                    {
                        // If the virtual point's position lies in a fault-end rectangle and any
                        // member lies in some rectangle, the grid point there and the virtual
                        // point both take their mean, so 10 and 14 become 12. A grid point shared
                        // by several virtual points is averaged with each in turn.
                        for (int j = 0; j < virtual_point.GridPointList.Count; j++)
                        {
                            GridPoint grid_point = virtual_point.GridPointList[j];
                            if (grid_point.FaultEndPointRectangle != null)
                            {
                                double elevation = (virtual_grid_point.Elevation + virtual_point.Elevation) * 0.5;
                                virtual_grid_point.Elevation = virtual_point.Elevation = elevation;
                                break;
                            }
                        }
                    }
                }
            }

            Logger.Instance.PrintLine("AverageGridPointsNearbyFaultEndPoint()", Timer.Instance.Elapse(time));
        }

        public void Start()
        {
            Start(true);
        }

        /// <summary>
        /// The stages must run in this order: virtual points need the fault-end rectangles,
        /// equations need the virtual points, start values read each virtual point's first member,
        /// and the averaging reads solved elevations.
        /// </summary>
        private void Start(bool other)
        {
            //  断层端口矩形点需要仔细处理
            ParseGridPointsNearbyFaultEndPoint();

            //  重点方法，构造三连通域
            CreateVirtualPointList();

            //  创建迭代方程
            CreateIterativeEquations();


            this.SetStartValue();

            //  迭代求解方程
            SolveIterativeEquations();

            //  重新对端口附近的点集赋值
            AverageGridPointsNearbyFaultEndPoint();
        }
    }
}
