/*
 * Keeps a selection shape as both a GraphicsPath outline and a Region. Add methods union each new
 * figure into the region and Remove methods exclude it, while both append the figure to the
 * outline. OnPaint draws the widened outline as red and black dashes, and OnTimerTick shifts the
 * dash offset and invalidates the picture box, so repeated ticks make the dashes appear to crawl.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace Isoline
{
    public class MarchingLine
    {
        public Region Region
        {
            get { return _region; }
        }

        public GraphicsPath Outline
        {
            get { return _path; }
        }

        private Region _region;
        private GraphicsPath _path;
        public bool IsFillRegion; //是否填充区域

        public MarchingLine()
        {
            // Both objects are created once and owned for the object's lifetime; Clear empties
            // them rather than replacing them.
            _region = new Region();
            _path = new GraphicsPath();
            IsFillRegion = false;
            // A new Region is infinite, so this Clear call is what makes it start empty.
            Clear();
        }

        public bool IsEmptyOutline()
        {
            return _path.PointCount == 0;
        }

        public void Clear()
        {
            _region.MakeEmpty();
            _path.Reset();
        }

        /// <summary>
        /// Each call appends to the single path, for the outline, and then unions or excludes only
        /// the new figure.
        /// </summary>
        public void AddRectangle(RectangleF rectangle)
        {
            _path.AddRectangle(rectangle);
            _region.Union(rectangle);
        }

        public void AddEllipse(RectangleF rectangle)
        {
            _path.AddEllipse(rectangle);
            // Region has no ellipse overload, so the figure is built as a temporary path and
            // disposed after the union.
            using (GraphicsPath shape = new GraphicsPath())
            {
                shape.AddEllipse(rectangle);
                _region.Union(shape);
            }
        }

        public void AddPolygon(PointF[] points)
        {
            _path.AddPolygon(points);
            using (GraphicsPath shape = new GraphicsPath())
            {
                shape.AddPolygon(points);
                _region.Union(shape);
            }
        }

        public void AddLines(PointF[] points)
        {
            _path.AddLines(points);
            using (GraphicsPath shape = new GraphicsPath())
            {
                shape.AddLines(points);
                _region.Union(shape);
            }
        }

        public void RemoveRectangle(RectangleF rectangle)
        {
            // The removed figure is still added to the outline, so its border is drawn too.
            _path.AddRectangle(rectangle);
            _region.Exclude(rectangle);
        }

        public void RemoveEllipse(RectangleF rectangle)
        {
            _path.AddEllipse(rectangle);
            using (GraphicsPath shape = new GraphicsPath())
            {
                shape.AddEllipse(rectangle);
                _region.Exclude(shape);
            }
        }

        public void RemovePolygon(PointF[] points)
        {
            _path.AddPolygon(points);
            using (GraphicsPath shape = new GraphicsPath())
            {
                shape.AddPolygon(points);
                _region.Exclude(shape);
            }
        }

        public void RemoveLines(PointF[] points)
        {
            _path.AddLines(points);
            using (GraphicsPath shape = new GraphicsPath())
            {
                shape.AddLines(points);
                _region.Exclude(shape);
            }
        }

        /// <summary>
        /// Returns a new path the caller must dispose; widening with a 2-pixel pen turns each
        /// outline edge into a band about two pixels wide.
        /// </summary>
        public GraphicsPath WidenOutline()
        {
            GraphicsPath outpath = new GraphicsPath();

            if (_path.PointCount > 0)
            {
                outpath.AddPath(_path, false);
                using (Pen pen = new Pen(Color.White, 2))
                {
                    outpath.Widen(pen);
                }
            }
            return outpath;
        }

        /// <summary>
        /// Ranges 0..5, one full period of the 3-on, 3-off dash pattern.
        /// </summary>
        private int DashOffset = 0;
        
        public void OnPaint(Graphics graphics)
        {
            if (IsEmptyOutline()) return;

            if (IsFillRegion)
                using (SolidBrush fill = new SolidBrush(Color.FromArgb(128, 0, 0, 255)))
                    graphics.FillRegion(fill, Region);

            Pen pen = new Pen(Color.Red, 1);
            pen.DashStyle = DashStyle.Dash;
            pen.DashPattern = new float[] { 3, 3 };
            pen.DashOffset = DashOffset;

            // Drawing goes through a fixed 1408 by 750 bitmap, so only the part of the outline
            // inside that area at the origin reaches graphics.
            Bitmap bitmap = new Bitmap(1408, 750);
            Graphics g = Graphics.FromImage(bitmap);
            // Magenta marks pixels that become transparent after MakeTransparent.
            g.Clear(Color.Magenta);
            using (Pen black = new Pen(Color.Black))
            using (GraphicsPath outline = WidenOutline())
            using (SolidBrush magenta = new SolidBrush(Color.Magenta))
            {
                // Black under the red dashes fills the dash gaps, giving alternating red and black
                // segments.
                g.DrawPath(black, outline);
                g.DrawPath(pen, outline);
                // Filling the region in magenta erases the half of the band lying inside the
                // shape, leaving only the outer side visible.
                g.FillRegion(magenta, Region);
            }
            bitmap.MakeTransparent(Color.Magenta);
            graphics.DrawImageUnscaled(bitmap, 0, 0);
            g.Dispose();
            bitmap.Dispose();
            pen.Dispose();

        }

        public PictureBox picturebox;
        public void OnTimerTick(object sender, EventArgs e)
        {
            // Wraps back to 0 after 5, matching the six-unit dash period.
            DashOffset++;
            DashOffset %= 6;
            if (picturebox != null)
            {
                picturebox.Invalidate();
            }
        }
    
    }
}
