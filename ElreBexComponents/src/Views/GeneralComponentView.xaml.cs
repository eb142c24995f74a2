/*
 * Code-behind that only loads the control's XAML content.
 */
using System.Windows.Controls;

namespace ValbeLia.ElreBex.Views
{
    public partial class GeneralComponentView : UserControl
    {
        public GeneralComponentView()
        {
            InitializeComponent();
        }
    }
}
