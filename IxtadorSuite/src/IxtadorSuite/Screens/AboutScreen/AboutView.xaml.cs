/*
 * WPF user control whose code only loads its markup-defined layout when constructed.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.AboutScreen
{
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
