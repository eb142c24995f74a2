/*
 * Maps a HearingLossDegree value to a Brush looked up by key in the current WPF application's
 * resources, for use in bindings. Each of the seven known degrees has its own resource key. Any
 * other input gives null, and converting back always gives null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.SyriTra.Converters
{
    public class HearingLossDegreeToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Converts a hearing loss degree to a brush object
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var hearingLossDegree = value as HearingLossDegree;
            // The `as` cast turns null or a value of another type into null. The static Equals
            // compares it against each degree without throwing, so such input falls through every
            // test. FindResource throws if a key is missing from the resources, and `as Brush`
            // gives null if the resource found is not a Brush.
            if (Equals(hearingLossDegree, HearingLossDegree.Normal))
                return Application.Current.FindResource("NormalHearingLossStyle") as Brush;
            if (Equals(hearingLossDegree, HearingLossDegree.Slight))
                return Application.Current.FindResource("SlightHearingLossStyle") as Brush;
            if (Equals(hearingLossDegree, HearingLossDegree.Mild))
                return Application.Current.FindResource("MildHearingLossStyle") as Brush;
            if (Equals(hearingLossDegree, HearingLossDegree.Moderate))
                return Application.Current.FindResource("ModerateHearingLossStyle") as Brush;
            if (Equals(hearingLossDegree, HearingLossDegree.ModeratelySevere))
                return Application.Current.FindResource("ModeratelySevereHearingLossStyle") as Brush;
            if (Equals(hearingLossDegree, HearingLossDegree.Severe))
                return Application.Current.FindResource("SevereHearingLossStyle") as Brush;
            if (Equals(hearingLossDegree, HearingLossDegree.Profound))
                return Application.Current.FindResource("ProfoundHearingLossStyle") as Brush;

            // Reached for null, for a value of another type, and for any degree other than the
            // seven tested above.
            return null;
        }

        /// <summary>
        /// One-way only: whatever value comes back from the view, the result is null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
}
