using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ValbeLia.GalvoTor.Framework;
using ValbeLia.GalvoTor.Settings;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.PublicInterface;
using CultureResources = ValbeLia.Properties.Resources;

namespace ValbeLia.GalvoTor.GUI
{
    using System.Windows.Forms;

    /// <summary>
    /// View model for the settings window that displays versioning information.
    /// </summary>
    public class SettingsViewModel : ViewModel
    {
        public static readonly RoutedUICommand OkCommand =
            new RoutedUICommand(CultureResources.OkPhrase, "Ok", typeof(SerialSettingsViewModel));

        private static readonly string copyrightPhrase;
        private static readonly string versionString;

        /// <summary>
        /// Configuration.xml under the common application data folder; Init loads from here, and
        /// OkExecuted saves through the loaded object.
        /// </summary>
        private string ConfigurationPath = String.Concat(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"\ValbeLia\GalvoTor\Configuration.xml");
        /// <summary>
        /// Static, so the value is shared by every instance and outlives the window.
        /// </summary>
        private static bool autoUpdateDateTime;
        private Configuration config;
        private readonly ObservableCollection<CultureInfo> supportedCultures = new ObservableCollection<CultureInfo>();
        private int usbSelectiveSuspendState;

        /// <summary>
        /// Handler for a view requesting that the view model be closed.
        /// </summary>
        public event Action Close;

        static SettingsViewModel()
        {
            var assembly = Assembly.GetExecutingAssembly();

            var attributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

            copyrightPhrase = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;

            var version = assembly.GetName().Version;
            versionString = $"{version.Major}.{version.Minor}.{version.Build} (Build {version.Revision})";

            var icon = CultureResources.IXTADOR_Icon_Satellite;
            var iconStream = new MemoryStream();
            icon.Save(iconStream);
            iconStream.Position = 0;
            WindowIcon = BitmapFrame.Create(iconStream);
        }

        public SettingsViewModel()
        { }
        
        /// <summary>
        /// To support updating list of connected devices when the old view is ready to open again.
        /// </summary>
        public void Init(List<Tuple<int, string>> deviceWithFirmwareVersion,
                         IEnumerable<string> errorList, 
                         string comPortBeldevia, string comPortTympStar, Visibility visibility)
        {
            RegisterClassCommandBinding(typeof(SettingsViewModel), OkCommand, OkExecuted);

            this.DataPortsVisibility = visibility;

            // A null port name shows the unable-to-open phrase in place of the port.
            this.DataPorts = new List<string>
                             {
                                 $"{CultureResources.Ixtador61DataPortPhrase}:  {(comPortBeldevia != null ? comPortBeldevia : CultureResources.UnableToOpenDataPortPhrase)}",
                                 $"{CultureResources.TympStarDataPortPhrase}:  {(comPortTympStar != null ? comPortTympStar : CultureResources.UnableToOpenDataPortPhrase)}"
                             };

            this.ConnectedDevices = new List<string>();
            // Each tuple pairs an instrument id, turned into text by ToInstrumentString, with its
            // firmware version, giving one line per device.
            if (deviceWithFirmwareVersion.Count > 0)
            {
                foreach (var devInfo in deviceWithFirmwareVersion)
                {
                    this.ConnectedDevices.Add($"{IxtadorInstrumentConstants.ToInstrumentString(devInfo.Item1)}  Version {devInfo.Item2}");
                }
            }

            this.Messages = new List<string>();

            foreach (var error in errorList)
            {
                Messages.Add(error);
            }

            // Set once here; later changes to Messages do not update it.
            this.HasMessages = this.Messages.Any();

            this.config = Configuration.Load(ConfigurationPath);

            // The collection is emptied first, so a second Init call lists each
            // culture once.
            this.supportedCultures.Clear();
            foreach (var culture in this.config.SupportedCultures)
            {
                this.supportedCultures.Add(new CultureInfo(culture, false));
            }
                
            // Starts as the saved language; OkExecuted compares against config.Language to detect
            // a change.
            this.CurrentLanguage = this.config.Language;

            // The power-profile value is read again on each Init.
            this.usbSelectiveSuspendState = PowerProfileUtil.UsbSelectiveSuspendState;
        }

        public List<string> Messages { get; set; }
        public bool HasMessages { get; set; }
        
        public List<string> ConnectedDevices { get; set; }
        public List<string> DataPorts { get; set; }
        public Visibility DataPortsVisibility { get; set; }

        public string VersionPhrase => $"{CultureResources.VersionPhrase}: {versionString}";
        public string CopyrightPhrase => copyrightPhrase;
        public static BitmapFrame WindowIcon { get; private set; }

        public bool AutoUpdateDateTime
        {
            get => autoUpdateDateTime;
            set
            {
                if (autoUpdateDateTime != value)
                {
                    autoUpdateDateTime = value;
                    this.OnPropertyChanged(nameof(this.AutoUpdateDateTime));
                }
            }
        }

        public int UsbSelectiveSuspendState
        { 
            get => usbSelectiveSuspendState;  
            set
            {
                // The raw value is kept, but the power profile only gets 1 or 0: setting 2 stores
                // 2 here and writes 0. The change notification is raised even when the value is
                // unchanged.
                usbSelectiveSuspendState = value;
                PowerProfileUtil.UsbSelectiveSuspendState = (value == 1) ? 1 : 0;

                this.OnPropertyChanged(nameof(UsbSelectiveSuspendState));
            }
        }

        /// <summary>
        /// Used by tests for setting the suspend setting as a bool instead of a value to describe the power profile.
        /// </summary>
        public bool UsbSuspendStateBinding
        {
            // Any nonzero state reads as true.
            get { return usbSelectiveSuspendState != 0; }
            set { this.UsbSelectiveSuspendState = (value ? 1 : 0); }
        }

        public ObservableCollection<CultureInfo> Cultures => this.supportedCultures;
       
        public string CurrentLanguage { get; set; }
        
        /// <summary>
        /// Signals the main view to close.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0#")]
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Display a message box if culture changed
            if (!this.config.Language.Equals(this.CurrentLanguage))
            {
                // There is no way to re-load the resources once the language is set in the current App Domain
                this.config.Language = this.CurrentLanguage;
                // Saved only when the language differs, and the restart notice follows.
                this.config.Save();

                MessageBox.Show(CultureResources.LanguageRestartPhrase, CultureResources.LanguageRestartTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            
            // Close is raised whether or not the language changed.
            this.Close?.Invoke();
           
        }
    }
}
