/*
 * Drives the MultiHz tympanometry screen. It keeps six tab data objects and six child view models,
 * and fills the tabs from the standard, delta, resonance and first three saved sub-tests of the
 * session's MultiHzTympanometry. Main office changes, session holder changes and tab IsSelected
 * changes all flow into UpdateTabs and SetSelectedTab, which map the main office's selected test
 * to a tab index. A tab picked while sessionTestChanged is down pushes its test back to the main
 * office; the handlers raise that flag while syncing so their own selections do not echo back.
 * Side tab labels and enabled flags are recomputed from the session's tests.
 */
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;
using Telerik.Windows.Diagrams.Core;
using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    /// <summary>
    /// A viewmodel representing a <see cref="MainMultiHzView"/>
    /// </summary>
    public class MainMultiHzViewModel : ViewModel
    {
        #region Get property names

        /// <summary>
        /// Typed on TympanometryViewModel, so the names built with it come from that type's
        /// members, and each member used in a lambda must exist there for the code to compile.
        /// </summary>
        private static string GetPropertyName(Expression<Func<TympanometryViewModel, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Static strings computed once when the type is first used; the constructor passes them to
        /// the property factory as each backing property's name.
        /// </summary>
        public static readonly string ProbeTonePropertyName = GetPropertyName(x => x.ProbeTone);
        /// <summary>
        /// The only name taken from this class rather than from TympanometryViewModel.
        /// </summary>
        public static readonly string AdmittancePropertyName = TypeUtil.GetPropertyName<MainMultiHzViewModel>(x => x.Admittance);
        public static readonly string IoActivityOccurringPropertyName = GetPropertyName(x => x.IoActivityOccurring);
        public static readonly string SelectedTabIndexPropertyName = GetPropertyName(x => x.SelectedTabIndex);

        #endregion //Get property names

        #region Private Members

        /// <summary>
        /// Backing store for ProbeTone; the constructor creates it with ProbeTone.Hz226.
        /// </summary>
        private readonly Property<ProbeTone> probeToneProperty;
        /// <summary>
        /// Backing store for Admittance, created without an initial value.
        /// </summary>
        private readonly Property<AdmittanceStatus> admittanceProperty;
        /// <summary>
        /// Set true by ioActivity's first callback and cleared by its second, which is queued on
        /// the UI dispatcher, so the false can arrive some time after the last IO event.
        /// </summary>
        private readonly Property<bool> ioActivityOccurringProperty;
        /// <summary>
        /// Holds the selected tab index, 0 to 5 by the constants below; SelectedTabIndex writes it
        /// and also updates every tab's IsSelected, while TabDatasOnPropertyChanged writes it
        /// alone.
        /// </summary>
        private readonly Property<int> selectedTabIndexProperty;
        private static readonly Type ClassType = typeof(MainMultiHzViewModel);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Turns the tympanometer's IoActivityEvent into the set and the queued clear of
        /// ioActivityOccurringProperty; its OnEvent is the handler attached to each tympanometer.
        /// </summary>
        private readonly EventHystereses ioActivity;
        /// <summary>
        /// The tympanometer most recently subscribed to; Dispose detaches the IO handler from this
        /// one.
        /// </summary>
        private ITympanometer<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.Tympanometry> tympanometer;

        /// <summary>
        /// One child view model per test view, filled in the constructor; the typed getters cast on
        /// read, and Dictionary.Add would throw if the same key were added twice.
        /// </summary>
        private readonly IDictionary<MultiHzTympanometryTestViews, MultiHzTympanometryBaseViewModel> viewModels;
        /// <summary>
        /// Tabs in index order 0 to 5; its ItemPropertyChanged relays each item's property changes
        /// to TabDatasOnPropertyChanged, and UpdateTabs clears all six through it.
        /// </summary>
        private readonly ObservableCollectionEx<TympanometryTabViewData> tabDatas;

        /// <summary>
        /// Recorded only when the main office reports a new tympanometer; the constructor's initial
        /// subscription does not set it.
        /// </summary>
        private TympanometerTypes tympanometerType;

        /// <summary>
        /// Raised around syncs driven by the main office or the session. While it is true,
        /// TabDatasOnPropertyChanged and SetSelectedTab skip SetCurrentTest, so a selection that
        /// came from the main office is not sent straight back to it.
        /// </summary>
        private bool sessionTestChanged;

        #endregion  //Private Members

        #region Constructor

        /// <summary>
        /// Order matters: the properties must exist before the tab data and tabDatas, and all of
        /// them before UpdateTabs and SetSelectedTab, because those write SelectedTabIndex, whose
        /// setter touches selectedTabIndexProperty and each tab's IsSelected.
        /// </summary>
        public MainMultiHzViewModel(PrimaryViewModel primaryViewModel)
        {
            viewModels = new Dictionary<MultiHzTympanometryTestViews, MultiHzTympanometryBaseViewModel>();
            // Seeds the label fields; their getters reload the same resource phrases on every
            // read.
            resonanceTympSideTabText = Properties.Resources.MultiHzResonancePhrase;
            savedMultiHzTymp1SideTabText = Properties.Resources.MultiHzTab1Phrase;
            savedMultiHzTymp2SideTabText = Properties.Resources.MultiHzTab2Phrase;
            savedMultiHzTymp3SideTabText = Properties.Resources.MultiHzTab3Phrase;
            IsEnabled = true;
            // Captured once for the constructor; the other members read MainOffice.Instance each
            // time instead.
            var mo = MainOffice.Instance;
            Name = Properties.Resources.MultiHzPhrase;

            viewModels.Add(MultiHzTympanometryTestViews.Standard, new MultiHzStandardViewModel());
            viewModels.Add(MultiHzTympanometryTestViews.Delta, new MultiHzDeltaViewModel());
            viewModels.Add(MultiHzTympanometryTestViews.Resonance, new MultiHzResonanceViewModel());
            // The three saved view models get 0, 1 and 2, the same zero-based positions UpdateTabs
            // reads from SavedTympanometries for the three saved tabs.
            viewModels.Add(MultiHzTympanometryTestViews.SavedTymp1, new MultiHzSavedTympViewModel(0));
            viewModels.Add(MultiHzTympanometryTestViews.SavedTymp2, new MultiHzSavedTympViewModel(1));
            viewModels.Add(MultiHzTympanometryTestViews.SavedTymp3, new MultiHzSavedTympViewModel(2));

            // IO activity sets the flag at once. The clear is queued on the UI dispatcher at
            // ApplicationIdle, with 3000 passed to EventHystereses, so the activity indicator does
            // not flicker between bursts.
            ioActivity = new EventHystereses(
                () => ioActivityOccurringProperty.Value = true,
                () => Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => ioActivityOccurringProperty.Value = false)),
                3000);

            // The IO handler is attached before the properties exist; an IO event raised before
            // CreateProperty runs would find ioActivityOccurringProperty null.
            tympanometer = mo.Tympanometer;
            // With no tympanometer yet, the IO handler is attached later, when
            // OnMainOfficePropertyChanged sees a tympanometer change.
            if (tympanometer != null)
            {
                tympanometer.IoActivityEvent += ioActivity.OnEvent;
            }
            // The factory is typed on TympanometryViewModel and names are taken from its members,
            // except Admittance, which is named from this class.
            var factory = new PropertyFactory<TympanometryViewModel>(OnPropertyChangedEvent);
            // IoActivityOccurring starts false until the first IO event.
            factory.CreateProperty(IoActivityOccurringPropertyName, out ioActivityOccurringProperty, false);
            factory.CreateProperty(ProbeTonePropertyName, out probeToneProperty, ProbeTone.Hz226);
            factory.CreateProperty(AdmittancePropertyName, out admittanceProperty); //Set to null at creation as this is a measurement and can start undefined
            // Created without an initial value. UpdateTabs and SetSelectedTab below can assign the
            // starting tab, but a session that already holds a MultiHz test with no selected test
            // leaves it untouched.
            factory.CreateProperty(SelectedTabIndexPropertyName, out selectedTabIndexProperty);

            // Each tab gets the MultiHz test type, its index constant, no test yet and the test
            // class it shows; the saved tabs show MultiHzStandardTympanometry because
            // SavedTympanometries holds that type.
            StandardData = new TympanometryTabViewData(TympanometryTestTypes.MultiHz, StandardTabIndex, null, typeof(MultiHzStandardTympanometry));
            DeltaData = new TympanometryTabViewData(TympanometryTestTypes.MultiHz, DeltaTabIndex, null, typeof(MultiHzDelta));
            ResonanceData = new TympanometryTabViewData(TympanometryTestTypes.MultiHz, ResonanceTympTabIndex, null, typeof(MultiHzResonanceTympanometry));
            SavedTymp1Data = new TympanometryTabViewData(TympanometryTestTypes.MultiHz, SavedTymp1TabIndex, null, typeof(MultiHzStandardTympanometry));
            SavedTymp2Data = new TympanometryTabViewData(TympanometryTestTypes.MultiHz, SavedTymp2TabIndex, null, typeof(MultiHzStandardTympanometry));
            SavedTymp3Data = new TympanometryTabViewData(TympanometryTestTypes.MultiHz, SavedTymp3TabIndex, null, typeof(MultiHzStandardTympanometry));
            // Item order matches the index constants passed to each tab above.
            tabDatas = new ObservableCollectionEx<TympanometryTabViewData>
                           {
                               StandardData,
                               DeltaData,
                               ResonanceData,
                               SavedTymp1Data,
                               SavedTymp2Data,
                               SavedTymp3Data
                           };

            // Every IsSelected write in the SelectedTabIndex setter reports through this
            // subscription.
            tabDatas.ItemPropertyChanged += TabDatasOnPropertyChanged;

            // The DataProvider's session holder reports changes to session principals; each one
            // rebuilds the tabs and reselects.
            var dataProvider = new DataProvider();
            dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnSessionTestsChangedEvent;
            // Tabs are filled before selection so GetTabData and SetSelectedTab work on current
            // session data.
            UpdateTabs();
            // The first selection also runs after tabDatas is subscribed and with
            // sessionTestChanged false, so with the MultiHz family current it can already call
            // SetCurrentTest.
            SetSelectedTab();
            // Attached after the initial sync, so main office changes raised during UpdateTabs and
            // SetSelectedTab above are not handled here.
            mo.PropertyChanged += OnMainOfficePropertyChanged;
        }

        #endregion  //Constructor

        #region Public

        #region FunctionalProperties

        /// <summary>
        /// Get/set the current probe tone.
        /// </summary>
        public ProbeTone ProbeTone {
            get { return probeToneProperty.Value; }
            set { probeToneProperty.Value = value; }
        }

        /// <summary>
        /// Gets whether the tymp is admittance or impedance
        /// </summary>
        public AdmittanceStatus Admittance {
            get { return admittanceProperty.Value; }
            set { admittanceProperty.Value = value; }
        }

        /// <summary>
        /// Gets whether or not IO activity is currently occurring on the tympanometer
        /// </summary>
        public bool IoActivityOccurring { get { return ioActivityOccurringProperty.Value; } }

        #endregion  //FunctionalProperties

        #region Multi Hz ViewModels

        /// <summary>
        /// Returns the Standard Tympanogram view model
        /// </summary>
        public MultiHzStandardViewModel StandardTympanogramViewModel
        {
            get
            {
                // The cast matches the type stored under this key in the constructor; a different
                // type there would throw InvalidCastException, and a missing key
                // KeyNotFoundException.
                return (MultiHzStandardViewModel) viewModels[MultiHzTympanometryTestViews.Standard];
            }
        }

        /// <summary>
        /// Returns the Delta view model
        /// </summary>
        public MultiHzDeltaViewModel DeltaViewModel
        {
            get
            {
                return (MultiHzDeltaViewModel) viewModels[MultiHzTympanometryTestViews.Delta];
            }
        }

        /// <summary>
        /// Returns the Resonance Tympanogram view model
        /// </summary>
        public MultiHzResonanceViewModel ResonanceTympanogramViewModel
        {
            get
            {
                return (MultiHzResonanceViewModel) viewModels[MultiHzTympanometryTestViews.Resonance];
            }
        }

        /// <summary>
        /// Returns the Multi Hz Tymp 1 view model
        /// </summary>
        public MultiHzSavedTympViewModel SavedTymp1ViewModel
        {
            get
            {
                // The three saved getters return separate MultiHzSavedTympViewModel instances,
                // built with indexes 0, 1 and 2 respectively.
                return (MultiHzSavedTympViewModel) viewModels[MultiHzTympanometryTestViews.SavedTymp1];
            }
        }

        /// <summary>
        /// Returns the Multi Hz Tymp 2 view model
        /// </summary>
        public MultiHzSavedTympViewModel SavedTymp2ViewModel
        {
            get
            {
                return (MultiHzSavedTympViewModel) viewModels[MultiHzTympanometryTestViews.SavedTymp2];
            }
        }

        /// <summary>
        /// Returns the Multi Hz Tymp 3 view model
        /// </summary>
        public MultiHzSavedTympViewModel SavedTymp3ViewModel
        {
            get
            {
                return (MultiHzSavedTympViewModel) viewModels[MultiHzTympanometryTestViews.SavedTymp3];
            }
        }
        #endregion  //Multi Hz ViewModels

        #region TabData
        /// <summary>
        /// Standard, Delta and Resonance are assigned once in the constructor and cannot be
        /// replaced.
        /// </summary>
        public TympanometryTabViewData StandardData { get; }
        public TympanometryTabViewData DeltaData { get; }
        public TympanometryTabViewData ResonanceData { get; }
        /// <summary>
        /// tabDatas holds the objects created in the constructor. An object assigned through one of
        /// these setters is not added to tabDatas, so its IsSelected changes do not reach
        /// TabDatasOnPropertyChanged and the ForEach clearing in UpdateTabs does not cover it.
        /// </summary>
        public TympanometryTabViewData SavedTymp1Data { get; set; }
        public TympanometryTabViewData SavedTymp2Data { get; set; }
        public TympanometryTabViewData SavedTymp3Data { get; set; }

        /// <summary>
        /// The tab whose IsSelected is true, or null when none is. The empty fallback only matters
        /// if this is read before tabDatas is assigned in the constructor.
        /// </summary>
        public TympanometryTabViewData CurrentTest => (tabDatas ?? new ObservableCollectionEx<TympanometryTabViewData>()).FirstOrDefault(x => x.IsSelected == true);

        /// <summary>
        /// Written by the setter and by the getter's no-session branch; the getter returns its own
        /// computed result instead of this field.
        /// </summary>
        private bool hasTymp226HzData;
        /// <summary>
        /// Returns boolean whether the current loaded session has 226 Hz tym data.
        /// </summary>
        public bool HasTymp226HzData
        {
            // Computed from the session on every read; the setter only stores a value and raises a
            // change notification.
            get
            {
                if (MainOffice.Instance.Session == null)
                {
                    hasTymp226HzData = false;
                    return false;
                }
                // TestUtil.Find picks a MultiHzTympanometry from the session's tests with no ear
                // filter; a null result and a null StandardTympanometry both give false through
                // the null-conditional access.
                return TestUtil.Find<MultiHzTympanometry>(((Session)MainOffice.Instance.Session).Tests)?.StandardTympanometry != null;
            }
            set
            {
                hasTymp226HzData = value;
                RaisePropertyChangedEvent("HasTymp226HzData");
            }
        }

        private bool hasResonanceTympData;

        /// <summary>
        /// Returns boolean whether the current loaded session has a multi hz resonance tymp
        /// </summary>
        public bool HasResonanceTympData
        {
            // True when any MultiHzTympanometry in the session has a resonance test, not just the
            // first one found.
            get
            {
                //Check if MO's Session & session tests exists.
                if (MainOffice.Instance.Session == null)
                {
                    hasResonanceTympData = false;
                    return false;
                }

                var currentSessionTests = ((Session)MainOffice.Instance.Session).Tests;
                if (currentSessionTests == null)
                {
                    hasResonanceTympData = false;
                    return false;
                }

                // ToList builds the list once, so Any and the loop below enumerate the same
                // snapshot of Tests.
                var listOfTests = currentSessionTests.ToList();

                // An empty test list gives false before the loop.
                if (!listOfTests.Any())
                {
                    hasResonanceTympData = false;
                    return false;
                }

                hasResonanceTympData = false;
                foreach (var test in listOfTests)
                {
                    // Tests of other types are skipped. Example: tests [A, B], where A is a
                    // MultiHzTympanometry without a resonance test and B one with it, give true on
                    // B.
                    if (test is MultiHzTympanometry multiHzTymp)
                    {
                        if (multiHzTymp.ResonanceTympanometry != null)
                        {
                            hasResonanceTympData = true;
                            return true;
                        }
                    }
                }
                return hasResonanceTympData;
            }
            set
            {
                hasResonanceTympData = value;
                RaisePropertyChangedEvent("HasResonanceTympData");
            }
        }

        private String resonanceTympSideTabText;
        /// <summary>
        /// Get or Set Resonance Tymp dynamic tab text
        /// </summary>
        public String ResonanceTympSideTabText
        {
            // Always returns the resource phrase, so a value passed to the setter is replaced on
            // the next read.
            get
            {
                resonanceTympSideTabText = Properties.Resources.MultiHzResonancePhrase;
                return resonanceTympSideTabText;
            }
            set
            {
                resonanceTympSideTabText = value;
                RaisePropertyChangedEvent("ResonanceTympSideTabText");
            }
        }

        private bool hasDeltaData;
        /// <summary>
        /// Returns boolean whether the current loaded session has a Multi Hz test type of delta tymp
        /// </summary>
        public bool HasDeltaData
        {
            // True when any MultiHzTympanometry in the session has a delta test.
            get
            {
                //Check if MO's Session & session tests exists.
                if (MainOffice.Instance.Session == null)
                {
                    hasDeltaData = false;
                    return false;
                }

                var currentSessionTests = ((Session)MainOffice.Instance.Session).Tests;
                if (currentSessionTests == null)
                {
                    hasDeltaData = false;
                    return false;
                }

                var listOfTests = currentSessionTests.ToList();

                if (!listOfTests.Any())
                {
                    hasDeltaData = false;
                    return false;
                }

                hasDeltaData = false;
                // Same scan as HasResonanceTympData, checking Delta instead; the first
                // MultiHzTympanometry with a non-null Delta ends the loop with true.
                foreach (var test in listOfTests)
                {
                    if (test is MultiHzTympanometry multiHzTymp)
                    {
                        if (multiHzTymp.Delta != null)
                        {
                            hasDeltaData = true;
                            return true;
                        }
                    }
                }
                return hasDeltaData;
            }
            set
            {
                hasDeltaData = value;
                RaisePropertyChangedEvent("HasDeltaData");
            }
        }

        private bool hasSavedMultiHzTymp1Data;
        /// <summary>
        /// Returns boolean whether the current loaded session has a Multi Hz test type of Saved Tymp 1
        /// </summary>
        public bool HasSavedMultiHzTymp1Data
        {
            // The getter recomputes from the session on every read through IsTymp3DataExist, so
            // the backing field is a cache and the value from the setter is overwritten on the
            // next read.
            get
            {
                // IsTymp3DataExist writes hasSavedMultiHzTymp1Data from saved position 0 of either
                // ear before this returns it.
                IsTymp3DataExist();
                return hasSavedMultiHzTymp1Data;
            }
            set
            {
                hasSavedMultiHzTymp1Data = value;
                RaisePropertyChangedEvent("HasSavedMultiHzTymp1Data");
            }
        }

        private String savedMultiHzTymp1SideTabText;
        /// <summary>
        /// Get or Set Multi Hz saved tymp 1 dynamic tab text
        /// </summary>
        public String SavedMultiHzTymp1SideTabText
        {
            get
            {
                // Every read resets the field to MultiHzTab1Phrase, so this returns that resource
                // phrase whatever was last stored in the field.
                savedMultiHzTymp1SideTabText = Properties.Resources.MultiHzTab1Phrase;
                return savedMultiHzTymp1SideTabText;
            }
            set
            {
                savedMultiHzTymp1SideTabText = value;
                RaisePropertyChangedEvent("SavedMultiHzTymp1SideTabText");
            }
        }

        private bool hasSavedMultiHzTymp2Data;
        /// <summary>
        /// Returns boolean whether the current loaded session has a Multi Hz test type of Saved Tymp 2
        /// </summary>
        public bool HasSavedMultiHzTymp2Data
        {
            get
            {
                // IsTymp4DataExist writes the field from saved position 1 of either ear.
                IsTymp4DataExist();
                return hasSavedMultiHzTymp2Data;
            }
            set
            {
                hasSavedMultiHzTymp2Data = value;
                RaisePropertyChangedEvent("HasSavedMultiHzTymp2Data");
            }
        }

        private String savedMultiHzTymp2SideTabText;
        /// <summary>
        /// Get or Set Multi Hz saved tymp 2 dynamic tab text
        /// </summary>
        public String SavedMultiHzTymp2SideTabText
        {
            get
            {
                savedMultiHzTymp2SideTabText = Properties.Resources.MultiHzTab2Phrase;
                return savedMultiHzTymp2SideTabText;
            }
            set
            {
                savedMultiHzTymp2SideTabText = value;
                RaisePropertyChangedEvent("SavedMultiHzTymp2SideTabText");
            }
        }

        private bool hasSavedMultiHzTymp3Data;
        /// <summary>
        /// Returns boolean whether the current loaded session has a Multi Hz test type of Saved Tymp 3
        /// </summary>
        public bool HasSavedMultiHzTymp3Data
        {
            get
            {
                // IsTymp5DataExist writes the field from saved position 2 of either ear.
                IsTymp5DataExist();
                return hasSavedMultiHzTymp3Data;
            }
            set
            {
                hasSavedMultiHzTymp3Data = value;
                RaisePropertyChangedEvent("HasSavedMultiHzTymp3Data");
            }
        }

        private String savedMultiHzTymp3SideTabText;
        /// <summary>
        /// Get or Set Multi Hz saved tymp 3 dynamic tab text
        /// </summary>
        public String SavedMultiHzTymp3SideTabText
        {
            get
            {
                savedMultiHzTymp3SideTabText = Properties.Resources.MultiHzTab3Phrase;
                return savedMultiHzTymp3SideTabText;
            }
            set
            {
                savedMultiHzTymp3SideTabText = value;
                RaisePropertyChangedEvent("SavedMultiHzTymp3SideTabText");
            }
        }

        /// <summary>
        /// Indicates what tab is selected. The values:
        /// 0 == std tymp
        /// 1 == Multi Hz Delta Tymp
        /// 2 == Multi Hz Resonance Tymp
        /// 3 == Multi Hz Tymp 1
        /// 4 == Multi Hz Tymp 2
        /// 5 == Multi Hz Tymp 3
        /// </summary>
        public int SelectedTabIndex
        {
            get { return selectedTabIndexProperty.Value; }
            // Setting the index also sets IsSelected on all six tab data objects so that exactly
            // one is selected; each of those changes raises TabDatasOnPropertyChanged.
            set
            {
                // The index is stored before the IsSelected writes, so handlers they trigger
                // already see it. Example: 4 makes SavedTymp2Data the only selected tab; a value
                // outside 0 to 5 leaves all six unselected, and CurrentTest then returns null.
                selectedTabIndexProperty.Value = value;

                StandardData.IsSelected = value == StandardTabIndex;
                DeltaData.IsSelected = value == DeltaTabIndex;
                ResonanceData.IsSelected = value == ResonanceTympTabIndex;
                SavedTymp1Data.IsSelected = value == SavedTymp1TabIndex;
                SavedTymp2Data.IsSelected = value == SavedTymp2TabIndex;
                SavedTymp3Data.IsSelected = value == SavedTymp3TabIndex;
            }
        }

        /// <summary>
        /// The same values are passed as each tab's index in the constructor and compared in
        /// GetTabData and the SelectedTabIndex setter.
        /// </summary>
        private const int StandardTabIndex = 0;
        private const int DeltaTabIndex = 1;
        private const int ResonanceTympTabIndex = 2;
        private const int SavedTymp1TabIndex = 3;
        private const int SavedTymp2TabIndex = 4;
        private const int SavedTymp3TabIndex = 5;
        #endregion //TabData

        #endregion  //Public

        #region Private

        #region Event Handlers

        /// <summary>
        /// Runs for every principal property change the session holder reports, whatever the
        /// property name in the event.
        /// </summary>
        private void OnSessionTestsChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            // Same guard as for family changes: while tabs are rebuilt from the session,
            // IsSelected changes must not push a new current test back to the main office.
            sessionTestChanged = true;
            // UpdateTabs can itself select the Standard tab when the session is missing or has no
            // tests; SetSelectedTab then picks the final tab.
            UpdateTabs();
            SetSelectedTab();
            sessionTestChanged = false;
        }

        /// <summary>
        /// Handles MO property changes.
        /// </summary>
        private void OnMainOfficePropertyChanged(Object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Each branch below reacts to one main office property name; other names are ignored.
            string propertyName = propertyChangedEventArgs.PropertyName;
            if (MainOffice.TympanometerPropertyName == propertyName)
            {
                // A new tympanometer gets the IO handler. The previous instance is not
                // unsubscribed here, and Dispose only detaches the latest.
                tympanometer = MainOffice.Instance.Tympanometer;
                if (tympanometer != null)
                {
                    tympanometerType = tympanometer.TympanometerType;
                    tympanometer.IoActivityEvent += ioActivity.OnEvent;
                }
            }
            else if (propertyName == MainOffice.CurrentSelectedTestPropertyName)
            {
                // Selected-test changes are acted on only while the MultiHz family is current.
                // With the flag up, neither TabDatasOnPropertyChanged nor SetSelectedTab calls
                // SetCurrentTest, so the main office's own choice is not sent back to it.
                if (Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.MultiHz))
                {
                    sessionTestChanged = true;
                    SetSelectedTab();
                    sessionTestChanged = false;
                }
            }
            else if (propertyName == MainOffice.CurrentTestFamilyPropertyName)
            {
                // Only a switch to MultiHz resyncs; a switch to another family does nothing here.
                if (Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.MultiHz))
                {
                    sessionTestChanged = true;
                    SetSelectedTab();
                    sessionTestChanged = false;
                }
            }
            else if (propertyName == MainOffice.PatientPropertyName)
            {
                // A new patient always starts on the Standard tab.
                sessionTestChanged = true;
                // Goes through the setter so all six IsSelected values change, while the flag
                // keeps the Standard tab's test from being made current. Tab tests are not
                // reloaded on this path.
                SelectedTabIndex = StandardTabIndex;
                sessionTestChanged = false;
                // Labels and enabled flags are recomputed from the main office's session after the
                // tab reset.
                UpdateSideTabTexts();
                EnableDisableSideTabs();
            }
            else if (propertyName == MainOffice.SessionPropertyName)
            {
                // A session change refreshes labels and enabled flags only; the selected tab and
                // the tabs' tests are left as they are here.
                UpdateSideTabTexts();
                EnableDisableSideTabs();
            }
        }

        private void TabDatasOnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected changes matter, and only for the tab that became selected: the tabs
            // set false by the SelectedTabIndex setter fail the IsSelected test below.
            if(e.PropertyName == TabViewData.IsSelectedPropertyName)
            {
                // Selection changes are ignored unless the main office is in the MultiHz family,
                // so this screen never changes the current test while another family is shown.
                if(sender is TabViewData pTabData && pTabData.IsSelected && MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.MultiHz))
                {
                    // The backing property is written directly rather than through
                    // SelectedTabIndex, because that setter rewrites every tab's IsSelected and
                    // would raise this handler again.
                    selectedTabIndexProperty.Value = pTabData.TabIndex;
                    // Only a tab the user picks (flag down) makes its test current in the main
                    // office; selections caused by session or family updates leave the main office
                    // alone.
                    if(!sessionTestChanged)
                    {
                        MainOffice.Instance.SetCurrentTest(pTabData.Test, TestFamily.MultiHz);
                    }
                }
            }
        }
        #endregion  //Event Handlers

        /// <summary>
        /// Updates the tab views and does cleanup for inactive views
        /// </summary>
        private void UpdateTabs()
        {
            // Without tests, every tab is cleared and the Standard tab selected. Otherwise the
            // session's MultiHzTympanometry fills the standard, delta, resonance and saved tabs,
            // and labels and enabled flags are refreshed at the end.
            var mo = MainOffice.Instance;
            // Session is cast to the core Session type here and elsewhere; Tests is assumed
            // non-null on this path.
            if (mo.Session == null || !((Session)mo.Session).Tests.Any())
            {
                // Clearing goes through tabDatas, so the six constructor instances are the ones
                // reset.
                tabDatas.ForEach(td => td.Set(null));
                // Goes through the setter, so the IsSelected changes reach
                // TabDatasOnPropertyChanged under whatever sessionTestChanged value the caller
                // set. This branch returns before the labels and enabled flags are refreshed.
                SelectedTabIndex = StandardData.TabIndex;
                return;
            }

            // The MultiHzTympanometry is picked with no ear filter, unlike the per-ear lookups in
            // the IsTymp*DataExist helpers and the label builders.
            var currentMultiHzTymp = TestUtil.Find<MultiHzTympanometry>(((Session)mo.Session).Tests.ToList());

            if (currentMultiHzTymp != null)
            {
                // Each sub-test is passed as it is, so a MultiHzTympanometry without a delta or
                // resonance test gives that tab a null test.
                StandardData.Set(currentMultiHzTymp.StandardTympanometry);
                DeltaData.Set(currentMultiHzTymp.Delta);
                ResonanceData.Set(currentMultiHzTymp.ResonanceTympanometry);

                // Only the first three saved tympanograms map to tabs; null entries leave that
                // tab's previous data in place. When SavedTympanometries is null the lifted
                // comparison is false, so the loop body never runs.
                for (int i = 0; i < currentMultiHzTymp.SavedTympanometries?.Count; i++)
                {
                    if (currentMultiHzTymp.SavedTympanometries[i] != null)
                    {
                        if (i == 0)
                        {
                            SavedTymp1Data.Set(currentMultiHzTymp.SavedTympanometries[i]);
                        }
                        if (i == 1)
                        {
                            SavedTymp2Data.Set(currentMultiHzTymp.SavedTympanometries[i]);
                        }
                        if (i == 2)
                        {
                            SavedTymp3Data.Set(currentMultiHzTymp.SavedTympanometries[i]);
                        }
                    }
                }
                // Clears saved tabs past the end of the list. Example: a list of two, [A, null],
                // sets tab 1 to A, leaves tab 2 with its previous test because the count is 2, and
                // clears tab 3; a null list counts as 0 and clears all three.
                int savedCount = currentMultiHzTymp.SavedTympanometries?.Count ?? 0;
                if (savedCount < 1) SavedTymp1Data.Set(null);
                if (savedCount < 2) SavedTymp2Data.Set(null);
                if (savedCount < 3) SavedTymp3Data.Set(null);
            }
            else
            {
                // Tests exist but none is a MultiHzTympanometry. Every tab is cleared, but unlike
                // the empty-session branch the selected index is left unchanged.
                tabDatas.ForEach(td => td.Set(null));
            }
            // Both refreshes read the session again rather than the tab data set above.
            UpdateSideTabTexts();
            EnableDisableSideTabs();
        }

        /// <summary>
        /// Updates the tab names
        /// </summary>
        private void UpdateSideTabTexts()
        {
            // Each getter reloads its resource phrase, so all four fields end up holding the
            // default phrases; the notifications then make bindings read the getters again.
            resonanceTympSideTabText = ResonanceTympSideTabText;

            savedMultiHzTymp1SideTabText = SavedMultiHzTymp1SideTabText;
            savedMultiHzTymp2SideTabText = SavedMultiHzTymp2SideTabText;
            savedMultiHzTymp3SideTabText = SavedMultiHzTymp3SideTabText;
            RaisePropertyChangedEvent("ResonanceTympSideTabText");
            RaisePropertyChangedEvent("SavedMultiHzTymp1SideTabText");
            RaisePropertyChangedEvent("SavedMultiHzTymp2SideTabText");
            RaisePropertyChangedEvent("SavedMultiHzTymp3SideTabText");
        }

        /// <summary>
        /// Each getter recomputes from the session. The fields are assigned and notifications
        /// raised explicitly because nothing else tells the view that session data changed.
        /// </summary>
        private void EnableDisableSideTabs()
        {
            hasDeltaData = HasDeltaData;
            hasResonanceTympData = HasResonanceTympData;
            // Each saved-tab getter sets its field through its IsTymp*DataExist helper and returns
            // it, so the field and the notification below agree.
            hasSavedMultiHzTymp1Data = HasSavedMultiHzTymp1Data;
            hasSavedMultiHzTymp2Data = HasSavedMultiHzTymp2Data;
            hasSavedMultiHzTymp3Data = HasSavedMultiHzTymp3Data;
            RaisePropertyChangedEvent("HasDeltaData");
            RaisePropertyChangedEvent("HasResonanceTympData");
            RaisePropertyChangedEvent("HasSavedMultiHzTymp1Data");
            RaisePropertyChangedEvent("HasSavedMultiHzTymp2Data");
            RaisePropertyChangedEvent("HasSavedMultiHzTymp3Data");
        }

        /// <summary>
        /// Returns the TabView data object for the current selected tab
        /// </summary>
        private TympanometryTabViewData GetTabData()
        {
            // Maps the main office's selected test to a tab. For the parent MultiHzTympanometry
            // the currently selected index decides, while a sub-test is placed by its type or its
            // MultiHzSubTestType; any other test, or none, gives null.
            var selectedTest = MainOffice.Instance.CurrentSelectedTest;

            TympanometryTabViewData returnTabData = null;

            // The parent test keeps whichever tab is open; an index outside 1 to 5 falls to
            // Standard.
            if (selectedTest is MultiHzTympanometry)
            {
                if (selectedTabIndexProperty.Value.Equals(SavedTymp1TabIndex))
                {
                    returnTabData = SavedTymp1Data;
                }
                else if (selectedTabIndexProperty.Value.Equals(SavedTymp2TabIndex))
                {
                    returnTabData = SavedTymp2Data;
                }
                else if (selectedTabIndexProperty.Value.Equals(SavedTymp3TabIndex))
                {
                    returnTabData = SavedTymp3Data;
                }
                else if (selectedTabIndexProperty.Value.Equals(ResonanceTympTabIndex))
                {
                    returnTabData = ResonanceData;
                }
                else if (selectedTabIndexProperty.Value.Equals(DeltaTabIndex))
                {
                    returnTabData = DeltaData;
                }
                else
                {
                    returnTabData = StandardData;
                }
            }

            // These checks are separate ifs, not else-ifs, so a test matching more than one type
            // ends with the last matching assignment.
            if (selectedTest is MultiHzResonanceTympanometry)
            {
                returnTabData = ResonanceData;
            }

            if (selectedTest is MultiHzDelta)
            {
                returnTabData = DeltaData;
            }

            // A resonance test is matched again here, presumably because it is also a
            // MultiHzStandardTympanometry, so it must still go to ResonanceData and not fall to
            // the Standard branch.
            if (selectedTest is MultiHzStandardTympanometry multiHzTymp)
            {
                if (multiHzTymp is MultiHzResonanceTympanometry)
                {
                    returnTabData = ResonanceData;
                }
                else if (multiHzTymp.MultiHzSubTestType.Equals(MultiHzSubTestType.SavedTymp1))
                {
                    // Saved tympanograms are told apart by MultiHzSubTestType; any other sub-type
                    // goes to StandardData.
                    returnTabData = SavedTymp1Data;
                }
                else if (multiHzTymp.MultiHzSubTestType.Equals(MultiHzSubTestType.SavedTymp2))
                {
                    returnTabData = SavedTymp2Data;
                }
                else if (multiHzTymp.MultiHzSubTestType.Equals(MultiHzSubTestType.SavedTymp3))
                {
                    returnTabData = SavedTymp3Data;
                }
                else
                {
                    returnTabData = StandardData;
                }
            }
            // Example: a selected MultiHzDelta returns DeltaData; a selected test of another type
            // returns null, and SetSelectedTab then leaves the tabs and the selection unchanged.
            return returnTabData;
        }

        /// <summary>
        /// Sets the current viewmodel and selected tab to match the selected test in the MO
        /// </summary>
        private void SetSelectedTab()
        {
            // With no selected test, the tab is chosen from the session alone: no session, or a
            // session without a MultiHzTympanometry, selects Standard.
            if (MainOffice.Instance.CurrentSelectedTest == null)
            {
                if (MainOffice.Instance.Session == null)
                {
                    SelectedTabIndex = StandardTabIndex;
                    return;
                }

                var sessionTests = ((Session)MainOffice.Instance.Session).Tests;
                // Tests is null-checked here, so a session with no test list selects Standard.
                MultiHzTympanometry multiHzTymp = sessionTests == null ? null : TestUtil.Find<MultiHzTympanometry>(sessionTests);
                // A session with a MultiHz test but no selected test keeps the current tab rather
                // than jumping back to Standard.
                if (multiHzTymp != null)
                {
                    return;
                }

                SelectedTabIndex = StandardTabIndex;
                return;
            }

            // Any other test family resets to the Standard tab.
            if (!Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.MultiHz))
            {
                SelectedTabIndex = StandardTabIndex;
                return;
            }

            // From here the MultiHz family is current and a test is selected.
            var selectedTest = MainOffice.Instance.CurrentSelectedTest;
            
            var tabData = GetTabData();

            if (MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.MultiHz) && tabData != null)
            {
                // The tab first receives the selected test itself, so for the parent
                // MultiHzTympanometry it holds the parent object. UpdateTabs below reloads tabs
                // from the session, so a value stored here can be replaced.
                tabData.Set(selectedTest);
            }

            if (tabData != null)
            {
                // The setter's IsSelected writes reach TabDatasOnPropertyChanged under the same
                // sessionTestChanged value as the call below.
                SelectedTabIndex = tabData.TabIndex;
                // Reloading after the selection brings the tabs and labels in line with the
                // session; the main office call below uses the test UpdateTabs left in the chosen
                // tab.
                UpdateTabs();
                if (MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.MultiHz) && !sessionTestChanged)
                {
                    // Skipped while syncing, so only a call with the flag down, such as the one
                    // from the constructor, makes the tab's test current here.
                    MainOffice.Instance.SetCurrentTest(tabData.Test, TestFamily.MultiHz);               
                }
            }
        }

        /// <summary>
        /// Assess whether current test exists with Tympanogram 3 data.
        /// </summary>
        private void IsTymp3DataExist()
        {
            //Check if MO's Session & session tests exists.
            if (MainOffice.Instance.Session == null)
            {
                hasSavedMultiHzTymp1Data = false;
                return;
            }
            // A session without any MultiHzTympanometry gives false before the per-ear lookups.
            var currentMultiHzTymp = TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests);
            if (currentMultiHzTymp == null)
            {
                hasSavedMultiHzTymp1Data = false;
                return;
            }

            var session = MainOffice.Instance.Session;

            // Each ear's MultiHzTympanometry is looked up separately and its SavedTympanometries
            // taken; if neither ear has a list, the result is false.
            var rightTests = TestUtil.Find<MultiHzTympanometry>(((Session) session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries;
            var leftTests = TestUtil.Find<MultiHzTympanometry>(((Session) session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries;
            if (rightTests == null && leftTests == null)
            {
                hasSavedMultiHzTymp1Data = false;
                return;
            }
            hasSavedMultiHzTymp1Data = false;

            ObservableCollection<MultiHzStandardTympanometry> rightSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries;
            ObservableCollection<MultiHzStandardTympanometry> leftSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries;

            Boolean isTymp3RightEarExist = false;
            Boolean isTymp3LeftEarExist = false;
            if (rightSavedTymps != null && rightSavedTymps.Count > 0)
            {
                // An ear counts only if position 0 exists, is not null and has a probe tone other
                // than InvalidMultiHzProbeTone.
                isTymp3RightEarExist = rightSavedTymps[0] != null &&
                    !Equals(rightSavedTymps[0]?.MultiHzProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone);
            }
            if (leftSavedTymps != null && leftSavedTymps.Count > 0)
            {
                isTymp3LeftEarExist = leftSavedTymps[0] != null &&
                    !Equals(leftSavedTymps[0]?.MultiHzProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone);
            }
                
            // Example: a right list [A] with a valid tone and no left test gives true; a right
            // list [A] with the invalid tone and an empty left list gives false.
            hasSavedMultiHzTymp1Data = (isTymp3RightEarExist || isTymp3LeftEarExist);
        }

        /// <summary>
        /// Assess whether current test exists with Tympanogram 4 data.
        /// </summary>
        private void IsTymp4DataExist()
        {
            //Check if MO's Session & session tests exists.
            if (MainOffice.Instance.Session == null)
            {
                hasSavedMultiHzTymp2Data = false;
                return;
            }
            var currentMultiHzTymp = TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests);
            if (currentMultiHzTymp == null)
            {
                hasSavedMultiHzTymp2Data = false;
                return;
            }

            var session = MainOffice.Instance.Session;

            var rightTests = TestUtil.Find<MultiHzTympanometry>(((Session) session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries;
            var leftTests = TestUtil.Find<MultiHzTympanometry>(((Session) session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries;
            if (rightTests == null && leftTests == null)
            {
                hasSavedMultiHzTymp2Data = false;
                return;
            }
            hasSavedMultiHzTymp2Data = false;

            ObservableCollection<MultiHzStandardTympanometry> rightSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries;
            ObservableCollection<MultiHzStandardTympanometry> leftSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries;

            Boolean isTymp4RightEarExist = false;
            Boolean isTymp4LeftEarExist = false;
            // Position 1 needs at least two entries. Example: a right list [A, B] is judged by B,
            // while a list of one entry leaves that ear false.
            if (rightSavedTymps != null && rightSavedTymps.Count > 1)
            {
                isTymp4RightEarExist = rightSavedTymps[1] != null &&
                    !Equals(rightSavedTymps[1]?.MultiHzProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone);
            }
            if (leftSavedTymps != null && leftSavedTymps.Count > 1)
            {
                isTymp4LeftEarExist = leftSavedTymps[1] != null &&
                    !Equals(leftSavedTymps[1]?.MultiHzProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone);
            }

            // True when either ear's entry at position 1 is present with a valid tone.
            hasSavedMultiHzTymp2Data = (isTymp4RightEarExist || isTymp4LeftEarExist);
        }

        /// <summary>
        /// Assess whether current test exists with Tympanogram 5 data.
        /// </summary>
        private void IsTymp5DataExist()
        {
            //Check if MO's Session & session tests exists.
            if (MainOffice.Instance.Session == null)
            {
                hasSavedMultiHzTymp3Data = false;
                return;
            }
            var currentMultiHzTymp = TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests);
            if (currentMultiHzTymp == null)
            {
                hasSavedMultiHzTymp3Data = false;
                return;
            }

            var session = MainOffice.Instance.Session;

            var rightTests = TestUtil.Find<MultiHzTympanometry>(((Session) session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries;
            var leftTests = TestUtil.Find<MultiHzTympanometry>(((Session) session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries;
            if (rightTests == null && leftTests == null)
            {
                hasSavedMultiHzTymp3Data = false;
                return;
            }
            hasSavedMultiHzTymp3Data = false;

            ObservableCollection<MultiHzStandardTympanometry> rightSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries;
            ObservableCollection<MultiHzStandardTympanometry> leftSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries;

            Boolean isTymp5RightEarExist = false;
            Boolean isTymp5LeftEarExist = false;
            // Position 2 needs at least three entries; with a list [A, B, C], C alone decides that
            // ear.
            if (rightSavedTymps != null && rightSavedTymps.Count > 2)
            {
                isTymp5RightEarExist = rightSavedTymps[2] != null &&
                    !Equals(rightSavedTymps[2]?.MultiHzProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone);
            }
            if (leftSavedTymps != null && leftSavedTymps.Count > 2)
            {
                isTymp5LeftEarExist = leftSavedTymps[2] != null &&
                    !Equals(leftSavedTymps[2]?.MultiHzProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone);
            }

            // Either ear with a valid entry at position 2 is enough.
            hasSavedMultiHzTymp3Data = (isTymp5RightEarExist || isTymp5LeftEarExist);
        }

        /// <summary>
        /// Index is one-based: 1 to 3 map to saved tabs 1 to 3, and other values do nothing.
        /// </summary>
        private void GetSideTabText(int index)
        {
            // Each helper writes only its own saved*SideTabText field and raises no change
            // notification.
            if (index == 1)
                GetTymp3SideTabText();
            if (index == 2)
                GetTymp4SideTabText();
            if (index == 3)
                GetTymp5SideTabText();
        }

        /// <summary>
        /// Builds tab 1's label from the index-0 probe tones. The names isTymp3RightEarExist and
        /// isTymp3LeftEarExist are true when that ear has no entry. With one valid ear the label
        /// uses its LinguaFranca text. With both ears it uses integer Hz values, for example right
        /// 1000 and left 2000 fill MultiHzTabWithDataPhrase. Otherwise the default phrase is used.
        /// </summary>
        private void GetTymp3SideTabText()
        {
            // This dereferences Session, so it relies on HasSavedMultiHzTymp1Data having already
            // returned false when there is no session.
            if (!HasSavedMultiHzTymp1Data || TestUtil.Find<MultiHzTympanometry>(((Session)MainOffice.Instance.Session).Tests) == null)
            {
                // HasSavedMultiHzTymp1Data recomputes from the session here, so a false flag or a
                // missing MultiHzTympanometry gives the default label.
                savedMultiHzTymp1SideTabText = Properties.Resources.MultiHzTab1Phrase;
                return;
            }

            ObservableCollection<MultiHzStandardTympanometry> rightSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session)MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries;
            ObservableCollection<MultiHzStandardTympanometry> leftSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session)MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries;

            // Example: a null right list and a left list of one entry give true for right and
            // false for left, so only the left tone is read below.
            Boolean isTymp3RightEarExist = !(rightSavedTymps != null && rightSavedTymps.Count > 0);
            Boolean isTymp3LeftEarExist = !(leftSavedTymps != null && leftSavedTymps.Count > 0);

            // Neither ear has an entry at position 0, so the default label is used.
            if (isTymp3RightEarExist && isTymp3LeftEarExist)
            {
                savedMultiHzTymp1SideTabText = Properties.Resources.MultiHzTab1Phrase;
                return;
            }
            
            // Stays null for an ear with no position-0 entry; the null-conditional chain also
            // gives null for a null entry.
            MultiHzProbeTone rightTymp3ProbeTone = null;
            if (!isTymp3RightEarExist)
            {
                rightTymp3ProbeTone = TestUtil.Find<MultiHzTympanometry>(((Session)MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries?[0]?.MultiHzProbeTone;
            }

            MultiHzProbeTone leftTymp3ProbeTone = null;
            if (!isTymp3LeftEarExist)
            {
                leftTymp3ProbeTone = TestUtil.Find<MultiHzTympanometry>(((Session)MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries?[0]?.MultiHzProbeTone;
            }

            // Default label when neither ear's tone has LinguaFranca text, or when both tones are
            // the invalid tone.
            if ((String.IsNullOrEmpty(rightTymp3ProbeTone?.LinguaFranca) && String.IsNullOrEmpty(leftTymp3ProbeTone?.LinguaFranca)) ||
                (Equals(rightTymp3ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone) && Equals(leftTymp3ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone)))
            {
                savedMultiHzTymp1SideTabText = Properties.Resources.MultiHzTab1Phrase;
            }
            else if ((!String.IsNullOrEmpty(rightTymp3ProbeTone?.LinguaFranca) && String.IsNullOrEmpty(leftTymp3ProbeTone?.LinguaFranca)) ||
                     (String.IsNullOrEmpty(rightTymp3ProbeTone?.LinguaFranca) && !String.IsNullOrEmpty(leftTymp3ProbeTone?.LinguaFranca)))
            {
                // Exactly one ear has LinguaFranca text, and that ear's tone is used: right when
                // its text is set, left otherwise.
                var oneEarTymp3ProbeTone = String.IsNullOrEmpty(rightTymp3ProbeTone?.LinguaFranca) ? leftTymp3ProbeTone : rightTymp3ProbeTone;
                // A single-ear tone equal to the invalid tone still gets the default label.
                if (!Equals(oneEarTymp3ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone))
                {
                    savedMultiHzTymp1SideTabText =
                        String.Format(Properties.Resources.MultiHzTabWithOneEarDataPhrase, oneEarTymp3ProbeTone.LinguaFranca);
                }
                else
                {
                    savedMultiHzTymp1SideTabText = Properties.Resources.MultiHzTab1Phrase;
                }
            }
            else
            {
                // Reached when both tones have LinguaFranca text and not both are invalid. An
                // invalid ear leaves its Hz string empty, so the one-ear Hz phrase is used: a
                // right tone whose GetProbeToneIntValue is 1000 with an invalid left tone gives
                // MultiHzTabWithOneEarWithHzDataPhrase filled with 1000.
                String rightTymp3HzData = String.Empty;
                if (rightTymp3ProbeTone != null && !Equals(rightTymp3ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone))
                {
                    // GetProbeToneIntValue gives the integer, and Convert.ToString turns it into
                    // its digits.
                    rightTymp3HzData = Convert.ToString(MultiHzProbeTone.GetProbeToneIntValue(rightTymp3ProbeTone));
                }

                String leftTymp3HzData = String.Empty;
                if (leftTymp3ProbeTone != null && !Equals(leftTymp3ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone))
                {
                    leftTymp3HzData = Convert.ToString(MultiHzProbeTone.GetProbeToneIntValue(leftTymp3ProbeTone));
                }

                // The four checks below cover the four combinations of empty and non-empty Hz
                // strings, so exactly one of them assigns.
                if ((String.IsNullOrEmpty(rightTymp3HzData) && String.IsNullOrEmpty(leftTymp3HzData)))
                {
                    savedMultiHzTymp1SideTabText = Properties.Resources.MultiHzTab1Phrase;
                }
                if (!String.IsNullOrEmpty(rightTymp3HzData) && String.IsNullOrEmpty(leftTymp3HzData))
                {
                    savedMultiHzTymp1SideTabText = String.Format(Properties.Resources.MultiHzTabWithOneEarWithHzDataPhrase, rightTymp3HzData);
                }
                if (String.IsNullOrEmpty(rightTymp3HzData) && !String.IsNullOrEmpty(leftTymp3HzData))
                {
                    savedMultiHzTymp1SideTabText = String.Format(Properties.Resources.MultiHzTabWithOneEarWithHzDataPhrase, leftTymp3HzData);
                }
                // Both ears valid: the right value fills the first placeholder and the left value
                // the second.
                if (!String.IsNullOrEmpty(rightTymp3HzData) && !String.IsNullOrEmpty(leftTymp3HzData))
                {
                    savedMultiHzTymp1SideTabText = String.Format(Properties.Resources.MultiHzTabWithDataPhrase, rightTymp3HzData, leftTymp3HzData);
                }
            }
        }

        /// <summary>
        /// Same labelling rules as GetTymp3SideTabText, for saved index 1 and tab 2.
        /// </summary>
        private void GetTymp4SideTabText()
        {
            // Same gating as tab 1, using HasSavedMultiHzTymp2Data and saved position 1.
            if (!HasSavedMultiHzTymp2Data || TestUtil.Find<MultiHzTympanometry>(((Session)MainOffice.Instance.Session).Tests) == null)
            {
                savedMultiHzTymp2SideTabText = Properties.Resources.MultiHzTab2Phrase;
                return;
            }

            ObservableCollection<MultiHzStandardTympanometry> rightSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries;
            ObservableCollection<MultiHzStandardTympanometry> leftSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries;

            // An ear needs at least two saved entries to have a position-1 tone; a list of one
            // counts as missing.
            Boolean isTymp4RightEarExist = !(rightSavedTymps != null && rightSavedTymps.Count > 1);
            Boolean isTymp4LeftEarExist = !(leftSavedTymps != null && leftSavedTymps.Count > 1);

            if (isTymp4RightEarExist && isTymp4LeftEarExist)
            {
                savedMultiHzTymp2SideTabText = Properties.Resources.MultiHzTab2Phrase;
                return;
            }
            
            MultiHzProbeTone rightTymp4ProbeTone = null;
            if (!isTymp4RightEarExist)
            {
                // Read only after the count check above, so position 1 lies within the list.
                rightTymp4ProbeTone = TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries?[1]?.MultiHzProbeTone;
            }

            MultiHzProbeTone leftTymp4ProbeTone = null;
            if (!isTymp4LeftEarExist)
            {
                leftTymp4ProbeTone = TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries?[1]?.MultiHzProbeTone;
            }

            if ((String.IsNullOrEmpty(rightTymp4ProbeTone?.LinguaFranca) && String.IsNullOrEmpty(leftTymp4ProbeTone?.LinguaFranca)) ||
                (Equals(rightTymp4ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone) && Equals(leftTymp4ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone)))
            {
                savedMultiHzTymp2SideTabText = Properties.Resources.MultiHzTab2Phrase;
            }
            else if ((!String.IsNullOrEmpty(rightTymp4ProbeTone?.LinguaFranca) && String.IsNullOrEmpty(leftTymp4ProbeTone?.LinguaFranca)) ||
                     (String.IsNullOrEmpty(rightTymp4ProbeTone?.LinguaFranca) && !String.IsNullOrEmpty(leftTymp4ProbeTone?.LinguaFranca)))
            {
                var oneEarTymp4ProbeTone = String.IsNullOrEmpty(rightTymp4ProbeTone?.LinguaFranca) ? leftTymp4ProbeTone : rightTymp4ProbeTone;
                if (!Equals(oneEarTymp4ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone))
                {
                    savedMultiHzTymp2SideTabText =
                        String.Format(Properties.Resources.MultiHzTabWithOneEarDataPhrase, oneEarTymp4ProbeTone.LinguaFranca);
                }
                else
                {
                    savedMultiHzTymp2SideTabText = Properties.Resources.MultiHzTab2Phrase;
                }
            }
            else
            {
                // Reached when both tones have LinguaFranca text; an invalid ear contributes an
                // empty Hz string.
                String rightTymp4HzData = String.Empty;
                if (rightTymp4ProbeTone != null && !Equals(rightTymp4ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone))
                {
                    rightTymp4HzData = Convert.ToString(MultiHzProbeTone.GetProbeToneIntValue(rightTymp4ProbeTone));
                }

                String leftTymp4HzData = String.Empty;
                if (leftTymp4ProbeTone != null && !Equals(leftTymp4ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone))
                {
                    leftTymp4HzData = Convert.ToString(MultiHzProbeTone.GetProbeToneIntValue(leftTymp4ProbeTone));
                }

                if ((String.IsNullOrEmpty(rightTymp4HzData) && String.IsNullOrEmpty(leftTymp4HzData)))
                {
                    savedMultiHzTymp2SideTabText = Properties.Resources.MultiHzTab2Phrase;
                }
                if (!String.IsNullOrEmpty(rightTymp4HzData) && String.IsNullOrEmpty(leftTymp4HzData))
                {
                    savedMultiHzTymp2SideTabText = String.Format(Properties.Resources.MultiHzTabWithOneEarWithHzDataPhrase, rightTymp4HzData);
                }
                if (String.IsNullOrEmpty(rightTymp4HzData) && !String.IsNullOrEmpty(leftTymp4HzData))
                {
                    savedMultiHzTymp2SideTabText = String.Format(Properties.Resources.MultiHzTabWithOneEarWithHzDataPhrase, leftTymp4HzData);
                }
                if (!String.IsNullOrEmpty(rightTymp4HzData) && !String.IsNullOrEmpty(leftTymp4HzData))
                {
                    savedMultiHzTymp2SideTabText = String.Format(Properties.Resources.MultiHzTabWithDataPhrase, rightTymp4HzData, leftTymp4HzData);
                }
            }
        }

        /// <summary>
        /// Same labelling rules as GetTymp3SideTabText, for saved index 2 and tab 3.
        /// </summary>
        private void GetTymp5SideTabText()
        {
            // Same gating as tab 1, using HasSavedMultiHzTymp3Data and saved position 2.
            if (!HasSavedMultiHzTymp3Data || TestUtil.Find<MultiHzTympanometry>(((Session)MainOffice.Instance.Session).Tests) == null)
            {
                savedMultiHzTymp3SideTabText = Properties.Resources.MultiHzTab3Phrase;
                return;
            }

            ObservableCollection<MultiHzStandardTympanometry> rightSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries;
            ObservableCollection<MultiHzStandardTympanometry> leftSavedTymps =
                TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries;

            // An ear needs at least three saved entries to have a position-2 tone.
            Boolean isTymp5RightEarExist = !(rightSavedTymps != null && rightSavedTymps.Count > 2);
            Boolean isTymp5LeftEarExist = !(leftSavedTymps != null && leftSavedTymps.Count > 2);

            if (isTymp5RightEarExist && isTymp5LeftEarExist)
            {
                savedMultiHzTymp3SideTabText = Properties.Resources.MultiHzTab3Phrase;
                return;
            }

            MultiHzProbeTone rightTymp5ProbeTone = null;
            if (!isTymp5RightEarExist)
            {
                // Position 2 is read only when the right list holds three or more entries.
                rightTymp5ProbeTone = TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Right))?.SavedTympanometries?[2]?.MultiHzProbeTone;
            }

            MultiHzProbeTone leftTymp5ProbeTone = null;
            if (!isTymp5LeftEarExist)
            {
                leftTymp5ProbeTone = TestUtil.Find<MultiHzTympanometry>(((Session) MainOffice.Instance.Session).Tests, x => Equals(x.Ear, Ear.Left))?.SavedTympanometries?[2]?.MultiHzProbeTone;
            }

            if ((String.IsNullOrEmpty(rightTymp5ProbeTone?.LinguaFranca) && String.IsNullOrEmpty(leftTymp5ProbeTone?.LinguaFranca)) ||
                (Equals(rightTymp5ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone) && Equals(leftTymp5ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone)))
            {
                savedMultiHzTymp3SideTabText = Properties.Resources.MultiHzTab3Phrase;
            }
            else if ((!String.IsNullOrEmpty(rightTymp5ProbeTone?.LinguaFranca) && String.IsNullOrEmpty(leftTymp5ProbeTone?.LinguaFranca)) ||
                     (String.IsNullOrEmpty(rightTymp5ProbeTone?.LinguaFranca) && !String.IsNullOrEmpty(leftTymp5ProbeTone?.LinguaFranca)))
            {
                var oneEarTymp5ProbeTone = String.IsNullOrEmpty(rightTymp5ProbeTone?.LinguaFranca) ? leftTymp5ProbeTone : rightTymp5ProbeTone;
                if (!Equals(oneEarTymp5ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone))
                {
                    savedMultiHzTymp3SideTabText =
                        String.Format(Properties.Resources.MultiHzTabWithOneEarDataPhrase, oneEarTymp5ProbeTone.LinguaFranca);
                }
                else
                {
                    savedMultiHzTymp3SideTabText = Properties.Resources.MultiHzTab3Phrase;
                }
            }
            else
            {
                // As in the other two builders, an invalid or null tone leaves its Hz string
                // empty, and that decides which of the four phrases is used.
                String rightTymp5HzData = String.Empty;
                if (rightTymp5ProbeTone != null && !Equals(rightTymp5ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone))
                {
                    rightTymp5HzData = Convert.ToString(MultiHzProbeTone.GetProbeToneIntValue(rightTymp5ProbeTone));
                }

                String leftTymp5HzData = String.Empty;
                if (leftTymp5ProbeTone != null && !Equals(leftTymp5ProbeTone, MultiHzProbeTone.InvalidMultiHzProbeTone))
                {
                    leftTymp5HzData = Convert.ToString(MultiHzProbeTone.GetProbeToneIntValue(leftTymp5ProbeTone));
                }

                if ((String.IsNullOrEmpty(rightTymp5HzData) && String.IsNullOrEmpty(leftTymp5HzData)))
                {
                    savedMultiHzTymp3SideTabText = Properties.Resources.MultiHzTab3Phrase;
                }
                if (!String.IsNullOrEmpty(rightTymp5HzData) && String.IsNullOrEmpty(leftTymp5HzData))
                {
                    savedMultiHzTymp3SideTabText = String.Format(Properties.Resources.MultiHzTabWithOneEarWithHzDataPhrase, rightTymp5HzData);
                }
                if (String.IsNullOrEmpty(rightTymp5HzData) && !String.IsNullOrEmpty(leftTymp5HzData))
                {
                    savedMultiHzTymp3SideTabText = String.Format(Properties.Resources.MultiHzTabWithOneEarWithHzDataPhrase, leftTymp5HzData);
                }
                if (!String.IsNullOrEmpty(rightTymp5HzData) && !String.IsNullOrEmpty(leftTymp5HzData))
                {
                    savedMultiHzTymp3SideTabText = String.Format(Properties.Resources.MultiHzTabWithDataPhrase, rightTymp5HzData, leftTymp5HzData);
                }
            }
        }
        #endregion  //Private

        #region Dispose

        /// <summary>
        /// Detaches the handlers this instance attached, then disposes the six child view models.
        /// The DataProvider session subscription made in the constructor is not removed here.
        /// </summary>
        public override void Dispose()
        {
            // Base disposal runs first, before this instance detaches its own handlers.
            base.Dispose();

            if (tympanometer != null)
            {
                tympanometer.IoActivityEvent -= ioActivity.OnEvent;
            }
            // Detaching from the main office stops the tab sync; the tabDatas subscription is
            // removed next, so tab selections no longer reach the main office.
            MainOffice.Instance.PropertyChanged -= OnMainOfficePropertyChanged;
            tabDatas.ItemPropertyChanged -= TabDatasOnPropertyChanged;

            // Each getter indexes the dictionary and casts; the null-conditional only guards
            // against a null value stored under a key.
            StandardTympanogramViewModel?.Dispose();
            DeltaViewModel?.Dispose();
            ResonanceTympanogramViewModel?.Dispose();
            SavedTymp1ViewModel?.Dispose();
            SavedTymp2ViewModel?.Dispose();
            SavedTymp3ViewModel?.Dispose();
        }

        #endregion  //Dispose
    }
}
