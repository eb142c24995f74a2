using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Converters
{
    /// <summary>
    /// The brush of a contralateral measurement: the value is the probe ear and the parameter the
    /// ContralateralEarSide the result is shown for. Stimulus gives the brush of the other ear,
    /// anything else that of the probe ear.
    /// </summary>
    [ValueConversion(typeof(Ear), typeof(Brush))]
    public class EarColorContralateralConverter : EarColorConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ear = value as Ear;
            if (Equals(parameter, ContralateralEarSide.Stimulus))
            {
                ear = Equals(ear, Ear.Right) ? Ear.Left : Equals(ear, Ear.Left) ? Ear.Right : ear;
            }

            return GetEarBrush(ear);
        }
    }
}
