/*
 * Presents one reflex decay test for data binding. UpdateData copies values from a
 * DecayTympanometry into change-notifying properties and then passes the same object to the chart
 * view model. UpdateNoMatchingData instead fills the inherited and local properties with
 * configured defaults and no data phrases. The properties are created through a PropertyFactory
 * that reports changes via OnPropertyChangedEvent. The static name strings identify each property
 * for that factory. Dispose releases the base class, the factory and the chart view model.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex.Decay
{
    /// <summary>
    /// View model for Reflex Decay data tables and chart.
    /// </summary>
    public class DecayDataViewModel : ReflexDataViewModel
    {
        /// <summary>
        /// Each name is resolved once, from an expression, through TypeUtil. The constructor uses
        /// the same strings as the factory keys, so the key always matches the real property name.
        /// </summary>
        public static readonly string OnDurationPropertyName = GetPropertyName(x => x.OnDuration);
        public static readonly string IntensityUnitPropertyName = GetPropertyName(x => x.IntensityUnit);
        public static readonly string AmplitudePropertyName = GetPropertyName(x => x.Amplitude);
        public static readonly string DecayTimePropertyName = GetPropertyName(x => x.DecayTime);
        public static readonly string AmplitudeStringPropertyName = GetPropertyName(x => x.AmplitudeString);
        public static readonly string DecayTimeTextPropertyName = GetPropertyName(x => x.DecayTimeText);

        #region Constructor And Destructor

        /// <summary>
        /// Initialize a new instance of the <see cref="DecayDataViewModel"/> class.
        /// </summary>
        /// <param name="decayChartViewModel">Decay chart view model.</param>
        /// <param name="designMode">True if running within a Visual Studio or Blend WPF designer, False otherwise.</param>
        public DecayDataViewModel(DecayChartViewModel decayChartViewModel, bool designMode)
            : base(new ReflexChartConfiguration(), designMode)
        {
            // The factory must exist before the CreateProperty calls. Each out argument assigns a
            // readonly field, which C# permits only in a constructor. Only DecayTimeText is given
            // an explicit initial value, an empty string.
            propertyFactory = new PropertyFactory<DecayDataViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(OnDurationPropertyName, out onDurationProperty);
            propertyFactory.CreateProperty(IntensityUnitPropertyName, out intensityUnitProperty);
            propertyFactory.CreateProperty(AmplitudePropertyName, out amplitudeProperty);
            propertyFactory.CreateProperty(DecayTimePropertyName, out decayTimeProperty);
            propertyFactory.CreateProperty(AmplitudeStringPropertyName, out amplitudeStringProperty);
            propertyFactory.CreateProperty(DecayTimeTextPropertyName, out decayTimeTextProperty, string.Empty);

            // This instance owns the chart view model: UpdateData forwards data to it and Dispose
            // disposes it.
            chartViewModel = decayChartViewModel;
        }

        #endregion

        #region Public Properties

        /// <summary>Gets the on duration.</summary>
        public Millisecond OnDuration
        {
            get { return onDurationProperty.Value; }
        }

        /// <summary>Gets the Off duration; a decay test records none.</summary>
        public Millisecond OffDuration
        {
            // Always null, whatever data has been loaded.
            get { return null; }
        }

        /// <summary>Gets the data provider.</summary>
        public DecayDataViewModel DataProvider
        {
            // Returns the instance itself, so bindings can reach these values through a
            // DataProvider path.
            get { return this; }
        }

        /// <summary>Gets the chart view model.</summary>
        public DecayChartViewModel ChartViewModel
        {
            get { return chartViewModel; }
        }

        /// <summary>Gets the intensity unit.</summary>
        public IntensityUnit IntensityUnit
        {
            get { return intensityUnitProperty.Value; }
        }

        /// <summary>Gets the Amplitude.</summary>
        public double Amplitude
        {
            get { return amplitudeProperty.Value; }
        }

        /// <summary>Gets the Decay Time.</summary>
        public Millisecond DecayTime
        {
            get { return decayTimeProperty.Value; }
        }

        /// <summary>Gets the Amplitude String.</summary>
        public string AmplitudeString
        {
            get { return amplitudeStringProperty.Value; }
        }

        /// <summary>Gets or sets the decay time text.</summary>
        public string DecayTimeText
        {
            get { return decayTimeTextProperty.Value;}
            // This is the only property here with a public setter; writing it goes through the
            // backing property like the internal updates do.
            set { decayTimeTextProperty.Value = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>Update data.</summary>
        /// <param name="tympanometry">Tympanometry data to update with.</param>
        public void UpdateData(DecayTympanometry tympanometry)
        {
            // A null test is ignored. Every existing value is kept, including IsTestFound and the
            // chart.
            if (tympanometry == null)
            {
                return;
            }

            IsTestFound = true;

            // Take the reflex result from the selected trace if available, otherwise from the test itself.
            var reflexResult = ReflexTestResults.Yes;

            // The default is Yes when neither the trace nor the test has a result, so the test
            // counts as tested. For example, with no selected trace and a test result of NT,
            // reflexResult becomes NT and IsTested becomes false.
            if (tympanometry.SelectedTrace?.ReflexResult != null)
            {
                reflexResult = tympanometry.SelectedTrace.ReflexResult;
            }
            else if (tympanometry.ReflexResult != null)
            {
                reflexResult = tympanometry.ReflexResult;
            }

            // Any of these five results marks the test as not tested.
            isTestedProperty.Value = !reflexResult.EqualsOneOf(
                ReflexTestResults.ERROR,
                ReflexTestResults.NT,
                ReflexTestResults.CNTITH,
                ReflexTestResults.CNTTNF,
                ReflexTestResults.NotTested);

            earProperty.Value = tympanometry.Ear;
            probeToneProperty.Value = tympanometry.ProbeTone;
            stimulusProperty.Value = tympanometry.Activator;
            stimulusEarProperty.Value = tympanometry.StimulusEarStatus;
            onDurationProperty.Value = tympanometry.OnDuration;
            pressureProperty.Value = tympanometry.Pressure;
            originalDeviceProperty.Value = tympanometry.OriginatingDevice;

            // The intensity unit comes from the test, not from the trace.
            intensityUnitProperty.Value = tympanometry.IntensityUnit;
            // Intensity, amplitude and the amplitude string are taken from the selected trace.
            // Without a selected trace they are cleared to their no data values.
            if (tympanometry.SelectedTrace != null)
            {
                intensityProperty.Value = tympanometry.SelectedTrace.Intensity;
                amplitudeProperty.Value = tympanometry.SelectedTrace.Amplitude;
                amplitudeStringProperty.Value = AmplitudeUtil.GetAmplitudeString(tympanometry.SelectedTrace.Amplitude);
            }
            else
            {
                intensityProperty.Value = null;
                // Zero is stored as the numeric amplitude, while the displayed string shows the no
                // data phrase.
                amplitudeProperty.Value = 0;
                amplitudeStringProperty.Value = Resources.NoDataPhrase;
            }
            decayTimeProperty.Value = tympanometry.FiftyPercentDecayTime;
            // This text is always built as the phrase, a space, then the utility's value, even
            // when there is no selected trace.
            decayTimeTextProperty.Value = Resources.DecayTimePhrase + " " + FiftyPercentDecayTimeUtil.GetFiftyPercentDecayTime(tympanometry);

            // This reads IsTested, so it must run after isTestedProperty is set above.
            stimulusLabelProperty.Value = GetStimlusLabelString(IsTested);

            reflexDeflectionStringProperty.Value = tympanometry.AdmittanceStatus.Moniker;

            // For results from a TympStar Pro, append the ear indicator to the deflection string.
            var earIndicator = string.Empty;
            // Only Left and Right yield an indicator: the first character of the ear's string
            // form.
            if (Equals(Ear, Ear.Left) || Equals(Ear, Ear.Right))
            {
                earIndicator = Ear.ToString().Substring(0, 1);
            }

            // The indicator is appended only for TympStarPro results. The result takes the form
            // moniker + " - " + indicator.
            if (!earIndicator.Equals(string.Empty) && Equals(originalDeviceProperty.Value, TympanometerTypes.TympStarPro))
            {
                reflexDeflectionStringProperty.Value = reflexDeflectionStringProperty.Value + " - " + earIndicator;
            }

            // The chart is updated last, with the same non-null test.
            chartViewModel.UpdateData(tympanometry);
        }

        /// <summary>Update no matching data.</summary>
        public override void UpdateNoMatchingData()
        {
            // The ear and probe tone come from the configuration; the stimulus, stimulus ear,
            // pressure and device are fixed values. The amplitude, decay time and on duration
            // values are not changed here; only their display strings are replaced.
            isTestedProperty.Value = false;
            IsTestFound = false;
            earProperty.Value = configuration.Layout;
            probeToneProperty.Value = configuration.ProbeTone;
            stimulusProperty.Value = Stimulus.Tone1000Hz;
            stimulusEarProperty.Value = StimulusEarStatus.Ipsilateral;
            pressureProperty.Value = new Pressure(0);
            originalDeviceProperty.Value = TympanometerTypes.TympStarPro;
            reflexDeflectionStringProperty.Value = Resources.NoDataPhrase;
            amplitudeStringProperty.Value = Resources.NoDataPhrase;
            decayTimeTextProperty.Value = Resources.NoDataPhrase;
            // The base reset runs after the local values are set.
            base.UpdateNoMatchingData();
        }

        /// <summary>
        /// The lambda's body is converted to object, so value-typed properties such as Amplitude
        /// are passed as boxed expressions. TypeUtil extracts the name.
        /// </summary>
        public static string GetPropertyName(System.Linq.Expressions.Expression<Func<DecayDataViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region Disposable Object Methods

        /// <summary>
        /// Public implementation of dispose pattern callable by consumers.
        /// </summary>
        public override void Dispose()
        {
            // The base is disposed first, then the factory, then the owned chart view model, which
            // may be null.
            base.Dispose();
            propertyFactory.Dispose();
            chartViewModel?.Dispose();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// These backing properties are assigned only by the factory in the constructor. The
        /// properties above read them, and the update methods write them.
        /// </summary>
        private readonly Property<Millisecond> onDurationProperty;
        private readonly Property<IntensityUnit> intensityUnitProperty;
        private readonly Property<double> amplitudeProperty;
        private readonly Property<Millisecond> decayTimeProperty;
        private readonly Property<string> amplitudeStringProperty;
        private readonly Property<string> decayTimeTextProperty;

        private readonly DecayChartViewModel chartViewModel;
        private readonly PropertyFactory<DecayDataViewModel> propertyFactory;
        #endregion
    }
}
