/*
 * Numbers a fixed 13-point stencil around one centre grid point through two offset tables, and
 * maps grid points to and from those stencil indices. For any stencil point it builds an
 * Expression: a weight chosen by the point's ring, plus coefficients read in order from the
 * matching list on the tension-spline object, each paired with a grid cell given relative to the
 * centre. It also tests whether two grid points are linked by a chain of non-fault edges that
 * stays inside the centre's 3x3 block. That search uses the IsUsed flag on the shared GridPoint
 * objects as its visited mark, and IsConnection resets the flag before each search.
 */
namespace ContourMap
{
    /// <summary>
    /// 中心格网之外最近的13个格点
    /// 例如：P0为中心点，则第二圈是P1、P2、P3、P4，第三圈是P5、P6、P7、P8，第四圈为P9、P10、P11、P12
    /// </summary>
    class CenterNearbyGridPoints
    {
        /// <summary>
        /// The values mark the index boundaries in the offset tables: 0 is the centre, 1–4 the
        /// first ring, 5–8 the next, 9–12 the outer ring, and count (13) is the table length. The
        /// Is... helpers below test these half-open ranges.
        /// </summary>
        public enum CircleType { self = 0, inner = 1, center = 5, outer = 9, count = 13 };

        /// <summary>
        /// Row offsets for stencil indices 0..12, read together with jj_nearpoint_index at the same
        /// position, so index k is the cell (centre.ii + ii[k], centre.jj + jj[k]). Indices 1–4 are
        /// the one-step orthogonal moves, 5–8 the diagonal moves and 9–12 the two-step orthogonal
        /// moves.
        /// </summary>
        public static int[] ii_nearpoint_index = { 0, -1, 0, 1, 0, -1, -1, 1, 1, -2, 0, 2, 0 };
        /// <summary>
        /// Column offsets; these must keep the same length and order as ii_nearpoint_index, because
        /// both arrays are read with one shared index.
        /// </summary>
        public static int[] jj_nearpoint_index = { 0, 0, -1, 0, 1, 1, -1, -1, 1, 0, -2, 0, 2 };

        /// <summary>
        /// The stencil is centred on this point: every index lookup and every cell in the built
        /// expressions is computed relative to it.
        /// </summary>
        GridPoint center_point;
        /// <summary>
        /// Supplies GridPoint objects by (ii, jj), both for stencil cells and for the neighbours
        /// visited by the connection search.
        /// </summary>
        GridGeometrization grid_geometrization;
        /// <summary>
        /// Provides the Self, Inner, Center and Outer coefficient lists and the edge lookup used
        /// for the fault checks.
        /// </summary>
        CurvatureSplineInTension curvature_spline_intension;

        public CenterNearbyGridPoints(GridPoint center_point, GridGeometrization grid_geometrization, CurvatureSplineInTension curvature_spline_intension)
        {
            this.center_point = center_point;
            this.grid_geometrization = grid_geometrization;
            this.curvature_spline_intension = curvature_spline_intension;
        }

        /// <summary>
        /// 是否附近格点
        /// </summary>
        /// <param name="nearby_index">附近格点的编号</param>
        /// <returns></returns>
        bool IsNearbyGridPoint(int nearby_index)
        {
            // True for any valid stencil index 0–12; the lookup below returns -1 for points
            // outside, which fails this test.
            return (nearby_index >= 0 && nearby_index < (int)CircleType.count);
        }

        /// <summary>
        /// 是否靠内层的前9个附近格点
        /// </summary>
        /// <param name="nearby_index"></param>
        /// <returns></returns>
        bool IsInnerCenterGridPoint(int nearby_index)
        {
            // True for indices 0–8, that is, the centre and its eight immediate neighbours; the
            // connection search only steps onto points in this range.
            return (nearby_index >= 0 && nearby_index < (int)CircleType.outer);
        }

        /// <summary>
        /// 是否当前的中心格点
        /// </summary>
        /// <param name="nearby_index"></param>
        /// <returns></returns>
        bool IsSelfGridPoint(int nearby_index)
        {
            return (nearby_index == (int)CircleType.self);
        }

        /// <summary>
        /// 是否靠近中心格点的第一层格点
        /// </summary>
        /// <param name="nearby_index"></param>
        /// <returns></returns>
        bool IsInnerGridPoint(int nearby_index)
        {
            // Indices 1–4: the four orthogonal neighbours one step from the centre.
            return (nearby_index >= (int)CircleType.inner && nearby_index < (int)CircleType.center);
        }

        /// <summary>
        /// 是否对角线的第一层格点
        /// </summary>
        /// <param name="nearby_index"></param>
        /// <returns></returns>
        bool IsCenterGridPoint(int nearby_index)
        {
            // Indices 5–8: the four diagonal neighbours of the centre.
            return (nearby_index >= (int)CircleType.center && nearby_index < (int)CircleType.outer);
        }

