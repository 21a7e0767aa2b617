/*
 * Splits a rectangular grid of nodes into two triangles per cell along the diagonal from node (i,
 * j) to node (i + 1, j + 1), and records every grid edge with the triangles on each side. Both
 * lists are first filled with placeholder objects up to their exact sizes, then each slot is set
 * through index formulas, so the position of a triangle or edge follows from its cell. Node
 * indices come from GetGridIndex; cells run nx = xLineCount - 1 along i and ny = yLineCount - 1
 * along j.
 */
using System.Collections.Generic;
using Isoline.Gridding;
using Isoline.Geometry;

namespace Isoline.Triangulator
{
    /* 实现相对规则的三角剖分。
     * 画出的三角剖分不规则。*/
    public class EasyRegular
    {
        /* 进行三角剖分 
         * 对外返回三角形队列和边队列 */
        public static void Triangulate(GridGeometrization grid_geometrization,
                                                                        out List<Triangle> TriangleList,
                                                                        out List<Edge> EdgeList)
        {   
            int nx = grid_geometrization.xLineCount - 1,
                ny = grid_geometrization.yLineCount - 1;

            /*初始化三角形队列 边队列*/
            TriangleList = new List<Triangle>(ny * 2 * nx);
            // Each column of cells owns 3 edges per cell plus one closing edge at j = ny, and the
            // last node column adds ny more: for nx = 2, ny = 1 that is 4 * 2 + 1 = 9 edges.
            EdgeList = new List<Edge>((ny * 3 + 1) * nx + ny);

            /* 切分出的三角形，个数大概是 2 (m-1)(n-1) 个 */
            for (int i = 0; i < TriangleList.Capacity; ++i )
                TriangleList.Add(new Triangle(0, 0, 0));
            // Both fill loops rely on Capacity equalling the size passed to the List constructor,
            // so every computed index already holds an object to update.
            for (int i = 0; i < EdgeList.Capacity; ++i)
                EdgeList.Add(new Edge());
            /* 算法 */
            for (int i = 0; i <= nx; ++i)
                for (int j = 0; j <= ny; ++j)
                {
                    // Cell (i, j) owns triangles 2 * (ny * i + j) and the next one and edges from
                    // (3 * ny + 1) * i + 3 * j, so for nx = 2, ny = 1 cell (1, 0) gets triangles
                    // 2, 3 and edges 4, 5, 6; i == nx or j == ny falls to the else branch for
                    // boundary edges that belong to no cell.
                    if (!(i == nx || j == ny))
                    {
                        /* p2  p4 *  *
                         *        *
                         * p0  p1 *  */
                        int index_triangle1 = ny * 2 * i + j * 2;
                        int index_triangle2 = ny * 2 * i + j * 2 + 1;
                        int index_edge1 = (ny * 3 + 1) * i + j * 3;
                        int index_edge2 = (ny * 3 + 1) * i + j * 3 + 1;
                        int index_edge3 = (ny * 3 + 1) * i + j * 3 + 2;


                        int index_p0 = grid_geometrization.GetGridIndex(i, j);
                        int index_p2 = grid_geometrization.GetGridIndex(i, j + 1);
                        int index_p1 = grid_geometrization.GetGridIndex(i + 1, j);
                        int index_p4 = grid_geometrization.GetGridIndex(i + 1, j + 1);

                        /* 添加三角形 */
                        TriangleList[index_triangle1].SetValues(index_p0, index_p1, index_p4);
                        TriangleList[index_triangle2].SetValues(index_p0, index_p2, index_p4);

                        /* 添加各边 */
                        Edge edge1 = EdgeList[index_edge1];
                        edge1.SetValues(index_p0, index_p1);
                        edge1.LinkTriangle(index_triangle1);
                        // The bottom edge p0-p1 is also the top edge of the cell below, whose
                        // second triangle is index 2 * (ny * i + j) - 1; row 0 has no cell below.
                        if (j != 0)
                        {
                            int index_lastj = ny * 2 * i + (j * 2 - 1);
                            edge1.LinkTriangle(index_lastj);
                        }

                        Edge edge2 = EdgeList[index_edge2];
                        edge2.SetValues(index_p0, index_p4);
                        edge2.LinkTriangle(index_triangle1);
                        // The diagonal p0-p4 lies between the cell's two triangles.
                        edge2.LinkTriangle(index_triangle2);

                        Edge edge3 = EdgeList[index_edge3];
                        edge3.SetValues(index_p0, index_p2);
                        edge3.LinkTriangle(index_triangle2);

                        // The left edge p0-p2 is also the right edge of the cell at i - 1, whose
                        // first triangle p0, p1, p4 contains it; column 0 has no left neighbour.
                        if (i != 0)
                        {
                            int index_lasti = ny * 2 * (i - 1) + j * 2;
                            edge3.LinkTriangle(index_lasti);
                        }
                    }
                    else
                    {
                        // The corner node (nx, ny) starts no edge.
                        if (j == ny && i == nx)
                        {
                            //do nothing
                        }
                        /* 最后一行 */
                        else if (j == ny)
                        {
                            // Top row: the edge along j = ny takes the slot after the column's 3 *
                            // ny cell edges and touches only the second triangle of the cell
                            // below; for nx = 2, ny = 1, column 0 uses edge 3.
                            int index_edge1 = (ny * 3 + 1) * i + j * 3;
                            int index_p0 = grid_geometrization.GetGridIndex(i, j);
                            int index_p1 = grid_geometrization.GetGridIndex(i + 1, j);

                            Edge edge1 = EdgeList[index_edge1];
                            edge1.SetValues(index_p0, index_p1);
                            int index_lastj = ny * 2 * i + (j * 2 - 1);
                            edge1.LinkTriangle(index_lastj);
                            /* 最后一列 */
                        }
                        else if (i == nx)
                        {
                            // Last column: edges are packed one per j after all column blocks, at
                            // (3 * ny + 1) * nx + j, and touch only the first triangle of the cell
                            // to the left; for nx = 2, ny = 1 this is edge 8.
                            int index_edge3 = (ny * 3 + 1) * i + j;
                            int index_p0 = grid_geometrization.GetGridIndex(i, j);
                            int index_p2 = grid_geometrization.GetGridIndex(i, j + 1);

                            Edge edge3 = EdgeList[index_edge3];
                            edge3.SetValues(index_p0, index_p2);

                            int index_lasti = ny * 2 * (i - 1) + j * 2;
                            edge3.LinkTriangle(index_lasti);
                        }
                    }
                }
        }
    }
}
