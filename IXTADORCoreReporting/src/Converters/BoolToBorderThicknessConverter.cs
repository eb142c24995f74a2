/*
 * Maps a boolean binding value to a border width: true gives 1, and false, null or any non-bool
 * value gives 0.
 */
namespace ValbeLia.IxtadorCoreReporting.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class BoolToBorderThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool boolValue && boolValue ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Passes the incoming value back unchanged instead of turning a width back into a
            // bool.
            return value;
        }
    }
}
