using Ixtador.Audiogram.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixtador.Audiogram.Converters
{
    /// <summary>
    /// Converts the annotation type, with a orientation specified by the <see cref="AudiogramGridLineAxis"/>, to
    /// an automation friendly id string.
    /// </summary>
    /// <remarks>
    /// For tick annotations the axis name is used as prefix, producing an id such as LeftTickMinus50.
    /// For other annotations the <see cref="AudiogramGridLineAxis.Left"/> and <see cref="AudiogramGridLineAxis.Right"/> enum values produce a Vertical prefix
    /// and the <see cref="AudiogramGridLineAxis.Bottom"/> and <see cref="AudiogramGridLineAxis.Top"/> enum values a Horizontal prefix.
    /// </remarks>
    [ValueConversion(typeof(double), typeof(string))]
    public class AudiogramAnnotationToAutomationIdConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the type of the annotation.
        /// </summary>
        /// <value>
        /// The type of the annotation.
        /// </value>
        public AudiogramAnnotationType AnnotationType { get; set; }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value to produce the converted id from.</param>
        /// <param name="targetType">The type of the target property, as a type reference (<see cref="T:System.Type" /> for Visual Basic).</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null value or parameter throws rather than returning null, so the binding must
            // always supply both.
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            if (!(value is double))
            {
                throw new ArgumentException(@"Expected double value", nameof(value));
            }

            if (!(parameter is AudiogramGridLineAxis))
            {
                throw new ArgumentException(@"Expected AudiogramGridLineAxis parameter", nameof(parameter));
            }

            var actualValue = (double)value;
            var axis = (AudiogramGridLineAxis)parameter;
            // A negative value is spelled out, for example -50 gives "Minus50", because a hyphen
            // is awkward in an automation id. Non-negative values use the invariant culture so the
            // id does not vary with locale.
            string valueString = actualValue < 0 ? @"Minus" + Math.Abs(actualValue) : actualValue.ToString(CultureInfo.InvariantCulture);

            var annotationType = AnnotationType.ToString();
            // For example, a Tick on the Left axis with value -50 gives LeftTickMinus50, and a
            // non-tick on Bottom with 1000 gives Horizontal plus the type name plus 1000.
            return GetAnnotationOrientationString(axis) + annotationType + valueString;
        }

        private string GetAnnotationOrientationString(AudiogramGridLineAxis axis)
        {
            // Tick ids keep the exact axis name so the left and right ticks at the same value stay
            // distinct.
            if (AnnotationType == AudiogramAnnotationType.Tick)
            {
                return axis.ToString();
            }

            switch (axis)
            {
                case AudiogramGridLineAxis.Left:
                case AudiogramGridLineAxis.Right:
                    return "Vertical";

                case AudiogramGridLineAxis.Bottom:
                case AudiogramGridLineAxis.Top:
                // Any unrecognised axis is treated as horizontal.
                default:
                    return "Horizontal";
            }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
