using System.Windows.Controls;

namespace ValbeLia.BrisaLor.Views
{
    public partial class TemplateComponentConfigurationView : UserControl
    {
        public TemplateComponentConfigurationView()
        {
            InitializeComponent();
        }
    }
}
