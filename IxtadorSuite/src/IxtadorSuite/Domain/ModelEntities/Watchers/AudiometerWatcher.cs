/*
 * Picks one audiometer in the constructor and keeps CurrentAudiometer pointing at it, through a
 * property wired to OnPropertyChangedEvent. A simulator command-line option takes precedence over
 * the configured connection. Otherwise the connection choice selects one of three sources: the
 * NORRINIX facade, an IXTADOR 61 on a serial port, or one or two SpiritAudiometer instances fed by
 * an instrument-service connector. For the NORRINIX, facade change events re-read its audiometer;
 * for Spirit instruments, IsEnabled changes decide which one is current. Each audiometer turns
 * incoming device data into an ITestBattery published through its TestBattery property, and
 * signals I/O activity as data arrives.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.BluetoothCommunication;
using ValbeLia.GaldaLin.Domain.Audiometers;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.Instruments.Audiometers.Norrinix;
using ValbeLia.Instruments.Common;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.PublicInterface;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Audiometers;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using EvnoVik;
using NLog;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers
{
    /// <summary>
    /// Watches the audiometer the configuration names and publishes it as
    /// <see cref="CurrentAudiometer"/>: the NORRINIX through its facade, the IXTADOR 61 on its
    /// serial port, the AudioStar Pro and Pello through the instrument service (first and second
    /// generation, whichever is connected), or the simulator with the option
    /// -audiometer=simulator. It also holds the AMTAS Flex, local and wireless.
    /// </summary>
    public class AudiometerWatcher : NotifyPropertyChanged, IAudiometerWatcher, IDisposable
    {
        /// <summary>
        /// The option's value is lowercased before it is compared with SimulatorMoniker, so
        /// "Simulator" in any letter case selects the simulator.
        /// </summary>
        private const string OptionMoniker = "audiometer";
        private const string SimulatorMoniker = "simulator";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static readonly string CurrentAudiometerPropertyName = TypeUtil.GetPropertyName<AudiometerWatcher>(x => x.CurrentAudiometer);

        private readonly IConfiguration configuration;
        private readonly Property<IAudiometer> currentAudiometerProperty;
        /// <summary>
        /// Starts as an empty array rather than null, so the subscription loop, the Any check and
        /// Dispose all run unchanged when no Spirit instrument is configured.
        /// </summary>
        private readonly SpiritAudiometer[] spiritAudiometers = new SpiritAudiometer[0];
        /// <summary>
        /// Holds only an audiometer this watcher creates and must dispose, the simulator or the
        /// IXTADOR 61; the NORRINIX audiometer comes from the facade and is never stored here.
        /// </summary>
        private Audiometer ownAudiometer;

        public AudiometerWatcher(IConfiguration configuration)
        {
            this.configuration = configuration.VerifyMandatoryArgument(nameof(configuration));
            var propertyFactory = new PropertyFactory<AudiometerWatcher>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CurrentAudiometerPropertyName, out currentAudiometerProperty);

            // Both Flex devices are created whatever connection is chosen.
            LocalFlex = new AmtasFlex();
            WirelessFlex = new WirelessAmtasFlex();

            var connection = configuration.GeneralConfiguration.AudiometryConnection;
            // Checked first, so the simulator overrides any configured connection; with a
            // valueless option, option?.ToLower() yields null and the match simply fails.
            if (CommandLineUtil.FindOption(OptionMoniker, out string option) && SimulatorMoniker.Equals(option?.ToLower()))
            {
                Logger.Info("Configured to use the audiometer simulator.");
                ownAudiometer = new AudiometerSimulator();
                currentAudiometerProperty.Value = ownAudiometer;
            }
            else if (Equals(connection, AudiometryConnectionChoices.Norrinix))
            {
                Logger.Info("Configured to use NORRINIX audiometer.");
                Brinodor9Facade.Create(configuration.Brinodor9Configuration.Brinodor9PortName,
                    configuration.Brinodor9Configuration.SerialNumber);
                // CurrentAudiometer then follows whatever audiometer the facade exposes later, not
                // only the one read on the next line.
                Brinodor9Facade.PropertyChanged += OnNorrinixPropertyChanged;
                currentAudiometerProperty.Value = Brinodor9Facade.Brinodor9Audiometer;
            }
            else if (Equals(connection, AudiometryConnectionChoices.Beldevia))
            {
                Logger.Info("Configured to use IXTADOR 61.");
                ownAudiometer = new Ixtador61Audiometer(configuration);
                currentAudiometerProperty.Value = ownAudiometer;
            }
            else if (Equals(connection, AudiometryConnectionChoices.AudioStarPro))
            {
                Logger.Info("Configured to use AudioStar Pro.");
                // The first generation is listed ahead of the second; this order decides which one
                // becomes current when both or neither are connected.
                spiritAudiometers = new[]
                {
                    new SpiritAudiometer((int)LanmeDex.AudioStarPro, AudiometerType.Audiostar),
                    new SpiritAudiometer((int)LanmeDex.AudioStarPro_2, AudiometerType.AudioStarPro2)
                };
            }
            else if (Equals(connection, AudiometryConnectionChoices.Pello))
            {
                Logger.Info("Configured to use Pello.");
                spiritAudiometers = new[] { new SpiritAudiometer((int)LanmeDex.Pello_2, AudiometerType.Pello2) };
            }
            else
            {
                Logger.Info("Not configured for an audiometer");
            }

            foreach (var spiritAudiometer in spiritAudiometers)
            {
                spiritAudiometer.PropertyChanged += OnSpiritAudiometerPropertyChanged;
            }

            // Runs the selection once by hand, because no IsEnabled change may ever arrive;
            // without it CurrentAudiometer would stay null until an instrument reported one.
            if (spiritAudiometers.Any())
            {
                OnSpiritAudiometerPropertyChanged(this, new PropertyChangedEventArgs(Audiometer.IsEnabledPropertyName));
            }
        }

        public IAudiometer CurrentAudiometer => currentAudiometerProperty.Value;

        /// <summary>
        /// The audiometer that hands over a whole device session with its tests (an AudioStar Pro
        /// or Pello through the instrument service), or null.
        /// </summary>
        public SpiritAudiometer CurrentAudiogramSourceAudiometer => CurrentAudiometer as SpiritAudiometer;

        public AmtasFlex LocalFlex { get; }

        public WirelessAmtasFlex WirelessFlex { get; }

        private void OnNorrinixPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-reads the audiometer on any facade property change, whichever property changed.
            currentAudiometerProperty.Value = Brinodor9Facade.Brinodor9Audiometer;
        }

        /// <summary>
        /// The connected instrument of the configured kind is current; when none is connected the
        /// first stays current, so a later connection is noticed.
        /// </summary>
        private void OnSpiritAudiometerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes of an instrument must not reselect the current audiometer.
            if (e.PropertyName != Audiometer.IsEnabledPropertyName)
            {
                return;
            }

            // Example: with [AudioStar Pro, AudioStar Pro 2] and only the second connected, the
            // second becomes current; with both connected, the first wins.
            currentAudiometerProperty.Value = spiritAudiometers.FirstOrDefault(a => a.IsEnabled) ?? spiritAudiometers.FirstOrDefault();
        }

        public void Dispose()
        {
            Brinodor9Facade.PropertyChanged -= OnNorrinixPropertyChanged;
            // Null unless the simulator or the IXTADOR 61 was chosen.
            ownAudiometer?.Dispose();
            foreach (var spiritAudiometer in spiritAudiometers)
            {
                spiritAudiometer.PropertyChanged -= OnSpiritAudiometerPropertyChanged;
                spiritAudiometer.Dispose();
            }
        }

        /// <summary>
        /// An AudioStar Pro or Pello reached through the instrument service. Each session it sends
        /// becomes a test battery: a second-generation session (Sessions/AudSession) as a data file
        /// is read, keeping its device session, a first-generation session as an AudioStar file is.
        /// </summary>
        public class SpiritAudiometer : Audiometer, IControllable
        {
            /// <summary>
            /// Source of connection state, serial number, firmware version and received sessions;
            /// started in the constructor and stopped in Dispose.
            /// </summary>
            private readonly InstrumentPublicInterfaceConnector connector;
            private readonly AudiometerType audiometerType;
            private readonly Property<ITestBattery> testBatteryProperty;

            public SpiritAudiometer(int instrument, AudiometerType audiometerType)
            {
                this.audiometerType = audiometerType;
                var propertyFactory = new PropertyFactory<SpiritAudiometer>(OnPropertyChangedEvent);
                propertyFactory.CreateProperty(TestBatteryPropertyName, out testBatteryProperty);

                connector = new InstrumentPublicInterfaceConnector(instrument);
                // Handlers are attached before Start, so changes raised once the connector runs
                // reach this instance.
                connector.PropertyChanged += OnConnectorPropertyChanged;
                connector.DeviceInformation.PropertyChanged += OnDeviceInformationPropertyChanged;
                connector.Start();
            }

            /// <summary>
            /// The device session of the last transfer; the office takes it into the session and
            /// clears it.
            /// </summary>
            public AudSession DeviceAudSession { get; set; }

            public override ITestBattery TestBattery => testBatteryProperty.Value;

            public override AudiometerType AudiometerType => audiometerType;

            /// <summary>
            /// Read live from the connector; its change notification comes from
            /// OnDeviceInformationPropertyChanged.
            /// </summary>
            public override bool IsEnabled => connector.IsEnabled;

            public override ShortText SerialNumber => new ShortText(connector.SerialNumber);

            /// <summary>
            /// The type name also serves as the description stamped on first-generation
            /// audiometries.
            /// </summary>
            public override ShortText Description => new ShortText(audiometerType.ToString());

            public override Version FirmwareVersion => connector.FirmwareVersion;

            public void RequestTests()
            {
                // The refreshed session is not returned here; it reaches TestBattery through
                // OnConnectorPropertyChanged when MostRecentSession changes.
                connector.RefreshMostRecentSession();
            }

            private void OnDeviceInformationPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Every device-information change, whatever the property, is reported as an
                // IsEnabled change, so the watcher reselects its current audiometer.
                RaisePropertyChangedEvent(IsEnabledPropertyName);
            }

            private void OnConnectorPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Other connector properties and a cleared session are ignored, so TestBattery
                // keeps its last battery.
                if (e.PropertyName != DeviceSource.MostRecentSessionPropertyName || connector.MostRecentSession == null)
                {
                    return;
                }

                // Signalled before conversion, so activity is reported even when conversion fails.
                RaiseIoActivityEvent(this, EventArgs.Empty);
                try
                {
                    testBatteryProperty.Value = ConvertSession(connector.MostRecentSession);
                }
                catch (Exception exception)
                {
                    // A failed conversion is only logged, and TestBattery keeps its previous
                    // value.
                    Logger.Error(exception);
                }
            }

            private ITestBattery ConvertSession(XElement session)
            {
                // The Sessions/AudSession/AutomatedAudiometry path marks a second-generation
                // session; without it the element takes the first-generation path.
                var automatedAudiometry = session.Element("Sessions")?.Element("AudSession")?.Element("AutomatedAudiometry");
                if (automatedAudiometry == null)
                {
                    // Empty audiometries are dropped, and each one kept is stamped with this
                    // instrument's description and type; this branch leaves DeviceAudSession as it
                    // was.
                    var audiometries = AudData2Converter.FindAudiometries(session).Where(a => !a.IsEmpty).ToList();
                    foreach (var audiometry in audiometries)
                    {
                        audiometry.InstrumentDescription = Description;
                        audiometry.OriginatingAudiometer = audiometerType;
                    }

                    return new TestBattery<Audiometry>(audiometries, AudData2Converter.FindSessionInfo(session),
                        AudData2Converter.FindPatientDemographics(session), AudData2Converter.FindSessionGuid(session));
                }

                // The converter reads from a file, so the session goes to a temporary file;
                // GetTempFileName creates it and Save overwrites it.
                var fileName = Path.GetTempFileName();
                try
                {
                    session.Save(fileName);
                    var audiometries = AudData2Converter.FindShelbyAudiometriesFromFile(fileName, automatedAudiometry, audiometerType,
                        out _, out var patientDemographics, out var sessionInfo, out var sessionGuid, out var audSession);
                    // Assigned before the null check, so DeviceAudSession is updated even when no
                    // audiometries come back and the battery is null.
                    DeviceAudSession = audSession;
                    return audiometries == null ? null : new TestBattery<Audiometry>(audiometries, sessionInfo, patientDemographics, sessionGuid);
                }
                finally
                {
                    // Runs whether reading succeeds or throws, so the temporary file is removed
                    // either way.
                    File.Delete(fileName);
                }
            }

            public override void Dispose()
            {
                connector.PropertyChanged -= OnConnectorPropertyChanged;
                connector.DeviceInformation.PropertyChanged -= OnDeviceInformationPropertyChanged;
                connector.Stop();
            }
        }

        /// <summary>
        /// The IXTADOR 61 on its serial port, through its shell; tests carry the configured
        /// serial number.
        /// </summary>
        private class Ixtador61Audiometer : Audiometer, IControllable
        {
            private readonly IConfiguration configuration;
            private readonly Ixtador61Shell shell;
            /// <summary>
            /// Starts false and is true only while the shell reports Connected; any other status
            /// sets it back to false.
            /// </summary>
            private readonly Property<bool> isEnabledProperty;
            private readonly Property<ITestBattery> testBatteryProperty;

            public Ixtador61Audiometer(IConfiguration configuration)
            {
                this.configuration = configuration;
                var propertyFactory = new PropertyFactory<Ixtador61Audiometer>(OnPropertyChangedEvent);
                propertyFactory.CreateProperty(TestBatteryPropertyName, out testBatteryProperty);
                propertyFactory.CreateProperty(IsEnabledPropertyName, out isEnabledProperty, false);

                // Passed as a delegate, so the shell reads the bone conductor from the
                // configuration when it needs it and sees later changes.
                shell = new Ixtador61Shell(() => configuration.AudiometryConfiguration.BoneConductor);
                shell.TestBatteryChanged += OnTestBatteryChanged;
                shell.ConnectionStatusChanged += status => isEnabledProperty.Value = status == ConnectionStatus.Connected;
                // Every data arrival is relayed as I/O activity, whether or not a test battery
                // follows.
                shell.DataReceived += () => RaiseIoActivityEvent(this, EventArgs.Empty);
            }

            public override ITestBattery TestBattery => testBatteryProperty.Value;

            public override AudiometerType AudiometerType => AudiometerType.Beldevia;

            public override bool IsEnabled => isEnabledProperty.Value;

            /// <summary>
            /// Read from the configuration on each access, so the numbers stamped on tests follow
            /// the current configuration.
            /// </summary>
            public override ShortText SerialNumber => configuration.AudiometryConfiguration.AudiometerSerialNumber;

            public override ShortText Description => ShortText.CreateShortText(shell.Description);

            public override Version FirmwareVersion => null;

            public void RequestTests()
            {
                shell.RequestTestData();
            }

            private void OnTestBatteryChanged(ITestBattery testBattery)
            {
                // Only Audiometry entries get the serial number, and other tests pass through
                // untouched; stamping happens before publishing, so subscribers receive an already
                // stamped battery.
                foreach (var audiometry in testBattery.OfType<Audiometry>())
                {
                    audiometry.InstrumentSerialNumber = SerialNumber;
                }

                testBatteryProperty.Value = testBattery;
            }

            public override void Dispose()
            {
                shell.Dispose();
            }
        }
    }
}
