// The dialog views that the suite's services open and that no file of the first commit holds,
// declared here in their smallest form (an empty control whose data context is the view model the
// service hands it) so the services build. Part two of 031 writes each in XAML and removes it here.
namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen
{
    using System.Windows.Controls;

    public class ConfigurationView : UserControl
    {
    }

    public class HearingLossOverlayConfigurationView : UserControl
    {
    }

    public class PhonemesOverlayConfigurationView : UserControl
    {
    }

    public class SpeechBananaOverlayConfigurationView : UserControl
    {
    }
}

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    using System.Windows.Controls;

    public class SelectFlexDeviceView : UserControl
    {
    }
}

namespace ValbeLia.IxtadorSuite.ConfigurationScreen
{
    using System.Windows.Controls;

    public class ReportFileDetailsView : UserControl
    {
    }
}

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    using System.Windows.Controls;

    public class PatientNewTestsOptionView : UserControl
    {
    }
}

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry
{
    using System.Windows.Controls;

    public class CounselConfigurationView : UserControl
    {
    }
}

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews
{
    using System.Windows.Controls;

    public class SpeechMeasureEditView : UserControl
    {
    }
}

namespace ValbeLia.IxtadorSuite.Screens.PatientEditScreen
{
    using System.Windows.Controls;

    public class PatientEditView : UserControl
    {
    }
}

namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
    using System.Windows.Controls;

    public class ExpandImageView : UserControl
    {
    }

    public class OtoscopySnapshotsListView : UserControl
    {
    }
}
