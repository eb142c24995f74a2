using System.Windows.Controls;

namespace ValbeLia.BrisaLor.Views
{
    public partial class TemplateConfigurationView : UserControl
    {
        public TemplateConfigurationView()
        {
            InitializeComponent();
        }
    }
}
