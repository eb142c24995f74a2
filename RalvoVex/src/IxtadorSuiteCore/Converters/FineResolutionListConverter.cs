using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;

namespace ValbeLia.IxtadorSuiteCore.Converters
{
    /// <summary>
    /// Shows a fine-resolution list from StartingItem on, so that a report can spread one list
    /// over several tables; DisplayedItems tells how many points the last conversion showed.
    /// One-way only.
    /// </summary>
    [ValueConversion(typeof(List<FineResolutionDataPoint>), typeof(List<FineResolutionDataPoint>))]
    public class FineResolutionListConverter : IValueConverter
    {
        public int StartingItem { get; set; }

        public int DisplayedItems { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var shown = (value as IEnumerable<FineResolutionDataPoint>)?.Skip(StartingItem).ToList() ?? new List<FineResolutionDataPoint>();
            DisplayedItems = shown.Count;
            return shown;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
