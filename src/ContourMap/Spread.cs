/*
 * Describes, for a grid cell, which neighbouring cells to step into when extending values outward.
 * LinkOuterPointHashtable maps each SpreadPoint.TYPE to a LinkOuterPointList of row and column
 * offsets, each tagged with the direction it leads to. A SpreadPoint carries its type together
 * with ii and jj, so a caller can look up its offsets. The table is built once on first access and
 * shared by all instances.
 */
using System.Collections;
using System.Collections.Generic;
using Utilities.Geometry;
using Utilities.StringFormat;

namespace ContourMap
{
  #region LinkOuterPointHashtable 4*4格网扩边值使用
  /// <summary>
  /// LinkOuterPointHashtable 4*4格网扩边值使用
  /// </summary>
  public class LinkOuterPoint
  {
    /// <summary>
    /// Row offset: -1 is paired with top and 1 with bottom.
    /// </summary>
    public int dx;
    /// <summary>
    /// Column offset: -1 is paired with left and 1 with right.
    /// </summary>
    public int dy;
    /// <summary>
    /// The direction this step leads in, a TYPE value of the same kind that LinkOuterPointHashtable
    /// uses as its keys.
    /// </summary>
    public SpreadPoint.TYPE type;
    public LinkOuterPoint(int dx, int dy, SpreadPoint.TYPE type)
    {
      this.dx = dx;
      this.dy = dy;
      this.type = type;
    }
  }
  public class LinkOuterPointList : List<LinkOuterPoint>
  {
  }
  #endregion
  #region SpreadPoint 二维栅格扩边
  /// <summary>
  /// SpreadPoint 二维栅格扩边
  /// </summary>
  public class SpreadPoint
  {
    /// <summary>
    /// center has no direction of its own. count has no entry in the table, so looking it up
    /// returns null.
    /// </summary>
    public enum TYPE
    {
      center,
      left_top,
      right_top,
      right_bottom,
      left_bottom,
      top,
      right,
      bottom,
      left,
      count
    };
    public int ii;
    public int jj;
    public TYPE type;
    protected static Hashtable link_outer_point_hashtable;
    /// <summary>
    /// center lists all eight neighbours. Each corner lists its diagonal and the two edges beside
    /// it, so left_top gives (-1,-1), (0,-1) and (-1,0). Each edge lists only its own straight
    /// step. Values come back as object and need a cast to LinkOuterPointList.
    /// </summary>
    public static Hashtable LinkOuterPointHashtable
    {
      get
      {
        // Built lazily on first access, and later calls return the same table.
        if (link_outer_point_hashtable == null)
        {
          link_outer_point_hashtable = new Hashtable();
          LinkOuterPointList list = null;
          LinkOuterPoint p = null;
          list = new LinkOuterPointList();
          p = new LinkOuterPoint(-1, -1, SpreadPoint.TYPE.left_top);
          list.Add(p);
          p = new LinkOuterPoint(-1, 1, SpreadPoint.TYPE.right_top);
          list.Add(p);
          p = new LinkOuterPoint(1, 1, SpreadPoint.TYPE.right_bottom);
          list.Add(p);
          p = new LinkOuterPoint(1, -1, SpreadPoint.TYPE.left_bottom);
          list.Add(p);
          p = new LinkOuterPoint(-1, 0, SpreadPoint.TYPE.top);
          list.Add(p);
          p = new LinkOuterPoint(0, 1, SpreadPoint.TYPE.right);
          list.Add(p);
          p = new LinkOuterPoint(1, 0, SpreadPoint.TYPE.bottom);
          list.Add(p);
          p = new LinkOuterPoint(0, -1, SpreadPoint.TYPE.left);
          list.Add(p);
          link_outer_point_hashtable.Add(SpreadPoint.TYPE.center, list);

          list = new LinkOuterPointList();
          p = new LinkOuterPoint(-1, -1, SpreadPoint.TYPE.left_top);
          list.Add(p);
          p = new LinkOuterPoint(0, -1, SpreadPoint.TYPE.left);
          list.Add(p);
          p = new LinkOuterPoint(-1, 0, SpreadPoint.TYPE.top);
          list.Add(p);
          link_outer_point_hashtable.Add(SpreadPoint.TYPE.left_top, list);

          list = new LinkOuterPointList();
          p = new LinkOuterPoint(-1, 1, SpreadPoint.TYPE.right_top);
          list.Add(p);
          p = new LinkOuterPoint(0, 1, SpreadPoint.TYPE.right);
          list.Add(p);
          p = new LinkOuterPoint(-1, 0, SpreadPoint.TYPE.top);
          list.Add(p);
          link_outer_point_hashtable.Add(SpreadPoint.TYPE.right_top, list);

          list = new LinkOuterPointList();
          p = new LinkOuterPoint(1, 1, SpreadPoint.TYPE.right_bottom);
          list.Add(p);
          p = new LinkOuterPoint(0, 1, SpreadPoint.TYPE.right);
          list.Add(p);
          p = new LinkOuterPoint(1, 0, SpreadPoint.TYPE.bottom);
          list.Add(p);
          link_outer_point_hashtable.Add(SpreadPoint.TYPE.right_bottom, list);

          list = new LinkOuterPointList();
          p = new LinkOuterPoint(1, -1, SpreadPoint.TYPE.left_bottom);
          list.Add(p);
          p = new LinkOuterPoint(0, -1, SpreadPoint.TYPE.left);
          list.Add(p);
          p = new LinkOuterPoint(1, 0, SpreadPoint.TYPE.bottom);
          list.Add(p);
          link_outer_point_hashtable.Add(SpreadPoint.TYPE.left_bottom, list);

          list = new LinkOuterPointList();
          p = new LinkOuterPoint(-1, 0, SpreadPoint.TYPE.top);
          list.Add(p);
          link_outer_point_hashtable.Add(SpreadPoint.TYPE.top, list);

          list = new LinkOuterPointList();
          p = new LinkOuterPoint(0, 1, SpreadPoint.TYPE.right);
          list.Add(p);
          link_outer_point_hashtable.Add(SpreadPoint.TYPE.right, list);

          list = new LinkOuterPointList();
          p = new LinkOuterPoint(1, 0, SpreadPoint.TYPE.bottom);
          list.Add(p);
          link_outer_point_hashtable.Add(SpreadPoint.TYPE.bottom, list);

          list = new LinkOuterPointList();
          p = new LinkOuterPoint(0, -1, SpreadPoint.TYPE.left);
          list.Add(p);
          link_outer_point_hashtable.Add(SpreadPoint.TYPE.left, list);
        }
        return link_outer_point_hashtable;
      }
    }
    /// <summary>
    /// ii and jj are stored as given.
    /// </summary>
    public SpreadPoint(TYPE type, int ii, int jj)
    {
      this.type = type;
      this.ii = ii;
      this.jj = jj;
    }
  }
  public class SpreadPointList : List<SpreadPoint>
  {
  }
  #endregion
}
