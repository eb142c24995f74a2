namespace ValbeLia.IxtadorSuiteCore.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.Model;

    /// <summary>
    /// An ear is converted to the brush of its chart line: the left ear is blue, any other value red.
    /// </summary>
    [ValueConversion(typeof(Ear), typeof(SolidColorBrush))]
    public class EarColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, Ear.Left) ? Brushes.Blue : Brushes.Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The brush of a contralateral reflex line, whose colour is that of the stimulated ear. The value is
    /// the test's ear and the parameter its ContralateralEarSide: when the ear is the probe ear (the
    /// default), the stimulated ear is the other one.
    /// </summary>
    [ValueConversion(typeof(Ear), typeof(SolidColorBrush))]
    public class EarColorContralateralConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stimulusEar = value;
            if (!Equals(parameter, ContralateralEarSide.Stimulus))
            {
                stimulusEar = Equals(value, Ear.Left) ? Ear.Right : Equals(value, Ear.Right) ? Ear.Left : value;
            }

            return new EarColorConverter().Convert(stimulusEar, targetType, null, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
