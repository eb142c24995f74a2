/*
 * Code-behind for the Flex device selection view, built entirely from its XAML.
 */
namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    using System.Windows.Controls;

    public partial class SelectFlexDeviceView : UserControl
    {
        public SelectFlexDeviceView()
        {
            InitializeComponent();
        }
    }
}
