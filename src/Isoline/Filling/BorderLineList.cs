/*
 * Joins consecutive border points into a closed ring of lines, the last point linking back to the
 * first, so n points give n lines; a single point gives one line from itself to itself.
 */
using System.Collections.Generic;

namespace Isoline.Filling
{
    public class BorderLineList : List<BorderLine>
    {
        public BorderLineList(BorderPointList border_point_list)
        {
            Clear();
            for (int i = 0; i < border_point_list.Count; ++i)
            {
                BorderPoint start_point = border_point_list[i % border_point_list.Count];
                BorderPoint end_point = border_point_list[(i + 1) % border_point_list.Count];
                BorderLine bline = new BorderLine(start_point, end_point);
                this.Add(bline);
            }
        }
    }
}
