/*
 * Wraps a GDI+ Drawing2D Matrix to build an affine transform step by step and apply it to PointF
 * values and to Geometry points. Each Rotate, Scale, Translate, Shear or Multiply call appends its
 * step, so the steps take effect in call order. Physics_to_Logic applies the transform directly
 * and Logic_to_Physics applies its inverse, computed on a copy so a conversion never changes the
 * stored transform.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Isoline.Geometry;
using Point = Isoline.Geometry.Point;

namespace Isoline
{
    /// <summary>
    /// 矩阵?
    /// </summary>
    public class TransformMatrix
    {
        public Matrix matrix;

        public TransformMatrix()
        {
            matrix = new Matrix();
            Reset();
        }

        //-------------------------------------------------------------
        // 直接调用
        //-------------------------------------------------------------
        public bool IsIdentity 
        {
            get { return matrix.IsIdentity; }
        }

        public bool IsInvertible 
        {
            get { return matrix.IsInvertible; }
        }

        public void Reset()
        {
            matrix.Reset();
        }

        /// <summary>
        /// Changes the stored transform itself, unlike Logic_to_Physics, which inverts a copy.
        /// </summary>
        public void Invert()
        {
            matrix.Invert();
        }

        /// <summary>
        /// The copy gets its own Matrix, so later changes to either object do not affect the other.
        /// </summary>
        public TransformMatrix Clone()
        {
            TransformMatrix datum = new TransformMatrix();
            datum.matrix = matrix.Clone();
            return datum;
        }

        /// <summary>
        /// Every builder method follows this pattern: a fresh matrix holding one step, with angles
        /// in degrees, is appended, so a point passes through the existing transform first. For
        /// example Translate(10, 0) then Scale(2, 2) maps (1, 0) to (11, 0) and then to (22, 0).
        /// </summary>
        public void Rotate(float angle)
        {
            Matrix matrix_trans = new Matrix();
            matrix_trans.Rotate(angle);
            matrix.Multiply(matrix_trans, MatrixOrder.Append);
        }

        /// <summary>
        /// 第1步：先将坐标原点移到到旋转中心
        /// 第2步：进行旋转
        /// 第3步：坐标系恢复原来的状态
        /// 根据规定，顺时针旋转角度为正，逆时针旋转角度为负
        /// </summary>
        /// <param name="angle"></param>
        public void RotateAt(float angle, PointF point)
        {
            Matrix matrix_trans = new Matrix();
            matrix_trans.RotateAt(angle, point);
            matrix.Multiply(matrix_trans, MatrixOrder.Append);
        }

        public void Scale(float scaleX, float scaleY)
        {
            Matrix matrix_trans = new Matrix();
            matrix_trans.Scale(scaleX,scaleY);
            matrix.Multiply(matrix_trans, MatrixOrder.Append);
        }

        public void Translate(float offsetX, float offsetY)
        {
            Matrix matrix_trans = new Matrix();
            matrix_trans.Translate(offsetX,offsetY);
            matrix.Multiply(matrix_trans, MatrixOrder.Append);
        }

        public void Shear(float shearX, float shearY)
        {
            Matrix matrix_trans = new Matrix();
            matrix_trans.Shear(shearX, shearY);
            matrix.Multiply(matrix_trans, MatrixOrder.Append);
        }

        /// <summary>
        /// Appends the other transform's steps after this one's; PrependMultiply puts them before
        /// instead, so the other's steps act on points first.
        /// </summary>
        public void Multiply(TransformMatrix other)
        {
            matrix.Multiply(other.matrix, MatrixOrder.Append);
        }

        public void PrependMultiply(TransformMatrix other)
        {
            matrix.Multiply(other.matrix, MatrixOrder.Prepend);
        }

        //-------------------------------------------------------------
        // 点坐标转换：物理坐标 --> 逻辑坐标
        //-------------------------------------------------------------
        public void Physics_to_Logic(ref PointF physics_point)
        {
            TransformPoint(ref physics_point);
        }

        public void Physics_to_Logic(PointF[] physics_pointarray)
        {
            TransformPointArray(physics_pointarray);
        }

        public void Physics_to_Logic(List<PointF> physics_pointlist)
        {
            TransformPointList(physics_pointlist);
        }
        
        //-------------------------------------------------------------
        // 点坐标转换：逻辑坐标 --> 物理坐标
        //-------------------------------------------------------------
        public void Logic_to_Physics(ref PointF logic_point)
        {
            // When the transform cannot be inverted, as after Scale(0, 1), the point is left
            // unchanged without any error.
            if (matrix.IsInvertible)
            {
                TransformMatrix matrix_temp = Clone();
                matrix_temp.Invert();
                matrix_temp.TransformPoint(ref logic_point);
            }
        }

        public void Logic_to_Physics(PointF[] logic_pointarray)
        {
            if (matrix.IsInvertible)
            {
                TransformMatrix matrix_temp = Clone();
                matrix_temp.Invert();
                matrix_temp.TransformPointArray(logic_pointarray);
            }
        }

        public void Logic_to_Physics(List<PointF> logic_pointlist)
        {
            if (matrix.IsInvertible)
            {
                TransformMatrix matrix_temp = Clone();
                matrix_temp.Invert();
                matrix_temp.TransformPointList(logic_pointlist);
            }
        }

        //-------------------------------------------------------------
        // 点坐标转换
        //-------------------------------------------------------------
        #region 坐标转换

        public void TransformPoint(ref PointF pt)
        {
            // PointF is a struct, so it is copied into a one-element array for TransformPoints and
            // then written back through ref.
            PointF[] pts = new PointF[] { pt };
            matrix.TransformPoints(pts);
            pt = pts[0];
        }

        /// <summary>
        /// Geometry.Point is a class, so the caller's object is changed in place; elevation and
        /// Other are kept.
        /// </summary>
        public void TransformPoint(Point pt)
        {
            PointF[] pts = new PointF[1];
            pts[0].X = pt.X;
            pts[0].Y = pt.Y;            
            matrix.TransformPoints(pts);
            pt.X = pts[0].X;
            pt.Y = pts[0].Y;
        }

        public void TransformPointArray(PointF[] ptArray) 
        {
            matrix.TransformPoints(ptArray);
        }

        /// <summary>
        /// Copies into a PointF buffer, transforms all points in one call, then writes X and Y back
        /// into the same Point objects.
        /// </summary>
        public void TransformPointArray(Point[] ptArray)
        {
            PointF[] pt = new PointF[ptArray.Length];
            for (int i = 0; i < ptArray.Length; ++ i)
            {
                ptArray[i].ToStdPoint(ref pt[i]);
            }

            matrix.TransformPoints(pt);

            for (int i = 0; i < ptArray.Length; ++i)
            {
                ptArray[i].X = pt[i].X;
                ptArray[i].Y = pt[i].Y;
            }  
        }

        public void TransformPointList(List<PointF> ptList) 
        {
            // An empty list returns at once.
            if (ptList.Count <= 0) return;

            PointF[] ptArray = ptList.ToArray();
            matrix.TransformPoints(ptArray);
            // List elements of a struct type cannot be changed in place through the indexer, so
            // each transformed value is stored back whole.
            for(int i = 0; i < ptList.Count; ++ i)
            {
                ptList[i] = ptArray[i];
            }
        }

        /// <summary>
        /// Same in-place update as the Point array overload, applied to a list.
        /// </summary>
        public void TransformPointList(List<Point> ptList) 
        {
            PointF[] ptArray = new PointF[ptList.Count];
            for(int i = 0; i < ptList.Count; ++ i)
            {
                ptArray[i].X = ptList[i].X;
                ptArray[i].Y = ptList[i].Y;
            }

            matrix.TransformPoints(ptArray);

            for (int i = 0; i < ptList.Count; ++i)
            {
                ptList[i].X = ptArray[i].X;
                ptList[i].Y = ptArray[i].Y;
            }
        }
        #endregion
    }
}
