/*
 * Lays a regular grid over a set of sample points. Geometrization finds the bounding box of all
 * sampled and empty points, picks intervals that give near-square cells, and fills GridDataList
 * with the coordinates of every node, padded by ten lines on each side. Nodes are stored one x
 * column after another, and GetGridPosition, GetGridIndex and GetRectangleBorderPoint all use that
 * layout. Export1 and Import1 carry the axis parameters, Export2 and Import2 the node values;
 * Import1 reallocates the list, so it must run before Import2.
 */
using Isoline.Geometry;
using System;
using System.Collections.Generic;
using System.IO;

namespace Isoline.Gridding
{
    public class GridGeometrization
    {
        private const int c_default_linecount = 100;
     
        public float xMin;
        public float xMax;
        public float xInterval;
        public int xLineCount;

        public float yMin;
        public float yMax;
        public float yInterval;
        public int yLineCount;

        public List<Point> GridDataList;

        //网格剖分
        public GridGeometrization()
        {
            // Bounds start at the float extremes and 80 lines per axis, but GridDataList stays
            // unallocated until SetLineCount, Geometrization or Import1 runs.
            xMin = float.MinValue;
            xMax = float.MaxValue;
            yMin = float.MinValue;
            yMax = float.MaxValue;
            xLineCount = 80;
            yLineCount = 80;
        }

        protected void InitGridDataList()
        {
            // Every node starts as a new Point; earlier contents are dropped.
            GridDataList = new List<Point>(xLineCount * yLineCount);
            for (int i = 0; i < xLineCount * yLineCount; ++i)
            {
                GridDataList.Add(new Point());
            }
        }

        public static float GetInterval(float min, float max, int line_count)
        {
            // line_count lines span line_count - 1 gaps: 0..99 with 100 lines gives an interval of
            // 1.
            return (max - min) / (line_count - 1);
        }

        public void SetLineCount(int x_linecount, int y_linecount)
        {
            xLineCount = x_linecount;
            yLineCount = y_linecount;
           
            InitGridDataList();

        }

        public void Geometrization(SamplingData samplingdata)
        {
            // Sampled points come first and empty points after, indexed past the sampled count.
            for (int i = 0; i < samplingdata.GetSamplingCount() + samplingdata.SamplingDataList_Empty.Count; ++i)
            {
                Point data;
                if (i < samplingdata.GetSamplingCount())
                {
                    data = samplingdata.SamplingDataList[i];
                }
                else
                {
                    data = samplingdata.SamplingDataList_Empty[i - samplingdata.GetSamplingCount()];
                }
                // The first point seeds all four bounds.
                if (i == 0)
                {
                    xMin = data.X;
                    xMax = data.X;
                    yMin = data.Y;
                    yMax = data.Y;
                }
                else
                {
                    if (xMin > data.X)
                    {
                        xMin = data.X;
                    }
                    if (xMax < data.X)
                    {
                        xMax = data.X;
                    }
                    if (yMin > data.Y)
                    {
                        yMin = data.Y;
                    }
                    if (yMax < data.Y)
                    {
                        yMax = data.Y;
                    }
                }
            }

            // Reached by a single point and also by points that all share one x or one y.
            if (xMax == xMin || yMax == yMin)
            {
                throw (new Exception("采样点个数太少了，无法生成等值线"));
            }

            // The longer axis gets 100 lines and the shorter axis reuses that spacing, keeping
            // grid cells near square. Example: x 0..99, y 0..49 gives xInterval 1, yLineCount 50,
            // and yInterval 49/49 = 1. The shorter axis keeps at least 2 lines, so its interval is
            // never a division by zero.
            if (((xMax - xMin) > (yMax - yMin)))
            {
                xLineCount = c_default_linecount;
                xInterval = GetInterval(xMin, xMax, c_default_linecount);
                yLineCount = Math.Max(2, (int)((yMax - yMin) / xInterval) + 1);
                yInterval = GetInterval(yMin, yMax, yLineCount);
            }
            else
            {
                yLineCount = c_default_linecount;
                yInterval = GetInterval(yMin, yMax, c_default_linecount);
                xLineCount = Math.Max(2, (int)((xMax - xMin) / yInterval) + 1);
                xInterval = GetInterval(xMin, xMax, xLineCount);
            }

            // Ten extra lines go on each side of both axes; after this call xLineCount and
            // yLineCount include the padding, while xMin and xMax stay at the sample bounds.
            this.SetLineCount(xLineCount + 20, yLineCount + 20);

            // With an unpadded count of 100, i runs 0..119 and X runs from xMin - 10 * xInterval
            // to xMin + 109 * xInterval, which is xMax + 10 * xInterval.
            for (int i = 0; i < xLineCount; ++i)
            {
                for (int j = 0; j < yLineCount; ++j)
                {
                    // Only the node's X and Y are set here; its Elevation is left unchanged.
                    Point data = GetGridPosition(i, j);
                    data.X = xMin - 10 * xInterval + i * xInterval;
                    data.Y = yMin - 10 * yInterval + j * yInterval;
                }
            }
        }

