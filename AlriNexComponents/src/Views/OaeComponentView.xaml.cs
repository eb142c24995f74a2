/*
 * Code-behind whose constructor loads the control's XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ValbeLia.AlriNex.Views
{
    public partial class OaeComponentView : UserControl
    {
        public OaeComponentView()
        {
            InitializeComponent();
        }
    }
}
