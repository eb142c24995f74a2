/*
 * WPF code-behind that only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.ExportImport
{
    /// <summary>
    /// Interaction logic for TemplateImportView.xaml
    /// </summary>
    public partial class TemplateImportView : UserControl
    {
        public TemplateImportView()
        {
            // Without this call, the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
