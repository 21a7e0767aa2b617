/*
 * Triangulates a point set with an incremental circumcircle method: a large triangle enclosing
 * every point is added, then each point in turn removes the triangles whose circumcircles contain
 * it and refills the hole with triangles fanning from that point. Triangles touching the enclosing
 * triangle's vertices are dropped at the end, and the result holds indices into the caller's list.
 * GenerateEdgeList then derives the unique edges of those triangles and links each to the
 * triangles sharing it.
 */
using System;
using System.Collections.Generic;
using Isoline.Geometry;

namespace Isoline.Triangulator
{
    public class Delauney
    {
        public static List<Triangle> Triangulate(List<Point> Vertex)
        {
            // The caller's list is used in place: three vertices are appended at indices nv, nv +
            // 1 and nv + 2 and removed again before returning.
            int nv = Vertex.Count;
            if (nv < 3)
                throw new System.ArgumentException("Need at least three vertices for triangulation");

            // Maximum number of edges
            int nmax = 4 * nv;

            // Find the maximum and minimum vertex bounds.
            // This is to allow calculation of the bounding triangle
            float xmin = Vertex[0].X;
            float ymin = Vertex[0].Y;
            float xmax = xmin;
            float ymax = ymin;
            // Bounding box of the input, used to size the enclosing triangle.
            for (int i = 1; i < nv; ++i)
            {
                if (Vertex[i].X < xmin)
                    xmin = Vertex[i].X;
                if (Vertex[i].X > xmax)
                    xmax = Vertex[i].X;
                if (Vertex[i].Y < ymin)
                    ymin = Vertex[i].Y;
                if (Vertex[i].Y > ymax)
                    ymax = Vertex[i].Y;
            }
            // Initial Triangle
            float dx = xmax - xmin;
            float dy = ymax - ymin;
            // Example: points spanning x 0..10 and y 0..4 give dmax 10 and midpoint (5, 2), so the
            // enclosing triangle is (-15, -8), (5, 22), (25, -8).
            float dmax = (dx > dy) ? dx : dy;
            float xmid = (xmax + xmin) * 0.5f;
            float ymid = (ymax + ymin) * 0.5f;
            Vertex.Add(new Point((xmid - 2 * dmax), (ymid - dmax)));
            Vertex.Add(new Point(xmid, (ymid + 2 * dmax)));
            Vertex.Add(new Point((xmid + 2 * dmax), (ymid - dmax)));

            List<Triangle> Complete = new List<Triangle>();
            Complete.Add(new Triangle(nv, nv + 1, nv + 2));

            for (int i = 0; i < nv; ++i)
            {
                // Holds the edges of triangles removed for the current point; an edge shared by
                // two removed triangles is listed twice.
                List<Edge> EdgeBuffer = new List<Edge>();

                // 根据当前点找出下列三角形：
                //
                //  1.当前点位于其外接圆中
                //  2.三角形以前未被发现过

                // 方法说明：设空间中 n 个点的度为 d，则本方法对算法的贡献为 nd 的阶
                for (int j = 0; j < Complete.Count; ++j)
                {
                    // 检查当前点是否位于三角形的外接圆中
                    if (InCircle(Vertex[i], Vertex[Complete[j].p1], Vertex[Complete[j].p2], Vertex[Complete[j].p3]))
                    {
                        // 保存边
                        EdgeBuffer.Add(new Edge(Complete[j].p1, Complete[j].p2));
                        EdgeBuffer.Add(new Edge(Complete[j].p2, Complete[j].p3));
                        EdgeBuffer.Add(new Edge(Complete[j].p3, Complete[j].p1));
                        // 删去三角形
                        Complete.RemoveAt(j);
                        // Steps back so the triangle moved into slot j by RemoveAt is also tested.
                        j--;
                    }
                }

                // Tag edges as invalid if they are shared between any two triangles
                // Shared edges are unique, and make up the convex hull
                //
                // Note: A triangle can *never* border more than three others.

                // 方法说明： 如果边的总数为 t 个，则本方法对算法的贡献为 t(t + 1)/2 阶，通常 t 为 3 或者为一个比较小的值

                for (int j = EdgeBuffer.Count - 2; j >= 0; --j)
                {
                    // Duplicate pairs lie inside the hole and both copies are removed; the edges
                    // left outline the hole around point i.
                    for (int k = EdgeBuffer.Count - 1; k >= j + 1; --k)
                    {
                        if (EdgeBuffer[j].Equals(EdgeBuffer[k]))
                        {
                            EdgeBuffer.RemoveAt(k);
                            EdgeBuffer.RemoveAt(j);
                            k--;
                            continue;
                        }
                    }
                }

                // 保存新的三角形
                // 方法说明： 如果这种边有 h 个，则对算法的贡献为 h 阶
                for (int j = 0; j < EdgeBuffer.Count; ++j)
                {
                    // nmax is 4 * nv, and the triangle count is checked against it before each
                    // addition.
                    if (Complete.Count >= nmax)
                        throw new System.ApplicationException("Exceeded maximum edges");
                    // Each remaining edge joined to point i gives one new triangle.
                    Complete.Add(new Triangle(EdgeBuffer[j].p1, EdgeBuffer[j].p2, i));
                }
                EdgeBuffer.Clear();
                EdgeBuffer = null;

            }


            // Remove triangles with supertriangle vertices
            // These are triangles which have a vertex number greater than nv

            // 方法说明： 如果相关联的三角形有 k 个，则本方法对算法的贡献为 k 阶
            for (int i = Complete.Count - 1; i >= 0; --i)
            {
                if (Complete[i].p1 >= nv ||
                    Complete[i].p2 >= nv ||
                    Complete[i].p3 >= nv)
                    Complete.RemoveAt(i);
            }

            // Removing from the end undoes the three appends, leaving the caller's list as it was
            // passed in.
            Vertex.RemoveAt(Vertex.Count - 1);
            Vertex.RemoveAt(Vertex.Count - 1);
            Vertex.RemoveAt(Vertex.Count - 1);

            Complete.TrimExcess();

            return Complete;

        }

