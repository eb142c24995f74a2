/*
 * Modal dialog services. Each one builds a view and its view model, wraps them in a window from
 * WindowBuilder, shows it modally and reduces the outcome to a bool. In most of them the view
 * model lives in a using block, so it is disposed once the window closes. ConfigurationService
 * also reads and writes the configuration window's placement in the shared Configuration instance
 * around the dialog. SelectWirelessDeviceService exposes the chosen device through a property
 * instead of the return value alone.
 */
namespace ValbeLia.IxtadorSuite.Services
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using ValbeLia.BluetoothCommunication;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Services;
    using ValbeLia.IxtadorCoreReporting.Interfaces;
    using ValbeLia.IxtadorSuite.Screens.AboutScreen;
    using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen;
    using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device;
    using ValbeLia.IxtadorSuite.Screens.OtoscopyScreen;
    using ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen;
    using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;
    using IxtadorResources = ValbeLia.IxtadorSuite.Properties.Resources;

    /// <summary>
    /// Opens the configuration window where it was last left, and remembers where it is left.
    /// </summary>
    public class ConfigurationService : IDialogService
    {
        /// <summary>
        /// Passed through to each new ConfigurationViewModel.
        /// </summary>
        private readonly IReportManagerPlugin reportManager;

        public ConfigurationService(IReportManagerPlugin reportManager)
        {
            this.reportManager = reportManager;
        }

        public bool ShowDialog()
        {
            // The shared configuration instance, which both supplies and receives the window
            // placement.
            var configuration = Configuration.Instance;
            using (var viewModel = new ConfigurationViewModel(reportManager))
            {
                var window = WindowBuilder.CreateWindow(IxtadorResources.ConfigurationPhrase, new ConfigurationView(), viewModel);
                // A stored width or height of zero or less leaves the placement WindowBuilder
                // chose. Otherwise all four stored values are applied with a manual startup
                // location.
                if (configuration.ConfigurationLastWidth > 0 && configuration.ConfigurationLastHeight > 0)
                {
                    window.WindowStartupLocation = WindowStartupLocation.Manual;
                    window.Top = configuration.ConfigurationLastTop;
                    window.Left = configuration.ConfigurationLastLeft;
                    window.Width = configuration.ConfigurationLastWidth;
                    window.Height = configuration.ConfigurationLastHeight;
                }

                // Blocks until the window closes.
                var result = window.ShowDialog();

                // Saved whatever the dialog result. The casts truncate, so, for example, a Left of
                // 412.7 is stored as 412.
                configuration.ConfigurationLastTop = (int)window.Top;
                configuration.ConfigurationLastLeft = (int)window.Left;
                configuration.ConfigurationLastWidth = (int)window.Width;
                configuration.ConfigurationLastHeight = (int)window.Height;

                // ShowDialog returns a nullable bool, so only true counts. A false or null result
                // still counts as success when the view model reports completion.
                return result == true || viewModel.CompletionStatus == true;
            }
        }
    }

    /// <summary>
    /// Opens the list of patients to send to the OAE screener.
    /// </summary>
    public class PatientListService : IDialogService
    {
        public bool ShowDialog()
        {
            // The view model is disposed when the using block ends, after the result has been
            // read.
            using (var viewModel = new PatientListSelectorViewModel())
            {
                var window = WindowBuilder.CreateWindow(IxtadorResources.CreatePatientListPhrase, new PatientListSelectorView(), viewModel);
                var result = window.ShowDialog();
                return result == true || viewModel.CompletionStatus == true;
            }
        }
    }

    /// <summary>
    /// Opens the About window.
    /// </summary>
    public class AboutService : IDialogService
    {
        public bool ShowDialog()
        {
            using (var viewModel = new AboutViewModel())
            {
                var window = WindowBuilder.CreateWindow(IxtadorResources.AboutPhrase, new AboutView(), viewModel);
                // Sized to its content and fixed in size.
                window.SizeToContent = SizeToContent.WidthAndHeight;
                window.ResizeMode = ResizeMode.NoResize;
                return window.ShowDialog() == true;
            }
        }
    }

    /// <summary>
    /// Lets the user pick the Flex to read when several are paired.
    /// </summary>
    public class SelectWirelessDeviceService : IDialogService
    {
        /// <summary>
        /// Must be set before ShowDialog; it is passed straight to the selector view model.
        /// </summary>
        public IEnumerable<BluetoothDevice> FlexDevices { get; set; }

        public BluetoothDevice SelectedDevice { get; private set; }

        public bool ShowDialog()
        {
            var viewModel = new SelectFlexDeviceViewModel(FlexDevices);
            var window = WindowBuilder.CreateWindow(IxtadorResources.IxtadorAmtasFlex, new SelectFlexDeviceView(), viewModel);
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ShowDialog();
            // The window's own result is ignored. A cancelled selector gives null and false;
            // otherwise the view model's choice is kept and true is returned when it is not null.
            SelectedDevice = viewModel.IsCancelled ? null : viewModel.SelectedFlex;
            return SelectedDevice != null;
        }
    }

    /// <summary>
    /// Shows the selected snapshot of a snapshot list large, with the others a click away.
    /// </summary>
    public class ExpandImageService : IDialogService
    {
        /// <summary>
        /// The list whose snapshots the expanded view shows; it is passed to each
        /// ExpandImageViewModel.
        /// </summary>
        private readonly ListView snapshotsListView;

        public ExpandImageService(ListView snapshotsListView)
        {
            this.snapshotsListView = snapshotsListView;
        }

        public bool ShowDialog()
        {
            using (var viewModel = new ExpandImageViewModel(snapshotsListView))
            {
                var window = WindowBuilder.CreateWindow(IxtadorResources.ExpandImagePhrase, new ExpandImageView(), viewModel);
                return window.ShowDialog() == true;
            }
        }
    }
}
