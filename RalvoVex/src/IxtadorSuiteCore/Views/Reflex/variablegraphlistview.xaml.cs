/*
 * WPF user control whose content is defined in its paired XAML markup.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    /// <summary>
    /// VariableGraphListView
    /// </summary>
    public partial class VariableGraphListView : System.Windows.Controls.UserControl
    {
        public VariableGraphListView()
        {
            // Loads the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
