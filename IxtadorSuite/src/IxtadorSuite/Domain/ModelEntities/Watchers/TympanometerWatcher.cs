/*
 * Chooses and tracks the tympanometer that the application reads test results from. The
 * constructor looks at the simulator command-line option and the configured connection, then
 * creates one of several instrument wrappers: the Classic shell wrapper, the Pro and Pro2
 * connectors that turn device XML sessions into test batteries, the Allegro wrapper that runs an
 * external download program, the file simulator, or the NORRINIX facade. Each wrapper raises
 * PropertyChanged. The watcher's handlers react to IsEnabled changes by publishing the connected
 * wrapper as CurrentTympanometer and disposing the rivals it has ruled out. Allegro is published
 * separately through ConnectedAllegroTympanometer, so it can exist next to any current instrument.
 * Shared state is the two published properties and the instrument fields, which the handlers
 * overwrite and null out as instruments win or are disposed.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.Instruments.Audiometers.Norrinix;
using ValbeLia.Instruments.Common;
using ValbeLia.Instruments.Tympanometers.TympStarClassic;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml;
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using NLog;
using Ixtador.Wpf.Services;
using System.Windows;
using System.Windows.Threading;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

#endregion

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers
{
    /// <summary>
    /// Publishes two properties through the property factory, so bindings see a change whenever an
    /// instrument is chosen or replaced. The instrument fields hold the live wrappers; a field is
    /// set to null once that wrapper is disposed, and the switching handlers check for null before
    /// they use the Pro2 or the Classic.
    /// </summary>
    public class TympanometerWatcher : NotifyPropertyChanged, ITympanometerWatcher, IDisposable
    {
        /// <summary>
        /// Wraps the TympStar Classic shell. The serial number comes from the tympanometry
        /// configuration and follows it when the configuration is replaced. IsEnabled follows the
        /// shell's connection status.
        /// </summary>
        private class TympStarClassicTympanometer : Tympanometer, IControllable
        {
            /// <summary>
            /// Not readonly, because Dispose sets it to null. Description and RequestTests read it
            /// through null checks so they keep working after disposal.
            /// </summary>
            private TympStarShell tympStarShell;
            private readonly IConfiguration configuration;
            private readonly Property<bool> isEnabledProperty;
            private readonly Property<ITestBattery> testBatteryProperty;
            /// <summary>
            /// Holds the current tympanometry configuration object. The serial-number property
            /// below reads from whichever configuration this holder points at.
            /// </summary>
            private readonly PrincipalHolder<ITympanometryConfiguration> tympanometryConfigurationHolder;
            private readonly PrincipalProperty<ITympanometryConfiguration, ShortText> serialNumberProperty;

            /// <summary>
            /// The shell events are wired before the properties are created. Any event the shell
            /// raises during construction therefore reaches handlers whose properties may still be
            /// unassigned.
            /// </summary>
            public TympStarClassicTympanometer(IConfiguration configuration)
            {
                this.configuration = configuration.VerifyMandatoryArgument(nameof(configuration));
                tympStarShell = new TympStarShell();
                // Results arrive through TestBatteryChanged, and DataReceived only drives the
                // activity indicator. The two paths are kept apart.
                tympStarShell.TestBatteryChanged += OnTympStarShellTestBatteryChanged;
                tympStarShell.ConnectionStatusChanged += OnTympStarShellConnectionStatusChanged;
                tympStarShell.DataReceived += OnTympStarShellDataReceived;

                var propertyFactory = new PropertyFactory<TympStarClassicTympanometer>(OnPropertyChangedEvent);
                propertyFactory.CreateProperty(TestBatteryPropertyName, out testBatteryProperty);
                // The shell starts as disabled and becomes enabled only when it reports a
                // Connected status.
                propertyFactory.CreateProperty(IsEnabledPropertyName, out isEnabledProperty, false);
                tympanometryConfigurationHolder = new PrincipalHolder<ITympanometryConfiguration>();
                var configurationPropertyFactory = CreatePropertyFactory(tympanometryConfigurationHolder);
                // Links the configuration's TympanometerSerialNumber to this wrapper's
                // SerialNumber property, with the holder below as its source.
                configurationPropertyFactory.CreateProperty(p => p.TympanometerSerialNumber, m => m.SerialNumber,
                        out serialNumberProperty);
                // Seeds the serial number directly before the holder is given its principal, so
                // SerialNumber has a value from the start.
                serialNumberProperty.Value = configuration.TympanometryConfiguration.TympanometerSerialNumber;

                // The configuration handler is attached before the holder is set. A later
                // replacement of the whole tympanometry configuration is then picked up by
                // OnConfigurationPropertyChanged.
                configuration.PropertyChanged += OnConfigurationPropertyChanged;
                tympanometryConfigurationHolder.Principal = configuration.TympanometryConfiguration;

                // ReadDataType is the base-class member. ReadType is a separate auto-property that
                // the watcher sets through its object initializer.
                ReadDataType = ReadDataType.Sent;
            }

            /// <summary>
            /// Callers get a clone, so changes they make cannot reach the stored battery.
            /// </summary>
            public override ITestBattery TympanometryTestBattery
            {
                get
                {
                    var testBattery = testBatteryProperty.Value;
                    // With no battery received yet, this returns null instead of a clone.
                    return testBattery?.Clone();
                }
            }

            public override TympanometerTypes TympanometerType => TympanometerTypes.TympStar;

            public override bool IsEnabled =>
                isEnabledProperty.Value;

            public override ShortText SerialNumber => serialNumberProperty.Value;

            /// <summary>
            /// After Dispose the shell is null, and the description becomes a ShortText made from
            /// an empty string.
            /// </summary>
            public override ShortText Description =>
                ShortText.CreateShortText(tympStarShell == null ? string.Empty : tympStarShell.Description);

            /// <summary>
            /// The Classic shell reports no firmware version, so callers must accept null here.
            /// </summary>
            public override Version FirmwareVersion => null;

            public ReadDataType ReadType { get; set; }

            /// <summary>
            /// Only a change of the whole tympanometry configuration matters here. Changes to other
            /// parts of the configuration are ignored.
            /// </summary>
            private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                var propertyName = e.PropertyName;
                if (propertyName == Configuration.TympanometryConfigurationPropertyName)
                {
                    tympanometryConfigurationHolder.Principal = configuration.TympanometryConfiguration;
                }
            }

            /// <summary>
            /// Every test in the received battery is stamped with the configured serial number
            /// before it is published. Null entries are skipped.
            /// </summary>
            private void OnTympStarShellTestBatteryChanged(ITestBattery testBattery)
            {
                var serialNumber = serialNumberProperty.Value;
                // Reads the serial number once, so every test in the battery gets the same value
                // even if the configuration changes during the loop.
                foreach (var tympanometery in testBattery.Where(tympanometry => tympanometry != null))
                {
                    tympanometery.InstrumentSerialNumber = serialNumber;
                }

                // The stored battery is the shell's own object after stamping. Consumers still get
                // clones through TympanometryTestBattery.
                testBatteryProperty.Value = testBattery;
            }

            private void OnTympStarShellConnectionStatusChanged(ConnectionStatus connectionStatus)
            {
                // Only ConnectionStatus.Connected maps to true. Every other status, including any
                // intermediate one, disables the wrapper and raises an IsEnabled change that the
                // watcher acts on.
                isEnabledProperty.Value = connectionStatus == ConnectionStatus.Connected;
            }

            /// <summary>
            /// Sets IsEnabled from outside without a shell status event. It raises the same change
            /// notification, so the watcher's switching logic runs as well.
            /// </summary>
            public void SetIsEnabled(bool value)
            {
                isEnabledProperty.Value = value;
            }


            /// <summary>
            /// Incoming data only signals I/O activity. The results themselves arrive through
            /// TestBatteryChanged.
            /// </summary>
            private void OnTympStarShellDataReceived(Tympanometry tympanometry)
            {
                // The tympanometry argument is not used. Only the activity event is raised, with
                // null sender and arguments.
                RaiseIoActivityEvent(null, null);
            }

            public void RequestTests()
            {
                // Does nothing once Dispose has cleared the shell.
                tympStarShell?.RequestTestData();
            }

            /// <summary>
            /// Builds a factory whose properties read from the principal held by the given holder
            /// and report changes through this wrapper's OnPropertyChangedEvent.
            /// </summary>
            private PropertyFactory<TympStarClassicTympanometer, TPrincipalType> CreatePropertyFactory<TPrincipalType>(
                PrincipalHolder<TPrincipalType> principalHolder)
                where TPrincipalType : class, INotifyPropertyChanged
            {
                return new PropertyFactory<TympStarClassicTympanometer, TPrincipalType>(principalHolder,
                    OnPropertyChangedEvent);
            }

            /// <summary>
            /// After disposal the shell is null. Description then falls back to an empty string,
            /// and RequestTests does nothing.
            /// </summary>
            public void Dispose()
            {
                // Dispose assumes it runs once. A second call would find the shell already null.
                tympStarShell.Dispose();
                tympStarShell = null;
            }
        }

        /// <summary>
        /// Name of the command-line option that the constructor reads. Its value is lowered before
        /// comparison.
        /// </summary>
        private const string OptionMoniker = "tympanometer";
        /// <summary>
        /// The only option value the constructor acts on. With it, a file source is chosen unless
        /// NORRINIX is configured.
        /// </summary>
        private const string SimulatorMoniker = "simulator";
        private const string TympStarClassicMoniker = "tympstarclassic";
        private const string TympStarProMoniker = "tympstarpro";
        private const string TympStarProSimulatorMoniker = "tympstarprosimulator";

        /// <summary>
        /// Backing store for CurrentTympanometer. The switching handlers and the NORRINIX handler
        /// write it, and every write raises the change notification.
        /// </summary>
        private readonly Property<ITympanometer<Tympanometry>> currentTympanometerProperty;
        /// <summary>
        /// Backing store for ConnectedAllegroTympanometer. It stays null until the getter, or an
        /// Allegro property change, stores the Allegro instance.
        /// </summary>
        private readonly Property<ITympanometer<Tympanometry>> connectedAllegroTympanometerProperty;
        /// <summary>
        /// The three TympStar fields become null when their wrapper is disposed by a rival that
        /// connected first. Handlers must therefore not assume they are set.
        /// </summary>
        private TympStarProTympanometer tympStarProTympanometer;
        private TympStarPro2Tympanometer tympStarPro2Tympanometer;
        private TympStarClassicTympanometer tympStarTympanometer;
        private readonly IConfiguration configuration;
        private PropertyFactory<TympanometerWatcher> propertyFactory;
        /// <summary>
        /// Guards the creation of instrument instances in the constructor, the Allegro getter and
        /// the configuration handler. The switching handlers lock on the watcher instance, not on
        /// this object.
        /// </summary>
        private readonly object TheLocker;

        /// <summary>
        /// Names are taken from lambdas, so renaming a property keeps these strings in step.
        /// </summary>
        public static readonly string CurrentTympanometerPropertyName = GetPropertyName(x => x.CurrentTympanometer);
        public static readonly string ConnectedAllegroTympanometerPropertyName = GetPropertyName(x => x.ConnectedAllegroTympanometer);

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created by the constructor when Allegro is configured, or later on demand by the getter
        /// or the configuration handler. Once set, the field is never cleared here.
        /// </summary>
        private AllegroTympanometer allegroTympanometer;

        /// <summary>
        /// Keys that the session handler maps firmware versions to. The same keys then pick the
        /// schema and the deserializer, so all three mappings must agree.
        /// </summary>
        private const string TympStarProVersion10 = "1.0";
        private const string TympStarProVersion11 = "1.1";
        private const string TympStarProVersion12 = "1.2";
        private const string TympStarProVersion121 = "1.2.1";
        private const string TympStarProVersion122 = "1.2.2";
        private const string TympStarProVersion20 = "2.0.0";
        private const string TympStarProVersion21 = "2.1.0";

        /// <summary>
        /// Wiring order matters: the locker exists before anything locks it, and both published
        /// properties exist before any instrument can raise an event that writes them.
        /// </summary>
        public TympanometerWatcher(IConfiguration configuration)
        {
            TheLocker = new object();
            this.configuration = configuration.VerifyMandatoryArgument(nameof(configuration));
            configuration.PropertyChanged += OnConfigurationPropertyChanged;

            propertyFactory = new PropertyFactory<TympanometerWatcher>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CurrentTympanometerPropertyName, out currentTympanometerProperty);
            propertyFactory.CreateProperty(ConnectedAllegroTympanometerPropertyName, out connectedAllegroTympanometerProperty);

            ITympanometer<Tympanometry> tympanometer = null;

            // The "simulator" command-line option replaces any configured instrument with a file
            // source, unless NORRINIX is configured. NORRINIX takes priority over it.
            if (CommandLineUtil.FindOption(OptionMoniker, out string option) && !string.IsNullOrEmpty(option))
            {
                // Lowering makes the option value case-insensitive. Any value other than the
                // simulator moniker leaves tympanometer null.
                option = option.ToLower();
                if (option.Equals(SimulatorMoniker))
                {
                    // The file is not read here. DiskFileTympanometrySource loads it on each
                    // RequestTests call.
                    tympanometer = new DiskFileTympanometrySource(
                        @"C:\Development\IXTADOR\Code\Suite_Main\EdisonXml\Client2.xml");
                }
            }

            // For NORRINIX the current instrument is set later, each time the facade raises
            // PropertyChanged.
            if (Equals(configuration.GeneralConfiguration.TympanometryConnection,
                TympanometryConnectionChoices.Norrinix))
            {
                Logger.Info("Configured to use NORRINIX tympanometer.");
                // Creates the shared facade with the configured port and serial number. Its
                // tympanometer is then picked up in OnNorrinix_PropertyChanged.
                Brinodor9Facade.Create(configuration.Brinodor9Configuration.Brinodor9PortName,
                    configuration.Brinodor9Configuration.SerialNumber);

                // Every facade property change, whatever its name, makes the watcher republish the
                // facade's current tympanometer.
                Brinodor9Facade.PropertyChanged += OnNorrinix_PropertyChanged;
            }
            else if (tympanometer != null)
            {
                Logger.Info("Configured to use {0} tympanometer.", tympanometer.Description);
                // The simulator is published at once, and no enable handshake is involved.
                currentTympanometerProperty.Value = tympanometer;
            }
            else
            {
                if (configuration.GeneralConfiguration.TympanometryConnection ==
                            TympanometryConnectionChoices.TympStarClassic)
                {
                    Logger.Info("Configured to use TympStar Classic.");
                    lock (TheLocker)
                    {
                        // A new Classic starts disabled, so the IsEnabled check below only passes
                        // if the shell has already reported Connected during construction.
                        tympStarTympanometer = new TympStarClassicTympanometer(configuration)
                        {
                            ReadType = ReadDataType.Sent
                        };
                        tympStarTympanometer.PropertyChanged += OnTympStarProperty;
                        if (tympStarTympanometer.IsEnabled)
                        {
                            // Handles a wrapper that is already connected, for which no later
                            // IsEnabled change would arrive to make it current.
                            OnTympStarIsEnabled();
                        }
                    }
                }
                else if (configuration.GeneralConfiguration.TympanometryConnection ==
                      TympanometryConnectionChoices.TympStarPro)
                {
                    Logger.Info("Configured to use TympStar Pro.");
                    lock (TheLocker)
                    {
                        // The Pro wrapper starts its device connector in its own constructor, so
                        // events can begin before the handler below is attached. The IsEnabled
                        // check that follows covers that case.
                        tympStarProTympanometer = new TympStarProTympanometer
                        {
                            ReadType = ReadDataType.Sent,
                        };
                        tympStarProTympanometer.PropertyChanged += OnTympStarProProperty;
                        if (tympStarProTympanometer.IsEnabled)
                        {
                            OnTympStarProIsEnabled();
                        }

                        // The Pro2 connector is only created when the internal downcast test mode
                        // is off. In that mode all data comes through the Pro connector.
                        if (!InternalTestModeUtil.TestDowncastTsp2DataMode)
                        {
                            // Created after the Pro, so a Pro that is already enabled becomes
                            // current first. An enabled Pro2 then replaces it as current.
                            tympStarPro2Tympanometer = new TympStarPro2Tympanometer
                            {
                                ReadDataType = ReadDataType.Sent,
                            };
                            tympStarPro2Tympanometer.PropertyChanged += OnTympStarPro2Property;
                            if (tympStarPro2Tympanometer.IsEnabled)
                            {
                                OnTympStarPro2IsEnabled();
                            }
                        }
                    }
                }
                else if (configuration.GeneralConfiguration.AllegroConnectionSelected)
                {
                    Logger.Info("Configured to use Allegro.");
                    lock (TheLocker)
                    {
                        // Allegro's IsEnabled starts true, but it is not made current here. It is
                        // only published when ConnectedAllegroTympanometer is read or when it
                        // raises a property change.
                        allegroTympanometer = new AllegroTympanometer(configuration)
                        {
                            ReadType = ReadDataType.Sent
                        };

                        allegroTympanometer.PropertyChanged += OnAllegroPropertyChanged;

                        // Reads IsEnabled without using the value. Unlike the Pro paths, Allegro
                        // does not become CurrentTympanometer here. It is exposed through
                        // ConnectedAllegroTympanometer instead.
                        bool _ = allegroTympanometer.IsEnabled;
                    }
                }
                else
                {
                    Logger.Info("Not configured for a tympanometer");
                }
            }
        }


        /// <summary>
        /// Gets an Allegro tympanometer connected to an Allegro machine, 
        /// regardless of the current selected tympanometer 
        /// </summary>
        public ITympanometer<Tympanometry> ConnectedAllegroTympanometer
        {
            // The first read with Allegro selected creates the Allegro instance if needed, enables
            // it and publishes it. Later reads return the stored value.
            get
            {
                // The null check on the stored value skips creation after the first successful
                // read. If Allegro is not selected, the stored value, possibly null, is returned
                // as is.
                if (configuration.GeneralConfiguration.AllegroConnectionSelected
                    && connectedAllegroTympanometerProperty.Value == null)
                {
                    lock (TheLocker)
                    {
                        if (allegroTympanometer == null)
                        {
                            allegroTympanometer = new AllegroTympanometer(configuration)
                            {
                                ReadType = ReadDataType.Sent
                            };

                            allegroTympanometer.PropertyChanged += OnAllegroPropertyChanged;
                        }

                        // Enabling happens inside the lock, so a concurrent creation in
                        // OnConfigurationPropertyChanged cannot replace the instance between
                        // creation and enabling.
                        allegroTympanometer.SetIsEnabled(true);
                    }

                    // Storing the value raises the change notification once.
                    // OnAllegroPropertyChanged may then store the same instance again after the
                    // SetIsEnabled change.
                    connectedAllegroTympanometerProperty.Value = allegroTympanometer;

                    return allegroTympanometer;
                }

                return connectedAllegroTympanometerProperty.Value;
            }
        }

        /// <summary>
        /// Null when no instrument has connected yet, when none is configured, or before the
        /// NORRINIX facade has raised its first change.
        /// </summary>
        public ITympanometer<Tympanometry> CurrentTympanometer => currentTympanometerProperty.Value;

        /// <summary>
        /// On a NORRINIX configuration change, the new serial number is pushed to the current NORRINIX
        /// unit. If the current instrument is not a NORRINIX, the handler returns before the Allegro
        /// check.
        /// </summary>
        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a NORRINIX configuration change triggers the serial-number push. Every other
            // configuration change skips straight to the Allegro check.
            if (e.PropertyName == Configuration.Brinodor9ConfigurationPropertyName)
            {
                var brinodor9AutoTymp = currentTympanometerProperty.Value as Brinodor9AutoTymp;
                if (brinodor9AutoTymp == null)
                {
                    return;
                }

                // The serial number is read from the static Configuration.Instance, not from the
                // injected configuration.
                brinodor9AutoTymp.SetSerialNumber(Configuration.Instance.Brinodor9Configuration.SerialNumber);
            }

            // When Allegro is not selected, an existing Allegro instance is kept as it is. This
            // handler never disposes it.
            if (!Configuration.Instance.GeneralConfiguration.AllegroConnectionSelected)
            {
                return;
            }

            // Selecting Allegro in the configuration creates the instance on demand. It is not
            // enabled until ConnectedAllegroTympanometer is read.
            if (allegroTympanometer == null)
            {
                // Creation under the lock, but without a second null check inside, unlike the
                // getter.
                lock (TheLocker)
                {
                    allegroTympanometer = new AllegroTympanometer(configuration)
                    {
                        ReadType = ReadDataType.Sent
                    };

                    allegroTympanometer.PropertyChanged += OnAllegroPropertyChanged;
                }
            }
        }

        #region TympStar Classic

        /// <summary>
        /// The guard passes when the IsEnabled property changed, or when any property changes while
        /// the Classic is current. A change in the Classic's enabled state can switch the current
        /// instrument.
        /// </summary>
        private void OnTympStarProperty(object sender, PropertyChangedEventArgs e)
        {
            // Checks the name first, so an IsEnabled change from the Classic always gets through,
            // even before the Classic is current.
            if (Tympanometer.IsEnabledPropertyName != e.PropertyName &&
                !Equals(currentTympanometerProperty.Value, tympStarTympanometer))
            {
                return;
            }

            // Locks on the watcher itself, which serializes the switching handlers with each other
            // but not with code that locks TheLocker.
            lock (this)
            {
                OnTympStarIsEnabled();
            }
        }

        /// <summary>
        /// The first Classic to connect becomes current and stays current. Its handler is removed,
        /// and both Pro instances are disposed, so there is no switching back after that.
        /// </summary>
        private void OnTympStarIsEnabled()
        {
            // A Classic that reports disabled never clears CurrentTympanometer. The last published
            // instrument stays current.
            if (!tympStarTympanometer.IsEnabled)
            {
                return;
            }

            currentTympanometerProperty.Value = tympStarTympanometer;
            // Detaching here means later Classic changes no longer reach the watcher. That is the
            // reason the choice is final.
            tympStarTympanometer.PropertyChanged -= OnTympStarProperty;

            // Both Pro wrappers are disposed and set to null. Their handlers are removed first, so
            // no Pro event can switch the current instrument back.
            DisableTympStarProTympanometer();
            DisableTympStarPro2Tympanometer();
            
        }

        #endregion

        #region TympStar Pro

        /// <summary>
        /// When the Pro reports itself disabled, the Pro2 is tried in its place. In that way
        /// whichever of the two is connected becomes current.
        /// </summary>
        private void OnTympStarProProperty(object sender, PropertyChangedEventArgs e)
        {
            if (Tympanometer.IsEnabledPropertyName != e.PropertyName &&
                !Equals(currentTympanometerProperty.Value, tympStarProTympanometer))
            {
                return;
            }

            // Reads IsEnabled again after the guard, so the branch follows the Pro's state at the
            // time of the event, not the property name that changed.
            if (tympStarProTympanometer.IsEnabled)
            {
                lock (this)
                {
                    OnTympStarProIsEnabled();
                }
            }
            else
            {
                // If the Pro2 is absent or also disabled, OnTympStarPro2IsEnabled returns early
                // and CurrentTympanometer keeps its last value.
                lock (this)
                {
                    OnTympStarPro2IsEnabled();
                }
            }
        }

        /// <summary>
        /// Only the Classic is disposed here. The Pro2 instance is kept, so the current instrument
        /// can move between Pro and Pro2 as each connects.
        /// </summary>
        private void OnTympStarProIsEnabled()
        {
            // Has no null check on the Pro field. Its callers reach it only while the Pro wrapper
            // and its handler are still in place.
            if (!tympStarProTympanometer.IsEnabled)
            {
                return;
            }

            // Example: the Pro connects after the Pro2 was current, and the Pro becomes current.
            // If the Pro2 connects later, it takes over again through its own handler.
            currentTympanometerProperty.Value = tympStarProTympanometer;

            // Any Pro connection ends the Classic for good. Its field is null afterwards, so the
            // Classic handlers have nothing left to act on.
            DisableTympStarTympanometer();
        }

        /// <summary>
        /// Mirror of the Pro handler. When the Pro2 is disabled, control falls back to the Pro.
        /// </summary>
        private void OnTympStarPro2Property(object sender, PropertyChangedEventArgs e)
        {
            if (Tympanometer.IsEnabledPropertyName != e.PropertyName &&
                !Equals(currentTympanometerProperty.Value, tympStarPro2Tympanometer))
            {
                return;
            }

            if (tympStarPro2Tympanometer.IsEnabled)
            {
                lock (this)
                {
                    OnTympStarPro2IsEnabled();
                }
            }
            else
            {
                lock (this)
                {
                    OnTympStarProIsEnabled();
                }
            }
        }

        private void OnTympStarPro2IsEnabled()
        {
            // The null check covers the test mode in which the Pro2 is never created, and the case
            // after a Classic has disposed it.
            if (tympStarPro2Tympanometer == null || !tympStarPro2Tympanometer.IsEnabled)
            {
                return;
            }

            currentTympanometerProperty.Value = tympStarPro2Tympanometer;

            DisableTympStarTympanometer();
        }

        /// <summary>
        /// Each Disable method follows the same order: detach the watcher's handler, dispose the
        /// wrapper, then clear the field. Detaching first keeps a disposal-time IsEnabled change
        /// from re-entering the switching logic.
        /// </summary>
        private void DisableTympStarTympanometer()
        {
            if (tympStarTympanometer == null)
            {
                return;
            }

            // We don't revert back to using the classic the ConsumerApp TPU is no longer connected.
            tympStarTympanometer.PropertyChanged -= OnTympStarProperty;
            // Disposing clears the shell, so this Classic instance cannot request data again.
            tympStarTympanometer.Dispose();
            tympStarTympanometer = null;
        }

        private void DisableTympStarProTympanometer()
        {
            if (tympStarProTympanometer == null)
            {
                return;
            }

            // We don't revert back to using the pro if the ConsumerApp TPU is no longer connected.
            tympStarProTympanometer.PropertyChanged -= OnTympStarProProperty;
            tympStarProTympanometer.Dispose();
            tympStarProTympanometer = null;
        }

        private void DisableTympStarPro2Tympanometer()
        {
            if (tympStarPro2Tympanometer == null)
            {
                return;
            }

            // We don't revert back to using the pro if the ConsumerApp TPU is no longer connected.
            tympStarPro2Tympanometer.PropertyChanged -= OnTympStarPro2Property;
            tympStarPro2Tympanometer.Dispose();
            tympStarPro2Tympanometer = null;
        }

        #endregion

        /// <summary>
        /// Republishes the facade's tympanometer on every change. Setting the same instance again
        /// is harmless here, because the value is only re-stored.
        /// </summary>
        private void OnNorrinix_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            currentTympanometerProperty.Value = Brinodor9Facade.Brinodor9Tympanometer;
        }

        /// <summary>
        /// Any Allegro property change, such as IsEnabled or a new test battery, republishes the
        /// same instance so bindings refresh.
        /// </summary>
        private void OnAllegroPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            connectedAllegroTympanometerProperty.Value = allegroTympanometer;
        }

        /// <summary>
        /// Handlers are detached according to the connection that is configured now. Only one
        /// instrument is disposed, picked in this order: Classic, Pro (together with its Pro2), Pro2, Allegro,
        /// NORRINIX.
        /// </summary>
        public void Dispose()
        {
            // Detached first, so no configuration change can create a new Allegro instance while
            // disposal is under way.
            configuration.PropertyChanged -= OnConfigurationPropertyChanged;
            if (Equals(configuration.GeneralConfiguration.TympanometryConnection,
                TympanometryConnectionChoices.Norrinix))
            {
                Brinodor9Facade.PropertyChanged -= OnNorrinix_PropertyChanged;
            }
            // The detaches depend on the connection configured at disposal time. If the
            // configuration changed after construction, a handler attached earlier stays attached.
            if (Equals(configuration.GeneralConfiguration.TympanometryConnection, TympanometryConnectionChoices.TympStarClassic) &&
                tympStarTympanometer != null)
            {
                tympStarTympanometer.PropertyChanged -= OnTympStarProperty;
            }
            if (Equals(configuration.GeneralConfiguration.TympanometryConnection,
                    TympanometryConnectionChoices.TympStarPro))
            {
                if (tympStarProTympanometer != null)
                {
                    tympStarProTympanometer.PropertyChanged -= OnTympStarProProperty;
                }
                if (tympStarPro2Tympanometer != null)
                {
                    tympStarPro2Tympanometer.PropertyChanged -= OnTympStarPro2Property;
                }
            }
            if (configuration.GeneralConfiguration.AllegroConnectionSelected &&
                    allegroTympanometer != null)
            {
                allegroTympanometer.PropertyChanged -= OnAllegroPropertyChanged;
            }
            // The chain stops at the first non-null field. Example: with Pro current and an
            // Allegro also created, only the Pro pair is disposed and the Allegro instance is left
            // alone.
            if (tympStarTympanometer != null)
            {
                tympStarTympanometer.Dispose();
            }
            else if (tympStarProTympanometer != null)
            {
                tympStarProTympanometer.Dispose();
                tympStarPro2Tympanometer?.Dispose();
            }
            else if (tympStarPro2Tympanometer != null)
            {
                tympStarPro2Tympanometer.Dispose();
            }
            else if (allegroTympanometer != null)
            {
                allegroTympanometer.Dispose();
            }
            else
            if (CurrentTympanometer is Brinodor9AutoTymp)
            {
                ((Brinodor9AutoTymp)CurrentTympanometer).Dispose();
            }

            // Releases the watcher's own published properties last, after every handler that could
            // write them has been detached.
            propertyFactory.Dispose();
        }

        /// <summary>
        /// Resolves the member name from the lambda, so the static property-name fields need no
        /// string literals.
        /// </summary>
        private static string GetPropertyName(Expression<Func<TympanometerWatcher, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The buffer is cleared only while the NORRINIX is the current instrument.
        /// </summary>
        public void ClearBrinodor9TympanometryBuffer()
        {
            // Compares references, so the buffer is cleared only when the published instrument is
            // the very instance the facade holds now.
            if (currentTympanometerProperty.Value == Brinodor9Facade.Brinodor9Tympanometer)
            {
                Brinodor9Facade.ClearTympanometryBuffer();
            }
        }

        /// <summary>
        /// Base for instruments reached through a DeviceSource. It turns each new MostRecentSession
        /// XML into a test battery and mirrors the device's IsEnabled. A 2-second timer raises I/O
        /// activity while a request is running.
        /// </summary>
        private abstract class TympanometerSource<TTympanometerSource> : Tympanometer, IControllable
        where TTympanometerSource : DeviceSource
        {
            /// <summary>
            /// System.Timers.Timer repeats on a worker thread until stopped, so the activity event
            /// fires every 2 seconds between RequestTests and the end of the session handler.
            /// </summary>
            private readonly Timer ioUpdateTimer;
            /// <summary>
            /// Set once the managed cleanup in Dispose(bool) has run.
            /// </summary>
            private bool isDisposed;
            private readonly PrincipalHolder<TTympanometerSource> tympanometrySourceHolder;
            private readonly Property<bool> isEnabledProperty;
            private readonly Property<ITestBattery> testBatteryProperty;
            /// <summary>
            /// Shared between the session handler and OnValidationErrors. It is reset to true
            /// before each validation, and the error handler sets it to false.
            /// </summary>
            private bool validXml;
            /// <summary>
            /// Requires a non-null source. VerifyMandatoryArgument runs before the source's events
            /// are subscribed.
            /// </summary>
            protected TympanometerSource (TTympanometerSource tympanometerSource)
            {
                validXml = true;
                // Interval in milliseconds: 2000 gives one activity pulse every two seconds while
                // the timer runs.
                this.ioUpdateTimer = new Timer(2000);
                ioUpdateTimer.Elapsed += OnUpdateIoActivity;

                this.tympanometrySourceHolder = new PrincipalHolder<TTympanometerSource>();
                // This local factory only creates the two properties. Their change notifications
                // go through this instrument's OnPropertyChangedEvent.
                var propertyFactory = new PropertyFactory<Patient>(OnPropertyChangedEvent);
                propertyFactory.CreateProperty("IsEnabled", out this.isEnabledProperty);
                propertyFactory.CreateProperty(TestBatteryPropertyName, out this.testBatteryProperty);
                this.tympanometrySourceHolder.Principal = tympanometerSource.VerifyMandatoryArgument(nameof(tympanometerSource));
                // Three subscriptions: session changes carry results, transfer errors end the
                // activity, and device-information changes drive IsEnabled.
                tympanometerSource.PropertyChanged += OnTympanometerSourcePropertyChanged;
                tympanometerSource.DeviceTransferError += OnDeviceConnectionError;
                tympanometerSource.DeviceInformation.PropertyChanged += tsp_PropertyChanged;
            }

            /// <summary>
            /// A transfer error is reported as an instrument error and ends the activity indicator.
            /// </summary>
            private void OnDeviceConnectionError(DeviceSource sender, SpiritInstrumentErrorTypes errorType)
            {
                TympanometerWatcher.Logger.Error(string.Format("TympanometerWatcher, OnDeviceConnectionError , error type: {0}" , errorType));
                // The error type's numeric value is the error code, and no extra detail object is
                // passed.
                PostInstrumentError((int)errorType, null);
                // Stops the activity pulses, since no session will follow this failed transfer.
                ioUpdateTimer.Stop();
            }

            private void OnUpdateIoActivity(object sender, System.Timers.ElapsedEventArgs e)
            {
                RaiseIoActivityEvent(sender, e);
            }

            /// <summary>
            /// Any change in device information clears the last test battery before IsEnabled is
            /// updated, so stale results are never shown for a reconnected device.
            /// </summary>
            private void tsp_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Ignores senders that are not DeviceInformation, and the property name is not
                // checked.
                var tsp = sender as DeviceInformation;
                if (tsp == null)
                {
                    return;
                }

                // Clearing the battery raises its change notification before IsEnabled changes, so
                // listeners see the empty battery first.
                this.testBatteryProperty.Value = null;
                this.isEnabledProperty.Value = tsp.IsEnabled;
            }

            /// <summary>
            /// Exposes the source to the Pro and Pro2 subclasses, which use it to start and stop
            /// the connector and to read its serial number and firmware version.
            /// </summary>
            protected TTympanometerSource TympanometerDevice
            {
                get
                {
                    return this.tympanometrySourceHolder.Principal;
                }
            }

            /// <summary>
            /// Starts false until the device information first reports a change.
            /// </summary>
            public override bool IsEnabled => this.isEnabledProperty.Value;

            public override ITestBattery TympanometryTestBattery
            {
                get
                {
                    var testBattery = this.testBatteryProperty.Value;
                    // Null until a session has been converted. Otherwise a clone of the stored
                    // battery is returned.
                    return testBattery?.Clone();
                }
            }
            /// <summary>
            /// Set by the watcher's object initializer and separate from the base ReadDataType that
            /// the subclasses set.
            /// </summary>
            public ReadDataType ReadType { get; set; }
            private void OnTympanometerSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                try
                {
                    // Only the MostRecentSession property starts a conversion. Other source
                    // property changes are ignored, though the finally still stops the activity
                    // timer.
                    if (e.PropertyName != DeviceSource.MostRecentSessionPropertyName)
                    {
                        return;
                    }
                    // Sessions that arrive while the source is disabled are dropped without a
                    // message.
                    if (this.isEnabledProperty.Value == false)
                    {
                        return;
                    }
                    // Resetting here lets OnValidationErrors log the first error of this session,
                    // even if the previous session already had one.
                    validXml = true;
                    var xDocument = new XDocument();
                    var mostRecentSession = tympanometrySourceHolder.Principal.MostRecentSession;
                    // The element list is only used to check that the session has children before
                    // the DateOfBirth lookup.
                    var elements = tympanometrySourceHolder.Principal.MostRecentSession?.Elements()?.ToList();
                    // DateOfBirth is matched only in this namespace. An element with the same
                    // local name in another namespace is left in place.
                    var nameSpace = XNamespace.Get("uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab");
                    // An empty DateOfBirth element is removed before validation and
                    // deserialization. The empty string would otherwise be checked and read as a
                    // date.
                    if (elements != null && elements.Count > 0)
                    {
                        // A missing element also yields null here. The null-conditional Remove
                        // that follows then does nothing.
                        var elem = tympanometrySourceHolder.Principal.MostRecentSession?.Element(nameSpace + "DateOfBirth")?.Value;
                        if (String.IsNullOrEmpty(elem)) 
                        { 
                            tympanometrySourceHolder.Principal.MostRecentSession?.Element(nameSpace + "DateOfBirth")?.Remove();
                        }
                    }

                    // Re-read after the possible removal, so the document below holds the edited
                    // session.
                    mostRecentSession = tympanometrySourceHolder.Principal.MostRecentSession;
                    xDocument.Add(mostRecentSession);

                    var firmwareVersion = string.Empty;
                    try
                    {
                        // This return leaves the whole handler. Nothing is published and no
                        // warning is shown, and the outer finally still stops the timer.
                        if (mostRecentSession == null)
                        {
                            return;
                        }

                        if (!mostRecentSession.HasElements)
                        {
                            return;
                        }

                        // Maps the instrument's firmware version to a schema key. Example: 1.2.1
                        // gives "1.2.1" and 2.0.x gives "2.0.0". Any version not listed, including
                        // 3.x, falls through to "2.1.0", so a newer instrument is always read with
                        // the newest schema.
                        if (tympanometrySourceHolder.Principal?.DeviceInformation.FirmwareVersion.Major == 1 &&
                            tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Minor == 0)
                        {
                            firmwareVersion = TympanometerWatcher.TympStarProVersion10;
                        }
                        else if (tympanometrySourceHolder.Principal?.DeviceInformation.FirmwareVersion.Major == 1 &&
                                 tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Minor == 1)
                        {
                            firmwareVersion = TympanometerWatcher.TympStarProVersion11;
                        }
                        else if (tympanometrySourceHolder.Principal?.DeviceInformation.FirmwareVersion.Major == 1 &&
                                 tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Minor == 2 &&
                                 tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Build == 0)
                        {
                            firmwareVersion = TympanometerWatcher.TympStarProVersion12;
                        }
                        else if (tympanometrySourceHolder.Principal?.DeviceInformation.FirmwareVersion.Major == 1 &&
                                 tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Minor == 2 &&
                                 tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Build == 1)
                        {
                            firmwareVersion = TympanometerWatcher.TympStarProVersion121;
                        }
                        else if (tympanometrySourceHolder.Principal?.DeviceInformation.FirmwareVersion.Major == 1 &&
                                 tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Minor == 2 &&
                                 tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Build == 2)
                        {
                            firmwareVersion = TympanometerWatcher.TympStarProVersion122;
                        }
                        else if (tympanometrySourceHolder.Principal?.DeviceInformation.FirmwareVersion.Major == 2 &&
                                 tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Minor == 0)
                        {
                            firmwareVersion = TympanometerWatcher.TympStarProVersion20;
                        }
                        else if (tympanometrySourceHolder.Principal?.DeviceInformation.FirmwareVersion.Major == 2 &&
                                 tympanometrySourceHolder.Principal.DeviceInformation.FirmwareVersion.Minor == 1)
                        {
                            firmwareVersion = TympanometerWatcher.TympStarProVersion21;
                        }

                        else
                        {
                            firmwareVersion = TympanometerWatcher.TympStarProVersion21;
                        }

                        StringReader tspReader, normDataReader = null;
                        // Versions 1.2 through 2.0 all validate against the 1.2.1 schema. Only 2.1
                        // and the fallback add the wide-band norm-data schema, which is why
                        // normDataReader stays null on the other branches.
                        if (Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion10))
                        {
                            tspReader = new StringReader(Resources.TympStarPro_10);
                        }
                        else if (Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion11))
                        {
                            tspReader = new StringReader(Resources.TympStarPro_11);
                        }
                        else if (Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion12) ||
                                 Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion121) ||
                                 Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion122) ||
                                 Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion20))
                        {
                            tspReader = new StringReader(Resources.TympStarPro_121);
                        }
                        else if (Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion21))
                        {
                            tspReader = new StringReader(Resources.TympStarPro_20);
                            normDataReader = new StringReader(Resources.TympStarPro_20_WbNormData);
                        }
                        else
                        {
                            tspReader = new StringReader(Resources.TympStarPro_20);
                            normDataReader = new StringReader(Resources.TympStarPro_20_WbNormData);
                        }
                        // The schema text comes from embedded resources, and a new reader is built
                        // for each session.
                        var firmwareSchema = XmlSchema.Read(tspReader, ValidationCallBack);
                        var xmlSchemaSet = new XmlSchemaSet();
                        // When the norm-data schema is present, the document is validated against
                        // both schemas in one set.
                        xmlSchemaSet.Add(firmwareSchema);
                        if (normDataReader != null)
                        {
                            var tspWbSchema = XmlSchema.Read(normDataReader, ValidationCallBack);
                            xmlSchemaSet.Add(tspWbSchema);
                        }

                        // Validation problems never stop the import. They set validXml to false,
                        // and the exception thrown below is caught and only logged, so the session
                        // is still deserialized and published either way.
                        xDocument.Validate(xmlSchemaSet, OnValidationErrors);
                        // Turning the flag into an exception sends the session through the
                        // XmlSchemaException catch, which logs the validation warning.
                        if (!validXml)
                        {
                            throw new XmlSchemaException();
                        }
                    }
                    catch (XmlSchemaException xmlSchemaException)
                    {
                        Logger.Warn("[Tympanometer] XML Validation Problem:");
                        Logger.Warn(xmlSchemaException);
                    }
                    catch (Exception exception)
                    {
                        Logger.Error("[Tympanometer] Unexpected Exception:");
                        Logger.Error(exception);
                    }

                    // A fresh reader over the session. Only the 1.0 branch uses this reader. The
                    // other branches create their own readers from the session element.
                    var xmlReader = mostRecentSession?.CreateReader();
                    if (xmlReader == null)
                    {
                        return;
                    }

                    // The choice of deserializer must match the firmware branches above. Version
                    // 2.0 validates against the 1.2.1 schema but is read here as a 2.0 client,
                    // because it falls into the last branch.
                    var convertToTwoZero = false;
                    ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client clientOne = null;
                    ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client clientTwo;
                    // Example: firmware 1.0.4 gives key "1.0". The session is read as a 1.0
                    // client, lifted through 1.1 to 1.2.1, and then converted to 2.0.
                    if (Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion10))
                    {
                        var one = new XmlSerializer(typeof(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Client));
                        // Version 1.0 data is lifted step by step from 1.0 to 1.1 to 1.2.1 and
                        // then to 2.0. clientOne is kept because the ARLT results below are read
                        // from the 1.x form whenever convertToTwoZero is true.
                        clientOne = ClientConverter.ConvertToOneTwoOne(ClientConverter.ConvertToOneOne((ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Client)one.Deserialize(xmlReader)));
                        clientTwo = ClientConverter.ConvertToTwoZero(clientOne);
                        convertToTwoZero = true;
                    }
                    else if (Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion11) ||
                             Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion12) ||
                             Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion121) ||
                             Equals(firmwareVersion, TympanometerWatcher.TympStarProVersion122))
                    {
                        // Versions 1.1 through 1.2.2 are read directly as 1.2.1 clients. Version
                        // 1.1 therefore uses the 1.1 schema for validation but the 1.2.1 type for
                        // reading.
                        var one = new XmlSerializer(typeof(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client));
                        clientOne = (ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client)one.Deserialize(mostRecentSession.CreateReader());
                        clientTwo = ClientConverter.ConvertToTwoZero(clientOne);
                        convertToTwoZero = true;
                    }
                    else
                    {
                        // Reached for "2.0.0", "2.1.0" and the empty key left by an exception
                        // during version mapping.
                        var two = new XmlSerializer(typeof(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client));
                        clientTwo = (ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client)two.Deserialize(mostRecentSession.CreateReader());
                    }

                    // Collects every finder's results into one flat list, and that list becomes
                    // the battery's test sequence.
                    var tympanometries = new List<Tympanometry>();
                    var diagnosticTympanometries =
                            TympStarProConverter.FindDiagnosticTympanometries(clientTwo);
                    var intactTympanometries =
                            TympStarProConverter.FindEtfIntact(clientTwo);
                    var perforatedTympanometries =
                            TympStarProConverter.FindEtfPerforated(clientTwo);
                    var growthReflexes =
                            TympStarProConverter.FindGrowthReflex(clientTwo);
                    var decayReflexes =
                            TympStarProConverter.FindDecayReflex(clientTwo);
                    var screenings =
                            TympStarProConverter.FindScreenings(clientTwo);
                    // ARLT is the one result type that depends on the source format. For 1.x
                    // instruments it comes from clientOne, which is non-null exactly when
                    // convertToTwoZero is set.
                    var arltTympanometeries = convertToTwoZero
                                                      ? TympStarProConverter.FindArltFromTSP1(clientOne)
                                                      : TympStarProConverter.FindArltFromRoadRunner(clientTwo);
                    var multiHzTympanometeries =
                            TympStarProConverter.FindMultiHzTympanometries(clientTwo);
                    var patulousTompanometeries =
                            TympStarProConverter.FindEtfPatulous(clientTwo);
                    var wideBandTompanometeries =
                            TympStarProConverter.FindWideBandTympanometries(clientTwo);
                    // Each finder may return null. The AddRange order sets the order of tests in
                    // the session: diagnostic, ETF intact, ETF perforated, decay, growth,
                    // screening, ARLT, multi-Hz, patulous, then wide band.
                    if (diagnosticTympanometries != null)
                    {
                        tympanometries.AddRange(diagnosticTympanometries);
                    }

                    if (intactTympanometries != null)
                    {
                        tympanometries.AddRange(intactTympanometries);
                    }

                    if (perforatedTympanometries != null)
                    {
                        tympanometries.AddRange(perforatedTympanometries);
                    }

                    if (decayReflexes != null)
                    {
                        tympanometries.AddRange(decayReflexes);
                    }

                    if (growthReflexes != null)
                    {
                        tympanometries.AddRange(growthReflexes);
                    }

                    if (screenings != null)
                    {
                        tympanometries.AddRange(screenings);
                    }

                    if (arltTympanometeries != null)
                    {
                        tympanometries.AddRange(arltTympanometeries);
                    }

                    if (multiHzTympanometeries != null)
                    {
                        tympanometries.AddRange(multiHzTympanometeries);
                    }
                    if (patulousTompanometeries != null)
                    {
                        tympanometries.AddRange(patulousTompanometeries);
                    }

                    if (wideBandTompanometeries != null)
                    {
                        tympanometries.AddRange(wideBandTompanometeries);
                    }


                    // Session information and demographics are read from the 2.0 form in every
                    // case, including converted 1.x data.
                    var sessionInfo = TympStarProConverter.FindSessionInfo(clientTwo);
                    var patientDemographice =
                            TympStarProConverter.FindPatientDemographics(clientTwo);
                    // The battery uses the session's Guid string, or the empty Guid when the
                    // session is missing. A string that does not parse makes the Guid constructor
                    // throw, which the outer catch reports as a data format warning.
                    var tympanometrySession =
                            new TestBattery<Tympanometry>(tympanometries, sessionInfo, patientDemographice,
                                    new Guid(clientTwo?.Session != null ? clientTwo.Session.Guid : Guid.Empty.ToString()));

                    // The test battery property is set on the UI thread because its change
                    // notification drives WPF bindings. This handler can run on a device callback
                    // thread.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                            (Action<TestBattery<Tympanometry>>)(t =>
                            {
                                testBatteryProperty.Value = t;
                            }), tympanometrySession);
                    // Returns before the store is made. The dispatcher sets the battery later,
                    // while the finally stops the timer now.
                    return;
                }
                catch (Exception ex)
                {
                    // Any failure after validation, in deserialization, conversion or battery
                    // creation, is logged and then reported to the user as a data format warning
                    // on the UI thread.
                    Logger.Error (ex);
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                            (Action)(() => MessageBoxUtil.ShowWarning(Properties.Resources.DataFormatError, Application.Current.MainWindow, Properties.Resources.TransferErrorTitle)));
                    return;
                }
                finally
                {
                    // The I/O activity timer started by RequestTests stops on every exit path:
                    // success, early return or failure.
                    this.ioUpdateTimer.Stop();
                }
            }

            /// <summary>
            /// Only the first validation error of a session is logged. validXml is reset to true at
            /// the start of each session.
            /// </summary>
            private void OnValidationErrors(object sender, ValidationEventArgs validationEventArgs)
            {
                // Stops the activity pulses at the first validation error, even though conversion
                // of the session continues.
                ioUpdateTimer.Stop();
                if (validXml)
                {
                    Logger.Warn("XML Validation Error\n{0}", validationEventArgs.Exception);
                    validXml = false;
                }
            }

            /// <summary>
            /// XmlSchema.Read needs a handler. Problems in the embedded schema itself are ignored
            /// here.
            /// </summary>
            private void ValidationCallBack(object sender, ValidationEventArgs validationEventArgs)
            {
                // This method must be passed to the Read method.
            }

            /// <summary>
            /// Starts the activity timer before asking for the session. The timer is stopped when
            /// the session property-changed handler finishes or a transfer error arrives.
            /// </summary>
            public void RequestTests()
            {
                // Starting the timer and raising one event at once gives the user immediate
                // activity feedback, before the first 2-second pulse.
                ioUpdateTimer.Start();
                RaiseIoActivityEvent(null, null);
                Logger.Info("TympanometerWatcher class, RequestTests method:");

                // Results do not come back from this call. They come later through the
                // MostRecentSession property change handled above.
                this.tympanometrySourceHolder.Principal.RefreshMostRecentSession();
            }

            /// <summary>
            /// Runs the base class's disposal, then this class's own cleanup, and suppresses
            /// finalization.
            /// </summary>
            protected void Dispose()
            {
                base.Dispose();
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Guarded so repeated calls unhook the source only once.
            /// </summary>
            private void Dispose(bool disposing)
            {
                // A second call returns here, so the session handler is removed only once.
                if (isDisposed)
                {
                    return;
                }

                if (disposing)
                {
                    // Release managed resources

                    this.tympanometrySourceHolder.Principal.PropertyChanged -= OnTympanometerSourcePropertyChanged;
                }

                isDisposed = true;
            }
        }

    #region TympStar Pro

    /// <summary>
    /// TympStar Pro connection. The device connector is started in the constructor and stopped on
    /// disposal.
    /// </summary>
    private class TympStarProTympanometer : TympanometerSource<InstrumentPublicInterfaceConnector>
    {
        /// <summary>
        /// Separate from the base class's flag, so the connector is stopped only once even if
        /// Dispose is called again.
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// Each instance owns its own connector for the Pro device type, created in the
        /// base-constructor call.
        /// </summary>
        public TympStarProTympanometer()
           : base(new InstrumentPublicInterfaceConnector(DeviceRefType.TympstarPro))
        {
            this.ReadDataType = ReadDataType.Sent;
            // Starts the connector at construction. Device events can arrive as soon as the
            // watcher attaches its handler.
            this.TympanometerDevice.Start();
        }
        /// <summary>
        /// Description is built from this value, so it reads as the enum name.
        /// </summary>
        public override TympanometerTypes TympanometerType => TympanometerTypes.TympStarPro;
        public override ShortText SerialNumber
        {
            get
            {
                // Wraps the connector's serial number each time the property is read, so a
                // reconnected device's number is picked up.
                return new ShortText(this.TympanometerDevice.SerialNumber);
            }
        }

        public override Version FirmwareVersion
        {
            get
            {
                return this.TympanometerDevice.FirmwareVersion;
            }
        }

        public override ShortText Description
        {
            get
            {
                return new ShortText(TympanometerType.ToString());
            }
        }

        /// <summary>
        /// Base disposal runs first and unhooks the session handler, then the connector is stopped.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();

            Dispose(true);
        }

        /// <summary>
        /// Stopping the connector is the only managed cleanup here. The base class has already
        /// detached the session handler.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                this.TympanometerDevice.Stop();
            }

            isDisposed = true;
        }
    }
	#endregion


    #region TympStar Pro2

    /// <summary>
    /// TympStar Pro 2 connection. Same lifecycle as the Pro, on the Tsp2 device type.
    /// </summary>
    private class TympStarPro2Tympanometer : TympanometerSource<InstrumentPublicInterfaceConnector>
    {
        private bool isDisposed;
        /// <summary>
        /// Same construction as the Pro, but for the Tsp2 device type. The watcher only creates it
        /// when the downcast test mode is off.
        /// </summary>
        public TympStarPro2Tympanometer()
           : base(new InstrumentPublicInterfaceConnector(DeviceRefType.Tsp2))
        {
            this.ReadDataType = ReadDataType.Sent;
            // Starts its own connector, separate from the Pro's, so both can listen at the same
            // time until one of them is disposed.
            this.TympanometerDevice.Start();
        }
        /// <summary>
        /// Its Description is the Pro2 enum name, which tells it apart from the Pro in the user
        /// interface.
        /// </summary>
        public override TympanometerTypes TympanometerType => TympanometerTypes.TympStarPro2;
        public override ShortText SerialNumber
        {
            get
            {
                return new ShortText(this.TympanometerDevice.SerialNumber);
            }
        }

        public override Version FirmwareVersion
        {
            get
            {
                return this.TympanometerDevice.FirmwareVersion;
            }
        }

        public override ShortText Description
        {
            get
            {
                return new ShortText(TympanometerType.ToString());
            }
        }

        /// <summary>
        /// Same order as the Pro: the base unhooks the session handler, then the connector is
        /// stopped.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();

            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                this.TympanometerDevice.Stop();
            }

            isDisposed = true;
        }
    }
	#endregion

    #region Allegro

    /// <summary>
    /// Requests downloads from the Allegro device
    /// </summary>
    public class AllegroTympanometer : Tympanometer, IControllable
    {
        private readonly IConfiguration configuration;
        private readonly Property<bool> isEnabledProperty;
        private readonly Property<ITestBattery> testBatteryProperty;
        private readonly PrincipalHolder<ITympanometryConfiguration> tympanometryConfigurationHolder;
        /// <summary>
        /// Follows the configured TympanometerSerialNumber through the holder, the same way the
        /// Classic wrapper does.
        /// </summary>
        private readonly PrincipalProperty<ITympanometryConfiguration, ShortText> serialNumberProperty;
        private readonly PropertyFactory<AllegroTympanometer> propertyFactory;

        /// <summary>
        /// Construction attaches to the configuration. Only the public Dispose detaches it again.
        /// </summary>
        public AllegroTympanometer(IConfiguration configuration)
        {
            this.configuration = configuration.VerifyMandatoryArgument(nameof(configuration));

            propertyFactory = new PropertyFactory<AllegroTympanometer>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(TestBatteryPropertyName, out testBatteryProperty);
            // Starts enabled. The watcher still enables it explicitly when
            // ConnectedAllegroTympanometer is first read.
            propertyFactory.CreateProperty(IsEnabledPropertyName, out isEnabledProperty, true);
            tympanometryConfigurationHolder = new PrincipalHolder<ITympanometryConfiguration>();
            var configurationPropertyFactory = CreatePropertyFactory(tympanometryConfigurationHolder);
            configurationPropertyFactory.CreateProperty(p => p.TympanometerSerialNumber, m => m.SerialNumber,
                    out serialNumberProperty);
            serialNumberProperty.Value = configuration.TympanometryConfiguration.TympanometerSerialNumber;

            configuration.PropertyChanged += OnConfigurationPropertyChanged;
            tympanometryConfigurationHolder.Principal = configuration.TympanometryConfiguration;

            // The base ReadDataType is Stored here, while the watcher sets the separate ReadType
            // to Sent.
            ReadDataType = ReadDataType.Stored;
        }

        public override ITestBattery TympanometryTestBattery
        {
            get
            {
                var testBattery = testBatteryProperty.Value;
                return testBattery?.Clone();
            }
        }

        public override TympanometerTypes TympanometerType => TympanometerTypes.Allegro;

        public override bool IsEnabled => isEnabledProperty.Value;

        public override ShortText SerialNumber => serialNumberProperty.Value;

        /// <summary>
        /// A new ShortText from the enum name on every read. No device description is available.
        /// </summary>
        public override ShortText Description => new ShortText(TympanometerType.ToString());

        public override Version FirmwareVersion => null;

        public ReadDataType ReadType { get; set; }

        /// <summary>
        /// Blocks the calling thread until the download program exits. The "P" argument is used for
        /// all files and "R" otherwise. Any failure to start the program only shows a message box.
        /// </summary>
        public void RequestTests()
        {
            try
            {
                // Read from the static configuration instance each time, so a changed transfer
                // option applies to the next download.
                var gstTransferOption = Configuration.Instance.TympanometryConfiguration.BatchTransferFileOption;
                var arguments = "R  ";

                // Example: with BatchTransferOption.AllFiles the argument string is "P  ". With
                // any other option it stays "R  ".
                if (Equals(gstTransferOption, BatchTransferOption.AllFiles))
                {
                    arguments = "P  ";
                }

                // The program is expected in the application's base directory and runs in the
                // batch-data folder from the configuration.
                var process = Process.Start(new ProcessStartInfo()
                {
                    Arguments = arguments,
                    WorkingDirectory = ConfigurationUtil.AllegroBatchDataPath,
                    FileName = AppDomain.CurrentDomain.BaseDirectory +"loadit.exe"
                });

                // Process.Start can return null, and the null-conditional calls make that case a
                // no-op.
                process?.WaitForExit();
                process?.Close();
            }
            catch (Exception)
            {
                // The caught exception is neither logged nor rethrown. The message box is the only
                // report.
                MessageBox.Show("Could not start download executable.");
            }
        }

        /// <summary>
        /// Repoints the holder when the tympanometry configuration is replaced, so SerialNumber
        /// follows the new object.
        /// </summary>
        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            if (propertyName == Configuration.TympanometryConfigurationPropertyName)
            {
                tympanometryConfigurationHolder.Principal = configuration.TympanometryConfiguration;
            }
        }

        /// <summary>
        /// The watcher uses this to enable the instance when it is first published. The change
        /// notification then reaches OnAllegroPropertyChanged.
        /// </summary>
        public void SetIsEnabled(bool value)
        {
            isEnabledProperty.Value = value;
        }

        /// <summary>
        /// Builds a factory whose properties read from the holder's principal and report changes
        /// through this instance.
        /// </summary>
        private PropertyFactory<AllegroTympanometer, TPrincipalType> CreatePropertyFactory<TPrincipalType>(
            PrincipalHolder<TPrincipalType> principalHolder)
            where TPrincipalType : class, INotifyPropertyChanged
        {
            return new PropertyFactory<AllegroTympanometer, TPrincipalType>(principalHolder, OnPropertyChangedEvent);
        }

        /// <summary>
        /// Detaches from the configuration before base disposal, so no further serial-number
        /// updates reach a disposed instance.
        /// </summary>
        public new void Dispose()
        {
            configuration.PropertyChanged -= OnConfigurationPropertyChanged;

            base.Dispose();

            // The property factory is released after the base disposal.
            propertyFactory.Dispose();
        }
    }

    #endregion

    /// <summary>
    /// File-based source used by the simulator option. It loads a fixed XML file on each request.
    /// Only diagnostic tympanometries are converted from it.
    /// </summary>
    private class DiskFileTympanometrySource : Tympanometer, IControllable
        {
            /// <summary>
            /// Starts true, so the simulator counts as connected from the moment it is created.
            /// </summary>
            private readonly Property<bool> isEnabledProperty;
            private readonly string xmlFilePathName;
            private readonly Property<ITestBattery> testBatteryProperty;

            /// <summary>
            /// Only the path is stored here. Reading, validation and conversion all happen in
            /// RequestTests.
            /// </summary>
            public DiskFileTympanometrySource(string xmlFile)
            {
                xmlFilePathName= xmlFile; 
                var propertyFactory = new PropertyFactory<Patient>(OnPropertyChangedEvent);
                // The property name is passed as a literal string here, not through
                // IsEnabledPropertyName.
                propertyFactory.CreateProperty("IsEnabled", out isEnabledProperty, true);
                propertyFactory.CreateProperty(TestBatteryPropertyName, out testBatteryProperty);
            }
            public override bool IsEnabled => isEnabledProperty.Value;

            public override ITestBattery TympanometryTestBattery => testBatteryProperty.Value;

            /// <summary>
            /// Reports itself as a Pro type, so consumers treat the simulator's results like Pro
            /// results.
            /// </summary>
            public override TympanometerTypes TympanometerType => TympanometerTypes.TympStarPro;

            public override ShortText SerialNumber => new ShortText ("TSP Simulator");

            public override Version FirmwareVersion => new Version (0,0,0,0);

            public override ShortText Description => new ShortText ("TympStar Pro File Simulator");

            public ReadDataType ReadType { get; set; }

            /// <summary>
            /// Nothing here catches exceptions, so a missing file or XML that does not deserialize
            /// throws to the caller. No activity event is raised either.
            /// </summary>
            public void RequestTests()
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(xmlFilePathName);
                // Validates against the 1.1 schema, while the file is later read as a 2.0 client.
                var firmwareSchema = XmlSchema.Read(new StringReader(Resources.TympStarPro_11), ValidationCallBack);
                var xmlSchemaSet = new XmlSchemaSet();
                xmlSchemaSet.Add(firmwareSchema);
                // The document is checked against the schema set built above, and any errors are
                // ignored.
                xmlDocument.Schemas = xmlSchemaSet;
                xmlDocument.Validate(OnValidationErrors);
                // Turns the loaded XmlDocument into an XElement, so the same serializer path as
                // the device sources can be used.
                var mostRecentSession = XElement.Load(new XmlNodeReader(xmlDocument));
                var two = new XmlSerializer(typeof(Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client));

                    // Session and TestDataSet are accessed without null checks, so a file lacking
                    // them throws.
                    var clientTwo = (Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client) two.Deserialize(mostRecentSession.CreateReader());
                    var ts = clientTwo.Session.TestDataSet.ReflexDataSet;
                    var rd = clientTwo.Session.TestDataSet.ReflexDecayDataSet;
                    var s = clientTwo.Session.TestDataSet.EtfPerforatedDataSet;

                    var diagnosticTympanometries =
                        TympStarProConverter.FindDiagnosticTympanometries(clientTwo);
                    var sessionInfo =
                        TympStarProConverter.FindSessionInfo(clientTwo);
                    var patientDemographice =
                        TympStarProConverter.FindPatientDemographics(clientTwo);
                    // Unlike the device path, the battery holds only diagnostic tympanometries,
                    // and the Guid is parsed directly from the file's session.
                    var tympanometrySession =
                        new TestBattery<Tympanometry>(diagnosticTympanometries, sessionInfo, patientDemographice,
                            new Guid(clientTwo.Session.Guid));

                    // Published on the UI thread, matching the device sources, because the change
                    // notification drives bindings.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                (Action<TestBattery<Tympanometry>>) (t => { testBatteryProperty.Value = t; }),
                                tympanometrySession);
            }

            /// <summary>
            /// Empty on purpose: validation errors in the simulator file are neither logged nor
            /// acted on.
            /// </summary>
            private void OnValidationErrors(object sender, ValidationEventArgs validationEventArgs)
            {
            }

            private void ValidationCallBack(object sender, ValidationEventArgs validationEventArgs)
            {
                // This method must be passed to the Read method.
            }
        }
    }
}
