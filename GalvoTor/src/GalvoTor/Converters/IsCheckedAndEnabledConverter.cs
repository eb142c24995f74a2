/*
 * Combines two bound booleans into one that is true only when both are true; converting back is
 * refused, so only one-way multi-bindings can use it.
 */
using System;
using System.Windows.Data;

namespace ValbeLia.GalvoTor.Converters
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class IsCheckedAndEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Direct casts need at least two values, both boxed bools; null or unset values throw
            // here.
            var isChecked = (bool)values[0];
            var isEnabled = (bool)values[1];
            return isChecked && isEnabled;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
