/*
 * Builds a color ramp from chains of color stops and maps a step number onto it. ColorPolygon
 * gives each stop a cumulative index, advancing by the truncated RGB distance to the next stop,
 * and ContainsIndex finds which pair of stops brackets an index and how far between them it lies.
 * GradientColorHelper holds two fixed chains, cyan to green and yellow-green through yellow to
 * red, whose index ranges follow one another; GetColorByIndex scales a step into that combined
 * range and blends the bracketing stops linearly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Isoline
{
    // 依次表示一个颜色 这个颜色应该占据的index
    public struct ColorPoint
    {
        public Color color;
        public int index;
    };

    /** 渐变色多边形类
     * 根据传入的一系列Color 构成一个多边形 即渐变色多边形
     * 并且快速计算出 颜色数 以及 每种颜色对应的index
     */
    public class ColorPolygon : List<ColorPoint>
    {
        protected int base_index;
        protected int color_count;   // 两种颜色之间 共有多少种渐变色

        /// <summary>
        /// Zero until SetColorIndex has run.
        /// </summary>
        public int ColorCount { get { return color_count; } }

        //个数差 = 开平方(R差值 * R差值 + G差值 * G差值 + B差值 * B差值）
        public static int GetColorCountFromLine(Color color1, Color color2)
        {
            // Euclidean RGB distance truncated to int, alpha ignored: cyan (0,255,255) to green
            // (0,255,0) gives 255, and identical colors give 0.
            return (int)Math.Sqrt(
                (color1.R - color2.R) * (color1.R - color2.R)
                + (color1.G - color2.G) * (color1.G - color2.G)
                + (color1.B - color2.B) * (color1.B - color2.B)
            );
        }

        //渐变色 = Color1 * (1-不透明度) + Color2 * 不透明度
        public static Color LinearInterpolationFromLine(Color color1, Color color2, float factor)
		{
			// A factor of 0 yields color1 and 1 yields color2; channels are truncated, and a
			// factor outside 0..1 can push a channel out of 0..255, which Color.FromArgb rejects
			// with an exception.
			int r = (int)(color1.R * (1 - factor) + color2.R * factor );
			int g = (int)(color1.G * (1 - factor) + color2.G * factor );
			int b = (int)(color1.B * (1 - factor) + color2.B * factor );
			// Alpha is taken from color1 only, not blended.
			int a = color1.A;
			return Color.FromArgb(a, r, g, b);
		}

        // 获得每个元素的基础索引
        public void SetColorIndex(int base_index)
        {
            // Counting starts at 1, so the first stop gets base_index + 1 rather than base_index;
            // the list needs at least one stop or the final this[Count - 1] access throws.
            this.color_count = 1;
            for (int i = 0; i < this.Count - 1; ++i)
            {
                Color color1 = this[i].color;
                Color color2 = this[i + 1].color;
                // ColorPoint is a struct, so the element is copied, changed and written back;
                // assigning to this[i].index directly would not compile.
                ColorPoint tempcolor = this[i];

                tempcolor.index = base_index + this.color_count;
                this[i] = tempcolor;
                color_count += GetColorCountFromLine(color1, color2);
            }
            // Worked for cyan to green with base 0: the first stop gets index 1, the count grows
            // to 256, the last stop gets 256, so ColorCount is 256.
            ColorPoint last_color = this[this.Count - 1];
            last_color.index = base_index + this.color_count;
            this[this.Count - 1] = last_color;
        }

        // 判断某个索引 是否存在于两个元素当中 是则返回true并且返回两个颜色的索引 和 index相隔的系数 这样可以计算出中间颜色
        public bool ContainsIndex(int index, out int start, out int end, out float factor)
        {
            // Outputs are zeroed so they hold defined values when false is returned.
            start = end = 0;
            factor = 0;
            for (int i = 0; i < this.Count - 1; ++i)
            {
                ColorPoint color1 = this[i];
                ColorPoint color2 = this[i + 1];
                // Bounds are inclusive and the first matching pair wins, so an index equal to a
                // shared middle stop resolves to the earlier segment with factor 1.
                if (!(index < color1.index || index > color2.index))
                {
                    start = i;
                    end = i + 1;
                    // Example: stops at 312 and 567 with index 315 give factor 3 / 255, about
                    // 0.012.
                    factor = (float)(index - color1.index) / (color2.index - color1.index);
                    return true;
                }
            }
            return false;
        }
    }

    /** 渐变色多边形 提供者 */
    public class GradientColorHelper : List<ColorPolygon>
    {
        /// <summary>
        /// Number of steps the caller wants across the whole ramp; GetColorByIndex expects next
        /// from 0 to color_count - 1.
        /// </summary>
        protected int color_count;//颜色个数

        public GradientColorHelper(int color_count)
        {
            //渐变点
            ColorPoint tempcolor;

            //创建第一段渐变色
            tempcolor = new ColorPoint();

            //青色至绿色
            ColorPolygon p1 = new ColorPolygon();
            tempcolor.color = System.Drawing.Color.FromArgb(255, 0, 255, 255);//青色
            p1.Add(tempcolor);									//青色    
            tempcolor.color = System.Drawing.Color.FromArgb(255, 0, 255, 0);//绿色
            p1.Add(tempcolor);									//绿色
            p1.SetColorIndex(0);
            this.Add(p1);

            //创建第二段渐变色
            tempcolor = new ColorPoint();

            //黄绿色至黄色 红色
            ColorPolygon p2 = new ColorPolygon();
            //黄绿色
            tempcolor.color = System.Drawing.Color.FromArgb(255, 200, 255, 0);
            p2.Add(tempcolor);      //黄绿色

            //黄色
            tempcolor.color = System.Drawing.Color.FromArgb(255, 255, 255, 0);
            p2.Add(tempcolor);      //黄色

            //红色
            tempcolor.color = System.Drawing.Color.FromArgb(255, 255, 0, 0);
            p2.Add(tempcolor);      //红色
            // The second chain's indices continue after the first's: yellow-green 257, yellow 312
            // (distance 55), red 567 (distance 255), so its ColorCount is 311.
            p2.SetColorIndex(p1.ColorCount);
            this.Add(p2);

            this.color_count = color_count;
        }

        // 获得整个梯度色过程中颜色的个数 
        public int GetAllColorCount()
        {
            // Sums each chain's ColorCount; for the two built-in chains 256 + 311 = 567.
            int count = 0;
            for (int i = 0; i < this.Count; ++i)
                count += this[i].ColorCount;
            return count;
        }

        //从传入的next获得颜色
        public System.Drawing.Color GetColorByIndex(int next)
        {
            // Both ends are special-cased: step 0 would scale to index 0, which lies below the
            // first stop's index 1, and the last step returns the final stop exactly instead of
            // relying on a truncated scaled index.
            if (next == 0)    //返回第一种颜色
                return this[0][0].color;
            if (next == color_count - 1)  //返回红色
                return this[this.Count - 1][this[this.Count - 1].Count - 1].color;
            // Integer division: with color_count 10, 567 / 9 = 63, so step 5 scales to 315, which
            // falls in the second chain between yellow and red.
            int average_color = GetAllColorCount() / (color_count - 1);
            for (int i = 0; i < this.Count; ++i)
            {
                ColorPolygon p = this[i];
                int start, end; float factor;
                if (p.ContainsIndex(next * average_color, out start, out end, out factor))
                {
                    Color color1 = p[start].color;
                    Color color2 = p[end].color;
                    return ColorPolygon.LinearInterpolationFromLine(color1, color2, factor);
                }
            }
            // Black is returned when no chain brackets the scaled index.
            return System.Drawing.Color.Black;
        }
    }
}
