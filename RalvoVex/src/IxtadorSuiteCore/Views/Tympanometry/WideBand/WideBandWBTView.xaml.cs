/*
 * WPF user control with no code beyond loading its paired XAML definition.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand
{
    /// <summary>
    /// Логика взаимодействия для WideBandWBTView.xaml
    /// </summary>
    public partial class WideBandWBTView : UserControl
    {
        public WideBandWBTView()
        {
            // Must run in the constructor, or the control would display nothing.
            InitializeComponent();
        }
    }
}
