/*
 * Keeps one ear's screening tympanometry view in step with the current session and the screening
 * configuration, feeding the matching test to a chart, a detail and a reflex summary child view
 * model. Changes to the configuration's layout or probe tone, to the session, or to this model's
 * Baseline and ProbeTone properties all end in UpdateData. UpdateData looks up the test for the
 * current ear and probe tone, plus the other ear's test with the same probe tone. A Baseline
 * change forces UpdateData to write the baseline status back onto the test. The inProviderChanged
 * flag marks a session-driven refresh, so property-change handling does not re-enter UpdateData
 * and the enable state chosen by the session handler is kept.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Interfaces;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening
{
    public class ScreeningDataViewModel : ViewModel
    {

        /// <summary>
        /// Names are computed once from expressions, so OnMyPropertyChanged and property creation
        /// compare the same strings.
        /// </summary>
        public static readonly string ProbeTonePropertyName = TypeUtil.GetPropertyName<ScreeningDataViewModel>(x => x.ProbeTone);
        public static readonly string BaselineConfigurationPropertyName = TypeUtil.GetPropertyName<ScreeningDataViewModel>(x => x.BaselineConfiguration);
        public static readonly string BaselinePropertyName = TypeUtil.GetPropertyName<ScreeningDataViewModel>(x => x.Baseline);
        public static readonly string ViewControlsEnabledPropertyName = TypeUtil.GetPropertyName<ScreeningDataViewModel>(x => x.ViewControlsEnabled);

        /// <summary>
        /// Runs the callbacks registered in the constructor when the configuration's Layout or
        /// ProbeTone changes; it is disposed in Dispose.
        /// </summary>
        private readonly PrincipalHolder<ScreeningConfiguration> configurationHolder;
        private readonly Property<bool> baselineProperty;
        private readonly Property<bool> viewControlsEnabledProperty;
        private readonly ScreeningChartViewModel chartViewModel;
        private readonly TympanometryDetailViewModel detailViewModel;
        private readonly ScreeningReflexSummaryViewModel reflexSummaryViewModel;
        private readonly ISuiteDataProvider dataProvider;
        /// <summary>
        /// True only while OnProviderChanged runs.
        /// </summary>
        private bool inProviderChanged = false;

        /// <summary>
        /// Raised from UpdateData: the first and third when this ear has a test and the other ear
        /// has none, the second and fourth in the reverse case, and none when both ears or neither
        /// have a test.
        /// </summary>
        public event Action UpdateOtherEarTestYAxis;
        public event Action UpdateCurrentEarWithOtherEarYAxis;
        public event Action UpdateOtherEarTestDetailFormat;
        public event Action UpdateCurrentEarWithOtherEarDetailFormat;


        /// <summary>
        ///     ctor.
        /// </summary>
        /// <param name="configuration">configuration to listen to</param>
        /// <param name="dataProvider">data provider</param>
        public ScreeningDataViewModel(ScreeningConfiguration configuration, ISuiteDataProvider dataProvider)
        {
            this.configurationHolder = new PrincipalHolder<ScreeningConfiguration>(configuration);
            // Layout selects the ear, so Ear is copied from the configuration before the change is
            // raised and UpdateData searches for the new ear.
            this.configurationHolder.Add(p => p.Layout, (c, d) =>
            {
                this.Ear = this.configurationHolder.Principal.Layout;
                RaisePropertyChangedEvent(GetPropertyName(x => x.Ear));
                this.UpdateData();
            });
            // ProbeTone reads through to the configuration, so only a change notification and a
            // refresh are needed here.
            this.configurationHolder.Add(p => p.ProbeTone, (c, d) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.ProbeTone));
                this.UpdateData();
            });

            // Ear is set before the child view models are built and before the first UpdateData,
            // which searches by it.
            this.Ear = this.configurationHolder.Principal.Layout;
            this.ProbeTone = this.configurationHolder.Principal.ProbeTone;

            // The chart starts with PositiveTail; UpdateData resets it to this value on each call
            // unless the test carries its own configuration.
            this.chartViewModel = new ScreeningChartViewModel(configuration, dataProvider)
            {
                BaselineConfiguration = BaselineConfiguration.PositiveTail
            };
            this.detailViewModel = new TympanometryDetailViewModel(configuration, dataProvider);
            this.reflexSummaryViewModel = new ScreeningReflexSummaryViewModel(configuration);

            var factory = new PropertyFactory<ScreeningDataViewModel>(OnPropertyChangedEvent);
            // Only Baseline gets the extra true argument; both properties raise changes through
            // OnPropertyChangedEvent.
            factory.CreateProperty(BaselinePropertyName, out this.baselineProperty, true);
            factory.CreateProperty(ViewControlsEnabledPropertyName, out this.viewControlsEnabledProperty);

            // Routes Baseline and ProbeTone changes to OnMyPropertyChanged.
            this.MyPropertyChanged += this.OnMyPropertyChanged;

            this.dataProvider = dataProvider.VerifyMandatoryArgument("dataProvider");
            // Both a principal's property change and a change on the session holder itself go to
            // the same handler.
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += this.OnProviderChanged;
            this.dataProvider.SessionHolder.PropertyChanged += this.OnProviderChanged;

            // First refresh is not forced, so Baseline is loaded from the test's stored status
            // rather than written to it.
            this.UpdateData();
        }

        /// <summary>
        /// Setting Ear alone does not refresh; the Layout callback pairs it with UpdateData.
        /// </summary>
        public Ear Ear { get; set; }

        public ProbeTone ProbeTone
        {
            get { return this.configurationHolder.Principal.ProbeTone; }
            set { this.configurationHolder.Principal.ProbeTone = value; }
        }

        public bool Baseline
        {
            get { return this.baselineProperty.Value; }
            set { this.baselineProperty.Value = value; }
        }
        
        /// <summary>
        /// Captured from the test in OnProviderChanged; the view controls can be enabled only while
        /// this is false and the test has no originating device.
        /// </summary>
        public bool OrigBaselineStatus { get; set; }

        public bool ViewControlsEnabled
        {
            // Read-only outside this class; only the field is written.
            get { return this.viewControlsEnabledProperty.Value; }
        }

        public BaselineConfiguration BaselineConfiguration { get; set; }

        public ScreeningDataViewModel DataProvider
        {
            // Returns the instance itself.
            get { return this; }
        }

        public ScreeningChartViewModel GraphViewModel
        {
            get { return this.chartViewModel; }
        }

        public TympanometryDetailViewModel DetailViewModel
        {
            get { return this.detailViewModel; }
        }

        public ScreeningReflexSummaryViewModel ReflexSummaryViewModel
        {
            get { return this.reflexSummaryViewModel; }
        }

        /// <summary>
        /// Resets Baseline to true and turns the controls off, then copies the matching test's
        /// baseline status. Example: a test stored Off with no OriginatingDevice gives Baseline
        /// false, OrigBaselineStatus false and controls enabled; a test stored On leaves the
        /// controls off.
        /// </summary>
        private void OnProviderChanged(object sender, EventArgs e)
        {
            // Set before Baseline is assigned so the resulting change is ignored by
            // OnMyPropertyChanged and does not force the reset value of true onto the test.
            this.inProviderChanged = true;
            this.Baseline = true;

            this.viewControlsEnabledProperty.Value = false;
            var session = this.dataProvider.SessionHolder.Principal;
            if (session != null)
            {
                var test = session.FindTest<ScreeningTympanometry>(x => Equals(x.Ear, this.Ear) && Equals(x.ProbeTone, this.ProbeTone));
                if (test != null)
                {
                    this.Baseline = Equals(test.BaselineStatus, OnOff.On);
                    this.OrigBaselineStatus = this.Baseline;

                    if (test.OriginatingDevice == null && !this.OrigBaselineStatus)
                    {
                        this.viewControlsEnabledProperty.Value = true;
                    }
                }
            }

            // Not forced and still flagged, so UpdateData keeps the enable state chosen above and
            // reloads Baseline from the test.
            this.UpdateData();

            this.inProviderChanged = false;
        }

        private void OnMyPropertyChanged(string propertyName)
        {
            if (this.inProviderChanged)
            {
                return;
            }

            // Both checks are independent; a Baseline change forces the update so the new value is
            // written to the test.
            if (ProbeTonePropertyName == propertyName)
            {             
                this.UpdateData();
            }

            if (propertyName == BaselinePropertyName)
            {                
                this.UpdateData(true);             
            }
        }

        /// <summary>
        /// Sets whether the session comes from NOAH on the detail and graph views
        /// </summary>
        /// <param name="isSessionFromNoah"></param>
        public void SetIsSessionFromNoah(bool? isSessionFromNoah)
        {
            // A missing value is treated as false on both child view models.
            if (!isSessionFromNoah.HasValue)
            {
                this.detailViewModel.IsSessionFromNoah = false;
                this.chartViewModel.IsSessionFromNoah = false;
                return;
            }

            this.detailViewModel.IsSessionFromNoah = (isSessionFromNoah == true);
            this.chartViewModel.IsSessionFromNoah = (isSessionFromNoah == true);
        }


        /// <summary>
        /// With forceBaselineChanges the Baseline property is pushed onto the test; without it the
        /// property is read from the test.
        /// </summary>
        public void UpdateData(bool forceBaselineChanges = false)
        {
            bool isPositiveTail = false;
            // Disabled on every update outside OnProviderChanged, which sets it itself. Otherwise
            // only a forced baseline update re-enables it, so a plain refresh or probe-tone change
            // always leaves the controls off.
            if (!this.inProviderChanged)
            {
                this.viewControlsEnabledProperty.Value = false;
            }
            var session = this.dataProvider.SessionHolder.Principal;
            var test = session == null ? null : session.FindTest<ScreeningTympanometry>(x => Equals(x.Ear, this.Ear) && Equals(x.ProbeTone, this.ProbeTone));
            // The other ear's test must share the current probe tone to count.
            var otherEarTest = session == null ? null : session.FindTest<ScreeningTympanometry>(x => Equals(x.Ear, EarUtil.GetOtherEar(this.Ear)) && Equals(x.ProbeTone, this.ProbeTone));

            this.chartViewModel.Ear = this.Ear;
            // Reset each call so a test without its own baseline configuration does not inherit
            // the previous test's.
            this.chartViewModel.BaselineConfiguration = BaselineConfiguration.PositiveTail;
            if (test?.BaselineConfiguration != null)
            {
                this.chartViewModel.BaselineConfiguration = test.BaselineConfiguration;
            }

            if (test != null)
            {
                if (forceBaselineChanges)
                {
                    // Example: test Off and Baseline true gives isPositiveTail true and the test
                    // set On; test On and Baseline false sets the test Off with isPositiveTail
                    // false; equal values change nothing.
                    var origBaseline = this.baselineProperty.Value ? OnOff.On : OnOff.Off;
                    if (!Equals(test.BaselineStatus, origBaseline))
                    {
                        if (Equals(test.BaselineStatus, OnOff.Off) && Equals(origBaseline, OnOff.On))
                        {
                            isPositiveTail = true;
                        }
                        test.BaselineStatus = this.baselineProperty.Value ? OnOff.On : OnOff.Off;
                    }

                    // Same enable rule as OnProviderChanged, so after a toggle the controls return
                    // only when the session-loaded status was off and the test has no originating
                    // device.
                    if (test.OriginatingDevice == null && !this.OrigBaselineStatus)
                    {
                        this.viewControlsEnabledProperty.Value = true;
                    }
                }
                else
                {
                    // initial update
                    this.baselineProperty.Value = Equals(test.BaselineStatus, OnOff.On);
                }

            }

            // The label is cleared only when there is no session or neither ear has a test;
            // otherwise it is left to the chart's update and the events below.
            if (session == null)
            {
                this.chartViewModel.YAxisLabel = String.Empty;
            }
            else if(test == null && otherEarTest == null)
            {
                this.chartViewModel.YAxisLabel = String.Empty;
            }
            // The positive-tail flag reaches the children only on a forced update that switched
            // the baseline from Off to On.
            this.chartViewModel.UpdateData(test, forceBaselineChanges && isPositiveTail);
            if (test != null && otherEarTest == null)
            {
               this.UpdateOtherEarTestYAxis?.Invoke();
            } 
            if (test == null && otherEarTest != null)
            {
                this.UpdateCurrentEarWithOtherEarYAxis?.Invoke();
            }
			// Sweep rate comes from the first line's pressure rate and stays empty when there is
			// no test or no line.
			var line = test?.Lines?.FirstOrDefault();
            this.detailViewModel.SweepRateString = string.Empty;
			if (test != null && line != null)
			{
				this.detailViewModel.SweepRateString = line.PressureRate?.GetMonikerWithoutUnit(line.PressureRate?.Moniker);
			}
            // Empty when there is no test or it has no probe tone.
            this.detailViewModel.ProbeToneString = test?.ProbeTone?.ToString() ?? string.Empty;
            this.detailViewModel.UpdateData(test, forceBaselineChanges && isPositiveTail);
            if (test != null && otherEarTest == null)
            {
                this.UpdateOtherEarTestDetailFormat?.Invoke();
            }
            if (test == null && otherEarTest != null)
            {
                this.UpdateCurrentEarWithOtherEarDetailFormat?.Invoke();
            }
            // The reflex summary receives the test even when it is null.
            this.reflexSummaryViewModel.UpdateData(test);
        }

        /// <summary>
        /// Typed to this class so lambdas like x =&gt; x.Ear resolve against its members.
        /// </summary>
        private static string GetPropertyName(Expression<Func<ScreeningDataViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Unsubscribes from the session holder so later session changes no longer reach this
        /// instance, then disposes the child view models.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            this.configurationHolder.Dispose();

            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged -= this.OnProviderChanged;
            this.dataProvider.SessionHolder.PropertyChanged -= this.OnProviderChanged;

            this.MyPropertyChanged -= this.OnMyPropertyChanged;
            this.chartViewModel.Dispose();
            this.reflexSummaryViewModel.Dispose();
            this.detailViewModel.Dispose();
        }
    }
}
