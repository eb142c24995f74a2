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
            // Loads the XAML: each ear's test list and the selected test in full.
            InitializeComponent();
        }
    }
}
