using System.Globalization;

namespace ValbeLia.IxtadorCore.Util
{
    /// <summary>
    /// Parses numbers written with the invariant culture, as the stored data and the devices write
    /// them, whatever the culture of the machine.
    /// </summary>
    public static class ParseUtil
    {
        public static bool TryParseDouble(string value, out double result)
        {
            return double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// The parsed value, or zero when the text is no number.
        /// </summary>
        public static double TryParseDouble(string value)
        {
            TryParseDouble(value, out var result);
            return result;
        }

        public static bool TryParseInt(string value, out int result)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        public static bool TryParseInt32(string value, out int result)
        {
            return TryParseInt(value, out result);
        }

        public static bool TryParseDecimal(string value, out decimal result)
        {
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
        }
    }
}
