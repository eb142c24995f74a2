/*
 * WPF user control whose content and layout come wholly from the paired XAML file.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand
{
    /// <summary>
    /// Логика взаимодействия для WideBandUserView.xaml
    /// </summary>
    public partial class WideBandUserView : UserControl
    {
        public WideBandUserView()
        {
            // Loads the XAML markup; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
