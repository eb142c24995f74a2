using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand
{
    /// <summary>
    /// The absorbance (or reflectance) chart of a WideBandAbsorbanceChartViewModel.
    /// </summary>
    public partial class WideBandAbsorbanceChartView : UserControl
    {
        public WideBandAbsorbanceChartView()
        {
            InitializeComponent();
        }
    }
}
