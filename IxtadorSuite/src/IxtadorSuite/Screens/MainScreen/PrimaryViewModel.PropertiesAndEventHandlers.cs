/*
 * Exposes to the main screen view the tab view models, probe-tone and audiogram selectors, command
 * lists and tab visibility flags, and reacts to events from the main office, the information panel
 * and the session and patient holders. When the main office changes its session, selected test,
 * test family, patient or devices, OnMainOfficePropertyChanged updates the local holders, moves
 * the selected tab and refreshes the selectors. In the other direction, a tab change runs SetTest,
 * which sends that tab's current test back to the main office, and then UpdateState. The
 * isSourceOfChange flag stops SetTest when the information panel starts the change, and
 * sessionTestChanged is set only while selectors are updated from session or test changes.
 */
using Ixtador.Wpf.Services;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel;
using ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz;
using ValbeLia.IxtadorSuite.Screens.MainScreen.OAE;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Otoscopy;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Reflex;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand;
using ValbeLia.IxtadorSuite.Services;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public partial class PrimaryViewModel : ViewModel
    {
        #region Public properties

        /// <summary>
        /// Each tab view model is read from its backing property on every access, so bindings see
        /// whichever instance that property currently holds.
        /// </summary>
        public MainWideBandTympanometryViewModel MainWideBandTympViewModel => mainWideBandTympViewModelProperty.Value;
        public MainMultiHzViewModel MultiHzViewModel => multiHzViewModelProperty.Value;
        public ReflexViewModel ReflexViewModel => reflexViewModelProperty.Value;
        public OaeViewModel OaeViewModel => oaeViewModelProperty.Value;
        public OtoscopyViewModel OtoscopyViewModel => otoscopyViewModelProperty.Value;
        public InformationPanelViewModel InformationPanelViewModel => informationPanelViewModelProperty.Value;

        public bool IsEditable => isEditableProperty.Value;

        public bool IsAudiometryTabSelected => isAudiometryTabSelectedProperty.Value;

        public IDialogService ConfigurationDialogService { private get; set; }

        public IDialogService CounselConfigurationDialogService { private get; set; }

        public IViewService ViewService { get; }

        public IReportManagerPlugin ReportManager { get; }

        public IDialogService PatientSelectionService { private get; set; }

        public IDialogService CreatePatientListService { private get; set; }

        /// <summary>
        /// Returns the assign-tests service of the view model behind the selected tab. The Reflex
        /// tab uses the tympanometry service. Any other tab, such as WideBand, MultiHz or Otoscopy,
        /// returns null, so callers must check for null.
        /// </summary>
        private AssignTestsService AssignTestsService
        {
            get
            {
                if (SelectedTabItemIndex == AudiometryTabIndex)
                {
                    return AudiometryViewModel.AssignTestsService;
                }
                else if (SelectedTabItemIndex == OaeTabIndex)
                {
                    return OaeViewModel.AssignTestsService;
                }
                else if (SelectedTabItemIndex == TympanometryTabIndex || SelectedTabItemIndex == ReflexTabIndex)
                {
                    return TympanometryViewModel.AssignTestsService;
                }

                return null;
            }
        }

        public IDialogService AboutService { private get; set; }

        public IDialogService NewOtoscopyTestService { get; set; }

        public IDialogService EditOtoscopyTestService { get; set; }

        /// <summary>
        /// A plain auto-property with no change notification, so views bound to it do not update
        /// when it changes later.
        /// </summary>
        public bool IsNoahPublicDataOnlyMode { get; set; }

        public bool IsSelectedDeviceEnabled => isSelectedDeviceEnabled.Value;

        public bool IsCounselMode => isCounselModeProperty.Value;

        public ArrayList SaveSessionCommands => saveSessionCommands;

        public ArrayList CounselCommands => counselCommands;

        public ArrayList ConfigureCommands => configureCommands;

        public ArrayList AboutCommands => aboutCommands;

        public ArrayList PatientLookupCommands => patientLookupCommands;

        public ArrayList SingleTransferCommands => singleTransferCommands;

        public ArrayList BatchTransferCommands => batchTransferCommands;

        public ArrayList OtoscopyCommands => otoscopyCommands;

        /// <summary>
        /// The default batch transfer command is ImportCommand itself, not a separate command
        /// object.
        /// </summary>
        public RoutedUICommand DefaultBatchTransferCommand => ImportCommand;

        /// <summary>
        /// Reading this property makes WPF query CanExecute again on all commands. It always
        /// returns true, so a binding to it serves only as a refresh trigger.
        /// </summary>
        public bool DummyUiRefresh
        {
            get
            {
                CommandManager.InvalidateRequerySuggested();
                return true;
            }
        }

        public EnabledItemSelector<AudiogramFormat> AudiogramFormatSelector =>
            audiogramFormatSelectorProperty.Value;

        public EnabledItemSelector<ProbeTone> TympanometryProbeToneSelector =>
            tympanometryProbeToneSelectorProperty.Value;

        public EnabledItemSelector<ProbeTone> WBTympanometryProbeToneSelector =>
            wbTympanometryProbeToneSelectorProperty.Value;

        public EnabledItemSelector<ProbeTone> ReflexProbeToneSelector =>
            reflexProbeToneSelectorProperty.Value;

        /// <summary>
        /// The value is stored before the follow-up steps, so the checks below see the new index.
        /// </summary>
        public int SelectedTabItemIndex
        {
            get => selectedTabItemIndexProperty.Value;

            set
            {
                selectedTabItemIndexProperty.Value = value;
                // Switching to the Audiometry tab recalculates whether the compare-audiogram panel
                // is shown.
                if (Equals(selectedTabItemIndexProperty.Value, AudiometryTabIndex))
                {
                    UpdateCompareAudiogramVisibility();
                }

                // On the WideBand tab, the probe tone chosen in the wideband selector is copied
                // into the wideband view model and its diagnostic tympanogram view model, so both
                // draw with the same tone.
                if (Equals(SelectedTabItemIndex, WideBandTabIndex))
                {
                    MainWideBandTympViewModel.ProbeTone = wbTympanometryProbeToneSelectorProperty.Value.SelectedItem.Value;
                    MainWideBandTympViewModel.ProbeTone = wbTympanometryProbeToneSelectorProperty.Value.SelectedItem.Value;
                    MainWideBandTympViewModel.DiagnosticTympanogramViewModel.WideBandSelectedProbeTone =
                        wbTympanometryProbeToneSelectorProperty.Value.SelectedItem.Value;
                }
            }
        }

        /// <summary>
        /// Reading returns the Value of the selector's selected item, and writing selects through
        /// SelectItem, so the selector stays the single store for the current tone. The wideband
        /// and reflex properties below work the same way.
        /// </summary>
        public ProbeTone CurrentTympanometryProbeTone
        {
            get => tympanometryProbeToneSelectorProperty.Value.SelectedItem.Value;
            set => tympanometryProbeToneSelectorProperty.Value.SelectItem(value);
        }

        public ProbeTone CurrentWBTympanometryProbeTone
        {
            get => wbTympanometryProbeToneSelectorProperty.Value.SelectedItem.Value;
            set => wbTympanometryProbeToneSelectorProperty.Value.SelectItem(value);
        }

        public ProbeTone CurrentReflexProbeTone
        {
            get => reflexProbeToneSelectorProperty.Value.SelectedItem.Value;
            set => reflexProbeToneSelectorProperty.Value.SelectItem(value);
        }

        public string ViewReportTooltip => viewReportTooltipProperty.Value;

        public string PrintReportTooltip => printReportTooltipProperty.Value;

        public string SaveReportTooltip => saveReportTooltipProperty.Value;

        /// <summary>
        /// Stored on the MainOffice singleton, so every reader of MainOffice.Instance shares this
        /// flag.
        /// </summary>
        public bool IsPatientSelection
        {
            get => MainOffice.Instance.IsPatientSelection;
            set => MainOffice.Instance.IsPatientSelection = value;
        }

        /// <summary>
        /// Reset to false on each session change, so a mismatch warning can show again for the new
        /// session.
        /// </summary>
        public bool ShownTympClassicDataNotMatchWarning { get; set; }
        public bool ShownScreeningTympClassicDataNotMatchWarning { get; set; }

        /// <summary>
        /// The getter recalculates CanWideBandTabDisplay and writes the result to the backing
        /// property on every read. A value assigned through the setter lasts only until the next
        /// read. The MultiHz and Reflex visibility properties work the same way.
        /// </summary>
        public bool IsWideBandTabVisible
        {
            get
            {
                displayWBTabProperty.Value = CanWideBandTabDisplay();
                return displayWBTabProperty.Value;
            }

            set => displayWBTabProperty.Value = value;
        }

        public Visibility DisplayWideBandProbeToneCombobox
        {
            get => displayWideBandProbeToneComboboxProperty.Value;
            set => displayWideBandProbeToneComboboxProperty.Value = value;
        }

        public bool IsWideBandProbeToneComboboxEnabled
        {
            get => isWideBandProbeToneComboboxEnabledProperty.Value;
            set => isWideBandProbeToneComboboxEnabledProperty.Value = value;
        }

        public bool IsMultiHzTabVisible
        {
            get
            {
                displayMultiHzTabProperty.Value = CanMultiHzTabDisplay();
                return displayMultiHzTabProperty.Value;
            }

            set => displayMultiHzTabProperty.Value = value;
        }

        public bool IsReflexTabVisible
        {
            get
            {
                displayReflexTabProperty.Value = CanReflexTabDisplay();
                return displayReflexTabProperty.Value;
            }

            set => displayReflexTabProperty.Value = value;
        }

        public bool IoActivity => ioActivityProperty.Value;

        #endregion

        #region Private methods

        /// <summary>
        /// A null test is ignored, which leaves the current test and tab as they are.
        /// </summary>
        private void InformationPanelViewModel_OnSelectedTestChanged(Test test)
        {
            if (test == null)
            {
                return;
            }

            // Set while the tab index is changed here, so the tab-change handler skips SetTest and
            // the test just chosen in the information panel is not replaced by the tab's own
            // current test.
            isSourceOfChange = true;

            mainOffice.SetCurrentTest(test, null);

            // Update tab and display corresponding information.
            SelectedTabItemIndex = GetTabIndexForTestFamily(mainOffice.CurrentTestFamily);

            isSourceOfChange = false;
        }

        /// <summary>
        /// If the main office cannot build a compare session from the chosen historical sessions,
        /// the compare-audiogram panel is collapsed.
        /// </summary>
        private void HistoricalSelectionChanged(IEnumerable<Session> selectedSessions, Session currentSession)
        {
            if (!mainOffice.CreateCompareAudiogramSession(selectedSessions, currentSession))
            {
                InformationPanelViewModel.CompareAudiogramViewModel.IsExpanded = false;
            }
        }

        private void SessionSelectionChanged(Session selectedSession)
        {
            mainOffice.SetPatientSession(selectedSession);
        }

        /// <summary>
        /// Each flag is assigned through its setter with a freshly calculated value, which also
        /// stores it in the backing properties that the view observes.
        /// </summary>
        private void OnUpdateOptionalTabsVisibility()
        {
            IsWideBandTabVisible = CanWideBandTabDisplay();
            IsMultiHzTabVisible = CanMultiHzTabDisplay();
            IsReflexTabVisible = CanReflexTabDisplay();
        }

        private void CompareAudiogramsChanged(IEnumerable<Session> selectedSessions, Session selectedSession)
        {
            // A null argument, or a sequence that is not an IList, is treated as empty here.
            // Either way the code takes the newest-session branch below.
            IList<Session> sessions = selectedSessions as IList<Session> ?? new List<Session>();

            // We prepare the SuiteSession only in the case where there is at least one session in the list.
            // Otherwise we set the patient session to the newest session with audiology.
            if (!sessions.Any())
            {
                mainOffice.SetPatientNewestSessionWithAudiology();
            }
            else
            {
                mainOffice.CreateCompareAudiogramSession(sessions, selectedSession);
            }
        }

        /// <summary>
        /// Setting the refresh flag to false and then true raises a change even when it was already
        /// true, so bindings on it are read again whenever the selected-device enabled state
        /// changes.
        /// </summary>
        private void OnMyPropertyChanged(string obj)
        {
            if (PrimaryViewModel.IsSelectedDeviceEnabledPropertyName == obj)
            {
                uIRefreshProperty.Value = false;
                uIRefreshProperty.Value = true;
            }
        }

        private void OnMainOfficePropertyChanged(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var propertyName = propertyChangedEventArgs.PropertyName;

            // A new session updates the holder, moves the tab to the session's current test
            // family, loads the session into the information panel, resets the warning flags and
            // recalculates which optional tabs are shown.
            if (propertyName == MainOffice.SessionPropertyName)
            {
                // Compare sessions skip SetShelbyAudSession, and so does a null session.
                if (mainOffice.Session != null && !mainOffice.Session.IsCompareSession)
                {
                    mainOffice.SetShelbyAudSession();
                }

                sessionHolder.Principal = mainOffice.Session;

                SelectedTabItemIndex = GetTabIndexForTestFamily(mainOffice.CurrentTestFamily);

                InformationPanelViewModel.SetSession(sessionHolder.Principal);
                ShownTympClassicDataNotMatchWarning = false;
                ShownScreeningTympClassicDataNotMatchWarning = false;

                OnUpdateOptionalTabsVisibility();
            }
            else if (propertyName == MainOffice.CurrentSelectedTestPropertyName)
            {
                // Only an audiometry test family refreshes the audiogram format selector.
                if (Equals(mainOffice.CurrentTestFamily, TestFamily.Audiometry))
                {
                    SetAudiogramFormatSelector();
                }

                // For any tympanometry-type test, the optional tabs are recalculated and the probe
                // tone is copied into the reflex or tympanometry selector to match the test
                // family. The sessionTestChanged flag marks that these selector changes come from
                // the test, not from the user.
                if (mainOffice.CurrentSelectedTest is ITympanometry t)
                {
                    sessionTestChanged = true;
                    OnUpdateOptionalTabsVisibility();

                    if (Equals(mainOffice.CurrentTestFamily, TestFamily.Reflex))
                    {
                        CurrentReflexProbeTone = t.ProbeTone;
                    }
                    else if (Equals(mainOffice.CurrentTestFamily, TestFamily.Tympanometry))
                    {
                        CurrentTympanometryProbeTone = t.ProbeTone;
                    }

                    sessionTestChanged = false;
                }
            }
            else if (propertyName == MainOffice.CurrentTestFamilyPropertyName)
            {
                // The tab index is assigned only when it differs, which avoids running the
                // setter's side effects again, such as the compare-audiogram update or the
                // wideband probe tone copy.
                var tabIndex = GetTabIndexForTestFamily(mainOffice.CurrentTestFamily);
                if (!Equals(SelectedTabItemIndex, tabIndex))
                {
                    SelectedTabItemIndex = tabIndex;
                }
            }
            else if (propertyName == MainOffice.PatientPropertyName)
            {
                patientHolder.Principal = mainOffice.Patient;

                OnUpdateOptionalTabsVisibility();
            }
            else if (propertyName == MainOffice.AudiometerPropertyName)
            {
                SetSelectedDevice();
            }
            else if (propertyName == MainOffice.TympanometerPropertyName)
            {
                SetSelectedDevice();
            }
        }

        /// <summary>
        /// Picks the device for the current test family: the tympanometer for Tympanometry, Reflex,
        /// MultiHz and WideBand, the OAE screener for OAE, and the audiometer for every other
        /// family, including Audiometry and Otoscopy.
        /// </summary>
        private void SetSelectedDevice()
        {
            var currentTestFamily = mainOffice.CurrentTestFamily;
            if (ObjectUtil.EqualsOneOf(currentTestFamily, TestFamily.Tympanometry, TestFamily.Reflex,
                    TestFamily.MultiHz, TestFamily.WideBand))
            {
                selectedDeviceHolder.Principal = MainOffice.Instance.Tympanometer;
            }
            else if (currentTestFamily.Equals(TestFamily.OAE))
            {
                selectedDeviceHolder.Principal = MainOffice.Instance.OaeScreener;
            }
            else
            {
                selectedDeviceHolder.Principal = MainOffice.Instance.Audiometer;
            }
        }

        /// <summary>
        /// Takes the current test from the view model of the current family and passes it, with the
        /// family, to the main office.
        /// </summary>
        private void SetTest()
        {
            var currentFamily = GetCurrentTestFamily();
            // Updated before the test lookup, so IsAudiometryTabSelected follows the family even
            // when no test is found.
            isAudiometryTabSelectedProperty.Value = currentFamily.Equals(TestFamily.Audiometry);

            // Stays null for any family not listed below, and the main office then gets a null
            // test with that family.
            Test test = null;
            if (currentFamily.Equals(TestFamily.Audiometry))
            {
                test = audiometryViewModelProperty.Value.CurrentTest.Test;
            }
            else if (currentFamily.Equals(TestFamily.Tympanometry))
            {
                test = tympanometryViewModelProperty.Value.CurrentTest?.Test;
            }
            else if (currentFamily.Equals(TestFamily.WideBand))
            {
                // WideBand has no per-tab current test. The first WideBandTympanometry in the
                // session's test list is used, and the result is null when there is no session or
                // no test list.
                test = mainOffice.Session?.Tests?.ToList()?.Find<WideBandTympanometry>();
            }
            else if (currentFamily.Equals(TestFamily.MultiHz))
            {
                test = multiHzViewModelProperty.Value.CurrentTest?.Test;
            }
            else if (currentFamily.Equals(TestFamily.Reflex))
            {
                test = reflexViewModelProperty.Value.CurrentTest.Test;
            }
            else if (currentFamily.Equals((TestFamily.Otoscopy)))
            {
                test = otoscopyViewModelProperty.Value.CurrentTest;
            }
            else if (currentFamily.Equals(TestFamily.OAE))
            {
                test = OaeViewModel.CurrentTabData.Test;
            }

            mainOffice.SetCurrentTest(test, currentFamily);
        }

        /// <summary>
        /// SetTest is skipped while the information panel is driving the change. UpdateState runs
        /// in both cases, so the device and selectors always follow the new tab.
        /// </summary>
        private void SelectedTabItemIndexPropertyOnPropertyChanged(object sender,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (!isSourceOfChange)
            {
                SetTest();
            }

            UpdateState(false);
        }

        /// <summary>
        /// The device is chosen before the selectors are updated. isFromConstructor is only passed
        /// on to UpdateSelectors.
        /// </summary>
        private void UpdateState(bool isFromConstructor)
        {
            SetSelectedDevice();

            UpdateSelectors(isFromConstructor);
        }

        /// <summary>
        /// Runs when the session's tests change. It refreshes the probe-tone and audiogram-format
        /// selectors and the compare-audiogram visibility, with sessionTestChanged set only during
        /// these updates.
        /// </summary>
        private void OnSessionTestsChangedEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            sessionTestChanged = true;
            UpdateProbeToneSelectors();
            SetAudiogramFormatSelector();
            UpdateCompareAudiogramVisibility();
            sessionTestChanged = false;
        }

        /// <summary>
        /// The full name is rebuilt from the patient in the holder, not from the event source.
        /// </summary>
        private void OnPatientNameChangedEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            patientFullName.Value = PatientUtil.GetFullName(patientHolder.Principal);
        }

        /// <summary>
        /// Asks the audiometry view model to reload its data so the graph is redrawn.
        /// </summary>
        private void MainOffice_RefreshAudiometryGraphDisplay()
        {
            AudiometryViewModel.UpdateData();
        }

        /// <summary>
        /// Static, like the handlers below, so it uses no view model state and only shows the main
        /// office's phrase as a whisper.
        /// </summary>
        private static void OnMainOfficeStatusEvent(string phrase)
        {
            WhisperUtil.ShowWhisper(phrase, 2.5, 2d);
        }

        /// <summary>
        /// A null violation is ignored. Otherwise its ToString text is shown as a collective
        /// warning.
        /// </summary>
        private static void OnMainOfficeViolationEvent(Violation violation)
        {
            if (violation == null)
            {
                return;
            }

            MessageBoxUtil.ShowCollectiveWarnings(violation.ToString());
        }

        /// <summary>
        /// Null or empty messages are ignored. Other messages get a new line added and are shown as
        /// a collective warning. The unsupported-test handler below behaves the same way.
        /// </summary>
        private static void OnUnsupportedDeviceVersionErrorEvent(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            MessageBoxUtil.ShowCollectiveWarnings(errorMessage.AddNewLine());
        }

        private static void OnMainOfficeUnsupportedTestEvent(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            MessageBoxUtil.ShowCollectiveWarnings(errorMessage.AddNewLine());
        }

        /// <summary>
        /// Only the Busy error type produces a message, using the instrument-busy resource text.
        /// Every other error type returns without showing anything.
        /// </summary>
        private static void OnInstrumentErrorEvent(Instruments.Common.SpiritInstrumentErrorTypes errorType)
        {
            string phrase;
            if (errorType == Instruments.Common.SpiritInstrumentErrorTypes.Busy)
            {
                phrase = Properties.Resources.InstrumentBusyPhrase;
            }
            else
            {
                return;
            }

            MessageBoxUtil.ShowWarning(phrase.AddNewLine(), null, "");
        }

        /// <summary>
        /// Any property change on the default template info refreshes the view, print and save
        /// report tooltips, whatever the property name is.
        /// </summary>
        private void DefaultTemplateInfoOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateReportTooltips();
        }

        #endregion
    }
}
