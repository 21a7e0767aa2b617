using System;

namespace Utilities.Drawing
{
    /// <summary>
    /// A serializable brush: the derived class keeps what describes it and makes the GDI+ brush
    /// on demand.
    /// </summary>
    [Serializable]
    public abstract class Brush : IDisposable
    {
        [NonSerialized]
        protected System.Drawing.Brush brush;

        public abstract System.Drawing.Brush ToBrush();

        /// <summary>
        /// Releases the GDI+ brush; the next ToBrush makes a new one.
        /// </summary>
        public void Dispose()
        {
            if (brush != null)
            {
                brush.Dispose();
                brush = null;
            }
        }
    }

    [Serializable]
    public class SolidBrush : Brush
    {
        private System.Drawing.Color color;

        public SolidBrush(System.Drawing.Color color)
        {
            this.color = color;
        }

        public System.Drawing.Color Color
        {
            get { return color; }
            set
            {
                color = value;
                Dispose();
            }
        }

        public override System.Drawing.Brush ToBrush()
        {
            if (brush == null)
            {
                brush = new System.Drawing.SolidBrush(color);
            }
            return brush;
        }
    }
}
