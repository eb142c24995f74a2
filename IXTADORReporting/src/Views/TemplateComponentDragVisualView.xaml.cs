using System.Windows.Controls;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// The drag visual of a component type; TemplateComponentsFactory puts the component's visual
    /// into ComponentContent.
    /// </summary>
    public partial class TemplateComponentDragVisualView : UserControl
    {
        public TemplateComponentDragVisualView()
        {
            InitializeComponent();
        }
    }
}
