/*
 * Holds the display state for one reflex latency review: intensity text and unit, an averaging
 * label, lists of latency and derived results, and a chart view model. Every constructor ends in
 * CtorHelper, which creates the property factory, the chart and the backing properties, so nothing
 * can be assigned before it runs. UpdateData fills both the inherited reflex fields and this
 * class's fields from an ArltTympanometry record, then passes the same record to the chart.
 * UpdateNoMatchingData instead fills placeholder text and rows and gives the chart a minimal
 * one-point record. Dispose releases the base, the factory and the chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex.ARLT
{
    /// <summary>
    /// Represents the tympanometry data for the technician/clinician data review tab.
    /// </summary>
    public class ArltDataViewModel : ReflexDataViewModel
    {
        #region Public Static Members
        /// <summary>
        /// Each name is resolved once from a lambda and used as the key when CtorHelper creates the
        /// matching property, so change notifications carry the public property name.
        /// CalculatedResultsPropertyName holds the name of DerivedResults.
        /// </summary>
        public static readonly string IntensityStringPropertyName =
            GetPropertyName(p => p.IntensityString);
        public static readonly string IntensityUnitPropertyName = GetPropertyName(p => p.IntensityUnit);
        public static readonly string NumberAveragedPropertyName = GetPropertyName(p => p.NumberAveraged);
        public static readonly string LatencyResultsPropertyName = GetPropertyName(p => p.LatencyResults);
        public static readonly string CalculatedResultsPropertyName = GetPropertyName(p => p.DerivedResults);
        #endregion//Public Static Members

        #region Member Variables
        /// <summary>
        /// Backing stores for the public read-only properties; they stay null until CtorHelper has
        /// run.
        /// </summary>
        private Property<string> intensityStringProperty;
        private Property<IntensityUnit> intensityUnitProperty;
        private Property<List<LatencyResult>> latencyResultsProperty;
        private Property<List<CalculatedLatencyResult>> calculatedResultsProperty;
        private Property<string> numberAveragedProperty;
        /// <summary>
        /// Created in CtorHelper and wired to OnPropertyChangedEvent; disposed in Dispose.
        /// </summary>
        private PropertyFactory<ArltDataViewModel> propertyFactory;
        #endregion//Member Variables

        #region Constructors
        /// <summary>
        /// Creates an Arlt Data View Model.
        /// </summary>
        /// <param name="arltConfiguration">Provides the configuration specific to ARLT data view.</param>
        public ArltDataViewModel(ITympanometryBaseConfiguration arltConfiguration)
            :this(arltConfiguration, true)
        { }

        /// <summary>
        /// Creates an Arlt Data View Model.
        /// </summary>
        /// <param name="arltConfiguration">Provides the configuration specific to ARLT data view.</param>
        /// <param name="designMode">Indicates if a design mode is happening. A parameter-less constructor was needed
        /// to design the screen in blend. Constructor design option cannot specify container services needed
        /// by constructors.</param>
        public ArltDataViewModel(ITympanometryBaseConfiguration arltConfiguration, bool designMode)
            : base(new ReflexChartConfiguration(), designMode)
        {
            // Configuration is used in the base constructor and needs to be set before
            // Calling CtorHelper() which is where ArltChart() is constructed.  
            ArltConfiguration = arltConfiguration as global::ValbeLia.IxtadorSuiteCore.Configuration.Reflex.ArltConfiguration;
            // The "as" cast leaves ArltConfiguration null when the argument is not an
            // ArltConfiguration, and the chart built in CtorHelper then receives that null.
            CtorHelper();
        }

        /// <summary>
        /// Creates an Arlt Data View Model.
        /// </summary>
        /// <param name="other">The data view model to copy.</param>
        public ArltDataViewModel(ArltDataViewModel other)
            :base(other)
        {
           // The copy holds a reference to the same configuration object as the source, and it
           // must be set before CtorHelper builds a new chart from it; the source's chart is not
           // copied.
           ArltConfiguration = other.ArltConfiguration;
            CtorHelper();
            // These assignments must follow CtorHelper, because the property objects do not exist
            // before it.
            intensityStringProperty.Value = other.IntensityString;
            intensityUnitProperty.Value = other.IntensityUnit;
            numberAveragedProperty.Value = other.NumberAveraged;
            // The lists created in CtorHelper start empty; filling them with new objects built
            // from each source entry means the two view models never share a list instance.
            other.LatencyResults.ForEach(r => LatencyResults.Add(new LatencyResult(r)));
            other.DerivedResults.ForEach(d => DerivedResults.Add(new CalculatedLatencyResult(d)));
        }

        /// <summary>
        /// The factory must come first because every CreateProperty call below goes through it.
        /// Each call builds a new chart from ArltConfiguration.
        /// </summary>
        private void CtorHelper()
        {
            propertyFactory = new PropertyFactory<ArltDataViewModel>(OnPropertyChangedEvent);
            ChartViewModel = new ArltChartViewModel(ArltConfiguration);
            propertyFactory.CreateProperty(IntensityStringPropertyName, out intensityStringProperty);
            propertyFactory.CreateProperty(IntensityUnitPropertyName, out intensityUnitProperty);
            propertyFactory.CreateProperty(NumberAveragedPropertyName, out numberAveragedProperty);
            // Only the two list properties get a starting value, an empty list, so
            // LatencyResults.Add works in the copy constructor before any update. The three
            // properties above have no starting value here.
            propertyFactory.CreateProperty(LatencyResultsPropertyName,
                                           out latencyResultsProperty,
                                           new List<LatencyResult>());
            propertyFactory.CreateProperty(CalculatedResultsPropertyName,
                                           out calculatedResultsProperty,
                                           new List<CalculatedLatencyResult>());
        }
        #endregion//Constructors

        #region Public Properties

        public IntensityUnit IntensityUnit
        {
            get { return intensityUnitProperty.Value; }
        }

        /// <summary>
        /// The chart view modeling used for depicting and tools used on the reflex chart.
        /// </summary>
        public ArltChartViewModel ChartViewModel { get;
            // The setter is private, and CtorHelper is its only caller, so each view model owns
            // exactly the chart it creates.
            private set; }

        public string IntensityString
        {
            get { return intensityStringProperty.Value; }
        }

        public string NumberAveraged
        {
            get { return numberAveragedProperty.Value; }
        }
        /// <summary>
        /// Both update methods replace this list as a whole instead of editing it.
        /// </summary>
        public List<LatencyResult> LatencyResults
        {
            get { return latencyResultsProperty.Value; }
        }

        public List<CalculatedLatencyResult> DerivedResults
        {
            get { return calculatedResultsProperty.Value; }
        }

        /// <summary>
        /// Get-only, so it is fixed by the constructor; it can be null when the configuration
        /// passed in was not an ArltConfiguration.
        /// </summary>
        public IArltConfiguration ArltConfiguration { get; }

        #endregion//Public Properties

        #region Public Methods

        /// <summary>
        /// A null record returns at once and leaves everything from the previous update in place.
        /// </summary>
        public void UpdateData(ArltTympanometry arlt)
        {
            if(arlt == null) return;

            IsTestFound = true;
            earProperty.Value = arlt.Ear;
            probeToneProperty.Value = arlt.ProbeTone;
            stimulusProperty.Value = arlt.Activator;
            stimulusEarProperty.Value = arlt.StimulusEarStatus;
            pressureProperty.Value = arlt.Pressure;
            originalDeviceProperty.Value = arlt.OriginatingDevice;
            stimulusLabelProperty.Value = GetStimlusLabelString(false);
            // With NumberAveraged 8 the label becomes ShortAveragePhrase, a space, then "8".
            numberAveragedProperty.Value = string.Format("{0} {1}", Resources.ShortAveragePhrase, arlt.NumberAveraged);
            Immittance = arlt.AdmittanceStatus;
            // When the admittance status is null, ImmittanceDisplayString is not recomputed and
            // keeps its previous text.
            if(Immittance != null)
            {
                ImmittanceDisplayString = GetImmittanceDisplayString();
            }

            // Only the first trace sets the intensity. With no traces, both the intensity and its
            // text keep their earlier values.
            if(arlt.Traces.Any())
            {
                intensityProperty.Value = arlt.Traces.First().Intensity;
                intensityStringProperty.Value = intensityProperty.Value.Format();
            }
            // The latency lists are refreshed before the chart receives the same record.
            UpdateLatencyData(arlt);
            ChartViewModel.UpdateData(arlt);
        }

        /// <summary>
        /// New lists are built from the record and then assigned whole, so a listener sees each
        /// property change once to a complete list.
        /// </summary>
        private void UpdateLatencyData(IArltTympanometry arlt)
        {
            var latencies = arlt.LatencyResults.Select(result => new LatencyResult(result)).ToList();
            var calculated =
                arlt.CalculatedResults.Select(calculated => new CalculatedLatencyResult(calculated)).ToList();
            latencyResultsProperty.Value = latencies; 
            // Any calculated result whose IsValid is false has its TimeFrom replaced by the
            // NaPhase text before the list is published.
            calculated.ForEach(r =>
                                   {
                                       if(!r.IsValid)
                                       {
                                           r.TimeFrom = Resources.NaPhase;
                                       }
                                   });
            calculatedResultsProperty.Value = calculated;
        }

        /// <summary>
        /// Used when no matching test exists. IsTestFound is cleared, and ear and probe tone fall
        /// back to the configuration's Layout and ProbeTone. Stimulus and stimulus ear are set to a
        /// 1000 Hz tone, ipsilateral, and the text fields show the no-data phrase or an empty
        /// string.
        /// </summary>
        public override void UpdateNoMatchingData()
        {
            IsTestFound = false;
            earProperty.Value = configuration.Layout;
            probeToneProperty.Value = configuration.ProbeTone;
            stimulusProperty.Value = Stimulus.Tone1000Hz;
            stimulusEarProperty.Value = StimulusEarStatus.Ipsilateral;
            stimulusLabelProperty.Value = Resources.NoDataPhrase;
            ImmittanceDisplayString = string.Empty;
            intensityStringProperty.Value = string.Empty;
            numberAveragedProperty.Value = Resources.NoDataPhrase;

            // Three placeholder rows, P1 to P3, keep the table shape while showing no values. Each
            // row carries NaPhase text, int.MinValue numbers, a default stimulus event and a NaN
            // value.
            latencyResultsProperty.Value = new List<LatencyResult>
                                               {
                                                   new LatencyResult(LatencyLabel.P1,
                                                                     int.MinValue,
                                                                     Enumeration<StimulusEvent>.DefaultValue,
                                                                     Resources.NaPhase,
                                                                     null,
                                                                     new Millisecond(int.MinValue),
                                                                     double.NaN
                                                                    ),
                                                   new LatencyResult(LatencyLabel.P2,
                                                                     int.MinValue,
                                                                     Enumeration<StimulusEvent>.DefaultValue,
                                                                     Resources.NaPhase,
                                                                     null,
                                                                     new Millisecond(int.MinValue),
                                                                    double.NaN),
                                                   new LatencyResult(LatencyLabel.P3,
                                                                     int.MinValue,
                                                                     Enumeration<StimulusEvent>.DefaultValue,
                                                                     Resources.NaPhase,
                                                                     null,
                                                                     new Millisecond(int.MinValue),
                                                                     double.NaN
                                                                     )
                                               };
            // The derived table likewise gets placeholder Rise, Fall and Total rows filled with
            // NaPhase text and int.MinValue.
            calculatedResultsProperty.Value = new List<CalculatedLatencyResult>
                                                  {
                                                      new CalculatedLatencyResult(LatencyLabel.Rise,
                                                                                  int.MinValue,
                                                                                  Resources.NaPhase,
                                                                                  null),
                                                      new CalculatedLatencyResult(LatencyLabel.Fall,
                                                                                  int.MinValue,
                                                                                  Resources.NaPhase,
                                                                                  null),
                                                      new CalculatedLatencyResult(LatencyLabel.Total,
                                                                                  int.MinValue,
                                                                                  Resources.NaPhase,
                                                                                  null)
                                                  };
            // The chart is given a record with one (1, 1) point and the configured ear and probe
            // tone instead of empty data. Its timing fields are set to int.MinValue milliseconds.
            var points = new List<XyPair> {new XyPair(1, 1)};
            var data = new ArltTympanometry
                           {
                               OriginatingDevice = TympanometerTypes.TympStarPro,
                               Ear = configuration.Layout,
                               StimulusEarStatus = StimulusEarStatus.Ipsilateral,
                               ProbeTone = configuration.ProbeTone,
                               OnDuration = new Millisecond(int.MinValue),
                               PrestimulusTime = new Millisecond(int.MinValue)
                           };
            data.Add(points);
            ChartViewModel.UpdateData(data);
        }
        /// <summary>
        /// Used only by the static name fields; it passes the lambda to TypeUtil.GetPropertyName.
        /// </summary>
        private static string GetPropertyName(Expression<Func<ArltDataViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        #endregion//Public Methods

        #region IDisposable override
        /// <summary>
        /// The base is disposed first, then the factory that raises this class's change events,
        /// then the chart this instance created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            ChartViewModel.Dispose();
        }
        #endregion
    }
}
