/*
 * WPF user control whose layout is loaded from its XAML markup.
 */
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Screens.MainScreen.Reflex
{
    public partial class ReflexGrowthView : UserControl
    {
        public ReflexGrowthView()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
