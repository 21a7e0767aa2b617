/*
 * Orders Filling.BorderPoint values by their point's X coordinate and, when X is equal, by Y, for
 * use with sorting calls that accept an IComparer; a sort_type of zero or below reverses both
 * keys.
 */
using System.Collections.Generic;

namespace Isoline
{
    /* 按坐标排序的比较者 sort_type 大于零为升序 否则为降序 */
    public class BorderPointComparer : IComparer<Filling.BorderPoint>
    {
        /// <summary>
        /// Fixed at construction; only its sign is ever read.
        /// </summary>
        private int sort_type;
        public BorderPointComparer(int sort_type)
        {
            this.sort_type = sort_type;
        }

        #region IComparer<BorderPoint> 成员

        /// <summary>
        /// Points equal in both coordinates compare as 0, so their relative order after an unstable
        /// sort such as List.Sort is unspecified.
        /// </summary>
        public int Compare(Filling.BorderPoint point1, Filling.BorderPoint point2)
        {
            // Sorts by X, then by Y, ascending when sort_type is positive and descending
            // otherwise.
            if(sort_type > 0)
                if (point1.point.X == point2.point.X)
                    return point1.point.Y.CompareTo(point2.point.Y);
                else
                    return point1.point.X.CompareTo(point2.point.X);
            else
                if (point1.point.X == point2.point.X)
                    return point2.point.Y.CompareTo(point1.point.Y);
                else
                    return point2.point.X.CompareTo(point1.point.X);
        }

        #endregion
    }
}
