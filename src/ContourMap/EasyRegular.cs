/*
 * Splits a grid of line_count rows by column_count columns into triangles and records every edge
 * with links to the triangles beside it. Each cell between grid points (i, j), (i, j+1), (i+1, j)
 * and (i+1, j+1) becomes two triangles sharing the diagonal from (i, j) to (i+1, j+1), and gets
 * three edge slots: its side to (i+1, j), that diagonal, and its side to (i, j+1). Edges of the
 * last column and last row have no cell of their own, so they fill the remaining slots and link
 * only to the one triangle beside them. The cell's other diagonal goes into EdgeListOther,
 * unlinked.
 */
using System.Collections.Generic;
using Utilities.Geometry;

namespace ContourMap
{
    class EasyRegular
    {
        /// <summary>
        /// 为网格几何化后边界围成的矩形构建网格
        /// </summary>
        public static void Triangulate(GridGeometrization grid_geometrization, out List<Triangle> TriangleList, out List<Edge> EdgeList, out List<Edge> EdgeListOther)
        {
            int i, j;
            int line_count = grid_geometrization.LineCount;         //行数
            int column_count = grid_geometrization.ColumnCount;   //列数

            // Each row block holds two triangles per cell, and three edge slots per cell plus one
            // for the last column; the last row adds column_count - 1 edges at the end. Example: 2
            // rows and 3 columns give capacity_triangle 4, node_count 7, 4 triangles and 7 * 1 + 2
            // = 9 edges. The index arithmetic assumes at least two rows and two columns; with one
            // of either, a neighbour index below turns negative.
            int capacity_triangle = (column_count - 1) * 2;
            int node_count = (column_count - 1) * 3 + 1;
            TriangleList = new List<Triangle>(capacity_triangle * (line_count - 1));
            EdgeList = new List<Edge>((node_count) * (line_count - 1) + column_count - 1);
            // Both lists are filled with blank objects up to the requested capacity, so the loop
            // below can set them by index in any order.
            for (i = 0; i < TriangleList.Capacity; i++)
            {
                TriangleList.Add(new Triangle(0, 0, 0));
            }
            for (i = 0; i < EdgeList.Capacity; i++)
            {
                EdgeList.Add(new Edge());
            }

            // Triangulate
            for (i = 0; i < line_count; i++)
            {
                for (j = 0; j < column_count; j++)
                {
                    int index_triangle1, index_triangle2;
                    int index_edge1, index_edge2, index_edge3;
                    Edge edge1, edge2, edge3;
                    int index_last1;
                    Edge last_edge3;
                    int index_last2, index_last3;

                    // Inner node: form a square
                    if (i != line_count - 1 && j != column_count - 1)
                    {
                        // Cell (i, j) owns triangles 2j and 2j+1 and edge slots 3j to 3j+2 within
                        // row i's block. In the 2 by 3 example, cell (0, 1) owns triangles 2 and 3
                        // and edges 3, 4 and 5.
                        index_triangle1 = capacity_triangle * i + j * 2;
                        index_triangle2 = capacity_triangle * i + j * 2 + 1;
                        index_edge1 = node_count * i + j * 3;
                        index_edge2 = node_count * i + j * 3 + 1;
                        index_edge3 = node_count * i + j * 3 + 2;
                        int index_node1 = grid_geometrization.GetGridPointIndex(i, j);
                        int index_node2 = grid_geometrization.GetGridPointIndex(i, j + 1);
                        int index_node3 = grid_geometrization.GetGridPointIndex(i + 1, j);
                        int index_node4 = grid_geometrization.GetGridPointIndex(i + 1, j + 1);
                        // Both triangles contain (i, j) and (i+1, j+1), so the cell is split along
                        // that diagonal; the first triangle adds (i+1, j), the second (i, j+1).
                        TriangleList[index_triangle1].SetValues(index_node1, index_node3, index_node4);
                        TriangleList[index_triangle2].SetValues(index_node1, index_node2, index_node4);

                        // Edge 1
                        edge1 = EdgeList[index_edge1];
                        // Edge 1 joins (i, j) to (i+1, j), the side shared with cell (i, j-1).
                        edge1.SetValues(index_node1, index_node3);
                        edge1.LinkTriangle(index_triangle1);
                        TriangleList[index_triangle1].LinkEdge(index_edge1);
                        if (j != 0)
                        {
                            // Index 2j - 1 in the same row is the second triangle of cell (i,
                            // j-1), which contains (i, j) and (i+1, j); the first column has no
                            // such neighbour.
                            index_last1 = capacity_triangle * i + (j * 2 - 1);
                            edge1.LinkTriangle(index_last1);
                            TriangleList[index_last1].LinkEdge(index_edge1);
                        }

                        // Edge 2
                        edge2 = EdgeList[index_edge2];
                        // The diagonal lies inside the cell, so it links both of the cell's
                        // triangles.
                        edge2.SetValues(index_node1, index_node4);
                        edge2.LinkTriangle(index_triangle1);
                        edge2.LinkTriangle(index_triangle2);
                        TriangleList[index_triangle1].LinkEdge(index_edge2);
                        TriangleList[index_triangle2].LinkEdge(index_edge2);

                        // Edge 3
                        edge3 = EdgeList[index_edge3];
                        // Edge 3 joins (i, j) to (i, j+1), the side shared with cell (i-1, j).
                        edge3.SetValues(index_node1, index_node2);
                        edge3.LinkTriangle(index_triangle2);
                        TriangleList[index_triangle2].LinkEdge(index_edge3);
                        if (i != 0)
                        {
                            // Index 2j in row i-1 is the first triangle of cell (i-1, j), which
                            // contains (i, j) and (i, j+1); the first row has no such neighbour.
                            index_last2 = capacity_triangle * (i - 1) + j * 2;
                            edge3.LinkTriangle(index_last2);
                            TriangleList[index_last2].LinkEdge(index_edge3);
                        }
                    }
                    // Bottom right corner: nothing to form
                    else if (j == column_count - 1 && i == line_count - 1)
                    {
                        // The last grid point starts no edge, since it has neither a right nor a
                        // lower neighbour.
                        continue;
                    }
                    // Right edge: form one edge
                    else if (j == column_count - 1)
                    {
                        // In the last column, slot 3j is the final slot of row i's block, and it
                        // holds the edge from (i, j) to (i+1, j): slot 6 in the 2 by 3 example.
                        index_edge1 = node_count * i + j * 3;
                        int index_node1 = grid_geometrization.GetGridPointIndex(i, j);
                        int index_node3 = grid_geometrization.GetGridPointIndex(i + 1, j);

                        // Edge 1
                        edge1 = EdgeList[index_edge1];
                        edge1.SetValues(index_node1, index_node3);
                        // That edge borders only the second triangle of cell (i, j-1).
                        index_last1 = capacity_triangle * i + (j * 2 - 1);
                        edge1.LinkTriangle(index_last1);
                        TriangleList[index_last1].LinkEdge(index_edge1);
                    }
                    // Bottom edge: form one edge
                    else if (i == line_count - 1)
                    {
                        // Last-row edges sit after every row block, one slot per column, so the
                        // offset is j rather than 3j; in the 2 by 3 example they are slots 7 and
                        // 8.
                        index_edge3 = node_count * i + j;
                        int index_node1 = grid_geometrization.GetGridPointIndex(i, j);
                        int index_node2 = grid_geometrization.GetGridPointIndex(i, j + 1);
                        
                        // Edge 3
                        last_edge3 = EdgeList[index_edge3];
                        last_edge3.SetValues(index_node1, index_node2);
                        // The edge borders only the first triangle of cell (i-1, j).
                        index_last3 = capacity_triangle * (i - 1) + j * 2;
                        last_edge3.LinkTriangle(index_last3);
                        TriangleList[index_last3].LinkEdge(index_edge3);
                    }
                }
            }

            // Create the edge which is not in the quadrangle grid
            EdgeListOther = new List<Edge>((line_count - 1) * (column_count-1));
            // Filled with blanks first so entries can be set by index.
            for (i = 0; i < EdgeListOther.Capacity; i++)
            {
                EdgeListOther.Add(new Edge());
            }
            for (i = 1; i < line_count; i++)
            {
                for (j = 0; j < column_count - 1; j++)
                {
                    // One slot per cell, numbered row by row. Each joins (i-1, j+1) to (i, j), the
                    // diagonal the triangles don't use, and gets no triangle links.
                    int index_edge = (column_count - 1) * (i - 1) + j;
                    int index_node3 = grid_geometrization.GetGridPointIndex(i, j);
                    int index_node2 = grid_geometrization.GetGridPointIndex(i - 1, j + 1);
                    Edge edge = EdgeListOther[index_edge];
                    edge.SetValues(index_node2, index_node3);
                }
            }
        }
    }
}
