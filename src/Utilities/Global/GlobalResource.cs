/*
 * Looks up program texts by section and key through one shared ResourceManager over the embedded
 * resource Global.GlobalResource, and exposes the UI culture that callers pass to that lookup.
 */
using System.Globalization;
using System.Resources;

namespace Global
{
    /// <summary>
    /// The texts of the program, from the resource GlobalResource, named "section.key".
    /// </summary>
    public static class GlobalResource
    {
        private static readonly ResourceManager resource_manager = new ResourceManager("Global.GlobalResource", typeof(GlobalResource).Assembly);

        public static string GetResourceValue(CultureInfo culture, string section, string key)
        {
            // The resource name is the section and key joined by a dot, so section "A" and key "B"
            // read entry "A.B"; a name with no entry gives null.
            return resource_manager.GetString(section + "." + key, culture);
        }
    }

    public static class GlobalCulture
    {
        public static CultureInfo CurrentCulture
        {
            get { return CultureInfo.CurrentUICulture; }
        }
    }
}
