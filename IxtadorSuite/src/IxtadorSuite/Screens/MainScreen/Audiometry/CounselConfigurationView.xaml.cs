/*
 * Code-behind for the counselling configuration view, whose constructor just builds it from XAML.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry
{
    using System.Windows.Controls;

    public partial class CounselConfigurationView : UserControl
    {
        public CounselConfigurationView()
        {
            InitializeComponent();
        }
    }
}
