/*
 * Code-behind of the reflex view, which only loads its XAML content.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Reflex
{
    using System.Windows.Controls;

    public partial class ReflexView : UserControl
    {
        public ReflexView()
        {
            InitializeComponent();
        }
    }
}
