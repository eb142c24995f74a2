/*
 * Opens a modal otoscopy editor on the current session's existing right-ear and left-ear tests and
 * reports whether the user confirmed it. The view model is disposed once the dialog closes.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Screens.OtoscopyScreen;
using System.Windows;

namespace ValbeLia.IxtadorSuite.Source.Services
{
    public class EditOtoscopyTestService : OtoscopyTestServiceBase
    {
        public override bool ShowDialog()
        {
            var otoscopyRightEar = GetSessionOtoscopyTest(Ear.Right);
            var otoscopyLeftEar = GetSessionOtoscopyTest(Ear.Left);

            using (var viewModel = new OtoscopyTestEditMainViewModel(Configuration.Instance.VideoOtoscopeConfiguration, otoscopyRightEar, otoscopyLeftEar))
            {
                // The window is owned by the main window, starts at the base class minimum size,
                // cannot be made smaller and is kept out of the taskbar.
                var dialog = WindowBuilder.CreateWindow(Resources.OtoscopyTestPhrase, new OtoscopyTestEditMainView(), viewModel, Application.Current.MainWindow, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                dialog.Height = MinimumWindowHeight;
                dialog.Width = MinimumWindowWidth;
                dialog.MinHeight = MinimumWindowHeight;
                dialog.MinWidth = MinimumWindowWidth;
                dialog.ShowInTaskbar = false;
                // ShowDialog returns a nullable bool, so a null result and a false result both
                // give false.
                return dialog.ShowDialog() == true;
            }
        }
    }
}
