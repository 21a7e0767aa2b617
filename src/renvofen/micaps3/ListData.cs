/*
 * Lists color scheme names in E_ShowColorType order, so casting a member to int gives its name's
 * index.
 */
namespace renvofen.micaps3 {
    public static class ListData
    {
        public static string[] colorSchemeKind = new string[] {
            "红_绿_蓝",
            "浅蓝_深蓝",
            "红_蓝",
            "Grids颜色",
            "浅红_深红",
            "彩虹1"
        };
    }
}
