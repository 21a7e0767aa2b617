/*
 * Holds the display settings for one isoline layer and exposes them as Chinese-named properties,
 * grouped by Category, for editing in a property grid. The constructor finds the module directory
 * through GlobalRes.DeployModual and loads colour scheme names from M3_Color.xml into
 * ListData.colorSchemeKind, which colorScheNameConverter later offers as choices. It then reads
 * the INI section "设置" for the font, line width, fill and line flags, palette and undefined-value
 * filling. Line colours come from a static palette and a static table of claimed slots that all
 * instances share. getColor claims the first free slot in the row picked by layerInGroup and
 * recycles the row once every slot is taken, and releaseColor frees the claimed slot again.
 */
namespace renvofen.micaps3
{
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.IO;

    public class C_Isoline_Property : C_ChartBase_Property
    {
        string[] colorSchemeNames;

        /// <summary>
        /// Static, so it holds the last slot index handed out by getColor on any instance.
        /// </summary>
        static int currentColor;
        /// <summary>
        /// Slot this instance claimed in its last getColor call, which releaseColor later frees.
        /// </summary>
        int colorOrder;

        /// <summary>
        /// Starts at 6, then the constructor replaces it with 线条颜色数 from the INI; it bounds how
        /// many slots getColor and resetColorSelect scan.
        /// </summary>
        int colorNum = 6;
        bool displayLine;
        /// <summary>
        /// Row of colorSelect used for claiming colours; it is 0 until a caller sets it, so the
        /// constructor's getColor claims from row 0.
        /// </summary>
        public int layerInGroup;
        int smoothPoint = 3;
        bool IsShowLine = true;
        bool IsShowCaption = true;
        string filename;
        Font font;
        bool IsShowColor;
        Color tempColor;
        Color visibleColor;
        Color dewColor;
        string appVersion;
        int level;
        E_ShowColorType ShowColorType;
        ComboBox cb;
        E_ShowColorType ShowLineColorType;


        Color s_LineColor;
        int s_LineWidth;
        float s_LineStartValue;
        float s_LineDDValue;
        string s_LineDDString;
        int s_LineType;
        string s_LineBordeString;
        E_LineType LineType;
        E_LineColorType LineColorType;
        bool IsPlat;
        bool IsBiao;
        Color s_TextColor;
        Font s_font;
        int s_PeiSe;
        int s_ShowType;
        int s_Alpha;
        float s_LineBold;
        bool fillDigit;
        int frictionNum;
        bool largeField;
        bool mesoField;
        bool useUndefineValueFilled;
        float undefineValueFilled;
        bool resetcolor;
        bool dashLowerZero;
        string coarseValueStr;
        string colorSchemeSelect;
        bool IsShowColorFcstLine;
        bool displaySingleValue;
        string singleValueStr;
        string fileDescription;

        /// <summary>
        /// 控制色斑图是否显示剖面图
        /// </summary>
        bool displayTimeHeightProfile;

        /// <summary>
        /// 控制是否显示空间剖面，显示在当前视图上
        /// </summary>
        bool displayTimeHoriProfile;

        /// <summary>
        /// 控制是否显示两点变更预报
        /// </summary>
        bool displayPntChange;

        /// <summary>
        /// 控制是否显示空间剖面，打开窗口进行显示
        /// </summary>
        bool displaySpaceProfile;

        /// <summary>
        /// 控制是否显示时间剖面，显示在当前视图上
        /// </summary>
        bool displayTimeProfile;

        /// <summary>
        /// Static palette shared by every instance; each constructor rewrites the first
        /// min(colorNum, 20) entries from its own INI file.
        /// </summary>
        private static Color[] preColor = new Color[20];
        /// <summary>
        /// Rows are chosen by layerInGroup and columns are colour slots; true marks a slot as
        /// claimed.
        /// </summary>
        private static bool[,] colorSelect = new bool[10, 20];

        /// <summary>
        /// 轮廓线类实例
        /// </summary>
        ContourLine isoline;


