/*
 * Describes a triangulation edge as two vertex indices plus the indices of at most two triangles
 * sharing it. LinkTriangle records each adjacent triangle and sets the type from how many slots
 * are filled, so once a mesh's triangles are linked the type marks edges on the mesh border.
 * Equals ignores direction, which lets list searches find an edge however a triangle listed it.
 */
using System;

namespace Isoline.Geometry
{
    public class Edge : IEquatable<Edge>, ICloneable
    {

        /// <summary>
        /// 边的类型
        /// </summary>
        public enum TYPE
        {
            /// <summary>
            /// 无效类型，仅在构造函数的时候进行初始化
            /// </summary>
            invalid=0,

            /// <summary>
            /// 本边属于三角剖分的边界，只和一个三角形有关系
            /// </summary>
            boundary=1,

            /// <summary>
            ///  本边属于三角剖分的非边界，和两个三角形相关系
            /// </summary>
            inner=2,
        };

        /// <summary>
        /// 第一个点
        /// </summary>
        public int p1;

        /// <summary>
        /// 第二个点
        /// </summary>
        public int p2;

        /// <summary>
        /// 边的类型
        /// </summary>
        public TYPE _type;

        /// <summary>
        /// 和本边相关系的三角形的序号
        /// </summary>
        public int[] triangle;

        /// <summary>
        /// 本成员 仅提供给三角片绘图算法使用，表示处理器该边表示的等值点和当前等值线等级的关系
        /// 当值为true时表明这个边有建立等值上的线索
        /// </summary>
        protected bool searched;

        public Edge()
            : this(0, 0)
        {
        }
        public Edge(int point1, int point2)
        {
            p1 = point1;
            p2 = point2;
            _type = TYPE.invalid;
            // -1 marks an empty slot; GetTriangle returns it for a missing neighbour.
            triangle=new int[]{-1,-1};
            searched = false;
        }

        public Edge(int point1, int point2,TYPE type)
        {
            p1 = point1;
            p2 = point2;
            _type = type;
            triangle = new int[] { -1, -1 };
            searched =false; 
        }

        /// <summary>
        /// Only the endpoints change; type, triangle links and the searched flag stay.
        /// </summary>
        public void SetValues(int point1, int point2)
        {
            p1 = point1;
            p2 = point2;
        }

        /// <summary>
        /// Copies into a fresh triangle array, so clone and original can be linked independently.
        /// </summary>
        public Edge Clone()
        {
            Edge edge = new Edge();
            edge.p1 = p1;
            edge.p2 = p2;
            edge._type = _type;
            edge.triangle[0] = triangle[0];
            edge.triangle[1] = triangle[1];
            edge.searched = searched;
            return edge;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public bool Equals(Edge other)
        {
           
            // Direction does not count: (3, 7) equals both (7, 3) and (3, 7).
            if (p1 == other.p2 && p2 == other.p1)
            {
                return true;
            }
            else if (p1 == other.p1 && p2 == other.p2)
            {
                return true;
            }
            return false;
        }

        public void LinkTriangle(int triangle_index)
        {
            // The first call fills slot 0 and makes the edge boundary; the second fills slot 1 and
            // makes it inner; further calls overwrite slot 1.
            if (triangle[0] == -1)
            {
                triangle[0] = triangle_index;
            }
            else
            {
                triangle[1] = triangle_index;
            }

            if (triangle[0] != -1 && triangle[1] != -1)
            {
                _type = TYPE.inner;
            }
            else
            {
                _type = TYPE.boundary;
            }
        }

        public bool IsBoundary()
        {
            return _type == TYPE.boundary;
        }

        public bool IsInner()
        {
            return _type == TYPE.inner;
        }

        /// <summary>
        /// 获取三角形所在的序号
        /// </summary>
        /// <param name="triangle_index"></param>
        /// <returns></returns>
        public int GetTriangle(int triangle_index ) 
        {
            // Only indices 0 and 1 are valid; any other index gives -1.
            if (triangle_index < 0 || triangle_index >= 2)
            {
                return -1;
            }
            return triangle[triangle_index];
        }

        public bool Searched { get { return searched; } set { searched = value; } }

    }
}
