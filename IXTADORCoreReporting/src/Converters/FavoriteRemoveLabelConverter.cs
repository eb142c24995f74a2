/*
 * Turns a boolean binding value into a localized label from the project resources: false gives the
 * favorite phrase and true gives the remove phrase.
 */
namespace ValbeLia.IxtadorCoreReporting.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Properties;

    [ValueConversion(typeof(bool), typeof(string))]
    public class FavoriteRemoveLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws on null or a non-bool value, so the binding source must
            // supply a bool.
            return !(bool)value ? Resources.FavoritePhrase : Resources.RemovePhrase;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the label unchanged; no string is mapped back to a bool.
            return value;
        }
    }
}
