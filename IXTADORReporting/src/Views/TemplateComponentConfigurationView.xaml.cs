using System.Windows.Controls;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// The component properties dialog; its data context is a <see cref="TemplateComponentConfigurationViewModel"/>.
    /// </summary>
    public partial class TemplateComponentConfigurationView : UserControl
    {
        public TemplateComponentConfigurationView()
        {
            InitializeComponent();
        }
    }
}
