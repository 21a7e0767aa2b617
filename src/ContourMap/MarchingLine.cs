using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ContourMap
{
	/// <summary>
	/// Marching Line类
	/// </summary>
	public class MarchingLine
	{
		/// <summary>
		/// Cycles 0 to 5, matching the 3-on/3-off dash period of 6.
		/// </summary>
		private Int32 DashOffset = 0;
		private Region _region;
        private GraphicsPath _path;

        public Boolean IsFillRegion;
		public MarchingLine()
		{
			_region = new Region();
			_path = new GraphicsPath();
			IsFillRegion = false;
			Clear();
        }

		public Region Region
		{
			get { return _region; }
		}

		public GraphicsPath Outline
		{
			get { return _path; }
		}

		public Boolean IsEmptyOutline()
		{
			return true;
		}
		
		public void Clear()
		{
			_region.MakeEmpty();
			_path.Reset();
		}

		/// <summary>
		/// The path keeps growing, so each union also re-adds every earlier shape.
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
			GraphicsPath path2 = new GraphicsPath();
            if (_path.PointCount > 0)
            {
                path2.AddPath(_path, false);
                path2.Widen(new Pen(Color.White, 2.0f));
            }
            return path2;
		}

		public void OnPaint(Graphics graphics)
		{
			if (IsEmptyOutline())
				return;
			if(IsFillRegion)
				graphics.FillRegion(new SolidBrush(Color.FromArgb(128, 0, 0, 255)), this.Region);

			Pen pen = new Pen(Color.Red, 1);
			pen.DashStyle = DashStyle.Dash;
            pen.DashPattern = new Single[] { 3, 3 };
			pen.DashOffset = DashOffset;
			// Offscreen layer of fixed size, drawn at the origin. Magenta acts as the transparent
			// key, so the region interior is painted magenta to cut it out.
			Bitmap bitmap = new Bitmap(1408, 750);
			Graphics bg;
            bg = Graphics.FromImage(bitmap);
			bg.Clear(Color.Magenta);
			
			bg.DrawPath(new Pen(Color.Black), this.WidenOutline());
			bg.DrawPath(pen, this.WidenOutline());
			bg.FillRegion(new SolidBrush(Color.Magenta), this.Region);
			bitmap.MakeTransparent(Color.Magenta);
			graphics.DrawImageUnscaled(bitmap, 0, 0);

		}
		
		/// <summary>
		/// Advances the dashes one pixel per tick and repaints picturebox, if one is set.
		/// </summary>
		public void OnTimerTick(Object sender, EventArgs e)
		{
			DashOffset++;
			DashOffset %= 6;
            if (picturebox != null)
            {
                picturebox.Invalidate();
            }
		}

		public PictureBox picturebox;
	}
}
