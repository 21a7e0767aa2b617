using System;
using System.Collections.Generic;
using Utilities.Dispose;

namespace ContourMap
{
    //  网格线附近的点
    [Serializable]
    public class NeighbouringSamplingPoint : ResourceDispose
    {
        /// <summary>
        /// Holds a sample near a grid point, with its squared distance so comparisons avoid square
        /// roots.
        /// </summary>
        public SamplingPoint sampling_point;

        //  离网格点的距离（平方）
        public double dis2;

        // 迭代次数
        public int iterative_count;

        public NeighbouringSamplingPoint(SamplingPoint sampling_point, double dis2, int iterative_count)
        {
            this.sampling_point = sampling_point;
            this.dis2 = dis2;
            this.iterative_count = iterative_count;
        }

        [NonSerialized]
        private bool disposed2 = false;
        /// <summary>
        /// Runs only once. On explicit disposal it drops the sample reference before the base class
        /// cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed2)
                return;

            if (disposing)
            {
                sampling_point = null;
            }
            // Call base class implementation. 
            base.Dispose(disposing);

            disposed2 = true;
        }
    }

    [Serializable]
    public class NeighbouringSamplingPointList : List<NeighbouringSamplingPoint>, IDisposable
    {
        ~NeighbouringSamplingPointList()
        {
            // Do not re-create Dispose clean-up code here. 
            // Calling Dispose(false) is optimal in terms of 
            // readability and maintainability. 
            Dispose(false);
        }

        public void Dispose()
        {
            // Call the private Dispose(bool) helper and indicate 
            // that we are explicitly disposing 
            this.Dispose(true);

            // Tell the garbage collector that the object doesn't require any 
            // cleanup when collected since Dispose was called explicitly. 
            GC.SuppressFinalize(this);
        }

        [NonSerialized]
        private bool disposed = false;

        /// <summary>
        /// Disposes every entry and empties the list only when called explicitly. The finalizer
        /// path just sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                foreach (NeighbouringSamplingPoint nsp in this)
                {
                    nsp.Dispose();
                }
                this.Clear();
            }

            disposed = true;
        }
    }
}
