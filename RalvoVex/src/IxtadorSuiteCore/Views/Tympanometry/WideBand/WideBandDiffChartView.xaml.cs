using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand
{
    /// <summary>
    /// The difference chart of a WideBandDiffChartViewModel.
    /// </summary>
    public partial class WideBandDiffChartView : UserControl
    {
        public WideBandDiffChartView()
        {
            InitializeComponent();
        }
    }
}
