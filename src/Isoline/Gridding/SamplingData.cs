/*
 * Loads sample points from a text file, a DataTable or a stream into SamplingDataList, and keeps
 * rows with a blank value in a separate list. The DataTable and stream loaders reject any data set
 * with two samples at the same X and Y, because the kriging system could not then be solved. It
 * also derives evenly spaced contour levels from the range of loaded elevations and writes the
 * samples out in the form Import reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Isoline.Geometry;

namespace Isoline.Gridding
{
    public class SamplingData
    {
        public List<Point> SamplingDataList;
        public List<Point> SamplingDataList_Empty; // 数值点缺失的点保存到这里面
        public const int CONST_LEVEL_LENGTH = 10;
        public const int CONST_LEVEL_COUNT = 10;
        public string source_filename;
        //-----------------------------------------------------------------------------------------
        public SamplingData()
        {
            SamplingDataList = new List<Point>();
            SamplingDataList_Empty = new List<Point>();
        }

        /// <summary>
        /// Each non-empty line is split on spaces or commas into at most three fields, x, y and
        /// elevation, with the third field taking the rest of the line; a line with fewer than
        /// three fields throws, and any parse failure propagates.
        /// </summary>
        public void Load(string filename)
        {
            source_filename = filename;
            StreamReader reader = new StreamReader(filename);
            while (reader.Peek() >= 0)
            {
                string data = reader.ReadLine();
                if (data.Length == 0) continue;
                
                string space = " ,";
                char[] sp = space.ToCharArray();
               
                string[] str = data.Split(sp,3);

                string m = str[0];
                float x = float.Parse(m);
               
                m = str[1];
                float y = float.Parse (m);
               
                m = str[2];
                float elevation = float.Parse(m);

                Point point = new Point(x, y, elevation);
                SamplingDataList.Add(point);
            }

            reader.Close();
        }

        public void Load(System.Data.DataTable dataTable)
        {
            int rowsCount = dataTable.Rows.Count;
            for (int i = 0; i < rowsCount; ++ i)
            {
                string str = null;

                string id = dataTable.Rows[i]["井号"].ToString();
                
                // 处理坐标
                str = dataTable.Rows[i]["横坐标"].ToString();
                float x = float.Parse(str);
                str = dataTable.Rows[i]["纵坐标"].ToString();
                float y = float.Parse(str);
                
                // 处理数值
                str = dataTable.Rows[i]["值"].ToString();
                float elevation;

                // A value text of exactly "0" drops the row entirely, an empty text keeps the
                // position in SamplingDataList_Empty with elevation 0 and the empty flag set, and
                // anything else must parse as a float.
                if (str != "0")                
                {
                    Point point;
                    if (str != "")
                    {
                        elevation = float.Parse(str);
                        point = new Point(x, y, elevation);
                        SamplingDataList.Add(point);
                    }
                    else
                    {
                        elevation = 0;
                        point = new Point(x, y, elevation, true);
                        SamplingDataList_Empty.Add(point);
                    }
                }
            }

            // Counts only points with values, so a table with zero or one valued row throws here
            // before the duplicate scan runs.
            if (SamplingDataList.Count <= 1) throw new Exception("采样点个数太少了，无法生成等值线");
            
            IsReduplicateData();
        }

        public Point GetSamplingPosition(int index)
        {
            return SamplingDataList[index];
        }

        public int GetSamplingCount()
        {
            return SamplingDataList.Count;
        }

        /// <summary>
        /// With an empty list both outputs stay 0.
        /// </summary>
        protected void SearchMaxMinValue(out float min, out float max)
        {
            max = min = 0;

            for (int i = 0; i < SamplingDataList.Count; i ++)
            {
                Point point = SamplingDataList[i];
                if (i == 0)
                {
                    max = min = point.Elevation;
                }
                else
                {
                    if (min > point.Elevation) min = point.Elevation;
                    if (max < point.Elevation) max = point.Elevation;
                }
            }
        }

        /// <summary>
        /// 自动获取所有等值线的数值
        /// </summary>
        /// <returns></returns>
        public float[] AutoGetLevels(int level_count)
        {
            float MinValue, MaxValue;

            // 搜索数据中的最大最小值
            SearchMaxMinValue(out MinValue, out MaxValue);

            // 有一些等值线用不上，比如第一条和最后一条等值线
            // 在前后个各加入一条虚拟等值线，方便统计
            if (level_count == 0) level_count = CONST_LEVEL_COUNT;
            // Elevations from 0 to 100 with 10 levels give a spacing of 10 and 13 levels from -10
            // to 110: one below the minimum, the minimum itself at index 1, the maximum at index
            // 11 and one more above it. If every elevation is the same, all levels equal that
            // value.
            float space = (MaxValue - MinValue) / level_count;
            float[] levels = new float[level_count + 3];
            for(int i = 0; i < levels.Length; ++ i)
            {
                levels[i] = MinValue + (i-1) * space;
            }

            return levels;
        }

        /// <summary>
        /// 输出到流中
        /// </summary>
        /// <param name="stream_writer">输出流</param>
        public void Export(StreamWriter stream_writer)
        {
            // Each point becomes one "x y elevation" line, and the closing blank line marks the
            // end of the section so Import stops there and the rest of the stream stays for later
            // sections.
            for (int i = 0; i < SamplingDataList.Count; ++ i)
            {
                Point point = SamplingDataList[i];
                stream_writer.WriteLine(point.ToString());
            }
            stream_writer.WriteLine("");
        }

        public void Import(StreamReader stream_reader)
        {
            while (stream_reader.Peek() >= 0)
            {
                string data = stream_reader.ReadLine();
                // Unlike Load, a blank line ends the reading instead of being skipped, matching
                // the separator Export writes.
                if (data.Length == 0) break;
                
                string space = " ,";
                char[] sp = space.ToCharArray();
               
                string[] str = data.Split(sp,3);

                string m = str[0];
                float x = float.Parse(m);
               
                m = str[1];
                float y = float.Parse (m);
               
                m = str[2];
                float elevation = float.Parse(m);

                Point point = new Point(x, y, elevation);
                SamplingDataList.Add(point);
            }

            IsReduplicateData();
        }

        /// <summary>
        /// Compares every pair by X and Y, so n points take n(n-1)/2 comparisons; the first match
        /// throws InvalidOperationException naming the shared coordinates.
        /// </summary>
        public void IsReduplicateData()
        {
            for (int i = 0; i < SamplingDataList.Count; i ++)
            {
                Point point1 = SamplingDataList[i];
                for (int j = i+1; j < SamplingDataList.Count; j ++)
                {
                    Point point2 = SamplingDataList[j];
                    if (point1.Equals(point2))
                    {
                        string str = string.Format("函数：IsReduplicateData 具体：采样点有相同坐标值，克里金插值无法解方程 {0} {1}", point1.X, point1.Y);
                        throw new InvalidOperationException(str);
                    }
                }
            }
        }
    }
}
