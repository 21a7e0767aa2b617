/*
 * Draws an animated dashed selection outline over a picture box. Shapes go into both a
 * GraphicsPath for the outline and a Region for the area: add methods union into the region and
 * remove methods exclude from it, yet both append to the path. OnPaint renders through an
 * off-screen bitmap with a key colour, and OnTimerTick, which has an event-handler signature,
 * shifts the dash offset and invalidates picturebox to animate.
 */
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
		/// Cycles from 0 to 5, one full period of the 3-on, 3-off dash pattern.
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
			return _path.PointCount == 0;
		}
		
		public void Clear()
		{
			_region.MakeEmpty();
			_path.Reset();
		}

		/// <summary>
		/// The path keeps every shape for the outline; the region takes or loses only the new one.
		/// </summary>
		public void AddRectangle(RectangleF rectangle)
		{
			_path.AddRectangle(rectangle);
			_region.Union(rectangle);
		}

		public void AddEllipse(RectangleF rectangle)
		{
			_path.AddEllipse(rectangle);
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
			// The removed shape still joins the outline path, so its edge is drawn even though its
			// area leaves the region.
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

		public GraphicsPath WidenOutline()
		{
			GraphicsPath path2 = new GraphicsPath();
            if (_path.PointCount > 0)
            {
                // Widening with a 2-pixel pen turns each outline into the border of a thin band,
                // so stroking it gives a double line.
                path2.AddPath(_path, false);
                using (Pen pen = new Pen(Color.White, 2.0f))
                {
                    path2.Widen(pen);
                }
            }
            return path2;
		}

		public void OnPaint(Graphics graphics)
		{
			if (IsEmptyOutline())
				return;
			if(IsFillRegion)
				using (SolidBrush fill = new SolidBrush(Color.FromArgb(128, 0, 0, 255)))
					graphics.FillRegion(fill, this.Region);

			Pen pen = new Pen(Color.Red, 1);
			pen.DashStyle = DashStyle.Dash;
            pen.DashPattern = new Single[] { 3, 3 };
			pen.DashOffset = DashOffset;
			// The bitmap has a fixed size of 1408 by 750, so outline parts outside that area from
			// the origin are not drawn.
			Bitmap bitmap = new Bitmap(1408, 750);
			Graphics bg = Graphics.FromImage(bitmap);
			// Magenta acts as a key colour, which MakeTransparent removes below.
			bg.Clear(Color.Magenta);
			
			using (Pen black = new Pen(Color.Black))
			using (GraphicsPath outline = this.WidenOutline())
			using (SolidBrush magenta = new SolidBrush(Color.Magenta))
			{
				bg.DrawPath(black, outline);
				bg.DrawPath(pen, outline);
				// Filling the region with magenta after stroking erases the stroke pixels inside
				// the region, so only outline parts outside it stay visible.
				bg.FillRegion(magenta, this.Region);
			}
			bitmap.MakeTransparent(Color.Magenta);
			graphics.DrawImageUnscaled(bitmap, 0, 0);
			bg.Dispose();
			bitmap.Dispose();
			pen.Dispose();
		}
		
		public void OnTimerTick(Object sender, EventArgs e)
		{
			DashOffset++;
			// When DashOffset is 5, the increment gives 6 and the modulo returns 0.
			DashOffset %= 6;
            if (picturebox != null)
            {
                picturebox.Invalidate();
            }
		}

		public PictureBox picturebox;
	}
}
