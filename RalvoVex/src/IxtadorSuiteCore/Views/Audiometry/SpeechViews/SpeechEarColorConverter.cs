namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;

[ValueConversion(typeof(Ear), typeof(SolidColorBrush))]
public class SpeechEarColorConverter : IMultiValueConverter
{
    /// <summary>
    /// An ear is converted to a SolidColorBrush; a sound field result is always shown in black.
    /// </summary>
    /// <returns>
    /// All the color based on the ear.
    /// </returns>
    /// <param name="values">The value produced by the binding source.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // The bindings supply two values: the ear, then the sound-field flag. The flag must be a
        // boxed bool, or the cast throws.
        Ear value = values[0] as Ear;
        // Sound field is tested first, so it overrides any ear colour.
        if ((bool)values[1]) // IsSoundField
        {
            return Brushes.Black;
        }

        // Only Left is blue. Every other value is red, including Both and a null or non-Ear value.
        if (!Ear.Left.Equals(value))
        {
            return Brushes.Red;
        }

        return Brushes.Blue;
    }

    /// <summary>
    /// Not implemented because this is only used for one-way binding.
    /// </summary>
    /// <returns>
    /// throws <see cref="System.NotImplementedException"/> wherever called.
    /// </returns>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
