/*
 * Builds contour lines from a gridded surface and turns them into fillable regions and on-screen
 * drawings. Import or LinkData supplies a grid, which is triangulated into shared edge and
 * triangle lists. TraceAllIsoline then walks those lists once per level in elevation_array and
 * stores each traced polyline as a SubIsoline under its level in IsolineHashtable.
 * SearchPathsAndRegions reads those traces to build open regions along the grid's outer rectangle
 * and closed regions inside closed lines, then gives each level a fill color. Draw paints fills,
 * lines and labels, and the selection methods keep one current SubIsoline for hit testing and
 * control-point editing.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Isoline.Geometry;
using Isoline.Gridding;
using Isoline.Filling;
using Point = Isoline.Geometry.Point;

namespace Isoline
{
    /// <summary>
    /// 等值线管理集合对象
    /// </summary>
    public class Isolines
    {
        /// <summary>
        /// Tolerance for treating a vertex elevation as equal to a level: IsCrossEdge lowers any
        /// endpoint within this distance of the level by this amount, so a line passing exactly
        /// through a vertex is put on one side of it.
        /// </summary>
        private const float e = 0.001f;             // 等值线对比运算允许的误差
        
        // 等值线
        public bool IsAutoGetLevels;                                // 是否自动获取等值线层数
        /// <summary>
        /// Contour levels to trace, set by AutoGetLevels. The table keys, the fill colors (by
        /// index) and GetSmallerElevation all use these exact float values, and GetSmallerElevation
        /// treats the preceding entry as the next lower level.
        /// </summary>
        public float[] elevation_array;                             // 等值线绘制的数值数组
        /// <summary>
        /// Maps a boxed float level to its Isoline. Lookups succeed only on exact float equality,
        /// so keys have to come from elevation_array or from points built with those same values;
        /// GetIsoline adds an empty Isoline for any missing key.
        /// </summary>
        public Hashtable IsolineHashtable;                          // 等值线集合
        /// <summary>
        /// Edges produced by triangulating the grid in LinkData; their Searched flags are the
        /// per-level tracing state and are cleared at the start of every TraceOneIsoline call.
        /// </summary>
        public List<Edge> EdgeSearchList;                           // 三角网默认参考geometry
        /// <summary>
        /// Triangles from the same triangulation; edges refer to them by index into this list (-1
        /// for none), and their Searched flags mark triangles already crossed by the level being
        /// traced.
        /// </summary>
        public List<Triangle> TriangleSearchList;                   // 三角网默认参考geometry
        /// <summary>
        /// Grid vertices in row-major order (row * yLineCount + column); edges and triangles store
        /// indices into this list, and each point carries the elevation that IsCrossEdge and the
        /// interpolation read.
        /// </summary>
        public List<Point> GridPointList;                           // 规则化默认参考geometry
        public GridGeometrization GriddingGeometrization;           // 规则化geometry

        // 影响绘制
        public bool IsFill = true;                                  // 是否填充
        public bool IsDrawLine = true;                              // 是否绘制曲线
        /// <summary>
        /// Setting this pushes the value to every SubIsoline currently held in IsolineHashtable;
        /// subisolines traced afterwards are created without it, so it has to be set again after
        /// tracing if they should share it.
        /// </summary>
        public bool IsSmoothing
        {
            get { return is_smoothing; }
            set 
            {
                is_smoothing = value;
                foreach (DictionaryEntry entry in IsolineHashtable)
                {
                    Isoline isoline = (Isoline)entry.Value;
                    for (int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                    {
                        SubIsoline subisoline = isoline.GetSubIsoline(i);
                        subisoline.IsSmoothing = is_smoothing;
                    }
                }  
            }
        }                        // 是否平滑
        public bool is_smoothing = false;
        private int reduce_factor = 1;
        /// <summary>
        /// Same propagation as IsSmoothing: only subisolines already in the table receive the new
        /// factor when it is set.
        /// </summary>
        public int ReduceFactor
        {
            get { return reduce_factor; }
            set 
            {
                reduce_factor = value;
                foreach (DictionaryEntry entry in IsolineHashtable)
                {
                    Isoline isoline = (Isoline)entry.Value;
                    for (int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                    {
                        SubIsoline subisoline = isoline.GetSubIsoline(i);
                        subisoline.ReduceFactor = reduce_factor;
                    }
                }                                
            }
        }                     // 简化因子
        /// <summary>
        /// When true, DrawIsolines skips control points and DrawOther clears the current selection
        /// at the end of each Draw.
        /// </summary>
        public bool use_gdi_draw = false;

        // 采样数据
        public Gridding.SamplingData Sampling_Data;                 // 采样数据
        /// <summary>
        /// Set by LinkData; TraceAllIsoline does nothing while it is false.
        /// </summary>
        public bool DataReady;                                      // 数据是否绘制

        // 填充
        public FillingRegionList open_filling_regions;
        /// <summary>
        /// Open regions are bounded partly by the grid rectangle, closed regions lie inside one
        /// closed SubIsoline; both lists are rebuilt by the search methods, and DrawIsolines fills
        /// the open list first so closed regions paint over it.
        /// </summary>
        public FillingRegionList closed_filling_regions;

        // 选中等值线子节点
        public SubIsoline cur_selected_subisoline;
        /// <summary>
        /// True while a SubIsoline is selected; every control-point edit method forwards to that
        /// subisoline and does nothing when none is selected.
        /// </summary>
        public bool IsSelectedSubisoline
        {
            get { return cur_selected_subisoline != null; }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public Isolines()
        {
            // Hashtable
            IsolineHashtable = new Hashtable();
            // The table and region lists exist from construction, so the IsSmoothing and
            // ReduceFactor setters and the drawing loops run as empty loops before any data is
            // linked.
            open_filling_regions = new FillingRegionList();
            closed_filling_regions = new FillingRegionList();

            // data
            DataReady = false;
        }


        //####### Tracer相关操作
        // 数据关联
        public void LinkData(GridGeometrization grid_geometrization)
        {
            // Must run before tracing or region search: it fixes the grid, takes its point list
            // and triangulates it into TriangleSearchList and EdgeSearchList, which every tracing
            // and region method indexes into. Calling it again replaces both lists but leaves
            // IsolineHashtable and the region lists as they were.
            GriddingGeometrization = grid_geometrization;

            GridPointList = GriddingGeometrization.GridDataList;
            Triangulator.EasyRegular.Triangulate(GriddingGeometrization, out TriangleSearchList, out EdgeSearchList);

            DataReady = true;
        }


        //####### Drawing相关操作
        /// <summary>
        /// 索引转换(2D->3D)
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        protected int Index_2Dto3D(int i, int j)
        {
            // Row-major index: with yLineCount 5, (i 2, j 3) gives 2*5+3 = 13. GetGridLineIndex
            // and GetGridColumnIndex invert it: 13/5 = 2 and 13%5 = 3.
            return (i * GriddingGeometrization.yLineCount + j);
        }

        /// <summary>
        /// 获得点对应的行索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetGridLineIndex(int index)
        {
            return index / GriddingGeometrization.yLineCount;
        }

        /// <summary>
        /// 获得点对应的列索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetGridColumnIndex(int index)
        {
            return index % GriddingGeometrization.yLineCount;
        }

        /// <summary>
        /// 获得网格的顶点
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        public Point GetGridPoint(int i, int j)
        {
            int index = Index_2Dto3D(i, j);
            // i has to be below xLineCount and j below yLineCount, or the computed index falls
            // outside or wraps into another row of GridPointList.
            return GridPointList[index];
        }

        /// <summary>
        /// 获得左上点
        /// </summary>
        /// <returns></returns>
        public Point GetLeftTopPoint()
        {
            float xx = 0, yy = 0 ;
            // Row 0, column 0 is taken as the left-top corner; the other three corner getters use
            // the last row and/or last column the same way, and all four pass through
            // GetRelativePosition.
            Point point = GetGridPoint(0, 0);
            GetRelativePosition(point.X, point.Y, out xx, out yy);    
            return new Point(xx, yy);
        }

        /// <summary>
        /// 获得右上点
        /// </summary>
        /// <returns></returns>
        public Point GetRightTopPoint()
        {
            float xx = 0, yy = 0;
            Point point = GetGridPoint(0, GriddingGeometrization.yLineCount - 1);
            GetRelativePosition(point.X, point.Y, out xx, out yy);    
            return new Point(xx, yy);
        }

        /// <summary>
        /// 获得左下点
        /// </summary>
        /// <returns></returns>
        public Point GetLeftBottomPoint()
        {
            float xx = 0, yy = 0;
            Point point = GetGridPoint(GriddingGeometrization.xLineCount - 1, 0);
            GetRelativePosition(point.X, point.Y, out xx, out yy);   
            return new Point(xx, yy);
        }

        /// <summary>
        /// 获得右下点
        /// </summary>
        /// <returns></returns>
        public Point GetRightBottomPoint()
        {
            float xx = 0, yy = 0;
            Point point = GetGridPoint(GriddingGeometrization.xLineCount - 1, GriddingGeometrization.yLineCount - 1);
            GetRelativePosition(point.X, point.Y, out xx, out yy);    
            return new Point(xx, yy);
        }

        /// <summary>
        /// 取得当前网格的外几点矩形
        /// </summary>
        /// <returns></returns>
        public RectangleF GetRectangle()
        {
            Point leftTopPoint = GetLeftTopPoint();
            Point rightBottomPoint = GetRightBottomPoint();
            // Width and height are differences of opposite corners: left-top (0,0) and
            // right-bottom (100,50) give a rectangle at (0,0) of size 100 by 50.
            return new RectangleF(leftTopPoint.X, leftTopPoint.Y, rightBottomPoint.X - leftTopPoint.X, rightBottomPoint.Y - leftTopPoint.Y);
        }


        /// <summary>
        /// 追踪全部等值线
        /// </summary>
        public void TraceAllIsoline()
        {
            // Levels are traced one after another and elevation_array has to be set, normally by
            // AutoGetLevels. Tracing again appends subisolines to the existing Isoline entries,
            // since nothing here clears the table.
            if (!DataReady)
                return;

            for (int i = 0; i < elevation_array.Length; ++i)
            {
                float elevation = elevation_array[i];
                TraceOneIsoline(elevation);
            }           
        }

        /// <summary>
        /// 追踪一条等值线
        /// </summary>
        /// <param name="elevation"></param>
        /// <returns></returns>
        public void TraceOneIsoline(float elevation)
        {
            // Flags are reset for every level, because the same edge or triangle can be crossed by
            // lines of several different levels.
            for (int i = 0; i < EdgeSearchList.Count; ++i)
            {
                Edge edge = EdgeSearchList[i];
                edge.Searched = false;
            }
            for (int i = 0; i < TriangleSearchList.Count; ++i)
            {
                Triangle triangle = TriangleSearchList[i];
                triangle.Searched = false;
            }
            // 1pass开放
            for (int i = EdgeSearchList.Count - 1; i >= 0; --i)
            {
                // Open pass first: a line touching the grid boundary is started from a boundary
                // edge and runs until it reaches another boundary edge. Running this before the
                // closed pass leaves those edges marked, so the closed pass cannot start a second
                // trace in the middle of an open line.
                Edge edge = EdgeSearchList[i];
                if (edge.IsBoundary())
                {
                    if (!edge.Searched && IsCrossEdge(elevation, edge))       // 满足追踪条件
                    {
                        SubIsoline subisoline = new SubIsoline();
                        // When a trace fails no SubIsoline is stored, but the edges and triangles
                        // it marked stay marked for the rest of this level.
                        bool isTraced = TraceIsolinePoint(elevation, false, edge, subisoline);     // 只有开放等值线成功时才会建立等值线，若等值线追踪失败不应建立
                        if (isTraced)                                                               // 若等值线追踪成功则创建等值线对象
                        {
                            // The first successful trace for a level creates its Isoline; later
                            // traces of the same level are appended to it.
                            if (!IsolineHashtable.ContainsKey(elevation))
                            {
                                Isoline isoline = new Isoline(this);
                                subisoline.isoline = isoline;
                                isoline.AddIsolinePointList(subisoline);
                                IsolineHashtable.Add(elevation, isoline);
                            }
                            else
                            {
                                Isoline isoline = (Isoline)IsolineHashtable[elevation];
                                subisoline.isoline = isoline;
                                isoline.AddIsolinePointList(subisoline);
                            }
                        }
                    }
                }
            }

            // 2pass闭合
            for (int i = EdgeSearchList.Count - 1; i >= 0; --i)
            {
                // Closed pass: an interior crossing edge still unsearched here belongs to a line
                // that never reached the boundary, so it is traced with closed set and the walk
                // ends when it comes back to its start edge.
                Edge edge = EdgeSearchList[i];
                if (!edge.IsBoundary())
                {
                    if (!edge.Searched && IsCrossEdge(elevation, edge))       // 满足追踪条件
                    {
                        SubIsoline subisoline = new SubIsoline();
                        bool isTraced = TraceIsolinePoint(elevation, true, edge, subisoline);     // 只有开放等值线成功时才会建立等值线，若等值线追踪失败不应建立
                        if (isTraced)                                                               // 若等值线追踪成功则创建等值线对象
                        {
                            if (!IsolineHashtable.ContainsKey(elevation))
                            {
                                Isoline isoline = new Isoline(this);
                                subisoline.isoline = isoline;
                                isoline.AddIsolinePointList(subisoline);
                                IsolineHashtable.Add(elevation, isoline);
                            }
                            else
                            {
                                Isoline isoline = (Isoline)IsolineHashtable[elevation];
                                subisoline.isoline = isoline;
                                isoline.AddIsolinePointList(subisoline);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 追踪线串的全部等值点
        /// </summary>
        /// <param name="elevation"></param>
        /// <param name="closed"></param>
        /// <param name="edge_original"></param>
        /// <param name="subisoline"></param>
        /// <returns></returns>
        protected bool TraceIsolinePoint(float elevation, bool closed, Edge edge_original, SubIsoline subisoline)
        {
            // 插值计算起始等值点
            Point point = IsolinePoint_LineInterpolate(elevation, edge_original);
            // The start point is always stored; points found later are appended only when they
            // differ from the last stored one.
            IsolinePoint isolinePoint = new IsolinePoint(elevation, closed, point, edge_original);
            isolinePoint.subisoline = subisoline;
            subisoline.Add(isolinePoint);
            edge_original.Searched = true;
            Edge current_edge = edge_original;

            bool IsBreak = false;
            do
            {
                // *情况一：Edge属于2个三角形，正常三角网。
                int i;
                // Each step leaves current_edge through one of the at most two triangles sharing
                // it; -1 means no triangle on that side, and a triangle already marked searched is
                // one the line has already passed through.
                for (i = 0; i < 2; ++i)
                {
                    int triangle_index = current_edge.GetTriangle(i);
                    if (triangle_index == -1) continue;             // 此边指向一个空三角
                    Triangle triangle = TriangleSearchList[triangle_index];
                    if (triangle.Searched == true) continue;        // 若三角形已经搜索过，则直接跳过.
                    // 遍历当前三角形的所有的边缘
                    for (int j = 0; j < 3; ++j)
                    {
                        Edge edge = triangle.GetEdge(j);                 // 取得当前边                    
                        if (edge.Equals(current_edge)) continue;         // 如果当前边和之前的边缘相同，则不进行搜索，跳过。                    
                        // Triangle edges are looked up in EdgeSearchList by Equals, so the
                        // Searched flag read and set below belongs to the shared list entry; this
                        // is a linear scan of the whole edge list for each edge tested.
                        Edge edge_search = GetEdgeByEdge(edge);          // 对应边链表的Edge，避免拷贝

                        if (edge_search != null)
                        {
                            // 找到与Triangle匹配的一边(未搜索过，且与当前等值线相交)
                            if (!edge_search.Searched && IsCrossEdge(elevation, edge_search))      // 寻找满足条件的等值线点
                            {
                                // 满足追踪条件则加入等值线中
                                Point point_new = IsolinePoint_LineInterpolate(elevation, edge_search);
                                isolinePoint = new IsolinePoint(elevation, closed, point_new, edge_search);
                                isolinePoint.subisoline = subisoline;
                                if (subisoline.Count >= 1 && !isolinePoint.Equals(subisoline[subisoline.Count - 1]))              // 去除与前一点相同的等值点，因为现在的追踪算法会追踪到2次同一个值
                                {
                                    subisoline.Add(isolinePoint);
                                }
                                // 搜索点，搜索边，搜索三角
                                edge_search.Searched = true;
                                // Only the triangle actually crossed is marked, so the next step
                                // cannot turn back into it.
                                triangle.Searched = true;
                                current_edge = edge_search;

                                break;           // 追踪算法的核心部分就是为下一次追踪做准备,排除了源和回算的可能性。
                            }
                            // 已搜索过, 但与当前等值线有关，作为下次追踪的起点
                            else if (edge_search.Searched && IsCrossEdge(elevation, edge_search))
                            {
                                // An already searched crossing edge is still taken as the next
                                // edge, without adding a point; this is how a closed trace arrives
                                // at edge_original again, which ends the loop.
                                current_edge = edge_search;
                                break;
                            }

                        }
                    }

                    // Only the first triangle that is neither missing nor already searched is
                    // examined; the loop stops there whether or not a next edge was found, and in
                    // the latter case current_edge stays the same for the next round.
                    break;                   
                }


                // i reaches 2 only when both sides were skipped, so the line has nowhere to go and
                // the whole trace is reported as failed.
                if (i == 2)
                {
                    return false;             // 如果由于某点导致，搜索意外中断，则等值线无效失败并返回！
                }

                if (!closed)                  // 若是开放则有一端是回溯端为边界，另一个是起点结束。(另一个是起点则结束。)
                {
                    // An open trace starts on a boundary edge and ends at the next boundary edge
                    // it reaches.
                    IsBreak = current_edge.IsBoundary();    // 不封闭，直到搜索到边界为止！     
                }
                else                          // 若是闭合（另一个只能是起点。）
                {
                    IsBreak = current_edge.Equals(edge_original);   // 等值线封闭则搜索到源头才结束, (不判断去重了，这会处理会简单点)                   
                }
            } while (!IsBreak);

            // Reached only after the stopping edge was found; TraceOneIsoline stores the
            // subisoline only on this result.
            return true;
        }

        /// <summary>
        /// 边缘是否穿过隔离线高度值
        /// 如果当前等值线高度值在边的两端点高度值之间，则穿越相交，否则不相交。
        /// </summary>
        /// <param name="elevation">等值线高度值</param>
        /// <param name="edge">待测边</param>
        /// <returns></returns>
        protected bool IsCrossEdge(float elevation, Edge edge)
        {
            // An edge crosses a level when its endpoint elevations lie on opposite sides of it,
            // tested by a non-positive product of the two differences.
            int p1id = edge.p1;
            int p2id = edge.p2;
            Point point1 = GridPointList[p1id];
            Point point2 = GridPointList[p2id];

            // 高度偏移避免跳过高度相等的点。
            if (Math.Abs(elevation - point1.Elevation) <= e)
            {
                // Worked cases for level 10: endpoints 10 and 12 become 9.999 and 12, product
                // 0.001 * -2 < 0, a crossing; endpoints 10 and 8 give 0.001 * 2 > 0, no crossing;
                // both endpoints at 10 both drop and give a positive product, no crossing. The
                // lowered value is written to the Point read from GridPointList.
                point1.Elevation -= e;
            }
            if (Math.Abs(elevation - point2.Elevation) <= e)
            {
                point2.Elevation -= e;
            }
           
            if ((elevation - point1.Elevation) * (elevation - point2.Elevation) <= 0)
            {
                return true;                              // 跨等值线则返回TRUE
            }
            return false;                                     // 不跨等值线则返回FALSE
        }

        /// <summary>
        /// 等值点插值计算公式 (将点插值在边线上)
        /// </summary>
        /// <param name="elevation"></param>
        /// <param name="edge"></param>
        /// <returns></returns>
        protected Point IsolinePoint_LineInterpolate(float elevation, Edge edge)
        {
            Point isoline_point = new Point(0, 0, elevation);

            int p1id = edge.p1;
            int p2id = edge.p2;
            Point point1 = GridPointList[p1id];
            Point point2 = GridPointList[p2id];

            // Linear interpolation along the edge: p1 (0,0) at 5 and p2 (10,0) at 15 with level 10
            // give t = 0.5 and the point (5,0). Callers use it only on edges IsCrossEdge accepted,
            // where the level lies between the two endpoint elevations, so t falls between 0 and
            // 1.
            float t = (elevation - point1.Elevation) / (point2.Elevation - point1.Elevation);
            isoline_point.X = point1.X + (point2.X - point1.X) * t;
            isoline_point.Y = point1.Y + (point2.Y - point1.Y) * t;

            return isoline_point;
        }

        /// <summary>
        /// 以关键字取得对应的EDGE
        /// </summary>
        /// <param name="edge"></param>
        /// <returns></returns>
        protected Edge GetEdgeByEdge(Edge edge)
        {
            // Returns the list's own instance equal to the given edge, or null when none matches,
            // in which case TraceIsolinePoint skips that edge.
            for (int i = 0; i < EdgeSearchList.Count; ++i)
            {
                Edge edge_temp = EdgeSearchList[i];
                if (edge.Equals(edge_temp))
                {
                    return edge_temp;
                }
            }
            return null;
        }


        /// <summary>
        /// 取得一条等值线对像 (也可以作为搜索等值线用)
        /// </summary>
        /// <param name="elevation"></param>
        /// <returns></returns>
        public Isoline GetIsoline(float elevation)
        {
            // Never returns null: a missing level gets a new empty Isoline stored in the table, so
            // calling it for every level leaves an entry for each, including levels with no traced
            // line.
            if (IsolineHashtable.ContainsKey(elevation))
            {
                Isoline isoline = (Isoline)IsolineHashtable[elevation];
                return isoline;
            }
            else
            {
                Isoline isoline = new Isoline(this);
                IsolineHashtable.Add(elevation,isoline);
                return isoline;
            }
        }


        /// <summary>
        /// 绘制一个值域构成的集合
        /// </summary>
        /// <param name="g"></param>
        public void Draw(Graphics g, TransformMatrix matrix)
        {
            // The call order sets the layering: rectangle, then fills, lines and labels, and
            // DrawOther last, which may clear the selection once everything is painted.
            DrawBoundaryRect(g, matrix);
            DrawGridPoints(g, matrix);
            DrawIsolines(g, matrix);
            DrawOther();
        }

        /// <summary>
        /// 绘制其他
        /// </summary>
        public void DrawOther()
        {
            // With GDI drawing on, the selection does not survive a redraw: the selected control
            // point, its index and the selected subisoline are all cleared.
            if(use_gdi_draw && cur_selected_subisoline != null) 
            {
                cur_selected_subisoline.cur_selected_controlpoint = null;
                cur_selected_subisoline.cur_selected_index = -1;
                cur_selected_subisoline = null;
            }
        }       

        /// <summary>
        /// 绘制采样点
        /// </summary>
        /// <param name="g"></param>
        public void DrawSamplingPoint(Graphics g, TransformMatrix matrix)
        {
            // The transform is applied to a list of clones rather than to
            // Sampling_Data.SamplingDataList itself.
            List<Point> point_list = new List<Point>(Sampling_Data.SamplingDataList.Count);
            for(int i = 0; i < Sampling_Data.SamplingDataList.Count; ++i)
            {
                Point point = Sampling_Data.SamplingDataList[i].Clone();
                point_list.Add(point);
            }
            if (!matrix.IsIdentity)
            {
                matrix.TransformPointList(point_list);
            }
            for (int i = 0; i < point_list.Count; ++i)
            {
                Point point = point_list[i];
                SolidBrush sb = new SolidBrush(Color.Black);
                // Each dot is a 4 by 4 ellipse offset by 2, so it is centered on the point.
                g.FillEllipse(sb, point.X - 2, point.Y - 2, 4, 4); 
                sb.Dispose();
            }
        }

        /// <summary>
        /// 绘制边界矩形
        /// </summary>
        /// <param name="g"></param>
        public void DrawBoundaryRect(Graphics g, TransformMatrix matrix)
        {
            //绘制网格的外包矩形
            List<Point> point_list = new List<Point>(4);
            // Corners are listed left-top, right-top, right-bottom, left-bottom; the modulo on i +
            // 1 joins the last corner back to the first, giving four sides.
            Point point = GetLeftTopPoint();
            point_list.Add(point);
            point = GetRightTopPoint();
            point_list.Add(point);
            point = GetRightBottomPoint();
            point_list.Add(point);
            point = GetLeftBottomPoint();
            point_list.Add(point);
            // The identity check skips the transform when it would change nothing.
            if (!matrix.IsIdentity)
            {
                matrix.TransformPointList(point_list);
            }
            for (int i = 0; i < point_list.Count; ++i)
            {
                Point point_tmp1 = point_list[i % point_list.Count];
                Point point_tmp2 = point_list[(i + 1) % point_list.Count];
                Pen pen = new Pen(Color.Black);
                g.DrawLine(pen, point_tmp1.X, point_tmp1.Y, point_tmp2.X, point_tmp2.Y);
                pen.Dispose();
            }   
        }

        /// <summary>
        /// 绘制网格化的数据顶点
        /// </summary>
        /// <param name="g"></param>
        public void DrawGridPoints(Graphics g, TransformMatrix matrix)
        {
        }

        /// <summary>
        /// 绘制等值线
        /// </summary>
        /// <param name="g"></param>
        public void DrawIsolines(Graphics g, TransformMatrix matrix)
        {
            if (IsFill)
            {
                open_filling_regions.FillRegions(g, matrix);
                closed_filling_regions.FillRegions(g, matrix);
            }
            if (IsDrawLine) 
            {
                // Lines are drawn per subisoline; control points are drawn on top only when GDI
                // drawing is off.
                foreach (DictionaryEntry entry in IsolineHashtable)
                {
                    Isoline isoline = (Isoline)entry.Value;

                    for (int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                    {
                        SubIsoline subisoline = isoline.GetSubIsoline(i);

                        subisoline.DrawSubisoline(g, matrix);

                        if(!use_gdi_draw)
                            subisoline.DrawControlPoints(g, matrix);
                    }

                }
            }
            // 绘制隔离线数值标示，放在上面避免点重复绘制2次
            foreach (DictionaryEntry entry in IsolineHashtable)
            {
                // Labels are drawn in a separate loop over every consecutive pair of points,
                // including last back to first through the modulo, and appear only where the
                // isoline's notes are visible and both points of the pair are flagged as note
                // links.
                Isoline isoline = (Isoline)entry.Value;

                for (int j = 0; j < isoline.GetSubIsolineCount(); ++j)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(j);

                    for (int i = 0; i < subisoline.Count; ++i)
                    {
                        IsolinePoint isoline_point1 = subisoline[i % subisoline.Count];
                        IsolinePoint isoline_point2 = subisoline[(i + 1) % subisoline.Count];
                        

                        // Coordinates are copied into a PointF array, so the transform moves only
                        // these copies and not the stored isoline points.
                        PointF[] point_list = new PointF[2] { new PointF(), new PointF() };
                        point_list[0].X = isoline_point1.point.X;
                        point_list[0].Y = isoline_point1.point.Y;
                        point_list[1].X = isoline_point2.point.X;
                        point_list[1].Y = isoline_point2.point.Y;
                        if (!matrix.IsIdentity)
                        {
                            matrix.TransformPointArray(point_list);
                        }


                        if (isoline.IsNoteVisible && isoline_point1.is_link_note && isoline_point2.is_link_note)
                        {
                            // The label is centered on the segment midpoint: a zero-size rectangle
                            // at the midpoint is inflated by half the measured text size, and its
                            // top-left is where the string starts.
                            PointF point = new PointF((point_list[0].X + point_list[1].X) / 2, (point_list[0].Y + point_list[1].Y) / 2);
                            RectangleF rectangle_f = new RectangleF(point, new SizeF(0, 0));

                            Font font = new Font("宋体", 12, FontStyle.Regular);
                            SizeF sizeF = g.MeasureString(isoline_point1.elevation.ToString(), font);
                            rectangle_f.Inflate(sizeF.Width / 2, sizeF.Height / 2);

                            // The text is turned to the segment's slope: the angle in radians is
                            // converted to degrees and set as the whole Graphics transform, then
                            // ResetTransform returns it to identity, so any transform the caller
                            // had set on g is gone after labels are drawn.
                            float radian = Helper.GetSlopeAngleFromLine(point_list[0], point_list[1]);
                            float angle = (float)MathNet.Numerics.Trig.RadianToDegree(radian);
                            System.Drawing.Drawing2D.Matrix transform_matrix = new System.Drawing.Drawing2D.Matrix();
                            transform_matrix.RotateAt(angle, point);
                            g.Transform = transform_matrix;
                            g.DrawString(isoline_point1.elevation.ToString("F1"), font, new SolidBrush(Color.Black), rectangle_f.X, rectangle_f.Y);
                            g.ResetTransform();
                        }

                    }

                }
            }
        }

        /// <summary>
        /// 绘制可逆Subisoline
        /// </summary>
        /// <param name="graphics"></param>
        public void DrawReversibleSubisoline(Graphics graphics, TransformMatrix matrix)
        {
            // Forwards to the selected subisoline; nothing is drawn when none is selected.
            if (cur_selected_subisoline != null)
            {
                cur_selected_subisoline.DrawReversibleSubisoline(graphics, matrix);
            }
        }


        //####### 属性序列化相关操作
        public void Export(StreamWriter stream_writer)
        {
        }

        /// <summary>
        /// 外部调用导入接口
        /// </summary>
        /// <param name="stream_reader"></param>
        public void Import(StreamReader stream_reader)
        {
            // Reads from one reader in a fixed sequence: sampling data, then the grid's two import
            // parts, then LinkData. Each read continues where the previous one stopped, so the
            // order has to match the layout of the stream.
            Sampling_Data = new Gridding.SamplingData();
            Gridding.GridGeometrization geometrization = new Gridding.GridGeometrization();

            Sampling_Data.Import(stream_reader);
            geometrization.Import1(stream_reader);
            geometrization.Import2(stream_reader);

            LinkData(geometrization);
        }

        /// <summary>
        /// 外部调用重载
        /// </summary>
        /// <param name="filename"></param>
        public void Import(string filename)
        {
            // Opens the file, imports through the reader overload, then closes the reader.
            StreamReader stream_reader = new StreamReader(filename);
            this.Import(stream_reader);
            stream_reader.Close();
        }


        /// <summary>
        /// 将采样数据坐标转换为相对坐标系的坐标
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool GetRelativePosition(float x, float y, out float xx, out float yy)
        {
            // Passes the coordinates through unchanged and always returns true, so the corner
            // getters return raw grid coordinates.
            xx = x; 
            yy = y;

            return true;
        }
 
        //####### 自动获取等值线点绘制
        // N层等值线(同时顺便设置了等值线绘制数值)
        public void AutoGetLevels(int level_count)
        {
            // A level count of 0 clears IsAutoGetLevels; the level values come from Sampling_Data,
            // which Import has to have set first.
            IsAutoGetLevels = !(level_count == 0);
            elevation_array  = Sampling_Data.AutoGetLevels(level_count);
        }

        // 获得小一个级别的高度值
        public float GetSmallerElevation(float elevation)
        {
            // 寻找此高度，在所有高度中的位置
            int i;
            // Exact float match against elevation_array. With levels [10, 20, 30]: 20 returns 10,
            // 10 returns 10 because it has no predecessor, and 25 returns 25 because it is not in
            // the array.
            for (i = 0; i < elevation_array.Length; ++i)
            {
                if (elevation == elevation_array[i])
                    break;
            }
            if (i >= 1 && i < elevation_array.Length)
            {
                return elevation_array[i - 1];
            }
            else
                return elevation;
        }

        // 边界离散点:同一条边线上的离散点归类相连
        public BorderPointList GetSortedOneBorderPointList(BorderPoint border_point1, BorderPoint border_point2)
        {
            int diff;
            // The list starts with border_point1 but never adds border_point2, because the next
            // side's list starts with that corner; chaining sides thus lists each corner once.
            BorderPointList border_point_list = new BorderPointList();

            // (需要对BorderPoint做归类防止重复添加)
            border_point_list.Add(border_point1);           
            
            // The side is vertical when both corners share X, so candidates are open-line
            // endpoints with that same X; otherwise the side is horizontal and the shared Y is
            // used. Only that one coordinate is compared, and only the first and last points of
            // open subisolines with at least two points are checked.
            if (border_point1.point.X == border_point2.point.X)
            {                
                // diff is the signed span from the first corner to the second, truncated to int,
                // and is handed to BorderPointComparer for the sort along this side: from (0,0) to
                // (0,50) it is 50, from (0,50) to (0,0) it is -50.
                diff = (int)(border_point2.point.Y - border_point1.point.Y);
                for (int i = 0; i < elevation_array.Length; ++i)
                {
                    // GetIsoline is used here, so every level without an entry gets an empty
                    // Isoline added to the table.
                    Isoline isoline = GetIsoline(elevation_array[i]);
                    for (int j = 0; j < isoline.GetSubIsolineCount(); ++j)
                    {
                        SubIsoline subisoline = isoline.GetSubIsoline(j);
                        if (subisoline.IsClosed) continue;
                        // 头结点相等
                        if (subisoline.Count >= 2)
                        {
                            IsolinePoint p1 = subisoline[0];
                            if (p1.point.X == border_point1.point.X)
                            {
                                BorderPoint new_border_point = new BorderPoint(p1);
                                border_point_list.Add(new_border_point);
                            }

                            IsolinePoint p2 = subisoline[subisoline.Count - 1];
                            if (p2.point.X == border_point1.point.X)
                            {
                                BorderPoint new_border_point = new BorderPoint(p2);
                                border_point_list.Add(new_border_point);
                            }
                        }
                    }                    
                }
            }
            else
            {                
                diff = (int)(border_point2.point.X - border_point1.point.X);
                for (int i = 0; i < elevation_array.Length; ++i)
                {
                    Isoline isoline = GetIsoline(elevation_array[i]);
                    for (int j = 0; j < isoline.GetSubIsolineCount(); ++j)
                    {
                        SubIsoline subisoline = isoline.GetSubIsoline(j);
                        if (subisoline.IsClosed) continue;
                        // 头结点相等
                        if (subisoline.Count >= 2)
                        {
                            IsolinePoint p1 = subisoline[0];
                            if (p1.point.Y == border_point1.point.Y)
                            {
                                BorderPoint new_border_point = new BorderPoint(p1);
                                border_point_list.Add(new_border_point);
                            }

                            IsolinePoint p2 = subisoline[subisoline.Count - 1];
                            if (p2.point.Y == border_point1.point.Y)
                            {
                                BorderPoint new_border_point = new BorderPoint(p2);
                                border_point_list.Add(new_border_point);
                            }
                        }
                    }
                }
            }

            // 分方向进行排序
            BorderPointComparer comparer = new BorderPointComparer(diff);
            border_point_list.Sort(comparer);
            return border_point_list;
        }

        // 多个Rect节点归类排序(按照边的排序方式进行去重的追踪)
        public BorderPointList CreateSortedBorderPointList(BorderPoint[] border_points)
        {
            BorderPointList border_point_list_all = new BorderPointList();

            // 每2个相邻点之间的归类，归类后链接到一起则是全部环
            for (int i = 0; i < border_points.Length; ++i)
            {
                // Side i runs from corner i to corner i + 1, with the modulo closing the loop; for
                // the four corners passed by SearchPathsAndRegions this gives the top, right,
                // bottom and left sides in walking order. An empty array returns an empty list.
                BorderPoint p0 = border_points[i % border_points.Length];
                BorderPoint p1 = border_points[(i + 1) % border_points.Length];

                BorderPointList border_point_list = GetSortedOneBorderPointList(p0, p1);
                border_point_list_all.AddRange(border_point_list);
            }
            return border_point_list_all;
        }

        // 判定是否是较小值域
        public bool IsSmallerValueRegion(BorderPoint start_point, BorderPoint end_point)
        {
            // Looks at the grid vertices of the edge that end_point lies on. On a vertical side,
            // if p1's Y lies strictly between the two points it is the vertex on the traversed
            // piece, otherwise p2 is used; the result is true when that vertex is lower than
            // end_point. Start Y 0, end Y 10 and p1 at Y 8 give (8-0)*(8-10) = -16 < 0, so p1
            // decides. Horizontal sides do the same with X.
            Point p1 = GridPointList[end_point.edge.p1];
            Point p2  = GridPointList[end_point.edge.p2];
              
            if (start_point.point.X == end_point.point.X)            // 竖直方向
            {
                if ((p1.Y - start_point.point.Y) * (p1.Y - end_point.point.Y) < 0)
                {
                    return p1.Elevation - end_point.point.Elevation < 0 ;
                }
                else
                {
                    return p2.Elevation - end_point.point.Elevation < 0 ;
                }
            }
            else                                // 水平方向
            {
                if ((p1.X - start_point.point.X) * (p1.X - end_point.point.X) < 0)
                {
                    return p1.Elevation - end_point.point.Elevation < 0 ;
                }
                else
                {
                    return p2.Elevation - end_point.point.Elevation < 0 ;
                }
            }
        }

        // 查找开放的区域
        public void SearchOpenRegions(BorderLineList border_line_list)
        {            
            // Walks the ring of border lines around the rectangle, each walk producing one open
            // region; every line visited is marked used, so later outer iterations skip lines
            // already inside a region.
            open_filling_regions.Clear();
            for (int i = 0; i < border_line_list.Count; ++i)
            {
                BorderLine line_ori = border_line_list[i];
                if (line_ori.used == true)
                {
                    continue;
                }       
         
                bool is_small_value_region = false;
                BorderLine line_now = line_ori;
                BorderPoint start_point = line_now.start_point;
                BorderPoint end_point = line_now.end_point;
                List<SubIsolineToRegion> subisolineToRegionList = new List<SubIsolineToRegion>();

                float value1 = float.MaxValue;          // 记录该区域最小的2个值
                float value2 = float.MaxValue;
                // 按照顺序搜索边线，当搜索到原点时停止
                do 
                {
                    // #标记访问过
                    line_now.used = true;

                    // #判断特殊情况不是顶点或没有穿过的
                    if (end_point.type == BorderPoint.TYPE.eBorderVertexPoint || end_point.subisoline == null)
                    {
                        // A piece that ends at a rectangle corner or at a point with no subisoline
                        // adds a straight segment, and the walk continues with the border line
                        // that starts at that end point.
                        SubIsolineToRegion subisolineToRegion = new SubIsolineToRegion(null);                     
                        subisolineToRegion.last_point = start_point.ToStdPoint();
                        subisolineToRegion.next_point = end_point.ToStdPoint();
                        subisolineToRegionList.Add(subisolineToRegion);
                        
                        // 继续寻找下一点
                        for (int j = 0; j < border_line_list.Count; ++j)
                        {
                            BorderLine line_temp = border_line_list[j];
                            if (line_temp.start_point.Equals(end_point))
                            {
                                line_now = line_temp;
                                start_point = line_now.start_point;
                                end_point = line_now.end_point;
                                break;
                            }
                        }                 
                    }
                    else                      // 考虑隔离线是关键发展方向,前提开放 => 隔离线一定穿插过
                    {
                        // Keeps the first two distinct elevations met along the walk: value1 takes
                        // the first, value2 the first one that differs from value1, and later
                        // values are ignored. Lines crossed at 20, 20, 30, 10 give value1 20 and
                        // value2 30.
                        if (value1 != end_point.point.Elevation)
                        {
                            if (value1 == float.MaxValue)
                            {
                                value1 = end_point.point.Elevation;
                            }
                            else if (value2 == float.MaxValue)
                            {
                                value2 = end_point.point.Elevation;
                            }
                        }
                        // Once any crossing reports the lower side, the flag stays true for the
                        // rest of this region.
                        if (!is_small_value_region)
                        {
                            is_small_value_region = IsSmallerValueRegion(start_point, end_point);
                        }

                        // 存储技术数据并计算(#)下一点
                        BorderPoint border_point_tmp = end_point.Clone();
                        SubIsoline subisoline = end_point.subisoline;
                        
                        if(subisoline.Count >= 2)
                        {
                            SubIsolineToRegion subisolineToRegion = new SubIsolineToRegion(subisoline);

                            subisolineToRegion.last_point = start_point.ToStdPoint();
                            // The walk enters the subisoline at end_point and leaves at its other
                            // end: if end_point matches the head, the next border point becomes
                            // the tail and the direction is head to tail, and the reverse when it
                            // matches the tail; the direction is stored with the segment.
                            if (subisoline[0].point.Equals(border_point_tmp.point))
                            {
                                border_point_tmp.point = subisoline[subisoline.Count - 1].point.Clone();
                                subisolineToRegion.dir = SubIsolineToRegion.Dir.eHeadToTail;
                            }
                            else if (subisoline[subisoline.Count - 1].point.Equals(border_point_tmp.point))
                            {
                                border_point_tmp.point = subisoline[0].point.Clone();
                                subisolineToRegion.dir = SubIsolineToRegion.Dir.eTailToHead;
                            }

                            subisolineToRegionList.Add(subisolineToRegion);
                        }

                        // 根据配合点寻找下一个搜索节点
                        for (int j = 0; j < border_line_list.Count; ++j)
                        {
                            // The next border line is the one starting where the subisoline meets
                            // the border again, so the region jumps along the isoline to its other
                            // end on the rectangle.
                            BorderLine line_temp = border_line_list[j];
                            if (line_temp.start_point.Equals(border_point_tmp))
                            {
                                line_now = line_temp;
                                start_point = line_now.start_point;
                                end_point = line_now.end_point;
                                break;
                            }
                        }
                    }

                    // 回到起始边线，则停止
                    if (start_point.Equals(line_ori.start_point) && end_point.Equals(line_ori.end_point))
                    {
                        // The walk ends when it is back on the line it started from.
                        break;
                    }
                }while(true);


                float elevation = 0;
                // Fill level: with no crossing line the region takes the lowest level
                // elevation_array[0]; with one level, that level, or the next lower one when the
                // region lies on the lower side; with two or more, the smaller of the first two. A
                // single level 20 on the lower side with levels [10, 20, 30] gives 10.
                if (value1 == float.MaxValue)          // 如果此区域为一片平地
                {
                    elevation = elevation_array[0];
                }
                else if (value2 == float.MaxValue)     // 如果只有一个高度
                {
                    if (is_small_value_region)
                    {
                        elevation = GetSmallerElevation(value1);
                    }
                    else
                    {
                        elevation = value1;
                    }
                }
                else                                   // 如果存在>1个高度
                {
                    elevation = Math.Min(value1, value2);   // 如果此区域即非平地，也非一个批隔离线，则取较小值的隔离线               
                }

                // 添加填充区域
                FillingRegion fillingRegion = new FillingRegion();
                fillingRegion.region_type = FillingRegion.RegionType.eOpen;
                fillingRegion.subisolineToRegionList.AddRange(subisolineToRegionList);

                // The chosen level has to be a key of IsolineHashtable; otherwise an
                // InvalidOperationException stops the search.
                if (IsolineHashtable.ContainsKey(elevation))
                {
                    fillingRegion.isoline = (Isoline)IsolineHashtable[elevation];
                }
                else
                {
                    throw new System.InvalidOperationException("函数：SearchOpenRegions 具体：区域无法找到匹配的等值线");
                }
                open_filling_regions.Add(fillingRegion);
            }

            
        }

        // 查找闭合的区域
        public void SearchClosedRegions()
        {                        
            // Each closed subisoline with at least one point becomes one closed region, whose fill
            // level depends on which side of the line its interior lies.
            closed_filling_regions.Clear();
            foreach (DictionaryEntry entry in IsolineHashtable)
            {
                Isoline isoline = (Isoline)entry.Value;
                for (int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    if (!subisoline.IsClosed) continue;
                    if (subisoline.Count <= 0) continue;

                    // 构建闭合路径
                    System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                    path.StartFigure();
                    path.AddLines(subisoline.ToPointArray(0, subisoline.Count));
                    path.AddLine(subisoline[subisoline.Count - 1].ToStdPoint(), subisoline[0].ToStdPoint());      // 强制添加闭合线
                    SubIsolineToRegion subisolineToRegion = new SubIsolineToRegion(subisoline);
                    path.CloseFigure();

                    // Stays at the line's own level when no candidate vertex lies inside the path.
                    float base_elevation = subisoline[0].point.Elevation;

                    // 根据边相关联的2个三角形，确定三角形的邻近点
                    Geometry.Edge edge = subisoline[0].edge;
                    // Candidates are the distinct grid vertices of the up to two triangles sharing
                    // the first point's edge, which lie around the start of the line; IndexOf
                    // skips vertices equal to one already collected.
                    List<Point> triangle_points = new List<Point>();

                    for (int j = 0; j < 2; ++j) 
                    {
                        int triangle_index = edge.GetTriangle(j);
                        if (triangle_index == -1) 
                        {
                            continue;             // 此边指向一个空三角
                        }

                        Triangle triangle2 = TriangleSearchList[triangle_index];
                        Point point_temp = GridPointList[triangle2.p1].Clone();
                        if (triangle_points.IndexOf(point_temp) == -1)
                        {
                            triangle_points.Add(point_temp);
                        }
                        point_temp = GridPointList[triangle2.p2].Clone();
                        if (triangle_points.IndexOf(point_temp) == -1)
                        {
                            triangle_points.Add(point_temp);
                        }
                        point_temp = GridPointList[triangle2.p3].Clone();
                        if (triangle_points.IndexOf(point_temp) == -1)
                        {
                            triangle_points.Add(point_temp);
                        }
                    }

                    // 以闭合线内部的第一个邻近点确定区域高度
                    for (int j = 0; j < triangle_points.Count; ++j)
                    {
                        Point point = triangle_points[j];
                        if (path.IsVisible(point.ToStdPoint()))  
                        {
                            // The first vertex inside the path decides: lower than the line means
                            // the interior is a low area filled with the next lower level,
                            // otherwise the line's own level is used. With levels [10, 20, 30], a
                            // line at 20 enclosing a vertex at 15 gives 10.
                            if (point.Elevation - subisoline[0].point.Elevation < 0)
                            {
                                base_elevation = GetSmallerElevation(subisoline[0].point.Elevation);
                            }
                            else
                            {
                                base_elevation = subisoline[0].point.Elevation;
                            }
                            break;
                        }
                    }
                    path.Dispose();

                    // 添加填充区域
                    FillingRegion fillingRegion = new FillingRegion();
                    fillingRegion.region_type = FillingRegion.RegionType.eClosed;
                    fillingRegion.subisolineToRegionList.Add(subisolineToRegion);
                    if (IsolineHashtable.ContainsKey(base_elevation))
                    {
                        fillingRegion.isoline = (Isoline)IsolineHashtable[base_elevation];
                    }
                    else
                    {
                        throw new System.InvalidOperationException("函数：SearchOpenRegions 具体：区域无法找到匹配的等值线");
                    }
                    closed_filling_regions.Add(fillingRegion);
                }                
            }
            // Regions are sorted with FillingRegion.XMinValueComparer before drawing uses them.
            closed_filling_regions.Sort(FillingRegion.XMinValueComparer);
        }

        // 寻找充填域相关事务
        public void SearchPathsAndRegions()
        {
            // B0缓冲区，边线生成
            BorderPoint point00 = new BorderPoint(GetLeftTopPoint());
            BorderPoint point10 = new BorderPoint(GetRightTopPoint());
            BorderPoint point11 = new BorderPoint(GetRightBottomPoint());
            BorderPoint point01 = new BorderPoint(GetLeftBottomPoint()); 
            // Needs traced isolines: the point list gathers open-line ends on each side of the
            // grid rectangle, and BorderLineList turns that sorted ring into the border lines
            // SearchOpenRegions walks.
            BorderPointList sorted_bpliststd = CreateSortedBorderPointList(new BorderPoint[] { point00, point10, point11, point01 });
            BorderLineList border_line_list = new BorderLineList(sorted_bpliststd);
            
            // 开环区域搜索    
            SearchOpenRegions(border_line_list);
            // 闭环区域搜索
            SearchClosedRegions();

            // 设置渐变填充色       
            if (elevation_array.Length == 0) return;
            // Colors are assigned by index in elevation_array, so level i gets GradientColorHelper
            // color i; with no levels the regions are still built but no colors are set.
            GradientColorHelper gradientColorHelper = new GradientColorHelper(elevation_array.Length);
            for (int i = 0; i < elevation_array.Length; ++i)
            {               
                Isoline isoline = GetIsoline(elevation_array[i]);
                isoline.SetFillBrushColor(gradientColorHelper.GetColorByIndex(i));          // 等值线记录填充色
            }
        }


        /// <summary>
        /// 添加等值线注释
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public bool AddIsolineNote(PointF p1, PointF p2)
        {
            bool note_added = false;
            foreach (DictionaryEntry entry in IsolineHashtable)
            {
                Isoline isoline = (Isoline)entry.Value;
                for (int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    // The call comes before || so every subisoline gets to add its note; the
                    // result is true if any of them did.
                    note_added = subisoline.AddIsolineNote(p1, p2) || note_added;
                }
            }
            return note_added;
        }

        // 选择Subisoline
        public void SelectSubisoline(SubIsoline subisoline, Graphics graphics, TransformMatrix matrix)
        {
            // Selecting draws the subisoline's reversible outline; when a different one was
            // selected it is unselected first, which draws that one's reversible outline a second
            // time. Selecting the already selected subisoline does nothing.
            if (cur_selected_subisoline == null)
            {
                cur_selected_subisoline = subisoline;
                cur_selected_subisoline.IsSelected = true;
                cur_selected_subisoline.DrawReversibleSubisoline(graphics, matrix);
            }
            else
            {
                if (cur_selected_subisoline != subisoline)
                {
                    UnselectSubisoline(graphics, matrix);
                    cur_selected_subisoline = subisoline;
                    cur_selected_subisoline.IsSelected = true;
                    cur_selected_subisoline.DrawReversibleSubisoline(graphics, matrix);
                }
            }
        }
        
        // 取消选择Subisoline
        public void UnselectSubisoline(Graphics graphics, TransformMatrix matrix)
        {
            // Makes the same DrawReversibleSubisoline call as selection before the flags are
            // cleared, and also clears the selected control point.
            if (cur_selected_subisoline != null)
            {
                cur_selected_subisoline.DrawReversibleSubisoline(graphics, matrix);
                cur_selected_subisoline.IsSelected = false;
                cur_selected_subisoline.cur_selected_controlpoint = null;
                cur_selected_subisoline = null;
            }            
        }

        /// <summary>
        /// 测试鼠标点是否在Subisoline
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        public void PointInSubisoline(PointF point, Graphics graphics, TransformMatrix matrix)
        {
            // Hit test with a 40-wide pen against each subisoline's Path. The break leaves only
            // the current isoline's loop, so a hit in a later isoline in table order replaces an
            // earlier one.
            SubIsoline target_subisoline = null;

            foreach (DictionaryEntry entry in IsolineHashtable)
            {
                Isoline isoline = (Isoline)entry.Value;
                for (int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    using (Pen pen = new Pen(Color.Black, 40.0f))     // 选择区域为40个像素
                    {
                        if (subisoline.Path.IsOutlineVisible(point, pen))
                        {
                            target_subisoline = subisoline;
                            break;
                        }
                    }
                }
            }

            // A miss clears the selection; a hit on the already selected subisoline changes
            // nothing.
            if (target_subisoline == null)
            {
                UnselectSubisoline(graphics, matrix);
            }
            else if (target_subisoline != cur_selected_subisoline)
            {
                SelectSubisoline(target_subisoline, graphics, matrix);
            }
        }

        /// <summary>
        /// 移动控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        public void MoveControlPoint(PointF point, Graphics graphics, TransformMatrix matrix)
        {
            // The selected subisoline does the hit testing and drawing for control points; with no
            // selection these methods do nothing.
            if (cur_selected_subisoline != null)
            {
                cur_selected_subisoline.MoveControlPoint(point, graphics, matrix);
            }
        }

        /// <summary>
        /// 移除控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        public bool RemoveControlPoint(PointF point, Graphics graphics, TransformMatrix matrix)
        {
            // Returns the subisoline's result, or false when nothing is selected.
            if(cur_selected_subisoline != null) 
                return cur_selected_subisoline.RemoveControlPoint(point, graphics, matrix);
            return false;
        }

        /// <summary>
        /// 选择控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        public void SelectControlPoint(PointF point, Graphics graphics, TransformMatrix matrix)
        {
            if (cur_selected_subisoline != null)
            {
                cur_selected_subisoline.SelectControlPoint(point, graphics, matrix);
            }
        }

        // 选择Subisoline
        public void SelectSubisoline(SubIsoline subisoline)
        {
            // Same selection rules as the Graphics overload, but nothing is drawn.
            if (cur_selected_subisoline == null)
            {
                cur_selected_subisoline = subisoline;
                cur_selected_subisoline.IsSelected = true;
            }
            else
            {
                if (cur_selected_subisoline != subisoline)
                {
                    UnselectSubisoline();
                    cur_selected_subisoline = subisoline;
                    cur_selected_subisoline.IsSelected = true;
                }
            }
        }

        // 取消选择Subisoline
        public void UnselectSubisoline()
        {
            // Clears only the selected flag and the field, unlike the Graphics overload, which
            // also clears the selected control point.
            if (cur_selected_subisoline != null)
            {
                cur_selected_subisoline.IsSelected = false;
                cur_selected_subisoline = null;
            }
        }

        /// <summary>
        /// 测试鼠标点是否在Subisoline
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        public bool PointInSubisoline(PointF point)
        {
            // Same hit test and selection change as the Graphics overload without drawing; it
            // returns true whether or not anything was hit.
            SubIsoline target_subisoline = null;

            foreach (DictionaryEntry entry in IsolineHashtable)
            {
                Isoline isoline = (Isoline)entry.Value;
                for (int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    using (Pen pen = new Pen(Color.Black, 40.0f))     // 选择区域为40个像素
                    {
                        if (subisoline.Path.IsOutlineVisible(point, pen))
                        {
                            target_subisoline = subisoline;
                            break;
                        }
                    }
                }
            }

            if (target_subisoline == null)
            {
                UnselectSubisoline();
            }
            else if (target_subisoline != cur_selected_subisoline)
            {
                SelectSubisoline(target_subisoline);
            }
            return true;
        }

        /// <summary>
        /// 选择控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        public void SelectControlPoint(PointF point, TransformMatrix matrix)
        {
            // Forwards to the selected subisoline without a Graphics, so no drawing is requested
            // here.
            if (cur_selected_subisoline != null)
            {
                cur_selected_subisoline.SelectControlPoint(point, matrix);
            }
        }

        /// <summary>
        /// 移动控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        public bool MoveControlPoint(PointF point, TransformMatrix matrix)
        {
            // Returns the subisoline's result, or false when nothing is selected.
            if (cur_selected_subisoline != null)
            {
                return cur_selected_subisoline.MoveControlPoint(point, matrix);
            }
            return false;
        }

        /// <summary>
        /// 控制点的简化
        /// </summary>
        /// <param name="factor"></param>
        public void ReduceControlPoint(int factor)
        {
            // Smoothing is switched on for all current subisolines first, then each Isoline
            // reduces its control points by factor.
            IsSmoothing = true;
            foreach (DictionaryEntry entry in IsolineHashtable)
            {
                Isoline isoline = (Isoline)entry.Value;
                isoline.ReduceControlPoint(factor);
            }
        }
    }
}
