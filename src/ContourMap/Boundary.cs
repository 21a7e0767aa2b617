/*
 * Holds a closed outline as an ordered list of points, builds a GraphicsPath from it on demand,
 * and uses that path to clip drawing. Points come in from a DataTable with two coordinate columns,
 * which the static Load can produce from a text file, and Save writes them back as space-separated
 * pairs. SetClip and ResetClip share the saved clip region, so they must be called as a pair
 * around drawing.
 */
using System;
using System.Collections.Generic;
using Utilities.Geometry;
using System.Drawing.Drawing2D;
using System.Drawing;
using Utilities.StringFormat;
using System.Runtime.Serialization;
using System.Data;
using System.IO;
using Utilities.Transform;

namespace ContourMap
{
  [Serializable]
  public class Boundary : List<Point>
  {
    [NonSerialized]
    private GraphicsPath path;
    /// <summary>
    /// Built lazily and rebuilt whenever invalidate is set. Consecutive points become line
    /// segments, and CloseFigure joins the last point back to the first, so points A, B, C give
    /// A-B, B-C, then C-A. With fewer than two points no segments are added.
    /// </summary>
    public GraphicsPath Path
    {
      get
      {
        if (path == null || invalidate)
        {
          if (path == null)
          {
            path = new GraphicsPath();
          }
          // Reset clears segments from an earlier build so that a rebuild does not append to the
          // old outline.
          path.Reset();
          path.StartFigure();

          for (int i = 0; i < Count-1; i++)
          {
            Point pt1 = this[i];
            Point pt2 = this[i + 1];
            path.AddLine(pt1.ToPointF(), pt2.ToPointF());
          }
          path.CloseFigure();
        }
        return path;
      }
    }
    [NonSerialized]
    Region clip_region=null;
    bool invalidate = false;

    /// <summary>
    /// The path and the saved clip region are not serialized, so both are cleared here and the path
    /// is rebuilt on its next access.
    /// </summary>
    [OnDeserialized()]
    internal void OnDeserializedMethod(StreamingContext context)
    {
      clip_region = null;
      path = null;
    }
    /// <summary>
    /// Replaces all points, and a null table just empties the list. Values go through float.Parse,
    /// so a non-numeric cell throws partway through and leaves only the points read so far.
    /// </summary>
    public void Load(DataTable datatable)
    {
      if (datatable != null)
      {
        Clear();
        for (int i = 0; i < datatable.Rows.Count; i++) //整理源点
        {
          float x = float.Parse(datatable.Rows[i]["横坐标"].ToString());
          float y = float.Parse(datatable.Rows[i]["纵坐标"].ToString());
          Add(new Point(x, y));
        }
        invalidate = true;
      }
      else
      {
        Clear();
      }
    }
    /// <summary>
    /// Reads one point per line until end of file or the first empty line. Each line is split on
    /// space, comma or tab into at most two parts, so "3 4" gives 3 and 4, and a line with no
    /// separator is skipped. The strings are converted to the Double columns when assigned.
    /// </summary>
    public static DataTable Load(string filename)
    {
      DataTable dt = new DataTable();
      DataColumn dc = new DataColumn("横坐标", typeof(System.Double));
      dt.Columns.Add(dc);
      dc = new DataColumn("纵坐标", typeof(System.Double));
      dt.Columns.Add(dc);
      StreamReader sr = new StreamReader(filename);
      string temp = sr.ReadLine();
      while (temp != null && temp.Length > 0)
      {
        string pattern = " ,\t";
        char[] cc = pattern.ToCharArray();
        string[] arrS = temp.Split(cc, 2);
        if (arrS.Length == 2)
        {
          DataRow row = dt.NewRow();
          row["横坐标"] = arrS[0];
          row["纵坐标"] = arrS[1];
          dt.Rows.Add(row);
        }
        temp = sr.ReadLine();
      }
      sr.Close();
      return dt;
    }
    /// <summary>
    /// Writes one "X Y" line per point, a format the static Load reads back.
    /// </summary>
    public void Save(string filename)
    {
      StreamWriter sw = new StreamWriter(filename);
      for (int i = 0; i < Count; i++)
      {
        Point pt = this[i];
        sw.WriteLine("{0} {1}",pt.X,pt.Y);
      }
      sw.Close();
    }
    /// <summary>
    /// Saves the current clip so ResetClip can restore it, then clips to the outline taken to
    /// screen coordinates through matrix. Calls must be paired, and a second SetClip before
    /// ResetClip overwrites the saved region.
    /// </summary>
    public void SetClip(Graphics g, TransformMatrix matrix)
    {
      // Disposes the region saved by an earlier unpaired SetClip before it is overwritten.
      if (clip_region != null)
      {
        clip_region.Dispose();
      }
      clip_region = g.Clip;
      // The clone is transformed so that the stored Path stays in data coordinates.
      using (GraphicsPath screen_path = (GraphicsPath)Path.Clone())
      {
        screen_path.Transform(matrix.matrix);
        g.SetClip(screen_path, CombineMode.Intersect);
      }
    }
    public void ResetClip(Graphics g)
    {
      g.SetClip(clip_region, System.Drawing.Drawing2D.CombineMode.Replace);
    }
  }
}