        public Point GetGridPosition(int i, int j)
        {
            // Nodes are stored one x column after another: with yLineCount 70, node (2, 5) is
            // entry 2 * 70 + 5 = 145.
            return GridDataList[i * yLineCount + j];
        }

        public int GetGridIndex(int i, int j)
        {
            return i * yLineCount + j;
        }

        public void Export1(StreamWriter stream_writer)
        {
            // Two lines, x then y, each holding min, max, interval and line count, then a blank
            // line that ends the block for Import1.
            stream_writer.WriteLine("{0:F9} {1:F9} {2:F9} {3:D}", xMin, xMax, xInterval, xLineCount);
            stream_writer.WriteLine("{0:F9} {1:F9} {2:F9} {3:D}", yMin, yMax, yInterval, yLineCount);
            stream_writer.WriteLine("");
        }

        public void Export2(StreamWriter stream_writer)
        {
            for (int i = 0; i < GridDataList.Count; ++i)
            {
                Point data = GridDataList[i];

                stream_writer.WriteLine(data.ToString());
            }
            stream_writer.WriteLine("");
        }


        public void Import1(StreamReader stream_reader)
        {
            int index = 0;
            // Reads until a blank line or end of stream; the first line sets the x axis and every
            // later line the y axis.
            while (stream_reader.Peek() >= 0)
            {
                string line = stream_reader.ReadLine();
                if (line.Length == 0)
                {
                    break;
                }
                string strSeperator = " ,";
                char[] Seperator = strSeperator.ToCharArray();
                // Splits on spaces or commas into at most four fields.
                string[] Info = line.Split(Seperator, 4);
                float _min = float.Parse(Info[0]);
                float _max = float.Parse(Info[1]);
                float _interval = float.Parse(Info[2]);
                int _linecount = int.Parse(Info[3]);

                if (index == 0)
                {
                    xMin = _min;
                    xMax = _max;
                    xLineCount = _linecount;
                    xInterval = _interval;
                }
                else
                {
                    yMin = _min;
                    yMax = _max;
                    yLineCount = _linecount;
                    yInterval = _interval;
                }

                index++;
            }

            // Reallocates GridDataList for the imported counts, discarding any node data.
            this.SetLineCount(xLineCount, yLineCount);


        }

        public void Import2(StreamReader stream_reader)
        {
            int index = 0;
            while (stream_reader.Peek() >= 0)
            {
                string line = stream_reader.ReadLine();
                if (line.Length == 0)
                {
                    break;
                }
                string strSeperator = " ,";
                char[] Seperator = strSeperator.ToCharArray();
                // Splits on spaces or commas into at most three fields: x, y and elevation.
                string[] Info = line.Split(Seperator, 3);
                float x = float.Parse(Info[0]);
                float y = float.Parse(Info[1]);
                float z = float.Parse(Info[2]);

                // Lines fill nodes in storage order, so the list must already hold at least as
                // many nodes as there are lines, which SetLineCount or Import1 provides.
                Point data = GridDataList[index];
                data.X = x;
                data.Y = y;
                data.Elevation = z;

                index++;
            }

        }

        /// <summary>
        /// 获取网格矩形有效区域的坐标
        /// index:0左上，1右上，2右下，3左下
        /// </summary>
        /// <returns></returns>
        public Point GetRectangleBorderPoint(int index)
        {
            // Index 0 is the first node of the first column, 1 the first node of the last column,
            // 2 the last node, and any other value the last node of the first column; after
            // Geometrization these corners include the padding lines.
            if (index == 0)
            {
                return this.GetGridPosition(0, 0);
            }
            else if (index == 1)
            {
                return this.GetGridPosition(this.xLineCount - 1, 0);
            }
            else if (index == 2)
            {
                return this.GetGridPosition(this.xLineCount - 1, this.yLineCount - 1);
            }
            else
            {
                return this.GetGridPosition(0, this.yLineCount - 1);
            }
        }
    }
}
