/*
 * Finds the bounding box of SamplingDataList lazily, with one cached scan per bound, and reorders
 * the list by Y and then by X among points with equal Y.
 */
using System;
using System.Collections.Generic;
using Utilities.Geometry;
using Utilities.Time;
using Utilities.Dispose;

namespace ContourMap
{
    public partial class SamplingData : ResourceDispose
    {
        #region Property

        public double XMin
        {
            get
            {
                // int.MaxValue held in a double marks x_min as not computed. The first read scans
                // and keeps the result, so points added later do not move it. An empty list leaves
                // the marker, which is then returned and rescanned on every read.
                if (x_min == int.MaxValue)
                {
                    for (int i = 0; i < SamplingDataList.Count; i++)
                    {
                        if (x_min > SamplingDataList[i].X)
                        {
                            x_min = SamplingDataList[i].X;
                        }
                    }
                }
                return x_min;
            }
        }

        /// <summary>
        /// Same scheme as XMin with int.MinValue as the marker; YMin and YMax follow it as well.
        /// </summary>
        public double XMax
        {
            get
            {
                if (x_max == int.MinValue)
                {
                    for (int i = 0; i < SamplingDataList.Count; i++)
                    {
                        if (x_max < SamplingDataList[i].X)
                        {
                            x_max = SamplingDataList[i].X;
                        }
                    }
                }
                return x_max;
            }
        }

        public double YMin
        {
            get
            {
                if (y_min == int.MaxValue)
                {
                    for (int i = 0; i < SamplingDataList.Count; i++)
                    {
                        if (y_min > SamplingDataList[i].Y)
                        {
                            y_min = SamplingDataList[i].Y;
                        }
                    }
                }
                return y_min;
            }
        }

        public double YMax
        {
            get
            {
                if (y_max == int.MinValue)
                {
                    for (int i = 0; i < SamplingDataList.Count; i++)
                    {
                        if (y_max < SamplingDataList[i].Y)
                        {
                            y_max = SamplingDataList[i].Y;
                        }
                    }
                }
                return y_max;
            }
        }

        #endregion

        /// <summary>
        /// List.Sort by Y is not stable, so points sharing a Y come out in no set order. The loop
        /// gathers each run of equal Y and, unless Sorter reports it already sorted, writes it back
        /// by X into the run's own slots. Lists of fewer than two points are left alone.
        /// </summary>
        public void Sort()
        {
            SamplingPoint pt;
            if (SamplingDataList.Count < 2)
            {
                return;
            }
            SamplingDataList.Sort(new Comparison<SamplingPoint>(SamplingPoint.YComparer));

            pt = SamplingDataList[0];
            LinkedList<SamplingPoint> tmp = new LinkedList<SamplingPoint>();
            // i lives outside the loop so that the last run, which always ends at the list end,
            // can be found at i - tmp.Count afterwards.
            int i = 1;
            for (; i < SamplingDataList.Count; i++)
            {
                SamplingPoint e = SamplingDataList[i];
                // When Y changes at index i, the closed run fills slots i - tmp.Count to i - 1.
                // For (y1, x3), (y1, x2), (y2, x0), a run of two closes at i = 2 and slots 0 and 1
                // become x2, x3.
                if (pt.Y != e.Y)
                {
                    if (tmp.Count > 0)
                    {
                        using (Sorter<SamplingPoint> sorter = new Sorter<SamplingPoint>(tmp.Count))
                        {
                            foreach (SamplingPoint item in tmp)
                            {
                                sorter.Add(item);
                            }
                            if (!sorter.Sorted)
                            {
                                sorter.Sort(new Comparison<SamplingPoint>(SamplingPoint.XComparer));
                                sorter.CopyTo(SamplingDataList, i - tmp.Count);
                            }
                        }

                        tmp.Clear();
                    }
                    pt = e;
                }
                else
                {
                    // A run's first point is queued only when a second point with its Y appears,
                    // so lone points skip Sorter. The reference check skips e only when it is the
                    // object already queued last.
                    if(tmp.Count == 0)
                        tmp.AddLast(pt);

                    if(tmp.Last.Value != e)
                        tmp.AddLast(e);
                }
            }
            if (tmp.Count > 0)
            {
                using (Sorter<SamplingPoint> sorter = new Sorter<SamplingPoint>(tmp.Count))
                {
                    foreach (SamplingPoint item in tmp)
                    {
                        sorter.Add(item);
                    }
                    if (!sorter.Sorted)
                    {
                        sorter.Sort(new Comparison<SamplingPoint>(SamplingPoint.XComparer));
                        sorter.CopyTo(SamplingDataList, i - tmp.Count);
                    }
                }
            }
        }

        #region Variable

        /// <summary>
        /// int.MaxValue and int.MinValue stored as doubles are the not-yet-computed markers tested
        /// by the bound properties.
        /// </summary>
        double x_min = int.MaxValue;

        double x_max = int.MinValue;

        double y_min = int.MaxValue;

        double y_max = int.MinValue;

        #endregion
    }
}
