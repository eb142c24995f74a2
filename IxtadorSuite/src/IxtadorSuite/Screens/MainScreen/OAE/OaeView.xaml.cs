/*
 * Code-behind of the OAE view, which only loads its XAML content.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.OAE
{
    using System.Windows.Controls;

    public partial class OaeView : UserControl
    {
        public OaeView()
        {
            InitializeComponent();
        }
    }
}
