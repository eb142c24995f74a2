/*
 * Publishes one Corti-backed OAE screener as CurrentOaeScreener, but only while the general
 * configuration's OAE connection is set to Corti; otherwise the property is null. The watcher
 * builds the Corti instance once in its constructor and re-evaluates the choice whenever the
 * general configuration changes, and once at construction. The nested Corti class wraps a
 * CortiShell: it turns the shell's connection status into IsEnabled and ties SerialNumber to the
 * current Corti configuration through a principal holder. It also forwards control requests to the
 * shell. Disposing the watcher disposes Corti, which disposes the shell.
 */
namespace ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelProperties;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorOAEScreener.Model;
    using ValbeLia.IxtadorOAEScreener.Source.ModelEntity;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Domain.OAE.Corti;

    using NLog;

    /// <summary>
    /// Constructs the OAE Screener according to the configuration.
    /// </summary>
    public class OAEScreenerWatcher : NotifyPropertyChanged, IOAEScreenerWatcher, IDisposable
    {
        private const string OAEOptionMoniker = "oae";
        private const string SimulatorMoniker = "simulator";
        private const string CortiMoniker = "corti";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds either the single corti instance or null, and is registered under
        /// CurrentOaeScreenerPropertyName with OnPropertyChangedEvent as its change callback.
        /// </summary>
        private readonly Property<IOAEScreener> currentOaeScreenerProperty;
        /// <summary>
        /// Created once and never replaced, so reference equality with the property value tells
        /// whether Corti is the current screener.
        /// </summary>
        private OAEScreener corti;
        private readonly IConfiguration configuration;
        /// <summary>
        /// Initializes a new instance of the <see cref="OAEScreenerWatcher"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public OAEScreenerWatcher(IConfiguration configuration)
        {
            this.configuration = ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration");
            this.configuration.PropertyChanged += this.OnConfigurationPropertyChanged;

            // Built whatever the configuration says, so switching the connection to Corti later
            // only republishes this instance instead of constructing a new one.
            this.corti = new Corti(configuration) { ReadDataType = ReadDataType.Monaural };

            var factory = new PropertyFactory<OAEScreenerWatcher>(this.OnPropertyChangedEvent);
            factory.CreateProperty(CurrentOaeScreenerPropertyName, out this.currentOaeScreenerProperty);

            // Runs the same evaluation a configuration change would, so CurrentOaeScreener matches
            // the configuration from the start instead of waiting for the first change.
            this.OnConfigurationChanged(Configuration.GeneralConfigurationPropertyName);
        }

        /// <summary>
        /// Derived from the property lambda rather than written as a string literal, so the
        /// published name follows the property if it is renamed.
        /// </summary>
        public static readonly string CurrentOaeScreenerPropertyName = GetPropertyName(x => x.CurrentOaeScreener);

        /// <summary>
        ///     Gets the currently instantiated OAE Screener.
        ///     The property value will be <see langword="null"/>, if no OAE Screener could be instantiated.
        /// </summary>
       public IOAEScreener CurrentOaeScreener
        {
            get
            {
                return this.currentOaeScreenerProperty.Value;
            }
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only general configuration changes affect the choice of screener; Corti
            // configuration changes are handled inside Corti itself.
            if (e.PropertyName == Configuration.GeneralConfigurationPropertyName)
            {
                this.OnConfigurationChanged(Configuration.GeneralConfigurationPropertyName);
            }
        }

        private void OnConfigurationChanged(string propertyName)
        {
            if (propertyName == Configuration.GeneralConfigurationPropertyName)
            {
                // Static object.Equals compares by value and does not throw if either side is
                // null.
                if (Equals(this.configuration.GeneralConfiguration.OAEConnection, OAEConnectionChoices.Corti))
                {
                    // Returning early when Corti is already current means two general
                    // configuration changes in a row that both select Corti leave the subscription
                    // below attached only once.
                    if (this.currentOaeScreenerProperty.Value == this.corti)
                    {
                        return;
                    }

                    Logger.Info("Configured to use Corti.");

                    this.currentOaeScreenerProperty.Value = this.corti;
                    this.corti.PropertyChanged += this.OnCortiPropertyChanged;
                    this.OnCortiIsEnabledChanged();
                }
                else
                {
                    // The handler is detached only if Corti was the current screener, which is the
                    // only case where it was attached.
                    if (this.currentOaeScreenerProperty.Value == this.corti)
                    {
                        this.corti.PropertyChanged -= this.OnCortiPropertyChanged;
                    }

                    // Set to null on every non-Corti selection, matching the documented behaviour
                    // of CurrentOaeScreener.
                    this.currentOaeScreenerProperty.Value = null;
                    Logger.Info("Not configured for an OAE Screener");
                }
            }
        }

        private void OnCortiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsEnabled is the only Corti property this watcher reacts to.
            if (e.PropertyName != OAEScreener.IsEnabledPropertyName)
            {
                return;
            }
            // Serializes concurrent IsEnabled notifications; the call from OnConfigurationChanged
            // does not take this lock.
            lock (this)
            {
                this.OnCortiIsEnabledChanged();
            }
        }

        private void OnCortiIsEnabledChanged()
        {
            // Does nothing once Corti has stopped being the published screener.
            if (this.currentOaeScreenerProperty.Value != this.corti)
            {
                return;
            }

            if (this.corti.IsEnabled)
            {
                this.corti.PropertyChanged += this.OnCortiPropertyChanged;
            }
            else
            {
                this.corti.PropertyChanged -= this.OnCortiPropertyChanged;
            }
        }

        private static string GetPropertyName(Expression<Func<OAEScreenerWatcher, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void Dispose()
        {
            this.corti?.Dispose();
        }

        private class Corti : OAEScreener, IOAEControllable
        {
            private readonly IConfiguration configuration;
            /// <summary>
            /// Starts false and is written only from the shell's connection status.
            /// </summary>
            private readonly Property<bool> isEnabledProperty;
            /// <summary>
            /// Swapping this holder's Principal makes serialNumberProperty follow whichever Corti
            /// configuration object is current.
            /// </summary>
            private readonly PrincipalHolder<ICortiConfiguration> cortiConfigurationHolder;
            private readonly PrincipalProperty<ICortiConfiguration, ShortText> serialNumberProperty;
            private readonly CortiShell cortiShell;

            public Corti(IConfiguration configuration)
            {
                this.configuration = ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration");

                // The shell shares the configuration and raises request, connection, confirmation
                // and IO activity events, which are wired to this screener's handlers.
                this.cortiShell = new CortiShell(configuration);
                this.cortiShell.RequestEnded += this.OnRequestEnded;
                this.cortiShell.ConnectionStatusChanged += this.OnCortiShellConnectionStatusChanged;
                this.cortiShell.ConfirmationRequest += this.OnConfirmationRequest;
                this.cortiShell.IoActivityEvent += this.OnIoActivityEvent;

                var factory = new PropertyFactory<OAEScreenerWatcher.Corti>(this.OnPropertyChangedEvent);
                // Starts disabled, so IsEnabled stays false until the shell reports Connected.
                factory.CreateProperty(IsEnabledPropertyName, out this.isEnabledProperty, false);

                this.cortiConfigurationHolder = new PrincipalHolder<ICortiConfiguration>();
                // Binds this class's SerialNumber (p) to the SerialNumber member of the held
                // configuration (m).
                this.CreatePropertyFactory(this.cortiConfigurationHolder)
                    .CreateProperty(p => p.SerialNumber, m => m.SerialNumber, out this.serialNumberProperty);

                // The subscription keeps the holder in step with later replacements of the Corti
                // configuration; the assignment after it covers the initial one.
                this.configuration.PropertyChanged += this.OnConfigurationPropertyChanged;
                this.cortiConfigurationHolder.Principal = configuration.CortiConfiguration;
            }

            private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Reacts only when the whole Corti configuration object changes, by pointing the
                // holder at the new object.
                if (e.PropertyName == Configuration.CortiConfigurationPropertyName)
                {
                    this.cortiConfigurationHolder.Principal = this.configuration.CortiConfiguration;
                }
            }

            public override OAEScreenerType OAEScreenerType
            {
                get
                {
                    return OAEScreenerType.Corti;
                }
            }

            public override bool IsEnabled
            {
                get { return this.isEnabledProperty.Value; }
            }

            public override ShortText SerialNumber
            {
                get { return this.serialNumberProperty.Value; }
            }

            public override ShortText Description
            {
                // Falls back to an empty string when there is no shell.
                get { return ShortText.CreateShortText(this.cortiShell == null ? string.Empty : this.cortiShell.Description); }
            }

            public override Version FirmwareVersion
            {
                // No firmware version is reported here.
                get { return null; }
            }

            public override void SetSerialNumber(ShortText sn)
            {
                // Assigns through serialNumberProperty, the same property the SerialNumber getter
                // reads.
                this.serialNumberProperty.Value = sn;
            }

            /// <summary>
            /// Drives IsEnabled, the property the watcher filters for through
            /// IsEnabledPropertyName.
            /// </summary>
            private void OnCortiShellConnectionStatusChanged(ValbeLia.Instruments.Common.ConnectionStatus connectionStatus)
            {
                // Every connection status other than Connected, including intermediate states,
                // counts as disabled.
                this.isEnabledProperty.Value = connectionStatus == ValbeLia.Instruments.Common.ConnectionStatus.Connected;
            }

            #region IOAEControllable implementation

            /// <summary>
            /// Returns without effect when there is no shell; otherwise it calls the IControllable
            /// implementation through a cast.
            /// </summary>
            public void RequestTests()
            {
                if (this.cortiShell == null)
                {
                    return;
                }

                ((IControllable)this.cortiShell).RequestTests();
            }

            /// <summary>
            /// This and the next two members forward to the shell through IOAEControllable casts,
            /// reaching interface members that may be implemented explicitly.
            /// </summary>
            public void ClearDevice()
            {
                ((IOAEControllable)this.cortiShell).ClearDevice();
            }

            public void TransferPatients(System.Collections.Generic.List<IDisplayName> patients)
            {
                ((IOAEControllable)this.cortiShell).TransferPatients(patients);
            }

            public void GetFirmwareVersions()
            {
                ((IOAEControllable)this.cortiShell).GetFirmwareVersions();
            }
            #endregion IOAEControllable implementation

            /// <summary>
            /// Disposes only the shell.
            /// </summary>
            public override void Dispose()
            {
                this.cortiShell.Dispose();
            }

            /// <summary>
            /// Builds a factory tied to the given holder, so properties it creates read from and
            /// write to the holder's current principal.
            /// </summary>
            private PropertyFactory<OAEScreenerWatcher.Corti, TPrincipalType> CreatePropertyFactory<TPrincipalType>(
                PrincipalHolder<TPrincipalType> principalHolder) where TPrincipalType : class, INotifyPropertyChanged
            {
                return new PropertyFactory<OAEScreenerWatcher.Corti, TPrincipalType>(principalHolder, this.OnPropertyChangedEvent);
            }
        }
    }
}
