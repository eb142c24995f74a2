/*
 * Code-behind for the tympanometry view; it only loads the control's XAML.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry
{
    using System.Windows.Controls;

    public partial class TympanometryView : UserControl
    {
        public TympanometryView()
        {
            InitializeComponent();
        }
    }
}
