/*
 * Four dialog services that each open a modal configuration window for a view model built on the
 * shared audiometry configuration instance, dispose that view model once the window closes, and
 * return true only for a true dialog result. Each window's width limits and resize mode are
 * applied after WindowBuilder.FitWindowToScreen. The counsel dialog also requires its view model's
 * CompletionStatus to be true.
 */
using System.Windows;

using IxtadorResources = ValbeLia.IxtadorSuite.Properties.Resources;

using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen;
using ValbeLia.IxtadorSuite.ConfigurationScreen;

namespace ValbeLia.IxtadorSuite.Services
{
    /// <summary>
    /// Phonemes overlay options dialog; unlike the others it sets a minimum width of 750 rather
    /// than a maximum, and is not resizable.
    /// </summary>
    public class PhonemesOverlayConfigurationService : IDialogService
    {
        public bool ShowDialog()
        {
            using (PhonemesOverlayConfigurationViewModel viewModel = new(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.AudiometryConfiguration))
            {
                var dialogWindow = WindowBuilder.CreateWindow(IxtadorResources.OverlayOptionsPhrase,
                    new PhonemesOverlayConfigurationView(), viewModel,
                    resourcePath: "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                WindowBuilder.FitWindowToScreen(dialogWindow);
                dialogWindow.ResizeMode = ResizeMode.NoResize;
                dialogWindow.MinWidth = 750;
                var result = dialogWindow.ShowDialog();

                // A window closed without a DialogResult yields null, which counts as false here.
                return (result.HasValue && result.Value);
            }
        }
    }

    /// <summary>
    /// Speech banana overlay options dialog, capped at 610 wide; it does not set ResizeMode, so the
    /// window keeps the mode it was created with.
    /// </summary>
    public class SpeechBananaOverlayConfigurationService : IDialogService
    {
        public bool ShowDialog()
        {
            using (SpeechBananaOverlayConfigurationViewModel viewModel = new(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.AudiometryConfiguration))
            {
                var dialogWindow = WindowBuilder.CreateWindow(IxtadorResources.SpeechBananaOverlayOptionsPhrase,
                    new SpeechBananaOverlayConfigurationView(), viewModel,
                    resourcePath: "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                WindowBuilder.FitWindowToScreen(dialogWindow);
                dialogWindow.MaxWidth = 610;
                var result = dialogWindow.ShowDialog();

                return (result.HasValue && result.Value);
            }
        }

    }
    /// <summary>
    /// Counsel configuration dialog, titled with the same overlay options phrase as the hearing
    /// loss dialog.
    /// </summary>
    public class CounselConfigurationDialogService : IDialogService
    {
        public bool ShowDialog()
        {
            using (var viewModel = new Screens.MainScreen.Audiometry.CounselConfigurationViewModel(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.AudiometryConfiguration))
            {
                var dialogWindow = WindowBuilder.CreateWindow(
                    IxtadorResources.OverlayOptionsPhrase,
                    new Screens.MainScreen.Audiometry.CounselConfigurationView(),
                    viewModel,
                    resourcePath: "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                WindowBuilder.FitWindowToScreen(dialogWindow);

                var result = dialogWindow.ShowDialog();
                // Both must hold: the window returned true and the view model's CompletionStatus
                // is true; a null CompletionStatus counts as false, as does a null dialog result.
                return (result.HasValue && result.Value)
                    && (viewModel.CompletionStatus.HasValue && viewModel.CompletionStatus.Value);
            }
        }
        }

    /// <summary>
    /// Hearing loss overlay options dialog, capped at 475 wide and not resizable.
    /// </summary>
    public class HearingLossOverlayConfigurationService : IDialogService
    {
        public bool ShowDialog()
        {
            using (HearingLossOverlayConfigurationViewModel viewModel = new(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.AudiometryConfiguration))
            {
                var dialogWindow = WindowBuilder.CreateWindow(IxtadorResources.OverlayOptionsPhrase,
                    new HearingLossOverlayConfigurationView(), viewModel,
                    resourcePath: "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                WindowBuilder.FitWindowToScreen(dialogWindow);
                dialogWindow.MaxWidth = 475;
                dialogWindow.ResizeMode = ResizeMode.NoResize;

                var result = dialogWindow.ShowDialog();
                return (result.HasValue && result.Value);
            }
        }
    }
}
