namespace Utilities.StringFormat
{
    public static class StringFormat
    {
        /// <summary>
        /// Format strings for 0 to 9 decimal places: [n] has n decimals.
        /// </summary>
        public static readonly string[] DecimalPrecisionFormat = { "F0", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9" };

        /// <summary>
        /// The number in s, read in the current culture, or defaultValue when s holds none.
        /// </summary>
        public static double ToDouble(string s, double defaultValue)
        {
            double value;
            return double.TryParse(s, out value) ? value : defaultValue;
        }
    }
}
