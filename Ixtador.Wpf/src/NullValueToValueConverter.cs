using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixtador.Wpf
{
    /// <summary>
    /// Binds null as NullValue and any other value as NotNullValue; there is no way back.
    /// </summary>
    public abstract class NullValueToValueConverter<T> : IValueConverter
    {
        public T NullValue { get; set; }

        public T NotNullValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? NullValue : NotNullValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
