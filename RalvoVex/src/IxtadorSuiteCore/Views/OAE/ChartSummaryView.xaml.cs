using Telerik.Windows.Controls.ChartView;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
  /// <summary>
  /// Interaction logic for ChartSummaryView.xaml
  /// </summary>
  public partial class ChartSummaryView
  {

    public ChartSummaryView()
    {
      // Loads the XAML content, currently just an empty Grid.
      InitializeComponent();
    }

  }
}
