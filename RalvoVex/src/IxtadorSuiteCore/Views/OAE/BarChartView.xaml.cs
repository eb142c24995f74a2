using Telerik.Windows.Controls.ChartView;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
  /// <summary>
  /// Interaction logic for BarChartView.xaml
  /// </summary>
  public partial class BarChartView
  {
    public BarChartView()
    {
      // SnrBarChart, YAxis and XAxis stay null until this loads the XAML.
      InitializeComponent();
    }
  }
}
