/*
 * Picks a WPF style for a test status: Refer gets ReferStatusStyle, while any other value,
 * including null or a non-TestStatus object, gets PassStatusRStyle; conversion back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ValbeLia.IxtadorOAEScreener.Model;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    public class TestStatusToStyleConverter : IValueConverter
    {
        public Style ReferStatusStyle { get; set; }

        public Style PassStatusRStyle { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Equals(value as TestStatus, TestStatus.Refer))
            {
                return ReferStatusStyle;
            }

            return PassStatusRStyle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
