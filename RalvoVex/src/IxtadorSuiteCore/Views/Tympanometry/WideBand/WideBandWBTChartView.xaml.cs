using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand
{
    /// <summary>
    /// The wide-band tympanogram (WBT) chart of a WideBandWBTChartViewModel.
    /// </summary>
    public partial class WideBandWBTChartView : UserControl
    {
        public WideBandWBTChartView()
        {
            InitializeComponent();
        }
    }
}
