using System.Windows;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// The template editor window; its data context is a <see cref="TemplateEditorViewModel"/>.
    /// </summary>
    public partial class TemplateEditorWindow : Window
    {
        public TemplateEditorWindow()
        {
            InitializeComponent();
        }
    }
}
