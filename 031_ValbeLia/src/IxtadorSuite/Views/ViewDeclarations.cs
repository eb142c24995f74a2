// The dialog views that the suite's services open and that no file of the first commit holds,
// declared here in their smallest form (an empty control whose data context is the view model the
// service hands it) so the services build. Part two of 031 writes each in XAML and removes it here.
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    using System.Windows.Controls;

    public class SpeechMeasureEditView : UserControl
    {
    }
}
