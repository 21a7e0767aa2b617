/*
 * Holds records for grid rectangles at fault end points. Each record keeps the grid point given as
 * its left-top one, a list created with room for four grid points, and a fault start and end
 * point. The collection appends records and hands back their position.
 */
using System;
using System.Collections.Generic;

using Utilities.Geometry;

namespace ContourMap
{
    [Serializable]
    public class FaultEndPointRectangle : Utilities.Dispose.ResourceDispose
    {
        [NonSerialized]
        private bool disposed2 = false;

        /// <summary>
        /// Runs its cleanup once. On the explicit path it drops the grid point references and
        /// clears the list without disposing those points, and disposes both fault points. It then
        /// calls the base dispose before setting its own flag, so the fault points passed to the
        /// constructor are disposed along with the rectangle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed2)
                return;
            if (disposing)
            {
                left_top_grid_point = null;
                if (four_grid_points != null)
                {
                    four_grid_points.Clear();
                    four_grid_points = null;
                }

                if (fault_start_point != null)
                {
                    fault_start_point.Dispose();
                    fault_start_point = null;
                }
                if (fault_end_point != null)
                {
                    fault_end_point.Dispose();
                    fault_end_point = null;
                }
            }
            base.Dispose(disposing);
            disposed2 = true;
        }

        public GridPoint left_top_grid_point;
        public List<GridPoint> four_grid_points = new List<GridPoint>(4);
        public Point fault_start_point;
        public Point fault_end_point;

        public FaultEndPointRectangle(GridPoint left_top_grid_point, Point fault_start_point, Point fault_end_point)
        {
            this.left_top_grid_point = left_top_grid_point;
            this.fault_start_point = fault_start_point;
            this.fault_end_point = fault_end_point;
        }
    }

    [Serializable]
    class FaultEndPointRectangles : List<FaultEndPointRectangle>
    {
        /// <summary>
        /// The returned value is the new item's index; it stays correct only while no earlier item
        /// is removed or inserted.
        /// </summary>
        public int AddFaultEndPointRectangle(FaultEndPointRectangle fault_end_point_rectangle)
        {
            this.Add(fault_end_point_rectangle);
            return this.Count - 1;
        }
    }
}
