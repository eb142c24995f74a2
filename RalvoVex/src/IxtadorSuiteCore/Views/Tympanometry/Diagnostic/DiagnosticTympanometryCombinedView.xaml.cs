/*
 * WPF code-behind for a user control whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;
namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Diagnostic
{
    public partial class DiagnosticTympanometryCombinedView : UserControl
    {
        public DiagnosticTympanometryCombinedView()
        {
            // Builds the control from its XAML; without this call it renders empty.
            InitializeComponent();
        }
    }
}
