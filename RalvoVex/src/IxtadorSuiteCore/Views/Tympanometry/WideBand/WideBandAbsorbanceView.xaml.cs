/*
 * WPF user control with no logic of its own; its content comes entirely from the paired XAML.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand
{
    /// <summary>
    /// Логика взаимодействия для WideBandAbsorbanceView.xaml
    /// </summary>
    public partial class WideBandAbsorbanceView : UserControl
    {
        public WideBandAbsorbanceView()
        {
            // Builds the control from its XAML markup; without this call it would render empty.
            InitializeComponent();
        }
    }
}
