/*
 * Keeps the four reflex tabs (threshold, decay, growth and ARLT) in step with the open session and
 * with MainOffice's current test. Refresh is the central step. It runs at construction, on session
 * changes from the DataProvider and on probe-tone changes. Each run finds each tab's test at the
 * current probe tone, rebuilds both ears' tables and graphs, raises their names and then picks a
 * tab again. Selection flows both ways: MainOffice's current reflex test sets the tab and the
 * probe tone, and a tab the user picks becomes MainOffice's current test. The sessionTestChanged
 * flag marks selections made by code so that they are not sent back to MainOffice.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Reflex
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Views.Reflex;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    /// <summary>
    /// View model of the reflex tab: one tab each for the thresholds, decays, growths and ARLTs of
    /// the open session at the chosen probe tone, with both ears' tables or graphs. A tab is
    /// enabled while the session holds such a test; the tab the user picks makes its test the
    /// office's current reflex test.
    /// </summary>
    public class ReflexViewModel : TympanometryBaseViewModel
    {
        /// <summary>
        /// These indexes serve both as each tab's TabIndex and as SelectedTabIndex values, and
        /// SetSelectedTab matches the two.
        /// </summary>
        private const int ThresholdTabIndex = 0;
        private const int DecayTabIndex = 1;
        private const int GrowthTabIndex = 2;
        private const int ArltTabIndex = 3;

        /// <summary>
        /// Size given to every decay, growth and ARLT graph list.
        /// </summary>
        private static readonly Size GraphListSize = new Size(800, 400);

        private readonly List<TympanometryTabViewData> tabDatas;
        private readonly DataProvider dataProvider;
        private int selectedTabIndex;
        /// <summary>
        /// True while code chooses the tab. OnTabDataPropertyChanged then does not pass the choice
        /// to MainOffice as though the user had made it.
        /// </summary>
        private bool sessionTestChanged;

        public ReflexViewModel(PrimaryViewModel primaryViewModel)
        {
            Name = Properties.Resources.ReflexPhrase;
            // The tab starts at 226 Hz. The probe-tone handler is attached later in the
            // constructor, so this assignment does not start a Refresh.
            ProbeTone = IxtadorTympanometry.Domain.Model.ProbeTone.Hz226;

            // Each tab starts with no test. The last argument is the exact test type that
            // SetSelectedTab compares with the runtime type of MainOffice's test.
            ThresholdData = new TympanometryTabViewData(TympanometryTestTypes.Threshold, ThresholdTabIndex, null, typeof(ReflexThresholdTympanometry));
            DecayData = new TympanometryTabViewData(TympanometryTestTypes.Decay, DecayTabIndex, null, typeof(DecayTympanometry));
            GrowthData = new TympanometryTabViewData(TympanometryTestTypes.Growth, GrowthTabIndex, null, typeof(ReflexGrowthTympanometry));
            ArltData = new TympanometryTabViewData(TympanometryTestTypes.Arlt, ArltTabIndex, null, typeof(ArltTympanometry));
            tabDatas = new List<TympanometryTabViewData> { ThresholdData, DecayData, GrowthData, ArltData };
            // Listening to each tab's IsSelected lets a tab the user picks update MainOffice.
            foreach (var tabData in tabDatas)
            {
                tabData.PropertyChanged += OnTabDataPropertyChanged;
            }

            dataProvider = new DataProvider();
            // Any change to the session's principal properties rebuilds everything.
            dataProvider.SessionHolder.PrincipalsPropertiesChanged += (s, e) => Refresh();
            MainOffice.Instance.PropertyChanged += OnMainOfficePropertyChanged;
            // Probe-tone changes, from the user or from the MainOffice handler, run Refresh again
            // so that tabs and graphs show the tests at the new tone.
            MyPropertyChanged += name =>
            {
                if (name == ProbeTonePropertyName)
                {
                    Refresh();
                }
            };

            // The first fill runs only after dataProvider exists and every handler is attached,
            // since Refresh relies on both.
            Refresh();
        }

        public TympanometryTabViewData ThresholdData { get; }

        public TympanometryTabViewData DecayData { get; }

        public TympanometryTabViewData GrowthData { get; }

        public TympanometryTabViewData ArltData { get; }

        /// <summary>
        /// The selected reflex tab, or null when none is selected.
        /// </summary>
        public TympanometryTabViewData CurrentTest => tabDatas.FirstOrDefault(t => t.IsSelected);

        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            // Marks exactly the tab whose TabIndex equals the value and clears the rest. An index
            // that matches no tab leaves none selected, and CurrentTest is then null.
            set
            {
                selectedTabIndex = value;
                foreach (var tabData in tabDatas)
                {
                    tabData.IsSelected = tabData.TabIndex == value;
                }

                RaisePropertyChangedEvent(nameof(SelectedTabIndex));
                // CurrentTest is derived from the tabs' IsSelected flags, so it is raised after
                // they change.
                RaisePropertyChangedEvent(nameof(CurrentTest));
            }
        }

        /// <summary>
        /// The thresholds of each ear, ipsilateral and contralateral.
        /// </summary>
        public ReflexTympanometrySummaryViewModel<ReflexThresholdTympanometry> PrimaryThresholdViewModel { get; private set; }

        public ReflexTympanometrySummaryViewModel<ReflexThresholdTympanometry> SecondaryThresholdViewModel { get; private set; }

        /// <summary>
        /// The decay, growth and ARLT graphs of each ear.
        /// </summary>
        public VariableGraphListViewModel PrimaryDecayViewModel { get; private set; }

        public VariableGraphListViewModel SecondaryDecayViewModel { get; private set; }

        public VariableGraphListViewModel PrimaryGrowthViewModel { get; private set; }

        public VariableGraphListViewModel SecondaryGrowthViewModel { get; private set; }

        public VariableGraphListViewModel PrimaryArltViewModel { get; private set; }

        public VariableGraphListViewModel SecondaryArltViewModel { get; private set; }

        /// <summary>
        /// Fills the tabs with the session's reflex tests at the probe tone and rebuilds each ear's
        /// tables and graphs.
        /// </summary>
        private void Refresh()
        {
            // Set first so that the tab chosen at the end of this method counts as made by code.
            // It is cleared on the last line.
            sessionTestChanged = true;
            var session = dataProvider.Session;
            // A growth test found by the threshold search is skipped, which keeps that test on its
            // own tab only.
            ThresholdData.Set(FindTest<ReflexThresholdTympanometry>(session, t => !(t is ReflexGrowthTympanometry)));
            DecayData.Set(FindTest<DecayTympanometry>(session));
            GrowthData.Set(FindTest<ReflexGrowthTympanometry>(session));
            ArltData.Set(FindTest<ArltTympanometry>(session));

            // The ears are read again on every refresh, so a changed primary ear swaps the layouts
            // the next time this runs.
            var primaryEar = MainOffice.Instance.PrimaryEar;
            var secondaryEar = EarUtil.GetOtherEar(primaryEar);
            // New view models are created rather than updated, and each configuration takes the
            // ProbeTone in force at that moment.
            PrimaryThresholdViewModel = new ReflexTympanometrySummaryViewModel<ReflexThresholdTympanometry>(new ReflexTableConfiguration { Layout = primaryEar, ProbeTone = ProbeTone }, dataProvider);
            SecondaryThresholdViewModel = new ReflexTympanometrySummaryViewModel<ReflexThresholdTympanometry>(new ReflexTableConfiguration { Layout = secondaryEar, ProbeTone = ProbeTone }, dataProvider);
            PrimaryDecayViewModel = CreateGraphList(new ReflexDecayGraphConfiguration { Layout = primaryEar, ProbeTone = ProbeTone }, GraphMode.Decay);
            SecondaryDecayViewModel = CreateGraphList(new ReflexDecayGraphConfiguration { Layout = secondaryEar, ProbeTone = ProbeTone }, GraphMode.Decay);
            PrimaryGrowthViewModel = CreateGraphList(new ReflexGraphConfiguration { Layout = primaryEar, ProbeTone = ProbeTone }, GraphMode.Growth);
            SecondaryGrowthViewModel = CreateGraphList(new ReflexGraphConfiguration { Layout = secondaryEar, ProbeTone = ProbeTone }, GraphMode.Growth);
            PrimaryArltViewModel = CreateGraphList(new ReflexArltGraphConfiguration { Layout = primaryEar, ProbeTone = ProbeTone }, GraphMode.Arlt);
            SecondaryArltViewModel = CreateGraphList(new ReflexArltGraphConfiguration { Layout = secondaryEar, ProbeTone = ProbeTone }, GraphMode.Arlt);
            // Raising each name makes bindings pick up the newly created objects.
            foreach (var name in new[]
                     {
                         nameof(PrimaryThresholdViewModel), nameof(SecondaryThresholdViewModel), nameof(PrimaryDecayViewModel), nameof(SecondaryDecayViewModel),
                         nameof(PrimaryGrowthViewModel), nameof(SecondaryGrowthViewModel), nameof(PrimaryArltViewModel), nameof(SecondaryArltViewModel)
                     })
            {
                RaisePropertyChangedEvent(name);
            }

            // Runs after the tabs' tests are set. A current test that is not a reflex test gives
            // null, which leaves the choice to the fallback order.
            SetSelectedTab(MainOffice.Instance.CurrentSelectedTest as ReflexTympanometry);
            sessionTestChanged = false;
        }

        private VariableGraphListViewModel CreateGraphList(IReflexFamilyGraphConfiguration configuration, GraphMode graphMode)
        {
            // Every graph list shares this view model's DataProvider and GraphListSize.
            return new VariableGraphListViewModel(configuration, dataProvider, graphMode, GraphListSize, false);
        }

        private T FindTest<T>(Session session, System.Func<T, bool> also = null) where T : ReflexTympanometry
        {
            // A null session gives null. Only a test whose probe tone equals ProbeTone is
            // returned, and the extra filter applies only when one is given.
            return session?.FindTest<T>(t => Equals(t.ProbeTone, ProbeTone) && (also == null || also(t)));
        }

        /// <summary>
        /// The tab of the test's kind, else the selected tab that holds a test, else the first
        /// that holds one, else the thresholds.
        /// </summary>
        private void SetSelectedTab(ReflexTympanometry test)
        {
            // Matching uses the exact runtime type. For example, a current DecayTympanometry
            // selects index 1. With no current reflex test, no test on the selected tab and only
            // an ARLT test in the session, index 3 is chosen. With an empty session, ThresholdData
            // (index 0) is used.
            var tabData = tabDatas.FirstOrDefault(t => test != null && t.MyType == test.GetType())
                          ?? tabDatas.FirstOrDefault(t => t.IsSelected && t.Test != null)
                          ?? tabDatas.FirstOrDefault(t => t.Test != null)
                          ?? ThresholdData;
            SelectedTabIndex = tabData.TabIndex;
        }

        private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only when MainOffice's selected test changes to a reflex test while the
            // reflex family is current.
            if (e.PropertyName == MainOffice.CurrentSelectedTestPropertyName
                && Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.Reflex)
                && MainOffice.Instance.CurrentSelectedTest is ReflexTympanometry test)
            {
                // Marks the tab change below as made by code, so it is not sent back to
                // MainOffice.
                sessionTestChanged = true;
                // A different tone runs Refresh through the probe-tone handler, which rebuilds the
                // tabs for that tone before the tab is picked.
                if (!Equals(ProbeTone, test.ProbeTone))
                {
                    ProbeTone = test.ProbeTone;
                }

                SetSelectedTab(test);
                sessionTestChanged = false;
            }
        }

        /// <summary>
        /// A tab the user picks while the reflex tab is shown makes its test the current one.
        /// </summary>
        private void OnTabDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only when a tab becomes selected, outside a selection made by code, and only
            // while the reflex family is current. The deselection events of the other tabs are
            // ignored.
            if (e.PropertyName == TabViewData.IsSelectedPropertyName && sender is TabViewData data && data.IsSelected
                && !sessionTestChanged && Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.Reflex))
            {
                // The tab's test is null when the session has no such test at this tone, and it is
                // passed on as it is.
                MainOffice.Instance.SetCurrentTest(data.Test, TestFamily.Reflex);
            }
        }
    }
}
