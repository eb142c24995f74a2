/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
    public partial class PatientInformationView : UserControl
    {
        public PatientInformationView()
        {
            InitializeComponent();
        }
    }
}
