/*
 * Code-behind of the new-tests option view, which only loads its XAML content.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    using System.Windows.Controls;

    public partial class PatientNewTestsOptionView : UserControl
    {
        public PatientNewTestsOptionView()
        {
            InitializeComponent();
        }
    }
}
