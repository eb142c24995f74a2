/*
 * Code-behind of the multi-Hz main view, which only loads its XAML content.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    using System.Windows.Controls;

    public partial class MainMultiHzView : UserControl
    {
        public MainMultiHzView()
        {
            InitializeComponent();
        }
    }
}
