/*
 * Holds the ordered points of one part of an isoline and lets a user edit them as control points:
 * hit-testing in screen space, selecting, moving, deleting, and thinning the points by a factor.
 * Whether the curve is closed is read from the first point's closed flag, and that choice changes
 * how segments, ends and neighbour windows are handled throughout. Edits set the invalidate flag
 * so Path and XMinValue are recomputed, and the edit methods that take a Graphics call
 * DrawReversibleSubisoline once before and once after changing the points. Points are stored
 * untransformed and pass through the TransformMatrix only for drawing and hit-testing.
 */
namespace Isoline
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using GDI;

    /// <summary>
    /// 等值线副线对象，所有的等值线有主线和副线组成
    /// </summary>
    public class SubIsoline : List<IsolinePoint>
    {
        /// <summary>
        /// X 轴最小值
        /// </summary>
        protected float _XMinValue = float.MaxValue;

        /// <summary>
        /// 等值副线绘图路径
        /// </summary>
        protected GraphicsPath path = null;

        /// <summary>
        /// 等值副线上的转折点数量
        /// </summary>
        public const int c_insert_point_count = 6;

        /// <summary>
        /// 原始的等值副线上的拐点列表
        /// </summary>
        private List<IsolinePoint> source_isolinepoint_list = null;

        /// <summary>
        /// 父亲 isoline 等值线指针（副线属于等值线m主线之一）
        /// </summary>
        public Isoline isoline = null;

        /// <summary>
        /// 当前选择的控制点 有可能为空
        /// </summary>
        public IsolinePoint cur_selected_controlpoint = null;

        /// <summary>
        /// 操作子值线的类型
        /// </summary>
        public enum OperationType
        {
            /// <summary>
            /// 变换所有控制点
            /// </summary>
            eAllControlPoint = 0,
            /// <summary>
            /// 删除一个控制点
            /// </summary>
            eRemoveControlPoint = 1,
            /// <summary>
            /// 移动一个控制点
            /// </summary>
            eMoveControlPoint = 2,
            /// <summary>
            /// 选择一个控制点
            /// </summary>
            eSelectControlPoint = 3,
        }

        /// <summary>
        /// 缩小因子
        /// </summary>
        private int reduce_factor = 1;

		/// <summary>
		/// 点是否显示
		/// </summary>
		public bool IsPointVisible = true;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected = false;

		/// <summary>
		/// 等值点数据
		/// </summary>
		public MarchingLine marching_line = new MarchingLine();

	    /// <summary>
	    /// 当前选择的控制点在 List 的索引
	    /// </summary>
	    public int cur_selected_index = -1;

	    /// <summary>
	    /// 上次移动的位置
	    /// </summary>
	    public PointF last_move_point = PointF.Empty;

        /// <summary>
        /// 是否使路径无效，需要重新构造路径
        /// </summary>
        public bool invalidate = false;

        /// <summary>
        /// 是否用路径构造方法，还是 GDI 方法
        /// </summary>
        private bool use_path = false;

        /// <summary>
        /// 是否插值绘制曲线
        /// </summary>
        public bool IsSmoothing = false;

        /// <summary>
        /// get set 抽稀因子
        /// </summary>
        public int ReduceFactor
        {
            get { return reduce_factor; }
            set
            {
                // Assigning the factor thins the points at once, even when the value is unchanged;
                // ReduceControlPoint describes how the factor is applied.
                reduce_factor = value;
                ReduceControlPoint(reduce_factor);
            }
        }

        /// <summary>
        /// get 得到绘制路径
        /// </summary>
        public GraphicsPath Path
        {
            get
            {
                // The path is built lazily and cached. While invalidate is set it is rebuilt on
                // every read, because this getter does not clear the flag.
                if (path == null || invalidate)
                {
                    path = new GraphicsPath();
                    // Points are used in stored coordinates; DrawSubisoline applies the matrix to
                    // the graphics instead.
                    PointF[] point_array = ToPointArray(0, this.Count);

                    if (IsSmoothing)
                    {
                        Helper.InterpolationSmoothingCurve(path, point_array, IsClosed, null);
                    }
                    else
                    {
                        // Adds one line per consecutive pair. The last index only yields the
                        // segment back to point 0, and only when the curve is closed; e.g. three
                        // open points give 0-1 and 1-2, and closing adds 2-0.
                        for (int i = 0; i < this.Count; ++i)
                        {
                            IsolinePoint start = this[i % this.Count];
                            IsolinePoint end = this[(i + 1) % this.Count];
                            if (i == this.Count - 1)
                            {
                                if (this.IsClosed)
                                {
                                    path.AddLine(start.ToStdPoint(), end.ToStdPoint());
                                }

                            }
                            else
                                path.AddLine(start.ToStdPoint(), end.ToStdPoint());

                        }
                    }
                }

                return path;

            }
        }

        /// <summary>
        /// get X 轴最小值
        /// </summary>
        public float XMinValue
        {
            get
            {
                // float.MaxValue marks a value not yet computed. An empty list keeps that value,
                // so the scan is repeated on each read.
                if (_XMinValue == float.MaxValue || invalidate)
                {
                    _XMinValue = float.MaxValue;
                    for (int i = 0; i < this.Count; ++i)
                    {
                        IsolinePoint point = this[i];
                        if( _XMinValue > point.point.X )
                        {
                            _XMinValue = point.point.X;
                        }
                    }
                }

                return _XMinValue;
            }
        }

        /// <summary>
        /// 是否闭合
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // Closedness comes from the first point only; an empty list counts as open.
                if (Count > 0)
                {
                    return this[0].closed;
                }
                else
                    return false;
            }
        }
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public SubIsoline()
        {
        }

        /// <summary>
        /// 生成坐标数组
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public PointF[] ToPointArray(int index, int count)
        {
            // Copies count points starting at index into a new array; index + count must not
            // exceed Count.
            PointF[] point_list = new PointF[count];
            for (int i = index; i < index + count; i++)
            {
                IsolinePoint point = this[i];
                point_list[i - index].X = point.point.X;
                point_list[i - index].Y = point.point.Y;
            }

            return point_list;
        }
        public PointF[] ToReversePointArray(int index, int count)
        {
            // Walks backwards from index, so element 0 is this[index]; e.g. index 5 and count 3
            // give points 5, 4 and 3. index - count + 1 must not be negative.
            PointF[] point_list = new PointF[count];
            for (int i = index; i > index - count; i--)
            {
                IsolinePoint point = this[i];
                point_list[index - i].X = point.point.X;
                point_list[index - i].Y = point.point.Y;
            }

            return point_list;
        }
        
        /// <summary>
        /// 求子线与p1p2之间的线段相交情况
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public bool AddIsolineNote(PointF p1, PointF p2)
        {
            // Tests each segment against p1-p2 and sets is_link_note on both ends of every
            // crossing segment; returns whether any segment crossed.
            bool flag = false;
            for (int i = 0; i < this.Count; ++i)
            {
                IsolinePoint start = this[i % this.Count];
                IsolinePoint end = this[(i + 1) % this.Count];
                // At the last index only a closed curve has a segment, the one back to point 0; an
                // open curve stops here.
                if (i == this.Count - 1)
                {
                    if (this.IsClosed )
                    {
                        if( Helper.IsIntersect(start.ToStdPoint(), end.ToStdPoint(), p1, p2) )
                        {
                            start.is_link_note = end.is_link_note = true;
                            flag = true;
                            // The closing segment is the last one tested, so leaving the loop here
                            // skips nothing.
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    // 判断线段相交
                    if( Helper.IsIntersect(start.ToStdPoint(), end.ToStdPoint(), p1, p2) )
                    {
                        start.is_link_note = end.is_link_note = true;
                        flag = true;
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// 判断是否是控制点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public int TestControlPoint(PointF point, TransformMatrix matrix)
        {
            // Returns the index of the first point whose 8 by 8 screen box contains point, or -1
            // when none does; point is compared in screen space.
            int selected = -1;
            PointF[] point_temp;
            for (int i = 0; i < this.Count; ++i)
            {
                IsolinePoint iso_point = this[i];
                point_temp = new PointF[1];
                point_temp[0].X = iso_point.point.X;
                point_temp[0].Y = iso_point.point.Y;
                // Stored points are mapped to screen space only when the matrix is not the
                // identity.
                if( !matrix.IsIdentity )
                {
                    matrix.TransformPointArray(point_temp);
                }

                // Rounds the screen position, then builds a box reaching 4 pixels to each side;
                // e.g. (10.4, 20.6) becomes (10, 21), so X from 6 to below 14 and Y from 17 to
                // below 25 count as a hit.
                point_temp[0].X = (float)(Math.Round(point_temp[0].X));
                point_temp[0].Y = (float)(Math.Round(point_temp[0].Y));

                RectangleF r = new RectangleF(point_temp[0].X - 4, point_temp[0].Y - 4, 8, 8);
                if (r.Contains(point))
                {
                    selected = i;
                    break;
                }
            }

            return selected;
        }

        /// <summary>
        /// 删除一个控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        /// <returns>是否变成异常曲线</returns>
        public bool RemoveControlPoint(PointF point, Graphics graphics, TransformMatrix matrix)
        {
            // point is in screen coordinates, as in every hit test here.
            int select = TestControlPoint(point, matrix);

            // 首尾两个点不能删除
            if (!IsClosed)
            {
                // The two ends of an open curve are never removed, and the call reports false.
                if (select == 0 || select == (this.Count - 1))
                {
                    return false;
                }
            }

            if (select != -1)
            {
                // The old curve is drawn before the removal and the new one after, keeping the two
                // reversible draws paired.
                DrawReversibleSubisoline(graphics, matrix);

                this.RemoveAt(select);
                // After a removal the curve is drawn smoothed.
                this.IsSmoothing = true;

                // Removing the selected point clears the selection. Removing an earlier point
                // moves cur_selected_index back by one, so it still names the selected object.
                if (select == this.cur_selected_index)
                {
                    this.cur_selected_controlpoint = null;
                    this.cur_selected_index = -1;
                }
                else if (select < this.cur_selected_index)
                {
                    this.cur_selected_index--;
                }

                // Marks Path and XMinValue for rebuilding.
                invalidate = true;
                DrawReversibleSubisoline(graphics, matrix);

                // True only when a point was removed. On a closed curve, removing point 0 means
                // IsClosed is afterwards read from the new first point.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 选择一个控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        public void SelectControlPoint(PointF point, Graphics graphics, TransformMatrix matrix)
        {
            IsolinePoint cur_point = null;
            // Clicking away from every point yields -1, which clears the selection.
            int selected = TestControlPoint(point, matrix);
            if (selected != -1)
            {
                cur_point = this[selected];
            }

            // Nothing is redrawn when the hit index equals the current selection.
            if (this.cur_selected_index != selected)
            {
                DrawReversibleSubisoline(graphics, matrix);

                this.cur_selected_controlpoint = cur_point;
                this.cur_selected_index = selected;
                this.IsSmoothing = true;

                DrawReversibleSubisoline(graphics, matrix);
            }
        }

        /// <summary>
        /// 移动一个控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="graphics"></param>
        public void MoveControlPoint(PointF point, Graphics graphics, TransformMatrix matrix)
        {
            // 非闭合曲线的首尾两个点不能移动
            if (this.cur_selected_index != -1 && !IsClosed)
            {
                // The ends of an open curve stay fixed, so a selected end is not moved.
                if (this.cur_selected_index == 0 || this.cur_selected_index == (this.Count - 1))
                {
                    return;
                }
            }

            if (this.cur_selected_controlpoint != null)
            {
                DrawReversibleSubisoline(graphics, matrix);

                // point arrives in screen space and is mapped back through Logic_to_Physics into
                // stored coordinates before it is written.
                if( !matrix.IsIdentity )
                {
                    matrix.Logic_to_Physics(ref point);
                }
                // The selected point object itself changes, so every list holding that object sees
                // the new position.
                this.cur_selected_controlpoint.point.X = point.X;
                this.cur_selected_controlpoint.point.Y = point.Y;
                this.IsSmoothing = true;
                invalidate = true;

                DrawReversibleSubisoline(graphics, matrix);
            }
        }

        /// <summary>
        /// 绘制可反显副线
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="matrix"></param>
        public void DrawReversibleSubisoline(Graphics graphics, TransformMatrix matrix)
        {
            // Draws nothing for an empty or unselected curve. The edit methods call it twice
            // around each change, once with the old points and once with the new.
            if ( this.Count <= 0 ) return;

            if (IsSelected)
            {
                GDIDraw draw = new GDIDraw();
                draw.Begin(graphics);
                PointF[] point_array = ToPointArray(0, this.Count);

                if( !matrix.IsIdentity )
                {
                    matrix.TransformPointArray(point_array);
                }

                // Each point gets an 8 by 8 box centred on its truncated screen position: yellow
                // for the selected index and green for the rest.
                for (int i = 0; i < point_array.Length; ++i)
                {
                    PointF point1 = point_array[i % point_array.Length];
                    if (i == this.cur_selected_index)
                    {
                        Rectangle xorRect = new Rectangle((int)point1.X - 4, (int)point1.Y - 4, 8, 8);
                        draw.FillXORRectangle(xorRect, Color.Yellow);
                    }
                    else
                    {
                        Rectangle xorRectNot = new Rectangle((int)point1.X - 4, (int)point1.Y - 4, 8, 8);
                        draw.FillXORRectangle(xorRectNot, Color.Green);
                    }

                }

                // The curve is always drawn smoothed here, whatever IsSmoothing holds.
                Helper.InterpolationSmoothingCurve(draw, point_array, IsClosed, null);

                draw.End();
            }
        }
        
        /// <summary>
        /// 重置 user_data
        /// </summary>
        public void ResetControlPoints()
        {
            // Clears the user_data mark on every point; InvalidateControlPoints calls it before
            // marking a new set.
            for (int i = 0; i < this.Count; ++i)
            {
                this[i].user_data = null;
            }
        }
                
        /// <summary>
        /// 管理副线上控制点的无效
        /// </summary>
        /// <param name="op">操作类型</param>
        public void InvalidateControlPoints(OperationType op)
        {
            // Sets user_data = 1 on the points an operation affects: all of them, only the
            // selected one, or, for moves and removals, a window of five around the selected
            // index.
            switch (op)
            {
                case OperationType.eAllControlPoint:
                    for (int i = 0; i < this.Count; ++i)
                    {
                        this[i].user_data = 1;
                    }
                    break;
                case OperationType.eSelectControlPoint:
                    {
                        ResetControlPoints();

                        // 这里无法判断选择的点是否和当前控制点相同
                        int index = this.cur_selected_index;
                        // A selection of -1, or one outside the list, marks nothing.
                        if (index >= 0 && index < this.Count)
                        {
                            this[index].user_data = 1;
                        }
                    }
                    break;
                case OperationType.eRemoveControlPoint:
                case OperationType.eMoveControlPoint:
                    {
                        ResetControlPoints();

                        if (IsClosed)
                        {
                            // 当闭合曲线的点少于5时直接无效所有
                            if (this.Count <= 5)
                            {
                                // A closed curve of five points or fewer is marked whole, since
                                // the five-point window would cover all of it or wrap onto itself.
                                for (int i = 0; i < this.Count; ++i)
                                {
                                    this[i].user_data = 1;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < 5; ++i)
                                {
                                    // Indices wrap around the closed curve; e.g. Count 8 and
                                    // selection 0 mark 6, 7, 0, 1 and 2.
                                    int index = (this.cur_selected_index - 2 + i + this.Count) % this.Count;
                                    this[index].user_data = 1;
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < 5; ++i)
                            {
                                // On an open curve the window is clipped; e.g. selection 1 marks
                                // 0, 1, 2 and 3.
                                int index = this.cur_selected_index - 2 + i;
                                if (index >= 0 && index < this.Count)
                                {
                                    this[index].user_data = 1;
                                }
                            }

                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// 选择一个控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="matrix"></param>
        public void SelectControlPoint(PointF point, TransformMatrix matrix)
        {
            // Same hit test and selection update as the graphics overload, but with no drawing and
            // IsSmoothing left as it is.
            IsolinePoint cur_point = null;
            int selected = TestControlPoint(point, matrix);
            if (selected != -1)
            {
                cur_point = this[selected];
            }

            if (this.cur_selected_index != selected)
            {
                this.cur_selected_controlpoint = cur_point;
                this.cur_selected_index = selected;
            }
        }

        /// <summary>
        /// 移动一个控制点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="matrix"></param>
        public bool MoveControlPoint(PointF point, TransformMatrix matrix)
        {
            // 非闭合曲线的首尾两个点不能移动
            if (this.cur_selected_index != -1 && !IsClosed)
            {
                // The ends of an open curve stay fixed, and false is returned.
                if (this.cur_selected_index == 0 || this.cur_selected_index == (this.Count - 1))
                {
                    return false;
                }
            }

            if (this.cur_selected_controlpoint != null)
            {
                // Same move as the graphics overload, without drawing or turning smoothing on;
                // returns true only when a point was moved.
                if( !matrix.IsIdentity )
                {
                    matrix.Logic_to_Physics(ref point);
                }
                this.cur_selected_controlpoint.point.X = point.X;
                this.cur_selected_controlpoint.point.Y = point.Y;
                invalidate = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// 绘制副线
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="matrix"></param>
        public void DrawSubisoline(Graphics graphics, TransformMatrix matrix)
        {
            // 使用路径绘制线段，其实也包括控制点
            if (use_path)
            {
                // The path holds stored coordinates, so a copy of the matrix is set on graphics
                // for the draw and then reset.
                graphics.Transform = matrix.matrix.Clone();
                graphics.DrawPath(this.isoline.pen, this.Path);
                graphics.ResetTransform();
            }
            else
            {
                // Fewer than two points draw nothing on this branch.
                if ( this.Count < 2 ) return;

                PointF[] point_array = ToPointArray(0, this.Count);

                if( ! matrix.IsIdentity )
                {
                    matrix.TransformPointArray(point_array);
                }

                // With smoothing on, the helper draws a curve through the screen points. Otherwise
                // straight segments join them, plus a segment from the last point back to the
                // first when the curve is closed.
                if (IsSmoothing)
                {
                    Helper.InterpolationSmoothingCurve(graphics, point_array, IsClosed, this.isoline.pen);
                }
                else
                {
                    graphics.DrawLines(this.isoline.pen, point_array);
                    if (IsClosed)
                    {
                        graphics.DrawLine(this.isoline.pen, point_array[this.Count - 1], point_array[0]);
                    }
                }
            }
        }

        /// <summary>
        /// 绘制控制点
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="matrix"></param>
        public void DrawControlPoints(Graphics graphics, TransformMatrix matrix)
        {
            if ( this.Count <= 0 ) return;

            if (IsSelected)
            {
                // Draws the same boxes and colours as DrawReversibleSubisoline, with plain fills
                // and no curve.
                PointF[] point_array = ToPointArray(0, this.Count);

                if( !matrix.IsIdentity )
                {
                    matrix.TransformPointArray(point_array);
                }

                for (int i = 0; i < point_array.Length; ++i)
                {
                    PointF point1 = point_array[i % point_array.Length];
                    if (i == this.cur_selected_index)
                    {
                        Rectangle xorRect = new Rectangle((int)point1.X - 4, (int)point1.Y - 4, 8, 8);
                        using (SolidBrush brush = new SolidBrush(Color.Yellow))
                        {
                            graphics.FillRectangle(brush, xorRect);
                        }
                    }
                    else
                    {
                        Rectangle xorRectNot = new Rectangle((int)point1.X - 4, (int)point1.Y - 4, 8, 8);
                        using (SolidBrush brush = new SolidBrush(Color.Green))
                        {
                            graphics.FillRectangle(brush, xorRectNot);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取当前控制点附近的个控制点
        /// 参照点作为列表中的第三个元素
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public List<IsolinePoint> GetNearControlPointArray(int index)
        {
            // Collects up to five points, from index - 2 to index + 2. A closed curve wraps, so a
            // short one repeats points: Count 3 and index 0 give 1, 2, 0, 1, 2. An open curve
            // drops indices outside the list, so near an end fewer than five come back and the
            // reference is not the third; e.g. index 0 with Count 10 gives 0, 1, 2.
            List<IsolinePoint> near_point_list = new List<IsolinePoint>();
            int next_point_index = index - 2 ;
            if( this.IsClosed )
            {
                next_point_index = (index - 2 + this.Count) % this.Count;
            }
            if ( next_point_index >= 0 && next_point_index < this.Count )
            {
                near_point_list.Add(this[next_point_index]);
            }

            next_point_index = index - 1;
            if( this.IsClosed )
            {
                next_point_index = (index - 1 + this.Count) % this.Count;
            }
            if ( next_point_index >= 0 && next_point_index < this.Count )
            {
                near_point_list.Add(this[next_point_index]);
            }

            // The reference index itself is not wrapped, so it only appears when it is already in
            // range.
            next_point_index = index;
            if ( next_point_index >= 0 && next_point_index < this.Count )
            {
                near_point_list.Add(this[next_point_index]);
            }

            next_point_index = index + 1;
            if( this.IsClosed )
            {
                next_point_index = (index + 1 + this.Count) % this.Count;
            }
            if ( next_point_index >= 0 && next_point_index < this.Count )
            {
                near_point_list.Add(this[next_point_index]);
            }

            next_point_index = index + 2;
            if( this.IsClosed )
            {
                next_point_index = (index + 2 + this.Count) % this.Count;
            }
            if ( next_point_index >= 0 && next_point_index < this.Count )
            {
                near_point_list.Add(this[next_point_index]);
            }

            return near_point_list;
        }

        /// <summary>
        /// 克隆原始的副线点链表
        /// </summary>
        private void CloneSourceIsolinePointList()
        {
            // 只有第一次的时候才会克隆
            if (source_isolinepoint_list == null)
            {
                // The first call stores clones of the current points, and every later reduction
                // starts from this snapshot, so a smaller factor can bring back points that a
                // larger one dropped. Points removed later do not change it. The points
                // ReduceControlPoint puts back into the curve are the snapshot objects themselves,
                // so moving them changes the snapshot too.
                source_isolinepoint_list = new List<IsolinePoint>(this.Count);
                for (int i = 0; i < this.Count; ++i)
                {
                    source_isolinepoint_list.Add(this[i].Clone());
                }
            }

        }

        /// <summary>
        /// 抽希控制点
        /// </summary>
        /// <param name="factor">抽稀因子</param>
        public void ReduceControlPoint(int factor)
        {
            CloneSourceIsolinePointList();

            // factor must be positive: with 0, the modulo below throws DivideByZeroException once
            // the snapshot has three or more points. When the snapshot has more than 10 × factor
            // points, the first point and every interior index divisible by factor are kept, plus
            // the last point for an open curve; e.g. 40 open points and factor 3 keep 0, 3, 6 … 36
            // and 39, 14 in all.
            if (source_isolinepoint_list.Count > (10 * factor))
            {
                List<IsolinePoint> new_isolinepoint_list = new List<IsolinePoint>();
                new_isolinepoint_list.Add(source_isolinepoint_list[0]);
                for (int i = 1; i < source_isolinepoint_list.Count - 1; ++i)
                {
                    if (i % factor == 0)
                    {
                        new_isolinepoint_list.Add(source_isolinepoint_list[i]);
                    }
                }
                // A closed curve leaves out the last snapshot point, and its closing segment runs
                // from the last kept point back to point 0.
                if (!this.IsClosed)
                {
                    new_isolinepoint_list.Add(source_isolinepoint_list[source_isolinepoint_list.Count - 1]);
                }

                this.Clear();
                // The points are replaced by those of the source list, so the selection is dropped.
                this.cur_selected_controlpoint = null;
                this.cur_selected_index = -1;
                for (int i = 0; i < new_isolinepoint_list.Count; ++i)
                {
                    this.Add(new_isolinepoint_list[i]);
                }
            }
            else if (this.Count > 10)
            {
                // Otherwise, when the curve still has more than 10 points, it is cut to about ten
                // with a fixed step. E.g. 20 open points give step 18 / 8 = 2 and keep 0, 1, 3 …
                // 17 and 19, 11 in all; 20 closed points give step 19 / 9 = 2 and keep 10. A step
                // below 1 is raised to 1.
                List<IsolinePoint> new_isolinepoint_list = new List<IsolinePoint>(10);
                new_isolinepoint_list.Add(source_isolinepoint_list[0]);
                int delta = this.IsClosed ? ((source_isolinepoint_list.Count - 1) / 9) : ((source_isolinepoint_list.Count - 2) / 8);
                if (delta <= 0)
                {
                    delta = 1;
                }
                for (int i = 1; i < source_isolinepoint_list.Count - 1; i += delta)
                {
                    new_isolinepoint_list.Add(source_isolinepoint_list[i]);
                }
                if (!this.IsClosed)
                {
                    new_isolinepoint_list.Add(source_isolinepoint_list[source_isolinepoint_list.Count - 1]);
                }

                this.Clear();
                // The points are replaced by those of the source list, so the selection is dropped.
                this.cur_selected_controlpoint = null;
                this.cur_selected_index = -1;
                for (int i = 0; i < new_isolinepoint_list.Count; ++i)
                {
                    this.Add(new_isolinepoint_list[i]);
                }
            }

            // Set on every call, even when neither branch changed the points, so Path and
            // XMinValue are rebuilt.
            invalidate = true;
        }
    }
}
