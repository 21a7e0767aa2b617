/*
 * Reads a grid file whose header has "diamond" and "4" as its tokens at index 1 and 2, hands it to
 * a CContourLine analyser, and renders the analysed isolines onto a Graphics surface through the
 * map's coordinate conversion. On every call, Draw copies the current property settings (undefined
 * value, bold values, selected values, dash rules) onto the ContourLine items and then branches on
 * the static z_order shared by every instance. Values above 13 draw lines, rotated value labels
 * and grid numbers; values below 14 draw filled closed contours and a colour legend, but only once
 * ReadFile has set readMicaps4 and fillColorList. Holding End or Escape while clicking raises or
 * lowers the grid nodes near the cursor, and reAnalysisLine then re-runs the analysis.
 * SaveMicaps14 writes the items as text, in one of three sections chosen by its state argument.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using renvofen.PublicTools;
using System.Windows.Forms;
using renvofen.micaps3.MicapsMeteType;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace renvofen.micaps3
{
    public class C_Isoline:C_IsolineMutual
    {
        
        /// <summary>
        /// NO_DATA is compared with a line's FValue to blank its label and to leave it out of
        /// station values; NO_DATA2 is compared with raw grid cells to leave them out of the number
        /// overlay in Draw.
        /// </summary>
        protected const int NO_DATA = 999999;//无数据
        protected const int NO_DATA2 = 9999;//无数据(.txt)

        /// <summary>
        /// Native entry points bound with the stdcall convention; the managed float and int arrays
        /// are passed to the native side as pointers to their elements for the length of each call.
        /// </summary>
        [DllImport("micapsBaseA.dll", EntryPoint = "micapsCntrShad", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe float* micapsCntrShad(float[] r, int isiz, int jsiz, float[] vs, int[] clrs, int lvs, float u, float StartLon, float StartLat, float LonInterval, float LatInterval, int jplus);
        [DllImport("micapsBaseA.dll", EntryPoint = "freecPointer", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void freecPointer(float* anaValue);

        /// <summary>
        /// The float* results of these imports point into native memory. The freecPointer import
        /// above takes such a pointer.
        /// </summary>
        [DllImport("micapsBaseA.dll", EntryPoint = "contour2D", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe float* contour2D(float[] grid, float hund, int isiz, int jsiz, int mode, float startv,
            float endv, float interval, float[] anaValue,int LineNum,float StartLon, float StartLat, float LonInterval,float LatInterval);
        /// <summary>
        /// Built in the constructor from GlobalRes.iniObjFilename. Draw, drawIsoLineLabel and
        /// drawOldLine read it again on every call, so changes made in the property grid show on
        /// the next repaint without a reload.
        /// </summary>
        public C_Isoline_Property property;
        /// <summary>
        /// Colour legend docked under the map view. It is created lazily by drawOldLine, hidden and
        /// disposed by ReadFile so the next fill draw builds a new one, and disposed again in
        /// beforeDispose.
        /// </summary>
        ColorLegend cB = null;

        /// <summary>
        /// 是否有数据
        /// </summary>
        /// <returns></returns>
        public bool HasData()
        {
            // This counts analysed lines, so it stays false after a successful read whose grid
            // produced no isolines.
            if (ContourPlat.CountLine != 0)
                return true;
            return false;
        }

        public string oldFillScheme;
        private string name;
        private string filename;
        private DateTime dataDT;
        private bool state;
        private int SelectFlag;
        private bool fromLocal;
        private int totalStations;
        private string file_description;
        /// <summary>
        /// Holds the grid (isize by jsize, origin slon/slat, steps lonInterval/latInterval), the
        /// analysis settings, and the Line and TLine arrays. The loops below index those arrays
        /// from 1 to CountLine and CountTLine.
        /// </summary>
        private CContourLine ContourPlat;
        public int ItemLineNum;
        private float[,] large;
        private float[,] meso;
        private float[] largeLine;
        private float[] mesoLine;
        public float undefValue;
        public float oldUndefValue;
        public bool changeUseUndefStat;
        public bool oldUseUndefValue;
        public float anaInterValue = 1f;
        public float coaseValue;
        /// <summary>
        /// Together with oldSmoothPnts, this records the interval and smoothing last used for
        /// analysis; ReadFile and reAnalysisLine refresh both.
        /// </summary>
        public float oldInterval;//改变部分图元属性而需要重分析等值线
        public int oldSmoothPnts;//改变部分图元属性而需要重分析等值线
        public float[] singleValue;
        public float[] coarseValue;
        CColorList Co;
        /// <summary>
        /// Static, so setting Z_Order on one isoline layer changes the drawing branch that Draw
        /// takes for every instance.
        /// </summary>
        protected static int z_order = 22;
        private float[] lineValue;
        /// <summary>
        /// Sized to ((endv - startv) / interval) + 3 entries and indexed by fColor + 2. Example:
        /// startv 0, endv 40, interval 4 gives 13 colours, and a polygon with fColor 0 uses entry
        /// 2.
        /// </summary>
        private Color[] fillColorList;
        private string oldColorScheme = null;

        /// <summary>
        /// Stays false until the first ReadFile reaches its end. Fill drawing in Draw needs it to
        /// be true, and ReadFile uses it to decide whether the file's interval overwrites the
        /// property or the property's interval forces a reanalysis.
        /// </summary>
        public bool readMicaps4;
        private int selectPnts;

        /// <summary>
        /// property must exist before anything else here, because the smoothing, colour, width and
        /// undefined-value settings of ContourPlat and of the layer are all copied from it.
        /// </summary>
        public C_Isoline()
        {
            state = true;
            this.property = new C_Isoline_Property(GlobalRes.iniObjFilename);
            ContourPlat = new CContourLine();
            ContourPlat.addPntsSmooth = property.平滑加点;
            this.IsoColor = property.线条颜色;
            this.layerColor = property.线条颜色;
            undefValue = property.未定义值;
            IsoLineWidth = property.线条宽度;
            ContourPlat.undefValue = undefValue;
            ContourPlat.useUndefValue = property.使用未定义值;
            property.layerInGroup = GlobalRes.currentActiveWindow;
        }

        ~C_Isoline() { }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Dispose is empty, so the property colours and the legend control are released only here.
        /// </summary>
        public override void beforeDispose()
        {
            property.releaseColor();
            if (cB != null)
            {
                cB.Dispose();
            }
        }

        public override void setInifile(string filename)
        {
        }

        public override int Z_Order
        {
            get
            {
                return z_order;
            }
            set
            {
                z_order = value;
            }
        }

        /// <summary>
        /// Registers this layer twice, at z orders 12 and 9990, so the same object appears at two
        /// depths in the host's layer list.
        /// </summary>
        public override void AddLayer(ArrayList list)
        {
            LayerZOrder pt2 = new LayerZOrder();
            pt2.obj = this;
            pt2.zOrder = 12;
            list.Add(pt2);

            LayerZOrder pt4 = new LayerZOrder();
            pt4.obj = this;
            pt4.zOrder = 9990;
            list.Add(pt4);
        }

        public override object GetPropertyInstance()
        {
            return this.property;
        }


        public override string Description()
        {
            return file_description;
        }

        //---- 综合叠加分析显示 //
        public void reAnalysisLine()
        {
            ContourPlat.interval=property.线条间隔值;
            ContourPlat.addPntsSmooth = property.平滑加点;
            ContourPlat.reAnalysisShaded();
            ContourPlat.reAnalysis();
            oldInterval = property.线条间隔值;
            oldSmoothPnts = property.平滑加点;
            ItemLineNum = (int)ContourPlat.CountLine;
            if (GlobalRes.micapsLog != null)
            {
                GlobalRes.micapsLog.WriteLine("LOG 11_新分析线条数:" + ItemLineNum.ToString()
                    + "  平滑" + property.平滑加点.ToString() + "线条间隔" + ContourPlat.interval.ToString());
            }
        }

        /// <summary>
        /// Renders the layer. The setup steps at the start run in every call, whatever z_order is.
        /// </summary>
        public override void Draw(Graphics pDC)
        {
            //--- 动态显示

            undefValue = property.未定义值;
            // The analyser's undefined-value settings are resynchronised on every repaint, so a
            // later reanalysis uses what the user last entered.
            ContourPlat.undefValue = undefValue;
            ContourPlat.useUndefValue = property.使用未定义值;
            oldUseUndefValue = property.使用未定义值;
            oldUndefValue = undefValue;

            //-- 设置加粗线条

            string[] stCoarseValue = GlobalRes.ToStringArray(property.加粗线条);
            int coarseCount = Convert.ToInt32(stCoarseValue[0]);
             coarseValue = new float[coarseCount];
            for (int i = 0; i < coarseCount; i++)
            {
                coarseValue[i] = Convert.ToSingle(stCoarseValue[i + 1]);
            }
            //-- 结束
            //-- 设置指定显示
            string lineSelect;
            int singleCount=0;
            string[] arr;
            // Uses the same count-then-values format as the bold list. With a count of 0,
            // singleValue keeps whatever array an earlier call left in it.
            if (property.指定显示)
            {
                lineSelect = property.指定显示值;

                arr = GlobalRes.ToStringArray(lineSelect);
                singleCount = Convert.ToInt32(arr[0]);
                if (singleCount > 0)
                {
                    singleValue = new float[singleCount];
                }
                for (int i = 0; i < singleCount; i++)
                {
                    singleValue[i] = Convert.ToSingle(arr[i + 1]);

                }
            }
       


            //-- 结束

            //--  显示线条


            if (z_order > 13)
            {
                int ii,valueIndex, jj;
                Font cfont;
                SolidBrush drawBrush;
                float x2 , y2, mx = 0, my = 0;
                // In labelled mode the items' own Draw is not called. Their colour, width, dash
                // and selection flags are updated here, and drawIsoLineLabel then strokes the
                // gapped paths and the labels itself.
                if (property.是否分段显示标注)
                {
                    if (items.Count > 0)
                    {
                        for (ii = 0; ii < items.Count; ii++)
                        {
                            if (((ContourLine)items[ii]).sviewlabel != property.是否分段显示标注)
                            {
                                ((ContourLine)items[ii]).sviewlabel = property.是否分段显示标注;
                            }
                            if (((ContourLine)items[ii]).LineColor != property.线条颜色)
                            {
                                ((ContourLine)items[ii]).LineColor = property.线条颜色;
                            }
                            // Items of type 1 (written under CLOSED_CONTOURS by SaveMicaps14) keep
                            // their own width; every other item is reset to the base width before
                            // the bold rule below applies.
                            if (((ContourLine)items[ii]).LineWidth != property.线条宽度 && ((ContourLine)items[ii]).type != 1)
                            {
                                ((ContourLine)items[ii]).LineWidth = property.线条宽度;
                            }

                            ((ContourLine)items[ii]).bVSingleLine = false;
                            if (property.指定显示)
                            {
                                ((ContourLine)items[ii]).bVSingleLine = true;
                                // fSingleValue starts as the first selected value, and the loop
                                // below replaces it when the line's own value is in the selection.
                                if (singleCount > 0)
                                {
                                    ((ContourLine)items[ii]).fSingleValue = singleValue[0];
                                }
                                
                                for (valueIndex = 0; valueIndex < singleCount; valueIndex++)
                                {
                                    if (((ContourLine)items[ii]).FValue == singleValue[valueIndex])
                                    {
                                        ((ContourLine)items[ii]).fSingleValue = singleValue[valueIndex];
                                    }
                                }
                            }
                            // Runs after the width reset, so a bold line ends at exactly twice the
                            // base width on each repaint rather than doubling again and again.
                            for (valueIndex = 0; valueIndex < coarseCount; valueIndex++)
                            {
                                if (((ContourLine)items[ii]).FValue == coarseValue[valueIndex] && ((ContourLine)items[ii]).type != 1)
                                {
                                    ((ContourLine)items[ii]).LineWidth = property.线条宽度 * 2;
                                }
                            }

                            // A LineType of 1 becomes a dashed pen in drawIsoLineLabel's switch,
                            // and 0 becomes a solid pen.
                            if (property.小于0虚线)
                            {
                                if (((ContourLine)items[ii]).FValue < 0)
                                {
                                    ((ContourLine)items[ii]).LineType = 1;
                                }
                                else
                                {
                                    ((ContourLine)items[ii]).LineType = 0;    ///StyleType
                                }
                            }
                            else
                            {
                                ((ContourLine)items[ii]).LineType = (int)property.线条类型;    ///StyleType
                            }
                        }
                        drawIsoLineLabel(pDC);
                    }
                }
                else
                {
                    // Unlabelled mode: each item draws itself. When 指定显示 is on, only items whose
                    // value is in the selection are drawn, 显示线条 is not checked, and LineType is
                    // left as it was.
                    for (ii = 0; ii < items.Count; ii++)
                    {
                        
                        if (property.指定显示)
                        {
                            if (singleCount>0)
                            {
                                // A value listed twice in the selection makes the matching item
                                // draw twice.
                                for (jj = 0; jj < singleCount; jj++)
                                {
                                    if (singleValue[jj] == ((ContourLine)items[ii]).FValue)
                                    {
                                       
                                        ((ContourLine)items[ii]).sviewlabel =property.是否分段显示标注;
                                        if (((ContourLine)items[ii]).LineColor != property.线条颜色)
                                        {
                                            ((ContourLine)items[ii]).LineColor = property.线条颜色;
                                        }
                                        if (((ContourLine)items[ii]).LineWidth != property.线条宽度 && ((ContourLine)items[ii]).type != 1)
                                        {
                                            ((ContourLine)items[ii]).LineWidth = property.线条宽度;
                                        }

                                        for (valueIndex = 0; valueIndex < coarseCount; valueIndex++)
                                        {
                                            if (((ContourLine)items[ii]).FValue == coarseValue[valueIndex] && ((ContourLine)items[ii]).type != 1)
                                            {
                                                ((ContourLine)items[ii]).LineWidth = property.线条宽度 * 2;
                                            }
                                        }

                                        ((ContourLine)items[ii]).Draw(pDC, true);
                                    }
                                }
                            }
                         
                        }
                        else if (property.显示线条)
                        {
                            ((ContourLine)items[ii]).sviewlabel = property.是否分段显示标注;
                            if (((ContourLine)items[ii]).LineColor != property.线条颜色)
                            {
                                ((ContourLine)items[ii]).LineColor = property.线条颜色;
                            }
                            if (((ContourLine)items[ii]).LineWidth != property.线条宽度 && ((ContourLine)items[ii]).type!=1)
                            {
                                ((ContourLine)items[ii]).LineWidth = property.线条宽度;
                            }

                            for (valueIndex = 0; valueIndex < coarseCount; valueIndex++)
                            {
                                if (((ContourLine)items[ii]).FValue == coarseValue[valueIndex] && ((ContourLine)items[ii]).type != 1)
                                {
                                    ((ContourLine)items[ii]).LineWidth = property.线条宽度 * 2;
                                }
                            }

                            if (property.小于0虚线)
                            {
                                if (((ContourLine)items[ii]).FValue < 0)
                                {
                                    ((ContourLine)items[ii]).LineType = 1;
                                }
                                else
                                {
                                    ((ContourLine)items[ii]).LineType = 0;    ///StyleType
                                }
                            }
                            else
                            {
                                ((ContourLine)items[ii]).LineType = (int)property.线条类型;    ///StyleType
                            }

                            ((ContourLine)items[ii]).Draw(pDC, true);
                        }
                    }
                }
                //--  显示填值
                if (property.是否填值)
                {
                    // Grid numbers: node [ii, jj] sits at (slon + ii*lonInterval, slat +
                    // jj*latInterval). Example: slon 70, lonInterval 2.5, ii 4 gives longitude 80.
                    // map.MemTY converts that position to screen coordinates before drawing.
                    cfont = new Font("宋体", 9);
                    drawBrush = new SolidBrush(Color.Red);
                    for (ii = 0; ii < ContourPlat.isize; ii++)
                    {
                        for (jj = 0; jj < ContourPlat.jsize; jj++)
                        {
                            // When the undefined value is in use, cells equal to it are skipped as
                            // well as NO_DATA2 cells.
                            if (property.使用未定义值)
                            {
                                if (property.未定义值 != ContourPlat.grid[ii, jj] && ContourPlat.grid[ii, jj] != NO_DATA2)
                                {
                                    x2 = ContourPlat.slon + ii * ContourPlat.lonInterval;
                                    y2 = ContourPlat.slat + jj * ContourPlat.latInterval;
                                    map.MemTY(x2, y2, ref mx, ref my);
                                    pDC.DrawString(ContourPlat.grid[ii, jj].ToString(), cfont, drawBrush, mx, my);
                                }
                            }
                            else
                            {
                                if (ContourPlat.grid[ii, jj]!=NO_DATA2)
                                {
                                    x2 = ContourPlat.slon + ii * ContourPlat.lonInterval;
                                    y2 = ContourPlat.slat + jj * ContourPlat.latInterval;
                                    map.MemTY(x2, y2, ref mx, ref my);
                                    pDC.DrawString(ContourPlat.grid[ii, jj].ToString(), cfont, drawBrush, mx, my);
                                
                                }
                            }
                        }
                    }
                    cfont = null;
                    drawBrush = null;
                }
            }

            //---展示旧线条
            if (z_order < 14 && readMicaps4)
            {
                
                if (oldColorScheme != property.填色方案)
                {
                    int cbNum = (int)((ContourPlat.endv - ContourPlat.startv) / ContourPlat.interval) + 3;
                     fillColorList = ColorList.GetColors(property.填色方案, cbNum);
                    oldColorScheme = property.填色方案;
                }

                drawOldLine(pDC);
            }
        }

        /// <summary>
        /// Draws value labels along each line and strokes the line with gaps cut out around each
        /// label. Each item's points are converted to screen space, split into runs of n points,
        /// and passed to IsoAddPath, which returns the gapped path and the label anchor indices.
        /// </summary>
        private void drawIsoLineLabel(Graphics pDC)
        {
            float mx = 0, my = 0;

            string myLabelCaption ;
            float stringlength;

            GraphicsPath path = new GraphicsPath();
            GraphicsPath last = new GraphicsPath();
            GraphicsPath leftD = new GraphicsPath();
            Pen redPen = new Pen(Color.Brown, 5);
            Pen greenPen = new Pen(Color.GreenYellow, 5);
            Pen yellowPen = new Pen(Color.Green, 5);
            Pen blackPen = new Pen(Color.Red, 1);

            Font textFont = new Font("黑体", 10, FontStyle.Bold);
            Pen labelLinePen = new Pen(property.线条颜色, property.线条宽度);
            labelLinePen.DashStyle = (DashStyle)property.线条类型;

            SolidBrush fillBrush = new SolidBrush(Color.FromArgb(150, 2, 23, 250));
            SolidBrush line = new SolidBrush(Color.White);
            SolidBrush drawBrush = new SolidBrush(property.标注颜色);
            Pen pen3 = new Pen(property.线条颜色, property.线条宽度 * 2);
            // n is the number of points per labelled run, so one label appears per run. Example:
            // interval 4 gives n = 25. With 平滑加点 = 2 and lonInterval 0.5, n becomes 100*3*2 = 600,
            // which gives fewer labels on smoothed lines that carry more points.
            int n = (int)(100/ContourPlat.interval);
            if (property.平滑加点 > 0)
            {
                n = (int)(100 * (property.平滑加点 + 1) * (1.0 / ContourPlat.lonInterval));
            }

            // Holds one path per item. Each path is filled in the labelled loop and stroked later
            // in the output section.
            GraphicsPath[] captionLayer = new GraphicsPath[items.Count];
            int ii, jj;
            int CountCaptionNo;
            int[] CaptionNo;
            string lineSelect;
            int singleCount = 0;
            string[] arr;
            // Parses the selection again, independently of the parsing in Draw, with the same
            // count-then-values format.
            if (property.指定显示)
            {
                lineSelect = property.指定显示值;
                arr = GlobalRes.ToStringArray(lineSelect);
                singleCount = Convert.ToInt32(arr[0]);
                if (singleCount > 0)
                {
                    singleValue = new float[singleCount];
                }
                for (int i = 0; i < singleCount; i++)
                {
                    singleValue[i] = Convert.ToSingle(arr[i + 1]);
                }
            }

            int diff1 = 4;
            PointF[] Map_point;
            PointF[] wordOut;
            if (property.是否分段显示标注)
            {
                for (ii = 0; ii < items.Count; ii++)
                {
                    captionLayer[ii] = new GraphicsPath();
                    // Items store map coordinates. A trailing empty point is dropped, and the rest
                    // are converted to screen pixels so that gap distances and label widths share
                    // the same units.
                    Map_point = (PointF[])((ContourLine)items[ii]).data;
                    diff1 = Map_point.Length;
                    if (Map_point[diff1 - 1].IsEmpty)
                        diff1--;
                    wordOut = new PointF[diff1];
                    for (jj = 0; jj < diff1; jj++)
                    {
                        map.MemTY(Map_point[jj].X, Map_point[jj].Y, ref mx, ref my);
                        wordOut[jj].X = mx;
                        wordOut[jj].Y = my;
                    }
                    CountCaptionNo = -1;

                    CaptionNo = new int[diff1];
                    myLabelCaption = (((ContourLine)items[ii]).FValue).ToString() ;

                    if (((ContourLine)items[ii]).FValue==NO_DATA)
                    {
                        myLabelCaption = "";
                    }

                    // Gap radius in pixels: half the truncated label width plus 5. Example: a
                    // label 30 px wide gives 15 + 5 = 20. An empty label (NO_DATA) gives no gap.
                    stringlength = (int)pDC.MeasureString(myLabelCaption, textFont).Width / 2;


                    stringlength = stringlength + 5;
                    if (myLabelCaption.Length == 0)
                        stringlength = 0;
                    // Example with 60 points and n = 25: the loop calls IsoAddPath(0,25) and
                    // (25,50), then stops because 50 is not below 35. The call after the loop
                    // covers (50,59), so every point belongs to exactly one run.
                    if (diff1 > n)
                    {
                        for (jj = 0; jj < diff1 - n; jj += n)
                        {
                            IsoAddPath(jj, jj + n, stringlength, true, wordOut, ref CountCaptionNo, ref CaptionNo, ref captionLayer[ii]);
                        }
                        IsoAddPath(jj, diff1 - 1, stringlength, true, wordOut, ref CountCaptionNo, ref CaptionNo, ref captionLayer[ii]);
                    }
                    else
                    {
                        IsoAddPath(0, diff1 - 1, stringlength, true, wordOut, ref CountCaptionNo, ref CaptionNo, ref captionLayer[ii]);
                    }
                    // Each label is centred on the run's start point and rotated along the segment
                    // to the next point. IsoAddPath records a start index only when a later point
                    // exists within the run, so pointIndex + 1 is always in range.
                    if (property.指定显示)
                    {
                        for (int captionIndex = 0; captionIndex <= CountCaptionNo; captionIndex++)
                        {
                            if (singleCount > 0)
                            {
                                for (int single = 0; single < singleCount; single++)
                                {
                                    if (singleValue[single] == ((ContourLine)items[ii]).FValue)
                                    {
                                        int pointIndex = CaptionNo[captionIndex];
                                        myLabelCaption = (((ContourLine)items[ii]).FValue).ToString();

                                        if (((ContourLine)items[ii]).FValue == NO_DATA)
                                        {
                                            myLabelCaption = "";
                                        }

                                        if (diff1 > 0)
                                        {
                                            DrawStrRoto(pDC, myLabelCaption, textFont, drawBrush, wordOut[pointIndex], wordOut[pointIndex + 1]);
                                        }
                                        else
                                        {
                                            pDC.DrawString(myLabelCaption, textFont, drawBrush, wordOut[0]);
                                        }

                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        for (int captionIndex = 0; captionIndex <= CountCaptionNo; captionIndex++)
                        {
                            int pointIndex = CaptionNo[captionIndex];
                            myLabelCaption = (((ContourLine)items[ii]).FValue).ToString();
                            if (((ContourLine)items[ii]).FValue == NO_DATA)
                            {
                                myLabelCaption = "";
                            }
                            if (diff1 > 0)
                            {
                                DrawStrRoto(pDC, myLabelCaption, textFont, drawBrush, wordOut[pointIndex], wordOut[pointIndex + 1]);
                            }
                            else
                            {
                                pDC.DrawString(myLabelCaption, textFont, drawBrush, wordOut[0]);
                            }
                        }
                    }
                }
            }
            // 输出线条
            int LineType;
            // Lines are stroked here only when 显示线条 is on. In selection mode, only paths whose
            // value matches a selected value are stroked.
            if (property.显示线条 && property.是否分段显示标注)
            {
                if (property.指定显示)
                {
                    for (int lineIndex = 0; lineIndex < items.Count; lineIndex++)
                    {
                        LineType = ((ContourLine)items[lineIndex]).LineType;
                        // LineType codes 0 to 4 map to Solid, Dash, Dot, DashDot and DashDotDot;
                        // any other code keeps the pens' current style.
                        switch (LineType)
                        {
                            case 0:
                                labelLinePen.DashStyle = DashStyle.Solid;
                                pen3.DashStyle = DashStyle.Solid;
                                break;
                            case 1:
                                labelLinePen.DashStyle = DashStyle.Dash;
                                pen3.DashStyle = DashStyle.Dash;
                                break;
                            case 2:
                                labelLinePen.DashStyle = DashStyle.Dot;
                                pen3.DashStyle = DashStyle.Dot;
                                break;
                            case 3:
                                labelLinePen.DashStyle = DashStyle.DashDot;
                                pen3.DashStyle = DashStyle.DashDot;
                                break;
                            case 4:
                                labelLinePen.DashStyle = DashStyle.DashDotDot;
                                pen3.DashStyle = DashStyle.DashDotDot;
                                break;
                            default:
                                break;
                        }
                        if (singleCount > 0)
                        {
                            for (int single = 0; single < singleCount; single++)
                            {

                                if ((property.小于0虚线) && (((ContourLine)items[lineIndex]).FValue < 0.0f))
                                {
                                    pen3.DashStyle = DashStyle.Dash;
                                    labelLinePen.DashStyle = DashStyle.Dash;
                                }
                                else
                                {
                                    pen3.DashStyle = DashStyle.Solid;
                                    labelLinePen.DashStyle = DashStyle.Solid;
                                }
                                if (singleValue[single] == ((ContourLine)items[lineIndex]).FValue)
                                {
                                    // A width above the base means the line is bold, so the pen of
                                    // double width is used. If that draw throws, the path is
                                    // redrawn with a 1-pixel pen in the line colour.
                                    if (((ContourLine)items[lineIndex]).LineWidth > property.线条宽度)
                                    {
                                        try
                                        {
                                            pDC.DrawPath(pen3, captionLayer[lineIndex]);
                                        }
                                        catch
                                        {
                                            pDC.DrawPath(new Pen(property.线条颜色, 1), captionLayer[lineIndex]);
                                        }
                                    }
                                    else
                                    {
                                        pDC.DrawPath(labelLinePen, captionLayer[lineIndex]);
                                    }
                                }

                            }
                        }


                    }
                }
                else
                {
                    for (int lineIndex = 0; lineIndex < items.Count; lineIndex++)
                    {
                        LineType = ((ContourLine)items[lineIndex]).LineType;
                        switch (LineType)
                        {
                            case 0:
                                labelLinePen.DashStyle = DashStyle.Solid;
                                pen3.DashStyle = DashStyle.Solid;
                                break;
                            case 1:
                                labelLinePen.DashStyle = DashStyle.Dash;
                                pen3.DashStyle = DashStyle.Dash;
                                break;
                            case 2:
                                labelLinePen.DashStyle = DashStyle.Dot;
                                pen3.DashStyle = DashStyle.Dot;
                                break;
                            case 3:
                                labelLinePen.DashStyle = DashStyle.DashDot;
                                pen3.DashStyle = DashStyle.DashDot;
                                break;
                            case 4:
                                labelLinePen.DashStyle = DashStyle.DashDotDot;
                                pen3.DashStyle = DashStyle.DashDotDot;
                                break;
                            default:
                                break;

                        }
                        if(property.小于0虚线 && ((ContourLine)items[lineIndex]).FValue<0.0f)
                        {
                            pen3.DashStyle = DashStyle.Dash;
                            labelLinePen.DashStyle = DashStyle.Dash;
                        }else
                        {
                            pen3.DashStyle = DashStyle.Solid;
                            labelLinePen.DashStyle = DashStyle.Solid;
                        }
                        if (((ContourLine)items[lineIndex]).LineWidth > property.线条宽度)
                        {
                            pDC.DrawPath(pen3, captionLayer[lineIndex]);
                        }
                        else
                        {
                            pDC.DrawPath(labelLinePen, captionLayer[lineIndex]);
                        }
                    }   
                }
            }
            // Every GDI object created at the top of the method is disposed here, and the arrays
            // are released, before it returns.
            path.Dispose();
            last.Dispose();
            leftD.Dispose();
            redPen.Dispose();
            greenPen.Dispose();
            yellowPen.Dispose();
            blackPen.Dispose();
            textFont.Dispose();
            labelLinePen.Dispose();
            fillBrush.Dispose();
            line.Dispose();
            drawBrush.Dispose();
            pen3.Dispose();
            Map_point = null;
            CaptionNo = null;
            captionLayer = null;
            
        }

        /// <summary>
        /// Builds the gapped path for points StartNo to EndNo. It walks forward to the first point
        /// fi at least dd away from StartNo and places start dd from StartNo toward fi. It walks
        /// back from EndNo - 1 to the first point fii at least dd from EndNo and places end dd from
        /// EndNo toward fii. It then adds start→fi, fi…fii and fii→end as separate figures.
        /// Example: StartNo (0,0), fi (30,0), dd 20 gives start (20,0). If no fi or fii qualifies,
        /// nothing is added and no label is recorded.
        /// </summary>
        private void IsoAddPath(int StartNo, int EndNo, float dd, bool IsPrintKey, PointF[] Map_point,
             ref int CountCaptionNo, ref int[] CaptionNo, ref GraphicsPath CaptionLine)
        {
            PointF start = new PointF();
            PointF end = new PointF();
            float Angle;
            float det_X;
            float det_Y;
            int fi;
            bool linefind = false;
            for (fi = StartNo + 1; fi < EndNo; fi++)
            {
                // After Atan, adding pi when det_X > 0 turns the angle so that the subtraction
                // below moves toward fi. Example: fi to the right with det_Y 0 gives angle pi, cos
                // -1, so start.X = X + dd.
                if (IsoD_P2(Map_point[StartNo], Map_point[fi]) >= dd)
                {
                    det_Y = Map_point[StartNo].Y - Map_point[fi].Y;
                    det_X = Map_point[fi].X - Map_point[StartNo].X;
                    Angle = (float)Math.Atan(det_Y / det_X);
                    if (det_X > 0) Angle = Angle + 3.1415925f;
                    start.X = (float)(Map_point[StartNo].X - dd * Math.Cos(Angle));
                    start.Y = (float)(Map_point[StartNo].Y + dd * Math.Sin(Angle));
                    for (int fii = EndNo-1; fii > StartNo; fii--)
                    {
                        if (IsoD_P2(Map_point[EndNo], Map_point[fii]) >= dd)
                        {
                            det_Y = Map_point[EndNo].Y - Map_point[fii].Y;
                            det_X = Map_point[fii].X - Map_point[EndNo].X;
                            Angle = (float)Math.Atan(det_Y / det_X);
                            // Mirror of the start case: the angle is turned when det_X < 0, so end
                            // moves from EndNo toward fii. Example: EndNo (100,0), fii (70,0), dd
                            // 20 gives end (80,0).
                            if (det_X < 0) Angle = Angle + 3.1415925f;
                            end.X = (float)(Map_point[EndNo].X + dd * Math.Cos(Angle));
                            end.Y = (float)(Map_point[EndNo].Y - dd * Math.Sin(Angle));
                            // Each successful call records at most one start index, so CaptionNo,
                            // sized to the point count of the line, cannot overflow.
                            if (IsPrintKey)
                            {
                                CountCaptionNo = CountCaptionNo + 1;
                                CaptionNo[CountCaptionNo] = StartNo;
                            }
                            CaptionLine.StartFigure();
                            CaptionLine.AddLine(start, Map_point[fi]);
                            CaptionLine.StartFigure();
                            for (int fin = fi; fin < fii; fin++)
                            {
                                CaptionLine.AddLine(Map_point[fin], Map_point[fin + 1]);
                            }
                            CaptionLine.StartFigure();
                            if (Map_point[fii] != end)
                            {
                                CaptionLine.AddLine(Map_point[fii], end);
                                CaptionLine.StartFigure();
                            }
                            
                            return;
                        }
                    }
                    return;
                }
            }
           
        }

        /// <summary>
        /// Euclidean distance between two screen points, used for the gap radius tests.
        /// </summary>
        private float IsoD_P2(PointF P1, PointF P2)
        {
            return (float)Math.Sqrt(Math.Pow((P1.X - P2.X), 2) + Math.Pow((P1.Y - P2.Y), 2));
        }

        /// <summary>
        /// Paints the legend bitmap: a Wheat background, then one swatch per fill colour, each
        /// (Width - 30) / count pixels wide. Every fourth swatch is labelled startv + (ii - 2) *
        /// interval, and the -2 matches the fColor + 2 offset used when filling. Example: width 830
        /// and 13 colours give 61-pixel swatches. If the Bitmap cannot be created, the method
        /// returns and the legend is left unchanged.
        /// </summary>
        public void setColorBar(float minValue, float maxValue, int minClr, float maxClr, int clrNum)
        {
            Bitmap bmpTmp;
            
            try
            {
                bmpTmp = new Bitmap(cB.Width, cB.Height);
            }catch
            {
                return;
            }
            Graphics gra = Graphics.FromImage(bmpTmp);

            int sw1 = (cB.Width -30)/ fillColorList.Length;
             Brush bh;
            Font ff = new Font("Times new Roma", 9);
            bh = new SolidBrush(Color.Wheat);
            
            gra.FillRectangle(bh, new Rectangle(0, 0, cB.Width-1, cB.Height-1));
            float vTmp;
            for (int ii = 0; ii < fillColorList.Length; ii++)
            {
                vTmp =ContourPlat.startv+ (ii-2) * ContourPlat.interval;
                bh = new SolidBrush(fillColorList[ii]);
                
                gra.FillRectangle(bh, new Rectangle(15 + ii * sw1, 2, sw1, 13));
                if (ii % 4 == 0)
                    gra.DrawString(vTmp.ToString(), ff, Brushes.Black, new PointF(5 + ii * sw1, 13));
            }
            
            gra.Dispose();
            // The finished bitmap is handed to the legend control, which is then invalidated so it
            // repaints with it.
            cB.colorBarBitmap = bmpTmp;
            bmpTmp = null;
            cB.Invalidate();
            cB.BringToFront();
        }

        /// <summary>
        /// Draws the shaded contours. If fill is off, it only hides the legend. Otherwise it makes
        /// sure shaded lines exist, converts every Line and TLine point to screen space, fills each
        /// TLine polygon with its colour, and builds or refreshes the legend.
        /// </summary>
        private void drawOldLine(Graphics pDC)
        {
            float mx = 0, my = 0;

            GraphicsPath path = new GraphicsPath();
            GraphicsPath last = new GraphicsPath();
            GraphicsPath leftD = new GraphicsPath();
            Pen redPen = new Pen(Color.Brown, 5);
            Pen greenPen = new Pen(Color.GreenYellow, 5);
            Pen yellowPen = new Pen(Color.Green, 5);
            Pen blackPen = new Pen(Color.Red, 1);

            Font textFont = new Font("黑体", 10, FontStyle.Bold);
            Pen labelLinePen = new Pen(property.线条颜色, property.线条宽度);
            labelLinePen.DashStyle = (DashStyle)property.线条类型;

            SolidBrush fillBrush;
            SolidBrush line = new SolidBrush(Color.Black);
            Pen pen3 = new Pen(property.线条颜色, property.线条宽度 * 2);

            int ii, jj;

            if (!property.是否显示填色)
            {
                if (cB != null)
                {
                    cB.Visible = false;
                }
            }

            if (z_order < 23 && property.是否显示填色)
            {
                // After ReadFile has cleared the shaded results (v_TCountLine 0) and a filename is
                // set, the shaded analysis is re-run on demand. If that still yields nothing, an
                // error box is shown and nothing is filled.
                if (cb_filename.Length > 2 && ContourPlat.v_TCountLine == 0)
                {
                    ContourPlat.reAnalysisShaded();
                }
                if (ContourPlat.v_TCountLine == 0)
                {
                    MessageBox.Show("闭合等值线分析错误");
                    return;
                }
                    // Colour and value ranges are scanned over TLine[1..CountTLine]; element 0 is
                    // not used. These ranges are passed on to setColorBar.
                    float colorMax=ContourPlat.TLine[1].fColor;
                float colorMin = ContourPlat.TLine[1].fColor;
                float maxValue = ContourPlat.TLine[1].Value;
                float minValue = ContourPlat.TLine[1].Value;
                for (long ff = 2; ff <= ContourPlat.CountTLine; ff++)
                {
                    if (ContourPlat.TLine[ff].fColor > colorMax)
                        colorMax = ContourPlat.TLine[ff].fColor;
                    if (ContourPlat.TLine[ff].fColor < colorMin)
                        colorMin = ContourPlat.TLine[ff].fColor;
                    if (ContourPlat.TLine[ff].Value > maxValue)
                        maxValue = ContourPlat.TLine[ff].Value;
                    if (ContourPlat.TLine[ff].Value < minValue)
                        minValue = ContourPlat.TLine[ff].Value;
                }

                // Screen coordinates are recomputed on every repaint, because pan and zoom change
                // what map.MemTY returns for the same geographic point.
                for (ii = 1; ii <= ContourPlat.CountLine; ii++)
                {
                    for (jj = 0; jj <= ContourPlat.Line[ii].CountDot - 1; jj++)
                    {
                        map.MemTY(ContourPlat.Line[ii].point[jj].X, ContourPlat.Line[ii].point[jj].Y, ref mx, ref my);
                        ContourPlat.Line[ii].Map_point[jj].X = mx;
                        ContourPlat.Line[ii].Map_point[jj].Y = my;
                    }

                }

                for (ii = 1; ii <= ContourPlat.CountTLine; ii++)
                {
                    for (jj = 0; jj <= ContourPlat.TLine[ii].CountDot - 1; jj++)
                    {
                        map.MemTY(ContourPlat.TLine[ii].point[jj].X, ContourPlat.TLine[ii].point[jj].Y, ref mx, ref my);
                        ContourPlat.TLine[ii].Map_point[jj].X = mx;
                        ContourPlat.TLine[ii].Map_point[jj].Y = my;
                    }

                }
                for (ii = 1; ii <= ContourPlat.CountTLine; ii++)
                {
                    // The colour index is the polygon's fColor plus 2. A polygon whose FillPolygon
                    // call throws is skipped, and drawing goes on with the next one.
                    fillBrush = new SolidBrush(fillColorList[(int)ContourPlat.TLine[ii].fColor+2]);
                    try
                    {
                        pDC.FillPolygon(fillBrush, ContourPlat.TLine[ii].Map_point);
                    }
                    catch
                    {
                        continue;
                    }
                    fillBrush.Dispose();
                }

                // The legend is created once per loaded file (ReadFile disposes it), docked to the
                // bottom of the map view, and made visible only after its bitmap is painted.
                if (cB == null)
                {
                    cB = new ColorLegend();
                    cB.Parent = map.ViewWidget;
                    cB.Width = map.ViewWidget.Width;
                    cB.Height = 28;
                    cB.Visible = false;
                    cB.Dock = DockStyle.Bottom;
                }
                

                setColorBar(minValue, maxValue, (int)colorMin, (int)colorMax, 0);

                // Records the scheme used for this fill as a string.
                oldFillScheme = property.填色方案.ToString();
                
                cB.Visible = true;
                cB.Invalidate();
                cB.BringToFront();
            }
            path.Dispose();
            last.Dispose();
            leftD.Dispose();
            redPen.Dispose();
            greenPen.Dispose();
            yellowPen.Dispose();
            blackPen.Dispose();
            textFont.Dispose();
            labelLinePen.Dispose();
            line.Dispose();
            pen3.Dispose();
        }

        /// <summary>
        /// Euclidean distance, the same formula as IsoD_P2.
        /// </summary>
        private float D_P2(PointF P1, PointF P2)
        {
            return (float)Math.Sqrt(Math.Pow((P1.X - P2.X), 2) + Math.Pow((P1.Y - P2.Y), 2));
        }


        /// <summary>
        /// Draws str centred on pf and rotated to follow the direction from pf to dpf. The offset
        /// subtracts half the measured width and height. The rotation is taken about pf, so the
        /// centre stays in place.
        /// </summary>
        private void DrawStrRoto(Graphics gg, string str, Font ft, SolidBrush fsh,
         PointF pf, PointF dpf)
        {
            PointF spoint=new PointF();
            spoint.X = (pf.X - (int)gg.MeasureString(str, ft).Width / 2);

            spoint.Y = (pf.Y - (int)gg.MeasureString(str, ft).Height / 2);

            Matrix myMatrix = new Matrix();
            float angle = 0;
            // A vertical segment (equal X values) leaves the angle at 0, which avoids dividing by
            // zero. The factor converts radians to degrees, and the minus sign matches GDI+'s
            // clockwise rotation on a y-down screen.
            if (dpf.X - pf.X != 0f)
                angle = (float)Math.Atan((pf.Y - dpf.Y) / (dpf.X - pf.X));
            angle *= -57.2969F;
            if (angle > 90)
                angle = (float)(180 - angle);
            else if (angle < -90)
                angle = angle + 180;

            myMatrix.RotateAt(angle, pf);
            gg.Transform = myMatrix;

            gg.DrawString(str, ft, fsh, spoint);
            // The transform is reset to identity after drawing, so later drawing on the same
            // Graphics is not rotated. Any transform set before the call is replaced as well.
            myMatrix.Reset();
            gg.Transform = myMatrix;
            myMatrix = null;
        }

        public override DateTime NextDateTime()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Shows a notice unless message boxes are suppressed, and returns DateTime(1,1,1), the
        /// same value as DateTime.MinValue.
        /// </summary>
        public override DateTime PreviousDateTime()
        {
            if (!GlobalRes.noMessageBox)
            {
                MessageBox.Show("请开发等值线重新读文件的函数");
            }
            DateTime tmp = new DateTime(1, 1, 1, 0, 0, 0);
            return tmp;
        }

        public override string ReadXmlFile(string filename)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        

        /// <summary>
        /// Return codes: "File Not Exist" if the file cannot be opened, "not isoline file" if the
        /// header check fails, "yes" if the analyser has no grid, and "Sucess" otherwise. The
        /// shaded results and cached arrays are cleared first, so a failed read still discards the
        /// previous shaded analysis.
        /// </summary>
        public override string ReadFile(string filename)
        {
            if (GlobalRes.micapsLog != null)
            {
                GlobalRes.micapsLog.WriteLine("LOG 01_"+GlobalRes.currentWfoname + "-"+GlobalRes.currentFcster+":打开文件" + filename);
            }
            layerColor = property.线条颜色;
            oldInterval = property.线条间隔值;
            oldSmoothPnts = property.平滑加点;
            large = null;
            meso = null;
            largeLine = null;
            mesoLine = null;
            ContourPlat.v_TCountLine = 0;
            ContourPlat.TLine = null;
            StreamReader file = null;
            try
            {
                file = new StreamReader(System.IO.File.OpenRead(filename), System.Text.Encoding.Default);
            }
            catch (System.Exception)
            {
                return "File Not Exist";
            }
            string fileline;
            string[] cominfo;
            fileline = file.ReadLine();
            // The header passes only when element 0 of the parsed line is a non-zero integer and
            // elements 1 and 2 are exactly "diamond" and "4".
            cominfo = GlobalRes.ToStringArray(fileline);
            if (Convert.ToInt32(cominfo[0]) == 0)
            {
                file.Close();
                return "not isoline file";
            }
            if (cominfo[1] != "diamond" || cominfo[2] != "4")
            {
                file.Close();
                return "not isoline file";
            }

          
            // The description is the third non-blank space-separated token of the raw header line.
            // Example: "diamond 4 sample" gives "sample". Tabs do not separate tokens here.
            string[] comline = fileline.Split(new char[] { ' ' });
            int ii = 0;
            for (int tmpMax = 0; tmpMax < comline.Length; tmpMax++)
            {
                if (comline[tmpMax].Trim() != "")
                {
                    ii++;
                    if (ii == 3)
                    {
                        file_description = comline[tmpMax];
                    }
                }
            }
            
            file.Close();
            property.描述 = file_description;
            cb_filename = filename;
            cb_fileType = 4;

            ContourPlat.addPntsSmooth = property.平滑加点;


            ContourPlat.FileName = filename;
            // The grid is tested right after FileName is assigned to the analyser. A null grid
            // shows 分析错误 (unless message boxes are off) and returns "yes", with the property
            // filename and the colour list left as they were.
            if (ContourPlat.grid == null)
            {
                if (!GlobalRes.noMessageBox)
                {
                    MessageBox.Show("分析错误");
                }
                return "yes";
            }

            property.文件名 = filename;
            ItemLineNum = (int)ContourPlat.CountLine;
            // On the first read, the analyser's interval and bold value are copied into the
            // property. On later reads, the user's interval is kept and the lines are reanalysed
            // only if it differs from the file's interval.
            if (!readMicaps4)
            {

                property.线条间隔值 = ContourPlat.ana_interval;
                property.加粗线条 = ContourPlat.coaseValue.ToString();
            }
            else
            {
                
                if (property.线条间隔值 != ContourPlat.ana_interval)
                {
                    ContourPlat.reAnalysis();
                }
            }

            // The old legend is removed so that drawOldLine builds a new one for the newly read
            // data.
            if (cB != null)
            {
                cB.Visible = false;
                cB.Dispose();
            }
            cB = null;
            readMicaps4 = true;

            // Colour count: ((endv - startv) / interval) + 3, cast to int. Example: 0 to 40 with
            // interval 4 gives 13. The +3 leaves room for the +2 offset used in indexing and in
            // the legend.
            int cbNum = (int)((ContourPlat.endv - ContourPlat.startv)/ContourPlat.interval) + 3;
            
             fillColorList = ColorList.GetColors(property.填色方案, cbNum);
            oldColorScheme = property.填色方案;
            return "Sucess";
        }


        /// <summary>
        /// Wraps analysed line i (an index from 1 to CountLine) in a ContourLine. The item takes
        /// the point array of the analysed line, with the current colour, width and label colour.
        /// </summary>
        public ContourLine ReadOneIsoData(int i)
        {
            //   实例化一个新的线条对象，
            //   数据的点个数：ContourPlat.Line(i)->CountDot ；
            //   存储点的数组：ContourPlat.Line(i)->point 为点的形式为Float 类型，以地理位置的经纬度表示；
            //   数值：ContourPlat.Line(i)->Value

            PointF[] strdata;

            ContourLine ptItem = new ContourLine();
            ptItem.LineptNum = (int)ContourPlat.Line[i].CountDot;

            ptItem.data = ContourPlat.Line[i].point;

            ptItem.LineColor = property.线条颜色;
            ptItem.LineWidth = property.线条宽度;
            ptItem.FValue = ContourPlat.Line[i].Value;

            // The bold check compares the whole 加粗线条 string with the value's text, so "588"
            // matches 588 but a string holding several values never matches.
            if (property.加粗线条 == ptItem.FValue.ToString())
            {
                ptItem.LineWidth = property.线条宽度 * 2;
            }
            ptItem.StrColor = property.标注颜色;

                ptItem.StrptNum = 0;

            ptItem.StrFont = new Font("黑体", 10, FontStyle.Bold);
            ptItem.IsShowLab = false;
            ptItem.map = map;

            strdata = new PointF[1];
            ptItem.strdata = strdata;

                // Lines with a real value get a single label anchored at point[1], so such lines
                // need at least two points. NO_DATA lines keep StrptNum 0 and are saved as
                // NoLabel.
                if (ptItem.FValue != NO_DATA)
                {
                    ptItem.StrLabel = Convert.ToString(ptItem.FValue);
                    ptItem.StrptNum = 1;

                    strdata[0].X
                        = (float)ContourPlat.Line[i].point[1].X;
                    strdata[0].Y = (float)ContourPlat.Line[i].point[1].Y;
                    ptItem.strdata = strdata;
                }

            return ptItem;
        }


        public override string ReadDB(object obj)
        {
            return "not implemented";
        }

        

        /// <summary>
        /// State 0 writes a LINES section with the type-0 items, state 1 writes a CLOSED_CONTOURS
        /// section with the type-1 items, and state 2 writes STATION_SITUATION. Any other state
        /// writes nothing.
        /// </summary>
        public void SaveMicaps14(StreamWriter sw, int state)
        {
            int i, j, count;
            ContourLine ptItem;
            PointF[] Map_point, CaptionPoint;
            float[] valueTmp;
            float x1 = 0;
            float y1 = 0;

            if (state == 0 || state == 1)
            {
                // The count of matching items is written in the section header before any line
                // data. count is then reused as the point count of each item.
                count = 0;
                for (i = 0; i < items.Count; i++)
                {
                    ptItem = items[i] as ContourLine;
                    if (ptItem.type == state)
                    {
                        count++;
                    }
                }
                if (state == 0)
                    sw.WriteLine("LINES: {0} ", count);
                else
                    sw.WriteLine("CLOSED_CONTOURS:  {0} ", count);

                if (items.Count != 0 && count != 0 )
                {
                    for (i = 0; i < items.Count; i++)
                    {
                        ptItem = items[i] as ContourLine;
                        if (ptItem.type == state)
                        {
                            Map_point = (PointF[])ptItem.data;
                            count = Map_point.Length;
                            // A trailing empty point is not written. Each item gets a "width
                            // pointCount" line, then one "x y 0" line per point, then its label
                            // block.
                            if (Map_point[count - 1].IsEmpty)
                                count--;
                            if (count != 0)
                            {
                                sw.WriteLine(" {0}  {1} ", ptItem.LineWidth, count);
                                for (j = 0; j < count; j++)
                                {
                                    sw.WriteLine(" {0}  {1}  0 ", Map_point[j].X, Map_point[j].Y);
                                }
                            }

                            // Items with no label points, and NO_DATA items, write "NoLabel 0".
                            // The others write the label text and count, followed by their label
                            // points.
                            if (ptItem.StrptNum == 0)
                            {
                                sw.WriteLine("NoLabel 0");
                            }
                            else
                            {

                                if (ptItem.FValue == NO_DATA)
                                {
                                    sw.WriteLine("NoLabel 0");
                                }
                                else
                                {
                                    sw.WriteLine(" {0}  {1} ", ptItem.StrLabel, ptItem.StrptNum);

                                    for (j = 0; j < ptItem.StrptNum; j++)
                                    {
                                        CaptionPoint = (PointF[])ptItem.strdata;
                                        sw.WriteLine(" {0}  {1}  0 ", CaptionPoint[j].X, CaptionPoint[j].Y);
                                    }
                                }
                            }
                           
                        }
                    }
                    return;
                }
            }
            else if (state == 2)
            {
                // For every station, the highest non-NO_DATA value among the item polygons that
                // contain it is written. Stations and polygons are both projected with map.ScrTY
                // before the inside test.
                sw.WriteLine("STATION_SITUATION ");
                // Station values start at 0 and only a larger value replaces them. A station
                // outside every polygon, or inside only polygons with negative values, writes 0.
                valueTmp = new float[GlobalRes.pingfenStaNum];
                float x;
                bool ss;
                PointF[] testP = new PointF[GlobalRes.pingfenStaNum];
                
                for (i = 0; i < GlobalRes.pingfenStaNum; i++)
                {
                    map.ScrTY(GlobalRes.pingfenStaLon[i],GlobalRes.pingfenStaLat[i],ref x1,ref y1);
                    testP[i].X = x1;
                    testP[i].Y = y1;
                }
                for (int ii = 0; ii < items.Count; ii++)
                {
                    PointF[] testP2 =
                    (PointF[])((ContourLine)items[ii]).data;
                    int maxI = testP2.Length;
                    if (testP2[maxI - 1].IsEmpty)
                        maxI--;
                    PointF[] testP3 = new PointF[maxI];
                    for (int jj = 0; jj < maxI; jj++)
                    {
                        map.ScrTY(testP2[jj].X, testP2[jj].Y, ref x1, ref y1);
                        testP3[jj].X = x1;
                        testP3[jj].Y = y1;
                    }
                    for (i = 0; i < GlobalRes.pingfenStaNum; i++)
                    {
                        ss = GlobalRes.ptInRegion(testP[i].X, testP[i].Y, maxI, testP3);
                        if (ss)
                        {
                            x = ((ContourLine)items[ii]).FValue;
                            if (x != NO_DATA)
                            {
                                if (valueTmp[i] < x)
                                    valueTmp[i] = x;
                            }
                        }

                    }

                }

                for (i = 0; i < GlobalRes.pingfenStaNum; i++)
                {
                    sw.WriteLine(" {0}  {1}  ", GlobalRes.pingfenStaID[i], valueTmp[i]);
                }
            }
        }



        /// <summary>
        /// Picks the file in the directory of fullPathFile (the part before its last backslash)
        /// whose name-derived time is closest to specialTime, in absolute minutes, and outputs that
        /// difference. Files are sorted by name first.
        /// </summary>
        public override string getFilenameByTimeInterval(string fullPathFile, int prevOrNext, DateTime specialTime, out double realInterval)
        {
            string path3 = fullPathFile;
            path3 = path3.Substring(0, path3.LastIndexOf('\\'));
            string[] fileList = Directory.GetFiles(path3, "*.*");
            Array.Sort(fileList);
            DateTime maxDt = new DateTime(1, 1, 1, 0, 0, 0);
            DateTime tmpDt;
            TimeSpan diff;
            string minFilename = "--";
            int id = 0;
            diff = TimeSpan.MaxValue;
            double t = diff.TotalMinutes;
            DateTime thefileDT=new DateTime();
            int fileType1;
            for (int i = 0; i < fileList.Length; i++)
            {
                tmpDt = getDateTimeFromFilename(fileList[i],out thefileDT,out fileType1);
                // A file whose parsed time equals DateTime(1,1,1) ends the search at once,
                // returning the best file so far ("--" if none was found yet) together with its
                // difference.
                if (tmpDt == maxDt)
                {
                    realInterval = t;
                    return minFilename;
                }
                diff = (tmpDt - specialTime);
                double t2 = diff.TotalMinutes;
                if (t2 < 0)
                    t2 = -t2;
                // t starts at TimeSpan.MaxValue in minutes, so the first file that parses always
                // becomes the candidate. Only a strictly smaller difference replaces it, so ties
                // keep the earlier name. An empty directory makes the final fileList[id] access
                // throw.
                if (t > t2)
                {
                    t = t2;
                    id = i;
                    minFilename = fileList[i];
                }
            }
            realInterval = t;
            return fileList[id];
        }


        /// <summary>
        /// With End held, every grid node within lonInterval/6 of the cursor, measured in grid
        /// coordinates, rises by 1% of ana_interval. Escape lowers them by the same step. The lines
        /// are then reanalysed and the key state is cleared. Example: lonInterval 0.5 gives a
        /// radius near 0.083, and an ana_interval of 4 gives a step of 0.04.
        /// </summary>
        public override void ProcessMouseDown(int mouseId, int statusId, int KEYStatus, int x, int y)
        {
            if (GlobalRes.currentKeyDown == (int)Keys.End)
            {
                float x2=map.currentX;
                float y2=map.currentY;
                float x3,y3;
                double d;
                for (int i = 0; i < ContourPlat.isize; i++)
                {
                    for (int j = 0; j < ContourPlat.jsize; j++)
                    {
                        x3 = ContourPlat.slon + i * ContourPlat.lonInterval;
                        y3 = ContourPlat.slat + j * ContourPlat.latInterval;
                        d = Math.Sqrt((x2 - x3) * (x2 - x3) + (y2 - y3) * (y2 - y3));
                        if (d < ContourPlat.lonInterval / 6.0f)
                        {
                            ContourPlat.grid[i, j] = ContourPlat.grid[i, j] + ContourPlat.ana_interval*0.01f;
                        }
                    }
                }
               
                reAnalysisLine();
                GlobalRes.currentKeyDown = -1;
            }
            if (GlobalRes.currentKeyDown == (int)Keys.Escape)
            {
                float x2 = map.currentX;
                float y2 = map.currentY;
                float x3, y3;
                double d;

                
                for (int i = 0; i < ContourPlat.isize; i++)
                {
                    for (int j = 0; j < ContourPlat.jsize; j++)
                    {
                        x3 = ContourPlat.slon + i * ContourPlat.lonInterval;
                        y3 = ContourPlat.slat + j * ContourPlat.latInterval;
                        d = Math.Sqrt((x2 - x3) * (x2 - x3) + (y2 - y3) * (y2 - y3));
                        if (d < ContourPlat.lonInterval / 6.0f)
                        {
                            ContourPlat.grid[i, j] = ContourPlat.grid[i, j] - ContourPlat.ana_interval * 0.01f;
                        }
                    }
                }
                reAnalysisLine();
                GlobalRes.currentKeyDown = -1;
            }
            // Shown on every mouse down, whichever key is held.
            MessageBox.Show("显示空间剖面--0");
        }

    }
}
