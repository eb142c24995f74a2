/*
 * Code-behind for a WPF user control whose constructor loads the layout from its paired XAML
 * markup.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
    /// <summary>
    /// Interaction logic for TestInformationView.xaml
    /// </summary>
    public partial class TestInformationView : UserControl
    {
        public TestInformationView()
        {
            // Builds the elements declared in XAML; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
