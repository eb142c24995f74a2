/*
 * Code-behind for the configuration screen; its constructor only builds the view from XAML.
 */
namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen
{
    using System.Windows.Controls;

    public partial class ConfigurationView : UserControl
    {
        public ConfigurationView()
        {
            InitializeComponent();
        }
    }
}
