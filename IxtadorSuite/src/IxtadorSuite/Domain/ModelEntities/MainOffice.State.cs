using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.Instruments.Common;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Automation;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device;
using ValbeLia.IxtadorSuite.Screens.MainScreen;
using ValbeLia.IxtadorSuite.Source.Automation.OtoAccess;
using ValbeLia.IxtadorSuite.Source.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Audiometers;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.OAE.OAEScreener;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers;
using ValbeLia.IxtadorSuiteCore.Repositories;
using ValbeLia.IxtadorSuiteCore.Services;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using BluetoothAmtasFlex = ValbeLia.BluetoothCommunication.AmtasFlex;
using BluetoothWirelessAmtasFlex = ValbeLia.BluetoothCommunication.WirelessAmtasFlex;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;
using PatientUtil = ValbeLia.IxtadorCore.Domain.PatientUtil;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    /// <summary>
    /// The office's state: the current patient, session, test and test family, the connected
    /// instruments and the repository the patients are kept in. Setting the patient or the
    /// session asks first when there is unsaved work.
    /// </summary>
    public partial class MainOffice : NotifyPropertyChanged, IMainOffice
    {
        /// <summary>
        /// How long device batteries are ignored after the user declined a new session for them.
        /// </summary>
        private const int IgnoreTympanometerDuration = 5000;

        private readonly IMessageBoxService messageBoxService;
        private readonly Configuration configuration;
        private readonly IPatientSelectionService patientSelectionService;

        private readonly Property<Patient> patientProperty;
        private readonly Property<SuiteSession> sessionProperty;
        private readonly PrincipalHolder<SuiteSession> sessionHolder;
        private readonly Property<ClinicalSessionInfo> currentClinicalSessionInfoProperty;
        private readonly Property<GeneralSessionInfo> currentGeneralSessionInfoProperty;
        private readonly Property<Test> currentSelectedTestProperty;
        private readonly Property<TestFamily> currentTestFamilyProperty;
        private readonly Property<string> examinerNameProperty;
        private readonly Property<string> locationNameProperty;
        private readonly Property<string> reliabilityProperty;
        private readonly Property<string> physicianNameProperty;
        private readonly Property<Ear> primaryEarProperty;
        private readonly Property<bool> isPrimaryEarFirstProperty;
        private readonly Property<bool> isAudiogramDualGraphViewProperty;
        private readonly Property<bool> isTympanogramDualGraphViewProperty;
        private readonly Property<bool> isCounselModeProperty;
        private readonly Property<bool> isPatientSelectionProperty;
        private readonly Property<IPatientRepository<Patient>> repositoryProperty;
        private readonly Property<IAudiometer> audiometerProxyProperty;
        private readonly Property<ITympanometer<Tympanometry>> tympanometerProxyProperty;
        private readonly Property<IOAEScreener> oaeScreenerProperty;
        private readonly PrincipalHolder<IAudiometer> audiometerHolder;
        private readonly PrincipalHolder<ITympanometer<Tympanometry>> tympanometerHolder;

        private readonly AudiometerWatcher audiometerWatcher;
        private readonly TympanometerWatcher tympanometerWatcher;
        private readonly EventHystereses brinodor9NewTestHystereses;

        private IPatientRepository<Patient> configurationRepository;
        private FlexViewModel flexViewModel;
        private OAEScreenerWatcher oaeScreenerWatcher;
        private Guid patientDeviceEntityId;
        private bool ignoreTymp;

        /// <summary>
        /// Starts with a blank patient and no session, in the audiometry family, with the
        /// configured repository and the configured instruments.
        /// </summary>
        public MainOffice(IMessageBoxService messageBoxService, Configuration configuration, IPatientSelectionService patientSelectionService)
        {
            this.messageBoxService = messageBoxService;
            this.configuration = configuration;
            this.patientSelectionService = patientSelectionService;

            var propertyFactory = new PropertyFactory<MainOffice>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(PatientPropertyName, out patientProperty, PatientUtil.CreatePatient(null));
            propertyFactory.CreateProperty(SessionPropertyName, out sessionProperty, (SuiteSession)null, OnSessionPropertyChanged);
            propertyFactory.CreateProperty(CurrentClinicalSessionInfoPropertyName, out currentClinicalSessionInfoProperty);
            propertyFactory.CreateProperty(CurrentGeneralSessionInfoPropertyName, out currentGeneralSessionInfoProperty);
            propertyFactory.CreateProperty(CurrentSelectedTestPropertyName, out currentSelectedTestProperty);
            propertyFactory.CreateProperty(CurrentTestFamilyPropertyName, out currentTestFamilyProperty, TestFamily.Audiometry);
            propertyFactory.CreateProperty(ExaminerNamePropertyName, out examinerNameProperty, configuration.ExaminerName ?? string.Empty);
            propertyFactory.CreateProperty(LocationNamePropertyName, out locationNameProperty, configuration.LocationName ?? string.Empty);
            propertyFactory.CreateProperty(ReliabilityPropertyName, out reliabilityProperty, string.Empty);
            propertyFactory.CreateProperty(PhysicianNamePropertyName, out physicianNameProperty, string.Empty);
            propertyFactory.CreateProperty(PrimaryEarPropertyName, out primaryEarProperty, configuration.GeneralConfiguration.PrimaryEar);
            propertyFactory.CreateProperty(IsPrimaryEarFirstPropertyName, out isPrimaryEarFirstProperty, true);
            propertyFactory.CreateProperty(IsAudiogramDualGraphViewPropertyName, out isAudiogramDualGraphViewProperty,
                DefaultViews.Dual.Equals(configuration.AudiometryConfiguration.DefaultView));
            propertyFactory.CreateProperty(IsTympanogramDualGraphViewPropertyName, out isTympanogramDualGraphViewProperty,
                DefaultViews.Dual.Equals(configuration.TympanometryConfiguration.DefaultView));
            propertyFactory.CreateProperty(IsCounselModePropertyName, out isCounselModeProperty, false);
            propertyFactory.CreateProperty(IsPatientSelectionPropertyName, out isPatientSelectionProperty, false);
            propertyFactory.CreateProperty(RepositoryPropertyName, out repositoryProperty);
            propertyFactory.CreateProperty(AudiometerPropertyName, out audiometerProxyProperty);
            propertyFactory.CreateProperty(TympanometerPropertyName, out tympanometerProxyProperty);
            propertyFactory.CreateProperty(OaeScreenerPropertyName, out oaeScreenerProperty);

            sessionHolder = new PrincipalHolder<SuiteSession>();
            sessionHolder.Add(s => s.Tests, OnSessionTestsChangedEvent);
            sessionHolder.Add(s => s.SessionInfos, OnSessionInfosChangedEvent);

            audiometerHolder = new PrincipalHolder<IAudiometer>();
            audiometerHolder.Add(a => a.TestBattery, OnAudiometerTestBatteryChanged);
            tympanometerHolder = new PrincipalHolder<ITympanometer<Tympanometry>>();
            tympanometerHolder.Add(t => t.TympanometryTestBattery, OnTympanometerTestBatteryChanged);

            configurationRepository = configuration.Repository;
            Repository = configurationRepository;

            brinodor9NewTestHystereses = new EventHystereses(IgnoreTympanometer, StopIgnoringTympanometer, IgnoreTympanometerDuration);

            audiometerWatcher = new AudiometerWatcher(configuration);
            audiometerWatcher.PropertyChanged += OnAudiometerWatcherPropertyChanged;
            tympanometerWatcher = new TympanometerWatcher(configuration);
            tympanometerWatcher.PropertyChanged += OnTympanometerWatcherPropertyChanged;
            SetAudiometer(audiometerWatcher.CurrentAudiometer);
            SetTympanometer(tympanometerWatcher.CurrentTympanometer);

            configuration.PropertyChanged += OnConfigurationPropertyChangedEvent;
        }

        public static MainOffice Instance => SingletonHelper.instance;

        #region Events

        /// <summary>
        /// A short status phrase for the user, such as a saved session.
        /// </summary>
        public event Action<string> StatusEvent;

        public event Action<Violation> ViolationEvent;

        public event Action<string> UnsupportedDeviceVersionErrorEvent;

        public event Action<string> UnsupportedTestEvent;

        public event Action<SpiritInstrumentErrorTypes> InstrumentErrorEvent;

        public event Action RefreshAudiometryGraphDisplay;

        public event Action CheckCurrentActiveTympanometryView;

        public event Action CheckReflexMultiHzTests;

        public event Action<string> UpdateClinicalComment;

        public event Action<string> UpdateGeneralComment;

        public event Action UpdateFourFieldsForNewSession;

        #endregion

        #region Instruments

        public IAudiometer Audiometer => audiometerHolder.Principal;

        public ITympanometer<Tympanometry> Tympanometer => tympanometerHolder.Principal;

        /// <summary>
        /// The OAE screener is watched from the first time it is asked for (the OAE screen asks as
        /// the main window opens).
        /// </summary>
        public IOAEScreener OaeScreener
        {
            get
            {
                if (oaeScreenerWatcher == null)
                {
                    oaeScreenerWatcher = new OAEScreenerWatcher(configuration);
                    oaeScreenerWatcher.PropertyChanged += OnOaeScreenerWatcherPropertyChanged;
                    oaeScreenerProperty.Value = OAEScreenerProxy.CreateProxy(oaeScreenerWatcher.CurrentOaeScreener);
                }

                return oaeScreenerProperty.Value;
            }
        }

        public ITympanometer<Tympanometry> AllegroTympanometer => tympanometerWatcher.ConnectedAllegroTympanometer;

        public BluetoothAmtasFlex LocalFlex => audiometerWatcher.LocalFlex;

        public BluetoothWirelessAmtasFlex WirelesFlex => audiometerWatcher.WirelessFlex;

        /// <summary>
        /// The Flex devices found and paired in the device configuration; created on first use.
        /// </summary>
        public FlexViewModel FlexViewModel => flexViewModel ??= new FlexViewModel();

        #endregion

        #region Patient, session and test

        /// <summary>
        /// Setting a patient asks first when there is unsaved work; declining leaves the patient
        /// and sets <see cref="CanceledNewPatientSessionAction"/>.
        /// </summary>
        public Patient Patient
        {
            get => patientProperty.Value;
            set => SetPatient(value);
        }

        public SuiteSession Session
        {
            get => sessionProperty.Value;
            set
            {
                if (!Equals(value, sessionProperty.Value) && IsUnsavedWorkDeclined())
                {
                    return;
                }

                sessionProperty.Value = value;
            }
        }

        public Test CurrentSelectedTest
        {
            get => currentSelectedTestProperty.Value;
            set
            {
                currentSelectedTestProperty.Value = value;
                UpdateNames();
            }
        }

        public TestFamily CurrentTestFamily
        {
            get => currentTestFamilyProperty.Value;
            set => currentTestFamilyProperty.Value = value;
        }

        public ClinicalSessionInfo CurrentClinicalSessionInfo => currentClinicalSessionInfoProperty.Value;

        public GeneralSessionInfo CurrentGeneralSessionInfo => currentGeneralSessionInfoProperty.Value;

        public Session SessionHolderPrinciple => sessionHolder.Principal;

        /// <summary>
        /// Set when the user declined to leave unsaved work while a patient or session was being
        /// replaced; the code that asked for the replacement clears it.
        /// </summary>
        public bool? CanceledNewPatientSessionAction { get; set; }

        public string ExaminerName
        {
            get => examinerNameProperty.Value;
            set => UpdateExaminer(value);
        }

        public string LocationName
        {
            get => locationNameProperty.Value;
            set => UpdateLocation(value);
        }

        public string Reliability
        {
            get => reliabilityProperty.Value;
            set => UpdateReliability(value);
        }

        public string PhysicianName
        {
            get => physicianNameProperty.Value;
            set => UpdatePhysician(value);
        }

        #endregion

        #region View options

        public Ear PrimaryEar
        {
            get => primaryEarProperty.Value;
            set => primaryEarProperty.Value = value;
        }

        public bool IsPrimaryEarFirst
        {
            get => isPrimaryEarFirstProperty.Value;
            set => isPrimaryEarFirstProperty.Value = value;
        }

        public bool IsAudiogramDualGraphView
        {
            get => isAudiogramDualGraphViewProperty.Value;
            set => isAudiogramDualGraphViewProperty.Value = value;
        }

        public bool IsTympanogramDualGraphView
        {
            get => isTympanogramDualGraphViewProperty.Value;
            set => isTympanogramDualGraphViewProperty.Value = value;
        }

        public bool IsCounselMode
        {
            get => isCounselModeProperty.Value;
            set => isCounselModeProperty.Value = value;
        }

        public bool IsPatientSelection
        {
            get => isPatientSelectionProperty.Value;
            set => isPatientSelectionProperty.Value = value;
        }

        #endregion

        #region Repository

        /// <summary>
        /// The repository patients are found in and saved to. Whatever is set is supervised: a
        /// failure shows a warning, and a saved or deleted patient stays in step with the one open.
        /// </summary>
        public IPatientRepository<Patient> Repository
        {
            get => repositoryProperty.Value;
            set => repositoryProperty.Value = value == null || value is SupervisedPatientRepository
                ? value
                : new SupervisedPatientRepository(value, this);
        }

        /// <summary>
        /// The repository the configuration made at start: the encrypted file repository, or the
        /// OtoAccess host's with the otoAccess option.
        /// </summary>
        public IPatientRepository<Patient> ConfigurationRepository => configurationRepository;

        public bool IsFileRepository => (Repository as SupervisedPatientRepository)?.IsFileRepository == true;

        public bool IsNoahRepository => (Repository as SupervisedPatientRepository)?.IsNoahRepository == true;

        public bool IsOtoAccessRepository => (Repository as SupervisedPatientRepository)?.IsOtoAccessRepository == true;

        /// <summary>
        /// True when the current patient has been given an identifier but is not stored yet.
        /// </summary>
        public bool HasNewPatient()
        {
            var patient = patientProperty.Value;
            return patient != null
                   && !string.IsNullOrEmpty(patient.Identifier)
                   && Repository.PatientDemographics.All(p => !Equals(p.EntityId, patient.EntityId));
        }

        #endregion

        #region Setting the patient, session and test

        /// <summary>
        /// Opens a patient with the newest of its sessions (none for a patient without
        /// sessions). Unsaved work is asked about first.
        /// </summary>
        public void SetPatient(Patient patient)
        {
            if (!ReferenceEquals(patient, patientProperty.Value) && IsUnsavedWorkDeclined())
            {
                return;
            }

            var session = patient?.Sessions.LastOrDefault(s => !s.IsCompareSession && !s.IsMergedSession);
            SetPatientAndSessionAndTestImpl(patient, session?.EntityId ?? Guid.Empty, Guid.Empty, null);
        }

        /// <summary>
        /// Opens a patient with one of its sessions and one of that session's tests (an empty id
        /// picks the test to show, as a session change does).
        /// </summary>
        public void SetPatientAndSessionAndTest(Patient patient, Guid sessionId, Guid testId = default, TestFamily testFamily = null, bool askIfUnsavedWork = true)
        {
            if (askIfUnsavedWork && IsUnsavedWorkDeclined())
            {
                return;
            }

            SetPatientAndSessionAndTestImpl(patient, sessionId, testId, testFamily);
        }

        /// <summary>
        /// Selects a test of the current session and its family.
        /// </summary>
        public void SetCurrentTest(Test test, TestFamily testFamily = null)
        {
            CurrentSelectedTest = test;
            var family = testFamily ?? (test == null ? CurrentTestFamily : GetTestFamily(test));
            if (!Equals(family, CurrentTestFamily))
            {
                CurrentTestFamily = family;
            }
        }

        /// <summary>
        /// The test family that shows a test (audiometry when there is no test).
        /// </summary>
        public static TestFamily GetTestFamily(Test test)
        {
            return IxtadorSuiteCore.Util.TestUtil.GetTestFamily(test) ?? TestFamily.Audiometry;
        }

        private void SetPatientAndSessionAndTestImpl(Patient patient, Guid sessionId, Guid testId, TestFamily testFamily)
        {
            var session = patient?.Sessions.FirstOrDefault(s => s.EntityId.Equals(sessionId)) as SuiteSession;
            var test = session?.Tests.FirstOrDefault(t => t.EntityId.Equals(testId)) ?? GetTestFromSession(session);

            patientProperty.Value = patient;
            CurrentSelectedTest = test;
            CurrentTestFamily = testFamily ?? (test == null ? CurrentTestFamily : GetTestFamily(test));
            sessionProperty.Value = session;
            RaisePropertyChangedEvent(CurrentTestFamilyPropertyName);
        }

        /// <summary>
        /// Drops the unsaved changes of the patient by reading it again from the repository, then
        /// opens the given session and test of it.
        /// </summary>
        private void RevertPatientPendingChanges(Patient patient, Guid sessionId, Guid testId, TestFamily testFamily)
        {
            var storedPatient = patient == null || HasNewPatient() ? null : Repository.Find((string)patient.Identifier);
            SetPatientAndSessionAndTestImpl(storedPatient ?? patient, sessionId, testId, testFamily);
            if (storedPatient == null)
            {
                // Never stored: what is open is all there is, so it is left as it stands.
                patient?.ResetIsChanged();
                sessionProperty.Value?.ResetIsChanged();
            }
        }

        private void RevertSessionAndSet(Patient patient, Guid sessionId, Guid testId, TestFamily testFamily)
        {
            RevertPatientPendingChanges(patient, sessionId, testId, testFamily);
        }

        private bool CheckSessionHasPendingChanges()
        {
            var session = sessionProperty.Value;
            return session != null && !session.IsCompareSession && !session.IsMergedSession && session.IsChanged();
        }

        /// <summary>
        /// True when there was unsaved work and the user chose to keep it.
        /// </summary>
        private bool IsUnsavedWorkDeclined()
        {
            var declined = false;
            IfUnsavedWorkAskBeforeDoing(() => declined = true);
            CanceledNewPatientSessionAction = declined ? true : CanceledNewPatientSessionAction;
            return declined;
        }

        private void OnSessionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            sessionHolder.Principal = sessionProperty.Value;
            UpdateCurrentSessionInfo();
            UpdateNames();
            OnPropertyChangedEvent(sender, e);
        }

        private void UpdateExaminer(string examinerName)
        {
            examinerNameProperty.Value = examinerName;
        }

        private void UpdateLocation(string locationName)
        {
            locationNameProperty.Value = locationName;
        }

        private void UpdateReliability(string reliability)
        {
            reliabilityProperty.Value = reliability;
        }

        private void UpdatePhysician(string physicianName)
        {
            physicianNameProperty.Value = physicianName;
        }

        #endregion

        #region Questions

        /// <summary>
        /// Asks the user before doing an action: the action runs on yes (or OK), the cancel action
        /// otherwise. A missing text asks whether to continue although changes will be lost. With
        /// defaultVal the box offers yes and no, otherwise OK and cancel. True when the action ran.
        /// </summary>
        public bool AskBeforeDoing(Action action, string header = null, string bodyText = null, Action cancelAction = null, bool defaultVal = true, Window owner = null)
        {
            messageBoxService.Title = string.IsNullOrEmpty(header) ? IxtadorSuiteCore.Properties.Resources.ChangesWillBeLostTitle : header;
            messageBoxService.Message = bodyText ?? IxtadorSuiteCore.Properties.Resources.ChangesWillBeLostPhrase;
            messageBoxService.Yes = action ?? DoNothingAction;
            messageBoxService.No = null;
            messageBoxService.Owner = owner;

            var done = messageBoxService.ShowDialog(defaultVal ? MessageBoxButton.YesNo : MessageBoxButton.OKCancel);
            if (!done)
            {
                cancelAction?.Invoke();
            }

            return done;
        }

        /// <summary>
        /// Shows a warning; the action runs when it is acknowledged.
        /// </summary>
        public bool ShowWarning(string header, string bodyText, Action action)
        {
            messageBoxService.Title = header;
            messageBoxService.Message = bodyText;
            messageBoxService.Yes = action ?? DoNothingAction;
            messageBoxService.No = null;
            messageBoxService.Owner = null;
            return messageBoxService.ShowDialog();
        }

        #endregion

        #region Tests from instruments

        /// <summary>
        /// Files tests that name their patient. Tests for the open patient (or for a patient not
        /// yet named) go into the session; tests for another patient ask whether to use the open
        /// patient, choose one, or use the instrument's.
        /// </summary>
        private void OnNewTestsWithDemographics(ITestBattery testBattery)
        {
            if (testBattery == null || !testBattery.Any())
            {
                return;
            }

            var demographics = testBattery.PatientDemographics;
            var patient = patientProperty.Value;
            var instrumentId = (string)demographics.Identifier;

            if (patient != null && !string.IsNullOrEmpty(patient.Identifier) && !string.IsNullOrEmpty(instrumentId)
                && !string.Equals(patient.Identifier, instrumentId, StringComparison.CurrentCultureIgnoreCase))
            {
                var optionsService = new Services.PatientNewTestsOptionsService();
                optionsService.ShowDialog();
                switch (optionsService.Result)
                {
                    case PatientNewTestsOptionViewModel.PatientNewTestOptions.UseCurrent:
                        break;
                    case PatientNewTestsOptionViewModel.PatientNewTestOptions.SelectDifferent:
                        patientSelectionService.ForceSelectMode = true;
                        if (!patientSelectionService.ShowDialog())
                        {
                            return;
                        }

                        break;
                    case PatientNewTestsOptionViewModel.PatientNewTestOptions.UseInstrument:
                        if (!OpenInstrumentPatient(demographics))
                        {
                            return;
                        }

                        break;
                    default:
                        return;
                }
            }
            else if ((patient == null || string.IsNullOrEmpty(patient.Identifier)) && !string.IsNullOrEmpty(instrumentId))
            {
                if (!OpenInstrumentPatient(demographics))
                {
                    return;
                }
            }
            else if (patient != null && !DoNamesMatch(patient, demographics))
            {
                return;
            }

            if (IsFromDifferentDevice(testBattery))
            {
                // Tests of one family from two instruments are not mixed in one session.
                sessionProperty.Value = CreateSession(null);
            }

            AcceptNewTestsFromDevice(testBattery);
        }

        /// <summary>
        /// Opens the stored patient the instrument names, or a new patient made from the
        /// instrument's demographics. False when the stored patient's names differ or the user
        /// keeps unsaved work.
        /// </summary>
        private bool OpenInstrumentPatient(IPatientDemographics demographics)
        {
            var stored = Repository.PatientDemographics.FirstOrDefault(p =>
                string.Equals(p.Identifier, demographics.Identifier, StringComparison.CurrentCultureIgnoreCase));
            var patient = stored == null ? null : Repository.Find(stored);
            if (patient != null && !DoNamesMatch(patient, demographics))
            {
                return false;
            }

            var current = patientProperty.Value;
            if (current != null && string.IsNullOrEmpty(current.Identifier) && patient == null)
            {
                // The blank patient takes the instrument's demographics, keeping its session.
                current.Identifier = demographics.Identifier;
                current.FirstName = demographics.FirstName;
                current.LastName = demographics.LastName;
                current.Birthdate = demographics.Birthdate;
                current.Gender = demographics.Gender;
                return true;
            }

            if (IsUnsavedWorkDeclined())
            {
                return false;
            }

            SetPatientAndSessionAndTestImpl(patient ?? PatientUtil.CreatePatient(demographics), Guid.Empty, Guid.Empty, null);
            return true;
        }

        private void OnAudiometerTestBatteryChanged(object sender, PropertyChangedEventArgs e)
        {
            var audiometer = audiometerHolder.Principal;
            var testBattery = audiometer?.TestBattery;
            if (testBattery == null || !testBattery.Any())
            {
                return;
            }

            SetAudiometryTestBattery(testBattery, audiometer.AudiometerType);
        }

        private void OnTympanometerTestBatteryChanged(object sender, PropertyChangedEventArgs e)
        {
            var testBattery = tympanometerHolder.Principal?.TympanometryTestBattery;
            if (ignoreTymp || testBattery == null || !testBattery.Any())
            {
                return;
            }

            SetTympanometerTestBattery(testBattery);
        }

        private void OnAudiometerWatcherPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetAudiometer(audiometerWatcher.CurrentAudiometer);
        }

        private void OnTympanometerWatcherPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TympanometerWatcher.CurrentTympanometerPropertyName)
            {
                SetTympanometer(tympanometerWatcher.CurrentTympanometer);
            }
        }

        private void OnOaeScreenerWatcherPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == OAEScreenerWatcher.CurrentOaeScreenerPropertyName)
            {
                oaeScreenerProperty.Value = OAEScreenerProxy.CreateProxy(oaeScreenerWatcher.CurrentOaeScreener);
            }
        }

        private void SetAudiometer(IAudiometer audiometer)
        {
            if (audiometerHolder.Principal != null)
            {
                audiometerHolder.Principal.InstrumentErrorMessage -= OnInstrumentErrorMessage;
            }

            var proxy = audiometer == null ? null : AudiometerProxy.CreateProxy(audiometer);
            audiometerHolder.Principal = proxy;
            audiometerProxyProperty.Value = proxy;
            if (proxy != null)
            {
                proxy.InstrumentErrorMessage += OnInstrumentErrorMessage;
            }
        }

        private void SetTympanometer(ITympanometer<Tympanometry> tympanometer)
        {
            if (tympanometerHolder.Principal != null)
            {
                tympanometerHolder.Principal.InstrumentErrorMessage -= OnInstrumentErrorMessage;
            }

            var proxy = TympanometerProxy.CreateProxy(tympanometer);
            tympanometerHolder.Principal = proxy;
            tympanometerProxyProperty.Value = proxy;
            if (proxy != null)
            {
                proxy.InstrumentErrorMessage += OnInstrumentErrorMessage;
            }
        }

        private void OnInstrumentErrorMessage(int errorType, EventArgs e)
        {
            InstrumentErrorEvent?.Invoke((SpiritInstrumentErrorTypes)errorType);
        }

        #endregion

        #region Instrument checks

        /// <summary>
        /// True when a configured instrument is reached through the instrument service (the
        /// AudioStar Pro and Pello audiometers and the TympStar Pro).
        /// </summary>
        public bool ConfiguredDeviceRequiresInstrumentService()
        {
            var general = configuration.GeneralConfiguration;
            return general.AudiometryConnection.EqualsOneOf(AudiometryConnectionChoices.AudioStarPro, AudiometryConnectionChoices.Pello)
                   || Equals(general.TympanometryConnection, TympanometryConnectionChoices.TympStarPro);
        }

        /// <summary>
        /// True when the instrument service is installed whole (its registry entries and files);
        /// otherwise the user is told.
        /// </summary>
        public bool IsInstrumentServiceVersionValid()
        {
            var isValid = new InstrumentServiceValidator().Validate();
            if (!isValid)
            {
                UnsupportedDeviceVersionErrorEvent?.Invoke(Resources.DeviceConnectionRestartPhrase);
            }

            return isValid;
        }

        /// <summary>
        /// True unless the audiometer is a second-generation AudioStar Pro older than 2.1 or Pello
        /// older than 2.5 (the firmware the suite reads); otherwise the user is told.
        /// </summary>
        public bool IsAudiometerVersionValid()
        {
            var audiometer = Audiometer;
            var firmware = audiometer?.FirmwareVersion;
            var isValid = firmware == null
                          || !(Equals(audiometer.AudiometerType, AudiometerType.AudioStarPro2) && firmware < new Version(2, 1)
                               || Equals(audiometer.AudiometerType, AudiometerType.Pello2) && firmware < new Version(2, 5));
            if (!isValid)
            {
                UnsupportedDeviceVersionErrorEvent?.Invoke(Resources.DeviceNotSupportedErrorPhrase);
            }

            return isValid;
        }

        /// <summary>
        /// True unless the TympStar Pro reports firmware older than 1.0, the oldest the suite
        /// reads; otherwise the user is told.
        /// </summary>
        public bool IsTympanometerVersionValid()
        {
            var firmware = Tympanometer?.FirmwareVersion;
            var isValid = firmware == null || firmware >= new Version(1, 0);
            if (!isValid)
            {
                UnsupportedDeviceVersionErrorEvent?.Invoke(Resources.DeviceNotSupportedErrorPhrase);
            }

            return isValid;
        }

        #endregion

        /// <summary>
        /// The report configuration the report data providers hand to the report plug-in.
        /// </summary>
        public IReportConfiguration GetReportConfiguration()
        {
            return configuration.ReportConfiguration;
        }
    }
}
