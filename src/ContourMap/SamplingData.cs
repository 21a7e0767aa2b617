/*
 * Keeps the sample points for interpolation in two lists: points with a nonzero Z are used for
 * kriging, while points with zero Z are kept aside for drawing. Data comes from a text file
 * through the static Load into a DataTable, which the instance Load then filters into the two
 * lists. Import reads a section ended by the blank line that Export writes. Queries find the
 * nearest sample, with an optional fault line test, and the coordinate range across both lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using MathNet.Numerics;
using Utilities.Geometry;
using Utilities.StringFormat;
using Utilities.Dispose;
using global::Global;

namespace ContourMap
{
  /// <summary>
  /// 采样数据类
  /// </summary>
  [Serializable]
  public partial class SamplingData:ResourceDispose
  {
    public const int CONST_LEVEL_LENGTH =10;
    public const int CONST_LEVEL_COUNT  =10; //等级
    [NonSerialized]
    private bool disposed2 = false;
    public List<SamplingPoint> SamplingDataList; //采样数据
    public List<SamplingPoint> SamplingDataList_Empty;//读取过程中由于地质厚度为0，需要从列表中删除 但是后期画图要用
    public string source_filename;

    #region IDisposable 成员
    /// <summary>
    /// Runs only once. It empties and drops both lists before the base cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposed2) return;
      if (disposing)
      {
        if (SamplingDataList != null)
        {
          SamplingDataList.Clear();
          SamplingDataList = null;
        }
        if ( SamplingDataList_Empty !=null)
        {
          SamplingDataList_Empty.Clear();
          SamplingDataList_Empty = null;
        }
      }
      base.Dispose(disposing);
      disposed2 = true;
    }
    #endregion
    public SamplingData()
    {
      SamplingDataList = new List<SamplingPoint>();
      SamplingDataList_Empty = new List<SamplingPoint>();
    }
    /// <summary>
    /// Afterwards SamplingDataList is null, so readers such as GetSamplingCount need a new list
    /// assigned before use.
    /// </summary>
    public void Clear()
    {
      SamplingDataList.Clear();
      SamplingDataList = null;
      SamplingDataList_Empty.Clear();
      SamplingDataList = null;
    }
    /// <summary>
    /// Reads until end of file or the first empty line. Each line is split on space, comma or tab
    /// into at most four parts. Three parts give X, Y and Z with an empty JH, four parts give JH
    /// first, and any other count is skipped. For "W1 10 20 5", JH is W1 and Z is 5. double.Parse
    /// throws on a non-numeric field.
    /// </summary>
    public static DataTable Load(string filename)
    {
      DataTable dt = new DataTable();
      DataColumn dc = new DataColumn("JH", typeof(System.String));
      dt.Columns.Add(dc);
      dc = new DataColumn("X", typeof(System.Double));
      dt.Columns.Add(dc);
      dc = new DataColumn("Y", typeof(System.Double));
      dt.Columns.Add(dc);
      dc = new DataColumn("Z", typeof(System.Double));
      dt.Columns.Add(dc);

      StreamReader sr = new StreamReader(filename);
      string pattern = " ,\t";
      char[] cc = pattern.ToCharArray();
      string temp = sr.ReadLine();

      while (temp != null && temp.Length > 0)
      {
        string[] arrS = temp.Split(cc, 4);
        if (arrS.Length == 3)
        {
          DataRow row = dt.NewRow();
          row["JH"] = "";
          row["X"] = double.Parse(arrS[0]);
          row["Y"] = double.Parse(arrS[1]);
          row["Z"] = double.Parse(arrS[2]);
          dt.Rows.Add(row);
        }
        else if (arrS.Length == 4)
        {
          DataRow row = dt.NewRow();
          row["JH"] = arrS[0];
          row["X"] = double.Parse(arrS[1]);
          row["Y"] = double.Parse(arrS[2]);
          row["Z"] = double.Parse(arrS[3]);
          dt.Rows.Add(row);
        }
        temp = sr.ReadLine();
      }
      sr.Close();
      return dt;
    }
    /// <summary>
    /// Appends to the existing lists. Rows whose X or Y is 0 are dropped, rows whose Z is 0 go to
    /// SamplingDataList_Empty, and the rest go to SamplingDataList. It throws when fewer than two
    /// points with nonzero Z remain.
    /// </summary>
    public void Load(DataTable dataTable)
    {
      
      int count = dataTable.Rows.Count;
      for (int i = 0; i < count; i++)
      {
        string name = dataTable.Rows[i]["JH"].ToString();
        double x = StringFormat.ToDouble(dataTable.Rows[i]["X"].ToString(), 0);
        double y = StringFormat.ToDouble(dataTable.Rows[i]["Y"].ToString(), 0);
        double z = StringFormat.ToDouble(dataTable.Rows[i]["Z"].ToString(), 0);
        if (x == 0 || y == 0)
          continue;  //去掉 0 0 0 的采样点

        SamplingPoint sp = new SamplingPoint(x, y, z);
        sp.name = name;
        if (z != 0)
        {
          SamplingDataList.Add(sp);
        }
        else //地质厚度为0，作为空值处理
        {
          SamplingDataList_Empty.Add(sp);
        }
      }
      if (SamplingDataList.Count <= 1)
      {
        throw new Exception(GlobalResource.GetResourceValue(GlobalCulture.CurrentCulture, "ContourMap.SamplingData", "Message1"));
      }

      // Compares every pair with Equals, so the cost grows with the square of the point count.
      IsReduplicateData();
    }
    public SamplingPoint GetSamplingPosition(int index)
    {
      return SamplingDataList[index];
    }

    public int GetSamplingCount()
    {
      return SamplingDataList.Count;
    }
    /// <summary>
    /// 得到离拾取点最近的采样点
    /// </summary>
    public SamplingPoint GetNearestSamplingPosition(Point pt)
    {
      double distance_min = double.MaxValue;
      int index_min = -1;
      for (int i = 0; i < SamplingDataList.Count; i++)
      {
        SamplingPoint sp = SamplingDataList[i];
        double d =Lines.TwoPointDistance(pt.X, pt.Y, sp.X, sp.Y);
        if (d < distance_min)
        {
          distance_min = d;
          index_min = i;
        }
      }
      if (index_min != -1)
      {
        return SamplingDataList[index_min];
      }
      else
        return null;
    }
    /// <summary>
    /// 获取离指定点最近的采样点
    /// 如果不为空，那么过滤出与指定点存在断层的采样点
    /// </summary>
    /// <param name="pt">指定点</param>
    /// <param name="faultlines">断层线</param>
    /// <returns>采样点</returns>
    public SamplingPoint GetNearestSamplingPosition(Point pt, FaultLines faultlines)
    {
      double distance_min = double.MaxValue;
      int index_min = -1;
      for (int i = 0; i < SamplingDataList.Count; i++)
      {
        SamplingPoint sp = SamplingDataList[i];
        double d = Lines.TwoPointDistance(pt.X, pt.Y, sp.X, sp.Y);
        if (d < distance_min)
        {
          //检查是否与断层线相交
          if (faultlines != null && !faultlines.IsCross(new Point(pt.X, pt.Y), new Point(sp.X, sp.Y)))
          {
            continue;
          }
          distance_min = d;
          index_min = i;
        }
      }
      if (index_min != -1)
      {
        return SamplingDataList[index_min];
      }
      else
        return null;
    }
    /// <summary>
    /// Treats both lists as one index range. With 5 main points and 2 zero-Z points, i from 0 to 4
    /// reads SamplingDataList, and i of 5 and 6 reads SamplingDataList_Empty at 0 and 1. With no
    /// points, the minimums stay at double.MaxValue and the maximums at double.MinValue.
    /// </summary>
    public void GetRange(out double source_x_min, out double source_x_max, out double source_y_min, out double source_y_max)
    {
      source_x_min = double.MaxValue;
      source_x_max = double.MinValue;
      source_y_min = double.MaxValue;
      source_y_max =double.MinValue ;
      for (int i = 0; i < GetSamplingCount()+SamplingDataList_Empty.Count; i++)
      {
        SamplingPoint pp ;
        if (i < GetSamplingCount())
        {
          pp = SamplingDataList[i];
        }
        else
        {
          pp = SamplingDataList_Empty[i - GetSamplingCount()];
        }
        if (source_x_min > pp.X) { source_x_min = pp.X; }
        if (source_x_max < pp.X) { source_x_max = pp.X; }
        if (source_y_min > pp.Y) { source_y_min = pp.Y; }
        if (source_y_max < pp.Y) { source_y_max = pp.Y; }
      }
    }
    /// <summary>
    /// Writes one line per main point, then an empty line that ends the section for Import.
    /// </summary>
    public void Export(StreamWriter stream_writer)
    {
      int count = SamplingDataList.Count;
      for (int i = 0; i < count; i++)
      {
        SamplingPoint p = SamplingDataList[i];
        stream_writer.WriteLine(p.ToString());
      }
      stream_writer.WriteLine("");
    }
    /// <summary>
    /// Reads until end of stream or an empty line, splitting on space or comma into at most three
    /// parts for X, Y and Z. Points are appended with no name and without the zero checks of Load.
    /// A line with fewer than three parts throws an index error.
    /// </summary>
    public void Import(StreamReader stream_reader)
    {
      while (stream_reader.Peek() >= 0)
      {
        string s = stream_reader.ReadLine();
        if (s.Length == 0)
        {
          break;
        }
        string pattern = " ,";
        char[] cc = pattern.ToCharArray();
        string[] values = s.Split(cc, 3);
        double x;
        double y;
        double idensity;
        x = double.Parse(values[0]);
        y = double.Parse(values[1]);
        idensity = double.Parse(values[2]);
        SamplingPoint p = new SamplingPoint(x,y,idensity);
        SamplingDataList.Add(p);
      }
      IsReduplicateData();
    }
    public void IsReduplicateData()
    {
      for (int i = 0; i < SamplingDataList.Count; i++)
      {
        SamplingPoint s1 = SamplingDataList[i];
        for (int j = i + 1; j < SamplingDataList.Count; j++)
        {
          SamplingPoint s2 = SamplingDataList[j];
          if (s1.Equals(s2))
          {
            string message = string.Format("函数：IsReduplicateData 具体：采样点有相同坐标值，克里金插值无法解方程 %f %f",s1.X,s1.Y);
          }
        }
      }
    }
  }
}
