using System.Windows.Controls;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// The template properties dialog; its data context is a <see cref="TemplateConfigurationViewModel"/>.
    /// </summary>
    public partial class TemplateConfigurationView : UserControl
    {
        public TemplateConfigurationView()
        {
            InitializeComponent();
        }
    }
}
