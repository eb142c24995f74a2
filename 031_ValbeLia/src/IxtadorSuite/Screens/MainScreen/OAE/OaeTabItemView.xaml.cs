using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.OAE
{

    /// <summary>
    /// Interaction logic for OaeTabItemView.xaml
    /// </summary>
    public partial class OaeTabItemView : UserControl
    {
        public OaeTabItemView()
        {
            // Loads the XAML, which declares no elements, so this control starts with no content.
            InitializeComponent();
        }
    }
}
