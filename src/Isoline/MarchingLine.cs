using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace Isoline
{
    /// <summary>
    /// Selection shape kept both as an accumulated path, for the outline, and as a region, for the
    /// fill and the masking.
    /// </summary>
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
            _region = new Region();
            _path = new GraphicsPath();
            IsFillRegion = false;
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
        /// Each call appends to the single path and then unions or excludes the whole accumulated
        /// path, so earlier figures are applied again every time.
        /// </summary>
        public void AddRectangle(RectangleF rectangle)
        {
            _path.AddRectangle(rectangle);
            _region.Union(_path);
        }

        public void AddEllipse(RectangleF rectangle)
        {
            _path.AddEllipse(rectangle);
            _region.Union(_path);
        }

        public void AddPolygon(PointF[] points)
        {
            _path.AddPolygon(points);
            _region.Union(_path);
        }

        public void AddLines(PointF[] points)
        {
            _path.AddLines(points);
            _region.Union(_path);
        }

        public void RemoveRectangle(RectangleF rectangle)
        {
            _path.AddRectangle(rectangle);
            _region.Exclude(_path);
        }

        public void RemoveEllipse(RectangleF rectangle)
        {
            _path.AddEllipse(rectangle);
            _region.Exclude(_path);
        }

        public void RemovePolygon(PointF[] points)
        {
            _path.AddPolygon(points);
            _region.Exclude(_path);
        }

        public void RemoveLines(PointF[] points)
        {
            _path.AddLines(points);
            _region.Exclude(_path);
        }

        public GraphicsPath WidenOutline()
        {
            GraphicsPath outpath = new GraphicsPath();

            if (_path.PointCount > 0)
            {
                outpath.AddPath(_path, false);
                // Widening by 2 turns the outline into a thin band, so drawing its edge gives a
                // doubled contour around the shape.
                outpath.Widen(new Pen(Color.White, 2));
            }
            return outpath;
        }

        private int DashOffset = 0;
        
        public void OnPaint(Graphics graphics)
        {
            if (IsEmptyOutline()) return;

            if (IsFillRegion)
                graphics.FillRegion(new SolidBrush(Color.FromArgb(128, 0, 0, 255)), Region);

            Pen pen = new Pen(Color.Red, 1);
            pen.DashStyle = DashStyle.Dash;
            pen.DashPattern = new float[] { 3, 3 };
            pen.DashOffset = DashOffset;

            // The outline is drawn onto a fixed 1408x750 bitmap, so anything beyond that size is
            // clipped. The magenta background and the magenta fill over the region become
            // transparent, leaving only the outline outside the selection.
            Bitmap bitmap = new Bitmap(1408, 750);
            Graphics g = Graphics.FromImage(bitmap);
            g.Clear(Color.Magenta);
            g.DrawPath(new Pen(Color.Black), WidenOutline());
            g.DrawPath(pen, WidenOutline());
            g.FillRegion(new SolidBrush(Color.Magenta), Region);
            bitmap.MakeTransparent(Color.Magenta);
            graphics.DrawImageUnscaled(bitmap, 0, 0);

        }

        public PictureBox picturebox;
        public void OnTimerTick(object sender, EventArgs e)
        {
            // The offset cycles through 0..5, one full dash-plus-gap period of 3+3, which makes
            // the dashes appear to march.
            DashOffset++;
            DashOffset %= 6;
            if (picturebox != null)
            {
                picturebox.Invalidate();
            }
        }
    
    }
}
