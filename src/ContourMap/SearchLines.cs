/*
 * Builds search lines from fault lines and border lines, plus insert parameters for places where
 * two fault lines meet. InitializeFaultLines prepares the fault lines and turns each into a search
 * line that runs forward along the fault and back to its first vertex. It then records insert
 * parameters from the collection's intersection list. InitializeBorderLines turns each border line
 * into a search line whose points also note another border line through them.
 * FinishInsertSearchPoint is forwarded to each search line, and the lookups find a search line by
 * the exact fault or border object it was made from.
 */
using System;
using System.Collections.Generic;

using Utilities.Geometry;

namespace ContourMap
{
    [Serializable]
    class SearchLines : List<SearchLine>, IDisposable
    {
        /// <summary>
        /// Field behind InsertParameterList; Dispose disposes it if it was ever created.
        /// </summary>
        public InsertParameterList insert_parameter_list;

        #region IDisposeab

        ~SearchLines()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once. The explicit path disposes the insert parameters and each search line, then
        /// clears the list.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                if (insert_parameter_list != null)
                {
                    insert_parameter_list.Dispose();
                    insert_parameter_list = null;
                }
                foreach (SearchLine iter in this)
                {
                    iter.Dispose();
                }
                this.Clear();
            }
            disposed = true;
        }

        /// <summary>
        /// 获得插值参数集合的属性
        /// </summary>
        public InsertParameterList InsertParameterList
        {
            get
            {
                // Created on first read, so the property never returns null, though the field
                // itself can still be null.
                if (insert_parameter_list == null)
                {
                    insert_parameter_list = new InsertParameterList();
                }
                return insert_parameter_list;
            }
        }

        [NonSerialized]
        private Boolean disposed = false;

        #endregion

        /// <summary>
        /// 完成缓冲段列表中已经插入的 测值点 存入到搜索线节点链表，
        /// </summary>
        public void FinishInsertSearchPoint()
        {
            for (int i = 0; i < this.Count; i++)
            {
                SearchLine searchLine = this[i];
                searchLine.FinishInsertSearchPoint();
            }
        }

        /// <summary>
        /// 找到相应的搜索线
        /// </summary>
        public SearchLine GetSearchLineByBorderLine(BorderLine2 borderline)
        {
            // Linear search that returns the first border search line whose borderline is this
            // exact object, or null.
            for (int i = 0; i < this.Count; i++)
            {
                SearchLine searchline = this[i];

                if (searchline.type == SearchLine.Type.eBorderLine && searchline.borderline == borderline)
                {
                    return searchline;
                }
            }

            return null;
        }

        /// <summary>
        /// 找到相应的搜索线
        /// </summary>
        public SearchLine GetSearchLineByFaultLine(FaultLine faultline)
        {
            // Same as the border lookup, but for fault search lines.
            for (int i = 0; i < this.Count; i++)
            {
                SearchLine searchline = this[i];

                if (searchline.type == SearchLine.Type.eFaultLine && searchline.faultline == faultline)
                {
                    return searchline;
                }
            }

            return null;
        }

        /// <summary>
        /// 初始化搜索线--断线
        /// </summary>
        public void InitializeFaultLines(FaultLines faultlines)
        {
            if (faultlines != null)
            {
                // Prepare is called before the vertices and the intersection list are read.
                faultlines.Prepare();

                for (int i = 0; i < faultlines.Count; i++)
                {
                    FaultLine faultline = faultlines[i];

                    SearchLine searchline = new SearchLine(SearchLine.Type.eFaultLine);
                    searchline.faultline = faultline;

                    // The forward pass adds every vertex, the two ends as end points and the rest
                    // as node points. The backward pass then adds vertices from the second-to-last
                    // down to the first. Example: vertices p0 to p3 give p0 p1 p2 p3 p2 p1 p0,
                    // seven points, so the line runs out along the fault and back to p0, with p3
                    // appearing once.
                    for (int j = 0; j < faultline.Count; j++)
                    {
                        FaultPoint fpointline = faultline[j];

                        if (j == 0 || j == faultline.Count - 1)
                        {
                            EndPointOfFaultLine point = new EndPointOfFaultLine(fpointline.X, fpointline.Y);
                            point.faultline = faultline;
                            searchline.Add(point);
                        }
                        else
                        {
                            NodePointOfFaultLine point = new NodePointOfFaultLine(fpointline.X, fpointline.Y);
                            point.faultline = faultline;
                            searchline.Add(point);
                        }
                    }
                    // For one vertex this loop adds nothing; for two it adds p0 again, giving p0
                    // p1 p0.
                    for (int j = faultline.Count - 2; j >= 0; j--)
                    {
                        FaultPoint fpointline = faultline[j];

                        if (j == 0)
                        {
                            EndPointOfFaultLine point = new EndPointOfFaultLine(fpointline.X, fpointline.Y);
                            point.faultline = faultline;
                            searchline.Add(point);
                        }
                        else
                        {
                            NodePointOfFaultLine point = new NodePointOfFaultLine(fpointline.X, fpointline.Y);
                            point.faultline = faultline;
                            searchline.Add(point);
                        }
                    }

                    this.Add(searchline);
                }

                // Emptied first, so the list holds only parameters from this call's intersections.
                this.InsertParameterList.Clear();

                if (faultlines.intersection_point_list != null)
                {
                    // Each intersection is recorded from both sides: first the fault line's
                    // segment against the other fault line's segment at other_start, then with the
                    // roles swapped.
                    for (int i = 0; i < faultlines.IntersectionPointList.Count; i++)
                    {
                        FaultLineAndFaultLine intersection_point = faultlines.IntersectionPointList[i];
                        this.CreateInsertParameter(intersection_point, intersection_point.faultline, intersection_point.start, intersection_point.end,
                            intersection_point.other_faultline, intersection_point.other_start);
                        this.CreateInsertParameter(intersection_point, intersection_point.other_faultline, intersection_point.other_start, intersection_point.other_end,
                            intersection_point.faultline, intersection_point.start);
                    }
                }
            }
        }

        /// <summary>
        /// Adds two parameters, or one when a neighbour vertex is missing, that differ only in
        /// last_point: the fault line's vertices on either side of where it meets faultline2's
        /// segment from other_start to other_start + 1. The other fields are the same in every
        /// parameter added here.
        /// </summary>
        private void CreateInsertParameter(FaultLineAndFaultLine intersection_point,FaultLine faultline, int start, int end, FaultLine faultline2, int other_start)
        {
            InsertParameter insert_parameter;

            // other_start + 1 must be a valid index of faultline2.
            if ((Lines.PointInLineSegment(faultline[start], faultline2[other_start], faultline2[other_start + 1])
                || Lines.PointInLineSegment(faultline[end], faultline2[other_start], faultline2[other_start + 1])))
            {
                // When vertex start lies on the other segment, its neighbours are start - 1 and
                // end. Example: with start 2 and end 3, last_point is vertex 1 and then vertex 3;
                // with start 0, only vertex end is added.
                if (Lines.PointInLineSegment(faultline[start], faultline2[other_start], faultline2[other_start + 1]))
                {
                    if (faultline.IsValidPoint(start - 1))
                    {
                        insert_parameter = new InsertParameter();
                        insert_parameter.faultline = faultline;
                        insert_parameter.intersection_point = intersection_point;
                        insert_parameter.last_point = faultline[start-1];
                        insert_parameter.other_faultline = faultline2;
                        insert_parameter.other_start = other_start;
                        this.InsertParameterList.Add(insert_parameter);
                    }

                    insert_parameter = new InsertParameter();
                    insert_parameter.faultline = faultline;
                    insert_parameter.intersection_point = intersection_point;
                    insert_parameter.last_point = faultline[end];
                    insert_parameter.other_faultline = faultline2;
                    insert_parameter.other_start = other_start;
                    this.InsertParameterList.Add(insert_parameter);
                }
                else
                {
                    // Here vertex end lies on the other segment and start does not, so the
                    // neighbours are end + 1, when it exists, and start.
                    if (faultline.IsValidPoint(end + 1))
                    {
                        insert_parameter = new InsertParameter();
                        insert_parameter.faultline = faultline;
                        insert_parameter.intersection_point = intersection_point;
                        insert_parameter.last_point = faultline[end + 1];
                        insert_parameter.other_faultline = faultline2;
                        insert_parameter.other_start = other_start;
                        this.InsertParameterList.Add(insert_parameter);
                    }

                    insert_parameter = new InsertParameter();
                    insert_parameter.faultline = faultline;
                    insert_parameter.intersection_point = intersection_point;
                    insert_parameter.last_point = faultline[start];
                    insert_parameter.other_faultline = faultline2;
                    insert_parameter.other_start = other_start;
                    this.InsertParameterList.Add(insert_parameter);
                }
            }
            else
            {
                // Neither vertex lies on the other segment, so the two parameters use start and
                // end.
                insert_parameter = new InsertParameter();
                insert_parameter.faultline = faultline;
                insert_parameter.intersection_point = intersection_point;
                insert_parameter.last_point = faultline[start];
                insert_parameter.other_faultline = faultline2;
                insert_parameter.other_start = other_start;
                this.InsertParameterList.Add(insert_parameter);

                insert_parameter = new InsertParameter();
                insert_parameter.faultline = faultline;
                insert_parameter.intersection_point = intersection_point;
                insert_parameter.last_point = faultline[end];
                insert_parameter.other_faultline = faultline2;
                insert_parameter.other_start = other_start;
                this.InsertParameterList.Add(insert_parameter);
            }
        }

        /// <summary>
        /// 初始化搜索线 -- 边界
        /// </summary>
        public void InitializeBorderLines(BorderLines borderlines)
        {
            // Border lines get a single pass, with no walk back; each point becomes an end point
            // of its own border line.
            if (borderlines != null)
            {
                for (int i = 0; i < borderlines.Count; i++)
                {
                    BorderLine2 borderline = borderlines[i];

                    SearchLine searchline = new SearchLine(SearchLine.Type.eBorderLine);
                    searchline.borderline = borderline;

                    for (int j = 0; j < borderline.Count; j++)
                    {
                        Point point = borderline[j];

                        EndPointOfBorderLine p_point = new EndPointOfBorderLine(point.X, point.Y);
                        p_point.borderline1 = borderline;
                        // Each other border line that PointInBorderLine reports for the point is
                        // written to borderline2 in turn, so with several matches the last one
                        // wins. With none, or a null list, borderline2 keeps its default.
                        List<BorderLine2> borderlinelist = borderlines.PointInBorderLine(point);

                        if (borderlinelist != null)
                        {
                            for (int k = 0; k < borderlinelist.Count; k++)
                            {
                                if (borderlinelist[k] != borderline)
                                {
                                    p_point.borderline2 = borderlinelist[k];
                                }
                            }
                        }

                        searchline.Add(p_point);
                    }

                    this.Add(searchline);
                }
            }
        }
    }
}