        /// <summary>
        /// 是否外层的第二层格点
        /// </summary>
        /// <param name="nearby_index"></param>
        /// <returns></returns>
        bool IsOuterGridPoint(int nearby_index)
        {
            // Indices 9–12: the orthogonal points two steps from the centre.
            return (nearby_index >= (int)CircleType.outer && nearby_index < (int)CircleType.count);
        }

        /// <summary>
        /// 获得上述13个格点的顺序编号
        /// </summary>
        /// <param name="grid_point"></param>
        /// <returns></returns>
        public int GetNearbyIndexOfGridPoint(GridPoint grid_point)
        {
            // A null point returns -1 without any search.
            if (grid_point != null)
            {
                int ii = grid_point.ii;
                int jj = grid_point.jj;
                // Linear scan over the 13 offsets; the first offset that lands exactly on the
                // point's (ii, jj) gives the index. Example: with centre (5,5) and point (7,5),
                // the offset is (+2, 0), which matches index 11, so 11 is returned.
                for (int nearby_index = 0; nearby_index < ii_nearpoint_index.Length; nearby_index++)
                {
                    if (this.center_point.ii + ii_nearpoint_index[nearby_index] == ii &&
                        this.center_point.jj + jj_nearpoint_index[nearby_index] == jj)
                    {
                        return nearby_index;
                    }
                }
            }
            // -1 means the point was null or lies outside this centre's stencil.
            return -1;
        }

        /// <summary>
        /// 根据顺序编号查找该当前格点对应的附近点坐标值
        /// </summary>
        /// <param name="nearby_index"></param>
        /// <returns></returns>
        GridPoint GetGridPointByNearbyIndex(int nearby_index)
        {
            // There is no range check here, so nearby_index must be 0–12 or the array access
            // throws. For off-grid cells the result comes from GetGridPoint; IsConnection
            // null-checks it.
            return this.grid_geometrization.GetGridPoint(center_point.ii + ii_nearpoint_index[nearby_index], center_point.jj + jj_nearpoint_index[nearby_index]);
        }

