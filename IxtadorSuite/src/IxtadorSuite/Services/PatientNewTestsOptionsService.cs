/*
 * Shows a modal options dialog for new patient tests and keeps the view model's chosen Result on
 * the service, so callers read Result after ShowDialog returns.
 */
using System.Windows;

using ValbeLia.IxtadorSuite.Screens.MainScreen;
using ValbeLia.IxtadorCore.Framework;
using IxtadorResources = ValbeLia.IxtadorSuite.Properties.Resources;

namespace ValbeLia.IxtadorSuite.Services
{
    class PatientNewTestsOptionsService : IxtadorCore.Services.IDialogService
    {
        public PatientNewTestsOptionViewModel.PatientNewTestOptions Result { get; private set; }

        public bool ShowDialog()
        {
            using (var viewModel = new PatientNewTestsOptionViewModel())
            {
                var dialogWindow = WindowBuilder.CreateWindow(
                    IxtadorResources.PatientIdsTitle,
                    new PatientNewTestsOptionView(),
                    viewModel,
                    null, "pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
                dialogWindow.Width = 550;
                dialogWindow.SizeToContent = SizeToContent.Height;
                dialogWindow.ResizeMode = ResizeMode.NoResize;

                var result = dialogWindow.ShowDialog();
                // Result is copied before the using block disposes the view model, and it is
                // copied whether or not the dialog was confirmed, so a cancelled dialog still
                // overwrites it.
                Result = viewModel.Result;

                return result.HasValue && result.Value;
            }
        }
    }
}
