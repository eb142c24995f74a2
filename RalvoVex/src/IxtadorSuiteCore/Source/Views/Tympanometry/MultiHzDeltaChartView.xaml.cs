/*
 * WPF user control whose layout and behavior come from its XAML markup.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry {
    public partial class MultiHzDeltaChartView : UserControl {
        public MultiHzDeltaChartView() {
            // Builds the XAML-defined content; without it the control shows nothing.
            InitializeComponent();
        }
    }
}
