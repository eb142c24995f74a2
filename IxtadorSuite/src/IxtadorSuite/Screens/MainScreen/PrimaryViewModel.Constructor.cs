/*
 * Builds the main screen's view model and connects it to MainOffice, the current session, patient
 * and selected device, and the child view models for each test tab. Watched properties come from
 * property factories bound to PrincipalHolder objects, so they mirror members of whatever
 * principal a holder is given. The holders get their principals only near the end, after
 * UpdateState(true) has run. Change handlers on the selectors and the tab index are attached after
 * their first values are set. Two small handlers keep the wideband probe-tone combobox's
 * visibility and enabled state moving together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel;
using ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz;
using ValbeLia.IxtadorSuite.Screens.MainScreen.OAE;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Otoscopy;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Reflex;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;

// ReSharper disable UseNamedArguments

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public partial class PrimaryViewModel : ViewModel
    {
        public PrimaryViewModel(IConfiguration configuration, IReportManagerPlugin reportManager)
        {
            this.otoscopyEnabledAudioStarPro2FirmwareVersion = new Version(2, 6, 0, 0);
            this.otoscopyEnabledPello2FirmwareVersion = new Version(2, 6, 0, 0);
            this.otoscopyEnabledTympStarPro2FirmwareVersion = new Version(2, 2, 0, 0);
            // The configuration must be stored before the otoscopy view model is built below,
            // because that call reads this.configuration.GeneralConfiguration.
            this.configuration = configuration;
            this.configuration.PropertyChanged += this.ConfigurationOnPropertyChanged;

            // Bind commands to handlers (that will get notified even when this class is not in scope in the class hierarchy)
            RegisterClassCommandBinding(ClassType, AboutCommand, AboutExecuted, AboutCanExecute);
            // Each registration pairs a command with its Executed and CanExecute handlers on
            // ClassType. Most of these commands are grouped again into the toolbar ArrayLists at
            // the end of the constructor.
            RegisterClassCommandBinding(ClassType, ConfigurationCommand, ConfigurationExecuted, ConfigurationCanExecute);
            RegisterClassCommandBinding(ClassType, ManageTemplatesCommand, ManageTemplatesExecuted, ManageTemplatesCanExecute);
            RegisterClassCommandBinding(ClassType, HelpCommand, HelpExecuted, HelpCanExecute);
            RegisterClassCommandBinding(ClassType, LeftRightGraphsSwapCommand, LeftRightGraphsSwapExecuted, LeftRightGraphsSwapCanExecute);
            RegisterClassCommandBinding(ClassType, NewPatientCommand, NewPatientExecuted, NewPatientCanExecute);
            RegisterClassCommandBinding(ClassType, NewSessionCommand, NewSessionExecuted, NewSessionCanExecute);
            RegisterClassCommandBinding(ClassType, SaveCommand, SaveExecuted, SaveCanExecute);
            RegisterClassCommandBinding(ClassType, SaveDraftCommand, SaveDraftExecuted, SaveDraftCanExecute);
            RegisterClassCommandBinding(ClassType, SelectPatientCommand, SelectPatientExecuted, SelectPatientCanExecute);
            RegisterClassCommandBinding(ClassType, SelectSessionCommand, SelectSessionExecuted, SelectSessionCanExecute);
            RegisterClassCommandBinding(ClassType, CreatePatientListCommand, CreatePatientListExecute, CreatePatientListCanExecute);
            RegisterClassCommandBinding(ClassType, TransferCommand, TransferExecuted, TransferCanExecute);
            RegisterClassCommandBinding(ClassType, SingleTransferCommand, SingleTransferExecuted, SingleTransferCanExecute);
            RegisterClassCommandBinding(ClassType, DeleteCommand, DeleteExecuted, DeleteCanExecute);
            RegisterClassCommandBinding(ClassType, CounselCommand, CounselExecuted, CounselCanExecute);
            RegisterClassCommandBinding(ClassType, ConfigureCounselCommand, ConfigureCounselCommandExecuted, ConfigureCounselCommandCanExecute);
            RegisterClassCommandBinding(ClassType, NewOtoscopyTestCommand, NewOtoscopyTestCommandExecuted, NewOtoscopyTestCommandCanExecute);
            RegisterClassCommandBinding(ClassType, EditOtoscopyTestCommand, EditOtoscopyTestCommandExecuted, EditOtoscopyTestCommandCanExecute);
            RegisterClassCommandBinding(ClassType, AssignTestsCommand, AssignTestsExecuted, AssignTestsCanExecute);
            RegisterClassCommandBinding(ClassType, ImportCommand, ImportCommandExecuted, ImportCommandCanExecute);
            RegisterClassCommandBinding(ClassType, LocalCommand, LocalCommandExecuted, LocalCommandCanExecute);
            RegisterClassCommandBinding(ClassType, WirelessCommand, WirelessCommandExecuted, WirelessCommandCanExecute);

            ReportManager = reportManager;
            // Falls back to a new ViewService when reportManager is null or exposes no
            // ViewService. ReportManager is also read with null checks further down.
            ViewService = ReportManager?.ViewService ?? new ViewService();

            // Set up Watched MainOffice
            this.mainOfficeHolder = new PrincipalHolder<MainOffice>();
            // Properties created from this factory follow members of mainOfficeHolder's principal.
            // That principal is assigned only at the end of the constructor, so until then they
            // have no source object.
            var mainOfficeFactory = this.CreatePropertyFactory(this.mainOfficeHolder);

            mainOfficeFactory.CreateProperty(p => p.IsCounselMode, out this.isCounselModeProperty);

            // Set up Watched Session
            this.sessionHolder = new PrincipalHolder<Session>();
            var sessionFactory = this.CreatePropertyFactory(this.sessionHolder);

            sessionFactory.CreateProperty(p => p.IsEditable, out this.isEditableProperty);
            // Unlike IsEditable, the Tests mirror also passes OnSessionTestsChangedEvent as a
            // change callback.
            sessionFactory.CreateProperty(p => p.Tests, out this.tests, this.OnSessionTestsChangedEvent);
            this.selectedDeviceHolder = new PrincipalHolder<IDevice>();
            var selectedDeviceFactory = this.CreatePropertyFactory(this.selectedDeviceHolder);
            // The holder created just above has no principal assigned anywhere in this
            // constructor. isSelectedDeviceEnabled therefore has no device to follow while the
            // constructor runs.
            selectedDeviceFactory.CreateProperty(p => p.IsEnabled, m => m.IsSelectedDeviceEnabled, out this.isSelectedDeviceEnabled);

            // The first action marks the view model busy and raises the UI-refresh flag; the
            // second clears both. uIRefreshProperty is created further down, and the lambdas read
            // it only when invoked. The hysteresis must therefore not fire before that property
            // exists.
            this.isBusyHystereses = new EventHystereses(
                () =>
                    {
                        this.isBusy = true;
                        this.uIRefreshProperty.Value = true;
                    },
                () =>
                    {
                        this.isBusy = false;
                        this.uIRefreshProperty.Value = false;
                    },
                2000);

            // Set up other properties created via the recommended PropertyFactory
            var plainFactory = new PropertyFactory<PrimaryViewModel>(this.OnPropertyChangedEvent);
            // IO activity starts as false and reports changes through OnPropertyChangedEvent.
            plainFactory.CreateProperty(IoActivityPropertyName, out this.ioActivityProperty, false);

            // Toggles only ioActivityProperty, unlike the busy hysteresis above, which also sets
            // isBusy. Its third argument is int.MaxValue where the busy one uses 2000.
            this.ioActivityEventHystereses = new EventHystereses(
                () => this.ioActivityProperty.Value = true,
                () => this.ioActivityProperty.Value = false,
                int.MaxValue);

            // Set up Watch to Patient
            this.patientHolder = new PrincipalHolder<Patient>();
            // FirstName and LastName share one handler, so a change to either name goes through
            // the same code path.
            this.patientHolder.Add(p => p.FirstName, this.OnPatientNameChangedEvent);
            this.patientHolder.Add(p => p.LastName, this.OnPatientNameChangedEvent);

            // Set up Watch to Main Office
            this.mainOffice = MainOffice.Instance;
            this.mainOffice.RefreshAudiometryGraphDisplay += this.MainOffice_RefreshAudiometryGraphDisplay;
            this.mainOffice.StatusEvent += OnMainOfficeStatusEvent;
            this.mainOffice.ViolationEvent += OnMainOfficeViolationEvent;
            this.mainOffice.UnsupportedTestEvent += OnMainOfficeUnsupportedTestEvent;
            this.mainOffice.UnsupportedDeviceVersionErrorEvent +=  OnUnsupportedDeviceVersionErrorEvent;
            this.mainOffice.CheckCurrentActiveTympanometryView += this.OnCheckCurrentActiveTympanometryView;
            this.mainOffice.CheckReflexMultiHzTests += this.OnUpdateOptionalTabsVisibility;
            this.mainOffice.InstrumentErrorEvent += OnInstrumentErrorEvent;
            // Set up Watched values (Holder, Factory).
            var watched = new PropertyFactory<PrimaryViewModel>(this.OnPropertyChangedEvent);
            // The three optional tab flags all start false. The CheckReflexMultiHzTests event is
            // wired to OnUpdateOptionalTabsVisibility above.
            watched.CreateProperty(DisplayWBTabPropertyName, out this.displayWBTabProperty, false);
            watched.CreateProperty(DisplayMultiHzTabPropertyName, out this.displayMultiHzTabProperty, false);
            watched.CreateProperty(DisplayReflexTabPropertyName, out this.displayReflexTabProperty, false);

            watched.CreateProperty(InformationalPanelViewModelName, out this.informationPanelViewModelProperty, new InformationPanelViewModel());
            watched.CreateProperty(AudiometryViewModelPropertyName, out this.audiometryViewModelProperty, new AudiometryViewModel(configuration));
            watched.CreateProperty(TympanometryViewModelPropertyName, out this.tympanometryViewModelProperty, new TympanometryViewModel());
            watched.CreateProperty(WideBandTympViewModelPropertyName, out this.mainWideBandTympViewModelProperty, new MainWideBandTympanometryViewModel());
            watched.CreateProperty(DisplayWideBandProbeToneComboboxPropertyName, out this.displayWideBandProbeToneComboboxProperty, Visibility.Visible);
            watched.CreateProperty(IsWideBandProbeToneComboboxEnabledPropertyName, out this.isWideBandProbeToneComboboxEnabledProperty, true);
            // MultiHz and Reflex view models receive this view model while it is only partly
            // built. The selectors, tab index and tooltip properties further down are still unset
            // when they are constructed.
            watched.CreateProperty(MultiHzViewModelPropertyName, out this.multiHzViewModelProperty, new MainMultiHzViewModel(this));
            watched.CreateProperty(ReflexViewModelPropertyName, out this.reflexViewModelProperty, new ReflexViewModel(this));
            watched.CreateProperty(OaeViewModelPropertyName, out this.oaeViewModelProperty, new OaeViewModel(configuration));
            watched.CreateProperty(
                OtoscopyViewModelPropertyName,
                out this.otoscopyViewModelProperty,
                new OtoscopyViewModel(this.configuration.GeneralConfiguration.PrimaryEar, new DataProvider()));

            watched.CreateProperty(PatientFullNamePropertyName, out this.patientFullName);

            // Reads AudiometryViewModel, which returns audiometryViewModelProperty.Value, so this
            // line must stay after that property is created.
            this.CommandBindings.AddRange(AudiometryViewModel.CommandBindings);

            // Set up AudiogramFormat Selector
            var audiogramFormatSelector = new EnabledItemSelector<AudiogramFormat>(new List<AudiogramFormat> { AudiogramFormat.StandardFrequency, AudiogramFormat.HighFrequency, AudiogramFormat.FullFrequency });
            // StandardFrequency is selected before the PropertyChanged handler is attached. This
            // initial selection therefore does not reach AudiogramFormatSelectorOnPropertyChanged.
            audiogramFormatSelector.SelectItem(AudiogramFormat.StandardFrequency);
            audiogramFormatSelector.PropertyChanged += this.AudiogramFormatSelectorOnPropertyChanged;
            watched.CreateProperty(AudiogramFormatSelectorPropertyName, out this.audiogramFormatSelectorProperty, audiogramFormatSelector);

            // Set up TympanometryProbeTone Selector
            var probeToneSelector = new EnabledItemSelector<ProbeTone>(new List<ProbeTone> { ProbeTone.Hz226, ProbeTone.Hz678, ProbeTone.Hz1000 });
            probeToneSelector.SelectItem(ProbeTone.Hz226);
            // Every probe tone starts disabled, with 226 Hz selected. The handler is attached only
            // after both steps.
            SetEnableItemForAllItems(probeToneSelector, false);
            probeToneSelector.PropertyChanged += this.OnTympanometryProbeToneSelectorChange;

            watched.CreateProperty(TympanometryProbeToneSelectorPropertyName, out this.tympanometryProbeToneSelectorProperty, probeToneSelector);

            // Set up ReFlexProbeTone Selector
            var reflexProbeToneSelector = new EnabledItemSelector<ProbeTone>(new List<ProbeTone> { ProbeTone.Hz226, ProbeTone.Hz678, ProbeTone.Hz1000 });
            reflexProbeToneSelector.SelectItem(ProbeTone.Hz226);
            SetEnableItemForAllItems(reflexProbeToneSelector, false);
            reflexProbeToneSelector.PropertyChanged += this.OnReflexProbeToneSelectorChange;

            watched.CreateProperty(ReflexProbeToneSelectorPropertyName, out this.reflexProbeToneSelectorProperty, reflexProbeToneSelector);

            // Set up WBType Selector
            var wbTympanometryProbeToneSelector = new EnabledItemSelector<ProbeTone>(new List<ProbeTone> { ProbeTone.Hz226, ProbeTone.Hz678, ProbeTone.Hz800, ProbeTone.Hz1000 });
            wbTympanometryProbeToneSelector.SelectItem(ProbeTone.Hz226);
            // The wideband selector offers four tones (it adds 800 Hz) and is disabled through its
            // own helper, SetEnableItemForAllWBItems.
            SetEnableItemForAllWBItems(wbTympanometryProbeToneSelector, false);
            wbTympanometryProbeToneSelector.PropertyChanged += this.OnWbTympProbeToneSelectorChange;

            watched.CreateProperty(WBTympanometryProbeToneSelectorPropertyName, out this.wbTympanometryProbeToneSelectorProperty, wbTympanometryProbeToneSelector);

            // Set up a dummy property to represent the UI refresh status. This will be set to true while the UI is actively refreshing itself.
            watched.CreateProperty(DummyUiRefreshPropertyName, out this.uIRefreshProperty);

            // Set up ItemsSelector to track visually identified open tab header
            watched.CreateProperty(SelectedTabItemIndexPropertyName, out this.selectedTabItemIndexProperty, this.GetTabIndexForTestFamily(this.mainOffice.CurrentTestFamily));
            // The starting tab index comes from mainOffice.CurrentTestFamily. The handler is
            // attached afterwards, so that initial value does not trigger
            // SelectedTabItemIndexPropertyOnPropertyChanged.
            this.selectedTabItemIndexProperty.PropertyChanged += this.SelectedTabItemIndexPropertyOnPropertyChanged;

            // Set up a property that determines if the AudiometryTab is selected or not... Basically, if this is "true", then the other tabs should be hidden.
            watched.CreateProperty(IsAudiometryTabSelectedPropertyName, out this.isAudiometryTabSelectedProperty, this.mainOffice.CurrentTestFamily.Equals(TestFamily.Audiometry));


            // Hook information panel handlers
            InformationPanelViewModel.SelectedTestChanged += this.InformationPanelViewModel_OnSelectedTestChanged;
            // These subscriptions go through InformationPanelViewModel, which must already have
            // been created as a watched property above.
            InformationPanelViewModel.CompareAudiogramsChanged += this.CompareAudiogramsChanged;
            InformationPanelViewModel.SessionSelectionChanged += this.SessionSelectionChanged;
            InformationPanelViewModel.HistoricalSelectionChanged += this.HistoricalSelectionChanged;

            watched.CreateProperty(ViewReportTooltipPropertyName, out this.viewReportTooltipProperty);
            watched.CreateProperty(PrintReportTooltipPropertyName, out this.printReportTooltipProperty);
            watched.CreateProperty(SaveReportTooltipPropertyName, out this.saveReportTooltipProperty);

            this.templateManagementViewModel = new TemplateManagementViewModel(this.ReportManager);
            this.CommandBindings.AddRange(this.templateManagementViewModel.CommandBindings);
            // The three tooltip properties are created without values. This call runs once they
            // and the template management view model exist.
            this.UpdateReportTooltips();

            // Runs before the patient, session and MainOffice holders receive their principals
            // below.
            this.UpdateState(true);

            // Hook up observers to watched mainOffice, session, and their composite properties.
            this.patientHolder.Principal = this.mainOffice.Patient;
            // The cast throws InvalidCastException if MainOffice holds a session of another type;
            // a null session passes through as null.
            this.sessionHolder.Principal = (Session)this.mainOffice.Session;
            this.mainOfficeHolder.Principal = this.mainOffice;

            // Subscribed only after the holders are populated.
            this.mainOffice.PropertyChanged += this.OnMainOfficePropertyChanged;

            var iTemplateManager = this.ReportManager?.TemplateManager;
            // The default template subscription is made only when a report manager, its template
            // manager and its DefaultTemplateInfo are all non-null.
            if (iTemplateManager?.DefaultTemplateInfo != null)
            {
                iTemplateManager.DefaultTemplateInfo.PropertyChanged += this.DefaultTemplateInfoOnPropertyChanged;
            }

            // A repository that cannot lock patient sessions exposes only SaveDraftCommand.
            // Otherwise the list is SaveDraftCommand followed by SaveCommand.
            this.saveSessionCommands = !this.mainOffice.Repository.CanLockPatientSession
                                           ? new ArrayList { SaveDraftCommand }
                                           : new ArrayList { SaveDraftCommand, SaveCommand };
            this.aboutCommands = new ArrayList { HelpCommand, AboutCommand };
            this.configureCommands = new ArrayList { ConfigurationCommand, ManageTemplatesCommand };
            this.counselCommands = new ArrayList { CounselCommand, ConfigureCounselCommand };
            this.patientLookupCommands = new ArrayList { SelectPatientCommand, CreatePatientListCommand };
            if (this.mainOffice.IsOtoAccessRepository)
            {
                // IndexOf returns 1 here, so the list becomes SelectPatientCommand,
                // SelectSessionCommand, CreatePatientListCommand.
                this.patientLookupCommands.Insert(this.patientLookupCommands.IndexOf(CreatePatientListCommand), SelectSessionCommand);
            }

            this.singleTransferCommands = new ArrayList { TransferCommand, SingleTransferCommand };
            this.batchTransferCommands = new ArrayList { ImportCommand, LocalCommand, WirelessCommand };
            this.otoscopyCommands = new ArrayList { NewOtoscopyTestCommand, EditOtoscopyTestCommand };
            base.MyPropertyChanged += this.OnMyPropertyChanged;

            // If the repository cannot save, but has a mainOffice.Session at startup, make sure any necessary fixups are performed.
            // Could occur, for example, if configured to a read-only database.
            if (!this.mainOffice.Repository.CanSaveNewPatient && this.mainOffice.Session != null)
            {
                // Calls the handler subscribed above directly, with the Session property name, as
                // if MainOffice had raised the change itself.
                this.OnMainOfficePropertyChanged(this.mainOffice, new PropertyChangedEventArgs(MainOffice.SessionPropertyName));
            }

            // Reset the flags.
            ShownTympClassicDataNotMatchWarning = false;
            ShownScreeningTympClassicDataNotMatchWarning = false;

            // These wideband subscriptions come last and depend on
            // mainWideBandTympViewModelProperty having been created above.
            this.mainWideBandTympViewModelProperty.Value.DisplayWideBandProbeToneCombobox += this.Value_DisplayWideBandProbeToneCombobox;
            this.mainWideBandTympViewModelProperty.Value.HideWideBandProbeToneCombobox += this.Value_HideWideBandProbeToneCombobox;
        }

        private void Value_DisplayWideBandProbeToneCombobox()
        {
            // Writes only when the value differs. For example, starting from Hidden and false,
            // both lines write, giving Visible and true; starting from Visible and true, neither
            // writes.
            if (!Equals(this.displayWideBandProbeToneComboboxProperty.Value, Visibility.Visible))
            {
                this.displayWideBandProbeToneComboboxProperty.Value = Visibility.Visible;
            }

            // After the block above, visibility is always Visible, so only the enabled check
            // decides whether a write happens.
            if (Equals(this.displayWideBandProbeToneComboboxProperty.Value, Visibility.Visible) && !Equals(this.isWideBandProbeToneComboboxEnabledProperty.Value, true))
            {
                this.isWideBandProbeToneComboboxEnabledProperty.Value = true;
            } 
        }

        private void Value_HideWideBandProbeToneCombobox()
        {
            // Mirrors the display handler. Starting from Visible and true, the result is Hidden
            // and false; if both already match, nothing is written.
            if (!Equals(this.displayWideBandProbeToneComboboxProperty.Value, Visibility.Hidden))
            {
                this.displayWideBandProbeToneComboboxProperty.Value = Visibility.Hidden;
            }

            if (Equals(this.displayWideBandProbeToneComboboxProperty.Value, Visibility.Hidden) && !Equals(this.isWideBandProbeToneComboboxEnabledProperty.Value, false))
            {
                this.isWideBandProbeToneComboboxEnabledProperty.Value = false;
            }
        }

        private void ConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Returns the instance created in the constructor with the report manager, which may be
        /// null.
        /// </summary>
        public TemplateManagementViewModel TemplateManagement => this.templateManagementViewModel;

        /// <summary>
        /// patientFullName is created without an initial value, so this returns whatever that
        /// property holds until it is first set.
        /// </summary>
        public string PatientFullName => this.patientFullName.Value;

        public AudiometryViewModel AudiometryViewModel => this.audiometryViewModelProperty.Value;

        public TympanometryViewModel TympanometryViewModel => this.tympanometryViewModelProperty.Value;
    }
}
