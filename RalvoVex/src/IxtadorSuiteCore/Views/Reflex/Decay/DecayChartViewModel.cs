/*
 * Holds the state of a decay chart as change-notifying properties created through a
 * PropertyFactory. The constructor seeds the axes, the ear and the labels from an
 * IReflexConfiguration. UpdateData then overwrites them from a DecayTympanometry, converting
 * reflex points to immittance and building the half-amplitude line. DecayChartSeriesProvider reads
 * this object, reached through DataSeriesProvider, to draw the series. It also uses
 * GetPropertyName to bind the curve colour to Ear. Timebase is a plain property set only by
 * UpdateData, so the provider's offset depends on UpdateData having run.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Reflex.Decay
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
    using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
    using ValbeLia.IxtadorTympanometry.Domain;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    #endregion

    public class DecayChartViewModel : ViewModel
    {
        #region Constructors and Destructors

        /// <summary>
        /// Every Property field is created before any Value is assigned, since the assignments at
        /// the end go through those fields.
        /// </summary>
        public DecayChartViewModel(IReflexConfiguration configuration)
        {
            // The factory is handed OnPropertyChangedEvent as its callback. It is disposed
            // together with this view model.
            this.propertyFactory = new PropertyFactory<DecayChartViewModel>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(XAxisRangePropertyName, out this.xAxisRangeProperty);
            this.propertyFactory.CreateProperty(XAxisLabelPropertyName, out this.xAxisLabelProperty);
            this.propertyFactory.CreateProperty(
                XAxisMajorTickIntervalPropertyName,
                out this.xAxisMajorTickIntervalProperty);

            this.propertyFactory.CreateProperty(YAxisRangePropertyName, out this.yAxisRangeProperty);
            this.propertyFactory.CreateProperty(YAxisLabelPropertyName, out this.yAxisLabelProperty);
            this.propertyFactory.CreateProperty(
                YAxisMajorTickIntervalPropertyName,
                out this.yAxisMajorTickIntervalProperty);

            this.propertyFactory.CreateProperty(TitlePropertyName, out this.titleProperty);

            // The reflex points start as an empty collection rather than null, so the provider's
            // null check passes before the first update.
            this.propertyFactory.CreateProperty(
                ReflexPointsPropertyName,
                out this.reflexPointsProperty,
                new ObservableCollection<XyPair>());

            this.propertyFactory.CreateProperty(DummyTriggerPropertyName, out this.dummyTriggerProperty);

            // The ear starts from the configured layout, not from measured data.
            this.propertyFactory.CreateProperty(EarPropertyName, out this.earProperty, configuration.Layout);
            this.propertyFactory.CreateProperty(
                ContralateralEarSidePropertyName,
                out this.contralateralEarSideProperty);
            this.propertyFactory.CreateProperty(StimulusEarPropertyName, out this.stimulusEarProperty);

            // This list exists from the start so FiftyPercentLine is never null before the first
            // update.
            this.propertyFactory.CreateProperty(
                FiftyPercentPropertyName,
                out this.fiftyPercentLineProperty,
                new List<XyPair>());

            this.propertyFactory.CreateProperty(ReflexIntensityPropertyName, out this.reflexIntensityProperty);

            // The X range runs from 0 to the configured timebase until UpdateData replaces it with
            // the measurement's own timebase.
            this.xAxisRangeProperty.Value = new DoubleRange(
                0,
                configuration.TimeBase.Value);

            // The minimum value of Range is arbitrarily chosen, it does not matter for showing the graph.
            this.yAxisRangeProperty.Value = new DoubleRange(
                configuration.MlScale.Value,
                0.05);

            this.xAxisLabelProperty.Value = Properties.Resources.SecondsAbbreviationPhrase;
            this.yAxisLabelProperty.Value = Unit.Mmho.ToString();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Exposes the view model itself under this name, so a view can hand it to
        /// DecayChartSeriesProvider.AddSeries as the data provider.
        /// </summary>
        public DecayChartViewModel DataSeriesProvider => this;

        public DoubleRange XAxisRange => this.xAxisRangeProperty.Value;

        public DoubleRange YAxisRange => this.yAxisRangeProperty.Value;

        public double XAxisMajorTickInterval => this.xAxisMajorTickIntervalProperty.Value;

        public double YAxisMajorTickInterval => this.yAxisMajorTickIntervalProperty.Value;

        public IEnumerable<XyPair> ReflexPoints => this.reflexPointsProperty.Value;

        public IEnumerable<XyPair> FiftyPercentLine => this.fiftyPercentLineProperty.Value;

        public Ear Ear => this.earProperty.Value;

        public bool DummyTrigger => this.dummyTriggerProperty.Value;

        public string Title => this.titleProperty.Value;

        public string XAxisLabel => this.xAxisLabelProperty.Value;

        public string YAxisLabel => this.yAxisLabelProperty.Value;

        public double ReflexIntensity => this.reflexIntensityProperty.Value;

        /// <summary>
        /// Divides by 1000 and formats with no decimals, matching the seconds label on the X axis.
        /// For example, a range of 0 to 12000 gives labels "0" and "12".
        /// </summary>
        public string XAxisRangeMinLabel => $"{this.xAxisRangeProperty.Value.Minimum / 1000:N0}";

        public string XAxisRangeMaxLabel => $"{this.xAxisRangeProperty.Value.Maximum / 1000:N0}";

        public ContralateralEarSide ContralateralEarSide => this.contralateralEarSideProperty.Value;

        public StimulusEarStatus StimulusEar => this.stimulusEarProperty.Value;

        /// <summary>
        /// Unlike the other members, this is a plain property that raises no change notification.
        /// It stays unset until UpdateData runs.
        /// </summary>
        public Millisecond Timebase { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Turns a property lambda into its name. The series provider uses this to build the Ear
        /// binding path.
        /// </summary>
        public static string GetPropertyName(Expression<Func<DecayChartViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Timebase is assigned first because the X range and the tick interval are derived from
        /// it.
        /// </summary>
        public void UpdateData(DecayTympanometry tympanometry)
        {
            this.Timebase = tympanometry.Timebase;

            this.xAxisRangeProperty.Value = new DoubleRange(0, this.Timebase.Value);
            // The timebase is split into 15 intervals. For example, 15000 gives ticks every 1000.
            this.xAxisMajorTickIntervalProperty.Value = this.Timebase.Value / 15.0;

            // The measured Y limits are used only when both are numbers. Either order is accepted
            // and normalised so the smaller value becomes Minimum.
            if (!double.IsNaN(tympanometry.YAxisMinimum) && !double.IsNaN(tympanometry.YAxisMaximum))
            {
                this.yAxisRangeProperty.Value = new DoubleRange(
                    Math.Min(tympanometry.YAxisMinimum, tympanometry.YAxisMaximum),
                    Math.Max(tympanometry.YAxisMinimum, tympanometry.YAxisMaximum));
            }
            else
            {
                // If either limit is NaN, the default reflex Y scale is used, ordered the same
                // way.
                this.yAxisRangeProperty.Value = new DoubleRange(
                    Math.Min(
                        YAxisScaleReflex.DefaultValue.MinimumValue,
                        YAxisScaleReflex.DefaultValue.MaximumValue),
                    Math.Max(
                        YAxisScaleReflex.DefaultValue.MinimumValue,
                        YAxisScaleReflex.DefaultValue.MaximumValue));
            }

            // The Y span is divided into 5 ticks. For example, a range of -0.5 to 1.5 gives an
            // interval of 0.4.
            this.yAxisMajorTickIntervalProperty.Value =
                (this.yAxisRangeProperty.Value.Maximum - this.yAxisRangeProperty.Value.Minimum) / 5.0;

            this.earProperty.Value = tympanometry.Ear;
            this.contralateralEarSideProperty.Value = tympanometry.ContralateralEarSide;
            this.stimulusEarProperty.Value = tympanometry.StimulusEarStatus;

            // The ml unit is used only for a TympStar device with a 226 Hz probe tone. Every other
            // combination is labelled mmho.
            this.yAxisLabelProperty.Value = Equals(tympanometry.OriginatingDevice, TympanometerTypes.TympStar)
                                            && Equals(tympanometry.ProbeTone, ProbeTone.Hz226)
                                                ? Unit.Ml.ToString()
                                                : Unit.Mmho.ToString();

            // Reflex points are replaced by a new converted list on each update, not appended to.
            this.reflexPointsProperty.Value = this.GetReflexPoints(tympanometry.XyPairs, tympanometry.AdmittanceStatus);

            var fiftyPercentLine = new List<XyPair>();
            if (tympanometry.SelectedTrace != null)
            {
                // A horizontal line at half the selected trace amplitude across the full time
                // range, e.g. amplitude 0.4 draws y = 0.2 from 0 to Timebase. The points go into
                // a new list that replaces the property value on each update.
                fiftyPercentLine.Add(
                    new XyPair(0, tympanometry.SelectedTrace.Amplitude / 2));
                fiftyPercentLine.Add(
                    new XyPair(this.xAxisRangeProperty.Value.Maximum, tympanometry.SelectedTrace.Amplitude / 2));
            }

            // Assigned even when no trace is selected, so the line is then cleared to an empty
            // list.
            this.fiftyPercentLineProperty.Value = fiftyPercentLine;

            // Only the first trace sets the intensity. With no traces the previous intensity is
            // kept.
            var trace = tympanometry.Traces.FirstOrDefault();
            if (trace != null)
            {
                this.reflexIntensityProperty.Value = (double)trace.Intensity;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a new list with the same X values and one point per input. The input sequence is
        /// not modified.
        /// </summary>
        private IEnumerable<XyPair> GetReflexPoints(
            IEnumerable<XyPair> originalPoints,
            AdmittanceStatus admittanceStatus)
        {
            var points = new List<XyPair>();
            foreach (var xyPair in originalPoints)
            {
                // object.Equals on two boxed NaN doubles returns true, so this check does detect a
                // missing phase. Points with a phase are converted by ImmittanceCalculator
                // according to the admittance status, and points without one keep their raw Y.
                var transformedY = !Equals(xyPair.Phase, double.NaN)
                                       ? ImmittanceCalculator.GetImmittance(xyPair.Y, xyPair.Phase, admittanceStatus)
                                       : xyPair.Y;
                points.Add(new XyPair(xyPair.X, transformedY));
            }

            return points;
        }

        #endregion

        /// <summary>
        /// Each name comes from a lambda, so renaming a property keeps the name it is registered
        /// under in step. These are static, so they exist before the constructor uses them.
        /// </summary>
        private static readonly string ReflexPointsPropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.ReflexPoints);

        /// <summary>
        /// This name and the reflex intensity name are public, unlike the others, so code outside
        /// the class can read them.
        /// </summary>
        public static readonly string DummyTriggerPropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.DummyTrigger);

        private static readonly string XAxisRangePropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.XAxisRange);

        private static readonly string XAxisMajorTickIntervalPropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.XAxisMajorTickInterval);

        private static readonly string XAxisLabelPropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.XAxisLabel);

        private static readonly string YAxisRangePropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.YAxisRange);

        private static readonly string YAxisMajorTickIntervalPropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.YAxisMajorTickInterval);

        private static readonly string YAxisLabelPropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.YAxisLabel);

        private static readonly string TitlePropertyName = TypeUtil.GetPropertyName((DecayChartViewModel p) => p.Title);

        private static readonly string FiftyPercentPropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.FiftyPercentLine);

        public static readonly string ReflexIntensityPropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.ReflexIntensity);

        private static readonly string EarPropertyName = TypeUtil.GetPropertyName((DecayChartViewModel p) => p.Ear);

        private static readonly string ContralateralEarSidePropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.ContralateralEarSide);

        private static readonly string StimulusEarPropertyName =
            TypeUtil.GetPropertyName((DecayChartViewModel p) => p.StimulusEar);

        /// <summary>
        /// Each public getter reads one of these fields. Values change only through their Value
        /// setters in the constructor and UpdateData.
        /// </summary>
        private readonly Property<IEnumerable<XyPair>> reflexPointsProperty;

        private readonly Property<bool> dummyTriggerProperty;

        private readonly Property<DoubleRange> xAxisRangeProperty;

        private readonly Property<double> xAxisMajorTickIntervalProperty;

        private readonly Property<string> xAxisLabelProperty;

        private readonly Property<DoubleRange> yAxisRangeProperty;

        private readonly Property<double> yAxisMajorTickIntervalProperty;

        private readonly Property<string> yAxisLabelProperty;

        private readonly Property<string> titleProperty;

        private readonly Property<List<XyPair>> fiftyPercentLineProperty;

        private readonly Property<double> reflexIntensityProperty;

        private readonly Property<Ear> earProperty;

        private readonly Property<ContralateralEarSide> contralateralEarSideProperty;

        private readonly Property<StimulusEarStatus> stimulusEarProperty;

        private readonly PropertyFactory<DecayChartViewModel> propertyFactory;

        /// <summary>
        /// The base view model is disposed before the property factory that was given its change
        /// callback.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.propertyFactory.Dispose();
        }
    }
}