        /// <summary>
        /// class constructor
        /// </summary>
        /// <param name="filename"></param>
        public C_Isoline_Property(string filename)
        {
            string micaps = "error";
            string file_colorScheme;

            GlobalRes.DeployModual.TryGetValue("RENVOFEN_MICAPS_DIAMOND14", out micaps);
            // The out parameter is overwritten by TryGetValue, so a missing key gives null, not
            // "error"; both stop here. An early return leaves font, colours and the other fields
            // at their defaults.
            if (micaps == null || micaps == "error")
            {
                return;
            }
            // The scheme names read here also fill the list that colorScheNameConverter shows for
            // 填色方案.
            file_colorScheme = micaps + "\\M3_Color.xml";
            colorSchemeNames = ColorList.GetColorName(file_colorScheme);
            ListData.colorSchemeKind = colorSchemeNames;
            // With no scheme names, colorSchemeSelect stays null.
            if (ListData.colorSchemeKind.Length > 0)
            colorSchemeSelect = ListData.colorSchemeKind[0];
            IniFile IniIso;
            // Here filename is the constructor parameter, not the field, so 文件名 is not set by
            // construction; a null or missing file falls back to isoline.ini.
            if (filename == null)
            {
                IniIso = new IniFile(micaps + "\\isoline.ini");
            }
            else
            {
                if (System.IO.File.Exists(micaps + "\\" + filename))
                {
                    IniIso = new IniFile(micaps + "\\" + filename);
                }
                else
                {
                    IniIso = new IniFile(micaps + "\\isoline.ini");
                }
            }

            font = new Font("宋体", 9.0f, FontStyle.Regular);
            font = (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromString(IniIso.ReadString
                ("设置", "字体字号", ""));
            appVersion = "1.0";
            level = 1;
            // An empty or non-numeric entry makes Convert.ToInt32 throw, and the exception leaves
            // the constructor because nothing here catches it.
            s_LineWidth = Convert.ToInt32(IniIso.ReadString("设置", "线条宽度", ""));
            s_LineDDValue = 4.0f;
            s_TextColor = Color.Black;
            s_Alpha = 255;
            s_PeiSe = 1;
            // 580 is stored as text in coarseValueStr ("580") because 加粗线条 exposes it as a string.
            s_LineBold = 580.0f;
            coarseValueStr = s_LineBold.ToString();
            ShowColorType = E_ShowColorType.红_绿_蓝;
            IsShowColor = Convert.ToBoolean(IniIso.ReadString("设置", "显示填色", ""));
            IsShowLine = Convert.ToBoolean(IniIso.ReadString("设置", "显示线条", ""));
            cb = new ComboBox();
            colorNum = Convert.ToInt32(IniIso.ReadString("设置", "线条颜色数", ""));
            // Keys are 线条颜色0, 线条颜色1 and so on; with colorNum 6 it reads 线条颜色0 to 线条颜色5.
            for (int i = 0; i < colorNum; i++)
            {
                if (i < 20)
                {
                    preColor[i] = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(IniIso.ReadString("设置", "线条颜色" +
                        i.ToString().Trim(), ""));
                }
            }
            // Must run after colorNum and preColor are loaded, since getColor scans colorNum slots
            // and returns a palette entry.
            s_LineColor = getColor();
            string str = IniIso.ReadString("设置", "使用未定义值", "");
            useUndefineValueFilled = Convert.ToBoolean(str);
            undefineValueFilled = Convert.ToSingle(IniIso.ReadString("设置", "未定义值", ""));
            str = IniIso.ReadString("设置", "显示填值", "");
            // Trimmed and compared case-insensitively, so "True " gives true, and an empty or
            // other value gives false without the exception Convert.ToBoolean would raise.
            if (str.Trim().ToLower() == "true") fillDigit = true;
            else fillDigit = false;
            // Convert.ToBoolean throws on an empty or non-boolean entry, so the catch turns that
            // into false.
            try
            {
                IsShowCaption = Convert.ToBoolean(IniIso.ReadString("设置", "显示标注", ""));
            }
            catch
            {
                IsShowCaption = false;
            }
            str = IniIso.ReadString("设置", "线条过渡", "");
            try
            {
                dashLowerZero = Convert.ToBoolean(IniIso.ReadString("设置", "小于0使用虚线", ""));
            }
            catch
            {
                dashLowerZero = false;
            }

        }

        /// <summary>
        /// Clears only the first colorNum slots of the current row; other rows and any later slots
        /// keep their state.
        /// </summary>
        public void resetColorSelect()
        {
            for (int j = 0; j < colorNum; j++)
            {
                colorSelect[layerInGroup, j] = false;
            }

        }

        /// <summary>
        /// For example, with colorNum 3 and slots 0 and 1 taken in this row, it claims slot 2 and
        /// returns preColor[2]; with all three taken it clears the row first and then claims slot
        /// 0.
        /// </summary>
        public Color getColor()
        {
            bool allUsed = true;
            for (int h = 0; h < colorNum; h++)
            {
                if (!colorSelect[layerInGroup, h])
                {
                    allUsed = false;
                }
            }
            if (allUsed)
            {
                resetColorSelect();
            }
            // colorOrder belongs to this instance, so releaseColor frees the slot this instance
            // was handed.
            colorOrder = 0;
            for (int j = 0; j < colorNum; j++)
            {
                if (!colorSelect[layerInGroup, j])
                {
                    colorSelect[layerInGroup, j] = true;
                    currentColor = j;
                    colorOrder = j;
                    return preColor[j];
                }
            }
            // Reached only when colorNum is 0 or less, and then no slot is claimed.
            return preColor[0];
        }

        /// <summary>
        /// Reads layerInGroup at call time, not the row that was in effect when getColor claimed
        /// the slot.
        /// </summary>
        public void releaseColor()
        {
            colorSelect[layerInGroup, colorOrder] = false;
        }

        [Category("填值设置")]
        [Description("填值设置")]
        public bool 是否填值
        {
            get
            {
                return fillDigit;
            }
            set
            {
                fillDigit = value;
            }
        }
        [Category("填值设置")]
        [Description("使用未定义值")]
        public bool 使用未定义值
        {
            get
            {
                return useUndefineValueFilled;
            }
            set
            {
                useUndefineValueFilled = value;
            }
        }
        [Category("填值设置")]
        [Description("未定义值")]
        public float 未定义值
        {
            get
            {
                return undefineValueFilled;
            }
            set
            {
                undefineValueFilled = value;
            }
        }
        [Category("线条设置")]
        public bool 显示线条
        {
            get
            {
                return IsShowLine;
            }
            set
            {
                // Turning lines off also turns captions off, but turning lines back on does not
                // restore them.
                IsShowLine = value;
                if (!value)
                {
                    IsShowCaption = false;
                }
            }
        }

        [Category("线条设置")]
        public Color 线条颜色
        {
            get
            {
                return s_LineColor;
            }
            set
            {
                s_LineColor = value;
            }
        }
        [Category("线条设置")]
        public bool 颜色重设
        {
            get
            {
                return resetcolor;
            }
            set
            {
                // Works as a one-shot trigger: setting true clears the current row's claimed
                // slots, and the getter then reads false again.
                if (value)
                {
                    resetColorSelect();
                }
                resetcolor = false;
            }
        }
        [Category("线条设置")]
        public int 平滑加点
        {
            get
            {
                return smoothPoint;
            }
            set
            {
                smoothPoint = value;
            }
        }
        [Category("线条设置")]
        public int 线条宽度
        {
            get
            {
                return s_LineWidth;
            }
            set
            {
                s_LineWidth = value;
            }
        }
        [Category("线条设置")]
        public E_LineType 线条类型
        {
            get
            {
                return LineType;
            }
            set
            {
                // Choosing a line type clears 小于0虚线, so that option has to be set after the type
                // to take effect.
                LineType = value;
                dashLowerZero = false;
            }
        }
        [Category("线条设置")]
        public bool 小于0虚线
        {
            get
            {
                return dashLowerZero;
            }
            set
            {
                dashLowerZero = value;
            }
        }
        [Category("线条设置")]
        public string 加粗线条
        {
            get
            {
                return coarseValueStr;
            }
            set
            {
                coarseValueStr = value;
            }
        }
        [Category("线条设置")]
        public float 线条间隔值
        {
            get
            {
                return s_LineDDValue;
            }
            set
            {
                s_LineDDValue = value;
            }
        }
        [Category("线条设置")]
        public string 间隔字符串
        {
            get
            {
                return s_LineDDString;
            }
            set
            {
                s_LineDDString = value;
            }
        }
        [Category("标注设置")]
        public bool 是否分段显示标注
        {
            get
            {
                return IsShowCaption;
            }
            set
            {
                IsShowCaption = value;
            }
        }
        [Category("字体设置")]
        public Font 标注字体
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }
        [Category("标注设置")]
        public Color 标注颜色
        {
            get
            {
                return s_TextColor;
            }
            set
            {
                s_TextColor = value;
            }
        }
        [Category("填色设置")]
        public bool 是否显示填色
        {
            get
            {
                return IsShowColor;
            }
            set
            {
                IsShowColor = value;
            }
        }
        /// <summary>
        /// The converter turns this string into a drop-down of the names loaded into
        /// ListData.colorSchemeKind.
        /// </summary>
        [Description("填色方案1")]
        [TypeConverter(typeof(colorScheNameConverter))]
        [Browsable(true)]
        [Category("填色设置")]
        public string 填色方案
        {
            get
            {
                return colorSchemeSelect;
            }
            set
            {
                colorSchemeSelect = value;
            }
        }
        [Category("填色设置")]
        public bool 预报线填色
        {
            get
            {
                return IsShowColorFcstLine;
            }
            set
            {
                IsShowColorFcstLine = value;
            }
        }
        /// <summary>
        /// ReadOnly only stops editing in the grid; code can still assign it through the setter.
        /// </summary>
        [ReadOnly(true)]
        [Category("基本设置")]
        [Description("文件名")]
        public string 文件名
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
            }
        }        
        [Category("单线显示")]
        public bool 指定显示
        {
            get
            {
                return displaySingleValue;
            }
            set
            {
                displaySingleValue = value;
            }
        }
        [Description("指定显示值，可以用空格")]
        [Category("单线显示")]
        public string 指定显示值
        {
            get
            {
                return singleValueStr;
            }
            set
            {
                singleValueStr = value;
            }
        }
        [Category("描述")]
        public string 描述
        {
            get
            {
                return fileDescription;
            }
            set
            {
                fileDescription = value;
            }
        }

    }

}
