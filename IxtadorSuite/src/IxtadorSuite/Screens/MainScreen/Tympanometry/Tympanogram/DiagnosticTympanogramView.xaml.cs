/*
 * Code-behind of the diagnostic tympanogram view, which only loads its XAML content.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram
{
    using System.Windows.Controls;

    public partial class DiagnosticTympanogramView : UserControl
    {
        public DiagnosticTympanogramView()
        {
            InitializeComponent();
        }
    }
}
