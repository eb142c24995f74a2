using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixtador.Wpf
{
    /// <summary>
    /// Binds a bool as one of two values: true gives TrueValue, anything else FalseValue; back,
    /// TrueValue gives true.
    /// </summary>
    public abstract class BoolToValueConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueValue);
        }
    }
}
