using System.Windows.Controls;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// Shows a report component's configuration view model (PropertiesService).
    /// </summary>
    public partial class ReportComponentConfigurationView : UserControl
    {
        public ReportComponentConfigurationView()
        {
            InitializeComponent();
        }
    }
}
