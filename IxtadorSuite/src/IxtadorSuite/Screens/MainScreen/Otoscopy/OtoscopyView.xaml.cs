/*
 * Code-behind of the otoscopy view, which only loads its XAML content.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Otoscopy
{
    using System.Windows.Controls;

    public partial class OtoscopyView : UserControl
    {
        public OtoscopyView()
        {
            InitializeComponent();
        }
    }
}
