/*
 * Ties a control point index on a SubIsoline to a screen region, so that a point can be tested
 * against that region. The region is not serialized and is released on dispose.
 */
using System.Drawing;
using System.Runtime.Serialization;
using Utilities.Geometry;
using Utilities.Dispose;

namespace ContourMap
{
  [System.Serializable] 
  public class LinkNote:ResourceDispose
  {
    public SubIsoline subisoline = null;//所属等值线段
    public int control_point_index = -1;//压盖线上的节点序号,序列化

    [System.NonSerialized]
    public Region region = null; //压盖区域,不需要序列化

    [System.NonSerialized]
    private bool disposed2 = false;

    public LinkNote(SubIsoline subisoline,int control_point_index)
    {
      this.subisoline = subisoline;
      this.control_point_index = control_point_index;
    }
    /// <summary>
    /// The region is not restored by deserialization and stays null until it is set again, so
    /// PointInLinkNote returns false in the meantime.
    /// </summary>
    [OnDeserialized()]
    internal void OnDeserializedMethod(StreamingContext context)
    {
      region = null;
    }
    public bool PointInLinkNote(Utilities.Geometry.Point point)
    {
      if (region != null && region.IsVisible(point.ToPointF()))
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Runs only once. It releases the region and drops the isoline reference before the base
    /// cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposed2) return;
      if (disposing)
      {
        subisoline = null;
        if (region != null)
        {
          region.Dispose();
          region = null;
        }
      }
      base.Dispose(disposing);
      disposed2 = true;
    }
  }
}
