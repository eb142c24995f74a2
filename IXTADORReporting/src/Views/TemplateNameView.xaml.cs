using System.Windows.Controls;

namespace ValbeLia.BrisaLor.Views
{
    /// <summary>
    /// Interaction logic for TemplateNameView.xaml
    /// </summary>
    public partial class TemplateNameView : UserControl
    {
        public TemplateNameView()
        {
            // Builds the TextBox declared in the XAML; nameTextBox is null before this runs.
            InitializeComponent();
        }
    }
}
