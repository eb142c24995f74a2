/*
 * Shows the modal patient selection window, and the static Collapse and Expand switch it between a
 * 390-wide selection layout and a 1088-wide layout. The view model and window live in static
 * fields, so Collapse and Expand act on the most recent dialog and need ShowDialog to have run
 * first.
 */
using System.Windows;

using IxtadorResources = ValbeLia.IxtadorSuite.Properties.Resources;

using ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuite.Services
{
    class PatientSelectionService : IxtadorSuiteCore.Services.IPatientSelectionService, IDialogService
    {
        static PatientSelectionViewModel viewModel;
        static Window window;

        public bool ForceSelectMode { get; set; }

        const int CollapsedWidth = 390;
        const int ExpandedWidth = 1088;

        public bool ShowDialog()
        {
            // The static view model outlives each dialog, so the previous call's instance is
            // disposed here before being replaced.
            viewModel?.Dispose();
            viewModel = new PatientSelectionViewModel { PatientEditService = new PatientEditService(), SelectOnlyMode = ForceSelectMode };
            // ForceSelectMode can only turn selection mode on; when it is false, the view model's
            // own value is kept.
            viewModel.IsPatientSelection = ForceSelectMode || viewModel.IsPatientSelection;

            window = WindowBuilder.CreateWindow(IxtadorResources.PatientSelectionPhrase, new PatientSelectionView(), viewModel, resourcePath:"pack://application:,,,/IXTADORCore;component/Resources/IXTADOR_Icon_16x16.png");
            window.ResizeMode = ResizeMode.NoResize;
            window.Height = 520;
            window.Width = viewModel.IsPatientSelection ? CollapsedWidth : ExpandedWidth;
            var result = window.ShowDialog();
            return result.HasValue && result.Value;
        }

        public static void Collapse()
        {
            viewModel.IsPatientSelection = true;
            window.Width = CollapsedWidth;
        }

        public static void Expand()
        {
            viewModel.IsPatientSelection = false;
            window.Width = ExpandedWidth;
        }

    }
}
