namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
    using ValbeLia.IxtadorTympanometry.Domain;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
    using NLog;
    using Telerik.Charting;
    using SweepDirection = ValbeLia.IxtadorTympanometry.Domain.Model.SweepDirection;

    /// <summary>
    ///     View model for the screening chart.
    /// </summary>
    public class ScreeningChartViewModel : ViewModel
    {
        /// <summary>
        ///     Name of the <see cref="XAxisRange" /> property.
        /// </summary>
        public static readonly string XAxisRangePropertyName =
            GetPropertyName(p => p.XAxisRange);

        /// <summary>
        ///     Name of the <see cref="XAxisFirstTick" /> property.
        /// </summary>
        public static readonly string XAxisFirstTickPropertyName =
            GetPropertyName(p => p.XAxisFirstTick);

        /// <summary>
        ///     Name of the <see cref="XAxisTickInterval" /> property.
        /// </summary>
        public static readonly string XAxisTickIntervalPropertyName =
            GetPropertyName(p => p.XAxisTickInterval);

        /// <summary>
        ///     Name of the <see cref="YAxisRange" /> property.
        /// </summary>
        public static readonly string YAxisRangePropertyName =
            GetPropertyName(p => p.YAxisRange);

        /// <summary>
        ///     Name of the <see cref="YAxisFirstTick" /> property.
        /// </summary>
        public static readonly string YAxisFirstTickPropertyName =
            GetPropertyName(p => p.YAxisFirstTick);

        /// <summary>
        ///     Name of the <see cref="YAxisTickInterval" /> property.
        /// </summary>
        public static readonly string YAxisTickIntervalPropertyName =
            GetPropertyName(p => p.YAxisTickInterval);

        /// <summary>
        ///     Name of the <see cref="YAxisLabel" /> property.
        /// </summary>
        public static readonly string YAxisLabelPropertyName =
            GetPropertyName(p => p.YAxisLabel);

        /// <summary>
        ///     Name of the <see cref="ChartLines" /> property.
        /// </summary>
        public static readonly string TympanometryChartLinesPropertyName =
            GetPropertyName(p => p.ChartLines);

        /// <summary>
        ///     Name of the <see cref="IsNormativeEnabled" /> property.
        /// </summary>
        public static readonly string IsNormativeEnabledPropertyName =
            GetPropertyName(p => p.IsNormativeEnabled);

        /// <summary>
        ///     Name of the <see cref="DummyTrigger" /> property.
        /// </summary>
        public static readonly string UiRefreshTriggerPropertyName =
            GetPropertyName(p => p.DummyTrigger);

        /// <summary>
        ///     Name of the <see cref="ProbeTone" /> property.
        /// </summary>
        public static readonly string ProbeTonePropertyName =
            GetPropertyName(p => p.ProbeTone);

        /// <summary>
        ///     Name of the <see cref="BaselineConfiguration" /> property.
        /// </summary>
        public static readonly string BaselineConfigurationPropertyName =
            GetPropertyName(x => x.BaselineConfiguration);

        /// <summary>
        /// Because this field is null, the Noah branch in UpdateYAxisLabel matches any test whose
        /// OriginatingDevice is null. Such a test gets the same probe-tone-based label as the Norrinix
        /// and TympStar.
        /// </summary>
        private static readonly TympanometerTypes Noah = null;
        /// <summary>
        /// The brushes are looked up once, when the type is first used, so Application.Current and
        /// both resources must exist by then. FindResource throws for a missing key, and the as
        /// cast yields null when a resource is not a Brush.
        /// </summary>
        private static readonly Brush RightEarBrush = System.Windows.Application.Current.FindResource("RightEarBrush") as Brush;
        private static readonly Brush LeftEarBrush = System.Windows.Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
        private static readonly PressureRange DefaultPressureRange = PressureRange.Normal;
        /// <summary>
        /// Pressure range in daPa. With the tick interval of 100, the standard range shows seven
        /// ticks, from -400 to 200.
        /// </summary>
        private static readonly DoubleRange StandardXAxisRange = new DoubleRange(-400, 200);
        private static readonly DoubleRange WideXAxisRange = new DoubleRange(-600, 200);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly Property<DoubleRange> xAxisRangeProperty;
        private readonly Property<decimal> xAxisFirstTickProperty;
        private readonly Property<double> xAxisTickIntervalProperty;
        private readonly Property<DoubleRange> yAxisRangeProperty;
        private readonly Property<decimal> yAxisFirstTickProperty;
        private readonly Property<double> yAxisTickIntervalProperty;
        private readonly Property<string> yAxisLabelProperty;
        private readonly Property<ObservableCollection<TympanometryChartLine>> tympanometryChartLinesProperty;
        private readonly Property<bool> isNormativeEnabledProperty;
        private readonly Property<bool> uiRefreshTriggerProperty;
        private readonly Property<ProbeTone> probeToneProperty;
        private readonly Property<BaselineConfiguration> baselineConfigurationProperty;
        private readonly PropertyFactory<ScreeningChartViewModel> propertyFactory;
        private readonly PrincipalHolder<ScreeningConfiguration> configurationHolder;
        private readonly PrincipalHolder<Option> normativeCurveHolder;
        private readonly List<IScreeningTympanometry<DiagnosticLine>> tympanometryList;
        private const double StandardXAxisTickInterval = 100;
        private const double StandardYAxisTickInterval = 0.5;
        private ScreeningTympanometry tympanometry;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ScreeningChartViewModel" /> class.
        /// </summary>
        /// <param name="configuration">The screening configuration.</param>
        /// <param name="dataProvider">The data provider.</param>
        public ScreeningChartViewModel(
            ScreeningConfiguration configuration,
            IDataProvider dataProvider)
        {
            this.tympanometryList = new List<IScreeningTympanometry<DiagnosticLine>>();
            this.configurationHolder = new PrincipalHolder<ScreeningConfiguration>(configuration);
            // A layout change assigns Ear from Layout, as the constructor does, and raises its
            // change notification.
            this.configurationHolder.Add(p => p.Layout, (c, d) =>
            {
                this.Ear = this.configurationHolder.Principal.Layout;
                this.RaisePropertyChangedEvent(GetPropertyName(p => p.Ear));
            });
            // A probe tone change from setup refreshes ProbeTone and the axes; the chart lines are
            // not rebuilt here.
            this.configurationHolder.Add(p => p.ProbeTone, (c, d) =>
            {
                this.UpdateProbeTone();
                this.UpdateAxes();

                this.RaisePropertyChangedEvent(UiRefreshTriggerPropertyName);
            });
            this.Ear = this.configurationHolder.Principal.Layout;

            this.normativeCurveHolder = new PrincipalHolder<Option>(this.configurationHolder.Principal.ScreeningGraphOptions.NormativeCurve);
            // Toggling the normative option rebuilds the lines, which also re-evaluates
            // IsNormativeEnabled.
            this.normativeCurveHolder.Add(p => p.IsSelected, (c, d) => this.UpdateLines());

            this.propertyFactory = new PropertyFactory<ScreeningChartViewModel>(this.OnPropertyChangedEvent);
            // All properties must exist before UpdateData and UpdateAxes run below, since both
            // read and write them.
            this.propertyFactory.CreateProperty(XAxisRangePropertyName, out this.xAxisRangeProperty, StandardXAxisRange);
            // Starts at the X range minimum, -400.
            this.propertyFactory.CreateProperty(XAxisFirstTickPropertyName, out this.xAxisFirstTickProperty, Convert.ToDecimal(this.xAxisRangeProperty.Value.Minimum));
            this.propertyFactory.CreateProperty(XAxisTickIntervalPropertyName, out this.xAxisTickIntervalProperty, StandardXAxisTickInterval);
            this.propertyFactory.CreateProperty(YAxisRangePropertyName, out this.yAxisRangeProperty, new DoubleRange(Enumeration<YAxisScale>.DefaultValue.MinimumValue, Enumeration<YAxisScale>.DefaultValue.MaximumValue));
            this.propertyFactory.CreateProperty(YAxisFirstTickPropertyName, out this.yAxisFirstTickProperty, Convert.ToDecimal(this.yAxisRangeProperty.Value.Minimum));
            // No initial value is given here; UpdateAxes at the end of the constructor always
            // assigns one.
            this.propertyFactory.CreateProperty(YAxisTickIntervalPropertyName, out this.yAxisTickIntervalProperty);
            this.propertyFactory.CreateProperty(YAxisLabelPropertyName, out this.yAxisLabelProperty, Unit.Ml.ToString());
            this.propertyFactory.CreateProperty(TympanometryChartLinesPropertyName, out this.tympanometryChartLinesProperty, new ObservableCollection<TympanometryChartLine>());
            this.propertyFactory.CreateProperty(IsNormativeEnabledPropertyName, out this.isNormativeEnabledProperty, configuration.ScreeningGraphOptions.NormativeCurve.IsSelected);
            this.propertyFactory.CreateProperty(UiRefreshTriggerPropertyName, out this.uiRefreshTriggerProperty);
            this.propertyFactory.CreateProperty(ProbeTonePropertyName, out this.probeToneProperty, this.configurationHolder.Principal.ProbeTone);
            // Starts as Auto, whereas a loaded test with no configuration gets PositiveTail.
            this.propertyFactory.CreateProperty(BaselineConfigurationPropertyName, out this.baselineConfigurationProperty, IxtadorTympanometry.Domain.Model.BaselineConfiguration.Auto);

            // Get session.
            this.tympanometry = dataProvider.Session?.FindTest<ScreeningTympanometry>(t => object.Equals(t.Ear, configuration.Layout) &&
  object.Equals(t.ProbeTone, configuration.ProbeTone));

            // The session may be null or may hold no test for this ear and probe tone. The chart
            // then shows the probe-tone defaults.
            if (this.tympanometry != null)
            {
                this.UpdateData(this.tympanometry);
            }

            // Runs even after UpdateData, so a chart with no test still gets default axes.
            this.UpdateAxes();
        }

        /// <summary>
        ///     Gets the data series provider.
        /// </summary>
        /// <value>The data series provider.</value>
        public ScreeningChartViewModel DataSeriesProvider => this;

        /// <summary>
        ///     Gets or sets the ear.
        /// </summary>
        /// <value>The ear.</value>
        public Ear Ear { get; set; }

        /// <summary>
        ///     Gets or sets the device used to make this tymp.
        /// </summary>
        public TympanometerTypes OriginalDevice { get; set; }

        /// <summary>
        ///     Gets or sets the probe tone.
        /// </summary>
        /// <value>The probe tone.</value>
        public ProbeTone ProbeTone
        {
            get => this.probeToneProperty.Value;
            set => this.probeToneProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the baseline status on the originating device.
        /// </summary>
        public OnOff BaselineStatus { get; set; }

        /// <summary>
        ///     Gets or sets the baseline configuration.
        /// </summary>
        public BaselineConfiguration BaselineConfiguration
        {
            get => this.baselineConfigurationProperty.Value;
            set => this.baselineConfigurationProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets if normative mode is available for this chart
        /// </summary>
        public bool IsNormativeEnabled
        {
            get => this.isNormativeEnabledProperty.Value;
            set => this.isNormativeEnabledProperty.Value = value;
        }

        /// <summary>
        ///     Gets ChartLines.
        /// </summary>
        public ObservableCollection<TympanometryChartLine> ChartLines => this.tympanometryChartLinesProperty.Value;

        /// <summary>
        ///     Dummy boolean value to trigger a gui update when the value changes.
        /// </summary>
        public bool DummyTrigger => this.uiRefreshTriggerProperty.Value;

        /// <summary>
        ///     Gets the X-axis range.
        /// </summary>
        /// <value>The X-axis range.</value>
        public DoubleRange XAxisRange => this.xAxisRangeProperty.Value;

        /// <summary>
        ///     Gets the first X-axis tick.
        /// </summary>
        /// <value>The first X-axis tick.</value>
        public decimal XAxisFirstTick => this.xAxisFirstTickProperty.Value;

        /// <summary>
        ///     Gets the X-axis tick interval.
        /// </summary>
        /// <value>The X-axis tick interval.</value>
        public double XAxisTickInterval => this.xAxisTickIntervalProperty.Value;

        /// <summary>
        ///     Gets the X-axis label.
        /// </summary>
        /// <value>The X-axis label.</value>
        public string XAxisLabel => Unit.DaPa.ToString();

        /// <summary>
        ///     Gets or sets the Y-axis range.
        /// </summary>
        /// <value>The Y-axis range.</value>
        public DoubleRange YAxisRange
        {
            get => this.yAxisRangeProperty.Value;
            set => this.yAxisRangeProperty.Value = value;
        }

        /// <summary>
        ///     Gets the first Y-axis tick.
        /// </summary>
        /// <value>The first Y-axis tick.</value>
        public decimal YAxisFirstTick
        {
            get => this.yAxisFirstTickProperty.Value;
            set => this.yAxisFirstTickProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the Y-axis tick interval.
        /// </summary>
        /// <value>The Y-axis tick interval.</value>
        public double YAxisTickInterval
        {
            get => this.yAxisTickIntervalProperty.Value;
            set => this.yAxisTickIntervalProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets the Y-axis label.
        /// </summary>
        /// <value>The Y-axis label.</value>
        public string YAxisLabel
        {
            get => this.yAxisLabelProperty.Value;
            set => this.yAxisLabelProperty.Value = value;
        }

        /// <summary>
        ///     Gets or sets a flag indicating whether this session originated from NOAH, which preformats
        ///     data.  We must unreformat it.
        /// </summary>
        public bool IsSessionFromNoah { get; set; }

        /// <summary>
        ///     Synchronize with the chart point collection.
        /// </summary>
        public void AddBlankSeries(List<XyPair> seriesPoints)
        {
            var points = new ObservableCollection<ScatterDataPoint>();

            foreach (var xyPair in seriesPoints)
            {
                points.Add(new ScatterDataPoint
                {
                    XValue = xyPair.X,
                    YValue = xyPair.Y
                });
            }

            // Transparent and zero-width, so the line is invisible, yet its points still take part
            // in the Y range calculation. The next UpdateLines removes it.
            this.ChartLines.Add(new TympanometryChartLine
            {
                DataPointCollection = points,
                LineStroke = Brushes.Transparent,
                LineStrokeThickness = 0,
            });
        }

        /// <summary>
        ///     Update the X-axis, Y-axis and chart line to match the new data
        /// </summary>
        /// <param name="screeningTympanometry">new <see cref="ScreeningTympanometry" /></param>
        public void UpdateData(ScreeningTympanometry screeningTympanometry, bool manualChange = false)
        {
            // Stored even when null. UpdateLines then sees an empty list, and UpdateAxes falls
            // back to defaults.
            this.tympanometry = screeningTympanometry;
            this.tympanometryList.Clear();

            if (screeningTympanometry != null)
            {
                this.tympanometryList.Add(screeningTympanometry);

                // Set before UpdateChart because the default scale, first tick and label read the
                // view model's probe tone.
                this.ProbeTone = screeningTympanometry.ProbeTone;
                this.BaselineConfiguration = screeningTympanometry.BaselineConfiguration ?? IxtadorTympanometry.Domain.Model.BaselineConfiguration.PositiveTail;
            }

            this.UpdateChart(manualChange);
        }

        /// <summary>
        ///     Update the X-axis, Y-axis and chart line to match the new data
        /// </summary>
        /// <param name="screeningTympanometries"></param>
        /// <param name="manualChange"></param>
        public void UpdateData(List<IScreeningTympanometry<DiagnosticLine>> screeningTympanometries, bool manualChange = false)
        {
            this.tympanometryList.Clear();

            if (screeningTympanometries.Any())
            {
                // The as cast gives null when the first entry is null or is another
                // IScreeningTympanometry implementation; the axes then use defaults.
                this.tympanometry = screeningTympanometries.FirstOrDefault() as ScreeningTympanometry;

                // Null entries are dropped, so UpdateLines only sees actual tests.
                this.tympanometryList.AddRange(screeningTympanometries.Where(t => t != null));
            }

            this.UpdateChart(manualChange);
        }

        /// <summary>
        ///     Update the chart
        /// </summary>
        /// <param name="manualChange"></param>
        private void UpdateChart(bool manualChange = false)
        {
            // Lines must be built before the axes. UpdateAxes falls back to defaults when
            // ChartLines is empty, and the Y range is computed from the line points.
            this.UpdateLines(manualChange);
            this.UpdateAxes();

            // Raising a change for DummyTrigger, whose value does not change, prompts bindings on
            // it to refresh once lines and axes are in place.
            this.RaisePropertyChangedEvent(UiRefreshTriggerPropertyName);
        }

        /// <summary>
        ///     Update the axes' range, tick interval and first tick.
        /// </summary>
        private void UpdateAxes()
        {
            // Axes come from the test only when there is a current test and at least one line.
            // Otherwise the probe-tone defaults apply, with the first tick from GetYAxisFirstTick
            // rather than from the test.
            if (this.tympanometry == null || !this.ChartLines.Any())
            {
                this.SetDefaults();
                return;
            }

            this.UpdateAxesRange();
            this.UpdateAxesTickInterval();
            this.UpdateAxesFirstTick();
        }

        /// <summary>
        ///     Set the axes to reasonable default values
        /// </summary>
        private void SetDefaults()
        {
            // YAxisRange must be set first, because SetYAxisInterval derives its interval from
            // this range's span.
            this.YAxisRange = this.GetDefaultScaleForProbeTone();
            // false lets a stored interval on the first test take precedence over the span rule.
            this.SetYAxisInterval(false);
            this.YAxisFirstTick = this.GetYAxisFirstTick();
        }

        /// <summary>
        ///     Set Y-Axis Interval
        /// </summary>
        private void SetYAxisInterval(bool manualChange)
        {
            var yRange = this.YAxisRange.Maximum - this.YAxisRange.Minimum;
            var tymp = this.tympanometryList.FirstOrDefault();
            // object.Equals treats two NaN doubles as equal, so this catches a NaN stored
            // interval, which the == operator would not. A manual change always ignores the stored
            // interval.
            if (tymp != null && !object.Equals(tymp.YAxisTickInterval, double.NaN) && !manualChange)
            {
                this.YAxisTickInterval = tymp.YAxisTickInterval;
            }
            else
            {
                // Span rule: a span of 3 or less gets 0.5, above 3 up to 8 gets 1, and above 8
                // gets 2. For example, a 0 to 1.5 range ticks every 0.5, -1 to 5 every 1, and 0 to
                // 10 every 2.
                this.YAxisTickInterval =
                        yRange <= 3
                            ? StandardYAxisTickInterval
                            : yRange > 8 ? 2 : 1;
            }
        }

        /// <summary>
        ///     Gets the Y-axis first tick.
        /// </summary>
        /// <returns>Y-axis first tick.</returns>
        private decimal GetYAxisFirstTick()
        {
            decimal value = default;
            ProbeTone deviceProbeTone;
            IxtadorCore.Domain.Model.OnOff onOff;
            // The first test's probe tone and baseline status win. The view model's own values are
            // used only when no test is loaded.
            if (this.tympanometryList != null && this.tympanometryList.Count > 0)
            {
                deviceProbeTone = this.tympanometryList.First().ProbeTone;
                onOff = this.tympanometryList.First().BaselineStatus;
            }
            else
            {
                deviceProbeTone = this.ProbeTone;
                onOff = this.BaselineStatus;
            }

            // Baseline On starts the Y axis below zero: -0.5 at 226 Hz and -1 at 1000 Hz. Every
            // other combination, including 678 Hz or baseline Off, starts at 0.
            if (deviceProbeTone != null && onOff != null)
            {
                if (deviceProbeTone.Equals(ProbeTone.Hz226) && onOff.Equals(IxtadorCore.Domain.Model.OnOff.On))
                {
                    value = new decimal(-0.5);
                }

                if (deviceProbeTone.Equals(ProbeTone.Hz1000) && onOff.Equals(IxtadorCore.Domain.Model.OnOff.On))
                {
                    value = -1;
                }
            }

            return value;
        }

        /// <summary>
        ///     Update the axes range.
        /// </summary>
        private void UpdateAxesRange()
        {
            var xRange = this.CalculateXAxisRange();
            var yRange = this.CalculateYAxisRange();

            this.xAxisRangeProperty.Value = new DoubleRange(xRange.Minimum, xRange.Maximum);
            this.yAxisRangeProperty.Value = new DoubleRange(yRange.Minimum, yRange.Maximum);
        }

        /// <summary>
        ///     Calculate tympanometry's X-axis range.
        /// </summary>
        /// <returns></returns>
        private DoubleRange CalculateXAxisRange()
        {
            var range = StandardXAxisRange;

            // Only a Wide pressure range extends the negative side to -600. A missing range falls
            // back to Normal and gets -400 to 200. This expects a non-null tympanometry, which
            // UpdateAxes ensures.
            if (Equals(this.tympanometry.GetValue(t =>
                          t.PressureRange, DefaultPressureRange),
                          PressureRange.Wide))
            {
                range = WideXAxisRange;
            }

            return range;
        }

        /// <summary>
        ///     Calculate tympanometry's Y-axis range.
        /// </summary>
        /// <returns></returns>
        private DoubleRange CalculateYAxisRange()
        {
            // Unfortunately we can't bind the transparent line to YAxisRange because it has not been
            // populated yet.  For the moment, perform the min/max calculation twice.
            var xyPairs = new List<XyPair>();

            foreach (var chartLine in this.ChartLines)
            {
                foreach (var point in chartLine.DataPointCollection)
                {
                    if (point.YValue.HasValue)
                    {
                        xyPairs.Add(new XyPair(point.XValue, point.YValue.Value));
                    }
                }
            }

            // xyPairs serves only to detect that no line has a Y value. Points from transparent
            // series added by AddBlankSeries count here too.
            if (!xyPairs.Any())
            {
                return this.GetDefaultScaleForProbeTone();
            }

            this.CalculateYRangeBasedOnData(out DoubleRange yRange);

            var standardRange = this.GetDefaultScaleForProbeTone();

            // The result is never narrower than the default scale for the probe tone; the data can
            // only widen it. The combined range is then snapped to a predefined scale when
            // FindTympStarAxisScale returns one, and used as is otherwise.
            var min = Math.Min(standardRange.Minimum, yRange.Minimum);
            var max = Math.Max(standardRange.Maximum, yRange.Maximum);

            var localAxisScale = YAxisScale.FindTympStarAxisScale(min, max);

            return localAxisScale != null ? new DoubleRange(localAxisScale.MinimumValue, localAxisScale.MaximumValue) : new DoubleRange(min, max);
        }

        /// <summary>
        ///     Calculates y Range Y axis Range based on chart lines
        /// </summary>
        /// <param name="yRange"></param>
        private void CalculateYRangeBasedOnData(out DoubleRange yRange)
        {
            yRange = this.GetDefaultScaleForProbeTone();

            if (!this.ChartLines.Any())
            {
                return;
            }

            var values = this.ChartLines.SelectMany(l => l.DataPointCollection).ToList();

            // Min and Max over nullable values skip nulls. If every point has a null Y, the
            // matching bound of the probe-tone default scale is used instead.
            double min = values.Min(point => point.YValue) ?? yRange.Minimum;
            // Rounds the lowest Y down to a half unit, leaving more than 0.1 of margin. For
            // example, 0.3 rounds to 0.5, is stepped back to 0.0 and stays there. 0.05 rounds to
            // 0.0, but that is within 0.1, so it becomes -0.5.
            double minFloor = Math.Round(min * 2, MidpointRounding.AwayFromZero) / 2;
            if (minFloor > min) minFloor -= 0.5;
            if (Math.Abs(min - minFloor) <= 0.1) minFloor -= 0.5;

            double max = values.Max(point => point.YValue) ?? yRange.Maximum;
            // Mirror of the minimum: the highest Y is rounded up to a half unit with more than 0.1
            // of headroom. For example, 1.2 rounds to 1.0 and is raised to 1.5. 1.42 rounds to
            // 1.5, but that is within 0.1, so it becomes 2.0.
            double maxFloor = Math.Round(max * 2, MidpointRounding.AwayFromZero) / 2;
            if (maxFloor < max) maxFloor += 0.5;
            if (Math.Abs(maxFloor - max) <= 0.1) maxFloor += 0.5;

            yRange.Minimum = minFloor;
            yRange.Maximum = maxFloor;
        }

        /// <summary>
        ///     Gets default scale for probe tone, where ClosestCanalVolume becomes UESV.
        /// </summary>
        /// <returns>Default scale range whose minimum and maximum value are fixed.</returns>
        private DoubleRange GetDefaultScaleForProbeTone()
        {
            // 226 Hz and any unlisted probe tone use Scale0, 678 Hz uses Scale2, and 1000 Hz uses
            // Scale3. This reads the view model's ProbeTone, so that must already hold the test's
            // tone.
            DoubleRange defaultScale = new DoubleRange(YAxisScale.Scale0.MinimumValue, YAxisScale.Scale0.MaximumValue);
            if (Equals(this.ProbeTone, ProbeTone.Hz678))
            {
                defaultScale = new DoubleRange(YAxisScale.Scale2.MinimumValue, YAxisScale.Scale2.MaximumValue);
            }
            else if (Equals(this.ProbeTone, ProbeTone.Hz1000))
            {
                defaultScale = new DoubleRange(YAxisScale.Scale3.MinimumValue, YAxisScale.Scale3.MaximumValue);
            }

            return defaultScale;
        }

        /// <summary>
        ///     Update the axes' tick interval.
        /// </summary>
        private void UpdateAxesTickInterval()
        {
            var xTickInterval = StandardXAxisTickInterval;
            var yTickInterval = StandardYAxisTickInterval;

            // The test's stored intervals are used unless they are NaN. The span rule of
            // SetYAxisInterval is not applied on this path.
            if (this.tympanometry != null && !double.IsNaN(this.tympanometry.XAxisTickInterval))
            {
                xTickInterval = this.tympanometry.XAxisTickInterval;
            }

            if (this.tympanometry != null && !double.IsNaN(this.tympanometry.YAxisTickInterval))
            {
                yTickInterval = this.tympanometry.YAxisTickInterval;
            }

            this.xAxisTickIntervalProperty.Value = xTickInterval;
            this.yAxisTickIntervalProperty.Value = yTickInterval;
        }

        /// <summary>
        ///     Update the axes' first tick.
        /// </summary>
        private void UpdateAxesFirstTick()
        {
            if (this.tympanometry == null)
            {
                return;
            }

            // Once data is shown, the first ticks come straight from the test; GetYAxisFirstTick
            // is used only for the defaults.
            this.xAxisFirstTickProperty.Value = this.tympanometry.XAxisFirstTick;
            this.yAxisFirstTickProperty.Value = this.tympanometry.YAxisFirstTick;
        }

        /// <summary>
        ///     Update the lines in the chart using the data in the Tympanometry.
        /// </summary>
        /// <param name="manualChange"></param>
        private void UpdateLines(bool manualChange = false)
        {
            // Cleared first so repeated updates do not stack lines. This also drops series added
            // by AddBlankSeries.
            this.ChartLines.Clear();

            // With no tests, overlay availability follows the option alone.
            if (!this.tympanometryList.Any())
            {
                this.isNormativeEnabledProperty.Value = this.configurationHolder.Principal.ScreeningGraphOptions.NormativeCurve.IsSelected;

                return;
            }

            // With several tests, the last one decides the probe tone, label and normative
            // availability.
            foreach (var screeningTympanometry in this.tympanometryList)
            {
                if (screeningTympanometry == null)
                {
                    this.yAxisLabelProperty.Value =
                            Equals(this.ProbeTone, ProbeTone.Hz226)
                                    ? Unit.Ml.Value
                                    : Unit.Mmho.Value;

                    this.isNormativeEnabledProperty.Value = this.configurationHolder.Principal.ScreeningGraphOptions
                            .NormativeCurve.IsSelected;

                    return;
                }

                // ProbeTone is set before UpdateYAxisLabel because the label reads it.
                this.ProbeTone = screeningTympanometry.ProbeTone;
                this.BaselineConfiguration = screeningTympanometry.BaselineConfiguration ?? IxtadorTympanometry.Domain.Model.BaselineConfiguration.PositiveTail;

                this.AddChartLines(screeningTympanometry, manualChange);
                this.UpdateYAxisLabel(screeningTympanometry);
                this.UpdateIsNormativeEnabled(screeningTympanometry);
            }
        }

        /// <summary>
        ///     Add chart lines to the UI using the lines in the Tympanometry
        /// </summary>
        private void AddChartLines(IScreeningTympanometry<DiagnosticLine> screeningTympanometry, bool manualChange = false)
        {
            if (!this.tympanometryList.Any() || screeningTympanometry == null)
            {
                this.isNormativeEnabledProperty.Value = this.configurationHolder.Principal.ScreeningGraphOptions.NormativeCurve.IsSelected;
            }
            else if (Equals(screeningTympanometry?.OriginatingDevice, TympanometerTypes.TympStarPro))
            {
                // A null baseline status is treated as On, so the offset in
                // ConfigureLineAdmittance applies.
                var deviceBaseline = screeningTympanometry.BaselineStatus ?? IxtadorCore.Domain.Model.OnOff.On;

                foreach (var diagnosticLine in screeningTympanometry.Lines)
                {
                    // Decided per line: true uses the first point as the offset reference, false
                    // uses the last. A null baseline configuration is treated as PositiveTail, as
                    // in UpdateData.
                    var isOffsetCalculateFromFirstPoint = ImmittanceCalculator.IsC1CalculateFromFirstPoint(new
                                ObservableCollection<XyPair>(diagnosticLine.XyPairs), screeningTympanometry.BaselineConfiguration ?? IxtadorTympanometry.Domain.Model.BaselineConfiguration.PositiveTail
                                , screeningTympanometry.ProbeTone);

                    var chartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), AdmittanceStatus.Y, deviceBaseline, screeningTympanometry.Ear, isOffsetCalculateFromFirstPoint);
                    // ConfigureLineAdmittance returns null for a line without points, and such
                    // lines are skipped.
                    if (chartLine != null)
                    {
                        this.ChartLines.Add(chartLine);
                    }
                }
            }
            else if (Equals(screeningTympanometry?.OriginatingDevice, TympanometerTypes.TympStar))
            {
                // Adjust the lines according to this C1, if the device is on.
                var c1 = Equals(screeningTympanometry?.OrigBaselineStatus, ValbeLia.IxtadorCore.Domain.Model.OnOff.On)
                    ? screeningTympanometry.EarCanalVolumeOrC1
                    : 0;

                foreach (var line in screeningTympanometry?.Lines)
                {
                    // The points are copied into new XyPair objects, so the shifts below change
                    // only the drawn line and not the test's stored points.
                    var clonedXyPairs = new ObservableCollection<XyPair>();

                    foreach (XyPair xyPair in line.XyPairs.ToList())
                    {
                        XyPair clonedXyPair = new XyPair
                        {
                            X = xyPair.X,
                            Y = xyPair.Y
                        };

                        clonedXyPairs.Add(clonedXyPair);
                    }

                    // The C1 shift is skipped for sessions flagged IsSessionFromNoah.
                    if (!this.IsSessionFromNoah)
                    {
                        foreach (var xyPair in clonedXyPairs)
                        {
                            xyPair.Y += c1;
                        }
                    }

                    // With the current baseline On, the first point is subtracted so the line
                    // starts at 0. For example, with a C1 of 0.8 and a first Y of 0.2, the first
                    // point becomes 1.0 after the shift and then 0. First() throws on a line with
                    // no points, so lines must be non-empty when the baseline is On.
                    var minimumY = 0.0;
                    if (Equals(screeningTympanometry.BaselineStatus, ValbeLia.IxtadorCore.Domain.Model.OnOff.On))
                    {
                        minimumY = clonedXyPairs.First().Y;
                    }

                    foreach (var xyPair in clonedXyPairs)
                    {
                        xyPair.Y -= minimumY;
                    }

                    // Passing false keeps the helper from subtracting the first point a second
                    // time.
                    var chartLine = GetLegacyTympanometryChartLineWithBaselineStatus(clonedXyPairs, line.PressureRate, line.SweepDirection, screeningTympanometry.OriginatingDevice, screeningTympanometry.Ear, false);

                    this.ChartLines.Add(chartLine);
                }
            }
            else if (this.tympanometry?.OriginatingDevice == null ||
                     Equals(this.tympanometry?.OriginatingDevice, TympanometerTypes.Norrinix))
            {
                // True when the current baseline status differs from the one the device recorded.
                // Only a manual change with such a difference redraws with the baseline
                // subtracted. Every other case draws the recorded points shifted by the pressure
                // offset.
                var tymSessionBaselineStatusChanged = !Equals(screeningTympanometry?.OrigBaselineStatus, screeningTympanometry?.BaselineStatus);

                foreach (var line in screeningTympanometry.Lines)
                {
                    if (!manualChange)
                    {
                        this.ChartLines.Add(GetLegacyTympanometryChartLine(line, screeningTympanometry));
                    }
                    else if (tymSessionBaselineStatusChanged)
                    {
                        var xyPairs = new ObservableCollection<XyPair>(line.XyPairs);
                        // With the baseline now On, the first point of each line becomes the Y
                        // zero. With it Off, the points keep their recorded Y.
                        var isNegativeToPositiveEar = Equals(screeningTympanometry.BaselineStatus, ValbeLia.IxtadorCore.Domain.Model.OnOff.On);

                        this.ChartLines.Add(GetLegacyTympanometryChartLineWithBaselineStatus(xyPairs, line.PressureRate, line.SweepDirection, screeningTympanometry.OriginatingDevice, screeningTympanometry.Ear, isNegativeToPositiveEar));
                    }
                    else
                    {
                        this.ChartLines.Add(GetLegacyTympanometryChartLine(line, screeningTympanometry));
                    }
                }
            }
        }

        /// <summary>
        ///     Update the Y-Axis label
        /// </summary>
        /// <param name="screeningTympanometry"></param>
        private void UpdateYAxisLabel(IxtadorTympanometry.Domain.Model.ITympanometry screeningTympanometry)
        {
            if (Equals(screeningTympanometry.OriginatingDevice, TympanometerTypes.TympStarPro))
            {
                this.yAxisLabelProperty.Value = Unit.Mmho.Value;
            }
            else if (Equals(screeningTympanometry.OriginatingDevice, TympanometerTypes.Norrinix) ||
                     Equals(screeningTympanometry.OriginatingDevice, TympanometerTypes.TympStar))
            {
                this.yAxisLabelProperty.Value =
                        !Equals(this.ProbeTone, ProbeTone.Hz226)
                                ? Unit.Mmho.Value
                                : Unit.Ml.Value;
            }
            else if (Equals(screeningTympanometry.OriginatingDevice, Noah))
            {
                this.yAxisLabelProperty.Value =
                        !Equals(this.ProbeTone, ProbeTone.Hz226)
                                ? Unit.Mmho.Value
                                : Unit.Ml.Value;
            }
            else
            {
                this.yAxisLabelProperty.Value = string.Empty;
            }
        }

        /// <summary>
        ///     Updates isNormativeEnabledProperty after session has been loaded with
        ///     lines.
        /// </summary>
        /// <param name="screeningTympanometry"></param>
        private void UpdateIsNormativeEnabled(
                IScreeningTympanometry<DiagnosticLine> screeningTympanometry)
        {
            // In normal flow, we can check immittance curve first point to decide if we have to use negative baseline bump criteria.
            bool isNegativeBaslineCurve = false;
            // Defaults to the first-point reference when the test has no lines. A 1000 Hz,
            // baseline On test without lines therefore counts as negative-baseline only when
            // configured as NegativeTail.
            bool isOffsetCalculateFromFirstPoint = true;
            ObservableCollection<XyPair> xyPairs = new ObservableCollection<XyPair>();
            if (screeningTympanometry.Lines != null && screeningTympanometry.Lines.Any())
            {
                // Only the first line decides the offset reference; its points are copied into new
                // XyPair objects before the call.
                foreach (XyPair xyPair in screeningTympanometry.Lines.ToList()[0].XyPairs.ToList())
                {
                    xyPairs.Add(new XyPair { X = xyPair.X, Y = xyPair.Y });
                }

                isOffsetCalculateFromFirstPoint = ImmittanceCalculator.IsC1CalculateFromFirstPoint(xyPairs, screeningTympanometry.BaselineConfiguration ?? IxtadorTympanometry.Domain.Model.BaselineConfiguration.PositiveTail
                                , screeningTympanometry.ProbeTone);
            }

            // Only a 1000 Hz test with baseline On can count as a negative-baseline curve. That
            // happens either through a NegativeTail configuration or when the offset reference is
            // the last point.
            if (Equals(screeningTympanometry.ProbeTone, ProbeTone.Hz1000) && Equals(screeningTympanometry.BaselineStatus, IxtadorCore.Domain.Model.OnOff.On))
            {
                if (Equals(screeningTympanometry.BaselineConfiguration, IxtadorTympanometry.Domain.Model.BaselineConfiguration.NegativeTail) || !isOffsetCalculateFromFirstPoint)
                {
                    isNegativeBaslineCurve = true;
                }
            }

            // For the TympStarPro, the overlay needs the option selected plus one of these: 226 Hz
            // with baseline On, 1000 Hz with baseline Off, or a 1000 Hz negative-baseline curve.
            if (Equals(screeningTympanometry.OriginatingDevice, TympanometerTypes.TympStarPro))
            {
                var checkNormativeFor226HzTymp = Equals(screeningTympanometry.ProbeTone, ProbeTone.Hz226) &&
                                                 Equals(screeningTympanometry.BaselineStatus, IxtadorCore.Domain.Model.OnOff.On);
                var checkNormativeFor1000HzTymp = Equals(screeningTympanometry.ProbeTone, ProbeTone.Hz1000) &&
                                                  Equals(screeningTympanometry.BaselineStatus, IxtadorCore.Domain.Model.OnOff.Off) || isNegativeBaslineCurve;

                // Than enable or disable normative button accordingly.
                this.isNormativeEnabledProperty.Value =
                    this.configurationHolder.Principal.ScreeningGraphOptions.NormativeCurve.IsSelected &&
                    (checkNormativeFor226HzTymp || checkNormativeFor1000HzTymp);
            }
            else
            {
                this.isNormativeEnabledProperty.Value =
                    this.configurationHolder.Principal.ScreeningGraphOptions.NormativeCurve.IsSelected &&
                    ((Equals(screeningTympanometry.ProbeTone, ProbeTone.Hz226) &&
                    Equals(screeningTympanometry.BaselineStatus, IxtadorCore.Domain.Model.OnOff.On)) ||
                    (Equals(screeningTympanometry.ProbeTone, ProbeTone.Hz1000) &&
                    Equals(screeningTympanometry.BaselineStatus, IxtadorCore.Domain.Model.OnOff.Off)));
            }
        }

        /// <summary>
        ///     Gets the legacy TympanometryChartLine
        /// </summary>
        /// <param name="screeningTympanometryLine">The screening Tympanometry Line.</param>
        /// <param name="screeningTympanometry">
        ///     The screening Tympanometry.
        /// </param>
        /// <returns>
        ///     A <see cref="TympanometryChartLine" /> with Data applicable to the Legacy Norrinix.
        /// </returns>
        private static TympanometryChartLine GetLegacyTympanometryChartLine(IxtadorTympanometry.Domain.Model.IDiagnosticLine screeningTympanometryLine, IxtadorTympanometry.Domain.Model.ITympanometry screeningTympanometry)
        {
            var deviceType = screeningTympanometry.OriginatingDevice;
            var ear = screeningTympanometry.Ear;

            // The pressure offset depends on device, pressure rate and sweep direction and is
            // added to X only; Y is drawn as recorded.
            var xOffset = IxtadorTympanometry.Domain.Util.GetTympPressureOffset(deviceType, screeningTympanometryLine.PressureRate, screeningTympanometryLine.SweepDirection);
            var dataPoints = new ObservableCollection<ScatterDataPoint>();

            foreach (var xyPair in screeningTympanometryLine.XyPairs)
            {
                dataPoints.Add(new ScatterDataPoint()
                {
                    XValue = xyPair.X + xOffset,
                    YValue = xyPair.Y
                });
            }

            return GetConfiguredTympanometryChartLine(dataPoints, ear);
        }

        /// <summary>
        ///     Gets the legacy TympanometryChartLine based on the supplied values
        /// </summary>
        /// <param name="xyPairs"> The xyPairs.</param>
        /// <param name="pressureRate">The pressure rate.</param>
        /// <param name="sweepDirection">The sweep direction.</param>
        /// <param name="deviceType">The device type.</param>
        /// <param name="ear">The ear.</param>
        /// <param name="calculateWithBaselineOffset">
        ///     Determines if the formula requires the baseline offset.
        /// </param>
        /// <returns>A <see cref="TympanometryChartLine" /> .</returns>
        private static TympanometryChartLine GetLegacyTympanometryChartLineWithBaselineStatus(
                ObservableCollection<IxtadorCore.Domain.Model.XyPair> xyPairs,
                PressureRate pressureRate, SweepDirection sweepDirection,
                TympanometerTypes deviceType,
                IxtadorCore.Domain.Model.Ear ear, bool calculateWithBaselineOffset)
        {
            var xOffset = IxtadorTympanometry.Domain.Util.GetTympPressureOffset(deviceType,
                pressureRate, sweepDirection);
            var dataPoints = new ObservableCollection<ScatterDataPoint>();
            var yOffset = 0.0;

            if (calculateWithBaselineOffset)
            {
                // The first point's Y becomes the offset, so the line starts at 0. An empty
                // collection gives no offset.
                yOffset = xyPairs?.Count > 0 ? xyPairs[0].Y : 0;
            }

            // A null collection yields a null line rather than an empty one.
            if (xyPairs == null)
            {
                return null;
            }

            foreach (var xyPair in xyPairs)
            {
                dataPoints.Add(new ScatterDataPoint()
                {
                    XValue = xyPair.X + xOffset,
                    YValue = xyPair.Y - yOffset
                });
            }

            return GetConfiguredTympanometryChartLine(dataPoints, ear);
        }

        /// <summary>
        ///     Configures ImmittanceLine for Admittance
        /// </summary>
        /// <param name="xyPairs">XyPair.</param>
        /// <param name="admittanceStatus">Admittance Status.</param>
        /// <param name="baselineStatus">Baseline Status.</param>
        /// <param name="ear">Ear.</param>
        /// <param name="isOffsetCalculateFromFirstPoint">Indicate whether offset calulation to be calculated from first point or not</param>
        /// <returns>Immittance Line.</returns>
        private static TympanometryChartLine ConfigureLineAdmittance(IReadOnlyCollection<XyPair> xyPairs, AdmittanceStatus admittanceStatus, IxtadorCore.Domain.Model.OnOff baselineStatus, IxtadorCore.Domain.Model.Ear ear, bool isOffsetCalculateFromFirstPoint)
        {
            if (!xyPairs.Any())
            {
                return null;
            }

            if (!Equals(admittanceStatus, AdmittanceStatus.Y))
            {
                return null;
            }

            var referencePoint = xyPairs.First();

            if (!isOffsetCalculateFromFirstPoint)
            {
                referencePoint = xyPairs.Last();
            }

            // With baseline On, the reference point's absolute Y is subtracted from every point.
            // For a reference Y of 0.4, the reference lands on 0 and a point at 1.1 is drawn at
            // 0.7. With baseline Off, the points are drawn unchanged. X is never shifted on this
            // path.
            var yOffset = Equals(baselineStatus, IxtadorCore.Domain.Model.OnOff.On) ? Math.Abs(referencePoint.Y) : 0.0;
            var scatterDataPoints = new ObservableCollection<ScatterDataPoint>();

            foreach (XyPair xyPair in xyPairs)
            {
                var correctedY = xyPair.Y - yOffset;

                scatterDataPoints.Add(new ScatterDataPoint()
                {
                    XValue = xyPair.X,
                    YValue = correctedY
                });
            }

            return GetConfiguredTympanometryChartLine(scatterDataPoints, ear);
        }

        /// <summary>
        ///     Creates the ConfiguredTympanometryChartLine with the incoming data and specified settings.
        /// </summary>
        /// <param name="scatterDataPoints">The scatter data points.</param>
        /// <param name="ear">The ear.</param>
        /// <returns>The configured <see cref="TympanometryChartLine" />.</returns>
        private static TympanometryChartLine GetConfiguredTympanometryChartLine(ObservableCollection<ScatterDataPoint> scatterDataPoints, IxtadorCore.Domain.Model.Ear ear)
        {
            // Anything other than Ear.Left, including null, is drawn with the right-ear brush.
            var strokeBrush = Equals(ear, IxtadorCore.Domain.Model.Ear.Left)
                             ? LeftEarBrush
                             : RightEarBrush;

            return new TympanometryChartLine
            {
                DataPointCollection = scatterDataPoints,
                LineStroke = strokeBrush,
                LineStrokeThickness = 1.0
            };
        }

        /// <summary>
        ///     Gets the name of the property.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns>The name of the property.</returns>
        public static string GetPropertyName(System.Linq.Expressions.Expression<Func<ScreeningChartViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Updates the probetone value in the case when user modified it from Setup options
        /// </summary>
        public void UpdateProbeTone()
        {
            this.probeToneProperty.Value = this.configurationHolder.Principal.ProbeTone;
        }

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        public override void Dispose()
        {
            base.Dispose();

            this.propertyFactory.Dispose();
            this.configurationHolder.Dispose();

            this.normativeCurveHolder.Principal?.Dispose();
            this.normativeCurveHolder.Dispose();
            this.ChartLines.Clear();
        }
    }
}
