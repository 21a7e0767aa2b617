/*
 * Stores a triangle as three point indices plus up to three linked edge indices, where -1 means no
 * edge is linked.
 */
using System;

namespace ContourMap
{
    [Serializable]
    public class Triangle : IEquatable<Triangle>, ICloneable
    {
        public int p1;
        public int p2;
        public int p3;

        public int edge1 = -1;
        public int edge2 = -1;
        public int edge3 = -1;

        public Triangle(int point1, int point2, int point3)
        {
            p1 = point1;
            p2 = point2;
            p3 = point3;
        }

        public void SetValues(int point1, int point2, int point3)
        {
            p1 = point1;
            p2 = point2;
            p3 = point3;
        }

        //  判断两个三角形是否相同，另一个三角形的三个点都在这个三角形中即判断为相同
        public bool Equals(Triangle other)
        {
            // An order-insensitive membership test: (1, 2, 3) equals (3, 1, 2). Only other's
            // points are checked against this triangle.
            return IsExistPoint(other.p1) && IsExistPoint(other.p2) && IsExistPoint(other.p3);
        }

        //  克隆方法
        public Triangle Clone()
        {
            // Only the point indices are copied; the clone's edge slots start at -1.
            Triangle triangle = new Triangle(p1, p2, p3);

            //  执行浅表克隆
            return triangle;
        }

        //  系统提供的克隆接口实现
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public void LinkEdge(int edge_index)
        {
            // Fills the first empty slot and skips an index already linked. LinkEdge(5),
            // LinkEdge(5), LinkEdge(7) leaves edge1 = 5, edge2 = 7, edge3 = -1, and a call once
            // all three are filled changes nothing.
            if (edge1 == -1)
            {
                edge1 = edge_index;
            }
            else if (edge2 == -1 && edge_index != edge1)
            {
                edge2 = edge_index;
            }
            else if (edge3 == -1 && edge_index != edge1 && edge_index != edge2)
            {
                edge3 = edge_index;
            }
        }

        public int GetEdge(int edge_index)
        {
            // Maps 0, 1 and 2 to the three slots; any other index returns -1.
            if (edge_index == 0)
            {
                return edge1;
            }
            else if (edge_index == 1)
            {
                return edge2;
            }
            else if (edge_index == 2)
            {
                return edge3;
            }
            else return -1;
        }

        public bool IsExistPoint(int point)
        {
            return p1 == point || p2 == point || p3 == point;
        }

    }
}
