/*
 * A sub-isoline is one open polyline or closed ring of IsolinePoint vertices at one elevation. It
 * also holds a copy of its vertices saved on first use, cached drawing data, and elevation labels
 * placed on segment indices. MeanValueSmoothing and ReduceControlPoint rebuild the vertices from
 * that saved copy instead of compounding earlier edits. Edits set invalidate, which makes Path,
 * XMinValue and Length recompute. Draw maps a copy of the vertices to screen, cuts the rotated
 * labels out of the clip, then draws the line and the selection boxes. Settings are read through
 * isoline.isolines, so isoline must be set.
 */
using System;
using System.Collections.Generic;
using MathNet.Numerics;
using Utilities.Geometry;
using Utilities;
using System.Runtime.Serialization;
using System.Drawing.Drawing2D;
using System.Drawing;
using Utilities.Transform;
using Utilities.StringFormat;


namespace ContourMap
{   
    [Serializable()]
    public class SubIsoline : List<IsolinePoint>, IDisposable
    {
        public const int c_insert_point_count = 6;//每根线最多允许加 6 个点
                      
        //保存原始点,以便可根据 Smooth 等进行多次作用 
        [NonSerialized]
        protected List<IsolinePoint> source_isolinepoint_list;
        /// <summary>
        /// The first read on an empty list snapshots the current vertices as clones, which carry no
        /// owner links; later reads return that same snapshot. After deserialization the field is
        /// null, and the next read snapshots the loaded vertices.
        /// </summary>
        public List<IsolinePoint> SourceIsolinePointList
        {
            get
            {
                if (source_isolinepoint_list == null)
                {
                    source_isolinepoint_list = new List<IsolinePoint>();
                }
                if (source_isolinepoint_list.Count == 0)
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        source_isolinepoint_list.Add(this[i].Clone());
                    }
                }
                return source_isolinepoint_list;
            }
        }

        public Isoline isoline;

        //--------------
        //绘图区---------
        public double Elevation  //高程
        {
            // The first vertex's elevation, or 0 for an empty line.
            get
            {
                if( this.Count > 0 )
                    return this[ 0 ].elevation;
                return 0;
            }
        }

        public bool IsPointVisible = true;
        public bool IsSelected = false;

        public int cur_selected_index = -1;
        public PointF last_move_point = PointF.Empty;

        /// <summary>
        /// Set by the constructor, smoothing, thinning and vertex moves; Path, XMinValue and Length
        /// rebuild their caches while it is true.
        /// </summary>
        public bool invalidate = false;//是否失效

        private int reduce_factor = 1;
        /// <summary>
        /// Setting it thins the vertices at once. 0 must not be used, since ReduceControlPoint
        /// divides by it once the source has more than two points.
        /// </summary>
        public int ReduceFactor {
            get { return reduce_factor;}
            set
            {
                reduce_factor = value;
                ReduceControlPoint( reduce_factor );
            }
        }
        
        //绘图区---------
	    //--------------

        //子段内的点------
        public IsolinePoint cur_selected_controlpoint;
        private bool use_path = false;//使用路径来绘制
        [NonSerialized]
        protected internal GraphicsPath path;//缓存的平滑路径
        /// <summary>
        /// Built in world coordinates from float copies of the vertices; Draw's path branch puts
        /// the view matrix on the Graphics instead of mapping the points.
        /// </summary>
        public GraphicsPath Path
        {
            get
            {
                // The path is rebuilt on every read while invalidate is set. The fill pass of Draw
                // clears the flag and drops the path, so the next read builds it from the vertices.
                if (path == null || invalidate == true)
                {
                    path = new GraphicsPath();
                    PointF[] s_polyline = this.ToPointArray();
                    if ( isoline.isolines.smoothing.SmoothingWay == Smoothing.eSmoothingWay.eBspline )
                    {
                        Helper.InterpolationSmoothingCurve(path, s_polyline, this.IsClosed, null);
                    }
                    else
                    {
                        if (this.IsClosed)
                        {
                            path.AddPolygon(s_polyline);
                        }
                        else
                        {
                            path.AddLines(s_polyline);
                        }
                    }
                }
                return path;
            }
        }
        /*
         * 得到最左边一点的 x 最小值
         */
        protected double _XMinValue = double.MaxValue;
        /// <summary>
        /// double.MaxValue doubles as the not-computed marker, so an empty line rescans on every
        /// read and returns double.MaxValue.
        /// </summary>
        public double XMinValue
        {
            get
            {
                // Recomputed from the current points while invalidate is set.
                if (_XMinValue == double.MaxValue || invalidate == true)
                {
                    _XMinValue = double.MaxValue;
                    //首先计算出 最小的 x值 
                    for (int i = 0; i < this.Count; i++)
                    {
                        IsolinePoint pt = this[i];
                        if (_XMinValue > pt.point.X)
                        {
                            _XMinValue = pt.point.X;
                        }
                    }
                }
                return _XMinValue;
            }

        }
        /// <summary>
        /// double.MinValue marks the length as not computed.
        /// </summary>
        protected internal double length = double.MinValue;
        public double Length
        {
            get
            {
                // The length is cached. It is recomputed from the current points while invalidate
                // is set, and after the fill pass of Draw drops it.
                if (length == double.MinValue || invalidate == true)
                {
                    length = 0.0;
                    int max_index = this.Count - 1;
                    if (this.IsClosed)
                    {
                        max_index = this.Count ;
                    }
                    for (int i = 0; i < max_index; i++)
                    {
                        IsolinePoint p1 = this[(i) % this.Count];
                        IsolinePoint p2 = this[(i + 1) % this.Count];
                        double dist = Lines.TwoPointDistance(p1.point, p2.point);
                        length += dist;
                    }
                    // A closed line walks all Count edges, including the one from the last point
                    // back to the first. For example, a closed 4-point square with sides of 10
                    // gives 40.
                    

                }
                return length;
            }
        }

        protected bool is_closed = false;
        public bool IsClosed
        {
            get { return is_closed; }
            set { is_closed = value; }
        }
        
        /// <summary>
        /// 图例.
        /// </summary>
        protected List<LinkNote> link_note_list = null;
        /// <summary>
        /// Created empty on first read.
        /// </summary>
        public List<LinkNote> LinkNoteList
        {
            get
            {
                if (link_note_list == null)
                {
                    link_note_list = new List<LinkNote>();
                }
                return link_note_list;
            }
            set
            {
                link_note_list = value;
            }
        }
        protected bool is_auto_link_note = false;
        /// <summary>
        /// Setting it regenerates the labels by interval whatever the new value is, which replaces
        /// any labels placed by hand.
        /// </summary>
        public bool IsAutoLinkNote
        {
            get { return is_auto_link_note; }
            set
            {
                is_auto_link_note = value;
                AutoGetLinkNotes();
            }
        }

        /// <summary>
        /// 用原始点恢复.
        /// </summary>
        public void Restore()
        {
            // The list, and with it the picked vertex, is cleared only when the source has at
            // least one point. With an empty source, the current points are left untouched.
            for (int i = 0; i < this.SourceIsolinePointList.Count; i++)
            {
                // The loop condition reads SourceIsolinePointList, which takes a snapshot first if
                // none exists; in that case the line is replaced by copies of itself. Restored
                // vertices are clones, so they have no edge, grid point or fault links.
                if (i == 0)
                {
                    this.Clear();
                    cur_selected_controlpoint = null;
                    cur_selected_index = -1;
                }
                // Copies are added, so later edits to point positions, such as
                // MoveToControlPoint, leave the saved originals as they are.
                this.Add(this.SourceIsolinePointList[i].Clone());
            }
        }

        /// <summary>
        /// 均值平滑,degree 为次数.
        /// </summary>
        public void MeanValueSmoothing(int degree)
        {
            // Each call starts again from the originals, so degree counts passes over the saved
            // shape: two calls with degree 2 give the same result, and degree 0 only restores.
            this.Restore();
            for (int i = 0; i < degree; i++)
            {
                this.OneMeanValueSmoothing();
            }
            this.invalidate = true;
        }

        //一次均值平滑:取相邻两点的中点
        void OneMeanValueSmoothing()
        {
            // capacity only sizes the buffer; in the open case the result holds one point more.
            int capacity = 0;
            if (this.IsClosed)
            {
                capacity = this.Count;
            }
            else
            {
                capacity = this.Count - 1;
            }
            List<IsolinePoint> list = new List<IsolinePoint>(capacity);
            if (this.IsClosed)
            {
                // On a closed ring each vertex moves to the midpoint of its edge to the next
                // vertex, and the count stays the same. Example: the square (0,0) (2,0) (2,2)
                // (0,2) becomes (1,0) (2,1) (1,2) (0,1). Each midpoint is a clone of the edge's
                // first vertex, so it keeps that elevation.
                for (int i = 0; i < this.Count; i++)
                {
                    IsolinePoint p1 = this[(i) % this.Count];
                    IsolinePoint p2 = this[(i + 1) % this.Count];
                    Utilities.Geometry.Point center = Utilities.Geometry.Point.GetCentralPoint(p1.point, p2.point);
                    IsolinePoint pt = p1.Clone();
                    pt.point = new Point(center.X, center.Y);
                    list.Add(pt);
                }
            }
            else
            {
                // An open line keeps both end vertices as the same objects and puts the n - 1 edge
                // midpoints between them, so n points become n + 1. Example: (0,0) (2,0) (2,2)
                // gives (0,0) (1,0) (2,1) (2,2). The line must hold at least one vertex, since
                // this[0] is read first.
                list.Add(this[0]);
                for (int i = 0; i < this.Count - 1; i++)
                {
                    IsolinePoint p1 = this[i];
                    IsolinePoint p2 = this[i + 1];
                    Utilities.Geometry.Point center = Utilities.Geometry.Point.GetCentralPoint(p1.point, p2.point);
                    IsolinePoint pt = p1.Clone();
                    pt.point = new Point(center.X, center.Y);
                    list.Add(pt);
                }
                list.Add(this[this.Count - 1]);
            }
            this.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                this.Add(list[i]);
            }
        }

        /// <summary>
        /// 按 factor 抽稀控制点.
        /// </summary>
        public void ReduceControlPoint(int factor)
        {
            List<IsolinePoint> source = this.SourceIsolinePointList;
            // With more than 10 * factor source points, the line keeps the first point, every
            // interior index divisible by factor, and the last point when open. Example: 40 open
            // points with factor 3 keep index 0, indices 3, 6 up to 36, and index 39, 14 points in
            // all.
            if (source.Count > 10 * factor)
            {
                List<IsolinePoint> list = new List<IsolinePoint>();
                list.Add(source[0]);
                for (int i = 1; i < source.Count - 1; i++)
                {
                    if (i % factor == 0)
                    {
                        list.Add(source[i]);
                    }
                }
                if (this.IsClosed == false)
                {
                    list.Add(source[source.Count - 1]);
                }
                this.Clear();
                cur_selected_controlpoint = null;
                cur_selected_index = -1;
                for (int i = 0; i < list.Count; i++)
                {
                    this.Add(list[i].Clone());
                }
            }
            else if (source.Count > 10)
            {
                //至少保留约 10 个点
                List<IsolinePoint> list = new List<IsolinePoint>(10);
                list.Add(source[0]);
                // Between 11 and 10 * factor points, a step is chosen that leaves about ten.
                // Example: 26 open points give step 24 / 8 = 3, keeping 0, then 1, 4, 7 up to 22,
                // and 25, ten points. With 10 points or fewer the vertices stay as they are.
                int step = this.IsClosed ? (source.Count - 1) / 9 : (source.Count - 2) / 8;
                if (step <= 0)
                {
                    step = 1;
                }
                for (int i = 1; i < source.Count - 1; i += step)
                {
                    list.Add(source[i]);
                }
                if (this.IsClosed == false)
                {
                    list.Add(source[source.Count - 1]);
                }
                this.Clear();
                cur_selected_controlpoint = null;
                cur_selected_index = -1;
                for (int i = 0; i < list.Count; i++)
                {
                    this.Add(list[i].Clone());
                }
            }
            // The flag is set even when the vertices were not changed.
            this.invalidate = true;
        }

        /*
        * 自动生成图例,按图例间距,每根线可有多个图例
        */
        public void AutoGetLinkNotes()
        {
            #region//按图例间距
            this.ByLinkNotesInterval();
            #endregion//按图例间距
        }
        //按间距算法
        void ByLinkNotesInterval()
        {
            this.LinkNoteList.Clear();
            double dist = 0.0;
            int max_index = this.Count - 1;
            if (this.IsClosed)
            {
                max_index = this.Count;
            }
            // Segment lengths are added up until the total passes LinkNoteInterval; a label then
            // goes on the segment that crossed it and the total restarts at 0. Example: with
            // interval 10 and five segments of 4, the totals are 4, 8 and 12, so one label goes on
            // segment 2; the totals then reach only 4 and 8. On a closed ring the closing segment
            // counts too.
            for (int i = 0; i < max_index; i++)
            {
                IsolinePoint p1 = this[(i) % this.Count];
                IsolinePoint p2 = this[(i + 1) % this.Count];

                {
                    double val = Lines.TwoPointDistance(p1.point, p2.point);
                    dist += val;
                    
                    // 如果已经累计距离
                    if (dist > isoline.isolines.link_notes.LinkNoteInterval)
                    {
                        LinkNote note = new LinkNote(this, i);
                        this.LinkNoteList.Add(note);
                        dist = 0;
                    }
                }
            }
        }

        // 取中心位置
        void CenterPosition()
        {
            // Puts one label at index Count / 2 on an open line and at Count / 3 on a closed one;
            // with 9 points that is 4 or 3.
            this.LinkNoteList.Clear();
            int pos = this.Count / 2;
            if (this.IsClosed == true)
            {
                pos = this.Count / 3;
            }
            if (pos != -1)
            {
                LinkNote note = new LinkNote(this, pos);
                this.LinkNoteList.Add(note);
            }

        }
        // 取段落中最长的段
        void MaxLineLength()
        {
            this.LinkNoteList.Clear();
            double max = double.MinValue;
            int index = -1;
            int max_index = this.Count - 1;
            if (this.IsClosed)
            {
                max_index = this.Count;
            }
            for (int i = 0; i < max_index ; i++)
            {
                IsolinePoint p1 = this[(i) % this.Count];
                IsolinePoint p2 = this[(i + 1) % this.Count];
                double val = Lines.TwoPointDistance2(p1.point, p2.point);
                // The strict comparison keeps the first of several equally long segments; an open
                // line with fewer than two points gets no label.
                if (val > max)
                {
                    max = val;
                    index = i;
                }
            }
            if (index != -1)
            {
                LinkNote note = new LinkNote(this, index);
                this.LinkNoteList.Add(note);
            }

        }
        LinkNote PointInLinkNoteRectangle(Utilities.Geometry.Point point)
        {
            // Returns the first label, in list order, whose area contains the point, or null.
            for (int i = 0; i < this.LinkNoteList.Count; i++)
            {
                LinkNote note = this.LinkNoteList[i];
                if (note.PointInLinkNote(point) == true)
                {
                    return note;
                }
            }
            return null;
        }

        public LinkNote SelectLinkNote(Utilities.Geometry.Point point)
        {


            LinkNote note = PointInLinkNoteRectangle(point);
           
            return note;
        }
        /*
        * 在 cp1,cp2 之间手动添加一个标签
        */
        public bool AddLinkNote(Utilities.Geometry.Point point)
        {
            Utilities.Geometry.Point p1 = point;
            int max_index = this.Count - 1;
            if (this.IsClosed)
            {
                max_index = this.Count;
            }
            for (int i = 0; i < max_index; i++)
            {
                Utilities.Geometry.Point p2 = this[(i) % this.Count].point;
                Utilities.Geometry.Point p3 = this[(i+ 1) % this.Count].point;

                // The first segment that SelectLine accepts and that has no label yet gets one. A
                // segment that already has a label is passed over, and later segments are still
                // tried.
                if (Lines.SelectLine(p1, p2, p3))
                {
                    bool exist = false;
                    for (int j = 0; j < this.LinkNoteList.Count; j++)
                    {
                        if (this.LinkNoteList[j].control_point_index == i)
                        {
                            exist = true;
                        }
                    }
                    if (exist == false)
                    {
                        LinkNote note = new LinkNote(this, i);
                        this.LinkNoteList.Add(note);
                        return true;
                    }
                }
            }
            return false;

        }

        /*
        * 将 LinkNote 移快到点击的 Point 处
        */
        public void MoveToLinkNote(Utilities.Geometry.Point point)
        {
            // The label moved is the one selected on the owning isolines, not one looked up in
            // this line's list. It goes to the segment whose two end vertices have the smallest
            // summed TwoPointDistance2 to the point, and to the earlier segment on a tie.
            LinkNote note = isoline.isolines.cur_selected_link_note;
            if (note != null)
            {
                double min_dist = double.MaxValue;
                int index = -1;
                int max_index = this.Count - 1;
                if (this.IsClosed)
                {
                    max_index = this.Count;
                }
                for (int i = 0; i < max_index; i++)
                {
                    IsolinePoint cp1 = this[(i) % this.Count];
                    IsolinePoint cp2 = this[(i + 1) % this.Count];
                    double dist = Lines.TwoPointDistance2(point, cp1.point);
                    dist += Lines.TwoPointDistance2(point, cp2.point);
                    if (dist < min_dist)
                    {
                        min_dist = dist;
                        index = i;
                    }
                }
                if (index != -1)
                {
                    note.control_point_index = index;
                }
            }


        }

        /// <summary>
        /// Adds a label on each segment that crosses the segment p1-p2 and returns whether any was
        /// added; one call can add several, and existing labels at the same index are not checked.
        /// On an open line the wrap-around pair from the last vertex to the first is skipped.
        /// </summary>
        public bool AddIsolineNote(Point p1, Point p2)
        {
            bool flag = false;
            for (int i = 0; i < this.Count; i++)
            {
                IsolinePoint cp1 = this[(i) % this.Count];
                IsolinePoint cp2 = this[(i + 1) % this.Count];
                if ( i == this.Count - 1 )
                {
                    if (this.IsClosed == true)
                    {
                        if (Lines.IsIntersect(cp1.point, cp2.point, p1, p2) == true)
                        {
                            // On a closed line, the closing edge is tested here, and the loop
                            // breaks so the same edge is not labelled again below.
                            this.LinkNoteList.Add(new LinkNote(this, i));
                            flag = true;
                            break;

                        }
                    }
                    else
                    {
                        break;//最后一个点不处理默认成 Intersect 情况
                    }
                }
                if (Lines.IsIntersect(cp1.point, cp2.point, p1, p2) == true)
                {
                    this.LinkNoteList.Add(new LinkNote(this, i));
                    flag = true;
                }
               
            }
            return flag;
        }

        /*
        * 进入操作节点
        */
        int TestControlPoint(Utilities.Geometry.Point point) 
        {
            int index = -1;
            for( int i = 0; i < this.Count;i++ )
            {
                IsolinePoint pt = this[i];
                // A 16 by 16 box around each vertex is tested in order, and the first box
                // containing the point wins; -1 means no vertex was hit.
                Utilities.Geometry.Rectangle rect = Utilities.Geometry.Rectangle.FromCentralPoint( pt.point, 16, 16 );
                if( rect.Contains( point ) == true )
                {
                    index = i; break;
                }
            }

            return index;
        }
        public void SelectControlPoint(Utilities.Geometry.Point point)
        {
            IsolinePoint pt = null;
            int index = TestControlPoint(point);
            if (index != -1)
            {
                 pt = this[index];
            }
            // A miss sets the index to -1 and the point to null, which clears the selection;
            // hitting the same index again changes nothing.
            if (cur_selected_index != index)
            {

                cur_selected_controlpoint = pt;
                cur_selected_index = index;

            }

        }
        /*
        * 移动控制点
        */
        public bool MoveToControlPoint(Utilities.Geometry.Point point)
        {
            // Returns false when nothing is selected, or when the selected vertex is an end of an
            // open line.
            if (cur_selected_index != -1 && this.IsClosed == false)//不闭合的线首尾端点不移动
            {
                if (cur_selected_index == 0 || cur_selected_index == this.Count - 1)
                {
                    return false;
                }
            }
            if (cur_selected_controlpoint != null)
            {
                // The point object is changed in place. Restore and ReduceControlPoint put copies
                // of the saved originals in the line, so those stay as they are.
                cur_selected_controlpoint.point.X = point.X;
                cur_selected_controlpoint.point.Y = point.Y;
                this.invalidate = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A closed line also accepts Count, because Draw checks index + 1 and wraps it to 0. With
        /// 5 points, a label at 4 passes on a closed line and fails on an open one.
        /// </summary>
        bool IsIndexValid(int index) {
            if (IsClosed)
            {
                return index >= 0 && index <= this.Count;                             
            }
            else
            {
                return index >= 0 && index < this.Count ;
            }
        }
        /*
        * 得到附近的点
        */
        List<IsolinePoint> GetNearControlPointArray( int index ) 
        {
            // Collects up to five vertices, from index - 2 to index + 2; index itself is not
            // wrapped. A closed line wraps the neighbours and repeats vertices when Count is under
            // 5: index 0 of three gives 1, 2, 0, 1, 2. An open line drops positions outside the
            // list.
            List<IsolinePoint> list = new List<IsolinePoint>(); 
            
            int i = index - 2;
            if (this.IsClosed)
            {
                i = (index - 2 + this.Count) % this.Count;
            }
            if ( i >= 0 && i < this.Count )
            {
                list.Add( this[ i ] );
            }
            

             i = index - 1;
             if (this.IsClosed)
             {
                 i = (index - 1 + this.Count) % this.Count;
             }
             
             if (i >= 0 && i < this.Count)
             {
                 list.Add(this[i]);
             }
             
            i = index;
             if (i >= 0 && i < this.Count)
             {
                 list.Add(this[(0 + i) % this.Count]);
             }

             i = index + 1;
             if (this.IsClosed)
             {
                 i = (index + 1 + this.Count) % this.Count;
             }
             if (i >= 0 && i < this.Count)
             {
                 list.Add(this[i]);
             }
             
             i = index + 2;
             if (this.IsClosed)
             {
                 i = (index + 2 + this.Count) % this.Count;
             }
             if (i >= 0 && i < this.Count)
             {
                 list.Add(this[i]);
             }
	        return list; 
        }

        /// <summary>
        /// 转化为数组.
        /// </summary>
        public Utilities.Geometry.Point[] ToPointArray2()
        {
            Utilities.Geometry.Point[] s_polyline = new Utilities.Geometry.Point[Count];
            for (int i = 0; i < Count; i++)
            {
                // Cloned, so mapping the array to screen in Draw leaves the stored vertices in
                // world coordinates.
                s_polyline[i] = this[i].point.Clone();
            }
            return s_polyline;
        }
        /// <summary>
        /// Narrowed to float, with no view mapping applied.
        /// </summary>
        public PointF[] ToPointArray()
        {
            PointF[] s_polyline = new PointF[Count];
            for (int i = 0; i < Count; i++)
            {
                s_polyline[i].X = (float)this[i].point.X;
                s_polyline[i].Y = (float)this[i].point.Y;
            }
            return s_polyline;
        }
        //反转
        public PointF[] ToReversePointArray()
        {
            // Element k holds vertex Count - 1 - k, so the first entry is the last vertex.
            PointF[] s_polyline = new PointF[Count];
            for (int i = Count - 1; i >= 0; --i)
            {
                s_polyline[Count - 1 - i].X = (float)this[i].point.X;
                s_polyline[Count - 1 - i].Y = (float)this[i].point.Y;
            }
            return s_polyline;
        }
        
        /// <summary>
        ///Draw subline 
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="matrix"></param>
        public void Draw(Graphics graphics, TransformMatrix matrix)
        {
            Draw(graphics, matrix, true);
        }
        /// <summary>
        /// The path branch draws the cached Path with the view matrix set on the Graphics; the
        /// other branch draws mapped points directly.
        /// </summary>
        private void Draw(Graphics graphics, TransformMatrix matrix, bool other)
        {          
            if (use_path)
            {
                graphics.Transform = matrix.matrix.Clone();
                graphics.DrawPath(this.isoline.pen.ToPen(), this.Path);
                graphics.ResetTransform();

            }
            else
            {
                // Fewer than two vertices draw nothing, so no clip regions are taken and the
                // regions from the last draw stay in place.
                if (Count < 2)
                    return;
                //--------
                Utilities.Geometry.Point[] s_polyline = ToPointArray2();
                if (matrix.IsIdentity == false)
                {
                    matrix.WorldToScreen(s_polyline);
                }
                PointF[] screen_polyline = Utilities.Geometry.Point.ToPointFArray(s_polyline);
                //---------

                if (old_clip_region != null) { old_clip_region.Dispose(); }
                // The regions from the previous draw are released here, since the fields keep them
                // alive between draws. Graphics.Clip returns a new Region on each read, so the two
                // copies are independent: labels are cut out of new_clip_region while
                // old_clip_region keeps the caller's clip.
                if (new_clip_region != null) { new_clip_region.Dispose(); }
                old_clip_region = graphics.Clip;
                new_clip_region = graphics.Clip;


                //draw link notes
                if (isoline.isolines.link_notes.IsLinkNoteVisible == true)
                {
                    for (int i = 0; i < this.LinkNoteList.Count; i++)
                    {
                        LinkNote note = this.LinkNoteList[i];
                        int index = note.control_point_index;

                        // Both ends of the label's segment must be valid; IsIndexValid lets a
                        // closed line reach its wrap-around segment.
                        if (IsIndexValid(index) && IsIndexValid(index + 1))
                        {
                            PointF p1 = screen_polyline[index];
                            PointF p2 = screen_polyline[(index + 1) % screen_polyline.Length];
                            // The label box is centred on the segment's midpoint and sized to the
                            // formatted elevation text in the label font.
                            PointF p = new PointF((p1.X + p2.X) * 0.5f, (p1.Y + p2.Y) * 0.5f);
                            RectangleF rect = new RectangleF(p, new SizeF(0, 0));

                            String text = this.Elevation.ToString(Utilities.StringFormat.StringFormat.DecimalPrecisionFormat[isoline.isolines.link_notes.LinkNoteDecimalPrecisionFormat]);
                            SizeF size = graphics.MeasureString(text, this.isoline.isolines.link_notes.LinkNoteFont);
                            rect.Inflate(size.Width / 2, size.Height / 2);
                            //绘图
                            double angle = Lines.GetSlopeAngleFromLine(new Point(p1.X, p1.Y), new Point(p2.X, p2.Y));
                            // The text and box are drawn under a new transform that only rotates
                            // about the midpoint by the segment's slope, since the points are
                            // already in screen coordinates. It replaces any transform already on
                            // the Graphics.
                            double degree = MathNet.Numerics.Trig.RadianToDegree(angle);
                            Matrix og = new Matrix();//创建一个变换矩阵对象
                            og.RotateAt((float)degree, p);
                            graphics.Transform = og;//按线的斜率旋转坐标系
                            //绘制Label

                            using (SolidBrush brush = new SolidBrush(isoline.isolines.link_notes.LinkNoteFontColor))
                            {
                                graphics.DrawString(text, isoline.isolines.link_notes.LinkNoteFont, brush, rect.X, rect.Y);
                            }
                            // In label editing mode the selected label gets a red frame and the
                            // others a blue one.
                            if (isoline.isolines.IsEditLinkNote)
                            {
                                if (note == isoline.isolines.cur_selected_link_note)
                                {
                                    using (Pen pen = new Pen(Color.Red))
                                    {
                                        graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
                                    }
                                }
                                else
                                {
                                    using (Pen pen = new Pen(Color.Blue))
                                    {
                                        graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
                                    }
                                }
                            }
                            graphics.ResetTransform();//还原到未变换的坐标系统
                            
                            // The box is grown by 2 units and given the same rotation, so the
                            // region matches the drawn label with a small margin. It is stored on
                            // the label and cut out of the line's clip.
                            rect.Inflate(2, 2);
                            Region region = new Region(rect);
                            region.Transform(og);
                            og.Dispose();
                            new_clip_region.Exclude(region);
                            this.LinkNoteList[i].region = region;

                        }
                    }
                }

                //draw isoline

                graphics.SetClip(new_clip_region, CombineMode.Replace);
                // Drawing under the reduced clip keeps the line out of the label boxes; the
                // caller's clip is put back right after.
                if (isoline.isolines.smoothing.SmoothingWay == Smoothing.eSmoothingWay.eBspline)
                {
                    Helper.InterpolationSmoothingCurve(graphics, screen_polyline, this.IsClosed, this.isoline.pen.ToPen());
                }
                else
                {
                    if (this.IsClosed)
                    {
                        graphics.DrawPolygon(this.isoline.pen.ToPen(), screen_polyline);
                    }
                    else
                    {
                        graphics.DrawLines(this.isoline.pen.ToPen(), screen_polyline);
                    }
                }

                graphics.SetClip(old_clip_region, CombineMode.Replace);

                //draw selected

                if (this.IsSelected == true)
                {
                    // Each vertex gets an 8 by 8 box, yellow for the picked vertex and green for
                    // the rest.
                    for (int i = 0; i < screen_polyline.Length; i++)
                    {
                        PointF p1 = screen_polyline[(i) % screen_polyline.Length];
                        PointF p2 = screen_polyline[(i + 1) % screen_polyline.Length];
                        if (i == this.cur_selected_index)
                        {
                            System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)p1.X - 4, (int)p1.Y - 4, 8, 8);
                            using (SolidBrush brush = new SolidBrush(Color.Yellow))
                            {
                                graphics.FillRectangle(brush, rect);
                            }
                        }
                        else
                        {
                            System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)p1.X - 4, (int)p1.Y - 4, 8, 8);
                            using (SolidBrush brush = new SolidBrush(Color.Green))
                            {
                                graphics.FillRectangle(brush, rect);
                            }
                        }
                    }

                }
            }




        }
        //--------------

        [NonSerialized]
        private Region old_clip_region = null;
        /// <summary>
        /// Kept between draws so the next draw can dispose them; not serialized.
        /// </summary>
        [NonSerialized]
        private Region new_clip_region = null;
        [NonSerialized]
        private bool disposed = false;

        public enum OperationType
        {            
            eAllControlPoint,
            eRemoveControlPoint,
            eMoveControlPoint,
            eSelectControlPoint,
        }

        /// <summary>
        /// Starting as invalid makes the first reads of Path, XMinValue and Length compute their
        /// values.
        /// </summary>
        public SubIsoline()
        {
            this.invalidate = true;
        }

        /// <summary>
        /// Resets the transient caches after loading, so the next read of SourceIsolinePointList
        /// snapshots the loaded vertices.
        /// </summary>
        [OnDeserialized()]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            this.source_isolinepoint_list = null;
            this.old_clip_region = null;
            this.new_clip_region = null;
            this.path = null;
        }

        ~SubIsoline()
        {
            Dispose( false );
        }

        public void Dispose()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }
        protected virtual void Dispose( bool disposing )
        {
            if( this.disposed == true )
            {
                return;
            }
            if( disposing == true )
            {
                // The point objects in both the list and the source copy are disposed. Restore
                // and ReduceControlPoint put copies in the list, so each object is disposed once.
                this.isoline = null;
                this.cur_selected_controlpoint = null;
                if( this.source_isolinepoint_list != null )
                {
                    foreach( IsolinePoint pt in this.source_isolinepoint_list )
                    {
                        pt.Dispose();
                    }
                    this.source_isolinepoint_list.Clear();
                    this.source_isolinepoint_list = null;
                }
               
                foreach (IsolinePoint pt in this)
                {
                    pt.Dispose();
                }
                this.Clear();

                // Labels are disposed and their list emptied but kept; the clip regions and the
                // cached path are disposed last.
                if (this.link_note_list != null)
                {
                    foreach (LinkNote note in this.link_note_list)
                    {
                        note.Dispose();
                    }
                    this.link_note_list.Clear();
                }

                if (new_clip_region != null) { new_clip_region.Dispose(); new_clip_region = null; }
                if (old_clip_region != null) { old_clip_region.Dispose(); old_clip_region = null; }

                if (path != null) { path.Dispose(); this.path = null; }
            }
            this.disposed = true;
        }
    }
}
