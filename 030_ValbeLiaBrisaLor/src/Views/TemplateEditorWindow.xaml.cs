using System.Windows;

namespace ValbeLia.BrisaLor.Views
{
    public partial class TemplateEditorWindow : Window
    {
        public TemplateEditorWindow()
        {
            InitializeComponent();
        }
    }
}
