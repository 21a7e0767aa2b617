using System;

namespace Utilities.Drawing
{
    /// <summary>
    /// A serializable pen: it keeps its colour and makes the GDI+ pen on demand.
    /// </summary>
    [Serializable]
    public class Pen : IDisposable
    {
        private System.Drawing.Color color = System.Drawing.Color.Black;
        [NonSerialized]
        private System.Drawing.Pen pen;

        public System.Drawing.Color Color
        {
            get { return color; }
            set
            {
                color = value;
                Dispose();
            }
        }

        public System.Drawing.Pen ToPen()
        {
            if (pen == null)
            {
                pen = new System.Drawing.Pen(color);
            }
            return pen;
        }

        /// <summary>
        /// Releases the GDI+ pen; the next ToPen makes a new one.
        /// </summary>
        public void Dispose()
        {
            if (pen != null)
            {
                pen.Dispose();
                pen = null;
            }
        }
    }
}
