/*
 * Code-behind for a WPF user control whose content is defined in the paired XAML and loaded on
 * construction.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Color = System.Windows.Media.Color;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    /// <summary>
    /// Interaction logic for Value Chart
    /// </summary>
    public partial class ValueChartView : UserControl
    {
        public ValueChartView()
        {
            // Builds the elements from the XAML, so named elements are null until this call
            // returns.
            InitializeComponent();
        }
    }
}
