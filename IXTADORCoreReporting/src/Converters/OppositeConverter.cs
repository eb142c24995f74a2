/*
 * Binding converter that negates bool values on their way to the binding target, while values
 * coming back from the target are returned without any change.
 */
namespace ValbeLia.IxtadorCoreReporting.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class OppositeConverter : IValueConverter
    {
        /// <summary>
        /// A null source value is not a bool, so it reaches the target as null rather than as true
        /// or false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverts bools and passes any other value through unchanged.
            return value is bool boolValue ? !boolValue : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
