/*
 * Groups all traced pieces of one contour level, each a SubIsoline, under the Isolines set it
 * belongs to, together with the pen, brush, color and label visibility used to draw it.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Isoline
{
    public class Isoline
    {
        //
        // 所属的等值线图
        // 
        public Isolines isolines;

        // 轨迹列表：保存所有的等值线
        // 一条等值线可能包含有多条轨迹
        public List<SubIsoline> SubIsolineList;

        // 美化用的画笔
        public bool IsNoteVisible = true;
        public Pen pen = new Pen(Color.Black, 1.0f);
        public Color color = Color.White;
        public Brush brush = new SolidBrush(Color.Black);
        
        //-----------------------------------------------------------------------------------------------
        // 建立操作
        
        public Isoline(Isolines isolines)
        {
            this.isolines = isolines;
            SubIsolineList = new List<SubIsoline>();
        }

        public void AddIsolinePointList(SubIsoline subisoline)
        {
            SubIsolineList.Add(subisoline);
        }

        public int GetSubIsolineCount()
        {
            return SubIsolineList.Count;
        }

        public SubIsoline GetSubIsoline(int index)
        {
            // Out-of-range indices return null instead of throwing.
            if (index < 0 || index >= GetSubIsolineCount()) return null;
            return SubIsolineList[index];
        }

        public void SetFillBrush(Brush brush)
        {
            this.brush = brush;
        }

        /// <summary>
        /// Changes the color only when the current brush is a SolidBrush; other brush types are
        /// left untouched.
        /// </summary>
        public void SetFillBrushColor(Color clr)
        {
            SolidBrush brush = this.brush as SolidBrush;
            if (brush != null) brush.Color = clr;
        }

        /// <summary>
        /// Passes the same factor to every sub-isoline; what the factor means is decided by
        /// SubIsoline.ReduceControlPoint.
        /// </summary>
        public void ReduceControlPoint(int factor)
        {
            for (int i = 0; i < SubIsolineList.Count; ++ i)
            {
                SubIsoline subisoline = SubIsolineList[i];
                subisoline.ReduceControlPoint(factor);
            }
        }
    }
}
