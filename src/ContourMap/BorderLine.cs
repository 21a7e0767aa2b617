/*
 * Turns an ordered ring of border points into a closed chain of segments: BorderLineList pairs
 * each point with the one after it, so n points give n lines, and each BorderLine starts with its
 * used flag false.
 */
using System.Collections.Generic;

namespace ContourMap
{
    class BorderLine
    {
        public BorderPoint start_point;
        public BorderPoint end_point;
        
        public bool used;

        public BorderLine(BorderPoint start_point, BorderPoint end_point)
        {
            this.used = false;
            this.start_point = start_point;
            this.end_point = end_point;
        }
    }

    class BorderLineList : List<BorderLine>
    {
        public BorderLineList(BorderPointList border_point_list)
            : base()
        {
            Clear();
            var len = border_point_list.Count;
            for (int i = 0; i < len; i++)
            {
                var pt = border_point_list[i % len];
                // The modulo pairs the last point with the first. For points A, B and C the lines
                // are A-B, B-C and C-A, and a single point gives one line from it to itself.
                var pt2 = border_point_list[(i + 1) % len];
                BorderLine iter = new BorderLine(pt, pt2);
                this.Add(iter);
            }
        }
    }
}
