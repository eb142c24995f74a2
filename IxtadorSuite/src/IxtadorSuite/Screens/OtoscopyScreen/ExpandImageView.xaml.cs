/*
 * Code-behind for the expanded-image view; it only loads its XAML.
 */
namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
    using System.Windows.Controls;

    public partial class ExpandImageView : UserControl
    {
        public ExpandImageView()
        {
            InitializeComponent();
        }
    }
}
