/*
 * Backs the wide-band tab, with one DataProvider shared by every per-ear view model so that all of
 * them read the same session. The constructor builds the two absorbance view models once, for the
 * primary ear and the other ear. UpdateData then rebuilds the WBT and user-tab view models from
 * those absorbance models' ears whenever the session holder reports a change. Notifications flow
 * two ways. Probe-tone changes from the base class are forwarded to the standard tympanogram. Tab
 * changes raise the Display or Hide events, which drive the selector's visibility.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand
{
    using System;
    using System.Linq;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
    using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.Tympanogram;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    /// <summary>
    /// View model of the wide-band tab: the standard tympanogram at the probe tone chosen in the
    /// wide-band selector, and each ear's wide-band tympanogram (WBT), absorbance and user tabs
    /// from the open session's wide-band test. The probe-tone selector shows only while the
    /// standard tympanogram tab is chosen.
    /// </summary>
    public class MainWideBandTympanometryViewModel : TympanometryBaseViewModel
    {
        /// <summary>
        /// Must match the position of the standard tympanogram tab in the view, since it is the
        /// only index that shows the probe-tone selector.
        /// </summary>
        private const int StandardTympanogramTabIndex = 0;

        /// <summary>
        /// Created once and handed to every ear view model, so that all sub-tabs follow the same
        /// session; its SessionHolder event is what triggers UpdateData.
        /// </summary>
        private readonly DataProvider dataProvider;
        /// <summary>
        /// Starts at 0 without raising either selector event, so neither event has been raised
        /// until the setter first runs.
        /// </summary>
        private int selectedTabIndex;

        public MainWideBandTympanometryViewModel()
        {
            Name = Properties.Resources.WBTympanometryUpperCasePhrase;
            DiagnosticTympanogramViewModel = new DiagnosticTympanogramViewModel(true);
            DiagnosticData = new TympanometryTabViewData(TympanometryTestTypes.Diagnostic, 0, null, typeof(DiagnosticTympanometry));
            WideBandData = new TympanometryTabViewData(TympanometryTestTypes.WideBand, 1, null, typeof(WideBandTympanometry));

            // The primary ear is read only here. Later changes to it do not reach this tab,
            // because UpdateData takes its ears from the absorbance view models built below.
            var primaryEar = MainOffice.Instance.PrimaryEar;
            dataProvider = new DataProvider();
            PrimaryAbsorbanceViewModel = new WideBandAbsorbanceEarViewModel(new WideBandGraphConfiguration(WideBandSubTestType.Absorbance) { Layout = primaryEar }, dataProvider);
            SecondaryAbsorbanceViewModel = new WideBandAbsorbanceEarViewModel(new WideBandGraphConfiguration(WideBandSubTestType.Absorbance) { Layout = EarUtil.GetOtherEar(primaryEar) }, dataProvider);

            // Every change reported by the session holder reruns UpdateData, so the WBT and user
            // tabs are rebuilt for the new session, or dropped when there is none.
            dataProvider.SessionHolder.PrincipalsPropertiesChanged += (s, e) => UpdateData();
            // Forwards the probe tone chosen in the base class's selector to the standard
            // tympanogram, so that it follows the same tone; other property names are ignored.
            MyPropertyChanged += propertyName =>
            {
                if (propertyName == ProbeTonePropertyName)
                {
                    DiagnosticTympanogramViewModel.ProbeTone = ProbeTone;
                }
            };
            // Runs once up front so that a session already open when the tab is built is shown
            // without waiting for a change event.
            UpdateData();
        }

        /// <summary>
        /// Raised by the SelectedTabIndex setter when tab 0 is chosen; with no subscriber nothing
        /// happens.
        /// </summary>
        public event Action DisplayWideBandProbeToneCombobox;

        /// <summary>
        /// Raised by the SelectedTabIndex setter for every index other than 0.
        /// </summary>
        public event Action HideWideBandProbeToneCombobox;

        public DiagnosticTympanogramViewModel DiagnosticTympanogramViewModel { get; }

        public TympanometryTabViewData DiagnosticData { get; }

        /// <summary>
        /// The session's wide-band test (the tab's other sub-tabs show it).
        /// </summary>
        public TympanometryTabViewData WideBandData { get; }

        public WideBandAbsorbanceEarViewModel PrimaryAbsorbanceViewModel { get; }

        public WideBandAbsorbanceEarViewModel SecondaryAbsorbanceViewModel { get; }

        /// <summary>
        /// Null while there is no session; replaced by a new instance on each UpdateData.
        /// </summary>
        public WideBandWBTViewModel PrimaryWbtViewModel { get; private set; }

        public WideBandWBTViewModel SecondaryWbtViewModel { get; private set; }

        /// <summary>
        /// Three entries, for user tabs 1 to 3, or null without a session.
        /// </summary>
        public WideBandUserViewModel[] PrimaryUserViewModels { get; private set; }

        public WideBandUserViewModel[] SecondaryUserViewModels { get; private set; }

        /// <summary>
        /// The sub-tab shown: 0 the standard tympanogram, then WBT, absorbance and the three user tabs.
        /// </summary>
        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set
            {
                // The setter raises one of the two events on every set, even when the value is
                // unchanged. For example, 0 raises Display, while 2 (absorbance) raises Hide.
                selectedTabIndex = value;
                RaisePropertyChangedEvent(nameof(SelectedTabIndex));
                if (value == StandardTympanogramTabIndex)
                {
                    DisplayWideBandProbeToneCombobox?.Invoke();
                }
                else
                {
                    HideWideBandProbeToneCombobox?.Invoke();
                }
            }
        }

        /// <summary>
        /// Shows the session's wide-band tests: the WBT and user tabs are built again for them, and
        /// none is held without a session (the absorbance and standard tympanogram follow the
        /// session themselves).
        /// </summary>
        private void UpdateData()
        {
            // A null session passes null to both Set calls and nulls every rebuilt view model
            // below.
            var session = dataProvider.Session;
            WideBandData.Set(session?.FindTest<WideBandTympanometry>());
            DiagnosticData.Set(session?.FindTest<DiagnosticTympanometry>());

            // Taking the ears from the absorbance models keeps the WBT and user tabs on the same
            // left/right layout as the absorbance tab.
            var primaryEar = PrimaryAbsorbanceViewModel.Ear;
            var secondaryEar = SecondaryAbsorbanceViewModel.Ear;
            PrimaryWbtViewModel = session == null ? null : new WideBandWBTViewModel(new WideBandGraphConfiguration(WideBandSubTestType.WBT) { Layout = primaryEar }, dataProvider, WideBandSubTestType.WBT);
            SecondaryWbtViewModel = session == null ? null : new WideBandWBTViewModel(new WideBandGraphConfiguration(WideBandSubTestType.WBT) { Layout = secondaryEar }, dataProvider, WideBandSubTestType.WBT);
            PrimaryUserViewModels = session == null ? null : CreateUserViewModels(primaryEar);
            SecondaryUserViewModels = session == null ? null : CreateUserViewModels(secondaryEar);
            // The rebuilt properties have private setters that raise nothing, so these calls are
            // what make bound views pick up the new instances.
            RaisePropertyChangedEvent(nameof(PrimaryWbtViewModel));
            RaisePropertyChangedEvent(nameof(SecondaryWbtViewModel));
            RaisePropertyChangedEvent(nameof(PrimaryUserViewModels));
            RaisePropertyChangedEvent(nameof(SecondaryUserViewModels));
        }

        /// <summary>
        /// Builds one view model per user tab for the given ear, numbering them from 1. For
        /// example, UserTab1 gets 1 and UserTab3 gets 3, from the index i plus 1.
        /// </summary>
        private WideBandUserViewModel[] CreateUserViewModels(Ear ear)
        {
            var userTabs = new[] { WideBandSubTestType.UserTab1, WideBandSubTestType.UserTab2, WideBandSubTestType.UserTab3 };
            return userTabs.Select((subTestType, i) =>
                new WideBandUserViewModel(new WideBandGraphConfiguration(subTestType) { Layout = ear }, dataProvider, subTestType, i + 1)).ToArray();
        }
    }
}
