/*
 * Drives one ear's resonance tympanometry panel on the multi-Hz screen. It keeps the admittance
 * selector and the baseline toggle in step with the session's resonance test for this ear. When
 * this ear has no test, it copies the other ear's settings or falls back to defaults. Three
 * sources feed UpdateData: the graph configuration holder (layout, probe tone, gradient status),
 * the session holder's property changes and MainOffice's selected test. UpdateData then pushes the
 * result into the chart and detail view models. The inProviderChanged and inUpdateData flags
 * decide whether a change flows from the view into the test or back out of it. Two events let the
 * owner line up the Y axis across both ears.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    public class MultiHzResonanceTympanometryEarViewModel : ViewModel
    {
        /// <summary>
        /// These names are used to raise change notifications and to register the Property&lt;T&gt;
        /// fields with the factory. OnMyPropertyChanged matches incoming names against
        /// BaselinePropertyName.
        /// </summary>
        public static readonly string EarPropertyName = TypeUtil.GetPropertyName<MultiHzResonanceTympanometryEarViewModel>(x => x.Ear);
        public static readonly string ProbeTonePropertyName = TypeUtil.GetPropertyName<MultiHzResonanceTympanometryEarViewModel>(x => x.ProbeTone);
        public static readonly string IsCheckedPropertyName = TypeUtil.GetPropertyName<MultiHzResonanceTympanometryEarViewModel>(x => x.IsChecked);
        public static readonly string ImmittanceSelectorPropertyName = TypeUtil.GetPropertyName<MultiHzResonanceTympanometryEarViewModel>(x => x.ImmittanceSelector);
        public static readonly string BaselinePropertyName = TypeUtil.GetPropertyName<MultiHzResonanceTympanometryEarViewModel>(x => x.Baseline);
        public static readonly string SweepRatePropertyName = TypeUtil.GetPropertyName<MultiHzResonanceTympanometryEarViewModel>(x => x.SweepRate);
        public static readonly string ViewControlsEnabledPropertyName = TypeUtil.GetPropertyName<MultiHzResonanceTympanometryEarViewModel>(x => x.ViewControlsEnabled);
        public static readonly string AdmittanceViewControlsEnabledPropertyName = TypeUtil.GetPropertyName<MultiHzResonanceTympanometryEarViewModel>(x => x.AdmittanceViewControlsEnabled);
        private static readonly string LegendVisibilityPropertyName = TypeUtil.GetPropertyName<MultiHzResonanceTympanometryEarViewModel>(x => x.LegendVisibility);
        /// <summary>
        /// Each backing field is created in the constructor through PropertyFactory, which is given
        /// OnPropertyChangedEvent as its change callback.
        /// </summary>
        private readonly Property<bool> isChecked;
        private readonly Property<EnabledItemSelector<AdmittanceStatus>> immittanceStatusSelectorProperty;
        private readonly Property<bool> baselineProperty;
        private readonly Property<PressureRate> sweepRateProperty;
        private readonly Property<bool> viewControlsEnabledProperty;
        private readonly Property<bool> admittanceViewControlsEnabledProperty;
        private readonly Property<Visibility> legendVisibilityProperty;
        private readonly TympanometryChartViewModel tympanometryChartViewModel;
        private readonly TympanometryDetailViewModel earDetailViewModel;
        private readonly PrincipalHolder<MultiHzTympanometryGraphConfiguration> graphConfigurationHolder;
        private readonly IDataProvider dataProvider;
        /// <summary>
        /// Set while the view is being synced from the session or from MainOffice. While it is set,
        /// the selector and baseline handlers do nothing, so values loaded from a test are not
        /// written straight back into it.
        /// </summary>
        private bool inProviderChanged;
        /// <summary>
        /// Guards against re-entry. SelectItem and the property writes inside UpdateData can fire
        /// handlers that call UpdateData again; those nested calls return at once, so selector
        /// changes made during a sync are never written back to the test.
        /// </summary>
        private bool inUpdateData;

        public MultiHzResonanceTympanometryEarViewModel(MultiHzTympanometryGraphConfiguration tympanometryGraphConfiguration, IDataProvider dataProvider)
        {
            graphConfigurationHolder = new PrincipalHolder<MultiHzTympanometryGraphConfiguration>(tympanometryGraphConfiguration);
            // A layout change switches which ear this panel shows, so Ear is re-read, announced
            // and the data reloaded for the new ear.
            graphConfigurationHolder.Add(p => p.Layout, delegate { Ear = graphConfigurationHolder.Principal.Layout; RaisePropertyChangedEvent(EarPropertyName); UpdateData(); });
            graphConfigurationHolder.Add(p => p.ProbeTone, delegate { RaisePropertyChangedEvent(ProbeTonePropertyName); UpdateData(); });
            graphConfigurationHolder.Add(p => p.GradientStatus, delegate { UpdateData(); });
            // Ear must be set before the detail model and the first UpdateData, because every test
            // lookup filters on it.
            Ear = graphConfigurationHolder.Principal.Layout;
            earDetailViewModel = new TympanometryDetailViewModel(tympanometryGraphConfiguration, dataProvider, false, null);
            tympanometryChartViewModel = new TympanometryChartViewModel(tympanometryGraphConfiguration);
            // The selector offers every AdmittanceStatus value and starts on Y, which is the same
            // default used when no test exists.
            var selector = new EnabledItemSelector<AdmittanceStatus>(new List<AdmittanceStatus>(Enumeration<AdmittanceStatus>.Values));
            selector.SelectItem(AdmittanceStatus.Y);
            // The handler is attached before the properties exist, but it is guarded by
            // inProviderChanged, so selections made during a sync are not written back into the
            // test.
            selector.PropertyChanged += OnAdmittanceStatusSelectorChanged;
            var propertyFactory = new PropertyFactory<MultiHzResonanceTympanometryEarViewModel>(OnPropertyChangedEvent);
            // Defaults are checked on, baseline on, both control groups disabled and legend
            // collapsed; sweep rate gets no explicit default.
            propertyFactory.CreateProperty(IsCheckedPropertyName, out isChecked, true);
            propertyFactory.CreateProperty(SweepRatePropertyName, out sweepRateProperty);
            propertyFactory.CreateProperty(BaselinePropertyName, out baselineProperty, true);
            propertyFactory.CreateProperty(ImmittanceSelectorPropertyName, out immittanceStatusSelectorProperty, selector);
            propertyFactory.CreateProperty(ViewControlsEnabledPropertyName, out viewControlsEnabledProperty, false);
            propertyFactory.CreateProperty(AdmittanceViewControlsEnabledPropertyName, out admittanceViewControlsEnabledProperty, false);
            propertyFactory.CreateProperty(LegendVisibilityPropertyName, out legendVisibilityProperty, Visibility.Collapsed);
            this.dataProvider = dataProvider;
            // These three subscriptions are removed again in Dispose.
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnDataProviderChanged;
            MainOffice.Instance.PropertyChanged += MainOfficeOnPropertyChanged;
            MyPropertyChanged += OnMyPropertyChanged;
            // Initial load with no forcing, so any existing test's values flow into the view.
            UpdateData();
        }

        /// <summary>
        /// Both are plain auto-properties whose setters raise nothing. The constructor's handlers
        /// raise the notifications by hand.
        /// </summary>
        public Ear Ear { get; set; }
        public MultiHzProbeTone ProbeTone { get; set; }

        public bool IsChecked
        {
            get { return isChecked.Value; }
            set { isChecked.Value = value; }
        }

        public EnabledItemSelector<AdmittanceStatus> ImmittanceSelector
        {
            get { return immittanceStatusSelectorProperty.Value; }
        }

        public bool Baseline
        {
            get { return baselineProperty.Value; }
            set { baselineProperty.Value = value; }
        }

        /// <summary>
        /// Both control flags are set from the same test, true only when it came from a TympStarPro
        /// device and false when this ear has no test.
        /// </summary>
        public bool ViewControlsEnabled
        {
            get { return viewControlsEnabledProperty.Value; }
        }

        public bool AdmittanceViewControlsEnabled
        {
            get { return admittanceViewControlsEnabledProperty.Value; }
        }

        public PressureRate SweepRate
        {
            get { return sweepRateProperty.Value; }
        }

        public TympanometryChartViewModel GraphViewModel
        {
            get { return tympanometryChartViewModel; }
        }

        public TympanometryDetailViewModel EarDetailViewModel
        {
            get { return earDetailViewModel; }
        }

        public Visibility LegendVisibility
        {
            get { return legendVisibilityProperty.Value; }
        }

        /// <summary>
        /// Only a Baseline change leads to a write-back. UpdateData(false, true) stores the toggle
        /// into the test but reloads the admittance selection from it.
        /// </summary>
        private void OnMyPropertyChanged(string propertyName)
        {
            if (inProviderChanged)
            {
                return;
            }
            if (propertyName == BaselinePropertyName)
            {
                UpdateData(false, true);
            }
        }

        /// <summary>
        /// Any change to the selector outside a sync writes both the selected admittance status and
        /// the baseline toggle into this ear's test.
        /// </summary>
        private void OnAdmittanceStatusSelectorChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (inProviderChanged)
            {
                return;
            }

            UpdateData(true, true);
        }

        private void OnDataProviderChanged(object sender, PropertyChangedEventArgs e)
        {
            inProviderChanged = true;

            var session = dataProvider.SessionHolder.Principal;
            if (session != null)
            {
                // Looks up this ear's multi-Hz test and takes its resonance subtest; either step
                // may yield null.
                var test = session.FindTest<MultiHzTympanometry>(x => object.Equals(x.Ear, Ear))?.ResonanceTympanometry;
                if (test != null)
                {
                    immittanceStatusSelectorProperty.Value.SelectItem(test.AdmittanceStatus);
                    baselineProperty.Value = object.Equals(test.BaselineStatus, OnOff.On);
                }
                else
                {
                    // With a session but no test, only the selector is reset here; baseline is
                    // left for UpdateData to settle from the other ear or its defaults.
                    immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
                }
            }
            else
            {
                // Without a session both controls go back to their constructor defaults.
                immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
                baselineProperty.Value = true;
            }
            // Called without forcing, so the test's stored values win over the view.
            UpdateData();
            inProviderChanged = false;
        }

        private void MainOfficeOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only changes to the selected test matter; every other MainOffice property is
            // ignored.
            if (object.Equals(propertyChangedEventArgs.PropertyName, MainOffice.CurrentSelectedTestPropertyName))
            {
                inProviderChanged = true;
                // The as cast yields null when the selected test is not a MultiHzTympanometry,
                // which skips the block below.
                var currentTest = (MainOffice.Instance.CurrentSelectedTest as MultiHzTympanometry)?.ResonanceTympanometry;
                if (MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.MultiHz) &&
                    currentTest != null)
                {
                    // The selected test is marked as a resonance subtest, and its probe tone is
                    // adopted without raising a notification.
                    currentTest.MultiHzSubTestType = MultiHzSubTestType.Resonance;
                    ProbeTone = currentTest.MultiHzProbeTone;
                    // update Yaxis of the other ear (it is not shown at this point)
                    var test = dataProvider.SessionHolder.Principal?.FindTest<MultiHzTympanometry>(x => object.Equals(x.Ear, EarUtil.GetOtherEar(Ear)))?.ResonanceTympanometry;
                    // Runs only when the other ear has no resonance test in the session.
                    if (test == null)
                    {
                      UpdateOtherEarTestYAxis?.Invoke();
                    }
                }
                inProviderChanged = false;
            }
        }

        /// <summary>
        /// Raised so the owner can give an ear without data the Y axis of the ear that has data;
        /// this class only raises these events.
        /// </summary>
        public event System.Action UpdateOtherEarTestYAxis;
        public event System.Action UpdateCurrentEarWithOtherEarYAxis;

        /// <summary>
        /// The force flags set the direction. True copies the view's value into the test; false
        /// copies the test's value into the view. For example, a baseline toggle calls (false,
        /// true): BaselineStatus becomes On or Off from the toggle, and the selector is reloaded
        /// from test.AdmittanceStatus.
        /// </summary>
        private void UpdateData(bool forceAdmittanceStatusChanges = false, bool forceBaselineChanges = false)
        {
            if (inUpdateData)
            {
                return;
            }
            inUpdateData = true;
            var session = dataProvider.SessionHolder.Principal;
            var test = session?.FindTest<MultiHzTympanometry>(x => object.Equals(x.Ear, Ear))?.ResonanceTympanometry;
            var otherTest = session?.FindTest<MultiHzTympanometry>(x => object.Equals(x.Ear, EarUtil.GetOtherEar(Ear)))?.ResonanceTympanometry;
            if (test != null)
            {
                if (forceAdmittanceStatusChanges)
                {
                    test.AdmittanceStatus = immittanceStatusSelectorProperty.Value.SelectedItem.Value;
                }
                else
                {
                    immittanceStatusSelectorProperty.Value.SelectItem(test.AdmittanceStatus);
                }

                if (forceBaselineChanges)
                {
                    test.BaselineStatus = baselineProperty.Value ? OnOff.On : OnOff.Off;
                }
                else
                {
                    baselineProperty.Value = object.Equals(test.BaselineStatus, OnOff.On);
                }
                viewControlsEnabledProperty.Value = object.Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro);
                admittanceViewControlsEnabledProperty.Value= object.Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro);
            }
            else
            {
                // With no test for this ear, it mirrors the other ear's baseline and admittance so
                // both panels show the same settings.
                if (otherTest != null)
                {
                    baselineProperty.Value = object.Equals(otherTest.BaselineStatus, OnOff.On);
                    immittanceStatusSelectorProperty.Value.SelectItem(otherTest.AdmittanceStatus);
                }
                else
                {
                    baselineProperty.Value = true;
                    immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
                }
                viewControlsEnabledProperty.Value = false;
                admittanceViewControlsEnabledProperty.Value = false;
            }
            // The legend is Visible only when this ear's test uses Bg. Every other case sets
            // Hidden, unlike the Collapsed default set at construction.
            legendVisibilityProperty.Value = test == null || !object.Equals(test.AdmittanceStatus, AdmittanceStatus.Bg) ? Visibility.Hidden : Visibility.Visible;
            // Null when this ear has no test, which also blanks the detail view's sweep rate text
            // below.
            sweepRateProperty.Value = test?.PressureRate;
            // Precedence is this ear's range, then the other ear's, then Normal.
            tympanometryChartViewModel.PressureRange = test != null ? test.PressureRange : otherTest != null ? otherTest.PressureRange : PressureRange.Normal;
            if (test != null)
            {
                tympanometryChartViewModel.OriginalDevice = test.OriginatingDevice;
                // The multi-Hz norm is enabled only for baseline Off, 1000 Hz probe tone and Y
                // admittance together. For example, baseline On with 1000 Hz and Y disables it.
                if (test.BaselineStatus.Equals(OnOff.Off) 
                    && test.MultiHzProbeTone.Equals(MultiHzProbeTone.Hz1000)
                    && test.AdmittanceStatus.Equals(AdmittanceStatus.Y))
                {
                    tympanometryChartViewModel.SetMultiHzNormEnabled(true);
                }
                else
                {
                    tympanometryChartViewModel.SetMultiHzNormEnabled(false);
                }
            }
            else if (otherTest != null)
            {
                // Re-applies the other ear's baseline, which matches what the earlier else branch
                // already set.
                baselineProperty.Value = object.Equals(otherTest.BaselineStatus, OnOff.On);
                
                if (otherTest.BaselineStatus.Equals(OnOff.Off) 
                    && otherTest.MultiHzProbeTone.Equals(MultiHzProbeTone.Hz1000)
                    && otherTest.AdmittanceStatus.Equals(AdmittanceStatus.Y))
                {
                    tympanometryChartViewModel.SetMultiHzNormEnabled(true);
                }
                else
                {
                    tympanometryChartViewModel.SetMultiHzNormEnabled(false);
                }
            }

            if (test != null)
            {
                // This writes into the session's test on every update, not only into the chart.
                test.BaselineConfiguration = BaselineConfiguration.PositiveTail;
            }
            // The label is cleared when there is no session or neither ear has a test; otherwise
            // it keeps whatever value the chart holds.
            if (session == null)
            {
                tympanometryChartViewModel.YAxisLabel = string.Empty;
            }
            else if (test == null && otherTest == null)
            {
                tympanometryChartViewModel.YAxisLabel = string.Empty;
            }
            tympanometryChartViewModel.BaselineConfiguration = BaselineConfiguration.PositiveTail;
            // The second argument is true only for updates that a user change started through the
            // selector or baseline handlers.
            tympanometryChartViewModel.UpdateData(test, forceBaselineChanges || forceAdmittanceStatusChanges);
            // This ear has data and the other has none, so the other ear is asked to update its Y
            // axis. The next check handles the reverse case by taking the other ear's axis.
            if (test != null && otherTest == null)
            {
               UpdateOtherEarTestYAxis?.Invoke();
            }
            if (test == null && otherTest != null)
            {
                UpdateCurrentEarWithOtherEarYAxis?.Invoke();
            }
            earDetailViewModel.SweepRateString = sweepRateProperty.Value?.GetMonikerWithoutUnit(sweepRateProperty.Value?.Moniker);
            // Empty when there is no test or it carries no probe tone.
            earDetailViewModel.ProbeToneString = test?.MultiHzProbeTone == null ? string.Empty : test?.MultiHzProbeTone?.ToString();
            // The detail view receives the possibly null test, so it also resets when this ear has
            // no data.
            earDetailViewModel.UpdateData(test, 1, false, false, true);
            // This flag is cleared only at the end, so handlers fired by the writes above could
            // not start a nested update.
            inUpdateData = false;
        }

        /// <summary>
        /// MainOffice.Instance is shared and outlives this view model, so its subscription must be
        /// removed or the handler would keep this instance reachable and reacting to test
        /// selection.
        /// </summary>
        public override void Dispose()
        {
            dataProvider.SessionHolder.PrincipalsPropertiesChanged -= OnDataProviderChanged;
            MainOffice.Instance.PropertyChanged -= MainOfficeOnPropertyChanged;
            MyPropertyChanged -= OnMyPropertyChanged;
        }
    }
}
