/*
 * Shows a contour map from one to three data files in a window and lets the mouse work on it. The
 * constructor loads samples, optional fault lines and an optional boundary into the Isolines
 * object and calls Update once. Each paint rebuilds the world-to-screen matrix from the map's
 * extent, and the mouse handlers use the inverse of that same matrix. Mouse handling therefore
 * relies on a paint having run first.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ContourMap;
using Utilities.Transform;
using GeometryPoint = Utilities.Geometry.Point;

namespace ContourViewer
{
    /// <summary>
    /// Hosts a contour map in a window: ContourViewer SAMPLES [FAULTS] [BOUNDARY]. The map's extent
    /// is fitted into the window, north up; the mouse events go to the map with the world and the
    /// screen point.
    /// </summary>
    public class ViewerForm : Form
    {
        private readonly Isolines map = new Isolines();
        private readonly TransformMatrix transform = new TransformMatrix();

        /// <summary>
        /// files[0] must exist; Main returns early on an empty argument list, so it does. Fault
        /// lines are loaded and switched on together.
        /// </summary>
        public ViewerForm(string[] files)
        {
            map.SamplingDataTable = SamplingData.Load(files[0]);
            if (files.Length > 1)
            {
                map.FaultDataTable = FaultLines.Load(files[1]);
                map.IsDrawFaultLines = true;
            }
            if (files.Length > 2)
            {
                map.BoundaryDataTable = Boundary.Load(files[2]);
            }
            map.Update();
            Text = "ContourViewer";
            ClientSize = new Size(800, 600);
            DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            RectangleF extent = map.GetRectangle();
            // The map fills 95% of the window's tighter axis. For example, an 800x600 client with
            // a 400x200 extent gives min(2, 3) = 2, so the scale is 1.9.
            float scale = 0.95f * Math.Min(ClientSize.Width / extent.Width, ClientSize.Height / extent.Height);
            // The negative y scale turns north up. Each translation moves the extent's centre to
            // the client centre: x = scale*cx + 800/2 - scale*cx = 400.
            transform.matrix = new Matrix(scale, 0, 0, -scale,
                ClientSize.Width / 2f - scale * (extent.Left + extent.Width / 2),
                ClientSize.Height / 2f + scale * (extent.Top + extent.Height / 2));
            map.Draw(e.Graphics, transform);
        }

        private void Forward(MouseEventArgs e, Func<GeometryPoint, GeometryPoint, bool> handler)
        {
            // The mouse point is taken back to world coordinates through a disposed clone of the
            // paint matrix, so the shared matrix is left unchanged.
            PointF[] world = { e.Location };
            using (Matrix screen_to_world = transform.matrix.Clone())
            {
                screen_to_world.Invert();
                screen_to_world.TransformPoints(world);
            }
            // The map handler gets the world point first and the screen point second. A true
            // result means the map changed and the window must repaint.
            if (handler(new GeometryPoint(world[0].X, world[0].Y), new GeometryPoint(e.X, e.Y)))
            {
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Forward(e, map.OnMouseDown);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moves are forwarded only while the left button is held, so plain hovering never
            // reaches the map.
            if (e.Button == MouseButtons.Left)
            {
                Forward(e, map.OnMouseMove);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            Forward(e, map.OnMouseDoubleClick);
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ContourViewer SAMPLES [FAULTS] [BOUNDARY]");
                return;
            }
            Application.Run(new ViewerForm(args));
        }
    }
}
