/*
 * WPF code-behind for a user control; construction only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
    public partial class OaeGraphView : UserControl
    {
        public OaeGraphView()
        {
            InitializeComponent();
        }
    }
}
