using System;
using System.Globalization;
using System.Windows.Data;

namespace ValbeLia.IxtadorSuiteCore.Converters
{
    /// <summary>
    /// The width of the audiogram grid: true (the full frequency range) gives the wider full grid,
    /// anything else the standard one. One-way only.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(double))]
    public class StandardFullHzGridWidthConverter : IValueConverter
    {
        public const double StandardWidth = 500;
        public const double FullWidth = 700;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, true) ? FullWidth : StandardWidth;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
