/*
 * Stores a triangle as three indices into a point list kept elsewhere, with a Searched flag that
 * callers set and read, and exposes its three edges by index so edge membership can be tested.
 */
using System;

namespace Isoline.Geometry
{
    public class Triangle: IEquatable<Triangle>, ICloneable
    {
        public int p1, p2, p3;
        public bool searched;

        public Triangle(int point1, int point2, int point3)
        {
            p1 = point1;
            p2 = point2;
            p3 = point3;
            searched = false;
        }

        /// <summary>
        /// Leaves the searched flag as it was, unlike the constructor and Clone, which start it at
        /// false.
        /// </summary>
        public void SetValues(int point1, int point2, int point3)
        {
            p1 = point1;
            p2 = point2;
            p3 = point3;
        }

        public bool Searched
        {
            get
            {
                return searched;
            }
            set
            {
                searched = value;
            }
        }

        /// <summary>
        /// True when each vertex index of the other triangle appears among this one's, so the same
        /// three indices in any order compare equal.
        /// </summary>
        public bool Equals(Triangle other)
        {
            return IsExistPoint(other.p1) && IsExistPoint(other.p2) && IsExistPoint(other.p3);
        }

        public Triangle Clone()
        {
            Triangle triangle = new Triangle(p1, p2, p3);
            return triangle;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Edge 0 is p1-p2, edge 1 is p2-p3 and edge 2 is p3-p1; any other index returns null.
        /// </summary>
        public Edge GetEdge(int edge_index)
        {
            Edge edge;
            switch (edge_index)
            {
                case 0:
                    edge = new Edge(p1, p2);
                    return edge;
                case 1:
                    edge = new Edge(p2, p3);
                    return edge;
                case 2:
                    edge = new Edge(p3, p1);
                    return edge;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Tries the three edges in turn, so whether edge direction matters is decided by
        /// Edge.Equals.
        /// </summary>
        public bool IsExistEdge(Edge edge)
        {
            for (int i = 0; i <= 2; ++i)
            {
                if (edge.Equals(GetEdge(i))) return true;
            }
            return false;
        }

        public bool IsExistPoint(int point)
        {
            return (p1 == point || p2 == point || p3 == point);
        }
    }
}
