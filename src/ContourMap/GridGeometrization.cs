/*
 * Lays a regular grid of points over the combined extent of the sampling data and fault lines,
 * padded by c_add_percent on each side, with cells sized close to square, and keeps the points row
 * by row in GridDataList. Edges and triangles come from EasyRegular.Triangulate the first time any
 * edge or triangle list is read; when fault lines were given, each fault segment then marks the
 * grid edges it crosses. Those fault edges stop the breadth-first spread that gives grid points
 * inverse-square-distance weighted elevations. They also supply the candidate faults checked when
 * samples are attached to cell corners. Initialize or Import1 has to run before anything that
 * reads GridDataList, the counts or the intervals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utilities.Time;
using Utilities.Log;
using MathNet.Numerics.LinearAlgebra;
using Utilities.Geometry;
using Utilities.Transform;
using System.Collections;
using System.Drawing;
using Utilities.Dispose;
using Point = Utilities.Geometry.Point;

namespace ContourMap
{
    /// <summary>
    /// Serialization covers the ranges, intervals, counts and the sampling and fault data. The
    /// point, triangle, edge and virtual-point lists are NonSerialized, so after deserialization
    /// GridDataList is null until CreateGridPoints runs again, for example through Import1.
    /// </summary>
    [Serializable]
    public class GridGeometrization : ResourceDispose
    {
        /// <summary>
        /// Fraction of the data width and height that Initialize adds on each side: a span from 0
        /// to 100 becomes -5 to 105.
        /// </summary>
        protected const double c_add_percent = 0.05f;

        #region public interface

        /// <summary>
        /// When this is set and its first IterativeEquationList entry is not null, Draw writes that
        /// equation and the elevations of the point's virtual points above it. It also enlarges the
        /// dots of grid points the equation refers to.
        /// </summary>
        [NonSerialized]
        public GridPoint debug_point = null;

        /// <summary>
        /// Disposes everything this object holds, including the SamplingData and FaultLines given
        /// to Initialize, then clears and nulls each list. base.Dispose runs last, and disposed2 is
        /// set even when disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // After the first call every later one returns here, so neither the owned objects nor
            // the base class are disposed twice.
            if (disposed2) { return; }
            if (disposing)
            {
                // The instances passed to Initialize are disposed here, so callers must stop using
                // them once this object is disposed.
                if (samplingdata != null)
                {
                    samplingdata.Dispose();
                    samplingdata = null;
                }
                if (faultlines != null)
                {
                    faultlines.Dispose();
                    faultlines = null;
                }
                debug_point = null;

                // Grid points, edges and virtual points are disposed one by one before each list
                // is cleared and nulled.
                if (GridDataList != null)
                {
                    foreach (GridPoint gridpoint in GridDataList)
                    {
                        gridpoint.Dispose();
                    }
                    GridDataList.Clear();
                    GridDataList = null;
                }
                if (edge_search_list != null)
                {
                    foreach (Edge e in edge_search_list)
                    {
                        e.Dispose();
                    }
                    edge_search_list.Clear();

                    edge_search_list = null;
                }
                if (edge_list_other != null)
                {
                    foreach (Edge e in edge_list_other)
                    {
                        e.Dispose();
                    }
                    edge_list_other.Clear();
                    edge_list_other = null;
                }
                if (edge_list != null)
                {
                    foreach (Edge e in edge_list)
                    {
                        e.Dispose();
                    }
                    edge_list.Clear();

                    edge_list = null;
                }
                if (virtual_point_list != null)
                {
                    foreach (VirtualPoint vp in virtual_point_list)
                    {
                        vp.Dispose();
                    }
                    virtual_point_list.Clear();
                    virtual_point_list = null;
                }
                if (border_virtual_point_list != null)
                {
                    foreach (VirtualPoint vp in border_virtual_point_list)
                    {
                        vp.Dispose();
                    }
                    border_virtual_point_list.Clear();
                    border_virtual_point_list = null;
                }
            }
            base.Dispose(disposing);
            disposed2 = true;
        }

        #region Property

        /// <summary>
        /// Computed together with the minimum on first read, with double.MinValue meaning not yet
        /// computed; elevations set afterwards, for example by SetGridPointStartValue, are not
        /// reflected. With no grid points the scan returns the markers themselves, so every read
        /// scans again.
        /// </summary>
        public double ElevationMaxValue
        {
            get
            {
                if (elevation_max_value == double.MinValue)
                {
                    SearchElevationExtremumValue(out elevation_min_value, out elevation_max_value);
                }
                return elevation_max_value;
            }
        }

        /// <summary>
        /// Shares the scan with ElevationMaxValue; whichever is read first fills both cached
        /// values.
        /// </summary>
        public double ElevationMinValue
        {
            get
            {
                if (elevation_min_value == double.MaxValue)
                {
                    SearchElevationExtremumValue(out  elevation_min_value, out elevation_max_value);
                }
                return elevation_min_value;
            }
        }
        public double LevelCount { get { return level_count; } }

        /// <summary>
        /// Single pass over GridDataList. On an empty list min stays double.MaxValue and max stays
        /// double.MinValue, the values the two properties treat as not computed.
        /// </summary>
        public void SearchElevationExtremumValue(out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;
            for (int i = 0; i < GridDataList.Count; i++)
            {
                GridPoint e = GridDataList[i];
                if (min > e.Elevation)
                {
                    min = e.Elevation;
                }
                if (max < e.Elevation)
                {
                    max = e.Elevation;
                }
            }
        }

        /// <summary>
        /// This property, EdgeListOther and TriangleSearchList each call Triangulate while their
        /// list is null. One run fills all three, so whichever is read first pays for triangulation
        /// and fault marking.
        /// </summary>
        public List<Edge> EdgeSearchList
        {
            get
            {
                if (edge_search_list == null)
                {
                    Triangulate();
                }
                return edge_search_list;
            }
        }

        public List<Edge> EdgeListOther
        {
            get
            {
                if (edge_list_other == null)
                {
                    Triangulate();
                }
                return edge_list_other;
            }
        }

        /// <summary>
        /// An index k below EdgeSearchList.Count refers to that list's edge, and the rest follow
        /// from EdgeListOther; this is the order GridPointIndexToEdgeIndex numbers against. The
        /// list is built once from copies of both lists, so it shares their Edge objects but does
        /// not follow later additions to them.
        /// </summary>
        public List<Edge> EdgeList
        {
            get
            {
                if (edge_list == null)
                {
                    edge_list = new List<Edge>(EdgeSearchList.Count + EdgeListOther.Count);
                    edge_list.AddRange(EdgeSearchList.GetRange(0, EdgeSearchList.Count));
                    edge_list.AddRange(EdgeListOther.GetRange(0, EdgeListOther.Count));
                }
                return edge_list;
            }
        }

        public List<Triangle> TriangleSearchList
        {
            get
            {
                if (triangle_search_list == null)
                {
                    Triangulate();
                }
                return triangle_search_list;
            }
        }

        /// <summary>
        /// Created empty on first read; this class only disposes and clears what others add to it.
        /// </summary>
        public List<VirtualPoint> VirtualPointList
        {
            get
            {
                if (virtual_point_list == null)
                {
                    virtual_point_list = new List<VirtualPoint>();
                }
                return virtual_point_list;
            }
        }

        /// <summary>
        /// A two-deep ring of VirtualPoint objects around the grid, all allocated blank on first
        /// read. Outer rows hold C points, inner rows hold C + 2, and each grid line holds 4, for
        /// 4C + 4L + 4 in all: with C = 3 and L = 2 that is 6 + 10 + 8 = 24.
        /// BorderVirtualPointIndex gives the layout.
        /// </summary>
        public List<VirtualPoint> BorderVirtualPointList
        {
            get
            {
                if (border_virtual_point_list == null)
                {
                    int count = (2 * ColumnCount + 2 * (ColumnCount + 2) + 4 * LineCount);
                    border_virtual_point_list = new List<VirtualPoint>(count);
                    for (int i = 0; i < count; i++)
                    {
                        VirtualPoint p = new VirtualPoint();
                        border_virtual_point_list.Add(p);
                    }
                }
                return border_virtual_point_list;
            }
        }

        /// <summary>
        /// Maps two (line, column) grid points to their position in EdgeList, or -1 if this
        /// numbering has no edge between them. Neighbours one line apart, one column apart, or one
        /// of each along (+1, +1) are numbered in the EdgeSearchList part. Neighbours along (+1,
        /// -1) are numbered in the EdgeListOther part. Reading EdgeSearchList for the offset can
        /// trigger Triangulate.
        /// </summary>
        private int GridPointIndexToEdgeIndex(int i1, int j1, int i2, int j2)
        {
            int ee = -1;
            // Matches the six neighbours whose line and column offsets are each 0 or 1 in size and
            // never of opposite sign.
            if ((i1 - i2 == 0 && j1 - j2 == -1) ||
                (i1 - i2 == 0 && j1 - j2 == 1) ||
                (i1 - i2 == -1 && j1 - j2 == -1) ||
                (i1 - i2 == 1 && j1 - j2 == 1) ||
                (i1 - i2 == -1 && j1 - j2 == 0) ||
                (i1 - i2 == 1 && j1 - j2 == 0))
            {
                // After the swap both differences are non-negative, so (2,3)-(1,2) is handled as
                // (1,2)-(2,3).
                if (i2 - i1 < 0 || j2 - j1 < 0)
                {
                    int tmp1 = i1;
                    int tmp2 = j1;
                    i1 = i2;
                    j1 = j2;
                    i2 = tmp1;
                    j2 = tmp2;
                }

                int line_count = LineCount;
                int column_count = ColumnCount;

                // c counts the edges numbered per grid line. Each of the first ColumnCount - 1
                // points gets three: to the next line, the (+1, +1) diagonal and the next column,
                // in slots 0, 1 and 2. The last point adds one more, to the next line. With 4
                // columns c = 10: (0,0)-(1,0) is 0, (0,0)-(1,1) is 1, (0,0)-(0,1) is 2,
                // (1,1)-(1,2) is 10 + 3 + 2 = 15, and (0,3)-(1,3) is 9.
                int c = (column_count - 1) * 3 + 1;
                if (i1 != line_count - 1 && j1 != column_count - 1)
                {
                    if (i1 == i2 - 1 && j1 == j2)
                    {
                        ee = c * i1 + j1 * 3;

                    }
                    else if (i1 == i2 - 1 && j1 == j2 - 1)
                    {
                        ee = c * i1 + j1 * 3 + 1;

                    }
                    else if (i1 == i2 && j1 == j2 - 1)
                    {
                        ee = c * i1 + j1 * 3 + 2;

                    }
                }
                else
                {
                    // A point on both the last line and the last column starts no edge in this
                    // numbering.
                    if (j1 == column_count - 1 && i1 == line_count - 1)
                    {
                        return ee;
                    }
                    else if (j1 == column_count - 1)
                    {
                        // On the last column only the edge to the next line exists; c * i1 + 3 *
                        // j1 equals c * i1 + c - 1, the last slot of that line's block.
                        if (i1 == i2 - 1 && j1 == j2)
                        {
                            ee = c * i1 + j1 * 3 ;
                        }
                    }
                    else if (i1 == line_count - 1)
                    {
                        // The last line numbers only edges to the next column, one per point,
                        // after all earlier blocks: with 4 columns and 3 lines, (2,1)-(2,2) is 10
                        // * 2 + 1 = 21.
                        if (i1 == i2 && j1 == j2 - 1)
                        {
                            ee = c * i1 + j1;
                        }
                    }
                }

            }
            else if ((i1 - i2 == -1 && j1 - j2 == 1) || (i1 - i2 == 1 && j1 - j2 == -1))
            {
                // Orders the pair so the first point has the higher line and therefore the lower
                // column.
                if (i1 > i2)
                {
                }
                else
                {
                    int tmp1 = i1;
                    int tmp2 = j1;
                    i1 = i2;
                    j1 = j2;
                    i2 = tmp1;
                    j2 = tmp2;
                }

                int column_count = ColumnCount;
                
                // Each line from 1 upward adds ColumnCount - 1 such diagonals after the
                // EdgeSearchList part: with 4 columns, (2,0)-(1,1) becomes EdgeSearchList.Count +
                // 3 * 1 + 0.
                ee = EdgeSearchList.Count + (column_count -1) * (i1 - 1) + j1;
            }
            return ee;
        }


        /// <summary>
        /// Returns null when GridPointIndexToEdgeIndex gives -1. Otherwise it returns the shared
        /// Edge object, so changes to it show wherever that edge is listed.
        /// </summary>
        public Edge GetEdgeByTwoGridPoint(int i1, int j1, int i2, int j2)
        {
            int ee = GridPointIndexToEdgeIndex(i1, j1, i2, j2);
            if (ee != -1)
            {
                return EdgeList[ee];
            }
            return null;
        }

        /// <summary>
        /// Slot in BorderVirtualPointList for a position in the two-deep ring. Line -2 holds
        /// columns 0 to C - 1 and line -1 holds columns -1 to C. Each grid line i takes four slots:
        /// column -2, column -1, column C, then any other column. Lines L and L + 1 mirror lines -1
        /// and -2, and positions on other lines give -1. With C = 3, (1, 3) maps to 3 + 3 + 2 + 4 *
        /// 1 + 2 = 14.
        /// </summary>
        private int BorderVirtualPointIndex(int i, int j)
        {
            int LINE_COUNT = LineCount;
            int COLUMN_COUNT = ColumnCount;
            if (i >= 0 && i <= LINE_COUNT - 1)
            {
                int tmp;
                if (j == -2)
                {
                    tmp = 0;
                }
                else if (j == -1)
                {
                    tmp = 1;
                }
                else if (j == COLUMN_COUNT)
                {
                    tmp = 2;
                }
                else
                {
                    tmp = 3;
                }
                return COLUMN_COUNT + COLUMN_COUNT + 2 + i * 4 + tmp;
            }
            else if (i == -2)
            {
                return j;
            }
            else if (i == -1)
            {
                return COLUMN_COUNT + j + 1;
            }
            else if (i == LINE_COUNT)
            {
                return COLUMN_COUNT + COLUMN_COUNT + 2 + 4 * LINE_COUNT + j + 1;
            }
            else if (i == LINE_COUNT + 1)
            {
                return COLUMN_COUNT + COLUMN_COUNT + 2 + 4 * LINE_COUNT + COLUMN_COUNT + 2 + j;
            }
            return -1;
        }

        /// <summary>
        /// Returns null for positions the ring numbering leaves out; the first call allocates the
        /// whole ring.
        /// </summary>
        public VirtualPoint GetBorderVirtualPoint(int i, int j)
        {
            int border_virtual_point_index = BorderVirtualPointIndex(i, j);
            if (border_virtual_point_index != -1)
            {
                return BorderVirtualPointList[border_virtual_point_index];
            }
            else 
            {
                return null; 
            }
        }

        /// <summary>
        /// Outside the grid this returns the border-ring point up to two steps deep, and null
        /// further out.
        /// </summary>
        public GridPoint GetGridPointByIndex(int i, int j)
        {
            if (InRegion(i, j))
            {
                return GridDataList[i * ColumnCount + j];
            }
            else 
            {
                // 边界网格点 通过GetBorderVirtualPoint得到
                return GetBorderVirtualPoint(i, j);
            }
        }

        /// <summary>
        /// Set only at the end of Dispose, and NonSerialized, so a deserialized copy reads false.
        /// </summary>
        [NonSerialized]
        private bool disposed2 = false;

        /// <summary>
        /// Cell width over cell height, cached on first read with double.MinValue as the marker; it
        /// keeps the intervals of that moment.
        /// </summary>
        public double Alpha
        {
            get
            {
                if (_alpha == double.MinValue)
                {
                    _alpha = x_interval / y_interval;
                }
                return _alpha;
            }
        }

        public double XMin { get { return current_x_min; } }
        public double XMax { get { return current_x_max; } }
        public double YMin { get { return current_y_min; } }
        public double YMax { get { return current_y_max; } }

        public Utilities.Geometry.Rectangle Rectangle
        {
            get
            {
                // Made fresh on each read from the padded grid range, not from the raw data range.
                return Utilities.Geometry.Rectangle.FromDiagonalPoint(
                    current_x_min, current_y_min, current_x_max, current_y_max);
            }
        }

        /// <summary>
        /// x interval
        /// </summary>
        public double XInterval { get { return x_interval; } }
        /// <summary>
        /// y interval
        /// </summary>
        public double YInterval { get { return y_interval; } }

        /// <summary>
        /// Cached with double.MaxValue as the marker; Initialize reads it right after setting the
        /// padded range, which fixes the value.
        /// </summary>
        public double Width
        {
            get
            {
                if (width == double.MaxValue)
                {
                    width = current_x_max - current_x_min;
                }
                return width;
            }
        }

        /// <summary>
        /// Cached on first read in the same way as Width.
        /// </summary>
        public double Height
        {
            get
            {
                if (height == double.MaxValue)
                {
                    height = current_y_max - current_y_min;
                }
                return height;
            }
        }
        /// <summary>
        /// 
        ///      j....
        ///     i
        /// </summary>
        public int LineCount { get { return grid_point_line_count; } set { grid_point_line_count = value; } }
        /// <summary>
        /// The setters change only the counts. GridDataList keeps its size until CreateGridPoints
        /// runs, while index arithmetic uses whatever counts are current.
        /// </summary>
        public int ColumnCount { get { return grid_point_column_count; } set { grid_point_column_count = value; } }

        #endregion

        #region PreAssemble

        /// <summary>
        /// double.MinValue here and double.MaxValue below mark the elevation extremes as not yet
        /// computed.
        /// </summary>
        protected double elevation_max_value = double.MinValue;

        protected double elevation_min_value = double.MaxValue;

        protected double level_count = 20;
        
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public GridGeometrization()
        {
            // Inverted range markers, overwritten by the GetRange call in Initialize; the 60 by 60
            // count holds only until Initialize or Import1 sets it.
            source_x_min = double.MaxValue;
            source_x_max = double.MinValue;
            source_y_min = double.MaxValue;
            source_y_max = double.MinValue;

            grid_point_line_count = 60;
            grid_point_column_count = 60;
        }

        /// <summary>
        /// 初始化各种网格参数
        /// </summary>
        /// <param name="linecount"></param>
        /// <param name="columncount"></param>
        public void Initialize(SamplingData samplingdata, FaultLines faultlines, int linecount, int columncount)
        {
            // Takes the data range, widens it to the fault lines and pads it. It then picks counts
            // and intervals that make the cells close to square and builds the grid points. Edges
            // are not built here.
            int id_timer1 = Timer.Instance.Add();

            this.samplingdata = samplingdata;

            // GetRange writes all four source fields, so the constructor's markers never reach the
            // calculation below.
            samplingdata.GetRange(out source_x_min, out source_x_max, out source_y_min, out source_y_max);

            // Merging the fault extent places every fault point inside the grid, which
            // ParseFaultLineSegment relies on when it locates segment ends. With null, the
            // previous faultlines value is kept.
            if (faultlines != null)
            {
                this.faultlines = faultlines;
                double fa_min_x, fa_max_x, fa_min_y, fa_max_y;
                faultlines.GetRange(out fa_min_x, out fa_max_x, out fa_min_y, out fa_max_y);

                source_x_min = Math.Min(fa_min_x, source_x_min);
                source_y_min = Math.Min(fa_min_y, source_y_min);
                source_x_max = Math.Max(fa_max_x, source_x_max);
                source_y_max = Math.Max(fa_max_y, source_y_max);
            }

            double source_width = source_x_max - source_x_min;
            double source_height = source_y_max - source_y_min;

            double add_percent_x = source_width * c_add_percent;
            double add_percent_y = source_height * c_add_percent;

            // Width and Height, read just below, are cached from these padded values.
            current_x_min = source_x_min - add_percent_x;
            current_x_max = source_x_max + add_percent_x;
            current_y_min = source_y_min - add_percent_y;
            current_y_max = source_y_max + add_percent_y;

            // 确定grid_point_line_count grid_point_column_count
            if (Width < Height)
            {
                // Taller than wide: columncount is kept and the line count scales with the aspect,
                // so linecount is not used.
                grid_point_column_count = columncount;
                grid_point_line_count = (int)Math.Round(Height / Width * (grid_point_column_count - 1)) + 1;
            }
            else
            {
                // Otherwise linecount is kept and the columns scale. A padded 110 by 55 area with
                // linecount 60 gets round(110 / 55 * 59) + 1 = 119 columns, so the intervals are
                // 110 / 118 and 55 / 59, both about 0.932.
                grid_point_line_count = linecount;
                grid_point_column_count = (int)Math.Round(Width / Height * (grid_point_line_count - 1)) + 1;
            }
            // count - 1 gaps span the padded extent, so the last point lands on the max edge; each
            // direction needs at least two points.
            x_interval = Width / (grid_point_column_count - 1);
            y_interval = Height / (grid_point_line_count - 1);

            // Edges and triangles are left for the first read of an edge or triangle list.
            CreateGridPoints();
            Logger.Instance.PrintLine(string.Format("LineCount={0},ColumnCount={1}", LineCount, ColumnCount));
            Logger.Instance.PrintLine("GridGeometrization", Timer.Instance.Elapse(id_timer1));
        }

        /// <summary>
        /// Makes the grid points from the range, the intervals and the counts.
        /// </summary>
        private void CreateGridPoints()
        {
            // The first pass fills the list to LineCount * ColumnCount entries so that
            // GetGridPoint can index it. The second pass places point (i, j) at x = current_x_min
            // + j * x_interval and y = current_y_min + i * y_interval. With current_x_min -5 and
            // x_interval 2, column 3 sits at x = 1.
            GridDataList = new List<GridPoint>(LineCount * ColumnCount);
            for (int i = 0; i < LineCount; i++)
            {
                for (int j = 0; j < ColumnCount; j++)
                {
                    GridPoint grid_point = new GridPoint();
                    GridDataList.Add(grid_point);
                }
            }
            for (int i = 0; i < LineCount; i++)
            {
                for (int j = 0; j < ColumnCount; j++)
                {
                    GridPoint pt = GetGridPoint(i, j);
                    pt.X = current_x_min + j * x_interval;
                    pt.Y = current_y_min + i * y_interval;
                    // ii and jj let later code, such as the elevation spread and the fault
                    // lookups, go from a point back to its grid position.
                    pt.ii = i;
                    pt.jj = j;
                }
            }
        }

        /// <summary>
        /// 清理内存
        /// </summary>
        public void Clear()
        {
            // Drops the lists without disposing their elements, and leaves samplingdata,
            // faultlines, the ranges and the counts in place.
            if (GridDataList != null)
            {
                GridDataList.Clear();
                GridDataList = null;
            }
            if(edge_search_list != null)
            {
                triangle_search_list.Clear();
                triangle_search_list = null;
            }
            if (edge_search_list != null)
            {
                edge_search_list.Clear();
                edge_search_list = null;
            }
            if (edge_list_other != null)
            {
                edge_list_other.Clear();
                edge_list_other = null;
            }
            if (virtual_point_list != null)
            {
                virtual_point_list.Clear();
                virtual_point_list = null;
            }
            if (border_virtual_point_list != null)
            {
                border_virtual_point_list.Clear();
                border_virtual_point_list = null;
            }
            if (edge_list != null)
            {
                edge_list.Clear();
                edge_list = null;
            }
        }

        public void ClearTemporaryMemory()
        {
        }

        /// <summary>
        /// 三角插值
        /// </summary>
        private void Triangulate()
        {
            // EasyRegular.Triangulate fills all three lists in one call. Fault marking writes into
            // the Edge objects it made, so it must come after, and it runs only when Initialize
            // received fault lines.
            int id_timer = Timer.Instance.Add();
            EasyRegular.Triangulate(this, out triangle_search_list, out edge_search_list, out edge_list_other);

            Logger.Instance.PrintLine("Triangulate", Timer.Instance.Elapse(id_timer));
            if (faultlines != null)
            {
                id_timer = Timer.Instance.Add();
                ParseFaultEdges();
                Logger.Instance.PrintLine("ParseFaultEdges", Timer.Instance.Elapse(id_timer));
            }
        }

        /// <summary>
        /// 构建断层线链表
        /// </summary>
        private void ParseFaultEdges()
        {
            // Each consecutive pair of points on fault line i is one segment, passed with i and
            // the index j of its first point; those two numbers are what crossed edges record. A
            // line with fewer than two points adds nothing.
            for (int i = 0; i < faultlines.Count; i++)
            {
                FaultLine fl = faultlines[i];
                for (int j = 0; j < fl.Count - 1; j++)
                {
                    FaultPoint start = fl[j];
                    FaultPoint end = fl[j + 1];
                    ParseFaultLineSegment(i, j, start, end);
                }
            }
        }

        /// <summary>
        /// 扫描断层线的边信息，同时记录对应的网格信息
        /// </summary>
        private void ParseFaultLineSegment(int i1, int i2, FaultPoint start, FaultPoint end)
        {
            //扫描线与直线相交的坐标点
            List<LambdaPoint> intersect_points = new List<LambdaPoint>();
            // The start enters with third value 0 and the end with 1, while crossings carry the
            // value returned by the line intersection; the sort below orders them all with
            // LambdaPoint.Comparer.
            intersect_points.Add(new LambdaPoint(start.X, start.Y, 0));
            int start_ii = 0;
            int start_jj = 0;
            // The return value is not checked; Initialize's merge of the fault extent is what
            // keeps segment ends inside the grid.
            PointInGrid(start, ref start_ii, ref start_jj);

            int end_ii = 0;
            int end_jj = 0;
            PointInGrid(end, ref end_ii, ref end_jj);

            //判断row,column是否相等，分成不同的情况
            if (start_ii != end_ii)
            {
                // Scans horizontal grid lines from the start row to the end row inclusive,
                // stepping up or down as needed: rows 5 to 2 visit 5, 4, 3, 2.
                int id = start_ii < end_ii ? 1 : -1;
                //横向扫描
                for (int ii = start_ii; start_ii < end_ii ? ii <= end_ii : ii >= end_ii; ii += id)
                {
                    double scan_y = current_y_min + ii * y_interval;
                    double intersection_x = double.MinValue;
                    double intersection_z = double.MinValue;
                    if (Lines.HorizontalLineAndLine(start, end, scan_y, ref intersection_x, ref intersection_z))
                    {
                        intersect_points.Add(new LambdaPoint(intersection_x, scan_y, intersection_z));

                        // The crossing lies between columns jj and jj + 1 on line ii, so that edge
                        // is marked: with current_x_min 0 and x_interval 2, x = 5.3 gives jj = 2
                        // and edge (ii, 2)-(ii, 3). An edge crossed by several segments keeps
                        // every fault and point index.
                        int jj = (int)((intersection_x - current_x_min) / x_interval);
                        Edge f = GetEdgeByTwoGridPoint(ii, jj, ii, jj + 1);
                        f.Type = Edge.TYPE.fault;
                        f.FaultIndexList.Add(i1);
                        f.PointIndexList.Add(i2);
                    }
                }
            }

            //column不相等时进行纵向扫描
            if (start_jj != end_jj)
            {
                int id = start_jj < end_jj ? 1 : -1;
                //纵向扫描
                for (int jj = start_jj; start_jj < end_jj ? jj <= end_jj : jj >= end_jj; jj += id)
                {
                    double scan_x = current_x_min + jj * x_interval;
                    double intersection_y = double.MinValue;
                    double intersection_z = double.MinValue;
                    //求得直线与线段的交点
                    if (Lines.VerticalLineAndLine(start, end, scan_x, ref intersection_y, ref intersection_z))
                    {
                        intersect_points.Add(new LambdaPoint(scan_x, intersection_y, intersection_z));

                        // Same for vertical grid lines: the crossing lies between lines ii and ii
                        // + 1 on column jj.
                        int ii = (int)((intersection_y - current_y_min) / y_interval);
                        Edge f = GetEdgeByTwoGridPoint(ii, jj, ii + 1, jj);
                        f.Type = Edge.TYPE.fault;
                        f.FaultIndexList.Add(i1);
                        f.PointIndexList.Add(i2);
                    }
                }
            }

            //终点要添加
            intersect_points.Add(new LambdaPoint(end.X, end.Y, 1));

            //进行排序
            intersect_points.Sort(new Comparison<LambdaPoint>(LambdaPoint.Comparer));

            // After sorting, each pair of neighbouring points bounds a piece of the segment; the
            // piece's midpoint picks the cell whose two diagonals are tested.
            int count = intersect_points.Count - 1;
            for (int i = 0; i < count; i++)
            {
                LambdaPoint pt1 = intersect_points[i];
                LambdaPoint pt2 = intersect_points[i + 1];
                //获取其中点坐标
                Utilities.Geometry.Point mid_point = Utilities.Geometry.Point.GetCentralPoint(pt1, pt2);
                //对中点坐标进行判断确定压线所扫描的网格
                int ii = 0;
                int jj = 0;
                PointInGrid(mid_point, ref ii, ref jj);
                // The whole segment, not the piece, is tested against the diagonals; the piece
                // only chooses the cell.
                ParseGridRectangleDiagonal(i1, i2, ii, jj, start, end);
            }
        }

        /// <summary>
        /// Tests both diagonals of the cell whose smallest corner is (ii, jj): (ii, jj)-(ii+1,
        /// jj+1) from the EdgeSearchList part and (ii+1, jj)-(ii, jj+1) from the EdgeListOther
        /// part. Edge endpoints p1 and p2 are GridDataList indices. k and m are the fault line and
        /// point indices stored on a crossed diagonal.
        /// </summary>
        private void ParseGridRectangleDiagonal(int k, int m, int ii, int jj, FaultPoint start, FaultPoint end)
        {
            Edge e = GetEdgeByTwoGridPoint(ii, jj, ii + 1, jj + 1);
            //判断与网格的对角线是否相交
            if(Lines.IsIntersect(start, end, 
                GridDataList[e.p1],GridDataList[e.p2])){
                e.Type = Edge.TYPE.fault;
                e.FaultIndexList.Add(k);
                e.PointIndexList.Add(m);
            }

            Edge e2 = GetEdgeByTwoGridPoint(ii + 1, jj, ii,jj + 1);
            if(Lines.IsIntersect(start,end, 
                GridDataList[e2.p1],GridDataList[e2.p2])){
                e2.Type = Edge.TYPE.fault;
                e2.FaultIndexList.Add(k);
                e2.PointIndexList.Add(m);
            }
        }
        /// <summary>
        /// 计算各个网格点的初始高程[other = false]
        /// </summary>
        public void SetGridPointStartValue(FaultLines faultlines)
        {
            // The bool only selects the private overload.
            SetGridPointStartValue(faultlines, true);
        }
        /// <summary>
        /// 计算各个网格点的初始高程[other = true]
        /// </summary>
        private void SetGridPointStartValue(FaultLines faultlines, bool other)
        {
            // Neighbour lists are cleared first because the spread below only appends to them;
            // IsNeighbouringSamplingPointList decides which lists are touched.
            for (int i = 0; i < GridDataList.Count; i++)
            {
                if (GridDataList[i].IsNeighbouringSamplingPointList)
                {
                    GridDataList[i].NeighbouringSamplingPointList.Clear();
                }
            }
           

            // Each grid point with a MedianPoint spreads that sample outward breadth first. Round
            // d moves the frontier one link along the directions LinkOuterPointHashtable gives for
            // each spread point's type, and every point reached records the sample with its
            // squared distance and d. Links that leave the grid or lie on fault edges are not
            // followed, so the spread does not cross faults.
            for (int i = 0; i < GridDataList.Count; i++)
            {
                GridPoint gridpoint_i = GridDataList[i];
                SamplingPoint sp = gridpoint_i.MedianPoint;
                if (sp != null)
                {
                    SpreadPointList sp_list = new SpreadPointList();

                    // Round 0 is the grid point itself, with the center type and the sample
                    // recorded at depth 0.
                    SpreadPoint sp0 = new SpreadPoint(SpreadPoint.TYPE.center, gridpoint_i.ii, gridpoint_i.jj);
                    sp_list.Add(sp0);

                    // 採用距離平方核函數距離
                    NeighbouringSamplingPoint neighbouring_point = new NeighbouringSamplingPoint(
                        sp, Lines.TwoPointDistance2(gridpoint_i, sp), 0);
                    gridpoint_i.NeighbouringSamplingPointList.Add(neighbouring_point);

                    // Caps the spread at 99 rounds; once the frontier is empty the remaining
                    // rounds do nothing.
                    const int max_depth = 100;
                    for (int d = 1; d < max_depth; d++)
                    {
                        SpreadPointList new_sp_list = new SpreadPointList();
                        for (int j = 0; j < sp_list.Count; j++)
                        {
                            sp0 = sp_list[j];
                            // A type with no entry in LinkOuterPointHashtable ends that branch of
                            // the spread.
                            if(SpreadPoint.LinkOuterPointHashtable.ContainsKey(sp0.type))
                            {
                                GridPoint center = GetGridPoint(sp0.ii, sp0.jj);
                                LinkOuterPointList lopl = SpreadPoint.LinkOuterPointHashtable[sp0.type] as LinkOuterPointList;
                                for (int k = 0; k < lopl.Count; k++)
                                {
                                    LinkOuterPoint lop = lopl[k];
                                    // lop.dx steps along lines (ii) and lop.dy along columns (jj);
                                    // off-grid targets come back null.
                                    GridPoint gp2 = GetGridPoint(sp0.ii + lop.dx, sp0.jj + lop.dy);

                                    if (gp2 != null)
                                    {
                                        Edge e = GetEdgeByTwoGridPoint(center.ii, center.jj, gp2.ii, gp2.jj);
                                        // A null edge, for pairs outside the edge numbering, also
                                        // stops the spread here.
                                        if (e != null && e.Type != Edge.TYPE.fault)
                                        {
                                            SpreadPoint new_sp0 = new SpreadPoint(lop.type, gp2.ii, gp2.jj);
                                            new_sp_list.Add(new_sp0);

                                            neighbouring_point = new NeighbouringSamplingPoint(
                                                sp, Lines.TwoPointDistance2(gp2, sp), d);
                                            gp2.NeighbouringSamplingPointList.Add(neighbouring_point);
                                        }
                                    }
                                } 
                            }
                        }

                        // Points reached in round d spread further only in round d + 1.
                        sp_list = new_sp_list;
                    }
                }
            }

            // Inverse-square-distance weighting: elevation = sum(z / d2) / sum(1 / d2). Samples of
            // 10 at d2 = 1 and 20 at d2 = 4 give (10 + 5) / (1 + 0.25) = 12. Points without
            // records keep their previous elevation.
            for (int i = 0; i < GridDataList.Count; i++)
            {
                GridPoint gridpoint_i = GridDataList[i];
                if (gridpoint_i.IsNeighbouringSamplingPointList && gridpoint_i.NeighbouringSamplingPointList.Count > 0)
                {
                    double sum = 0d;
                    double dis_sum = 0d;
                    NeighbouringSamplingPointList nspl = gridpoint_i.NeighbouringSamplingPointList;
                    for (int j = 0; j < nspl.Count; j++)
                    {
                        SamplingPoint statpoint = nspl[j].sampling_point;
                        double distance = nspl[j].dis2;
                        sum += statpoint.Elevation / distance;
                        dis_sum += 1.0 / distance;
                    }
                    if (dis_sum != 0d)
                    {
                        gridpoint_i.Elevation = sum / dis_sum;
                    }
                }
            } 
        }

        #endregion

        public void FindNearestSamplingPoint(FaultLines faultlines)
        {
            // The bool only selects the private overload.
            FindNearestSamplingPoint(faultlines, true);
        }

        private void FindNearestSamplingPoint(FaultLines faultlines, bool other)
        {
            // Attaches each sampling point inside the grid to one corner of its cell, tried in the
            // order (ii, jj), (ii, jj+1), (ii+1, jj+1), (ii+1, jj). A corner whose box contains
            // the sample and has no fault between them wins. Otherwise the first corner in that
            // order with no fault between them wins. If all four are cut off, the sample goes
            // nowhere.
            int id_timer = Timer.Instance.Add();
            int[] ii_index = new int[]{0, 0, 1, 1}, jj_index = new int[]{0, 1, 1, 0};
            int ii = 0, jj = 0;
            for (int i = 0; i < samplingdata.GetSamplingCount(); i++)
            {
                SamplingPoint pt = samplingdata.SamplingDataList[i];
                // PointInGrid yields the cell's smallest corner; samples outside the padded range
                // are skipped.
                if (PointInGrid(pt, ref ii, ref jj))
                {
                    bool found = false;
                    for (int j = 0; j < ii_index.Length; j++)
                    {
                        GridPoint gridpoint = GetGridPoint(ii + ii_index[j], jj + jj_index[j]);
                        // A zero-size rectangle inflated by half an interval each way is a box one
                        // interval wide and high, centred on the corner. RectangleF.Contains
                        // includes the left and top edges but not the right and bottom, so the
                        // four boxes split the cell into quarters and this pass picks the nearest
                        // corner.
                        RectangleF rect = new RectangleF((float)gridpoint.X, (float)gridpoint.Y, 0f, 0f);
                        rect.Inflate((float)x_interval * 0.5f, (float)y_interval * 0.5f);
                        if (rect.Contains((float)(pt.X), (float)(pt.Y)))
                        {
                            List<FaultLine> FaultLineList;
                            List<int> PointIndexList;
                            // The segment checked runs from the sample to the corner, and that
                            // corner is also the owner whose nearby edges supply candidate faults.
                            if (!GetIntersectionFaultLine(
                                pt, gridpoint, gridpoint, out FaultLineList, out PointIndexList))
                            {
                                gridpoint.NearestPointList.Add(pt);
                                found = true;
                                break;
                            }
                        }
                    }

                    // The fallback ignores distance: the first corner in the fixed order with a
                    // clear line to the sample wins.
                    if (!found)
                    {
                        for (int j = 0; j < ii_index.Length; j++)
                        {
                            GridPoint gridpoint = GetGridPoint(ii + ii_index[j], jj + jj_index[j]);
                            List<FaultLine> FaultLineList;
                            List<int> PointIndexList;
                            if (!GetIntersectionFaultLine(
                                pt, gridpoint, gridpoint, out FaultLineList, out PointIndexList))
                            {
                                gridpoint.NearestPointList.Add(pt);
                                break;
                            }
                        }
                    }
                }
            }

            Logger.Instance.PrintLine("FindNearestSamplingPoint", Timer.Instance.Elapse(id_timer));
        }

        /// <summary>
        /// Gathers candidate fault lines from the fault edges around owner_grid_point, then keeps
        /// those whose IsCross finds a crossing with point1-point2, returning each such line with
        /// the index IsCross reports. Returns true when at least one line crosses.
        /// </summary>
        public bool GetIntersectionFaultLine(
            Utilities.Geometry.Point point1, Utilities.Geometry.Point point2, GridPoint owner_grid_point,
            out List<FaultLine> FaultLineList, out List<int> PointIndexList)
        {
            FaultLineList = new List<FaultLine>();
            PointIndexList = new List<int>();

            List<FaultLine> fFaultLineList = new List<FaultLine>();

            // Inner range: edges from the owner itself to each nearby offset.
            for (int j = (int)CenterNearbyGridPoints.CircleType.inner; j < (int)CenterNearbyGridPoints.CircleType.outer; j++)
            {
                int ii = owner_grid_point.ii + CenterNearbyGridPoints.ii_nearpoint_index[j];
                int jj = owner_grid_point.jj + CenterNearbyGridPoints.jj_nearpoint_index[j];
                GridPoint gp2 = GetGridPoint(ii, jj);
                if (gp2 != null)
                {
                    Edge e = GetEdgeByTwoGridPoint(owner_grid_point.ii, owner_grid_point.jj, gp2.ii, gp2.jj);
                    if (e != null && e.IsFault())
                    {
                        for (int k = 0; k < e.FaultIndexList.Count; k++)
                        {
                            int fault_i1 = e.FaultIndexList[k];
                            FaultLine fl = faultlines[fault_i1];
                            // IndexOf keeps each fault line once, however many edges carry it.
                            if (fFaultLineList.IndexOf(fl) == -1)
                            {
                                fFaultLineList.Add(fl);
                            }
                        }
                    }
                }
            }
            // Outer range: the point at offset j is joined to the one at offset j - 8, so each
            // outer entry pairs with the table entry eight places earlier.
            for (int j = (int)CenterNearbyGridPoints.CircleType.outer; j < (int)CenterNearbyGridPoints.CircleType.count; j++)
            {
                GridPoint gp1 = GetGridPoint(
                    owner_grid_point.ii + CenterNearbyGridPoints.ii_nearpoint_index[j - 8],
                    owner_grid_point.jj + CenterNearbyGridPoints.jj_nearpoint_index[j - 8]);
                int ii = owner_grid_point.ii + CenterNearbyGridPoints.ii_nearpoint_index[j];
                int jj = owner_grid_point.jj + CenterNearbyGridPoints.jj_nearpoint_index[j];
                GridPoint gp2 = GetGridPoint(ii, jj);

                if (gp1 != null && gp2 != null)
                {
                    Edge e = GetEdgeByTwoGridPoint(gp1.ii, gp1.jj, gp2.ii, gp2.jj);
                    if (e != null && e.IsFault())
                    {
                        for (int k = 0; k < e.FaultIndexList.Count; k++)
                        {
                            int fault_i1 = e.FaultIndexList[k];
                            FaultLine fl = faultlines[fault_i1];
                            if (fFaultLineList.IndexOf(fl) == -1)
                            {
                                fFaultLineList.Add(fl);
                            }
                        }
                    }
                }
            }
            // Only lines found on marked edges near the owner are tested, so a fault without such
            // an edge is not reported.
            for (int k = 0; k < fFaultLineList.Count; k++)
            {
                FaultLine fl = fFaultLineList[k];
                int sIndex = fl.IsCross(point1, point2);
                if(sIndex != -1)
                {
                    FaultLineList.Add(fl);
                    PointIndexList.Add(sIndex);
                }
            }
            return FaultLineList.Count > 0;
        }

        #region 类作用相关函数
        /// <summary>
        /// 指定文件输出类信息
        /// </summary>
        /// <param name="stream_writer"></param>
        public void Export1(StreamWriter stream_writer)
        {
            // Writes the x line (min, max, interval, LineCount) and the y line (min, max,
            // interval, ColumnCount), then the blank line Import1 stops at. Numbers use the
            // current culture, so Import1 must parse under the same one.
            stream_writer.WriteLine("{0:F9} {1:F9} {2:F9} {3:D}", current_x_min, current_x_max, x_interval, LineCount);
            stream_writer.WriteLine("{0:F9} {1:F9} {2:F9} {3:D}", current_y_min, current_y_max, y_interval, ColumnCount);
            stream_writer.WriteLine("");
        }

        /// <summary>
        /// 指定文件输出类信息
        /// </summary>
        /// <param name="stream_writer"></param>
        public void Export2(StreamWriter stream_writer)
        {
            // One line per grid point in GridDataList order, row by row, then a blank line.
            for (int i = 0; i < GridDataList.Count; i++)
            {
                GridPoint gridpoint = GridDataList[i];
                stream_writer.WriteLine(gridpoint.ToString());
            }
            stream_writer.WriteLine("");
        }

        /// <summary>
        /// 指定文件输入类信息
        /// </summary>
        /// <param name="stream_reader"></param>
        public void Import1(StreamReader stream_reader)
        {
            // Reads until a blank line or end of stream. The first line sets the x range,
            // x_interval and grid_point_line_count, and each later line sets the y range,
            // y_interval and grid_point_column_count, as Export1 writes them. Spaces and commas
            // both separate fields, and a line with fewer than four fields throws.
            // CreateGridPoints then rebuilds GridDataList, which Import2 needs.
            int i = 0;
            while (stream_reader.Peek() >= 0)
            {
                string str = stream_reader.ReadLine();
                if (str.Length == 0)
                    break;

                string s = " ,";
                char[] c = s.ToCharArray();

                string[] str_array = str.Split(c, 4);
                double s_item;
                double e_item;
                int line_or_column;
                double interval;
                s = str_array[0];
                s_item = double.Parse(s);

                s = str_array[1];
                e_item = double.Parse(s);

                s = str_array[2];
                interval = double.Parse(s);

                s = str_array[3];
                line_or_column = int.Parse(s);

                if (i == 0)
                {
                    current_x_min = s_item;
                    current_x_max = e_item;
                    grid_point_line_count = line_or_column;
                    x_interval = interval;
                }
                else
                {
                    current_y_min = s_item;
                    current_y_max = e_item;
                    grid_point_column_count = line_or_column;
                    y_interval = interval;
                }
                i++;
            }
            CreateGridPoints();
        }

        /// <summary>
        /// 指定文件输入类信息
        /// </summary>
        /// <param name="stream_reader"></param>
        public void Import2(StreamReader stream_reader)
        {
            // Overwrites x, y and elevation of existing points in list order, one line each, until
            // a blank line or end of stream; the grid must already hold at least as many points as
            // there are lines.
            int i = 0;
            while (stream_reader.Peek() >= 0)
            {
                string str = stream_reader.ReadLine();
                if (str.Length == 0)
                    break;

                string s = " ,";
                char[] c = s.ToCharArray();

                string[] str_array = str.Split(c, 3);
                double x, y;
                double z;
                s = str_array[0];
                x = double.Parse(s);

                s = str_array[1];
                y = double.Parse(s);

                s = str_array[2];
                z = double.Parse(s);

                GridPoint gridpoint = GridDataList[i];
                gridpoint.X = x;
                gridpoint.Y = y;
                gridpoint.Elevation = z;
                i++;
            }
        }
        #endregion

        #region Variable

        /// <summary>
        /// Set only when Initialize gets fault lines; while it is null, triangulation marks no
        /// fault edges. Disposed with this object.
        /// </summary>
        protected FaultLines faultlines;

        /// <summary>
        /// Source of the sampling points that FindNearestSamplingPoint attaches; disposed with this
        /// object.
        /// </summary>
        protected SamplingData samplingdata;

        /// <summary>
        /// 网格单元点列表
        /// </summary>
        [NonSerialized]
        public List<GridPoint> GridDataList;

        // 三角剖分搜索列表
        [NonSerialized]
        protected List<Triangle> triangle_search_list;

        // 寻找边缘边
        [NonSerialized]
        protected List<Edge> edge_search_list = null;

        // 边缘边压线后剩余的边（包括压线）
        [NonSerialized]
        protected List<Edge> edge_list_other = null;

        // 全部边
        [NonSerialized]
        protected List<Edge> edge_list = null;
        /// <summary>
        /// 虚拟点集合
        /// </summary>
        [NonSerialized]
        protected List<VirtualPoint> virtual_point_list = null;

        /// <summary>
        /// 边界虚拟点的集合 
        /// </summary>
        [NonSerialized]
        protected List<VirtualPoint> border_virtual_point_list = null;

        // 数据范围
        protected double source_x_min;
        protected double source_x_max;
        protected double source_y_min;
        protected double source_y_max;

        // 网格范围
        protected double current_x_min;
        protected double current_x_max;
        protected double current_y_min;
        protected double current_y_max;

        // 网格步长
        protected double x_interval;
        protected double y_interval;

        // 横纵向网格点数量
        protected int grid_point_line_count;
        /// <summary>
        /// Lines run along y (index i) and columns along x (index j); a point's list index is i *
        /// column count + j.
        /// </summary>
        protected int grid_point_column_count;

        /// <summary>
        /// Paired offsets: entry k is (ii_nearpoint_index[k], jj_nearpoint_index[k]). Entry 0 is
        /// the centre, 1 to 8 are the eight neighbours, and 9 to 24 are the sixteen points two
        /// steps out, together covering a 5 by 5 block.
        /// </summary>
        public static int[] ii_nearpoint_index = new int[] { 0, -1, 0, 1, 0, -1, -1, 1, 1, -2, 0, 2, 0, -1, -2, -2, -1, 1, 2, 2, 1, -2, -2, 2, 2 };
        public static int[] jj_nearpoint_index = new int[] { 0, 0, 1, 0, -1, -1, 1, 1, -1, 0, 2, 0, -2, -2, -1, 1, 2, 2, 1, -1, -2, -2, 2, 2, -2 };


        #region PreAssemble

        /// <summary>
        /// double.MinValue marks Alpha as not computed; width and height use double.MaxValue the
        /// same way.
        /// </summary>
        protected double _alpha = double.MinValue;

        protected double width = double.MaxValue;

        protected double height = double.MaxValue;

        #endregion

        #endregion

        #region 为了兼容贝塞尔曲线绘图添加的接口

        /// <summary>
        /// Corners in order for index 0 to 3: (0, 0), (last line, 0), (last line, last column), and
        /// (0, last column) for 3 or any other index. Stepping from 0 to 3 therefore goes once
        /// around the outline.
        /// </summary>
        public GridPoint GetRectangleBorderPoint(int index)
        {
            if (index == 0)
            {
                return GetGridPoint(0, 0);
            }
            else if (index == 1)
            {
                return GetGridPoint(LineCount - 1, 0);
            }
            else if (index == 2)
            {
                return GetGridPoint(LineCount - 1, ColumnCount - 1);
            }
            return GetGridPoint(0, ColumnCount - 1);
        }

        #endregion

        #region GridPoint属性和方法
        /// <summary>
        /// 绘图函数
        /// </summary>
        public  void Draw(Graphics g, TransformMatrix matrix)
        {
            // Debug drawing: each grid point gets a label with its (line, column), list index and,
            // when set, ConnectedRegionID, its elevation 8 pixels higher, and a dot; every fault
            // edge is then drawn in blue. Nothing is drawn before the grid exists, and reading
            // EdgeList at the end can start triangulation.
            if (GridDataList == null) return;
            List<Point> point_list = new List<Point>(GridDataList.Count);
            for (int i = 0; i < GridDataList.Count; i++)
            {
                Point p = new Point(GridDataList[i].X, GridDataList[i].Y);
               
                point_list.Add(p);
            }

            if (!matrix.IsIdentity)
            {
                if (point_list.Count > 0)
                {
                    matrix.WorldToScreen(point_list);
                }
            }
            if (debug_point != null && debug_point.IterativeEquationList.Count > 0
                && debug_point.IterativeEquationList[0] != null)
            {

                string str = debug_point.IterativeEquationList[0].ToString();
                Point pt = new Point((float)debug_point.X, (float)debug_point.Y);
                if (!matrix.IsIdentity)
                {
                    if (point_list.Count > 0)
                    {
                        matrix.WorldToScreen(pt);
                    }
                }
                // The equation text goes 25 pixels above the debug point, and the virtual-point
                // elevations go 25 further up.
                pt.Y -= 25;
                SolidBrush sbrush = new SolidBrush(Color.Blue);
                Font font = new Font("Arial", 8);
                g.DrawString(str, font, sbrush, pt.ToPointF());

                pt.Y -= 25;
                str = "";
                for (int i = 0; i < debug_point.VirtualPointListOfGridPoint.Count; i++)
                {
                    VirtualPoint vp = debug_point.VirtualPointListOfGridPoint[i];
                    str += vp.Elevation.ToString("F2") + " ";
                }
                g.DrawString(str, font, sbrush, pt.ToPointF());
            }
            Color[] color_list = new Color[]{
                Color.Aqua, Color.Aquamarine, Color.Fuchsia,
                Color.Blue, Color.BlueViolet, Color.Brown,
                Color.BurlyWood, Color.CadetBlue, Color.Chartreuse,
                Color.Chocolate, Color.Coral, Color.Cornsilk,
                Color.Crimson, Color.Cyan, Color.DarkBlue,
                Color.DarkCyan, Color.DarkGoldenrod, Color.DarkGray,
                Color.DarkGreen, Color.DarkKhaki, Color.DarkMagenta,
                Color.DarkOliveGreen, Color.DarkOrange, Color.DarkOrchid,
                Color.DarkRed, Color.DarkSalmon, Color.DarkSeaGreen,
                Color.DarkSlateBlue, Color.DarkSlateGray, Color.DarkTurquoise,
                Color.DarkViolet, Color.DeepPink, Color.DeepSkyBlue,
                Color.DimGray, Color.DodgerBlue, Color.Firebrick,
                Color.FloralWhite, Color.ForestGreen, Color.Black
            };
            for (int i = 0; i < point_list.Count; i++)
            {
                Color c = Color.Black;
                
                GridPoint gp = GridDataList[i];
                // -1 draws green, and IDs 1 to color_list.Length - 1 take the colour at ID - 1.
                // IDs of color_list.Length or more, or below -1, stay black.
                if (gp.ConnectedRegionID == -1)
                {
                    c = Color.Green;
                }
                else if (gp.ConnectedRegionID > -1 && gp.ConnectedRegionID < color_list.Length)
                {
                    c = color_list[gp.ConnectedRegionID-1];
                }
                Point pt = point_list[i];
                SolidBrush sbrush = new SolidBrush(c);
                PointF pointf = new PointF((float)pt.X, (float)pt.Y);

                Font font = new Font("Arial", 8);
                SolidBrush sbrush1 = new SolidBrush(Color.Blue);
                int ii = GetGridPointLineIndex(i);
                int jj = GetGridPointColumnIndex(i);
                string str = string.Format("({0},{1}) {2}", ii, jj, GetGridPointIndex(ii, jj));
                // int.MinValue is the ID that is left out of the label.
                if (gp.ConnectedRegionID != int.MinValue)
                {
                    str = string.Format("({0},{1}) {2} {3}", ii, jj, GetGridPointIndex(ii, jj), gp.ConnectedRegionID);
                }
                g.DrawString(str, font, sbrush1, pointf);
                sbrush1.Color = Color.Red;
                str =
                    "(" + GridDataList[i].Elevation.ToString("F2") + ")";
                pointf.Y -= 8;
                g.DrawString(str, font, sbrush1, pointf);

                if (debug_point != null && debug_point.IterativeEquationList.Count > 0
                    && debug_point.IterativeEquationList[0] != null)
                {
                    // Grid points the debug point's first equation refers to get a 10-pixel dot
                    // instead of 8.
                    if (debug_point.IterativeEquationList[0].GetCoefficientVariable(ii, jj) != null)
                    {
                        sbrush.Color = Color.Green;
                        g.FillEllipse(sbrush, (float)pt.X - 4, (float)pt.Y - 4, 10.0f, 10.0f);
                    }
                    else
                    {
                        g.FillEllipse(sbrush, (float)pt.X - 4, (float)pt.Y - 4, 8.0f, 8.0f);
                    }
                }
                else
                {
                    g.FillEllipse(sbrush, (float)pt.X - 4, (float)pt.Y - 4, 8.0f, 8.0f);
                }
                sbrush.Dispose();
                sbrush1.Dispose();
                font.Dispose();
            }
            for (int i = 0; i < EdgeList.Count; i++)
            {
                Edge e = EdgeList[i];
                if (e.IsFault())
                {
                    // Fault edges are drawn between their two grid points, converted with the same
                    // matrix.
                    Point p1 = GridDataList[e.p1];
                    Point p2 = GridDataList[e.p2];

                    Point[] pp = new Point[] { new Point(), new Point() };
                    pp[0].X = p1.X;
                    pp[0].Y = p1.Y;
                    pp[1].X = p2.X;
                    pp[1].Y = p2.Y;
                    if (!matrix.IsIdentity)
                    {
                        matrix.WorldToScreen(pp);
                    }
                    using (Pen pen = new Pen(Color.Blue))
                    {
                        g.DrawLine(pen, (float)pp[0].X, (float)pp[0].Y, (float)pp[1].X, (float)pp[1].Y);
                    }
                }
            }
        }

        /// <summary>
        /// 判定坐标点是否在矩形区域内
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        private bool InRectangleRegion(Utilities.Geometry.Point pt)
        {
            // Bounds are inclusive, so points on the max edges count as inside.
            return (pt.X >= current_x_min && pt.X <= current_x_max && pt.Y >= current_y_min && pt.Y <= current_y_max);
        }

        /// <summary>
        /// 判断采样点位置
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public bool PointInGrid(Utilities.Geometry.Point pt, ref int i, ref int j)
        {
            // i and j stay -1 outside the grid. Inside, truncation gives the cell's smallest
            // corner: with current_y_min 0 and y_interval 2, y = 5.9 gives i = 2. A point on
            // current_x_max gets j = ColumnCount - 1, so lookups at j + 1 return null.
            i = j = -1;
            if (InRectangleRegion(pt))
            {
                j = (int)((pt.X - current_x_min) / x_interval);
                i = (int)((pt.Y - current_y_min) / y_interval);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断采样点位置
        /// </summary>
        /// <param name="test_point"></param>
        /// <returns></returns>
        public GridPoint PointInGridPoint(Utilities.Geometry.Point test_point)
        {
            // Row-major scan returning the first grid point whose 5 by 5 rectangle from
            // Rectangle.FromCentralPoint contains test_point, or null; the size does not follow
            // x_interval or y_interval.
            for (int i = 0; i < LineCount; i++)
            {
                for (int j = 0; j < ColumnCount; j++)
                {
                    GridPoint gridpoint = GetGridPoint(i, j);
                    Utilities.Geometry.Rectangle rect = Utilities.Geometry.Rectangle.FromCentralPoint(
                        gridpoint.X,
                        gridpoint.Y,
                        5, 5);
                    if (rect.Contains(test_point))
                    {
                        return gridpoint;
                    }
                }
            }
            return null;
        }

        public bool CheckLineIndex(int i)
        {
            return (i > -1) && (i < LineCount);
        }
        public bool CheckColumnIndex(int j)
        {
            return (j > -1) && (j < ColumnCount);
        }
        public bool InRegion(int i, int j)
        {
            return (CheckLineIndex(i) && CheckColumnIndex(j));
        }

        /// <summary>
        /// 获取网格上的点
        /// </summary>
        /// <param name="i">当前行序</param>
        /// <param name="j">当前列序</param>
        /// <returns></returns>
        public GridPoint GetGridPoint(int i, int j)
        {
            if (InRegion(i, j))
            {
                // Row-major storage: with 60 columns, (2, 3) is entry 123.
                return GridDataList[i * ColumnCount + j];
            }
            return null;
        }

        /// <summary>
        /// 获取网格上的点
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public GridPoint GetGridPoint(int index)
        {
            // Splits index into (index / ColumnCount, index % ColumnCount) to range-check it.
            // Negative indices give a negative column or line, and indices from LineCount *
            // ColumnCount give a line past the end, so both return null.
            if (InRegion(GetGridPointLineIndex(index), GetGridPointColumnIndex(index)))
            {
                return GridDataList[index];
            }
            return null;
        }

        public int GetGridPointIndex(int i, int j)
        {
            // No range check here, unlike GetGridPoint.
            return i * ColumnCount + j;
        }

        public int GetGridPointLineIndex(int index)
        {
            return index / ColumnCount;
        }
        public int GetGridPointColumnIndex(int index)
        {
            return index % ColumnCount;
        }

        public double GetValueByPosition(double x, double y)
        {
            // Bilinear interpolation: fits z = a*x*y + b*x + c*y + d through the four corners of
            // the cell holding (x, y) and evaluates it there. Corners (0,0) = 0, (1,0) = 2, (1,1)
            // = 4 and (0,1) = 2, given as (x, y), fit z = 2x + 2y, which gives 2 at (0.5, 0.5).
            // Outside the grid or with a corner missing, as on the last line or column, the result
            // is double.MinValue.
            int[] x_index = new int[] { 0, 0, 1, 1 }, y_index = new int[] { 0, 1, 1, 0 };
            int i = 0, j = 0;
            if (PointInGrid(new Utilities.Geometry.Point(x, y), ref i, ref j))
            {
                Matrix<double> A = Matrix<double>.Build.Dense(4, 4);
                Matrix<double> B = Matrix<double>.Build.Dense(4, 1);
                for (int index = 0; index < x_index.Length; index++)
                {
                    GridPoint p = GetGridPoint(i + x_index[index], j + y_index[index]);

                    if (p != null)
                    {
                        A[index, 0] = p.X * p.Y;
                        A[index, 1] = p.X;
                        A[index, 2] = p.Y;
                        A[index, 3] = 1;
                        B[index, 0] = p.Elevation;
                    }
                    else
                    {
                        return double.MinValue;
                    }
                }
                // The system is solvable whenever both intervals are nonzero, since the four
                // corners form an axis-aligned rectangle.
                Matrix<double> X = A.Solve(B);
                double z = X[0, 0] * x * y + X[1, 0] * x + X[2, 0] * y + X[3, 0];
                return z;
            }
            return double.MinValue;
        }
        #endregion
    }
}
