/*
 * Integer constants numbered to match Win32 GDI: DrawingMode holds the binary raster-operation
 * (ROP2) mode codes and StockObjects the stock-object indices, so a value can be cast to int for a
 * native GDI call.
 */
using System.Windows.Forms;
using Isoline;

namespace GDI
{
    public enum DrawingMode : int
    {
        R2_BLACK = 1,
        R2_NOTMERGEPEN,
        R2_MASKNOTPEN,
        R2_NOTCOPYPEN,
        R2_MASKPENNOT,
        R2_NOT,
        R2_XORPEN,
        R2_NOTMASKPEN,
        R2_MASKPEN,
        R2_NOTXORPEN,
        R2_NOP,
        R2_MERGENOTPEN,
        R2_COPYPEN,
        R2_MERGEPENNOT,
        R2_MERGEPEN,
        R2_WHITE,
        /// <summary>
        /// R2_LAST aliases R2_WHITE, the highest mode value, 16.
        /// </summary>
        R2_LAST = R2_WHITE
    }

    public enum StockObjects : int
    {
        WHITE_BRUSH = 0,
        LTGRAY_BRUSH = 1,
        GRAY_BRUSH = 2,
        DKGRAY_BRUSH = 3,
        BLACK_BRUSH = 4,
        NULL_BRUSH = 5,
        HOLLOW_BRUSH = NULL_BRUSH,
        WHITE_PEN = 6,
        BLACK_PEN = 7,
        NULL_PEN = 8,
        /// <summary>
        /// Index 9 has no member here; numbering resumes at 10.
        /// </summary>
        OEM_FIXED_FONT = 10,
        ANSI_FIXED_FONT = 11,
        ANSI_VAR_FONT = 12,
        SYSTEM_FONT = 13,
        DEVICE_DEFAULT_FONT = 14,
        DEFAULT_PALETTE = 15,
        SYSTEM_FIXED_FONT = 16
    }

}//End of namespace GDI
