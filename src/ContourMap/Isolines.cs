/*
 * Turns a table of scattered sample points into filled contour bands and contour lines, and lets a
 * user edit them. Update runs the work in stages gated by change flags. A new sampling or fault
 * table triggers gridding: Kriging, or a curvature spline in tension when faults exist. Each level
 * is then traced as subisolines across the grid's triangles, the subisoline ends are inserted into
 * search lines along the grid rectangle and the faults, and walks along those lines close the
 * outlines of the filling regions. Grid edges and triangles live in GriddingGeometrization and
 * carry Searched flags that tracing resets and sets per level, while search points carry their own
 * searched flags for the region walk. Draw calls Update before painting, and the mouse handlers
 * edit either link notes or control points of the selected subisoline, depending on
 * IsEditLinkNote.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using Utilities.Geometry;
using Utilities.Transform;
using Utilities.Time;
using Utilities.Log;
using System.ComponentModel;

namespace ContourMap
{
    /// <summary>
    /// The class is serializable, but the fields marked NonSerialized hold working state that
    /// tracing and region search rebuild: virtual edges, border and search lines, and the two
    /// current selections. VirtualEdgeSearchList creates its list on first use, so a null field
    /// after construction or deserialization is replaced. ExpandableObjectConverter lets a property
    /// grid expand the instance's public members.
    /// </summary>
    [Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))] 
	public class Isolines : Utilities.Dispose.ResourceDispose
    {
        /// <summary>
        /// Edges of the triangulated grid, owned by GriddingGeometrization; null until
        /// ExecuteGridding or Import sets that object. Triangle.GetEdge returns indices into this
        /// list, and each Edge keeps a Searched flag that TraceOneIsoline resets and then sets as
        /// it walks one level.
        /// </summary>
        public List<Edge> EdgeSearchList
        {
            get
            {
                if (GriddingGeometrization != null)
                {
                    return GriddingGeometrization.EdgeSearchList;
                }
                return null;
            }
        }

        /// <summary>
        /// Lazily creates the list because virtual_edge_search_list starts null in the constructor
        /// and is not serialized; Clear and TraceOneIsoline go through this property so they get a
        /// list either way. Entries are fault-side copies of real edges, told apart from each other
        /// by OwnerGridPoint.
        /// </summary>
        protected List<Edge> VirtualEdgeSearchList
        {
            get
            {
                if (virtual_edge_search_list == null)
                {
                    virtual_edge_search_list = new List<Edge>( );
                }
                return virtual_edge_search_list;
            }
        }

        /// <summary>
        /// Triangles of the grid, indexed by the values Edge.GetTriangle returns. A -1 from
        /// GetTriangle means there is no triangle on that side, and callers check for it before
        /// indexing here.
        /// </summary>
        public List<Triangle> TriangleSearchList
        {
            get
            {
                if (GriddingGeometrization != null)
                {
                    return GriddingGeometrization.TriangleSearchList;
                }
                return null;
            }
        }

		/// <summary>
		/// Keys are boxed doubles, so a lookup finds an isoline only for an elevation exactly equal
		/// to the stored one; callers pass level.Elevation or a subisoline's Elevation for that
		/// reason. GetIsoline adds an empty entry when one is missing.
		/// </summary>
		public Hashtable	        IsolineHashtable;	//按高程索引的等值线表	
        /// <summary>
        /// Regions whose outline runs partly along border or fault search lines, built by
        /// SearchOpenRegions; closed_filling_regions holds one region per closed subisoline.
        /// DrawIsolines fills the open list first.
        /// </summary>
        private FillingRegionList   open_filling_regions;
        private FillingRegionList   closed_filling_regions;
			
		/// <summary>
		/// 设定高程参数
		/// </summary>
		public Levels				levels;

        /// <summary>
		/// 平滑状态和参数
		/// </summary>
		public Smoothing			smoothing;

		/// <summary>
		/// Update sets the auto_link_note_changed flag after retracing when notes are visible, then
		/// calls AutoGetLinkNotes so the labels follow the new subisolines.
		/// </summary>
		public LinkNotes			link_notes;				//注记对象
		
		/// <summary>
		/// 格网参数
		/// </summary>
		public GridGeometrization	GriddingGeometrization;

		/// <summary>
		/// 散点数据列表
		/// </summary>
		public SamplingData			sampling_data;

        /// <summary>
        /// 断层线
        /// </summary>
        private FaultLines			faultlines;

        /// <summary>
        /// 边界线
        /// </summary>
        private Boundary            boundary = new Boundary();

        /// <summary>
        /// Virtual edges met while tracing across faults. Each is registered once per pair of end
        /// points and OwnerGridPoint; finding a registered one that is already Searched closes the
        /// current subisoline.
        /// </summary>
        [NonSerialized]
        protected List<Edge>        virtual_edge_search_list;

        /// <summary>
        /// 边界线和搜索线
        /// </summary>
        [NonSerialized]
        private BorderLines         borderlines;
        /// <summary>
        /// Walkable outline lines: the border lines from CreateBorderLines plus the fault lines.
        /// PrepareSearchPoints fills them with subisoline end points and SearchOpenRegions walks
        /// them. InitializeSearchLines rebuilds them before each tracing pass.
        /// </summary>
        [NonSerialized]
        private SearchLines         searchlines;

        /// <summary>
        /// Set and cleared through SelectSubisoline and UnselectSubisoline, which also keep the
        /// subisoline's IsSelected flag in step. The mouse handlers edit control points of this
        /// subisoline only.
        /// </summary>
        [NonSerialized]
        public SubIsoline           cur_selected_subisoline = null;
        /// <summary>
        /// Read by DrawIsolines: IsFilled paints the filling regions and IsDrawLine draws each
        /// subisoline. Clear resets both to true.
        /// </summary>
        public bool					IsFilled = true;
		public bool					IsDrawLine = true;
        /// <summary>
        /// Draw clips to the boundary only when this is true and the loaded boundary has points.
        /// With no boundary table the map is drawn unclipped.
        /// </summary>
        public bool                 IsUseBoundary = true;
        /// <summary>
        /// Fault lines are drawn only when this is set and gridding found at least one fault,
        /// because ExecuteGridding sets faultlines to null otherwise.
        /// </summary>
        public bool                 IsDrawFaultLines = false;
        public bool                 IsDrawSamplingPoint = false;
        [NonSerialized]
        public LinkNote             cur_selected_link_note = null	;


        /// <summary>
        /// Input tables. Their setters raise the matching *_update flags and Update consumes them:
        /// a sampling or fault change regrids everything, while a boundary change only reloads the
        /// clip boundary.
        /// </summary>
        protected DataTable			sampling_datatable;
        protected DataTable			fault_datatable;
        protected DataTable         boundary_datatable;

        /// <summary>
        /// Sentinels: MaxValue and MinValue mean the length has not been computed yet. Whichever
        /// length getter runs first fills both fields in one scan.
        /// </summary>
        protected double            all_subisolines_min_length = double.MaxValue;
        protected double            all_subisolines_max_length = double.MinValue;
        public bool					use_gdi_draw = false;
		/// <summary>
		/// Chooses what the mouse handlers edit: link notes when true, control points of the
		/// selected subisoline when false.
		/// </summary>
		protected bool				is_edit_link_note = false;
		protected bool				sampling_datatable_update = false;
		protected bool				fault_datatable_update = false;
		protected bool				boundary_datatable_update = false;
        [NonSerialized]
        private bool                disposed2 = false;

        public bool IsSelectedSubisoline
        {
            get
            {
                return cur_selected_subisoline != null;
            }
        }

        public bool IsSelectedLinkNote
        {
            get
            {
                return cur_selected_link_note != null;
            }
        }

		/// <summary>
		/// Scans every subisoline of every isoline while the field still holds the MaxValue
		/// sentinel. For lengths 3, 7 and 5 it stores 3 here and 7 in the max field. With no
		/// subisolines nothing changes, so the sentinel is returned and the scan repeats on the
		/// next call.
		/// </summary>
		public double AllSubisolinesMinLength
		{
			get
			{
				if (all_subisolines_min_length == double.MaxValue)
				{
					foreach (DictionaryEntry item in IsolineHashtable)
					{
						Isoline isoline = (Isoline)item.Value;
						for (int i = 0; i < isoline.GetSubIsolineCount();i ++)
						{
							SubIsoline subisoline  = isoline.GetSubIsoline(i);
							if (all_subisolines_min_length > subisoline.Length)
							{
								all_subisolines_min_length = subisoline.Length;
							}
							if (all_subisolines_max_length < subisoline.Length)
							{
								all_subisolines_max_length = subisoline.Length;
							}
						}
					}
				}
				return all_subisolines_min_length;
			}
		}

		/// <summary>
		/// Same scan as AllSubisolinesMinLength, keyed on the MinValue sentinel; with an empty
		/// table it returns double.MinValue.
		/// </summary>
		public double AllSubisolinesMaxLength
		{
			get
			{
				if (all_subisolines_max_length == double.MinValue)
				{
					foreach (DictionaryEntry item in IsolineHashtable)
					{
						Isoline isoline = (Isoline)item.Value;
						for (int i = 0; i < isoline.GetSubIsolineCount(); i ++)
						{
							SubIsoline subisoline  = isoline.GetSubIsoline(i);
							if (all_subisolines_min_length > subisoline.Length)
							{
								all_subisolines_min_length = subisoline.Length;
							}
							if (all_subisolines_max_length < subisoline.Length)
							{
								all_subisolines_max_length = subisoline.Length;
							}
						}
					}
				}
				return all_subisolines_max_length;
			}
		}

		public bool IsEditLinkNote
		{
			get
			{
				return is_edit_link_note;
			}
			set
			{
				is_edit_link_note = value;
			}
		}

		/// <summary>
		/// Half the finer grid spacing: XInterval 10 and YInterval 4 give 2. It reads
		/// GriddingGeometrization, so it needs gridding or Import first.
		/// </summary>
		public double RelativeDistancePrecision
		{
			get
			{
				return Math.Min(GriddingGeometrization.XInterval, GriddingGeometrization.YInterval) * 0.5;
			}
		}

        public DataTable SamplingDataTable
		{
			get
			{
				return sampling_datatable;
			}
			set
			{
				// The flag is cleared before the check, so assigning null or the table already
				// held leaves the data unchanged and also drops a pending update. Only a
				// different, non-null table makes the next Update regrid.
				sampling_datatable_update = false;
				if (value != null && sampling_datatable != value)
				{
					sampling_datatable = value;
					sampling_datatable_update = true;
				}
			}
		}

        public DataTable FaultDataTable
		{
			get
			{
				return fault_datatable;
			}
			set
            {
                // Unlike the sampling setter, this one accepts null, and null counts as a change
                // when a table was held, so removing the faults also triggers a regrid. Assigning
                // the same table clears the flag.
                fault_datatable_update = false;
                if (fault_datatable != value)
                {
                    fault_datatable = value;
                    fault_datatable_update = true;
                }
			}
		}

        public DataTable BoundaryDataTable
		{
			get
			{
				return boundary_datatable;
			}
			set
			{
                // Every assignment, even of the same table or of null, marks the boundary for
                // reloading in the next Update.
                boundary_datatable_update = false;
				boundary_datatable = value;
				boundary_datatable_update = true;
			}
		}

		/// <summary>
		/// Creates the level, note and smoothing helpers with a back reference to this instance.
		/// Grid, samples and faults stay null, so a sampling table must be assigned, or Import
		/// called, before the first Update or Draw, which read GriddingGeometrization.
		/// </summary>
		public Isolines()
		{
			levels			= new Levels(this);
			link_notes		= new LinkNotes(this);
			smoothing		= new Smoothing(this);
			IsolineHashtable		= new Hashtable();
			open_filling_regions	= new FillingRegionList();
			closed_filling_regions	= new FillingRegionList();
			IsFilled		= true;
			IsDrawLine		= true;
			sampling_data						= null;
			GriddingGeometrization				= null;
			virtual_edge_search_list			= null;
            faultlines                          = null;
            borderlines                         = null;
            searchlines                         = null;
			cur_selected_subisoline				= null;
		}

		/// <summary>
		/// Drops all computed data and releases the sub-objects, leaving them null. Later steps
		/// such as Update and ExecuteGridding rebuild them.
		/// </summary>
		private void Clear()
		{
			// The level, note and smoothing helpers are emptied in place rather than replaced, so
			// they keep the reference to this instance they were built with.
			levels.Clear();
			link_notes.Clear();
			smoothing.Clear();
			IsolineHashtable.Clear();
			open_filling_regions.Clear();
			closed_filling_regions.Clear();
			IsFilled		= true;
			IsDrawLine		= true;
			// Goes through the property rather than the field, so a null list is created instead
			// of stopping the clear.
			VirtualEdgeSearchList.Clear();
			if (sampling_data != null)
			{
				sampling_data.Clear();
				sampling_data = null;
			}
            if (faultlines != null)
            {
                faultlines.Clear();
                faultlines = null;
            }
			if (borderlines != null)
            {
                borderlines.Clear();
                borderlines = null;
            }
			if (searchlines != null)
			{
				searchlines.Clear();
				searchlines = null;
			}
			if (GriddingGeometrization != null)
			{
				GriddingGeometrization.Clear();
				GriddingGeometrization = null;
			}
			cur_selected_subisoline = null;
		}

		private void ClearTemporaryMemory()
		{
			virtual_edge_search_list.Clear();
			borderlines.Clear();
			searchlines.Clear();
			GriddingGeometrization.ClearTemporaryMemory();
		}

		/// <summary>
		/// Public entry that Draw calls before every paint; it runs only the stages whose change
		/// flags are set.
		/// </summary>
		public void Update()
		{
			Update(true);
		}
        /// <summary>
        /// The stages run in a fixed order, each feeding the next: boundary reload; regridding on
        /// new samples or faults; level generation and colors; tracing and region search; pens and
        /// brushes; automatic notes; and smoothing. The two local flags carry the need to retrace
        /// and to resmooth from the early stages to the later ones.
        /// </summary>
        private void Update(bool other)
        {
            //核查各数据参数的修改情况
            bool pathsStatusChanged			= false;
            bool isolineStatusChanged		= false;

            // Independent of the grid: a new boundary only changes clipping in Draw and does not
            // set either local flag.
            if (boundary_datatable_update)
            {
                boundary.Load(boundary_datatable);
                boundary_datatable_update = false;
            }

            //散点数据加载并格网化
            if (sampling_datatable_update || fault_datatable_update)
            {
                // Clear drops the previous grid, samples, faults and levels before gridding anew.
                // The update flags are reset only after ExecuteGridding returns, so if it throws
                // they stay set and the next Update tries again.
                Clear();
                ExecuteGridding();
                //高程更新标志
                pathsStatusChanged = true;
                isolineStatusChanged = true;
                sampling_datatable_update = fault_datatable_update = false;
            }
            
            //高程更新
            if (levels.Count == 0)
            {
                levels.AutoGetLevels();
                levels.levels_array_changed = true;
            }
            // Set when levels are edited; it retraces isolines on the existing grid without
            // regridding.
            if (levels.levels_array_changed)
            {
                levels.UpdateColors();
                pathsStatusChanged = true;
                isolineStatusChanged = true;
                levels.levels_array_changed = false;
            }

            //等值线计算
            if (pathsStatusChanged)
            {
                // Grid geometry exists but holds no values, so the data is gridded again before
                // tracing. Tracing must come before the region search, because the search inserts
                // subisoline end points into the search lines.
                if (GriddingGeometrization.GridDataList == null)
                {
                    ExecuteGridding();
                }
                // Old notes belong to subisolines that are about to be replaced, so visible notes
                // are regenerated after tracing.
                if (link_notes.IsLinkNoteVisible)
                {
                    link_notes.auto_link_note_changed = true;
                }

                //路径搜索
                TraceAllIsoline();

                //路径及区域搜索
                SearchPathsAndRegions();
            }

            //平滑处理
            if (isolineStatusChanged)
            {
                // Newly traced subisolines carry no smoothing, so smoothing is reapplied whenever
                // isolines were retraced or the levels changed.
                smoothing.smoothing_changed = true;
                isolineStatusChanged = false;
            }
            // Pen or brush edits are copied to the matching isolines without retracing. GetIsoline
            // adds an empty table entry for a level that traced nothing.
            if (levels.levels_pen_changed || levels.levels_brush_changed)
            {
                for (int i = 0; i < levels.Count; i++)
                {
                    Level level = levels[i];
                    Isoline isoline = GetIsoline(level.Elevation);
                    if (isoline != null)
                    {
                        isoline.brush = level.Brush;
                        isoline.pen = level.Pen;
                    }
                }
                levels.levels_brush_changed = levels.levels_pen_changed = false;
            }

            //自动注记点
            if (link_notes.auto_link_note_changed)
            {
                // Runs before the smoothing step of the same call, on the traced point lists.
                AutoGetLinkNotes();
                link_notes.auto_link_note_changed = false;
            }

            //拟合
            if (smoothing.smoothing_changed)
            {
                // Three modes. Mean-value smoothing recomputes each subisoline's points with the
                // chosen degree. B-spline only stores ReduceFactor on each subisoline. Any other
                // mode restores the traced points and marks each subisoline invalidated.
                if (smoothing.SmoothingWay == Smoothing.eSmoothingWay.eMeanValue)
                {
                    foreach (DictionaryEntry item in IsolineHashtable)
                    {
                        Isoline isoline = (Isoline)item.Value;
                        for (int i = 0; i < isoline.GetSubIsolineCount(); i++)
                        {
                            SubIsoline subIsoLine = isoline.GetSubIsoline(i);
                            subIsoLine.MeanValueSmoothing(smoothing.MeanValueSmoothingDegree);
                        }
                    }
                }
                else if (smoothing.SmoothingWay == Smoothing.eSmoothingWay.eBspline)
                {
                    foreach (DictionaryEntry item in IsolineHashtable)
                    {
                        Isoline isoline = (Isoline)item.Value;
                        for (int i = 0; i < isoline.GetSubIsolineCount(); i++)
                        {
                            SubIsoline subIsoLine = isoline.GetSubIsoline(i);
                            subIsoLine.ReduceFactor = smoothing.ReduceFactor;
                        }
                    }
                }
                else
                {
                    foreach (DictionaryEntry item in IsolineHashtable)
                    {
                        Isoline isoline = (Isoline)item.Value;
                        for (int i = 0; i < isoline.GetSubIsolineCount(); i++)
                        {
                            SubIsoline subIsoLine = isoline.GetSubIsoline(i);
                            subIsoLine.Restore();
                            subIsoLine.invalidate = true;
                        }
                    }
                }
                smoothing.smoothing_changed = false;
            }
        }

        /// <summary>
        /// Without fault lines the samples are gridded by Kriging. With fault lines, the curvature
        /// spline in tension is used, and it receives the faults. CreateBorderLines runs before Start
        /// because it reads the corners of the grid geometry just taken from the gridder.
        /// </summary>
        private void ExecuteGridding()
        {
            // faultlines is reused and reloaded from FaultDataTable. When the table yields no
            // faults the field is set to null, which selects Kriging here and leaves
            // InitializeSearchLines and Draw with no faults.
            if (faultlines == null)
            {
                faultlines = new FaultLines(this);
            }
            faultlines.Clear();
            faultlines.Load(FaultDataTable);
            if (faultlines.Count == 0)
            {
                faultlines = null;
            }
            if (faultlines == null)
            {
                Kriging kriging = new Kriging(SamplingDataTable);
                // Both gridders expose their sampling data and grid geometry before Start. This
                // instance keeps those same objects, so Start fills the geometry that tracing
                // later reads.
                this.sampling_data = kriging.sampling_data;
                this.GriddingGeometrization = kriging.grid_geometrization;
                CreateBorderLines();
                kriging.Start();
            }
            else
            {
                CurvatureSplineInTension curvatureSplineInTension = new CurvatureSplineInTension(SamplingDataTable, faultlines);
                this.sampling_data = curvatureSplineInTension.sampling_data;
                this.GriddingGeometrization = curvatureSplineInTension.grid_geometrization;
                CreateBorderLines();
                curvatureSplineInTension.Start();
            }
        }

        /// <summary>
        /// Rebuilds the search lines from the border lines and the current faults. borderlines must
        /// already exist, since ExecuteGridding or Import creates them, while faultlines may be
        /// null when there are no faults.
        /// </summary>
        private void InitializeSearchLines()
        {
            if (searchlines == null)
            {
                searchlines = new SearchLines();
            }
            searchlines.Clear();
            searchlines.InitializeBorderLines(borderlines);
            searchlines.InitializeFaultLines(faultlines);
        }

        private void CreateBorderLines()
        {
            // Four two-point border lines run around the grid rectangle through corners 0, 3, 2, 1
            // and back to 0: left-top, right-top, right-bottom, left-bottom by the corner getters
            // below. Each line starts at the corner where the previous one ends, so consecutive
            // lines share a corner.
            borderlines = new BorderLines(GriddingGeometrization);
            BorderLine2 borderline = new BorderLine2();
            borderline.Add(GriddingGeometrization.GetRectangleBorderPoint(0));
            borderline.Add(GriddingGeometrization.GetRectangleBorderPoint(3));
            borderlines.Add(borderline);

            borderline = new BorderLine2();
            borderline.Add(GriddingGeometrization.GetRectangleBorderPoint(3));
            borderline.Add(GriddingGeometrization.GetRectangleBorderPoint(2));
            borderlines.Add(borderline);

            borderline = new BorderLine2();
            borderline.Add(GriddingGeometrization.GetRectangleBorderPoint(2));
            borderline.Add(GriddingGeometrization.GetRectangleBorderPoint(1));
            borderlines.Add(borderline);

            borderline = new BorderLine2();
            borderline.Add(GriddingGeometrization.GetRectangleBorderPoint(1));
            borderline.Add(GriddingGeometrization.GetRectangleBorderPoint(0));
            borderlines.Add(borderline);
        }

        /// <summary>
        /// Maps two adjacent grid nodes, given as row i and column j, to the index of the edge
        /// between them in EdgeSearchList, or to -1 when no edge joins them. Once the pair is
        /// ordered, only three steps are edges: next row, next row and next column together (the
        /// diagonal), and next column.
        /// </summary>
        private int GridPointIndexToEdgeIndex(int i1, int j1, int i2, int j2)
        {
            int index = -1;
            // Swaps the nodes so that (i1, j1) has the smaller indices. For the anti-diagonal pair
            // (0,1)-(1,0), either order leaves one negative step, so it matches no pattern and
            // returns -1; only the (i, j)-(i+1, j+1) diagonal is an edge.
            if (!((i2 - i1 >= 0) && (j2 - j1 >= 0)))
            {
                int i = i1;
                int j = j1;
                i1 = i2;
                j1 = j2;
                i2 = i;
                j2 = j;
            }
            if (((i1 == (i2 - 1)) && (j1 == j2)) || ((i1 == (i2 - 1)) && (j1 == (j2 - 1))) || ((i1 == i2) && (j1 == (j2 - 1))))
            {
                int rows = GriddingGeometrization.LineCount;
                int cols = GriddingGeometrization.ColumnCount;
                // Edges per row: three for each node before the last column (next row, diagonal,
                // next column, at offsets 0, 1 and 2), plus one next-row edge for the last column.
                // With 3 rows and 4 columns the count is 10: (1,2)-(2,3) gives 10 + 6 + 1 = 17,
                // and (0,3)-(1,3) gives 9.
                int count = ((cols - 1) * 3) + 1;
                if ((i1 != (rows - 1)) && (j1 != (cols - 1)))
                {
                    if ((i1 == (i2 - 1)) && (j1 == j2))
                    {
                        index = (i1 * count) + (j1 * 3);
                    }
                    else if ((i1 == (i2 - 1)) && (j1 == (j2 - 1)))
                    {
                        index = (i1 * count) + (j1 * 3) + 1;
                    }
                    else if ((i1 == i2) && (j1 == (j2 - 1)))
                    {
                        index = (i1 * count) + (j1 * 3) + 2;
                    }
                }
                else if (!((j1 == (cols - 1)) && (i1 == (rows - 1))))
                {
                    // A last-column node owns only its next-row edge, at offset j1*3.
                    if (j1 == (cols - 1))
                    {
                        if ((i1 == (i2 - 1)) && (j1 == j2))
                        {
                            index = (i1 * count) + (j1 * 3);
                        }
                    }
                    else if (i1 == (rows - 1))
                    {
                        // The last row holds only next-column edges, packed one per node, so the
                        // offset is j1 rather than j1*3. With a count of 10, (2,1)-(2,2) is 20 + 1
                        // = 21.
                        if ((i1 == i2) && (j1 == (j2 - 1)))
                        {
                            index = (i1 * count) + j1;
                        }
                    }
                }
            }
            return index;
        }

        private Edge GetEdgeByTwoGridPoint(int i1, int j1, int i2, int j2)
        {
            int index = this.GridPointIndexToEdgeIndex(i1, j1, i2, j2);
            if (index != -1)
            {
                return EdgeSearchList[index];
            }
            return null;
        }

        private Point GetGridPoint(int i, int j)
        {
            return GriddingGeometrization.GetGridPoint(i, j);
        }

        /// <summary>
        /// Corner indices used throughout: 0 is left-top, 3 right-top, 1 left-bottom and 2
        /// right-bottom.
        /// </summary>
        private Point GetLeftTopPoint()
        {
            return GriddingGeometrization.GetRectangleBorderPoint(0);
        }

        private Point GetRightTopPoint()
        {
            return GriddingGeometrization.GetRectangleBorderPoint(3);
        }

        private Point GetLeftBottomPoint()
        {
            return GriddingGeometrization.GetRectangleBorderPoint(1);
        }

        private Point GetRightBottomPoint()
        {
            return GriddingGeometrization.GetRectangleBorderPoint(2);
        }

        /// <summary>
        /// Rectangle spanned by the left-top and right-bottom corners; its width and height are the
        /// coordinate differences between those two points.
        /// </summary>
        public RectangleF GetRectangle()
        {
            Point leftTop = GetLeftTopPoint( );
            Point rightBottom = GetRightBottomPoint( );
            return new RectangleF( (float)leftTop.X, (float)leftTop.Y , (float)rightBottom.X - (float)leftTop.X, (float)rightBottom.Y - (float)leftTop.Y );
        }

        #region 路径搜索
        /// <summary>
        /// Search lines are reset here because PrepareSearchPoints later inserts the new subisoline
        /// end points into them. The table is emptied, each level is traced in turn, and the
        /// elapsed time is logged under the method name.
        /// </summary>
        private void TraceAllIsoline()
        {
            int timerIndex = Timer.Instance.Add();
            InitializeSearchLines();
            IsolineHashtable.Clear();
            for (int i=0; i < levels.Count; ++i)
            {
                Level level = levels[i];
                TraceOneIsoline(level);
            }

            Logger.Instance.PrintLine("TraceAllIsoline",Timer.Instance.Elapse(timerIndex));
        }

        private void TraceOneIsoline(Level level)
        {
            //本函数根据等值线配置和高程数据格网迹等值线跟踪
            //首先，对边EdgeSearchList[i]进行编号，遍历边，找到所有与当前等值面相交的边，对每一条相交的边搜索等值线
            int i = 0;
            // Searched flags stay on the shared edges from the previous level. Both real and
            // virtual edges are reset so every edge can be crossed again at this elevation.
            Edge edge = null;

            //重置EdgeSearchList
            for (i=0; i < EdgeSearchList.Count; ++i)
            {
                edge = EdgeSearchList[i];
                edge.Searched = false;
            }

            for (i = 0; i < VirtualEdgeSearchList.Count; ++i)
            {
                edge = VirtualEdgeSearchList[i];
                edge.Searched = false;
            }

            //搜索等值线
            for (i = 0; i < EdgeSearchList.Count; ++i)
            {
                edge = EdgeSearchList[i];
                // A subisoline is seeded from each crossed edge that no earlier trace at this
                // level has consumed; fault edges are excluded as seeds. Tracing marks every edge
                // it passes, so a line crossing many edges is started from only one of them.
                if (!edge.Searched && IsCrossEdge(level.Elevation, edge) && !edge.IsFault())
                {
                    SubIsoline subisoline = new SubIsoline( );
                    bool rslt = TraceIsolinePoint( level.Elevation, edge, subisoline );
                    // Only traces that ended properly in both directions are kept. A failed trace
                    // is dropped, but the edges it marked stay Searched and are not reseeded at
                    // this level.
                    if( rslt )
                    {
                        Isoline isoline;
                        // The first kept subisoline of a level creates its Isoline and links it to
                        // the level; later subisolines are appended to that Isoline.
                        if( !IsolineHashtable.ContainsKey( level.Elevation ) )
                        {
                            isoline = new Isoline( this, level.Elevation );
                            subisoline.isoline = isoline;
                            isoline.AddSubIsoline( subisoline );
                            IsolineHashtable.Add( level.Elevation, isoline );
                            level.isoline = isoline;
                        }
                        else
                        {
                            isoline = (Isoline)IsolineHashtable[level.Elevation];
                            subisoline.isoline = isoline;
                            isoline.AddSubIsoline( subisoline );
                        }	
                    }
                }
            }
        }    

        /// <summary>
        /// Walks one direction of a subisoline triangle by triangle. In the current triangle it
        /// tests the two edges other than the entry edge, using virtual points when a fault splits
        /// the values. On the first crossed edge it appends (direction 0) or prepends (direction 1)
        /// the interpolated point, marks the edge, and moves into the triangle on the other side.
        /// It returns true when the walk leaves the grid, comes back to an edge already searched (a
        /// closed line), or stops on a fault. It returns false when a triangle offers no crossed
        /// edge.
        /// </summary>
        private bool TraceIsolinePointFromEdge(double elevation, Edge edge_original, int triangle_index, int direction, SubIsoline subisoline, IsolinePoint last_isolinepoint)
        {
            Edge cur_edge = edge_original;
            int cur_triangle_index = triangle_index;
            bool foundclosedisoline_flag = false;
            bool foundedge_flag = true;
            while (!foundclosedisoline_flag && foundedge_flag)
            {
                foundedge_flag = false;
                // No triangle on this side: the line has left the grid, and this direction ends as
                // a success.
                if (cur_triangle_index == -1)
                {
                    foundclosedisoline_flag = true;
                    break;
                }
                Triangle cur_triangle = TriangleSearchList[cur_triangle_index];
                for (int i = 0; i < 3; ++i)
                {
                    int edge_index = cur_triangle.GetEdge(i);
                    if (edge_index == -1)
                    {
                        continue;
                    }
                    Edge edge = EdgeSearchList[edge_index];
                    // Skips the edge the line just came through; one of the other two edges must
                    // carry the line onward.
                    if (edge.Equals(cur_edge))
                    {
                        continue;
                    }

                    //处理断层相交（如果断层线有交点）
                    GridPoint last_grid_point = null;
                    // Picks the grid point whose fault-side view decides which vertex values
                    // apply. After a point on a fault edge it is the grid point stored on that
                    // point; otherwise it is the vertex index that Edge.PointOfIntersect yields
                    // for the entry edge and this candidate. If none is found, the candidate is
                    // skipped.
                    if (last_isolinepoint.OwnerEdge != null)
                    {
                        if (last_isolinepoint.OwnerEdge.IsFault())
                        {
                            last_grid_point = last_isolinepoint.OwnerGridPoint;
                        }
                        else
                        {
                            int index = Edge.PointOfIntersect(cur_edge, edge);
                            last_grid_point = GriddingGeometrization.GetGridPoint(index);
                        }
                    }
                    if (last_grid_point == null)
                    {
                        continue;
                    }

                    //处理虚边部分（虚拟点应该仅应用于虚拟边的处理中，它不应该出现在正常的格网点表中）
                    GridPoint grid_p1 = GriddingGeometrization.GetGridPoint(edge.p1);
                    GridPoint grid_p2 = GriddingGeometrization.GetGridPoint(edge.p2);
                    Point p1 = null;
                    Point p2 = null;
                    // A grid point may hold virtual counterparts of other nodes, looked up by
                    // their ii/jj indices. These stand for how those nodes look from its side of a
                    // fault. When found they replace the real end points in the crossing test and
                    // the interpolation, so one real edge can be crossed from one side and not
                    // from the other.
                    VirtualPoint virtual_p1 = last_grid_point.GetVirtualPointByIndex(grid_p1.ii, grid_p1.jj);
                    p1 = virtual_p1 == null ? grid_p1 : virtual_p1;
                    VirtualPoint virtual_p2 = last_grid_point.GetVirtualPointByIndex(grid_p2.ii, grid_p2.jj);
                    p2 = virtual_p2 == null ? grid_p2 : virtual_p2;
                    if (IsCrossEdge(elevation, p1, p2))
                    {
                        if (virtual_p1 != null || virtual_p2 != null)
                        {
                            // A virtual edge is identified by its end points plus OwnerGridPoint.
                            // The first visit registers it as searched; meeting an already
                            // searched one means the line has come round, so the subisoline is
                            // marked closed.
                            Edge cur_virtualedge = new Edge(edge.p1, edge.p2, Edge.TYPE.virtualedge);
                            cur_virtualedge.OwnerGridPoint = last_grid_point;
                            Edge find_virtualedge = null;
                            for( int index = 0; index < VirtualEdgeSearchList.Count; ++index )
                            {
                                Edge virtualedge = VirtualEdgeSearchList[ index ];
                                if( virtualedge.Equals( cur_virtualedge ) && virtualedge.OwnerGridPoint == cur_virtualedge.OwnerGridPoint )
                                {
                                    find_virtualedge = virtualedge;
                                    break;
                                }
                            }
                            if( find_virtualedge == null)
                            {
                                VirtualEdgeSearchList.Add(cur_virtualedge);
                                cur_virtualedge.Searched = true;
                            }
                            else
                            {
                                if( find_virtualedge.Searched)
                                {
                                    cur_edge = edge;
                                    subisoline.IsClosed = true;
                                    foundclosedisoline_flag = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A real edge already used at this level: the subisoline is marked
                            // closed and this direction ends.
                            if( edge.Searched)
                            {
                                cur_edge = edge;
                                subisoline.IsClosed = true;
                                foundclosedisoline_flag = true;
                                break;
                            }
                        }

                        Point ppp = IsolinePoint_LineInterpolate(elevation, p1, p2);
                        IsolinePoint isoline_p = new IsolinePoint(elevation, ppp);
                        isoline_p.subisoline = subisoline;
                        List<FaultLine> intersection_faultlines;
                        List<int> points_index;
                        // If the step from the previous point to the new one crosses a fault, the
                        // line stops at the crossing nearest the previous point: with crossings 3
                        // and 1.5 away, the 1.5 one is used. The stored point keeps its fault line
                        // and segment index but no OwnerEdge, which is how PrepareSearchPoints
                        // later recognizes a fault end.
                        if (this.GriddingGeometrization.GetIntersectionFaultLine(last_isolinepoint.point, isoline_p.point, last_grid_point, out intersection_faultlines, out points_index))
                        {
                            Utilities.Geometry.Point ppp2 = last_isolinepoint.point;
                            FaultLine cur_faultline = null;
                            int cur_point_index = -1;
                            double dist = double.MaxValue;
                            for (int index = 0; index < intersection_faultlines.Count; ++index)
                            {
                                FaultLine cur_fl_line = intersection_faultlines[index];
                                int cur_index = points_index[index];
                                Point p11 = cur_fl_line[cur_index];
                                Point p22 = cur_fl_line[cur_index + 1];
                                Utilities.Geometry.Point temp_ppp = Utilities.Geometry.Lines.PointOfIntersect(last_isolinepoint.point, isoline_p.point, p11, p22);
                                double dd = Utilities.Geometry.Lines.TwoPointDistance(temp_ppp, last_isolinepoint.point);
                                if (dd < dist)
                                {
                                    dist = dd;
                                    ppp2 = temp_ppp;
                                    cur_faultline = cur_fl_line;
                                    cur_point_index = cur_index;
                                }
                            }
                            isoline_p.OwnerFaultLine = cur_faultline;
                            isoline_p.OwnerPointIndex = cur_point_index;
                            isoline_p.point = new Point(ppp2.X, ppp2.Y, elevation);
                            // Direction 0 grows the tail and direction 1 the head, so the list
                            // stays ordered from one end of the line to the other.
                            if (direction == 0)
                            {
                                subisoline.Add(isoline_p);
                            }
                            else
                            {
                                subisoline.Insert(0, isoline_p);
                            }
                            foundclosedisoline_flag = true;
                            break;
                        }

                        // For a virtual crossing the point records a real end of the edge: p1's
                        // grid point when p1 was not replaced, otherwise p2's. The next step reads
                        // it back as last_grid_point when this edge is a fault.
                        isoline_p.OwnerEdge = edge;
                        if (virtual_p1 != null || virtual_p2 != null)
                        {
                            isoline_p.OwnerGridPoint = virtual_p1 == null ? grid_p1 : grid_p2;
                        }
                        if (direction == 0)
                        {
                            subisoline.Add(isoline_p);
                        }
                        else
                        {
                            subisoline.Insert(0, isoline_p);
                        }
                        // The walk continues from the triangle across the edge just crossed.
                        last_isolinepoint = isoline_p;
                        edge.Searched = true;
                        cur_edge = edge;
                        cur_triangle_index = cur_edge.GetOtherTriangle(cur_triangle_index);
                        foundedge_flag = true;
                        break;
                    }
                }
            }
            // False only when a triangle offered no usable crossed edge and the walk could not go
            // on.
            return foundclosedisoline_flag;
        }

        /// <summary>
        /// 查找交点
        /// </summary>
        /// <param name="elevation">等值面的高程</param>
        /// <param name="cur_edge">当前的边</param>
        /// <param name="cur_triangle_index">设定的边所在的三角形在系统中的索引</param>
        /// <returns>返回与等值面相交的点</returns>
        protected Point StopPointInFaultLine(double elevation, Edge cur_edge, int cur_triangle_index)
        {
            // Estimates where the level meets a fault inside the triangle beside cur_edge. It
            // builds a two-point segment with elevations at both ends and interpolates the level
            // along it. Returns null when the triangle index is -1, when fewer than two other
            // edges are found, or when neither of them is a fault edge.
            Point p1 = null;
            Point p2 = null;
            if (cur_triangle_index != -1)
            {
                Point p3 = this.IsolinePoint_LineInterpolate(elevation, cur_edge);

                Triangle cur_triangle = TriangleSearchList[cur_triangle_index];
                Edge edge_1 = null;
                Edge edge_2 = null;
                for (int i = 0; i < 3; ++i)
                {
                    int edge_index = cur_triangle.GetEdge(i);
                    if (edge_index == -1)
                    {
                        continue;
                    }
                    Edge edge = EdgeSearchList[edge_index];
                    if (edge.Equals(cur_edge))
                    {
                        continue;
                    }

                    if (edge_1 == null)
                    {
                        edge_1 = edge;
                    }
                    else if (edge_2 == null)
                    {
                        edge_2 = edge;
                    }
                }
                if (edge_1 != null && edge_2 != null)
                {
                    // Both other edges cross faults. For each edge, the fault crossing nearest the
                    // vertex it shares with cur_edge is taken. If both are the same fault segment,
                    // the segment's crossing points on the two edges become p1 and p2, carrying
                    // the elevations of those shared vertices.
                    if (edge_1.IsFault() && edge_2.IsFault())
                    {
                        int index1 = Edge.PointOfIntersect(cur_edge, edge_1);
                        GridPoint grid1 = GriddingGeometrization.GetGridPoint(index1);

                        int index2 = Edge.PointOfIntersect(cur_edge, edge_2);
                        GridPoint grid2 = GriddingGeometrization.GetGridPoint(index2);

                        int faultindex1 = -1;
                        int pointindex1 = -1;
                        int faultindex2 = -1;
                        int pointindex2 = -1;
                        //查找edge在断层上相应的点的索引
                        this.GetFaultIndexInEdge(grid1, edge_1, out faultindex1, out pointindex1);
                        this.GetFaultIndexInEdge(grid2, edge_2, out faultindex2, out pointindex2);

                        if (edge_1.FaultIndexList[faultindex1] == edge_2.FaultIndexList[faultindex2] && edge_1.PointIndexList[faultindex1] == edge_2.PointIndexList[faultindex2])
                        {
                            int fault_index = edge_1.FaultIndexList[faultindex1];
                            int point_index = edge_1.PointIndexList[faultindex1];
                            FaultLine fl = this.faultlines[fault_index];
                            Point fp1 = fl[point_index];
                            Point fp2 = fl[point_index + 1];

                            Point edge_p1 = GriddingGeometrization.GetGridPoint(edge_1.p1);
                            Point edge_p2 = GriddingGeometrization.GetGridPoint(edge_1.p2);
                            Utilities.Geometry.Point ppp1 = Lines.PointOfIntersect(fp1, fp2, edge_p1, edge_p2);
                            p1 = new Point(ppp1.X, ppp1.Y, grid1.Elevation);

                            fault_index = edge_2.FaultIndexList[faultindex2];
                            point_index = edge_2.PointIndexList[faultindex2];
                            fl = this.faultlines[fault_index];
                            fp1 = fl[point_index];
                            fp2 = fl[point_index + 1];

                            edge_p1 = GriddingGeometrization.GetGridPoint(edge_2.p1);
                            edge_p2 = GriddingGeometrization.GetGridPoint(edge_2.p2);
                            ppp1 = Lines.PointOfIntersect(fp1, fp2, edge_p1, edge_p2);
                            p2 = new Point(ppp1.X, ppp1.Y, grid2.Elevation);
                        }
                        else
                        {
                            // Different fault segments: grid3 is the vertex shared with edge_1 and
                            // grid4 is the other end of cur_edge. The fault segment nearest grid3
                            // is tried first, then the one nearest grid4 on edge_2, looking for
                            // where the segment cuts cur_edge. If there is no cut, the midpoint of
                            // cur_edge with the mean elevation is used.
                            int index3 = Edge.PointOfIntersect(cur_edge, edge_1);
                            GridPoint grid3 = GriddingGeometrization.GetGridPoint(index3);

                            int index4 = cur_edge.GetOtherPoint(index3);
                            GridPoint grid4 = GriddingGeometrization.GetGridPoint(index4);

                            Point ffp = null;

                            //处理第一条断层线
                            Point fpp1 = null;
                            Point fpp2 = null;
                            if (ffp == null)
                            {
                                fpp1 = null;
                                fpp2 = null;
                                GetFaultPointInTriangle(grid3, edge_1, cur_triangle_index, out fpp1, out fpp2);
                                if (Lines.IsLineIntersect(fpp1, fpp2, grid3, grid4))
                                {
                                    Utilities.Geometry.Point cross = Lines.PointOfIntersect(fpp1, fpp2, grid3, grid4);
                                    ffp = new Point(cross.X, cross.Y);

                                    double d1 = Lines.TwoPointDistance(cross, grid3);
                                    double d2 = Lines.TwoPointDistance(cross, grid4);
                                    double d3 = Lines.TwoPointDistance(grid3, grid4);
                                    // Elevation is interpolated along cur_edge only when the cut
                                    // lies on the segment, tested by the two distances summing to
                                    // its length within 0.01. With grid3 at 10, grid4 at 20, d3 of
                                    // 4 and d1 of 1, ffp gets 12.5.
                                    if (Math.Abs(d1 + d2 - d3) < 0.01)
                                    {
                                        ffp.Elevation = d1 / d3 * (grid4.Elevation - grid3.Elevation) + grid3.Elevation;
                                    }
                                }
                            }
                            //处理第二条断层线
                            if (ffp == null)
                            {
                                fpp1 = null;
                                fpp2 = null;
                                GetFaultPointInTriangle(grid4, edge_2, cur_triangle_index, out fpp1, out fpp2);

                                //处理交点(只要求交点在线段内部，不要求能达到真正的方向)
                                if (Lines.IsLineIntersect(fpp1, fpp2, grid3, grid4))
                                {
                                    Utilities.Geometry.Point cross = Lines.PointOfIntersect(fpp1, fpp2, grid3, grid4);
                                    ffp = new Point(cross.X, cross.Y);

                                    double d1 = Lines.TwoPointDistance(cross, grid3);
                                    double d2 = Lines.TwoPointDistance(cross, grid4);
                                    double d3 = Lines.TwoPointDistance(grid3, grid4);
                                    if (Math.Abs(d1 + d2 - d3) < 0.01)
                                    {
                                        ffp.Elevation = d1 / d3 * (grid4.Elevation - grid3.Elevation) + grid3.Elevation;
                                    }
                                }
                            }
                            if (ffp == null)
                            {
                                ffp = new Point((grid3.X + grid4.X) * 0.5, (grid3.Y + grid4.Y) * 0.5, (grid3.Elevation + grid4.Elevation) * 0.5);
                            }

                            //确定断层线上交点的高程（断层线上交点的高程与相交的两点之一相等）
                            if ((elevation - ffp.Elevation) * (elevation - grid3.Elevation) <= 0)
                            {
                                fpp1.Elevation = grid3.Elevation;
                                fpp2.Elevation = ffp.Elevation;

                                p1 = fpp1;
                                p2 = fpp2;
                            }
                            else
                            {
                                fpp1.Elevation = grid4.Elevation;
                                fpp2.Elevation = ffp.Elevation;

                                p1 = fpp1;
                                p2 = fpp2;
                            }
                        }
                    }
                    else if (edge_1.IsFault() || edge_2.IsFault())
                    {
                        // Only one edge crosses a fault. grid5 is its vertex shared with cur_edge
                        // and grid6 the far end of cur_edge; fp3 is the fault's crossing on that
                        // edge, fp4 the fault vertex inside the triangle, and pp3 their midpoint.
                        Edge fault_edge = edge_1.IsFault() ? edge_1 : edge_2;
                        int index5 = Edge.PointOfIntersect(cur_edge, fault_edge);
                        GridPoint grid5 = GriddingGeometrization.GetGridPoint(index5);

                        int index6 = cur_edge.GetOtherPoint(index5);
                        GridPoint grid6 = GriddingGeometrization.GetGridPoint(index6);

                        Point fp3 = null;
                        Point fp4 = null;
                        Point pp3 = null;
                        this.GetFaultPointInTriangle(grid5, fault_edge, cur_triangle_index, out fp3, out fp4);
                        pp3 = new Point((fp3.X + fp4.X) * 0.5, (fp3.Y + fp4.Y) * 0.5);
                        //处理交点
                        if (Lines.IsLineIntersect(fp3, fp4, grid5, grid6))
                        {
                            Utilities.Geometry.Point ppp3 = Lines.PointOfIntersect(fp3, fp4, grid5, grid6);
                            Point pt = new Point(ppp3.X, ppp3.Y);
                            double d1 = Lines.TwoPointDistance(ppp3, grid5);
                            double d2 = Lines.TwoPointDistance(ppp3, grid6);
                            double d3 = Lines.TwoPointDistance(grid5, grid6);
                            if (Math.Abs(d1 + d2 - d3) < 0.01)
                            {
                                pt.Elevation = d1 / d3 * (grid6.Elevation - grid5.Elevation) + grid5.Elevation;
                                #region 确定断层线上交点的高程
                                // Picks the half of the fault segment on the level's side. When
                                // the level lies between pt and grid5, fp3 takes grid5's
                                // elevation; otherwise the midpoint pp3 takes grid6's. fp4 takes
                                // the cut's elevation in both cases.
                                if ((elevation - pt.Elevation) * (elevation - grid5.Elevation) <= 0)
                                {
                                    fp3.Elevation = grid5.Elevation;
                                    fp4.Elevation = pt.Elevation;
                                    p1 = fp3;
                                    p2 = fp4;
                                }
                                else
                                {
                                    pp3.Elevation = grid6.Elevation;
                                    fp4.Elevation = pt.Elevation;
                                    p1 = pp3;
                                    p2 = fp4;
                                }
                                #endregion
                            }
                            else
                            {
                                // The cut falls outside cur_edge's span, so the segment runs from
                                // fp3 at grid5's elevation to pp3 at grid6's.
                                fp3.Elevation = grid5.Elevation;
                                pp3.Elevation = grid6.Elevation;

                                p1 = fp3;
                                p2 = pp3;
                            }
                        }
                        else
                        {
                            // The fault segment does not cut cur_edge, so the same fp3-to-pp3
                            // segment is used.
                            fp3.Elevation = grid5.Elevation;
                            pp3.Elevation = grid6.Elevation;

                            p1 = fp3;
                            p2 = pp3;
                        }
                    }
                }
            }
            if (p1 != null && p2 != null)
            {
                return IsolinePoint_LineInterpolate(elevation, p1, p2);
            }
            return null;
        }

        /// <summary>
        /// For each fault crossing recorded on other_edge, intersects that fault segment with the
        /// edge and measures the distance to cur_edge_p1. FaultIndexList holds the fault and
        /// PointIndexList, in parallel, the start of its crossing segment. Returns the list
        /// positions of the nearest and farthest crossings: distances 2, 5 and 3 give 0 and 1. With
        /// no entries both stay -1.
        /// </summary>
        protected void GetFaultIndexInEdge(Point cur_edge_p1, Edge other_edge, out int near_index, out int far_index)
        {
            near_index = -1;
            far_index = -1;
            Point grid_p1 = GriddingGeometrization.GetGridPoint(other_edge.p1);
            Point grid_p2 = GriddingGeometrization.GetGridPoint(other_edge.p2);
            double near_distance = double.MaxValue;
            double far_distance = double.MinValue;
            for (int i = 0; i < other_edge.FaultIndexList.Count; ++i)
            {
                int faultID = other_edge.FaultIndexList[i];
                int pointindex = other_edge.PointIndexList[i];
                FaultLine fl = this.faultlines[faultID];
                Point fp1 = fl[pointindex];
                Point fp2 = fl[pointindex+1];
                //求边与断层的交点
                Utilities.Geometry.Point ppp1 = Lines.PointOfIntersect(fp1, fp2, grid_p1, grid_p2);
                Point crossing = new Point(ppp1.X, ppp1.Y);
                double dist = Lines.TwoPointDistance(crossing, cur_edge_p1);
                if (dist < near_distance)
                {
                    near_distance = dist;
                    near_index = i;
                }
                if (dist > far_distance)
                {
                    far_distance = dist;
                    far_index = i;
                }
            }
        }

        /// <summary>
        /// Uses the crossing nearest cur_edge_p1 on other_edge. intersection_point is where that
        /// fault segment cuts the edge, and inner_point is the segment's first vertex if it lies
        /// inside the triangle, else its second. Both start with elevation 0 for callers to set.
        /// other_edge must carry at least one fault entry, because near_index is used as a list
        /// index.
        /// </summary>
        protected void GetFaultPointInTriangle(Point cur_edge_p1, Edge other_edge, int cur_triangle_index, out Point intersection_point, out Point inner_point)
        {
            int near_index = -1;
            int far_index = -1;
            this.GetFaultIndexInEdge(cur_edge_p1, other_edge, out near_index, out far_index);
            int faultID = other_edge.FaultIndexList[near_index];
            int pointindex = other_edge.PointIndexList[near_index];
            FaultLine fl = this.faultlines[faultID];
            Point fp1 = fl[pointindex];
            Point fp2 = fl[pointindex+1];
            Point grid_p1 = GriddingGeometrization.GetGridPoint(other_edge.p1);
            Point grid_p2 = GriddingGeometrization.GetGridPoint(other_edge.p2);

            //求边与断层的交点
            Utilities.Geometry.Point ppp1 = Lines.PointOfIntersect(fp1, fp2, grid_p1, grid_p2);
            intersection_point = new Point( ppp1.X, ppp1.Y, 0);

            Triangle cur_triangle = TriangleSearchList[cur_triangle_index];
            //找内点，此处认为断层线两点与三角形的顶点都参加相交，且构成的图形无自相交点
            Point ppp2 = fp1;
            List<Point> pa = new List<Point>();
            pa.Add(GriddingGeometrization.GetGridPoint(cur_triangle.p1));
            pa.Add(GriddingGeometrization.GetGridPoint(cur_triangle.p2));
            pa.Add(GriddingGeometrization.GetGridPoint(cur_triangle.p3));
            if (Helper.PointInPolygon(ppp2, pa))
            {
                inner_point = new Point(fp1.X, fp1.Y, 0);
            }
            else
            {
                inner_point = new Point(fp2.X, fp2.Y, 0);
            }
        }

        /// <summary>
        /// Seeds the subisoline with the level's point on edge_original. It then walks into the
        /// edge's triangle 0 appending points and into triangle 1 prepending them, so the finished
        /// list runs from one end to the other. Both walks must return true for the subisoline to
        /// be kept.
        /// </summary>
        private bool TraceIsolinePoint(double elevation, Edge edge_original, SubIsoline subisoline)
        {
            //先计算edge 与 elevation等值面的交点，然后搜索edge两边的三角形
            Point interpolate_point = IsolinePoint_LineInterpolate( elevation, edge_original );
            IsolinePoint isoline_p = new IsolinePoint(elevation, interpolate_point);
            isoline_p.OwnerEdge = edge_original;
            isoline_p.subisoline = subisoline;
            subisoline.Add(isoline_p);
            edge_original.Searched = true;
            bool first_found_closed_isoline = TraceIsolinePointFromEdge(elevation, edge_original, edge_original.GetTriangle( 0), 0, subisoline, isoline_p);
            bool last_found_closed_isoline = TraceIsolinePointFromEdge(elevation, edge_original, edge_original.GetTriangle( 1 ), 1, subisoline, isoline_p);
            return first_found_closed_isoline && last_found_closed_isoline;
        }

        private bool IsCrossEdge(double elevation, Edge edge)
        {
            int i1 = edge.p1;
            int i2 = edge.p2;
            Point p1 = GriddingGeometrization.GetGridPoint( i1 );
            Point p2 = GriddingGeometrization.GetGridPoint( i2 );
            return IsCrossEdge(elevation, p1, p2);
        }

        /// <summary>
        /// A vertex within 0.001 of the level is lowered by 0.001 on the Point object passed in, so
        /// it counts as below the level. The edge is crossed when the two differences have opposite
        /// signs or one is zero. Level 50 with ends 50 and 40: 50 becomes 49.999, the product 0.001
        /// × 10 is positive, so the edge is not crossed. Ends 50 and 60 give a negative product, so
        /// the edge is crossed.
        /// </summary>
        private bool IsCrossEdge(double elevation, Point p1, Point p2)
        {
            if( Math.Abs(elevation-p1.Elevation) <= 0.001f )
            {
                p1.Elevation = p1.Elevation - 0.001f;
            }

            if( Math.Abs( elevation - p2.Elevation) <= 0.001f )
            {
                p2.Elevation = p2.Elevation - 0.001f;
            }
            if((elevation-p1.Elevation)*(elevation-p2.Elevation)<=0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Linear interpolation along the edge by elevation fraction: ends at x 0 (elevation 10)
        /// and x 10 (elevation 20) give d 0.4 and x 4 for level 14. The returned point carries the
        /// level as its elevation.
        /// </summary>
        private Point IsolinePoint_LineInterpolate(double elevation, Edge edge)
        {
            Point p = new Point(0, 0, elevation);
            int i1, i2;
            i1 = edge.p1;
            i2 = edge.p2;
            Point p1 = GriddingGeometrization.GetGridPoint( i1 );
            Point p2 = GriddingGeometrization.GetGridPoint(i2);
            double d = ( elevation - p1.Elevation ) / ( p2.Elevation - p1.Elevation );
            p.X = p1.X+ ( p2.X - p1.X ) * d;
            p.Y = p1.Y + ( p2.Y - p1.Y ) * d;
            return p;
        }

        /// <summary>
        /// Same interpolation between two arbitrary points, such as virtual points or fault segment
        /// ends carrying assigned elevations.
        /// </summary>
        private Point IsolinePoint_LineInterpolate(double elevation, Point p1, Point p2)
        {
            Point p = new Point(0, 0, elevation);
            double d = (elevation - p1.Elevation) / (p2.Elevation - p1.Elevation);
            p.X = p1.X + (p2.X - p1.X) * d;
            p.Y = p1.Y + (p2.Y - p1.Y) * d;
            return p;
        }

        /// <summary>
        /// Does not return null: a missing elevation gets a new, empty Isoline, which is also added
        /// to the table.
        /// </summary>
        public Isoline GetIsoline(double elevation)
        {
            if (this.IsolineHashtable.ContainsKey(elevation))
            {
                return (Isoline)this.IsolineHashtable[elevation];
            }
            else
            {
                var isoline = new Isoline(this, elevation);
                this.IsolineHashtable.Add(elevation, isoline);
                return isoline;
            }
        }
        #endregion

        /// <summary>
        /// Brings the data up to date first, then paints inside the boundary clip when enabled:
        /// regions and lines first, then sampling points, then faults on top. The clip is reset
        /// afterward, so later drawing on the same Graphics is not clipped.
        /// </summary>
        public void Draw(Graphics g, TransformMatrix matrix)
        {
            this.Update();

            bool clip = IsUseBoundary && boundary.Count > 0;
            if (clip)
            {
                boundary.SetClip(g, matrix);
            }

            DrawIsolines(g, matrix);

            DrawSamplingPoint( g, matrix );

            if (IsDrawFaultLines && faultlines != null)
            {
                faultlines.Draw(g, matrix);
            }

            if (clip)
            {
                boundary.ResetClip(g);
            }
        }

		private void DrawOther(Graphics g, TransformMatrix matrix)
		{
			if (use_gdi_draw && cur_selected_subisoline != null)
			{
				cur_selected_subisoline.cur_selected_controlpoint = null;
				cur_selected_subisoline.cur_selected_index = -1;
				cur_selected_subisoline = null;
			}
			for (int i = 4; i < searchlines.Count; ++i)
			{
				SearchLine searchline = searchlines[i];
				int id = searchline.faultline.id;
				List<Utilities.Geometry.Point> cur_points = new List<Utilities.Geometry.Point>(searchline.Count);
				for (int j = 0; j < searchline.Count; ++j)
				{
					SearchPoint pp = searchline[j];
					Utilities.Geometry.Point p = new Utilities.Geometry.Point(pp.X, pp.Y);
					cur_points.Add(p);
				}
				if (!matrix.IsIdentity && cur_points.Count > 0)
				{
					matrix.WorldToScreen(cur_points);
				}
				for (int j = 0; j < cur_points.Count; j++)
				{
					Utilities.Geometry.Point p = cur_points[j];
					SolidBrush brush = new SolidBrush(Color.Green);
					SearchPoint pp = searchline[j];
					if (pp.pointtype == SearchPoint.PointType.eNodePointOfFaultLine
						|| pp.pointtype == SearchPoint.PointType.eEndPointOfFaultLine)
					{
						brush.Color = Color.Red;
					}
					g.FillEllipse(brush, (float)(p.X - 4), (float)(p.Y - 4), 8, 8);
					bool flag = false;
					if (pp.pointtype == SearchPoint.PointType.eNodePointOfFaultLine
						|| pp.pointtype == SearchPoint.PointType.eEndPointOfFaultLine)
					{
						for (int k = 0; k < j; k++)
						{
							Utilities.Geometry.Point p1 = cur_points[k];
							if (p1.Equals(p))
							{
								flag = true;
								break;
							}
						}
					}
					brush.Color = Color.Black;
					Font font = new Font("Arial", 8);
					if (flag)
					{
						g.DrawString(j.ToString(), font, brush, (float)p.X + 16, (float)p.Y + 6);
					}
					else
					{
						g.DrawString(j.ToString(), font, brush, (float)p.X + 4, (float)p.Y + 6);
					}
				}
			}
		}

        /// <summary>
        /// 输出抽样点
        /// </summary>
        /// <param name="g"></param>
        /// <param name="matrix"></param>
        private void DrawSamplingPoint( Graphics g, TransformMatrix matrix )
        {
            // Points are converted to screen coordinates in one call unless the matrix is
            // identity. Each then gets an 8-pixel red dot and its elevation to two decimals,
            // offset 8 to the right and up. sampling_data must be set while the flag is on.
            if( !IsDrawSamplingPoint )
                return;

            List<Utilities.Geometry.Point> cur_points = new List<Utilities.Geometry.Point>( sampling_data.SamplingDataList.Count );
            for( int i=0;i < sampling_data.SamplingDataList.Count;++i )
            {
                SamplingPoint sp = sampling_data.SamplingDataList[ i ];
                Utilities.Geometry.Point p = new Utilities.Geometry.Point( sp.X, sp.Y );
                cur_points.Add( p );
            }
            if (!matrix.IsIdentity)
            {
                matrix.WorldToScreen( cur_points );
            }

			for (int i = 0; i < cur_points.Count; i++)
			{
				Utilities.Geometry.Point p = cur_points[i];
				SolidBrush brush = new SolidBrush(Color.Red);
				g.FillEllipse(brush, (float)(p.X - 4), (float)(p.Y - 4), 8, 8);
				brush.Color = Color.Black;
				Font font = new Font("Arial", 8);
                g.DrawString(sampling_data.SamplingDataList[i].Elevation.ToString("F2"), font, brush, (float)p.X + 8, (float)p.Y - 8);
				font.Dispose();
				brush.Dispose();
			}
        }

        private void DrawBoundaryRect(Graphics g, TransformMatrix matrix)
        {
            List<Utilities.Geometry.Point> pl = new List<Utilities.Geometry.Point>(4);
            Point p = GetLeftTopPoint().Clone();
            pl.Add(p);
            p = GetRightTopPoint().Clone();
            pl.Add(p);
            p = GetRightBottomPoint().Clone();
            pl.Add(p);
            p = GetLeftBottomPoint().Clone();
            pl.Add(p);

            if (!matrix.IsIdentity)
            {
                matrix.WorldToScreen(pl);
            }

            for (int i = 0; i < pl.Count; i++)
            {
                Utilities.Geometry.Point p1 = pl[(i) % pl.Count];
                Utilities.Geometry.Point p2 = pl[(i + 1) % pl.Count];
                Pen pen = new Pen(Color.Black);
                g.DrawLine(pen, (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y);
            }
        }

        private void DrawGridPoints(Graphics g, TransformMatrix matrix)
        {
            GriddingGeometrization.Draw(g, matrix);
        }

        private void DrawIsolines(Graphics g, TransformMatrix matrix)
        {
            //填充区域
            if (IsFilled)
            {
                // Fills come before lines so the lines stay visible. Open regions are painted
                // first, and the closed ones, sorted by their X minimum, over them.
                open_filling_regions.FillRegions(g, matrix);
                closed_filling_regions.FillRegions(g, matrix);
            }

            //绘制等值线
            if (IsDrawLine)
            {
                // Hashtable enumeration order is not the level order, so lines of different levels
                // are drawn in no defined sequence.
                foreach (DictionaryEntry item in IsolineHashtable)
                {
                    Isoline isoline = (Isoline)item.Value;
                    for (int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                    {
                        SubIsoline subisoline = isoline.GetSubIsoline(i);
                        subisoline.Draw(g, matrix);
                    }
                }
            }
        }

		/// <summary>
		/// Writes the sample data and then the two grid sections; Import reads them back in the
		/// same order.
		/// </summary>
		public void Export(StreamWriter stream_writer)
		{
			sampling_data.Export(stream_writer);
			GriddingGeometrization.Export1(stream_writer);
			GriddingGeometrization.Export2(stream_writer);
		}

		public void Import(StreamReader stream_reader)
		{
			// Clear discards everything first, including faults, so an imported map has no fault
			// lines. Fresh objects receive the three sections, and the border lines are rebuilt
			// from the imported corners.
			Clear();
			sampling_data = new SamplingData();
			GriddingGeometrization = new GridGeometrization();
			sampling_data.Import(stream_reader);
			GriddingGeometrization.Import1(stream_reader);
			GriddingGeometrization.Import2(stream_reader);
			CreateBorderLines();
		}

		public void Import(string filename)
		{
			// Opens the file as text, imports from it and closes the reader.
			StreamReader stream_reader = new StreamReader(filename);
			Import(stream_reader);
			stream_reader.Close();
		}

		/// <summary>
		/// Returns the level just before the given one in levels order, found by exact equality.
		/// With levels 10, 20 and 30, an input of 20 gives 10, and 10 comes back unchanged because
		/// no level precedes it.
		/// </summary>
		private double GetSmallerElevation(double elevation)
		{
			int index = 0;
			for (index = 0; index < levels.Count; ++index)
			{
				if (elevation == levels[index].Elevation)
				{
					break;
				}
			}
			if (index >=1 && index < levels.Count+ 1)
			{
				return levels[index - 1].Elevation;
			}

			return elevation;
		}

        /// <summary>
        /// Advances the current outline step, from start_point to end_point, to the next step of a
        /// region outline, chosen by the kind of point end_point is. It returns true with both
        /// references moved. It returns false and leaves them unchanged when no continuation is
        /// found; the walk in SearchOpenRegions then stops because start_point is already marked
        /// searched.
        /// </summary>
        private bool UpdateIterativeSearchVector(ref SearchPoint start_point, ref SearchPoint end_point)
        {
            switch (end_point.pointtype)
            {
                case SearchPoint.PointType.eEndPointOfBorderLine:
                    {
                        // A rectangle corner sits on two border lines. The walk turns onto the one
                        // that does not hold start_point and continues with that line's first two
                        // search points.
                        EndPointOfBorderLine endpoint = end_point as EndPointOfBorderLine;
                        BorderLine2 bl1 = endpoint.borderline1;
                        BorderLine2 bl2 = endpoint.borderline2;
                        BorderLine2 bl = null;
                        //搜索边界线
                        if (bl1.Contains(start_point))
                        {
                            bl = bl2;
                        }
                        else if (bl2.Contains(start_point))
                        {
                            bl = bl1;
                        }
                        SearchLine searchline = searchlines.GetSearchLineByBorderLine(bl);
                        if (searchline != null )
                        {
                            if (searchline.Count > 1 )
                            {
                                start_point = searchline[0];
                                end_point = searchline[1];
                                return true;
                            }
                        }
                    }
                    break;
                case SearchPoint.PointType.eBorderLineAndSubisoline:
                case SearchPoint.PointType.eFaultLineAndSubIsoline:
                    {
                        SubIsoline subisoline = null;
                        if (end_point.pointtype == SearchPoint.PointType.eBorderLineAndSubisoline)
                        {
                            BorderLineAndSubisoline bl_sub = end_point as BorderLineAndSubisoline;
                            subisoline = bl_sub.subisoline;
                        }
                        else
                        {
                            FaultLineAndSubIsoline fl_sub = end_point as FaultLineAndSubIsoline;
                            subisoline = fl_sub.subisoline;
                        }
                        // A subisoline end on a border or fault: the walk jumps along the
                        // subisoline to its other end. It then finds the search point for the same
                        // subisoline at that end, on any search line, and continues from it to the
                        // point after it, so the outline follows the contour through the interior.
                        Utilities.Geometry.Point next_point = null;
                        if (subisoline[0].point.Equals(end_point))
                        {
                            next_point = subisoline[subisoline.Count - 1].point;
                        }
                        else if (subisoline[subisoline.Count - 1].point.Equals(end_point))
                        {
                            next_point = subisoline[0].point;
                        }
                        if (next_point != null)
                        {
                            for (int i = 0; i < searchlines.Count; ++i)
                            {
                                SearchLine searchline = searchlines[i];
                                for (int j = 0; j < searchline.Count - 1; ++j)
                                {
                                    SearchPoint start_pp = searchline[j];
                                    SearchPoint end_pp = searchline[j + 1];

                                    SubIsoline subisoline2 = null;
                                    if (start_pp.pointtype == SearchPoint.PointType.eBorderLineAndSubisoline)
                                    {
                                        BorderLineAndSubisoline tmp = start_pp as BorderLineAndSubisoline;
                                        subisoline2 = tmp.subisoline;
                                    }
                                    else if (start_pp.pointtype == SearchPoint.PointType.eFaultLineAndSubIsoline)
                                    {
                                        FaultLineAndSubIsoline tmp = start_pp as FaultLineAndSubIsoline;
                                        subisoline2 = tmp.subisoline;
                                    }
                                    if (subisoline != subisoline2)
                                    {
                                        continue;
                                    }

                                    if (start_pp.Equals(next_point))
                                    {
                                        start_point = start_pp;
                                        end_point = end_pp;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case SearchPoint.PointType.eNodePointOfFaultLine:
                case SearchPoint.PointType.eEndPointOfFaultLine:
                    {
                        FaultLine faultline = null;
                        if (end_point.pointtype == SearchPoint.PointType.eNodePointOfFaultLine)
                        {
                            NodePointOfFaultLine np = end_point as NodePointOfFaultLine;
                            faultline = np.faultline;
                        }
                        else
                        {
                            EndPointOfFaultLine ep = end_point as EndPointOfFaultLine;
                            faultline = ep.faultline;
                        }
                        SearchLine searchline = searchlines.GetSearchLineByFaultLine(faultline);
                        if (searchline != null )
                        {
                            // Along a fault's search line the walk goes on to the following point,
                            // wrapping after the last one: with 5 points, index 4 continues to
                            // index 0.
                            int index = searchline.IndexOf(end_point);
                            if( index >= 0 && index <= searchline.Count - 1 )
                            {
                                start_point = searchline[index];
                                end_point = searchline[(index + 1) % (searchline.Count)];
                                return true;
                            }
                        }
                    }
                    break;
                //加入断层诱导线和断层线的交点后，路径追踪可以到达此类型的点
                case SearchPoint.PointType.eFaultLineAndFaultLine:
                    {
                        //根据搜索点的搜索方向确定下一个点在搜索列中的位置
                        FaultLineAndFaultLine fl_fl = end_point as FaultLineAndFaultLine;
                        if (fl_fl != null)
                        {
                            // An intersection of two faults. In the search line of param.faultline
                            // the walk looks for the fault-fault point at the intersection whose
                            // next node or end point equals param.last_point, skipping further
                            // fault-fault points. It then continues from that point.
                            InsertParameter param = fl_fl.insert_parameter;
                            SearchLine searchline = searchlines.GetSearchLineByFaultLine(param.faultline);
                            //在搜索线中搜索对应的搜索点
                            if (searchline != null)
                            {
                                for (int j = 0; j < searchline.Count - 1; ++j)
                                {
                                    SearchPoint start_pp = searchline[j];
                                    if (start_pp.pointtype == SearchPoint.PointType.eFaultLineAndFaultLine)
                                    {
                                        if (start_pp.Equals(param.intersection_point))
                                        {
                                            //搜索路径的终点，为当前搜索点的后一个节点或端点
                                            SearchPoint end_pp = null;
                                            for (int k = j + 1; k < searchline.Count; ++k)
                                            {
                                                if( searchline[k].pointtype == SearchPoint.PointType.eFaultLineAndFaultLine)
                                                {
                                                }
                                                else if (searchline[k].pointtype == SearchPoint.PointType.eNodePointOfFaultLine
                                                    || searchline[k].pointtype == SearchPoint.PointType.eEndPointOfFaultLine)
                                                {
                                                    end_pp = searchline[k];
                                                    break;
                                                }
                                            }

                                            if (end_pp != null && end_pp.Equals(param.last_point))
                                            {
                                                start_point = searchline[j];
                                                end_point = searchline[j + 1];
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Each unvisited step between neighbouring points of a search line starts a walk. Every
        /// step is recorded as a piece: either a straight run along a border or fault, or a
        /// traversal of a subisoline. UpdateIterativeSearchVector moves on until the walk returns
        /// to a point already marked searched. The pieces form one closed outline, whose elevation
        /// chooses the isoline the region is filled with; points marked by one walk are skipped as
        /// starts later.
        /// </summary>
        private void SearchOpenRegions() 
        {
            open_filling_regions.Clear();
            for (int i = 0; i < searchlines.Count; ++i)
            {
                SearchLine searchline = searchlines[i];
                for (int j = 0; j < searchline.Count - 1; ++j)
                {
                    SearchPoint start_point = searchline[j];
                    SearchPoint end_point = searchline[j + 1];
                    // Steps from an already walked point are not started, nor are zero-length
                    // steps between two search points at the same spot.
                    if (start_point.searched || start_point.Equals(end_point))
                    {
                        continue;
                    }
                    List<SubIsolineToRegion> pieces = new List<SubIsolineToRegion>();
                    SubIsoline min_elevation_subisoline = null;
                    SubIsoline max_elevation_subisoline = null;
                    do
                    {
                        start_point.searched = true;
                        switch (end_point.pointtype)
                        {
                            // Corners, fault nodes, fault ends and fault-fault intersections add a
                            // straight piece from the start point to the end point.
                            case SearchPoint.PointType.eEndPointOfBorderLine:
                            case SearchPoint.PointType.eNodePointOfFaultLine:
                            case SearchPoint.PointType.eEndPointOfFaultLine:
                            //加入断层诱导线和断层线的交点后，路径追踪可以到达此类型的点
                            case SearchPoint.PointType.eFaultLineAndFaultLine:
                                {
                                    SubIsolineToRegion tmp = new SubIsolineToRegion((SubIsoline)null);
                                    tmp.last_point = new Point(start_point.X, start_point.Y);
                                    tmp.next_point = new Point(end_point.X, end_point.Y);
                                    pieces.Add(tmp);
                                }
                                UpdateIterativeSearchVector(ref start_point, ref end_point);
                                break;

                            case SearchPoint.PointType.eBorderLineAndSubisoline:
                            case SearchPoint.PointType.eFaultLineAndSubIsoline:
                                {
                                    SubIsoline subisoline = null;
                                    if (end_point.pointtype == SearchPoint.PointType.eBorderLineAndSubisoline)
                                    {
                                        BorderLineAndSubisoline bl_sub = end_point as BorderLineAndSubisoline;
                                        subisoline = bl_sub.subisoline;
                                    }
                                    else
                                    {
                                        FaultLineAndSubIsoline fl_sub = end_point as FaultLineAndSubIsoline;
                                        subisoline = fl_sub.subisoline;
                                    }
                                    // Remembers the first subisoline met and the first later one
                                    // with a different elevation. For a band between the 20 and 30
                                    // lines these give 20 and 30, and GetElevationOfClosedPath
                                    // takes the lower value, 20.
                                    if (min_elevation_subisoline == null)
                                    {
                                        min_elevation_subisoline = subisoline;
                                    }
                                    else if (max_elevation_subisoline == null)
                                    {
                                        if (min_elevation_subisoline.Elevation != subisoline.Elevation)
                                        {
                                            max_elevation_subisoline = subisoline;
                                        }
                                    }
                                    // A subisoline with fewer than two points adds no piece but
                                    // still counts for the elevation. The direction follows which
                                    // end the walk reached: reaching the head means running head
                                    // to tail.
                                    if( subisoline.Count >= 2 )
                                    {
                                        SubIsolineToRegion tmp = new SubIsolineToRegion(subisoline);
                                        tmp.last_point = new Point( start_point.X, start_point.Y );
                                        if (subisoline[0].point.Equals(end_point))
                                        {
                                            tmp.dir = SubIsolineToRegion.Dir.eHeadToTail;
                                        }
                                        else if (subisoline[subisoline.Count - 1].point.Equals(end_point))
                                        {
                                            tmp.dir = SubIsolineToRegion.Dir.eTailToHead;
                                        }
                                        pieces.Add(tmp);
                                    }
                                }
                                UpdateIterativeSearchVector(ref start_point, ref end_point);
                                break;
                        }
                    } while (!start_point.searched);

                    // Each subisoline piece adds a connector from the step's start to the
                    // subisoline's first point in walking order, then the subisoline's points;
                    // straight pieces add their own segment. All of this goes into one figure,
                    // which is closed at the end.
                    GraphicsPath path = new GraphicsPath();
                    path.StartFigure();
                    for (int k = 0; k < pieces.Count; ++k)
                    {
                        SubIsolineToRegion isoline2region = pieces[k];
                        SubIsoline subisoline = isoline2region.subisoline;
                        if (subisoline != null)
                        {
                            if (isoline2region.dir == SubIsolineToRegion.Dir.eHeadToTail)
                            {
                                path.AddLine(isoline2region.last_point.ToPointF(), subisoline[0].ToStdPoint());
                                PointF[] points = subisoline.ToPointArray();
                                path.AddLines(points);
                            }
                            else
                            {
                                path.AddLine(isoline2region.last_point.ToPointF(), subisoline[subisoline.Count - 1].ToStdPoint());
                                PointF[] points = subisoline.ToReversePointArray();
                                path.AddLines(points);
                            }
                        }
                        else
                        {
                            path.AddLine(isoline2region.last_point.ToPointF(), isoline2region.next_point.ToPointF());
                        }
                    }
                    path.CloseFigure();

                    // The path is needed only to pick the elevation; the region keeps the pieces.
                    // An elevation with no isoline in the table raises InvalidOperationException
                    // with a localized message.
                    double elevation = GetElevationOfClosedPath(path, min_elevation_subisoline, max_elevation_subisoline);
                    path.Dispose();
                    FillingRegion region = new FillingRegion();
                    region.region_type = FillingRegion.RegionType.eOpen;
                    region.subisolineToRegionList.AddRange(pieces);
                    if (IsolineHashtable.ContainsKey(elevation))
                    {
                        region.isoline = IsolineHashtable[elevation] as Isoline;
                    }
                    else
                    {
                        throw new InvalidOperationException(String.Format(Global.GlobalResource.GetResourceValue(Global.GlobalCulture.CurrentCulture, "ContourMap.Isolines","Message1"), "SearchOpenRegions"));
                    }
                    open_filling_regions.Add(region);
                }
            }
        }

        /// <summary>
        /// 添加filling path链表，主要目的是查找出所有的闭合区域
        /// </summary>
        private void SearchClosedRegions()
        {
            // Each closed subisoline with points becomes its own region, outlined by its points
            // plus a segment from the last point back to the first. Its elevation comes from
            // GetElevationOfClosedPath with that one subisoline, and the list is sorted by X
            // minimum through FillingRegion.XMinValueComparer for painting.
            closed_filling_regions.Clear();

            foreach (DictionaryEntry item in IsolineHashtable)
            {
                Isoline isoline = (Isoline)item.Value;
                for(int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    if (!subisoline.IsClosed)
                    {
                        continue;
                    }
                    if (subisoline.Count > 0)
                    {
                        GraphicsPath path = new GraphicsPath();
                        path.StartFigure();
                        path.AddLines(subisoline.ToPointArray());
                        path.AddLine(subisoline[subisoline.Count - 1].ToStdPoint(), subisoline[0].ToStdPoint());
                        SubIsolineToRegion tmp = new SubIsolineToRegion(subisoline);
                        path.CloseFigure();
                        double elevation = GetElevationOfClosedPath(path, subisoline, null);
                        path.Dispose();
                        FillingRegion region = new FillingRegion();
                        region.region_type = FillingRegion.RegionType.eClosed;
                        region.subisolineToRegionList.Add(tmp);
                        if (IsolineHashtable.ContainsKey(elevation))
                        {
                            region.isoline = IsolineHashtable[elevation] as Isoline;
                        }
                        else
                        {
                            throw new InvalidOperationException(String.Format(Global.GlobalResource.GetResourceValue(Global.GlobalCulture.CurrentCulture, "ContourMap.Isolines", "Message1"), "SearchOpenRegions"));
                        }
                        closed_filling_regions.Add(region);
                    }
                }
            }
            closed_filling_regions.Sort(FillingRegion.XMinValueComparer);
        }

        /// <summary>
        /// Chooses the level a closed outline is filled with. With no subisoline it is the first
        /// level; with two, the lower of their elevations. With one, the first vertex inside the
        /// path, taken from the triangles beside the line's edge-owned points, decides: if that
        /// vertex lies below the line, the region takes the next lower level. A line at 30 with
        /// levels 10, 20 and 30 and an inside vertex at 25 gives 20; a vertex at 35 gives 30.
        /// </summary>
        private double GetElevationOfClosedPath(GraphicsPath path, SubIsoline subisoline1, SubIsoline subisoline2)
        {
            if (subisoline1 == null && subisoline2 == null)
            {
                return levels[0].Elevation;
            }
            else if (subisoline1 != null && subisoline2 != null)
            {
                return Math.Min(subisoline1.Elevation, subisoline2.Elevation);
            }

            SubIsoline subisoline = subisoline1 == null ? subisoline2 : subisoline1;
            double elevation = subisoline.Elevation;

            for (int i = 0; i < subisoline.Count; ++i)
            {
                Edge edge = subisoline[i].OwnerEdge;
                if (edge == null)
                {
                    continue;
                }
                // Distinct vertices of the one or two triangles beside this point's edge; -1 means
                // there is no triangle on that side.
                List<Point> triangle_points = new List<Point>();
                for (int j = 0; j < 2; ++j)
                {
                    int cur_triangle_index = edge.GetTriangle(j);
                    if (cur_triangle_index == -1)
                    {
                        continue;
                    }
                    Triangle cur_triangle = TriangleSearchList[cur_triangle_index];
                    Point point = GriddingGeometrization.GetGridPoint(cur_triangle.p1).Clone();
                    if (triangle_points.IndexOf(point) == -1)
                    {
                        triangle_points.Add(point);
                    }
                    point = GriddingGeometrization.GetGridPoint(cur_triangle.p2).Clone();
                    if (triangle_points.IndexOf(point) == -1)
                    {
                        triangle_points.Add(point);
                    }
                    point = GriddingGeometrization.GetGridPoint(cur_triangle.p3).Clone();
                    if (triangle_points.IndexOf(point) == -1)
                    {
                        triangle_points.Add(point);
                    }
                }
                int k = 0;
                for (; k < triangle_points.Count; ++k)
                {
                    Point point = triangle_points[k];
                    if (path.IsVisible(point.ToPointF()))
                    {
                        if (point.Elevation - elevation < 0)
                        {
                            elevation = GetSmallerElevation(elevation);
                        }
                        break;
                    }
                }
                // Setting i to Count ends the outer loop once an inside vertex has decided the
                // elevation. Without one, the next point is tried, and the line's own elevation
                // stays when none is found.
                if (k != triangle_points.Count)
                {
                    i = subisoline.Count;
                }
            }
            return elevation;
        }

        /// <summary>
        /// Inserts the ends of each open subisoline into the search lines they touch, level by
        /// level, then the fault-fault intersections, and finally completes the insertion once for
        /// all of them.
        /// </summary>
        private void PrepareSearchPoints()
        {
            //收集边界点和子等值线之间的交点，以与子等值线关联的方式插入搜索线中
            for (int i = 0; i < levels.Count; i++)
            {
                // GetIsoline adds an empty isoline for a level with no traced subisolines, so a
                // region elevation at such a level still finds a table entry.
                Isoline isoline = this.GetIsoline(levels[i].Elevation);
                for (int j = 0; j < isoline.GetSubIsolineCount(); j++)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(j);
                    // Only open subisolines with at least two points are inserted. The second
                    // point, or the second-to-last at the tail, is passed to FindInsertPosition as
                    // a direction hint.
                    if (!subisoline.IsClosed && subisoline.Count > 1)
                    {
						Point temp_p;
                        IsolinePoint isoline_p = subisoline[0];
                        Edge edge = isoline_p.OwnerEdge;
                        // A point without an owner edge is one where tracing stopped on a fault.
                        // It goes into that fault's search line near segment OwnerPointIndex.
                        if (edge == null)
                        {
                            int pointindex = isoline_p.OwnerPointIndex;
                            FaultLine faultline = isoline_p.OwnerFaultLine;
                            FaultLineAndSubIsoline fl_sub = new FaultLineAndSubIsoline(isoline_p.point.X, isoline_p.point.Y);
                            fl_sub.faultline = faultline;
                            fl_sub.subisoline = subisoline;
                            SearchLine searchline = searchlines.GetSearchLineByFaultLine(faultline);
                            if (searchline != null)
                            {
                                temp_p = new Point(subisoline[1].point.X, subisoline[1].point.Y);
                                searchline.FindInsertPosition(fl_sub, temp_p, pointindex);
                            }
                        }
                        else if (edge.IsBorder())
                        {
                            // A border-edge end is matched to the border line containing it. At a
                            // corner, where two lines contain it, the first match is used. Ends on
                            // other kinds of edges are not inserted.
                            BorderLineAndSubisoline bl_sub = new BorderLineAndSubisoline(isoline_p.point.X, isoline_p.point.Y);
                            bl_sub.subisoline = subisoline;
                            List<BorderLine2> rslt = this.borderlines.PointInBorderLine(bl_sub);
                            if (rslt != null && rslt.Count > 0)
                            {
                                bl_sub.borderline = rslt[0];
                            }
                            SearchLine searchline = searchlines.GetSearchLineByBorderLine(bl_sub.borderline);
                            if (searchline != null)
                            {
                                temp_p = new Point(subisoline[1].point.X, subisoline[1].point.Y);
                                searchline.FindInsertPosition(bl_sub, temp_p, 0);
                            }
                        }

                        isoline_p = subisoline[subisoline.Count - 1];
                        edge = isoline_p.OwnerEdge;
                        if (edge == null)
                        {
                            int pointindex = isoline_p.OwnerPointIndex;
                            FaultLine faultline = isoline_p.OwnerFaultLine;
                            FaultLineAndSubIsoline fl_sub = new FaultLineAndSubIsoline(isoline_p.point.X, isoline_p.point.Y);
                            fl_sub.faultline = faultline;
                            fl_sub.subisoline = subisoline;
                            SearchLine searchline = searchlines.GetSearchLineByFaultLine(faultline);
                            if (searchline != null)
                            {
                                temp_p = new Point(subisoline[subisoline.Count - 2].point.X, subisoline[subisoline.Count - 2].point.Y);
                                searchline.FindInsertPosition(fl_sub, temp_p, pointindex);
                            }
                        }
                        else if (edge.IsBorder())
                        {
                            BorderLineAndSubisoline bl_sub = new BorderLineAndSubisoline(isoline_p.point.X, isoline_p.point.Y);
                            bl_sub.subisoline = subisoline;
                            List<BorderLine2> rslt = this.borderlines.PointInBorderLine(bl_sub);
                            if (rslt != null && rslt.Count > 0)
                            {
                                bl_sub.borderline = rslt[0];
                            }
                            SearchLine searchline = searchlines.GetSearchLineByBorderLine(bl_sub.borderline);
                            if (searchline != null)
                            {
                                temp_p = new Point(subisoline[subisoline.Count - 2].point.X, subisoline[subisoline.Count - 2].point.Y);
                                searchline.FindInsertPosition(bl_sub, temp_p, 0);
                            }
                        }
                    }
                }
            }

            // Fault-fault intersections from the search lines' insert parameters go into the
            // search line of the other fault, positioned by last_point and other_start.
            // FinishInsertSearchPoint runs once after all insertions.
            if (searchlines != null && searchlines.insert_parameter_list != null)
            {
                //将断层诱导线和断层线的交点插入搜索线中
                for (int i = 0; i < searchlines.InsertParameterList.Count; i++)
                {
                    InsertParameter param = searchlines.InsertParameterList[i];
                    FaultLineAndFaultLine fl_fl = new FaultLineAndFaultLine(param.intersection_point.X, param.intersection_point.Y);
                    fl_fl.insert_parameter = param;
                    SearchLine searchline = searchlines.GetSearchLineByFaultLine(param.other_faultline);
                    if (searchline != null)
                    {
                        searchline.FindInsertPosition(fl_fl, param.last_point, param.other_start);
                    }
                }
            }
            searchlines.FinishInsertSearchPoint();
        }

        /// <summary>
        /// 路径搜索核心算法
        /// </summary>
        private void SearchPathsAndRegions()
        {
            //LinkedList子等值线与区域填充的多边形子等值线联系起来，将路径搜索与填充区域结合起来。
            int timerIndex = Timer.Instance.Add();
            // PrepareSearchPoints must come first, because the open-region walk follows the
            // subisoline end points it places on the search lines. Closed regions need only the
            // subisolines.
            PrepareSearchPoints();
            SearchOpenRegions();
            SearchClosedRegions();
            Logger.Instance.PrintLine("SearchPathsAndRegions()", Timer.Instance.Elapse(timerIndex));
        }

        public bool AddIsolineNote(Point p1, Point p2)
        {
            bool isAdded = false;
            foreach (DictionaryEntry item in IsolineHashtable)
            {
                Isoline isoline = (Isoline)item.Value;
                for(int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    // The call comes before || so it runs for every subisoline, not just until the
                    // first success. The result is true when any subisoline added a note.
                    isAdded = subisoline.AddIsolineNote(p1, p2) || isAdded;
                }
            }
            return isAdded;
        }

        /// <summary>
        /// Hit-tests notes with the screen point and stops at the first hit, so Hashtable order
        /// decides which of several overlapping notes is chosen. Returns true only when the
        /// selection changes to a different note; a miss clears the selection but returns false.
        /// </summary>
        private bool SelectLinkNote(Utilities.Geometry.Point point)
        {
            LinkNote lnk = null;
            foreach (DictionaryEntry item in IsolineHashtable)
            {
                Isoline isoline = (Isoline)item.Value;
                for(int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    lnk = subisoline.SelectLinkNote(point);
                    if(lnk != null)
                    {
                        break;
                    }
                }
                if(lnk != null)
                {
                    break;
                }
            }
            if (lnk == null)
            {
                cur_selected_link_note = null;
            }
            else if (lnk != cur_selected_link_note)
            {
                cur_selected_link_note = lnk;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Offers the point to each subisoline until one accepts it, so at most one note is added
        /// per call.
        /// </summary>
        private bool AddLinkNote(Utilities.Geometry.Point point)
        {
            foreach (DictionaryEntry item in IsolineHashtable)
            {
                Isoline isoline = (Isoline)item.Value;
                for(int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    if (subisoline.AddLinkNote(point))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void AutoGetLinkNotes()
        {
            foreach (DictionaryEntry item in IsolineHashtable)
            {
                Isoline isoline = (Isoline)item.Value;
                for(int i = 0; i < isoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subisoline = isoline.GetSubIsoline(i);
                    subisoline.AutoGetLinkNotes();
                }
            }
        }

        /// <summary>
        /// Keeps one subisoline flagged IsSelected at a time; selecting the subisoline already
        /// selected changes nothing.
        /// </summary>
        private void SelectSubisoline(SubIsoline subisoline)
        {
            if (cur_selected_subisoline == null)
            {
                cur_selected_subisoline = subisoline;
                cur_selected_subisoline.IsSelected = true;
            }
            else if (cur_selected_subisoline != subisoline)
            {
                UnselectSubisoline();
                cur_selected_subisoline = subisoline;
                cur_selected_subisoline.IsSelected = true;
            }
        }

        private void UnselectSubisoline()
        {
            if (cur_selected_subisoline != null)
            {
                cur_selected_subisoline.IsSelected = false;
                cur_selected_subisoline = null;
            }
        }

        /// <summary>
        /// Hit-tests the given point against each subisoline's path outline using a pen 40 wide. A
        /// miss unselects. A hit on another subisoline selects it. A hit on the selected one
        /// deletes its selected control point, if any, and marks it invalidated. The result is true
        /// in every case.
        /// </summary>
        private bool PointInSubisoline(Utilities.Geometry.Point point)
        {
            SubIsoline isoline = null;
            foreach (DictionaryEntry item in IsolineHashtable)
            {
                Isoline tempIsoline = (Isoline)item.Value;

                for(int i = 0; i < tempIsoline.GetSubIsolineCount(); ++i)
                {
                    SubIsoline subIsolineTemp = tempIsoline.GetSubIsoline(i);
                    using (Pen pen = new Pen(Color.Black,40))
                    {
                        if (subIsolineTemp.Path.IsOutlineVisible(point.ToPointF(), pen))
                        {
                            isoline = subIsolineTemp;
                            break;
                        }
                    }
                }
            }
            if (isoline == null)
            {
                UnselectSubisoline();
            }
            else if (isoline != cur_selected_subisoline)
            {
                SelectSubisoline(isoline);
            }
            else
            {
                if (isoline.cur_selected_index != -1)
                {
                    isoline.RemoveAt(isoline.cur_selected_index);
                    isoline.cur_selected_index = -1;
                    isoline.cur_selected_controlpoint = null;
                    isoline.invalidate = true;
                }
            }
            return true;
        }

        private void ReduceControlPoint(int factor)
        {
            foreach (DictionaryEntry item in IsolineHashtable)
            {
                Isoline isoline = (Isoline)item.Value;
                isoline.ReduceControlPoint(factor);
            }
        }

        /// <summary>
        /// Note mode selects a note at the screen point. Otherwise, when a subisoline is selected,
        /// it picks that subisoline's control point at the source point and reports the event as
        /// handled; with no selection the result is false.
        /// </summary>
        public bool OnMouseDown(Utilities.Geometry.Point source_point,
            Utilities.Geometry.Point screen_point)
        {
            bool rslt = false;
            if (IsEditLinkNote)
            {
                rslt = this.SelectLinkNote(screen_point);
            }
            else
            {
                if (!rslt && IsSelectedSubisoline)
                {
                    cur_selected_subisoline.SelectControlPoint(source_point);
                    rslt = true;
                }
            }
            return rslt;
        }

        /// <summary>
        /// Drags whatever OnMouseDown picked: the selected note's position along its subisoline, or
        /// the selected control point. Returns true only when something moved.
        /// </summary>
        public bool OnMouseMove(Utilities.Geometry.Point source_point,
            Utilities.Geometry.Point screen_point)
        {
            bool rslt = false;
            if (IsEditLinkNote)
            {
                if( cur_selected_link_note != null)
                {
                    SubIsoline subisoline = cur_selected_link_note.subisoline;
                    subisoline.MoveToLinkNote( source_point );
                    rslt = true;
                }
            }
            else
            {
                if (!rslt && IsSelectedSubisoline && cur_selected_subisoline.cur_selected_controlpoint != null)
                {
                    cur_selected_subisoline.MoveToControlPoint(source_point);
                    rslt = true;
                }
            }
            return rslt;
        }

        /// <summary>
        /// In note mode, a double-click on the selected note removes it from its subisoline's list;
        /// anywhere else it tries to add a note at the source point. Outside note mode it selects a
        /// subisoline or deletes the selected control point.
        /// </summary>
        public bool OnMouseDoubleClick(Utilities.Geometry.Point source_point, Utilities.Geometry.Point screen_point)
        {
            bool rslt = false;
            if (IsEditLinkNote)
            {
                if( cur_selected_link_note != null)
                {
                    if( cur_selected_link_note.PointInLinkNote( screen_point ))
                    {
                        //删除注记点
                        cur_selected_link_note.subisoline.LinkNoteList.Remove( cur_selected_link_note );
                        rslt = true;
                        return rslt;
                    }
                }
                
                if (AddLinkNote(source_point))
                {
                    rslt = true;
                    return rslt;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                rslt = PointInSubisoline(source_point);
            }
            return rslt;
        }

        /// <summary>
        /// Samples the gridded surface at a world position through the grid geometry, so it needs
        /// gridding or Import first.
        /// </summary>
        public double GetValueByPosition(double x, double y)
        {
            return GriddingGeometrization.GetValueByPosition(x, y);
        }

		/// <summary>
		/// disposed2 makes repeated calls return at once and is kept apart from the base class's
		/// own state. With disposing true, owned helpers are disposed and released, each isoline
		/// before its table is cleared. The base Dispose runs in either case.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed2) return;

			if (disposing)
			{
				if (open_filling_regions != null)
				{
				    open_filling_regions.Dispose();
				    open_filling_regions = null;
				}
				if (closed_filling_regions != null)
				{
				    closed_filling_regions.Dispose();
				    closed_filling_regions = null;
				}
				if (IsolineHashtable != null)
				{
				    foreach (Isoline item in IsolineHashtable.Values)
				    {
				        item.Dispose();
				    }
				    IsolineHashtable.Clear();
				    IsolineHashtable = null;
				}
				if (GriddingGeometrization != null)
				{
				    GriddingGeometrization.Dispose( );
				    GriddingGeometrization = null;
				}
				if (sampling_data != null)
				{
				    sampling_data.Dispose( );
				    sampling_data = null;
				}
				if (searchlines != null)
				{
				    searchlines.Dispose( );
				    searchlines = null;
				}
				if (virtual_edge_search_list != null)
				{
				    virtual_edge_search_list.Clear( );
				    virtual_edge_search_list = null;
				}
				if (borderlines != null)
				{
				    borderlines.Dispose( );
				    borderlines = null;
				}
				if (faultlines != null)
				{
				    faultlines.Dispose( );
				    faultlines = null;
				}
				if (levels != null)
				{
				    levels.Dispose();
				    levels = null;
				}
				if (smoothing != null)
				{
				    smoothing.Dispose();
				    smoothing = null;
				}
				if (link_notes != null)
				{
				    link_notes.Dispose();
				    link_notes = null;
				}
                cur_selected_subisoline = null;
				cur_selected_link_note = null;
				sampling_datatable = null;
				fault_datatable = null;
				boundary_datatable = null;
			}

			base.Dispose(disposing);

			disposed2 = true;
		}
	}
}