        /// <summary>
        /// The triangle index linked to each edge is its position in TriangleList, and each edge
        /// appears once in the result.
        /// </summary>
        public static List<Edge> GenerateEdgeList(List<Triangle> TriangleList)
        {
            List<Edge> EdgeList = new List<Edge>();
            for (int i = 0; i < TriangleList.Count; ++i)
            {
                Triangle triangle = TriangleList[i];
                for (int j = 0; j < 3; ++j)
                {
                    Edge edge = triangle.GetEdge(j);

                    // Edge.Equals ignores direction, so IndexOf finds an edge a neighbouring
                    // triangle listed the other way round; each search is linear, so cost grows
                    // with the square of the edge count.
                    int index = EdgeList.IndexOf(edge);
                    if (index == -1)
                    {
                        // A first sighting links one triangle, which leaves the edge typed
                        // boundary.
                        edge.LinkTriangle(i);
                        EdgeList.Add(edge);
                    }
                    else
                    {
                        Edge originalEdge = EdgeList[index];
                        // The second link makes the edge inner; a clone of it is then moved to the
                        // front of the list.
                        originalEdge.LinkTriangle(i);

                        Edge replaceEdge = originalEdge.Clone();
                        EdgeList.RemoveAt(index);
                        EdgeList.Insert(0, replaceEdge);
                    }
                   
                }
            }
            return EdgeList;
        }


        /// <summary>
        /// Tests whether p lies inside or on the circle through p1, p2 and p3 by finding the centre
        /// where two perpendicular bisectors cross; m1 and m2 are the bisector slopes of p1p2 and
        /// p2p3, and mx, my their midpoints.
        /// </summary>
        private static bool InCircle(Point p, Point p1, Point p2, Point p3)
        {

            float m1, m2, mx1, mx2, my1, my2;
            float xc, yc;

            // float.Epsilon is the smallest positive float, so these tests hold only for exactly
            // equal y values; three points on one horizontal line have no circumcircle and count
            // as outside.
            bool bSameY = (Math.Abs(p1.Y - p2.Y) < float.Epsilon && Math.Abs(p2.Y - p3.Y) < float.Epsilon);
            if (bSameY)
                return false;

            // A horizontal p1p2 has a vertical bisector, so xc is its midpoint x and yc comes from
            // the other bisector; p1 (0, 0), p2 (2, 0), p3 (0, 2) give m2 = 1, midpoint (1, 1), xc
            // = 1 and yc = 1.
            if (Math.Abs(p2.Y - p1.Y) < float.Epsilon)
            {
                m2 = -(p3.X - p2.X) / (p3.Y - p2.Y);

                mx2 = Convert.ToSingle((p2.X + p3.X) * 0.5);

                my2 = Convert.ToSingle((p2.Y + p3.Y) * 0.5);

                // Calculate center of circle
                xc = Convert.ToSingle((p2.X + p1.X) * 0.5);
                yc = m2 * (xc - mx2) + my2;
            }
            else if (Math.Abs(p3.Y - p2.Y) < float.Epsilon)
            {
                m1 = -(p2.X - p1.X) / (p2.Y - p1.Y);
                mx1 = Convert.ToSingle((p1.X + p2.X) * 0.5);
                my1 = Convert.ToSingle((p1.Y + p2.Y) * 0.5);

                // Calculate center of circle
                xc = Convert.ToSingle((p3.X + p2.X) * 0.5);
                yc = m1 * (xc - mx1) + my1;
            }
            else
            {
                m1 = -(p2.X - p1.X) / (p2.Y - p1.Y);
                m2 = -(p3.X - p2.X) / (p3.Y - p2.Y);
                mx1 = Convert.ToSingle((p1.X + p2.X) * 0.5);
                mx2 = Convert.ToSingle((p2.X + p3.X) * 0.5);
                my1 = Convert.ToSingle((p1.Y + p2.Y) * 0.5);
                my2 = Convert.ToSingle((p2.Y + p3.Y) * 0.5);

                // Calculate center of circle
                xc = (m1 * mx1 - m2 * mx2 + my2 - my1) / (m1 - m2);
                yc = m1 * (xc - mx1) + my1;
            }

            // r1 is the squared radius measured to p2; for the example centre (1, 1) it is 1 + 1 =
            // 2.
            float dx = p2.X - xc;
            float dy = p2.Y - yc;
            float r1 = dx * dx + dy * dy;


            dx = p.X - xc;
            dy = p.Y - yc;
            float r2 = dx * dx + dy * dy;


            // Squared distances are compared, so no square root is needed, and a point exactly on
            // the circle counts as inside; for the example, p = (1, 1) gives r2 = 0 and true.
            return (r2 <= r1);
        }

    }
}
