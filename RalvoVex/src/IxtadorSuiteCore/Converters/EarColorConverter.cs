using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Converters
{
    /// <summary>
    /// An ear gives the chart brush of that ear: RightEarBrush for the right ear,
    /// LeftEarChartLineBrush for the left, black for anything else. One-way only.
    /// </summary>
    [ValueConversion(typeof(Ear), typeof(Brush))]
    public class EarColorConverter : IValueConverter
    {
        public const string RightEarBrushKey = "RightEarBrush";
        public const string LeftEarBrushKey = "LeftEarChartLineBrush";

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetEarBrush(value as Ear);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static Brush GetEarBrush(Ear ear)
        {
            string key = Equals(ear, Ear.Right) ? RightEarBrushKey : Equals(ear, Ear.Left) ? LeftEarBrushKey : null;
            return (key == null ? null : Application.Current?.TryFindResource(key) as Brush) ?? Brushes.Black;
        }
    }
}
