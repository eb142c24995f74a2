using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.OAE
{
    /// <summary>
    /// Interaction logic for OaeEarView.xaml
    /// </summary>
    public partial class OaeEarView : UserControl
    {
        public OaeEarView()
        {
            // Loads the XAML; until this runs, the TestListBox field declared there stays null.
            InitializeComponent();
        }
    }
}
