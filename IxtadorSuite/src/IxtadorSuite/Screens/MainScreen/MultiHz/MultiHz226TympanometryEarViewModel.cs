/*
 * View model for one ear's panel in the 226 Hz multi-frequency standard tympanometry screen. It
 * listens to the graph configuration (layout, probe tone, gradient status), to principal changes
 * on the session holder, and to the test currently selected in MainOffice, and each of these ends
 * in UpdateData. UpdateData finds this ear's and the other ear's MultiHzStandardTympanometry in
 * the session. It then either writes the user's selector and baseline choices into the test or
 * reads the test's values back into them, and it feeds the chart and detail child view models. The
 * inProviderChanged and inUpdateData flags stop the change notifications raised during that sync
 * from starting another sync. Two events tell a listener when only one ear has data, so the y-axes
 * can be aligned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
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
    public class MultiHz226TympanometryEarViewModel : ViewModel
    {
        /// <summary>
        /// Wraps the configuration passed to the constructor so handlers can be attached per
        /// configuration property; Principal is that configuration.
        /// </summary>
        private readonly PrincipalHolder<TympanometryGraphConfiguration> graphConfigurationHolder;
        /// <summary>
        /// Source of the current Session; its SessionHolder change event is subscribed in the
        /// constructor and detached in Dispose.
        /// </summary>
        private readonly IDataProvider dataProvider;
       
        //View-Model Properties
        public Ear Ear { get; set; }
        /// <summary>
        /// Plain auto-property, so assigning it raises no notification; the configuration's
        /// ProbeTone handler raises ProbeTonePropertyName instead.
        /// </summary>
        public MultiHzProbeTone ProbeTone { get; set; }

        /// <summary>
        /// Backing properties created in the constructor by a PropertyFactory bound to
        /// OnPropertyChangedEvent.
        /// </summary>
        private readonly Property<bool> isChecked;
        private readonly Property<EnabledItemSelector<AdmittanceStatus>> immittanceStatusSelectorProperty;
        private readonly Property<bool> baselineProperty;
        private readonly Property<PressureRate> sweepRateProperty;
        private readonly Property<bool> viewControlsEnabledProperty;
        private readonly Property<bool> admittanceViewControlsEnabledProperty;
        private readonly Property<Visibility> legendVisibilityProperty;
        
        public bool IsChecked
        {
            get { return isChecked.Value; }
            set { isChecked.Value = value; }
        }

        /// <summary>
        /// Only a getter, because the same selector instance is kept for the object's lifetime and
        /// only its selected item changes.
        /// </summary>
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
        /// Set by UpdateData to true only when this ear's test came from a TympStarPro, and to
        /// false when this ear has no test.
        /// </summary>
        public bool ViewControlsEnabled
        {
            get { return viewControlsEnabledProperty.Value; }
        }

        public bool AdmittanceViewControlsEnabled
        {
            get { return admittanceViewControlsEnabledProperty.Value; }
        }

        /// <summary>
        /// Null when this ear has no test, because UpdateData assigns
        /// standardTympanometry?.PressureRate.
        /// </summary>
        public PressureRate SweepRate
        {
            get { return sweepRateProperty.Value; }
        }

        private readonly TympanometryChartViewModel tympanometryChartViewModel;
        public TympanometryChartViewModel GraphViewModel
        {
            get { return tympanometryChartViewModel; }
        }

        private readonly TympanometryDetailViewModel earDetailViewModel;
        public TympanometryDetailViewModel EarDetailViewModel
        {
            get { return earDetailViewModel; }
        }

        /// <summary>
        /// Starts as Collapsed; after the first UpdateData it is Visible only when this ear's test
        /// shows Bg admittance, and Hidden otherwise.
        /// </summary>
        public Visibility LegendVisibility
        {
            get { return legendVisibilityProperty.Value; }
        }

        //View-Model Property Names
        public static readonly string EarPropertyName = TypeUtil.GetPropertyName((MultiHz226TympanometryEarViewModel x) => x.Ear);
        /// <summary>
        /// The names are taken from lambda expressions, so renaming a property keeps its
        /// notification string in step.
        /// </summary>
        public static readonly string ProbeTonePropertyName = TypeUtil.GetPropertyName((MultiHz226TympanometryEarViewModel x) => x.ProbeTone);
        public static readonly string IsCheckedPropertyName = TypeUtil.GetPropertyName((MultiHz226TympanometryEarViewModel x) => x.IsChecked);
        public static readonly string ImmittanceSelectorPropertyName = TypeUtil.GetPropertyName((MultiHz226TympanometryEarViewModel x) => x.ImmittanceSelector);
        public static readonly string BaselinePropertyName = TypeUtil.GetPropertyName((MultiHz226TympanometryEarViewModel x) => x.Baseline);
        public static readonly string SweepRatePropertyName = TypeUtil.GetPropertyName((MultiHz226TympanometryEarViewModel x) => x.SweepRate);
        public static readonly string ViewControlsEnabledPropertyName = TypeUtil.GetPropertyName((MultiHz226TympanometryEarViewModel x) => x.ViewControlsEnabled);
        public static readonly string AdmittanceViewControlsEnabledPropertyName = TypeUtil.GetPropertyName((MultiHz226TympanometryEarViewModel x) => x.AdmittanceViewControlsEnabled);
        private static readonly string LegendVisibilityPropertyName = TypeUtil.GetPropertyName((MultiHz226TympanometryEarViewModel x) => x.LegendVisibility);

        public MultiHz226TympanometryEarViewModel(TympanometryGraphConfiguration tympanometryGraphConfiguration, IDataProvider dataProvider)
        {
            graphConfigurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(tympanometryGraphConfiguration);
            // A layout change switches which ear this panel shows, so Ear must be re-read before
            // UpdateData searches the session for that ear.
            graphConfigurationHolder.Add(p => p.Layout, (a, c) =>
            {
                Ear = graphConfigurationHolder.Principal.Layout;
                RaisePropertyChangedEvent(EarPropertyName);
                UpdateData();
            });
            // Only a notification is raised here; the ProbeTone property itself is assigned from
            // the selected test in MainOfficeOnPropertyChanged.
            graphConfigurationHolder.Add(p => p.ProbeTone, (a, c) =>
            {
                RaisePropertyChangedEvent(ProbeTonePropertyName);
                UpdateData();
            });
            graphConfigurationHolder.Add(p => p.GradientStatus, (a, c) => { UpdateData(); });
            // Sets the initial ear, because the Layout handler above runs only on later changes.
            Ear = graphConfigurationHolder.Principal.Layout;

            // Both child view models share the same configuration object as this one.
            earDetailViewModel = new TympanometryDetailViewModel(tympanometryGraphConfiguration, dataProvider);
            tympanometryChartViewModel = new TympanometryChartViewModel(tympanometryGraphConfiguration);

            // The selector offers every AdmittanceStatus value. Y is selected before the handler
            // is attached, so the initial choice does not call UpdateData while dataProvider is
            // still unset.
            EnabledItemSelector<AdmittanceStatus> immittanceSelector = new EnabledItemSelector<AdmittanceStatus>(new List<AdmittanceStatus>(Enumeration<AdmittanceStatus>.Values));
            immittanceSelector.SelectItem(AdmittanceStatus.Y);
            immittanceSelector.PropertyChanged += OnAdmittanceStatusSelectorChanged;

            var propertyFactory = new PropertyFactory<MultiHz226TympanometryEarViewModel>(OnPropertyChangedEvent);
            // IsChecked and Baseline start true; both view-control flags start false.
            propertyFactory.CreateProperty(IsCheckedPropertyName, out isChecked, true);
            propertyFactory.CreateProperty(SweepRatePropertyName, out sweepRateProperty);
            propertyFactory.CreateProperty(BaselinePropertyName, out baselineProperty, true);
            propertyFactory.CreateProperty(ImmittanceSelectorPropertyName, out immittanceStatusSelectorProperty, immittanceSelector);
            propertyFactory.CreateProperty(ViewControlsEnabledPropertyName, out viewControlsEnabledProperty, false);
            propertyFactory.CreateProperty(AdmittanceViewControlsEnabledPropertyName, out admittanceViewControlsEnabledProperty, false);
            propertyFactory.CreateProperty(LegendVisibilityPropertyName, out legendVisibilityProperty, Visibility.Collapsed);

            // Outside events are subscribed only after every property exists, because their
            // handlers read those properties.
            this.dataProvider = dataProvider;
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnDataProviderChanged;
            MainOffice.Instance.PropertyChanged += MainOfficeOnPropertyChanged;

            MyPropertyChanged += OnMyPropertyChanged;

            // Initial sync; no flags are forced, so existing test values are read into the UI.
            UpdateData();
        }

        /// <summary>
        /// Of this view model's own property changes, only Baseline is acted on. It is ignored
        /// while provider data is loading, so a value read from a test is not written back as if
        /// the user had changed it.
        /// </summary>
        private void OnMyPropertyChanged(string propertyName)
        {
            if (inProviderChanged)
            {
                return;
            }

            if (propertyName == BaselinePropertyName)
            {
                // Keeps the test's admittance status but writes the toggled baseline into this
                // ear's test.
                UpdateData(false, true);
            }
        }

        /// <summary>
        /// A user pick in the selector writes both the admittance and the current baseline into
        /// this ear's test. For example, picking Bg sets the test to Bg and makes the legend
        /// Visible.
        /// </summary>
        private void OnAdmittanceStatusSelectorChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (inProviderChanged)
            {
                return;
            }

            UpdateData(true, true);
        }

        /// <summary>
        /// True while outside data is being loaded, so the selector and baseline handlers skip
        /// writing back.
        /// </summary>
        private bool inProviderChanged = false;
        /// <summary>
        /// Reloads the selections when the session changes. If the session has no test for this
        /// ear, the baseline is left as it is here, and UpdateData then takes it from the other ear
        /// or defaults it to true.
        /// </summary>
        private void OnDataProviderChanged(object sender, PropertyChangedEventArgs e)
        {
            inProviderChanged = true;

            Session session = dataProvider.SessionHolder.Principal;
            if (session != null)
            {
                MultiHzStandardTympanometry standardTympanometry = session.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, Ear))?.StandardTympanometry;
                if (standardTympanometry != null)
                {
                    immittanceStatusSelectorProperty.Value.SelectItem(standardTympanometry.AdmittanceStatus);
                    baselineProperty.Value = Equals(standardTympanometry.BaselineStatus, OnOff.On);
                }
                else
                {
                    immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
                }
            }
            else
            {
                immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
                baselineProperty.Value = true;
            }

			// Called without forcing, so values flow from the tests into the UI.
			UpdateData();
            inProviderChanged = false;
        }

        /// <summary>
        /// Reacts only when MainOffice's current selected test changes.
        /// </summary>
        private void MainOfficeOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (Equals(propertyChangedEventArgs.PropertyName, MainOffice.CurrentSelectedTestPropertyName))
            {
                inProviderChanged = true;

                // Acts only for the MultiHz test family with a standard tympanometry present. It
                // marks that test as the Standard subtype and adopts its probe tone.
                MultiHzStandardTympanometry currentStandardTympanometry = (MainOffice.Instance.CurrentSelectedTest as MultiHzTympanometry)?.StandardTympanometry;
                if (MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.MultiHz) && currentStandardTympanometry != null)
                {
                    currentStandardTympanometry.MultiHzSubTestType = MultiHzSubTestType.Standard;
                    ProbeTone = currentStandardTympanometry.MultiHzProbeTone;

                    // When the other ear has no test in the session, raises
                    // UpdateOtherEarTestYAxis, the same event UpdateData raises when only this ear
                    // has data.
                    MultiHzStandardTympanometry standardTympanometry = dataProvider.SessionHolder.Principal?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, EarUtil.GetOtherEar(Ear)))?.StandardTympanometry;
                    if (standardTympanometry == null)
                    {
                        UpdateOtherEarTestYAxis?.Invoke();
                    }
                }

                inProviderChanged = false;
            }

        }

		/// <summary>
		/// The sync below sets the selector and baseline, which raise events that lead back here;
		/// nested calls are dropped rather than queued.
		/// </summary>
		private bool inUpdateData = false;
        /// <summary>
        /// When a force flag is true, that UI value is written into this ear's test. When it is
        /// false, the UI value is read from the test. Both flags apply only when this ear has a
        /// test.
        /// </summary>
        private void UpdateData(bool forceAdmittanceStatusChanges = false, bool forceBaselineChanges = false)
        {
            if (inUpdateData)
            {
                return;
            }
            inUpdateData = true;

            Session session = dataProvider.SessionHolder.Principal;
            MultiHzStandardTympanometry standardTympanometry = session?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, Ear))?.StandardTympanometry;
            // The other ear's test is found through EarUtil.GetOtherEar and is used as a fallback
            // source for the UI and the chart.
            MultiHzStandardTympanometry otherEarStandardTympanometry = session?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, EarUtil.GetOtherEar(Ear)))?.StandardTympanometry;

            if (standardTympanometry != null)
            {
                if (forceAdmittanceStatusChanges)
                {

                    standardTympanometry.AdmittanceStatus = immittanceStatusSelectorProperty.Value.SelectedItem.Value;
                }
                else
                {
                    immittanceStatusSelectorProperty.Value.SelectItem(standardTympanometry.AdmittanceStatus);
                }

                if (forceBaselineChanges)
                {
                    standardTympanometry.BaselineStatus = baselineProperty.Value ? OnOff.On : OnOff.Off;
                }
                else
                {
                    baselineProperty.Value = Equals(standardTympanometry.BaselineStatus, OnOff.On);
                }

                // The view controls and the admittance controls follow the same rule: they are
                // enabled only for TympStarPro data.
                viewControlsEnabledProperty.Value = Equals(standardTympanometry.OriginatingDevice, TympanometerTypes.TympStarPro);
                admittanceViewControlsEnabledProperty.Value = Equals(standardTympanometry.OriginatingDevice, TympanometerTypes.TympStarPro);
            }

            else
            {
                // Without a test for this ear, the panel copies the other ear's baseline and
                // admittance so both panels match. If neither ear has a test, it falls back to
                // baseline on with Y, and the controls are disabled.
                if (otherEarStandardTympanometry != null)
                {
                    baselineProperty.Value = Equals(otherEarStandardTympanometry.BaselineStatus, OnOff.On);
                    immittanceStatusSelectorProperty.Value.SelectItem(otherEarStandardTympanometry.AdmittanceStatus);
                }
                else
                {
                    baselineProperty.Value = true;
                    immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
                }

                viewControlsEnabledProperty.Value = false;
                admittanceViewControlsEnabledProperty.Value = false;
            }

            // Hidden rather than Collapsed, so the legend keeps its layout space.
            legendVisibilityProperty.Value = standardTympanometry == null || !Equals(standardTympanometry.AdmittanceStatus, AdmittanceStatus.Bg) ? Visibility.Hidden : Visibility.Visible;

            sweepRateProperty.Value = standardTympanometry?.PressureRate;

            // The pressure range comes from this ear's test first, then the other ear's, and
            // otherwise Normal.
            tympanometryChartViewModel.PressureRange = standardTympanometry != null ? standardTympanometry.PressureRange : otherEarStandardTympanometry != null ? otherEarStandardTympanometry.PressureRange : PressureRange.Normal;
            if (standardTympanometry != null)
            {
                tympanometryChartViewModel.OriginalDevice = standardTympanometry.OriginatingDevice;
                // The norm overlay is enabled only when baseline is On, the probe tone is 226 Hz,
                // and admittance is Y. When neither ear has a test, SetMultiHzNormEnabled is not
                // called, so the chart keeps its previous norm state.
                if (standardTympanometry.BaselineStatus.Equals(OnOff.On) && standardTympanometry.MultiHzProbeTone.Equals(MultiHzProbeTone.Hz226) && standardTympanometry.AdmittanceStatus.Equals(AdmittanceStatus.Y))
                {
                    tympanometryChartViewModel.SetMultiHzNormEnabled(true);
                }
                else
                {
                    tympanometryChartViewModel.SetMultiHzNormEnabled(false);
                }
            }
            else if (otherEarStandardTympanometry != null)
            {
                // The baseline is set again from the other ear, matching the value already set in
                // the else branch above.
                baselineProperty.Value = Equals(otherEarStandardTympanometry.BaselineStatus, OnOff.On);
                if (otherEarStandardTympanometry.BaselineStatus.Equals(OnOff.On) && otherEarStandardTympanometry.MultiHzProbeTone.Equals(MultiHzProbeTone.Hz226) && otherEarStandardTympanometry.AdmittanceStatus.Equals(AdmittanceStatus.Y))
                {
                    tympanometryChartViewModel.SetMultiHzNormEnabled(true);
                }
                else
                {
                    tympanometryChartViewModel.SetMultiHzNormEnabled(false);
                }
            }

            if (standardTympanometry != null)
            {
                // Each update writes PositiveTail into this ear's test and fills a missing
                // ProbeTone with Hz226, so merely viewing a test changes the domain object.
                standardTympanometry.BaselineConfiguration = BaselineConfiguration.PositiveTail;

                if (standardTympanometry.ProbeTone == null)
                {
                    standardTympanometry.ProbeTone = IxtadorTympanometry.Domain.Model.ProbeTone.Hz226;
                }

            }

            // The y-axis label is cleared only when there is no session or neither ear has a test.
            // Otherwise it is left to the chart's UpdateData or to the y-axis events below.
            if (session == null)
            {
                tympanometryChartViewModel.YAxisLabel = string.Empty;
            }
            else if (standardTympanometry == null && otherEarStandardTympanometry == null)
            {
                tympanometryChartViewModel.YAxisLabel = string.Empty;
            }

            tympanometryChartViewModel.BaselineConfiguration = BaselineConfiguration.PositiveTail;
            // The second argument is true only when the update came from the user changing the
            // baseline or admittance.
            tympanometryChartViewModel.UpdateData(standardTympanometry, forceBaselineChanges || forceAdmittanceStatusChanges);

            // Only this ear has data: the other ear's chart is asked to align its y-axis.
            if (standardTympanometry != null && otherEarStandardTympanometry == null)
            {
                UpdateOtherEarTestYAxis?.Invoke();
            }

            // Only the other ear has data: this ear's chart is asked to align its y-axis with the
            // other ear's.
            if (standardTympanometry == null && otherEarStandardTympanometry != null)
            {
                UpdateCurrentEarWithOtherEarYAxis?.Invoke();
            }

            // Both strings become null when this ear has no test, since every access is
            // null-conditional.
            earDetailViewModel.SweepRateString = sweepRateProperty.Value?.GetMonikerWithoutUnit(sweepRateProperty.Value?.Moniker);
            earDetailViewModel.ProbeToneString = standardTympanometry?.MultiHzProbeTone?.ToString();
            earDetailViewModel.UpdateData(standardTympanometry, 1);
            // The flag is cleared last, so updates requested by the child view models during this
            // call are ignored.
            inUpdateData = false;
        }

        /// <summary>
        /// Raised from UpdateData and from MainOfficeOnPropertyChanged; both are invoked with ?. so
        /// having no subscriber is allowed.
        /// </summary>
        public event Action UpdateOtherEarTestYAxis;
        public event Action UpdateCurrentEarWithOtherEarYAxis;

        /// <summary>
        /// Detaches the session, MainOffice and own-property handlers added in the constructor.
        /// </summary>
        public override void Dispose()
        {
            dataProvider.SessionHolder.PrincipalsPropertiesChanged -= OnDataProviderChanged;
            MainOffice.Instance.PropertyChanged -= MainOfficeOnPropertyChanged;
            MyPropertyChanged -= OnMyPropertyChanged;
        }
    }
}
