using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Reporting;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry.EtfIntact
{
    /// <summary>
    /// This class manages the ViewModel of the EtfIntactEarGraphDetailAndControlView. It will handle an ear, a probe tone, an baseline ON/OFF status and admittance setting.
    /// It will then display graph of this data.
    /// </summary>
    public class EtfIntactEarViewModel : ViewModel
    {
        #region Property names

        /// <summary>
        /// Name of the <see cref="ProbeTone"/> property.
        /// </summary>
        public static readonly string ProbeTonePropertyName =
            TypeUtil.GetPropertyName<EtfIntactEarViewModel>(x => x.ProbeTone);

        /// <summary>
        /// Name of the <see cref="Ear"/> property.
        /// </summary>
        public static readonly string EarPropertyName =
            TypeUtil.GetPropertyName<EtfIntactEarViewModel>(x => x.Ear);

        /// <summary>
        /// Name of the <see cref="ImmittanceSelector"/> property.
        /// </summary>
        public static readonly string ImmittanceSelectorPropertyName =
            TypeUtil.GetPropertyName<EtfIntactEarViewModel>(x => x.ImmittanceSelector);

        /// <summary>
        /// Name of the <see cref="Baseline"/> property.
        /// </summary>
        public static readonly string BaselinePropertyName =
            TypeUtil.GetPropertyName<EtfIntactEarViewModel>(x => x.Baseline);

        /// <summary>
        /// Name of the <see cref="ViewControlsEnabled"/> property.
        /// </summary>
        public static readonly string ViewControlsEnabledPropertyName =
            TypeUtil.GetPropertyName<EtfIntactEarViewModel>(x => x.ViewControlsEnabled);

        /// <summary>
        /// Name of the <see cref="AdmittanceViewControlsEnabled"/> property.
        /// </summary>
        public static readonly string AdmittanceViewControlsEnabledPropertyName =
            TypeUtil.GetPropertyName<EtfIntactEarViewModel>(x => x.AdmittanceViewControlsEnabled);

        /// <summary>
        /// Name of the <see cref="SweepRate"/> property.
        /// </summary>
        public static readonly string SweepRatePropertyName =
            TypeUtil.GetPropertyName<EtfIntactEarViewModel>(x => x.SweepRate);

        #endregion Property names

        /// <summary>
        /// Holds a single selector instance for the view's lifetime; only its selection changes, so
        /// the PropertyChanged subscription made in the constructor stays valid.
        /// </summary>
        private readonly Property<EnabledItemSelector<AdmittanceStatus>> immittanceStatusSelectorProperty;
        private readonly Property<Boolean> baselineProperty;
        private readonly Property<Boolean> viewControlsEnabledProperty;
        private readonly Property<Boolean> admittanceViewControlsEnabledProperty;
        private readonly Property<PressureRate> sweepRateProperty;

        private readonly TympanometryChartViewModel tympanometryChartViewModel;
        private readonly TympanometryDetailViewModel detailViewModel;
        private readonly IDataProvider dataProvider;
        
        private readonly PrincipalHolder<TympanometryGraphConfiguration> graphConfigurationHolder;
        /// <summary>
        /// Set while stored session data, rather than the user, drives the controls; the UI
        /// handlers check it and skip writing back.
        /// </summary>
        private bool inProviderChanged;
        private bool inUpdateData;

        /// <summary>
        /// Fired after this ViewModel has determined that the yAxis of another view model needs to be updated.
        /// </summary>
        public event Action UpdateOtherEarTestYAxis;

        /// <summary>
        /// Fired after this ViewModel has determined that the yAxis of this view model is out of range from the yAxis
        /// and needs to be updated.
        /// </summary>
        public event Action UpdateCurrentEarWithOtherEarYAxis;

        #region Constructor

        /// <summary>
        /// Generates EarGraphDetailAndControlViewModel based on an Ear and sessionHolder.
        /// </summary>
        /// <param name="tympanometryGraphConfiguration">Configuration for this tympanometry chart.</param>
        /// <param name="dataProvider">The Data Provider</param>
        public EtfIntactEarViewModel(TympanometryGraphConfiguration tympanometryGraphConfiguration,
            IDataProvider dataProvider)
        {
            this.graphConfigurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(
                tympanometryGraphConfiguration);
            // Each configuration change refreshes from the session; Layout and ProbeTone also
            // raise their own property names because Ear and ProbeTone read straight from the
            // configuration.
            this.graphConfigurationHolder.Add(p => p.Layout, (a, c) =>
            {
                this.RaisePropertyChangedEvent(EarPropertyName);
                this.UpdateData();
            });
            this.graphConfigurationHolder.Add(p => p.ProbeTone, (a, c) =>
            {
                this.RaisePropertyChangedEvent(ProbeTonePropertyName);
                this.UpdateData();
            });
            this.graphConfigurationHolder.Add(p => p.AdmittanceStatus,
                (a, c) => { this.UpdateData(); });
            this.graphConfigurationHolder.Add(p => p.BaselineStatus, (a, c) => { this.UpdateData(); });

            // Create all of the shared objects
            this.detailViewModel = new TympanometryDetailViewModel(tympanometryGraphConfiguration, dataProvider, true, null);
            this.tympanometryChartViewModel = new TympanometryChartViewModel(tympanometryGraphConfiguration);
            // Auto until a stored test supplies its own baseline configuration in UpdateData.
            this.tympanometryChartViewModel.BaselineConfiguration = BaselineConfiguration.Auto;

            EnabledItemSelector<AdmittanceStatus> itemSelector =
                new EnabledItemSelector<AdmittanceStatus>(new List<AdmittanceStatus>(AdmittanceStatus.EtfIntactValues));
            itemSelector.SelectItem(AdmittanceStatus.Y);
            itemSelector.PropertyChanged += this.OnAdmittanceStatusSelectorChanged;

            PropertyFactory<EtfIntactEarViewModel> propertyFactory =
                new PropertyFactory<EtfIntactEarViewModel>(this.OnPropertyChangedEvent);
            propertyFactory.CreateProperty(SweepRatePropertyName, out this.sweepRateProperty);
            // Baseline starts on, matching the default used whenever neither ear has a stored
            // result.
            propertyFactory.CreateProperty(BaselinePropertyName, out this.baselineProperty, true);
            propertyFactory.CreateProperty(ImmittanceSelectorPropertyName, out this.immittanceStatusSelectorProperty,
                itemSelector);
            propertyFactory.CreateProperty(ViewControlsEnabledPropertyName, out this.viewControlsEnabledProperty);
            propertyFactory.CreateProperty(AdmittanceViewControlsEnabledPropertyName, out this.admittanceViewControlsEnabledProperty);

            // Subscribed after the properties exist so their initial values do not trigger
            // UpdateData before the session handlers are attached.
            this.MyPropertyChanged += this.OnMyPropertyChanged;

            // Get the sessionHolder
            this.dataProvider = dataProvider;
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += this.OnDataProviderChanged;

            // Get client definitions
            MainOffice.Instance.PropertyChanged += this.MainOfficeOnPropertyChanged;

            // Initial fill from whatever session is already loaded, since
            // PrincipalsPropertiesChanged only fires on later changes.
            this.UpdateData();
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Gets the Ear
        /// </summary>
        public Ear Ear
        {
            // Layout is used as the ear; a configuration change raises EarPropertyName through the
            // holder callback above.
            get { return this.graphConfigurationHolder.Principal.Layout; }
        }

        /// <summary>
        /// Gets the probe tone
        /// </summary>
        public ProbeTone ProbeTone
        {
            get { return this.graphConfigurationHolder.Principal.ProbeTone; }
        }

        /// <summary>
        /// Gets or sets the baseline configuration.
        /// </summary>
        public BaselineConfiguration BaselineConfiguration { get; set; }

        /// <summary>
        /// Gets the immittance status selector
        /// </summary>
        public EnabledItemSelector<AdmittanceStatus> ImmittanceSelector
        {
            get { return this.immittanceStatusSelectorProperty.Value; }
        }

        /// <summary>
        /// Gets or sets the baseline
        /// </summary>
        public Boolean Baseline
        {
            get { return this.baselineProperty.Value; }
            set { this.baselineProperty.Value = value; }
        }

        /// <summary>
        /// Are the test not previously done, stored and read back.
        /// </summary>
        public Boolean ViewControlsEnabled
        {
            get { return this.viewControlsEnabledProperty.Value; }
        }

        /// <summary>
        /// Are the test not previously done, stored and read back.
        /// </summary>
        public Boolean AdmittanceViewControlsEnabled
        {
            get { return this.admittanceViewControlsEnabledProperty.Value; }
        }

    /// <summary>
        /// Gets the interface that will handle the graph.
        /// </summary>
        public TympanometryChartViewModel GraphViewModel
        {
            get { return this.tympanometryChartViewModel; }
        }

        /// <summary>
        /// Gets the interface that will handle the bottom data grid
        /// </summary>
        public TympanometryDetailViewModel DetailViewModel
        {
            get { return this.detailViewModel; }
        }

        /// <summary>
        /// Gets the sweep rate
        /// </summary>
        public PressureRate SweepRate
        {
            get { return this.sweepRateProperty.Value; }
        }

        #endregion Properties

        #region UI events

        /// <summary>
        /// Handles the <see cref="OnPropertyChangedEvent"/>
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnMyPropertyChanged(string propertyName)
        {
            if (this.inProviderChanged)
            {
                return;
            }

            // Only the baseline checkbox drives a write into the test; other property changes are
            // display updates and need no refresh.
            if (propertyName == BaselinePropertyName)
            {
                this.UpdateData(true);
            }
        }

        /// <summary>
        /// One of the properties of the admittanceStatusSelector has changed. Update.
        /// </summary>
        /// <param name="sender">Will be the admittanceStatus</param>
        /// <param name="propertyChangedEventArgs">Will be the the property that changed.</param>
        private void OnAdmittanceStatusSelectorChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (this.inProviderChanged)
            {
                return;
            }

            // Both flags are forced because the selector change may come with a baseline change
            // that should be written in the same pass.
            this.UpdateData(true, true);
        }

        /// <summary>
        /// As a result of the data provider being changed, we then review the nature of the test and update
        /// the ViewControl and Graph with the data selected.
        /// </summary>
        /// <param name="sender">
        /// This will be the sender
        /// </param>
        /// <param name="e">
        /// Will contain the data provider object
        /// </param>
        private void OnDataProviderChanged(object sender, PropertyChangedEventArgs e)
        {
            // Suppresses OnMyPropertyChanged and OnAdmittanceStatusSelectorChanged while the
            // stored session result is copied into the controls, so those writes are not taken as
            // user edits and pushed back into the test.
            this.inProviderChanged = true;

            Session session = this.dataProvider.SessionHolder.Principal;
            if (session != null)
            {
                EtfIntactTympanometry tympanometryTest =
                    session.FindTest<EtfIntactTympanometry>(
                        x => Equals(x.Ear, this.Ear) && Equals(x.ProbeTone, this.ProbeTone));
                if (tympanometryTest != null)
                {
                    // Selecting the stored status first, under the suppression flag, lets
                    // UpdateData(true) below copy it back unchanged instead of overwriting the
                    // test with a stale selection.
                    this.immittanceStatusSelectorProperty.Value.SelectItem(tympanometryTest.AdmittanceStatus);
                    this.baselineProperty.Value = Equals(tympanometryTest.BaselineStatus, OnOff.On);
                    // forceBaselineChanges is true here because baselineProperty was just set from
                    // the stored test, so writing it back leaves BaselineStatus unchanged and
                    // baselineOverride stays false.
                    this.UpdateData(true);
                    // The flag is cleared on this early return too; leaving it set would silence
                    // every later user change to the baseline and admittance controls.
                    this.inProviderChanged = false;
                    return;
                }

                // A session without a test for this ear and probe tone resets only the admittance;
                // the baseline keeps its value until UpdateData takes it from the other ear or
                // falls back to on.
                this.immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
            }
            else
            {
                this.immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
                this.baselineProperty.Value = true;
            }

            this.UpdateData();
            this.inProviderChanged = false;
        }


        /// <summary>
        /// What has changed in MainOffice?
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="propertyChangedEventArgs">What has changed.</param>
        private void MainOfficeOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (Equals(propertyChangedEventArgs.PropertyName, MainOffice.CurrentSelectedTestPropertyName))
            {
                // Set around the event so handlers reacting to the other ear's axis update do not
                // treat any resulting changes here as user edits.
                this.inProviderChanged = true;
                if (MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.Tympanometry) &&
                    MainOffice.Instance.CurrentSelectedTest is EtfIntactTympanometry)
                {
                    Session session = this.dataProvider.SessionHolder.Principal;
                    // The null-conditional makes a missing session count the same as a missing
                    // other-ear test, so the other view is still told to align its axis.
                    if (session?.FindTest<EtfIntactTympanometry>(
                        x => Equals(x.Ear, EarUtil.GetOtherEar(this.Ear)) && Equals(x.ProbeTone, this.ProbeTone)) == null)
                    {
                        // otherEarTest is null so other view model has yet to be run
                        // get and update all other yAxis in this.dataProvider.SessionHolder.Principal

                        this.UpdateOtherEarTestYAxis?.Invoke();
                    }
                }

                this.inProviderChanged = false;
            }
        }
        #endregion UI events

        #region Update ViewControl and Data values

        /// <summary>
        /// Updates the View Control and Graph Data
        /// </summary>
        /// <param name="forceBaselineChanges">If existing data navigated to by patient navigation exists, it will remain.
        /// However the first time a patient is used there is no data, so set to their values.</param>
        /// <param name="forceAdmittanceStatusChanges">Admittance status is dependent on the value
        /// as entered in the Admittance View Control</param>
        private void UpdateData(Boolean forceBaselineChanges = false, Boolean forceAdmittanceStatusChanges = false)
        {
            // Re-entry guard: writing the baseline and selector properties below raises change
            // events that call back into UpdateData; without this flag each pass would recurse.
            // Nested calls are dropped, not queued, so forced flags passed by a nested caller are
            // lost.
            if (this.inUpdateData)
            {
                return;
            }

            this.inUpdateData = true;
            var baselineOverride = false;
            // Create local variables to check
            Session session = this.dataProvider.SessionHolder.Principal;
            EtfIntactTympanometry currentTympanometryTest =
                session?.FindTest<EtfIntactTympanometry>(
                    x => Equals(x.Ear, this.Ear) && Equals(x.ProbeTone, this.ProbeTone));
            Ear otherEar = EarUtil.GetOtherEar(this.Ear);
            EtfIntactTympanometry otherEarTympanometryTest =
                session?.FindTest<EtfIntactTympanometry>(
                    x => Equals(x.Ear, otherEar) && Equals(x.ProbeTone, this.ProbeTone));


            // If we have a Test, then capture the test and fill in the ViewControl and the Graph.
            if (currentTympanometryTest != null)
            {
                // Set the AdmittanceStatus only if the value has changed.
                if (forceAdmittanceStatusChanges)
                {
                    // Forced path: the user's selection is the source of truth and is written into
                    // the stored test. This assumes a selection exists; SelectedItem is not
                    // null-checked.
                    currentTympanometryTest.AdmittanceStatus = this.immittanceStatusSelectorProperty.Value.SelectedItem.Value;
                }
                else
                {
                    // Unforced path reverses the direction: the stored test drives the control, so
                    // navigating to saved data shows what was recorded.
                    this.immittanceStatusSelectorProperty.Value?.SelectItem(currentTympanometryTest.AdmittanceStatus);
                }

                if (forceBaselineChanges)
                {
                    OnOff baselineOnOnOff = this.baselineProperty.Value ? OnOff.On : OnOff.Off;
                    // Only a real difference counts as an override; writing the same value would
                    // needlessly mark the chart for a baseline recalculation.
                    if (!Equals(currentTympanometryTest.BaselineStatus, baselineOnOnOff))
                    {
                        currentTympanometryTest.BaselineStatus = this.baselineProperty.Value ? OnOff.On : OnOff.Off;

                        // Flag to see if the currentTympanometryTest had to override the baseline.
                        // Deciding on no baseline should apply to both the user selected graph, and to
                        // both the Tympanometry and EtfIntactTympanometry tests.
                        baselineOverride = true;
                    }
                }
                else
                {
                    // Reading the stored baseline back into the property raises its change event;
                    // OnMyPropertyChanged then calls UpdateData(true), which the re-entry guard
                    // drops.
                    this.baselineProperty.Value = Equals(currentTympanometryTest.BaselineStatus, OnOff.On);                    
                }

                // Mark this test as retaining the Utilities
                this.viewControlsEnabledProperty.Value = Equals(currentTympanometryTest.OriginatingDevice,
                    TympanometerTypes.TympStarPro);

                this.admittanceViewControlsEnabledProperty.Value = this.viewControlsEnabledProperty.Value;
            }
            else
            {                
                // There is data for the other test and since there is no sessionHolder data for this
                // test, there is a need to correct the HoldingPen of the data.
                if (otherEarTympanometryTest != null)
                {
                    // With no result for this ear, the controls mirror the other ear's stored
                    // choices so both ears start with the same baseline and admittance.
                    this.baselineProperty.Value = Equals(otherEarTympanometryTest.BaselineStatus, OnOff.On);
                    this.immittanceStatusSelectorProperty.Value?.SelectItem(otherEarTympanometryTest.AdmittanceStatus);
                }
                else // There is no existing data for either test, use defaults.
                {
                    // Defaults when neither ear has a result: baseline on and admittance Y,
                    // matching the constructor's initial selection.
                    this.baselineProperty.Value = true;
                    this.immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
                }

                this.viewControlsEnabledProperty.Value = false;
                this.admittanceViewControlsEnabledProperty.Value = false;
            }

            // Null when there is no current test, which blanks the sweep rate text in the detail
            // grid below.
            this.sweepRateProperty.Value = currentTympanometryTest?.PressureRate;
            this.tympanometryChartViewModel.BaselineConfiguration = currentTympanometryTest?.BaselineConfiguration
                                                                    ??
                                                                    BaselineConfiguration.Auto;

            // The axis label is cleared only when nothing can be drawn; if just the other ear has
            // data the label is kept so both charts stay aligned.
            if (session == null)
            {
                this.tympanometryChartViewModel.YAxisLabel = string.Empty;
            }
            else if (currentTympanometryTest == null && otherEarTympanometryTest == null)
            {
                this.tympanometryChartViewModel.YAxisLabel = string.Empty;
            }

            if (currentTympanometryTest != null)
            {
                // Only Normal and Wide are passed through; any other stored range is shown on the
                // Normal scale.
                if (Equals(currentTympanometryTest.PressureRange, PressureRange.Normal) ||
                    Equals(currentTympanometryTest.PressureRange, PressureRange.Wide))
                {
                    this.tympanometryChartViewModel.PressureRange = currentTympanometryTest.PressureRange;
                }
                else
                {
                    this.tympanometryChartViewModel.PressureRange = PressureRange.Normal;                    
                }
            }

            // Tells the chart whether this refresh came from a user admittance change, so it can
            // tell that apart from loading stored data.
            this.tympanometryChartViewModel.IsAdmittancedValueUpdated = forceAdmittanceStatusChanges;
            this.tympanometryChartViewModel.UpdateData(currentTympanometryTest, baselineOverride);

            // This ear has data and the other does not yet, so the other view must take this
            // chart's axis.
            if (currentTympanometryTest != null && otherEarTympanometryTest == null)
            {
                this.UpdateOtherEarTestYAxis?.Invoke();
            }

            // The reverse case: only the other ear has data, so this chart's axis is aligned to
            // it.
            if (currentTympanometryTest == null && otherEarTympanometryTest != null)
            {
                this.UpdateCurrentEarWithOtherEarYAxis?.Invoke();
            }

            this.detailViewModel.SweepRateString = this.sweepRateProperty.Value?.GetMonikerWithoutUnit(this.sweepRateProperty.Value?.Moniker);
            this.detailViewModel.SweepRateStringLine2 = string.Empty;
            this.detailViewModel.SweepRateStringLine3 = string.Empty;
            this.detailViewModel.ProbeToneString = currentTympanometryTest?.ProbeTone != null ? currentTympanometryTest?.ProbeTone?.ToString() : string.Empty;
            this.detailViewModel.ProbeToneStringLine2 = string.Empty;
            this.detailViewModel.ProbeToneStringLine3 = string.Empty;
            this.detailViewModel.Line2HasData = false;
            this.detailViewModel.Line3HasData = false;

            // Lines 2 and 3 repeat line 1's probe tone and sweep rate; a test with one line leaves
            // them blank and flagged as empty. For example, 3 lines fill all three rows.
            if (currentTympanometryTest != null && currentTympanometryTest.Lines.Count() > 1)
            {
                this.detailViewModel.ProbeToneStringLine2 = this.detailViewModel.ProbeToneString;
                this.detailViewModel.SweepRateStringLine2 = this.detailViewModel.SweepRateString;

                this.detailViewModel.Line2HasData = true;
            }
            if (currentTympanometryTest != null && currentTympanometryTest.Lines.Count() > 2)
            {
                this.detailViewModel.ProbeToneStringLine3 = this.detailViewModel.ProbeToneString;
                this.detailViewModel.SweepRateStringLine3 = this.detailViewModel.SweepRateString;

                this.detailViewModel.Line3HasData = true;
            }

            // Either ear holding a result with no OriginatingDevice switches the last argument to
            // false, so both ears' grids follow the same rule.
            if ((currentTympanometryTest != null && currentTympanometryTest.OriginatingDevice == null) || (otherEarTympanometryTest != null && otherEarTympanometryTest.OriginatingDevice == null))
            {
                this.detailViewModel.UpdateData(currentTympanometryTest, 3, false, true, false);
            }
            else
            {
                this.detailViewModel.UpdateData(currentTympanometryTest, 3, false, true, true);
            }

            // These columns are hidden after UpdateData so the grid refresh cannot bring them
            // back.
            this.detailViewModel.DisplayGradientColumn(false);
            this.detailViewModel.ShowTypeColumn = false;

            this.inUpdateData = false;
        }

        /// <summary>
        /// Compares which client we are in and we may use 'Automatic' until proven otherwise.
        /// </summary>
        /// <param name="test">Test data.</param>
        /// <returns>Is the baseline checkbox visible or not.</returns>
        private Boolean SetBaselineCheckBoxDisplay(EtfIntactTympanometry test)
        {
            // No test means nothing to decide, so the checkbox is hidden.
            if (test == null)
            {
                return false;
            }

            Boolean chkBaselineBool = false;

            // Results from either TympStar model always show the checkbox.
            if (Equals(test.OriginatingDevice,TympanometerTypes.TympStarPro) || Equals(test.OriginatingDevice,TympanometerTypes.TympStar))
            {
                chkBaselineBool = true;
            }
            else if (test.OriginatingDevice == null)
            {
                // With no device recorded, the checkbox is shown only when the original baseline
                // was off. Any other recorded device hides it.
                chkBaselineBool = Equals(test.OrigBaselineStatus, OnOff.Off);
            }

            return chkBaselineBool;
        }
        #endregion Update ViewControl and Data values
    }
}
