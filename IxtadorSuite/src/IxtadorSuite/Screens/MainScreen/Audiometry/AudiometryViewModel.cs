/*
 * Runs the audiometry screen. It holds one child view model per test view and one tab-data object
 * per tab, and keeps the selected tab in step with the test that the shared MainOffice has
 * selected. A session change calls UpdateTabs, which gives each tab its matching test from the
 * session, and then SetSelectedTab, which picks the tab for MainOffice's current test. A tab
 * picked in the UI goes back through TabDatasOnItemPropertyChanged to MainOffice.SetCurrentTest.
 * The sessionTestChanged flag keeps those paths from pushing a selection back while MainOffice is
 * the source of the change. The class also runs batch transfers (local folder, file import and
 * wireless device), each ending in the assign-tests dialog and then a patient refresh or switch.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ValbeLia.BluetoothCommunication;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.Ambient;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.PureToneViews;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.ScreeningViews;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.SpeechViews;
using ValbeLia.IxtadorSuite.Services;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.Util;
using NLog;
using Telerik.Windows.Diagrams.Core;
using AudiometryToneViewModel = ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.PureToneViews.AudiometryToneViewModel;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;
using Ixtador.Wpf.Services;
using AudiometerType = ValbeLia.GaldaLin.Domain.Model.AudiometerType;
using IConfiguration = ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.IConfiguration;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry
{
    /// <summary>
    /// Inherits ViewModel, which provides the OnPropertyChangedEvent callback,
    /// RaisePropertyChangedEvent and the MyPropertyChanged event this class raises and listens to.
    /// </summary>
    public class AudiometryViewModel : ViewModel
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Owner type passed to GuiUtil.CreateRoutedUICommand for the three batch commands at the
        /// end of the class.
        /// </summary>
        private static readonly Type ClassType = typeof(AudiometryViewModel);

        #region Property Names

        /// <summary>
        /// The name is taken from the lambda, so renaming the property keeps this string and the
        /// change notifications in step.
        /// </summary>
        public static readonly string IoActivityOccurringPropertyName =
            GetPropertyName(x => x.IoActivityOccurring);

        /// <summary>
        /// Set to true by ioActivity when an I/O event arrives and set back to false by
        /// ioActivity's second action; no other code writes it.
        /// </summary>
        private readonly Property<bool> ioActivityOccurringProperty;
        /// <summary>
        /// Built with a raise action, a clear action and 3000. OnEvent is called by audiometer I/O
        /// events and also by the save step of WirelessBatchDataExecuted.
        /// </summary>
        private readonly EventHystereses ioActivity;
        /// <summary>
        /// These are the values SelectedTabIndex compares against. They are not positions in
        /// tabDatas: only index 0 (the audiogram) matches its position, which is what GetTabData
        /// relies on when it reads tabDatas[AudiogramTabIndex].
        /// </summary>
        public const int AudiogramTabIndex = 0;
        public const int FineResolutionTabIndex = 1;
        public const int ScreeningTabIndex = 2;
        public const int SpeechTablesTabIndex = 3;
        public const int SpeechAudiogramTabIndex = 4;
        public const int AmbientTabIndex = 5;

        public static readonly string SelectedTabIndexPropertyName = GetPropertyName(x => x.SelectedTabIndex);
        private readonly Property<int> selectedTabIndexProperty;

        public static readonly string AudiogramFormatPropertyName = GetPropertyName(x => x.AudiogramFormat);
        private readonly Property<AudiogramFormat> audiogramFormatProperty;

        #endregion

        /// <summary>
        /// The typed getters cast entries out of this dictionary on every access. The Audiogram
        /// entry is swapped for a new instance when AudiogramFormat changes, so callers should not
        /// keep the old reference.
        /// </summary>
        private readonly IDictionary<AudiometryTestViews, ViewModel> viewModels;
        /// <summary>
        /// ItemPropertyChanged on this collection forwards each tab's own property changes, which
        /// is how a tab picked in the UI reaches TabDatasOnItemPropertyChanged.
        /// </summary>
        private readonly ObservableCollectionEx<AudiometryTabViewData> tabDatas;
        private IAudiometer audiometer;
        /// <summary>
        /// Set to true by a session change and left true until the next CurrentSelectedTest change
        /// in MainOffice clears it. While it is true, SetSelectedTab does not push its tab's test
        /// to MainOffice, and a tab selection pushes only a test that differs from MainOffice's
        /// current one.
        /// </summary>
        private bool sessionTestChanged;

        private readonly MainOffice mainOffice;
        private readonly IConfiguration configuration;
        private readonly Ambient.NoiseMonitoringViewModel noiseMonitoringViewModel;

        private readonly WirelessAmtasFlex wirelessFlex;
        private readonly AssignTestsService assignTestsService;
        private readonly IDataProvider dataProvider;

        #region Construction

        /// <summary>
        /// Order matters. The three Property fields are created before UpdateTabs and
        /// SetSelectedTab run, because both write SelectedTabIndex. The ioActivity lambdas read
        /// ioActivityOccurringProperty only later, when an event fires.
        /// </summary>
        public AudiometryViewModel(IConfiguration configuration)
        {
            viewModels = new Dictionary<AudiometryTestViews, ViewModel>();
            BatchCommands = new ObservableCollection<RoutedUICommand>();
            Name = Resources.AudiometryPhrase;
            IsEnabled = true;

            mainOffice = MainOffice.Instance;
            this.configuration = configuration;
            assignTestsService = new AssignAudiometryTestService();

            // This same provider is passed to each AudiometryToneViewModel, including the one
            // rebuilt in OnMyPropertyChanged, so the audiogram always shares the session holder
            // watched here.
            dataProvider = new DataProvider();
            dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnSessionTestsChangedEvent;

            // Create ViewModel objects and add them to the dictionary so they can be easily referenced
            viewModels.Add(AudiometryTestViews.Audiogram, new AudiometryToneViewModel(this.configuration,
                AudiogramFormat.StandardFrequency, mainOffice, dataProvider));
            // The Audiogram entry was added just above with StandardFrequency. The
            // audiogramFormatProperty value is only used when the model is rebuilt.
            viewModels.Add(AudiometryTestViews.SpeechTables, new SpeechViewModel(mainOffice));
            viewModels.Add(AudiometryTestViews.SpeechAudiogram, new SpeechAudiogramViewModel(mainOffice));
            viewModels.Add(AudiometryTestViews.FineResolution, new FineResolutionViewModel(mainOffice));
            viewModels.Add(AudiometryTestViews.AudiometryScreening, new ScreeningViewModel());
            // Kept in a field as well. It is the same instance that the Ambient entry and the
            // NoiseMonitoringViewModel getter return.
            noiseMonitoringViewModel = new NoiseMonitoringViewModel(mainOffice);
            viewModels.Add(AudiometryTestViews.Ambient, noiseMonitoringViewModel);

            // The first action raises the flag at once. The second queues the clear on the
            // application dispatcher at ApplicationIdle priority, so the flag drops only after
            // pending UI work. The ?. skips the clear when no dispatcher is present.
            ioActivity = new EventHystereses(() => ioActivityOccurringProperty.Value = true, () =>
            {
                var dispatcher = Application.Current.Dispatcher;
                dispatcher?.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    ioActivityOccurringProperty.Value = false));
            }, 3000);

            // The audiometer may be null at startup. OnMainOfficePropertyChanged reads it again
            // and subscribes when MainOffice reports a new audiometer.
            audiometer = mainOffice.Audiometer;
            if (audiometer != null)
                audiometer.IoActivityEvent += ioActivity.OnEvent;

            // mainOffice.WirelesFlex must be non-null here because it is dereferenced to attach
            // OnMessageReceived.
            wirelessFlex = mainOffice.WirelesFlex;
            wirelessFlex.MessageReceived += OnMessageReceived;

            // Each created property reports its changes through OnPropertyChangedEvent. Only the
            // I/O flag is given an explicit starting value (false).
            var propertyFactory = new PropertyFactory<AudiometryViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(IoActivityOccurringPropertyName, out ioActivityOccurringProperty, false);
            propertyFactory.CreateProperty(SelectedTabIndexPropertyName, out selectedTabIndexProperty);
            propertyFactory.CreateProperty(AudiogramFormatPropertyName, out audiogramFormatProperty);

            // The audiogram tab starts selected, so CurrentTest returns a tab even before any
            // session is loaded.
            AudiogramData = new AudiometryTabViewData(AudiometryTestTypes.Audiogram, AudiogramTabIndex)
            {
                IsSelected = true,
            };
            // Fine resolution is tagged PureToneLowFrequency; screening and ambient are both
            // tagged AutomatedAudiometry.
            SpeechTablesData = new AudiometryTabViewData(AudiometryTestTypes.SpeechTables, SpeechTablesTabIndex,
                null, TestType.Speech);
            SpeechAudiogramData = new AudiometryTabViewData(AudiometryTestTypes.SpeechAudiogram,
                SpeechAudiogramTabIndex, null, TestType.Speech);
            FineResolutionData = new AudiometryTabViewData(AudiometryTestTypes.FineResolution, FineResolutionTabIndex,
                null, TestType.PureToneLowFrequency);
            ScreeningData = new AudiometryTabViewData(AudiometryTestTypes.Screening, ScreeningTabIndex,
                null, TestType.AutomatedAudiometry);
            AmbientData = new AudiometryTabViewData(AudiometryTestTypes.Ambient, AmbientTabIndex,
                null, TestType.AutomatedAudiometry);

            // The order here fixes the search order of CurrentTest. It differs from the tab index
            // constants except for the audiogram at position 0.
            tabDatas = new ObservableCollectionEx<AudiometryTabViewData>
            {
                AudiogramData,
                SpeechTablesData,
                SpeechAudiogramData,
                FineResolutionData,
                ScreeningData,
                AmbientData
            };

            // Attached after the tabs are filled, so the IsSelected set in the initializer above
            // does not reach the handler.
            tabDatas.ItemPropertyChanged += TabDatasOnItemPropertyChanged;

            // UpdateTabs runs first so that the tab SetSelectedTab finds already holds the
            // session's test.
            UpdateTabs();
            SetSelectedTab();

            // Subscribed last, so MainOffice changes and own-property changes are handled only on
            // a fully built instance.
            mainOffice.PropertyChanged += OnMainOfficePropertyChanged;
            MyPropertyChanged += OnMyPropertyChanged;
        }

        /// <summary>
        /// Refreshes the speech tables, speech audiogram and fine resolution children only. The
        /// ambient child is refreshed from UpdateTabs instead.
        /// </summary>
        public void UpdateData()
        {
            SpeechAudiometryViewModel.Refresh();
            SpeechAudiogramViewModel.Refresh();
            FineResolutionViewModel.Refresh();
        }

        #endregion

        #region Properties

        public bool IoActivityOccurring
        {
            get { return ioActivityOccurringProperty.Value; }
        }

        /// <summary>
        /// Read from the dictionary each time because OnMyPropertyChanged replaces this entry. The
        /// as cast gives null if the entry is of another type.
        /// </summary>
        public AudiometryToneViewModel AudiometryToneViewModel
        {
            get
            {
                return viewModels[AudiometryTestViews.Audiogram] as AudiometryToneViewModel;
            }
        }

        public FineResolutionViewModel FineResolutionViewModel
        {
            get
            {
                return viewModels[AudiometryTestViews.FineResolution] as FineResolutionViewModel;
            }
        }

        public SpeechViewModel SpeechAudiometryViewModel
        {
            get
            {
                return viewModels[AudiometryTestViews.SpeechTables] as SpeechViewModel;
            }
        }

        public SpeechAudiogramViewModel SpeechAudiogramViewModel
        {
            get
            {
                return viewModels[AudiometryTestViews.SpeechAudiogram] as SpeechAudiogramViewModel;
            }
        }

        public ScreeningViewModel ScreeningViewModel
        {
            get
            {
                return viewModels[AudiometryTestViews.AudiometryScreening] as ScreeningViewModel;
            }
        }

        public NoiseMonitoringViewModel NoiseMonitoringViewModel
        {
            get
            {
                return viewModels[AudiometryTestViews.Ambient] as NoiseMonitoringViewModel;
            }
        }

        /// <summary>
        /// OnMyPropertyChanged reacts to this property's name by disposing and rebuilding the
        /// audiogram view model with the new format.
        /// </summary>
        public AudiogramFormat AudiogramFormat
        {
            get { return audiogramFormatProperty.Value; }
            set { audiogramFormatProperty.Value = value; }
        }

        public AudiometryTabViewData AudiogramData { get; }
        public AudiometryTabViewData SpeechTablesData { get; }
        public AudiometryTabViewData SpeechAudiogramData { get; }
        public AudiometryTabViewData FineResolutionData { get; }
        public AudiometryTabViewData ScreeningData { get; }
        public AudiometryTabViewData AmbientData { get; }

        /// <summary>
        /// Returns the first selected tab in tabDatas order, or null when no tab is selected (for
        /// example, after SelectedTabIndex was set to a value outside 0 to 5).
        /// </summary>
        public AudiometryTabViewData CurrentTest
        {
            get
            {
                return tabDatas.FirstOrDefault(x => x.IsSelected);
            }
        }

        /// <summary>
        /// Setting a value selects exactly one tab for indices 0 to 5 and clears all the others.
        /// For example, 3 selects SpeechTablesData and deselects the rest.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                return selectedTabIndexProperty.Value;
            }
            set
            {
                // The early return also ends the loop back from TabDatasOnItemPropertyChanged.
                // That handler sets SelectedTabIndex to the index already stored here.
                if (value == selectedTabIndexProperty.Value)
                    return;

                // Stored before the IsSelected flags change, so the re-entrant call made from the
                // tab's change event sees an equal value and returns.
                selectedTabIndexProperty.Value = value;

                AudiogramData.IsSelected = value == AudiogramTabIndex;
                SpeechTablesData.IsSelected = value == SpeechTablesTabIndex;
                SpeechAudiogramData.IsSelected = value == SpeechAudiogramTabIndex;
                FineResolutionData.IsSelected = value == FineResolutionTabIndex;
                ScreeningData.IsSelected = value == ScreeningTabIndex;
                AmbientData.IsSelected = value == AmbientTabIndex;
            }
        }

        public bool BatchCommandVisible { get; private set; }

        public ObservableCollection<RoutedUICommand> BatchCommands { get; }

        /// <summary>
        /// Chooses the local command when the local program is installed, otherwise the import
        /// command.
        /// </summary>
        public RoutedUICommand DefaultBatchCommand
        {
            get
            {
                return BluetoothCommunicationUtil.IsIxtadorAmtasInstalledLocally ? FlexLocalBatchCommand : FlexImportBatchCommand;
            }
        }

        public AssignTestsService AssignTestsService
        {
            get
            {
                return assignTestsService;
            }
        }
        #endregion

        public void UpdateOverlays()
        {
            AudiometryToneViewModel.UpdateOverlays();
        }

        #region Private Implementation

        /// <summary>
        /// Rebuilds every tab from the session. The tab is reselected only when audiometry is the
        /// active family. The flag stays true after this, so SetSelectedTab will not push the test
        /// back to MainOffice.
        /// </summary>
        private void OnSessionTestsChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            sessionTestChanged = true;
            UpdateTabs();

            if (mainOffice.CurrentTestFamily.Equals(TestFamily.Audiometry))
                SetSelectedTab();
        }

        /// <summary>
        /// Handles two MainOffice changes: a new audiometer, whose I/O events are then routed to
        /// the hysteresis, and a new current test while audiometry is active.
        /// </summary>
        private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;

            if (MainOffice.AudiometerPropertyName == propertyName)
            {
                audiometer = mainOffice.Audiometer;
                if (audiometer != null)
                    audiometer.IoActivityEvent += ioActivity.OnEvent;
            }
            else if (propertyName == MainOffice.CurrentSelectedTestPropertyName &&
                     mainOffice.CurrentTestFamily.Equals(TestFamily.Audiometry))
            {
                // The flag is true only while SetSelectedTab runs. This stops SetSelectedTab from
                // calling SetCurrentTest for the test MainOffice itself just selected. Afterwards
                // the flag is cleared so that later tab picks push their test again.
                sessionTestChanged = true;
                SetSelectedTab();
                sessionTestChanged = false;
            }
        }

        /// <summary>
        /// Reacts only when a tab's IsSelected turns true while audiometry is the active family. A
        /// deselection or any other property change is ignored.
        /// </summary>
        private void TabDatasOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != TabViewData.IsSelectedPropertyName)
                return;

            AudiometryTabViewData current = sender as AudiometryTabViewData;

            if (current == null)
                return;

            // Should only be called with no other tab has been selected.
            if (!current.IsSelected)
                return;
            if (!mainOffice.CurrentTestFamily.Equals(TestFamily.Audiometry))
                return;

            // Keeps the index in step with a tab picked in the UI. When this was triggered by the
            // SelectedTabIndex setter itself, the value is equal and the setter returns at once.
            SelectedTabIndex = current.TabIndex;

            // Pushes the tab's test to MainOffice unless a session-driven update is in progress
            // and MainOffice already holds that same test. With the flag false, the push always
            // happens.
            if (!sessionTestChanged || !Equals(current.Test, mainOffice.CurrentSelectedTest))
                mainOffice.SetCurrentTest(current.Test, TestFamily.Audiometry);
        }

        private void UpdateTabs()
        {
            // Since no active test was selected in current session, that indicates no data has been 
            // saved. Clear the test status from all tabs and return.
            var tests = mainOffice.Session?.Tests.ToList();
            // A missing session and a session with no tests both clear every tab's test and select
            // the audiogram tab.
            if (tests == null || !tests.Any())
            {
                tabDatas.ForEach(tb => tb.Set(null));
                SelectedTabIndex = AudiogramTabIndex;
                return;
            }

            // The tests in the current session are the sessions under test. They could be
            // a re-visit to a patient or the beginning of a new patient.
            AudiogramData.Set(tests.Find<SoundAudiometry>());
            // Picks a Speech test that has at least one measure other than the two word
            // recognition score kinds. A speech test holding only word recognition scores is not
            // chosen here.
            var speech = tests.Find<Speech>(x =>
                x.SpeechMeasures.FirstOrDefault(y => !y.SpeechMeasurement.EqualsOneOf(SpeechMeasurement.WordRecognitionScoreMultiSyllabic,
                    SpeechMeasurement.WordRecognitionScoreSingleSyllabic)) != null);
            var quickSinTest = tests.Find<QuickSinTest>();
            var bkbTest = tests.Find<BkbTest>();
            var acousticContrastThresholdTest = tests.Find<AcousticContrastThresholdTest>();

            // Priority for the speech tables tab: the filtered speech test, then QuickSin, then
            // BKB, then acoustic contrast threshold. Only the first one found is used.
            if (speech != null)
                SpeechTablesData.Set(speech);
            else if (quickSinTest != null)
                SpeechTablesData.Set(quickSinTest);
            else if (bkbTest != null)
                SpeechTablesData.Set(bkbTest);
            else if (acousticContrastThresholdTest != null)
                SpeechTablesData.Set(acousticContrastThresholdTest);

            // Clears a test left over from an earlier session when none of the four kinds is
            // present now.
            if (speech == null && quickSinTest == null && bkbTest == null && acousticContrastThresholdTest == null &&
                SpeechTablesData.Test != null)
                SpeechTablesData.Set(null);

            // Session is non-null from here on, because tests came from it. A speech test with
            // Stenger data overrides the choice above with the first Speech test in the list,
            // whatever its measures.
            if (mainOffice.Session.FindTest<Speech>(x => x.Stenger != null) != null)
                SpeechTablesData.Set(tests.Find<Speech>());

            // This only ever enables the audiogram tab. The disabling happens in GetTabData for a
            // screening-only session.
            if (mainOffice.Session.FindTest<StengerTest>(x => x.Stenger != null) != null)
                AudiogramData.SetIsEnabled(true);

            // The speech audiogram takes the first Speech test with no filter on measures, so it
            // may hold the same test as the speech tables tab.
            SpeechAudiogramData.Set(tests.Find<Speech>());
            var soundAudiometry = tests.Find<SoundAudiometry>();
            // The fine resolution tab only holds a sound audiometry test from an audiometer other
            // than a Norrinix, or one whose instrument description is the Flex phrase; otherwise it
            // is cleared.
            FineResolutionData.Set(IsValidFineResolutionDataDeviceSource(soundAudiometry) ? soundAudiometry : null);
            // Only a classification that carries screening data fills the screening tab; otherwise
            // the tab is cleared.
            ScreeningData.Set(tests.Find<AudiometryClassification>(t => t.AmtasScreening != null));

            // The ambient tab is set from the session's noise monitoring test (or null), and its
            // child view model refreshes its own data.
            var noiseMon = mainOffice.Session.FindTest<NoiseMonitoring>();
            AmbientData.Set(noiseMon);
            NoiseMonitoringViewModel.UpdateData();
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a test counts when its originating audiometer
        /// is known and is not that one excluded type, or when its description equals the Flex
        /// phrase. For example, an unknown origin with the Flex description is accepted. A null
        /// test is rejected.
        /// </summary>
        private static bool IsValidFineResolutionDataDeviceSource(IAudiometry test)
        {
            if (test == null)
                return false;

            return test.OriginatingAudiometer != null && !test.OriginatingAudiometer.Equals(AudiometerType.Norrinix) ||
                   Equals(test.InstrumentDescription, new ShortText(Resources.FlexPhrase));
        }

        /// <summary>
        /// Does nothing unless audiometry is the active family. It then loads MainOffice's current
        /// test into its tab, selects that tab and refreshes the audiogram overlays.
        /// </summary>
        private void SetSelectedTab()
        {
            if (!mainOffice.CurrentTestFamily.Equals(TestFamily.Audiometry))
                return;

            var test = mainOffice.CurrentSelectedTest;
            var currentTab = GetTabData(test);

            // A test type with no matching tab leaves the selection and the overlays unchanged.
            if (currentTab == null)
                return;

            // When MainOffice has no current test, the tab is the audiogram tab, and this call
            // clears that tab's test.
            currentTab.Set(test);
            SelectedTabIndex = currentTab.TabIndex;

            // Update selected test in MainOffice so that it knows the test we are interested in.
            if (mainOffice.CurrentTestFamily.Equals(TestFamily.Audiometry) && !sessionTestChanged)
                mainOffice.SetCurrentTest(currentTab.Test, TestFamily.Audiometry);

            UpdateOverlays();
        }

        /// <summary>
        /// Maps a test to its tab. Where two tabs can show the same kind of test, the tab already
        /// selected wins. A null test maps to the audiogram tab, and an unknown type maps to null.
        /// </summary>
        private AudiometryTabViewData GetTabData(Test test)
        {
            AudiometryTabViewData currentTab = null;

            if (test == null)
                currentTab = tabDatas[AudiogramTabIndex];
            else if (test is SoundAudiometry)
            {
                var soundAudiometry = (SoundAudiometry)test;
                if (Equals(soundAudiometry.TestType, TestType.PureToneLowFrequency) ||
                    Equals(soundAudiometry.TestType, TestType.PureToneHighFrequency))
                {
                    // Low- and high-frequency pure tone tests stay on the fine resolution tab only
                    // if it is already selected; otherwise they open on the audiogram.
                    currentTab = SelectedTabIndex == FineResolutionTabIndex ? FineResolutionData : AudiogramData;
                }
                else
                {
                    currentTab = AudiogramData;
                }
            }
            else if (test is BkbTest || test is QuickSinTest || test is AcousticContrastThresholdTest)
            {
                // These speech-in-noise style tests stay on the speech audiogram tab if it is
                // selected; otherwise they go to the speech tables tab.
                currentTab = SelectedTabIndex == SpeechAudiogramTabIndex ? SpeechAudiogramData : SpeechTablesData;
            }
            else if (test is Speech)
            {
                if (CanDetermineSpeechTabSelection((Speech)test))
                {
                    currentTab = SelectedTabIndex == SpeechAudiogramTabIndex ? SpeechAudiogramData : SpeechTablesData;
                }
                else
                {
                    // A word-recognition-only speech test, when neither speech tab is selected,
                    // opens on the speech audiogram tab.
                    currentTab = SpeechAudiogramData;
                }
            }
            else if (test is AudiometryClassification)
            {
                // Besides choosing the tab, this disables the audiogram tab when the session holds
                // no sound audiometry test. UpdateTabs may enable it again.
                if (!HasSoundAudiometry()) DisableAudiogramTab();
                currentTab = ScreeningData;
            }
            else if (test is NoiseMonitoring)
            {
                currentTab = AmbientData;
            }

            return currentTab;
        }

        private bool HasSoundAudiometry()
        {
            SoundAudiometry sa = mainOffice.Session?.Tests.Find<SoundAudiometry>();
            return sa != null;
        }

        private void DisableAudiogramTab()
        {
            AudiogramData.SetIsEnabled(false);
        }

        /// <summary>
        /// True when the test has a measure other than the two word recognition kinds, or when a
        /// speech tab is already selected. For example, a test with only single-syllable word
        /// scores while the audiogram tab (index 0) is selected gives false.
        /// </summary>
        private bool CanDetermineSpeechTabSelection(Speech speech)
        {
            return speech.SpeechMeasures.Any(x => !x.SpeechMeasurement.EqualsOneOf(SpeechMeasurement.WordRecognitionScoreMultiSyllabic,
                        SpeechMeasurement.WordRecognitionScoreSingleSyllabic)) || SelectedTabIndex == SpeechTablesTabIndex ||
                          SelectedTabIndex == SpeechAudiogramTabIndex;
        }
        #endregion

        #region Property Overrides

        private static string GetPropertyName(Expression<Func<AudiometryViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void OnMyPropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName)) return;

            // Raising the noise monitoring view model's name when the ambient tab becomes selected
            // makes bindings read that child again.
            if (SelectedTabIndexPropertyName.Equals(propertyName) && SelectedTabIndex == AmbientTabIndex)
                RaisePropertyChangedEvent(nameof(NoiseMonitoringViewModel));
            else if (AudiogramFormatPropertyName.Equals(propertyName))
            {
                // Recreate the audiogram view model, since the style diagrams use the new format.

                var audiogramTone = (AudiometryToneViewModel)viewModels[AudiometryTestViews.Audiogram];
                // The old instance is removed and disposed before the replacement is added, so the
                // dictionary never holds two audiogram models at once.
                viewModels.Remove(AudiometryTestViews.Audiogram);
                audiogramTone.Dispose();

                audiogramTone = new AudiometryToneViewModel(configuration, audiogramFormatProperty.Value, mainOffice, dataProvider);
                viewModels.Add(AudiometryTestViews.Audiogram, audiogramTone);

                // Notifies bindings so they read the getter again and pick up the new instance.
                RaisePropertyChangedEvent(nameof(AudiometryToneViewModel));
            }
        }
        #endregion

        #region Feed Analyzer Data

        /// <summary>
        /// For a new patient, hands AskBeforeDoing an action that transfers only if SavePatient
        /// reports success. An already saved patient transfers at once.
        /// </summary>
        public void LocalFlexDataTransfer()
        {
            Action action = () =>
            {
                if (mainOffice.SavePatient())
                    DoLocalFlexDataTransfer();
            };

            if (mainOffice.HasNewPatient())
                mainOffice.AskBeforeDoing(action, Resources.BatchTransferMessageTitle, Resources.DoYouWantToSaveTheNewPatient, null, true);
            else
                DoLocalFlexDataTransfer();
        }

        #endregion

        #region CommandExecution

        /// <summary>
        /// Enabled only when the local program is installed and there is no session, or the session
        /// is not compared, locked or merged.
        /// </summary>
        private void LocalFlexBatchCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = BluetoothCommunicationUtil.IsIxtadorAmtasInstalledLocally && (mainOffice.Session == null || !IsSessionBlocked());
        }

        /// <summary>
        /// An async void handler: DoWirelessDataTransfer catches its own failures and returns
        /// false, so this method only logs the outcome.
        /// </summary>
        public async void WirelessBatchDataExecuted()
        {
            bool processWirelessTranfer = true;
            Action action = () =>
            {
                // show the busy/wait cursors when making the test
                ioActivity.OnEvent();

                // save patient if there are changes
                mainOffice.SavePatient();
            };

            // For a new patient, the transfer runs only if AskBeforeDoing returns true. The action
            // passed to it raises the busy flag and saves the patient.
            if (mainOffice.HasNewPatient())
                processWirelessTranfer = mainOffice.AskBeforeDoing(action, Resources.BatchTransferMessageTitle,
                    Resources.DoYouWantToSaveTheNewPatient, null, true);

            if (processWirelessTranfer)
            {
                var success = await DoWirelessDataTransfer();
                Logger.Info(string.Format("WirelessBatchExecuted: {0}", success));
            }
        }

        /// <summary>
        /// Reads the global Configuration instance rather than the injected configuration. It needs
        /// wireless support, the Flex connection option and at least one known device.
        /// </summary>
        private void WirelessBatchCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            Configuration config = Configuration.Instance;
            e.CanExecute = config.WirelessConnectionSupported && 
                           config.GeneralConfiguration.FlexConnectionSelected &&
                           mainOffice.FlexViewModel.FlexDevices.Any();
        }

        /// <summary>
        /// For a new patient, the import runs only when AskBeforeDoing returns true; otherwise it
        /// runs at once.
        /// </summary>
        public void FlexBatchImportDataExecuted()
        {
            Action action = () =>
            {
                // save patient
                mainOffice.SavePatient();
            };
            if (mainOffice.HasNewPatient())
            {
                if (mainOffice.AskBeforeDoing(action, Resources.BatchTransferMessageTitle, Resources.DoYouWantToSaveTheNewPatient, null, true))
                    DoFlexBatchImport();
            }
            else
                DoFlexBatchImport();
        }

        /// <summary>
        /// Needs audiometry as the active family, the Flex connection option in the injected
        /// configuration and a session that is absent or not blocked.
        /// </summary>
        private void FlexBatchImportCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Equals(mainOffice.CurrentTestFamily, TestFamily.Audiometry) &&  
                           configuration.GeneralConfiguration.FlexConnectionSelected && 
                           (mainOffice.Session == null || !IsSessionBlocked());
        }

        /// <summary>
        /// Returns false without a session; otherwise true for a compare, locked or merged session.
        /// </summary>
        private bool IsSessionBlocked()
        {
            return mainOffice.Session != null &&
                   (mainOffice.Session.IsCompareSession || mainOffice.Session.IsLocked || mainOffice.Session.IsMergedSession);
        }

        private void DoFlexBatchImport()
        {
            // The assignment dialog opens only when the transfer file loads and yields batch data.
            if (AmtasBatchDataManager.Instance.LoadBatchTransferFileTests() &&
                AmtasBatchDataManager.Instance.HasBatchData)
                AssignTestsService.ShowDialog();

            if (!AssignTestsService.AssignmentSaved)
                return;

            // The patient update is queued on the dispatcher. The test family comes from the
            // assigned test, and a new patient is opened only when one was selected in the dialog.
            Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
            {
                TestFamily tf = MainOffice.GetTestFamily(AssignTestsService.TestToSet);

                if (AssignTestsService.CurrentPatientSaved)
                    mainOffice.RefreshCurrentPatient(AssignTestsService.SessionGuid, AssignTestsService.TestToSet, tf);
                else if (AssignTestsService.SelectedNewPatient != null)
                {
                    mainOffice.SetPatientAndSessionAndTest(AssignTestsService.SelectedNewPatient,
                        AssignTestsService.SessionGuid, AssignTestsService.TestToSet.EntityId, tf, false);
                }
            }));
        }

        /// <summary>
        /// With several devices, the user picks one in a dialog, and cancelling gives null. With
        /// one device, that device is used. With none, the result is null and the method returns
        /// false before connecting.
        /// </summary>
        private async Task<bool> DoWirelessDataTransfer()
        {
            List<BluetoothDevice> flexDevices = mainOffice.FlexViewModel.FlexDevices;
            BluetoothDevice selectedDevice;

            if (flexDevices.Count > 1)
            {
                var selectDeviceService = new SelectWirelessDeviceService {FlexDevices = flexDevices};
                var modalResult = selectDeviceService.ShowDialog();
                selectedDevice = modalResult ? selectDeviceService.SelectedDevice : null;
            }
            else
                selectedDevice = mainOffice.FlexViewModel.FlexDevices.FirstOrDefault();

            if (selectedDevice == null)
                return false;

            // Passed as the follow-up action to every warning shown below.
            Action doNothingAction = () => { };

            try
            {
                // The wait cursor is reset in the finally block on every path, including both
                // catch paths.
                Mouse.SetCursor(Cursors.Wait);
                return await wirelessFlex.RequestDataTransfer(selectedDevice);
            }
            catch (SocketException exc)
            {
                Logger.Error(exc.Message);

                // SocketError values are matched one by one. AddressNotAvailable and TimedOut give
                // the device-not-available text; NetworkDown gives the network text, which
                // includes the machine name. Other codes log and close the connection without a
                // warning.
                if (exc.SocketErrorCode.EqualsOneOf(SocketError.AddressNotAvailable, SocketError.TimedOut))
                {
                    string txt = string.Format(Resources.SelectedWirelessDeviceNotAvailable, selectedDevice, Environment.NewLine,
                        Resources.IxtadorAmtasFlex, Environment.NewLine, Resources.IxtadorWirelessServicePhrase,
                        selectedDevice, Environment.NewLine, Resources.BluetoothPhrase, selectedDevice);

                    mainOffice.ShowWarning(Resources.BatchTransferMessageTitle, txt, doNothingAction);
                }

                if (exc.SocketErrorCode.Equals(SocketError.NetworkDown))
                {
                    string txt = string.Format(Resources.DeadNetworkEncounteredPhrase,
                        Environment.MachineName, Environment.NewLine, Environment.MachineName);

                    mainOffice.ShowWarning(Resources.BatchTransferMessageTitle, txt, doNothingAction);
                }

                // The connection is closed on each failure path, so the next transfer starts
                // fresh.
                wirelessFlex.CloseConnection();
                return false;
            }
            catch (Exception exc)
            {
                Logger.Error("Request batch transfer failed due to " + exc.Message);
                mainOffice.ShowWarning(Resources.BatchTransferMessageTitle, exc.Message, doNothingAction);
                wirelessFlex.CloseConnection();
                return false;
            }
            finally
            {
                Mouse.SetCursor(Cursors.None);
            }
        }

        /// <summary>
        /// Handles three messages: no data found, transfer done, and any message beginning with the
        /// communication error prefix. Every other message is only logged.
        /// </summary>
        private async void OnMessageReceived(string message)
        {
            Logger.Info(message);

            // clean up action
            Action cleanUpAction = () =>
            {
                // delete zip file
                if (!string.IsNullOrEmpty(wirelessFlex.TransferredZipFilePath) && System.IO.File.Exists(wirelessFlex.TransferredZipFilePath))
                    System.IO.File.Delete(wirelessFlex.TransferredZipFilePath);

                wirelessFlex.CloseConnection();
            };

            // The no-data message is shown before cleanup; the communication error below cleans up
            // first.
            if (message == Message.NoDataFound)
            {
                // > show dialog box: No data found
                await CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBoxUtil.ShowInformation(Resources.BatchTransferNoDataFound,
                        Application.Current.MainWindow, Resources.BatchTransferMessageTitle);
                }));

                cleanUpAction.Invoke();
                return;
            }

            if (message == Message.DataTransferDone)
            {
                // Invoke runs synchronously on the dispatcher so the user's answer is available
                // here before the device is asked to mark its data.
                var result = CurrentDispatcher.Invoke(ConfirmTransfer);

                if (result)
                {
                    // > request mark file for deletion
                    var success = await wirelessFlex.RequestMarkDataForDeletion();

                    if (success)
                    {
                        ZipUtil.Unzip(wirelessFlex.TransferredZipFilePath, "");
                        wirelessFlex.CloseConnection();

                        // > associate new to existing patient, or create a new patient and associate new test
                        await CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)DoPostWirelessTransfer);
                    }
                }
                else
                    cleanUpAction.Invoke();
                return;
            }

            if (message.StartsWith(Message.CommunicationError))
            {
                cleanUpAction.Invoke();

                // show dialog box: Communication error
                await CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBoxUtil.ShowInformation(Resources.CommunicationError,
                        Application.Current.MainWindow, Resources.BatchTransferMessageTitle);
                }));
                return;
            }
        }

        /// <summary>
        /// The question shows the number of transferred sessions. Either OK or Yes counts as
        /// confirmation.
        /// </summary>
        private bool ConfirmTransfer()
        {
            var message = string.Format(Resources.MarkForDeletionConfirmationMessage, wirelessFlex.TransferredSessions);

            var result = MessageBoxUtil.ShowQuestion(message, MessageBoxButton.YesNo,
                Application.Current.MainWindow, Resources.BatchTransferMessageTitle);

            return result.EqualsOneOf(MessageBoxResult.OK, MessageBoxResult.Yes);
        }
        /// <summary>
        /// Unlike DoFlexBatchImport, this always uses the audiometry family for the refreshed or
        /// newly opened patient, and it ends with a short notice.
        /// </summary>
        private void DoPostWirelessTransfer()
        {
            // associate new batch file to a patient
            AmtasBatchDataManager.Instance.LoadBatchData();
            assignTestsService.ShowDialog();

            if (!assignTestsService.AssignmentSaved)
                return;

            if (assignTestsService.CurrentPatientSaved)
                mainOffice.RefreshCurrentPatient(assignTestsService.SessionGuid, assignTestsService.TestToSet, TestFamily.Audiometry);
            else if (assignTestsService.SelectedNewPatient != null)
            {
                mainOffice.SetPatientAndSessionAndTest(assignTestsService.SelectedNewPatient,
                    assignTestsService.SessionGuid, assignTestsService.TestToSet.EntityId,
                    TestFamily.Audiometry, false);
            }

            WhisperUtil.ShowWhisper(Resources.SaveBatchTestsPhrase, 2, 1.5);
        }

        private void DoLocalFlexDataTransfer()
        {
            try
            {
                // A missing program or an empty data folder ends with an information box and does
                // not ask to delete anything.
                if (NoFlexDataFound())
                {
                    MessageBoxUtil.ShowInformation(Resources.BatchTransferNoDataFound,
                        Application.Current.MainWindow, Resources.BatchTransferToolTip);
                    return;
                }

                Logger.Info("AudiometryViewModel:DoLocalFlexDataTransfer Amtas Data Location: " + BluetoothCommunicationUtil.AmtasDataLocation);

                // Counts the files in the data folder so the confirmation names how many will be
                // marked for deletion.
                var fileCount = System.IO.Directory.GetFiles(BluetoothCommunicationUtil.AmtasDataLocation).Length;
                var question = string.Format(Resources.MarkForDeletionConfirmationMessage, fileCount);

                // If AskBeforeDoing returns false, no data is loaded and no dialog opens. The
                // action asks LocalFlex for tests only when it is non-null.
                if (!mainOffice.AskBeforeDoing(() => { mainOffice.LocalFlex?.RequestTests(); },
                    Resources.BatchTransferMessageTitle, question, null, true))
                    return;

                AmtasBatchDataManager.Instance.LoadBatchData();
                AssignTestsService.ShowDialog();
            }
            catch (Exception exception)
            {
                // Matches the exact type name, so subclasses such as ArgumentNullException fall
                // through. The matching exception is thrown again as a new ArgumentException with
                // a readable text: a blank location gives the location error phrase, otherwise the
                // text names the path.
                if (exception.GetType().Name.Equals(nameof(ArgumentException)) &&
                    exception.Message.Contains("The path is not of a legal form"))
                {
                    var message = string.IsNullOrWhiteSpace(BluetoothCommunicationUtil.AmtasDataLocation)
                        ? Resources.FlexDataLocationErrorPhrase
                        : string.Format(Resources.PathIsNotLegalFormPhrase, BluetoothCommunicationUtil.AmtasDataLocation);
                    Console.WriteLine(message);
                    throw new ArgumentException(message);
                }

                Console.WriteLine(exception.Message);
                // Any other exception is rethrown as is after being written to the console.
                throw;
            }
        }

        private static bool NoFlexDataFound()
        {
            // Returns true when the local program is missing or its data folder is missing or
            // empty; the listings below treat a missing folder as holding no files. A blank
            // location of an installed program is left to the transfer, which reports it.
            var folderExists = System.IO.Directory.Exists(BluetoothCommunicationUtil.AmtasDataLocation);
            // For example, with the program installed and a folder holding three files, GetFiles
            // is not empty, so the result is false and the transfer goes on.
            var result = !BluetoothCommunicationUtil.IsIxtadorAmtasInstalledLocally ||
                         (folderExists
                             ? !System.IO.Directory.GetFiles(BluetoothCommunicationUtil.AmtasDataLocation).Any()
                             : !string.IsNullOrWhiteSpace(BluetoothCommunicationUtil.AmtasDataLocation));
            // The folder is listed a second time only for the log lines below; a missing folder
            // logs a count of zero.
            var allFiles = folderExists
                ? System.IO.Directory.GetFiles(BluetoothCommunicationUtil.AmtasDataLocation).ToList()
                : new List<string>();
            Logger.Info($"Is IXTADOR AMTAS Installed Locally: {BluetoothCommunicationUtil.IsIxtadorAmtasInstalledLocally}");
            Logger.Info("Amtas Data Location: " + BluetoothCommunicationUtil.AmtasDataLocation);
            Logger.Info($"Any file exist in Flex data location: {allFiles.Any()}");
            Logger.Info($"AudiometryViewModel: NoFlexDataFound return value: {result}");
            Logger.Info($"File(s) count in Amtas Data Location: {allFiles.Count}");
            if (allFiles.Count > 0)
            {
                Logger.Info("File(s) Name in FLex Data Location:");
                foreach (var f in allFiles)
                {
                    Logger.Info(f ?? "");
                }
            }
            return result;
        }

        #endregion

        #region RoutedUICommands

        /// <summary>
        /// DefaultBatchCommand chooses between the local and import commands. All three are created
        /// with this class as owner and a localized label.
        /// </summary>
        private static readonly RoutedUICommand FlexLocalBatchCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.LocalPhrase);
        private static readonly RoutedUICommand FlexImportBatchCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.Import);
        private static readonly RoutedUICommand FlexWirelessBatchCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.Wireless);

        #endregion

    }
}
