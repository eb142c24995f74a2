using System.Windows.Controls;

namespace ValbeLia.BrisaLor.Views
{
    public partial class TemplateComponentDragVisualView : UserControl
    {
        public TemplateComponentDragVisualView()
        {
            InitializeComponent();
        }
    }
}
