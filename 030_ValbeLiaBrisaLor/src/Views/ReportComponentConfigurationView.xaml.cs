using System.Windows.Controls;

namespace ValbeLia.BrisaLor.Views
{
    public partial class ReportComponentConfigurationView : UserControl
    {
        public ReportComponentConfigurationView()
        {
            InitializeComponent();
        }
    }
}
