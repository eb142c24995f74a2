/*
 * Code-behind for the hearing-loss overlay configuration view; the constructor only loads its XAML
 * content.
 */
namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class HearingLossOverlayConfigurationView : UserControl
    {
        public HearingLossOverlayConfigurationView()
        {
            InitializeComponent();
        }
    }
}
