/*
 * A fault line is an ordered polyline of FaultPoint vertices with a name, id, fault type and a
 * link to its owning FaultLines collection. Segment i runs from vertex i to vertex i+1. IsCross
 * and JoinToFaultLine scan the segments in that order and return the first hit's index, or -1.
 * JoinToFaultLine reads its distance limit through the owner's isolines. Draw maps copies of the
 * vertices to screen and draws them in red, and Dispose disposes every vertex and empties the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using Utilities.Transform;
using Utilities.Geometry;

namespace ContourMap
{
    [Serializable]
    public class FaultLine : List<FaultPoint>, System.IDisposable
    {
        /// <summary>
        /// Must be set before JoinToFaultLine, which reads faultlines.isolines for its distance
        /// limit.
        /// </summary>
        public FaultLines faultlines;

        public string name;
        public int id;
        public FaultType type;

        public enum FaultType { ReverseFault, NormalFault };

        #region IDisposeab

        [NonSerialized]
        private Boolean disposed = false;
        
        ~FaultLine()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once. Only the explicit path touches the vertices and the owner link; from the
        /// finalizer just the flag is set.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (this.disposed)
                return;
            if (disposing)
            {
                faultlines = null;
                foreach (FaultPoint iter in this)
                {
                    iter.Dispose();
                }
                this.Clear();
            }
            disposed = true;
        }

        #endregion

        public FaultLine(FaultLines faultlines, int id, FaultType type)
            : base()
        {
            this.faultlines = faultlines;
            this.name = "";
            this.id = id;
            this.type = type;
        }

        #region Method

        public bool IsFirstPoint(int index)
        {
            return index == 0;
        }

        public bool IsLastPoint(int index)
        {
            return index == this.Count - 1;
        }

        public bool IsValidPoint(int index)
        {
            return index >= 0 && index < this.Count;
        }

        /// <summary>
        /// Returns null for an empty line, as LastPoint does.
        /// </summary>
        public Point FirstPoint()
        {
            if (this.Count > 0)
            {
                return this[0];
            }
            return null;
        }

        public Point LastPoint()
        {
            if (this.Count > 0)
            {
                return this[this.Count - 1];
            }
            return null;
        }

        public void Add(float x, float y)
        {
            FaultPoint point = new FaultPoint(x, y);
            this.Add(point);
        }

        public bool Delete(int index)
        {
            if (!IsValidPoint(index))
                return false;
            this.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// With fewer than two vertices there is no segment, and the result is -1.
        /// </summary>
        public int IsCross(Utilities.Geometry.Point p1, Utilities.Geometry.Point p2)
        {
            for (int i = 0; i < this.Count - 1; i++)
            {
                if (Lines.IsIntersect(p1, p2, this[i], this[i + 1]))
                {
                    return i;
                }
            }
            return -1;
        }

        public int JoinToFaultLine(Point test_point, Point auxiliary_point, ref Point IntersectPoint)
        {
            for (int i = 0; i < this.Count - 1; i++)
            {
                System.Drawing.PointF start_point = this[i].ToPointF();
                System.Drawing.PointF end_point = this[i + 1].ToPointF();
                // The box around segment i is grown from its midpoint by 0.8 times the segment's x
                // and y extents on each side, making it 1.6 times the segment's bounding box.
                // Example: for (0,0)-(10,4) the box spans x -3 to 13 and y -1.2 to 5.2; a test
                // point outside it skips the segment.
                System.Drawing.PointF center_point = new System.Drawing.PointF((start_point.X + end_point.X) * 0.5f, (start_point.Y + end_point.Y) * 0.5f);
                float half_width = Math.Abs(start_point.X - end_point.X);
                float half_height = Math.Abs(start_point.Y - end_point.Y);
                System.Drawing.RectangleF rect_no_size = new System.Drawing.RectangleF(center_point, new System.Drawing.SizeF(0, 0));
                rect_no_size.Inflate(half_width * 0.8f, half_height * 0.8f);
                if (rect_no_size.Contains((float)test_point.X, (float)test_point.Y))
                {
                    // The test and auxiliary points must give GetValueFromLine results of the same
                    // sign for this segment, since a zero or negative product is rejected.
                    if (Lines.GetValueFromLine(test_point, this[i], this[i + 1]) *
                    Lines.GetValueFromLine(auxiliary_point, this[i], this[i + 1]) > 0)
                    {
                        // The candidate is where the line through the test and auxiliary points
                        // meets the line through the segment. It must fall on the segment itself
                        // and lie closer to the test point than the RelativeDistancePrecision of
                        // the owner's isolines.
                        Utilities.Geometry.Point point_of_intersect = Lines.PointOfIntersect(this[i], this[i + 1], test_point, auxiliary_point);
                        if (Lines.PointInLineSegment(point_of_intersect, this[i], this[i + 1]/*测点前估测交点必须落在当前线段之内*/))
                        {
                            double parameter = Lines.TwoPointDistance(point_of_intersect, test_point);
                            if (parameter < faultlines.isolines.RelativeDistancePrecision/*交点与测点的坐标精差必须小于阀值*/)
                            {
                                // The result is written into the caller's point field by field, so
                                // IntersectPoint must be non-null; on a -1 result it is left
                                // unchanged.
                                IntersectPoint.X = point_of_intersect.X;
                                IntersectPoint.Y = point_of_intersect.Y;
                                return i;
                            }
                        }
                    }
                }
            }

            return -1;
        }

        public void Draw(System.Drawing.Graphics g, TransformMatrix matrix)
        {
            if (this.Count < 2)
                return;

            // The copies are transformed, not the vertices, so the stored coordinates stay in
            // world units; an identity matrix skips the mapping.
            Point[] point_array = ToPointArray(0, this.Count);
            if (!matrix.IsIdentity)
            {
                matrix.WorldToScreen(point_array);
            }

            using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Red, 3))
            {
                g.DrawLines(pen, Point.ToPointFArray(point_array));
            }
        }

        /// <summary>
        /// Copies count vertices, starting at index, into new points; index + count must not exceed
        /// Count.
        /// </summary>
        private Point[] ToPointArray(int index, int count)
        {
            Point[] point_array = new Point[count];

            for (int i = index; i < index + count; i++)
            {
                FaultPoint fault_point = this[i];

                point_array[i - index] = new Point(fault_point.X, fault_point.Y);
            }

            return point_array;
        }

        /// <summary>
        /// Walks backwards from index. With index 4 and count 3 the result holds vertices 4, 3 and
        /// 2, so index - count + 1 must not be negative.
        /// </summary>
        private Point[] ToReversePointArray(int index, int count)
        {
            Point[] point_array = new Point[count];

            for (int i = index; i > index - count; i--)
            {
                FaultPoint fault_point = this[i];

                point_array[index - i] = new Point(fault_point.X, fault_point.Y);
            }

            return point_array;
        }

        public void Load(string filename)
        {
        }

        public void Save(string filename)
        {
        }

        #endregion
    }
}
