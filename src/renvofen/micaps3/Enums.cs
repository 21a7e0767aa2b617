/*
 * Declares option enums whose explicit values count up from zero.
 */
namespace renvofen.micaps3 {

    public enum E_CaptionType {
        标注头尾 = 0,
        中间插点 = 1,
        标准标注 = 2
    }

    public enum E_LineColorType {
        单色 = 0,
        过渡色 = 1
    }

    public enum E_LineShowType {
        线条 = 0,
        色块 = 1
    }

    public enum E_LineType {
        实线 = 0,
        短划线 = 1,
        点线 = 2,
        点划线 = 3,
        双点划线 = 4
    }

    /// <summary>
    /// Each value equals the index of the matching name in ListData.colorSchemeKind.
    /// </summary>
    public enum E_ShowColorType {
        红_绿_蓝 = 0,
        浅蓝_深蓝 = 1,
        红_蓝 = 2,
        Grids颜色 = 3,
        浅红_深红 = 4,
        彩虹1 = 5
    }
}
