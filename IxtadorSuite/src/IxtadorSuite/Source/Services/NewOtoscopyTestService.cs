/*
 * Opens the same modal otoscopy editor as the edit service, but gives it newly built right-ear and
 * left-ear tests instead of the session's, and reports whether the user confirmed it.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Screens.OtoscopyScreen;
using ValbeLia.IxtadorSuite.Util;
using System.Windows;

namespace ValbeLia.IxtadorSuite.Source.Services
{
    public class NewOtoscopyTestService : OtoscopyTestServiceBase
    {
        public override bool ShowDialog()
        {
            // The new tests are only built here and passed to the view model; this method does not
            // add them to the session.
            var otoscopyRightEar = CreateOtoscopyTest(Ear.Right);
            var otoscopyLeftEar = CreateOtoscopyTest(Ear.Left);

            using (var viewModel = new OtoscopyTestEditMainViewModel(Configuration.Instance.VideoOtoscopeConfiguration, otoscopyRightEar, otoscopyLeftEar))
            {
                var dialog = WindowBuilder.CreateWindow(Resources.OtoscopyTestPhrase, new OtoscopyTestEditMainView(), viewModel, Application.Current.MainWindow, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                dialog.Height = MinimumWindowHeight;
                dialog.Width = MinimumWindowWidth;
                dialog.MinHeight = MinimumWindowHeight;
                dialog.MinWidth = MinimumWindowWidth;
                dialog.ShowInTaskbar = false;
                // A null dialog result and a false one both give false.
                return dialog.ShowDialog() == true;
            }
        }
    }
}
