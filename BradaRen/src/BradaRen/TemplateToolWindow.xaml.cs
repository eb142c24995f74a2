using System.Windows;

namespace ValbeLia.BradaRen
{
    /// <summary>
    /// Shown while the templates are backed up and reconciled; it holds only its text.
    /// </summary>
    public partial class TemplateToolWindow : Window
    {
        public TemplateToolWindow()
        {
            InitializeComponent();
        }
    }
}
