/*
 * Wraps GDI calls from gdi32.dll so XOR rubber-band lines and rectangles can be drawn on a
 * System.Drawing Graphics. Begin takes the Graphics' device context into the hdc field, every
 * drawing method then works on that handle, and End hands it back, so drawing calls belong between
 * Begin and End. Each XOR method selects a temporary pen or brush, draws, selects the previous
 * object back and deletes its own. Drawing the same XOR shape twice with the same color restores
 * the pixels under it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace GDI
{
    public class GDIDraw
    {
        /// <summary>
        /// Device context taken from graphics in Begin; it is valid only until End releases it.
        /// </summary>
        IntPtr hdc;
        Graphics graphics;

        [DllImport( "gdi32.dll" ) ]
        
        static extern int SetROP2(IntPtr hdc, DrawingMode fnDrawMode);
        [DllImport( "gdi32.dll" ) ]
        
        static extern bool MoveToEx(IntPtr hdc, int X, int Y,
        int oldp);
        [DllImport( "gdi32.dll" ) ]
        
        static extern bool LineTo(IntPtr hdc, int nXEnd, int nYEnd);

        [DllImport( "gdi32.dll" ) ]
        
        static extern IntPtr CreatePen(PenStyles fnPenStyle,
        int nWidth, int crColor);
        [DllImport( "gdi32.dll" ) ]
        
        static extern bool DeleteObject(IntPtr hObject);

        [DllImport( "gdi32.dll" ) ]
        static extern IntPtr SelectObject(IntPtr hdc,
        IntPtr hgdiobj);
        
        /// <summary>
        /// Packs components into a GDI COLORREF with red in the low byte: RGB(255, 0, 0) is
        /// 0x0000FF and RGB(0, 0, 255) is 0xFF0000. Components are expected in 0..255, since larger
        /// values overlap the next byte.
        /// </summary>
        static public int RGB(int R,int G,int B)
        {
            
            return (R | (G << 8) | (B << 16));
        }

        [DllImport( "gdi32.dll" ) ]
        public static extern IntPtr CreateSolidBrush(int crColor);
        [DllImport( "gdi32.dll" ) ]
        static extern IntPtr GetStockObject(int brStyle);
        [DllImport( "gdi32.dll" ) ]
        static extern void Rectangle(IntPtr hdc, int X1, int Y1,
        int X2, int Y2);

        public void Begin(Graphics g)
        {
            graphics= g;
            // While the device context is held, GDI+ drawing on the same Graphics has to wait
            // until End calls ReleaseHdc.
            hdc = graphics.GetHdc();
        }

        public void End()
        {
            graphics.ReleaseHdc(hdc);
        }

        /// <summary>
        /// Returns the object of the same kind that was selected before, which callers select back
        /// to restore the context.
        /// </summary>
        public IntPtr SelectObject(IntPtr hgdiobj)
        {
            return SelectObject(hdc, hgdiobj);
        }

        public int SetROP2(DrawingMode fnDrawMode)
        {
            return SetROP2(hdc, fnDrawMode);
        }

        public  void MoveTo(int X,int Y)
        {
            // The last argument 0 tells GDI not to report the previous current position.
            MoveToEx(hdc, X, Y, 0);
        }

        public void LineTo(int X,int Y)
        {
            LineTo(hdc, X, Y);
        }

        /// <summary>
        /// 绘制直线
        /// </summary>
        /// <param name="X1"></param>
        /// <param name="Y1"></param>
        /// <param name="X2"></param>
        /// <param name="Y2"></param>
        public void DrawLine(int X1, int Y1, int X2, int Y2)
        {
            // LineTo draws from the current position, so MoveTo has to come first; the end point
            // becomes the new current position.
            this.MoveTo(X1, Y1);
            this.LineTo(X2, Y2);
        }

        /// <summary>
        /// 绘制XOR直线
        /// </summary>
        /// <param name="X1"></param>
        /// <param name="Y1"></param>
        /// <param name="X2"></param>
        /// <param name="Y2"></param>
        /// <param name="color"></param>
        public void DrawXORLine(int X1, int Y1, int X2, int Y2, Color color)
        {
            // SetROP2 returns the previous mix mode, kept so it can be restored after drawing.
            int rop2 = SetROP2(DrawingMode.R2_XORPEN);

            // A one-pixel dotted pen in the given color; in XOR mode each pixel becomes its old
            // value XOR the pen color.
            IntPtr hPen = CreatePen(PenStyles.PS_DOT, 1, RGB(color.R,color.G,color.B)); 
            
            IntPtr hOldPen = SelectObject(hPen); 
            DrawLine(X1, Y1, X2, Y2);
            // The mode and pen are put back before the pen is deleted, since a GDI object still
            // selected into a context must not be deleted.
            SetROP2((DrawingMode)rop2);
            SelectObject(hOldPen); 
            DeleteObject(hPen);
        }

        /// <summary>
        /// 绘制XOR空心面
        /// </summary>
        /// <param name="X1"></param>
        /// <param name="Y1"></param>
        /// <param name="X2"></param>
        /// <param name="Y2"></param>
        /// <param name="color"></param>
        public void DrawXORRectangle(int X1,int Y1,int X2,int Y2,Color color)
        {
            int rop2 = SetROP2(DrawingMode.R2_XORPEN);
            IntPtr hPen = CreatePen(PenStyles.PS_SOLID, 1, RGB(color.R,color.G,color.B)); 

            IntPtr hOldPen = SelectObject(hPen);
            // The stock hollow brush leaves the interior untouched so only the outline is drawn;
            // stock objects are not deleted.
            IntPtr hOldBrush = SelectObject(hdc,GetStockObject((int)StockObjects.HOLLOW_BRUSH)); 
            Rectangle(hdc, X1, Y1, X2, Y2);
            SelectObject(hdc, hOldPen);
            SelectObject(hdc, hOldBrush);
            DeleteObject(hPen);
        }

        public void DrawXORRectangle(Rectangle rect, Color color)
        {
            // Turns width and height into right and bottom edges: (10, 20, 30, 40) gives corners
            // (10, 20) and (40, 60).
            DrawXORRectangle(rect.X, rect.Y, rect.X + rect.Width, rect.Y + rect.Height, color);
        }

        /// <summary>
        /// 绘制XOR实心矩形
        /// </summary>
        /// <param name="X1"></param>
        /// <param name="Y1"></param>
        /// <param name="X2"></param>
        /// <param name="Y2"></param>
        /// <param name="color"></param>
        public void FillXORRectangle(int X1, int Y1, int X2, int Y2, Color color)
        {
            int rop2 = SetROP2(DrawingMode.R2_XORPEN);
            // Rectangle fills with this brush and outlines with whatever pen is currently
            // selected.
            IntPtr hBrush = CreateSolidBrush(RGB(color.R, color.G, color.B));

            IntPtr hOldBrush = SelectObject(hdc, hBrush); 
            Rectangle(hdc, X1, Y1, X2, Y2);
            SelectObject(hdc, hOldBrush);
            DeleteObject(hBrush);
        }

        public void FillXORRectangle(Rectangle rect, Color color)
        {
            FillXORRectangle(rect.X, rect.Y, rect.X + rect.Width, rect.Y + rect.Height, color);
        }
    }
}
