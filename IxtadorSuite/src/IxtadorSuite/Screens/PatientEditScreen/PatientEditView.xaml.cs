/*
 * Code-behind for the patient edit view; it only loads its XAML.
 */
namespace ValbeLia.IxtadorSuite.Screens.PatientEditScreen
{
    using System.Windows.Controls;

    public partial class PatientEditView : UserControl
    {
        public PatientEditView()
        {
            InitializeComponent();
        }
    }
}
