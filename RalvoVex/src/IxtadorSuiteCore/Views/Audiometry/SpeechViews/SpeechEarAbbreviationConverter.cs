namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

using System;
using System.Globalization;
using System.Windows.Data;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;

[ValueConversion(typeof(Ear), typeof(string))]
public class SpeechEarAbbreviationConverter : IMultiValueConverter
{
    /// <summary>
    /// A sound field is converted to an SF, else based on whether one ear or both are selected.
    /// </summary>
    /// <returns>
    /// The abbreviation for the ear or the sound field.
    /// </returns>
    /// <param name="values">The value produced by the binding source.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // The bindings supply three values in order: ear, conduction type, binaural flag. The flag
        // must be a boxed bool, or the cast throws.
        Ear value = values[0] as Ear;
        ConductionType conductionType = values[1] as ConductionType;
        bool binaural = (bool)values[2];
        // Sound field overrides both the binaural flag and the ear.
        if (Equals(conductionType, ConductionType.SoundField))
        {
            return Properties.Resources.SoundFieldAbbreviation;
        }

        if (!binaural)
        {
            // Any value other than Left is labelled Right, including a null or non-Ear value.
            if (!Ear.Left.Equals(value))
            {
                return Ear.GetInitial(Ear.Right);
            }

            return Ear.GetInitial(Ear.Left);
        }

        // When binaural, the ear value is ignored.
        return Ear.GetInitial(Ear.Both);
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