        /// <summary>
        /// 获得当前格点对应的方程式列表，因为有的时候当前格点在边界上，所以对应的可能是3层，而不是4层。
        /// </summary>
        /// <param name="grid_point"></param>
        /// <returns></returns>
        public Expression GetIterativeEquationOfGridPoint(GridPoint grid_point)
        {
            // The expression depends only on which stencil slot grid_point occupies, so the same
            // slot always yields the same weight and cell list for this centre.
            int nearby_index = GetNearbyIndexOfGridPoint(grid_point);
            // A point outside the stencil produces no expression, and the method returns null at
            // the end.
            if (nearby_index != -1)
            {
                Expression expression = new Expression();
                int i;
                CoefficientVariable coefficient_variable;
                // Each case sets a weight by ring (1.0 for the centre, 0.4 for 1–4, -0.1 for 5–8,
                // -0.05 for 9–12). It then reads coefficients from one list with i counting up
                // from 0. Each list must therefore hold at least as many entries as its case
                // reads: 12 from Self, 2 from Inner, 3 from Center and 7 from Outer.
                switch (nearby_index)
                {
                    case 0: // 状态0:本身
                        expression.weight = 1.0;    // 权重
                        // Coefficient i pairs with the cell on the same line, so reordering these
                        // lines changes which coefficient multiplies which cell. The order is the
                        // four two-step cells, then the four diagonals, then the four orthogonal
                        // neighbours; the centre cell itself is not among the twelve.
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii, center_point.jj + 2);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii, center_point.jj - 2);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii + 2, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii - 2, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii - 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii - 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii + 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii + 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii - 1, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Self[i++].coefficient, center_point.ii + 1, center_point.jj);
                        expression.Add(coefficient_variable);
                        break;
                    // Cases 1–4 pair Inner[0] with the centre cell and Inner[1] with one
                    // orthogonal neighbour of the centre. All cells are offsets from center_point,
                    // not from grid_point.
                    case 1: //状态1：靠近中心点的上点
                        expression.weight = 0.4;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Inner[i++].coefficient, center_point.ii, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Inner[i++].coefficient, center_point.ii + 1, center_point.jj);
                        expression.Add(coefficient_variable);
                        break;
                    case 2: //状态2：靠近中心点的右点
                        expression.weight = 0.4;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Inner[i++].coefficient, center_point.ii, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Inner[i++].coefficient, center_point.ii, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        break;
                    case 3: //状态3：靠近中心点的下点
                        expression.weight = 0.4;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Inner[i++].coefficient, center_point.ii, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Inner[i++].coefficient, center_point.ii - 1, center_point.jj);
                        expression.Add(coefficient_variable);
                        break;
                    case 4: //状态4：靠近中心点的左点
                        expression.weight = 0.4;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Inner[i++].coefficient, center_point.ii, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Inner[i++].coefficient, center_point.ii, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        break;
                    // Cases 5–8 each list three of the centre's four diagonal cells, with
                    // Center[0..2]. Each case leaves out a different diagonal; this one omits
                    // (ii-1, jj+1).
                    case 5: //状态5：靠近中心点的左上点
                        expression.weight = -0.1;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii + 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii - 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii + 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        break;
                    case 6: //状态6：靠近中心点的右上点
                        expression.weight = -0.1;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii + 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii - 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii + 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        break;
                    case 7: //状态7：靠近中心点的右下点
                        expression.weight = -0.1;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii + 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii - 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii - 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        break;
                    case 8: //状态8：靠近中心点的左下点
                        expression.weight = -0.1;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii + 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii - 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Center[i++].coefficient, center_point.ii - 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        break;
                    // Cases 9–12 each list one two-step cell, then all four diagonals, then the
                    // two orthogonal neighbours on that same axis, using Outer[0..6] in that
                    // order.
                    case 9: //状态9：靠近上方外围的点
                        expression.weight = -0.05;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 2, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj);
                        expression.Add(coefficient_variable);
                        break;
                    case 10: //状态10：靠近右侧外围的点
                        expression.weight = -0.05;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii, center_point.jj + 2);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        break;
                    case 11: //状态11：靠近左侧外围的点
                        expression.weight = -0.05;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 2, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj);
                        expression.Add(coefficient_variable);
                        break;
                    case 12: //状态12：靠近下侧外围的点
                        expression.weight = -0.05;
                        i = 0;
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii, center_point.jj - 2);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii + 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii - 1, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii, center_point.jj - 1);
                        expression.Add(coefficient_variable);
                        coefficient_variable = new CoefficientVariable(this.curvature_spline_intension.Outer[i++].coefficient, center_point.ii, center_point.jj + 1);
                        expression.Add(coefficient_variable);
                        break;
                }
                // Any index from 0 to 12 matches one case, so the returned expression always
                // carries a weight and at least two terms.
                return expression;
            }
            return null;
        }
        /// <summary>
        /// 判断参与搜索的两个格点之间能否递推过去
        /// </summary>
        /// <param name="grid_point1"></param>
        /// <param name="grid_point2"></param>
        /// <returns></returns>
        bool IsConnectionRecursion(GridPoint grid_point1, GridPoint grid_point2)
        {
            // A non-fault edge joining the two points directly ends the search at once.
            Edge edge = this.curvature_spline_intension.GetEdgeByTwoGridPoint(grid_point1.ii, grid_point1.jj, grid_point2.ii, grid_point2.jj);
            if (edge != null && !edge.IsFault())
            {
                return true;
            }
            else
            {
                // Otherwise the search goes depth-first through the eight neighbours of
                // grid_point1, using offsets 1–8 applied to grid_point1 rather than to the centre.
                for (int i = 1; i < (int)CircleType.outer; i++)
                {
                    GridPoint grid_point = this.grid_geometrization.GetGridPoint(grid_point1.ii + ii_nearpoint_index[i], grid_point1.jj + jj_nearpoint_index[i]);
                    // IsUsed is the visited mark. Skipping marked points keeps the recursion
                    // finite, because each step marks a point before recursing and marks are not
                    // cleared on backtrack.
                    if (grid_point != null && !grid_point.IsUsed)
                    {
                        // A step is allowed only along a non-fault edge between the neighbour and
                        // grid_point1.
                        edge = this.curvature_spline_intension.GetEdgeByTwoGridPoint(grid_point.ii, grid_point.jj, grid_point1.ii, grid_point1.jj);
                        if (edge != null && !edge.IsFault())
                        {
                            // The step target must also lie in the centre's 3x3 block, so the walk
                            // never leaves it. Example: with centre (5,5), standing at (6,6), the
                            // neighbour (7,6) has offset (+2,+1), which is not in the tables; it
                            // gets -1 and is skipped.
                            int nearby_index = GetNearbyIndexOfGridPoint(grid_point);
                            if (this.IsInnerCenterGridPoint(nearby_index))
                            {
                                // The point is marked before the recursive call, so the deeper
                                // call cannot route back through it.
                                grid_point.IsUsed = true;
                                if (this.IsConnectionRecursion(grid_point, grid_point2))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                // Reached once every neighbour has been used, is missing, is blocked by a fault or
                // lies outside the 3x3 block.
                return false;
            }
        }
        /// <summary>
        /// 参与搜索的两个格点之间有没有联系
        /// </summary>
        /// <param name="grid_point1"></param>
        /// <param name="grid_point2"></param>
        /// <returns></returns>
        public bool IsConnection(GridPoint grid_point1, GridPoint grid_point2)
        {
            // Clears the visited flag on every stencil point that exists, which covers every point
            // this search can mark. This must run before each search, because IsUsed lives on
            // GridPoint objects shared with the grid.
            for (int nearby_index = 0; nearby_index < ii_nearpoint_index.Length; nearby_index++)
            {
                GridPoint grid_point = this.GetGridPointByNearbyIndex(nearby_index);
                if (grid_point != null)
                {
                    grid_point.IsUsed = false;
                }
            }
            return IsConnectionRecursion(grid_point1, grid_point2);
        }
    }
}
