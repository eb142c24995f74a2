/*
 * Turns a ReflexTympanometry result into bindable chart state: points, axis ranges, labels, tick
 * intervals, intensity and deflection text, border colour and reflex-result visibility flags. Each
 * value lives in a Property created by a PropertyFactory with OnPropertyChangedEvent as its change
 * callback. Changes to the configuration's Layout and ProbeTone are watched through a
 * PrincipalHolder, and a ProbeTone change re-runs UpdateData with the last test it received. Each
 * point collection and axis range that UpdateData replaces is kept in oldPointList or
 * oldRangeList, and Dispose disposes them with the current ones.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;
using Unit = ValbeLia.IxtadorCore.Framework.Unit;

#endregion

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public class ReflexChartViewModel : ViewModel
    {
        /// <summary>
        /// Each Property field is assigned only through an out parameter of the factory in the
        /// parameterized constructor, so all of them stay null after the parameterless one.
        /// </summary>
        private readonly Property<ObservableCollection<XyPair>> reflexPointsProperty;
        private readonly Property<DoubleRange> xAxisRangeProperty;
        private readonly Property<string> xAxisLabelProperty;
        private readonly Property<DoubleRange> yAxisRangeProperty;
        private readonly Property<string> yAxisLabelProperty;
        private readonly Property<string> titleProperty;
        private readonly Property<double> xAxisMajorTickIntervalProperty;
        private readonly Property<double> reflexIntensityProperty;
        private readonly Property<double> reflexDeflectionProperty;
        private readonly Property<string> reflexDeflectionStringProperty;
        private readonly Property<bool> markedProperty;
        private readonly Property<Ear> earProperty;
        private readonly Property<ContralateralEarSide> contralateralEarSideProperty;
        private readonly Property<StimulusEarStatus> stimulusEarProperty;
        private readonly Property<Visibility> reflexCheckBoxVisibilityProperty;
        private readonly Property<bool> isReflexCheckedProperty;
        private readonly Property<Visibility> reflexNSVisibilityProperty;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// GetPropertyName reads each name once from its member lambda at type initialization; the
        /// same string creates the matching Property and names its change events.
        /// </summary>
        private static readonly string ReflexPointsPropertyName =
            GetPropertyName(p => p.ReflexPoints);

        private static readonly string XAxisRangePropertyName =
            GetPropertyName(p => p.XAxisRange);

        private static readonly string XAxisLabelPropertyName =
            GetPropertyName(p => p.XAxisLabel);

        private static readonly string YAxisRangePropertyName =
            GetPropertyName(p => p.YAxisRange);

        private static readonly string YAxisLabelPropertyName =
            GetPropertyName(p => p.YAxisLabel);

        private static readonly string TitlePropertyName =
            GetPropertyName(p => p.Title);

        private static readonly string XAxisMajorTickIntervalPropertyName =
            GetPropertyName(p => p.XAxisMajorTickInterval);

        public static readonly string ReflexIntensityPropertyName =
            GetPropertyName(p => p.ReflexIntensity);

        public static readonly string ReflexDeflectionPropertyName =
            GetPropertyName(p => p.ReflexDeflection);

        public static readonly string ReflexDeflectionStringPropertyName =
            GetPropertyName(p => p.ReflexDeflectionString);

        public static readonly string MarkedPropertyName =
            GetPropertyName(p => p.Marked);

        private static readonly string EarPropertyName =
            GetPropertyName(p => p.Ear);

        private static readonly string ContralateralEarSidePropertyName =
            GetPropertyName(p => p.ContralateralEarSide);

        private static readonly string StimulusEarPropertyName =
            GetPropertyName(p => p.StimulusEar);

        private static readonly string ReflexCheckBoxVisibilityPropertyName = 
            GetPropertyName(p => p.ReflexCheckBoxVisibility);

        private static readonly string IsReflexCheckedPropertyName =  
            GetPropertyName(p => p.IsReflexChecked);

        private static readonly string ReflexNSVisibilityPropertyName = 
            GetPropertyName(p => p.ReflexNSVisibility);

        private static readonly string ProbeTonePropertyName =
            GetPropertyName(x => x.ProbeTone);

        #region Constructors

        /// <summary>
        /// Leaves configuration, the factory, every Property and both old lists unset, so any
        /// member that reads them, including Dispose, fails on this instance.
        /// </summary>
        public ReflexChartViewModel()
        {
        }

        public ReflexChartViewModel(IReflexGraphConfiguration configuration, bool designMode)
        {
            // The configuration is read again later for the y tick interval and for the Allegro
            // empty-data reset.
            this.configuration = configuration;
            this.designMode = designMode;
            // The holder subscribes to two configuration members: a Layout change calls
            // OnLayoutChanged and a ProbeTone change calls OnProbeToneChanged.
            configurationHolder = new PrincipalHolder<IReflexGraphConfiguration>(configuration);
            configurationHolder.Add(p => p.Layout, OnLayoutChanged);
            configurationHolder.Add(p => p.ProbeTone, OnProbeToneChanged);

            propertyFactory = new PropertyFactory<ReflexChartViewModel>(OnPropertyChangedEvent);

            // Properties given a third argument start at that value; the others start at the
            // default for their type.
            propertyFactory.CreateProperty(
                ProbeTonePropertyName,
                out probeToneProperty,
                configuration.ProbeTone);
            propertyFactory.CreateProperty(EarPropertyName, out earProperty, configuration.Layout);
            propertyFactory.CreateProperty(XAxisRangePropertyName, out xAxisRangeProperty);
            propertyFactory.CreateProperty(XAxisLabelPropertyName, out xAxisLabelProperty);
            // The tick interval starts at the configured time base; UpdateData overwrites it with
            // the test's own time base.
            propertyFactory.CreateProperty(
                XAxisMajorTickIntervalPropertyName,
                out xAxisMajorTickIntervalProperty,
                (double)configuration.TimeBase.Value);
            propertyFactory.CreateProperty(YAxisRangePropertyName, out yAxisRangeProperty);
            propertyFactory.CreateProperty(YAxisLabelPropertyName, out yAxisLabelProperty);
            propertyFactory.CreateProperty(TitlePropertyName, out titleProperty);
            propertyFactory.CreateProperty(
                ReflexPointsPropertyName,
                out reflexPointsProperty,
                new ObservableCollection<XyPair>());
            propertyFactory.CreateProperty(
                ContralateralEarSidePropertyName,
                out contralateralEarSideProperty);
            propertyFactory.CreateProperty(StimulusEarPropertyName, out stimulusEarProperty);
            propertyFactory.CreateProperty(ReflexIntensityPropertyName, out reflexIntensityProperty);
            propertyFactory.CreateProperty(ReflexDeflectionPropertyName, out reflexDeflectionProperty);
            propertyFactory.CreateProperty(ReflexDeflectionStringPropertyName, out reflexDeflectionStringProperty);
            propertyFactory.CreateProperty(MarkedPropertyName, out markedProperty, false);
            propertyFactory.CreateProperty(
                ReflexCheckBoxVisibilityPropertyName,
                out reflexCheckBoxVisibilityProperty,
                Visibility.Hidden);
            propertyFactory.CreateProperty(IsReflexCheckedPropertyName, out isReflexCheckedProperty, false);
            propertyFactory.CreateProperty(
                ReflexNSVisibilityPropertyName, 
                out reflexNSVisibilityProperty, 
                Visibility.Hidden);
            propertyFactory.CreateProperty(MarkedPropertyName, out markedProperty, false);
            propertyFactory.CreateProperty(DummyTriggerPropertyName, out dummyTriggerProperty);

            // Starting ranges: x runs from zero to the configured time base, and y runs from the
            // configured MlScale value up to 0.05. UpdateData's Allegro branch for tests without
            // points restores the same two ranges.
            xAxisRangeProperty.Value = new DoubleRange(0, (double)configuration.TimeBase.Value);
            yAxisRangeProperty.Value = new DoubleRange(configuration.MlScale.Value, 0.05);
            xAxisLabelProperty.Value = Resources.SecondsPhrase;
            yAxisLabelProperty.Value = Unit.Ml.ToString();

            // These lists collect point collections and ranges that UpdateData replaces, so that
            // Dispose can release them.
            oldPointList = new List<XyPair>();
            oldRangeList = new List<DoubleRange>();
        }
        #endregion

        public ProbeTone ProbeTone
        {
            get { return probeToneProperty.Value; }
            set { probeToneProperty.Value = value; }
        }

        /// <summary>
        /// OnLayoutChanged raises a change for this name, but the value shown is whatever
        /// UpdateData last copied from the test.
        /// </summary>
        public Ear Ear => earProperty.Value;
         

        /// <summary>
        /// OnProbeToneChanged raises a change for this name after its refresh, so anything bound to
        /// it re-evaluates once the new data is in place.
        /// </summary>
        public bool DummyTrigger => dummyTriggerProperty.Value;

        public double ReflexIntensity => reflexIntensityProperty.Value;

        /// <summary>
        /// The custom format "###" rounds to a whole number and prints nothing for zero: 85.6 gives
        /// "86", and 0 gives an empty string.
        /// </summary>
        public string ReflexIntensityString => $@"{reflexIntensityProperty.Value:###}";

        /// <summary>
        /// Places the intensity label at 40% of the x span, or 36% for three-digit values, one
        /// twentieth of the y span below the top. For x 0..2 and y -1..0.05, x is 0.8, the gap is
        /// 0.0525 and y is -0.0025.
        /// </summary>
        public XyPair ReflexIntensityPosition
        {
            get
            {
                var xxPos = (xAxisRangeProperty.Value.Maximum - xAxisRangeProperty.Value.Minimum) * (ReflexIntensity < 100 ? .4 : .36);
                var gap = (yAxisRangeProperty.Value.Maximum - yAxisRangeProperty.Value.Minimum) / 20;
                var yyPos = yAxisRangeProperty.Value.Maximum - Math.Abs(gap);
                return new XyPair(xxPos, yyPos);
            }
        }

        public double ReflexDeflection => reflexDeflectionProperty.Value;

        public string ReflexDeflectionString => reflexDeflectionStringProperty.Value;

        /// <summary>
        /// Places the deflection label above the bottom of the y axis by two fifteenths of the y
        /// span. For y -1..0.05 the gap is 0.07, so y is -1 + 0.14 = -0.86; x follows the same
        /// 40%/36% rule, based on the deflection value.
        /// </summary>
        public XyPair ReflexDeflectionPosition
        {
            get
            {
                var xxPos = (xAxisRangeProperty.Value.Maximum - xAxisRangeProperty.Value.Minimum) * (ReflexDeflection < 100 ? .4 : .36);
                var gap = (yAxisRangeProperty.Value.Maximum - yAxisRangeProperty.Value.Minimum) / 15;
                var yyPos = yAxisRangeProperty.Value.Minimum + Math.Abs(gap * 2);
                return new XyPair(xxPos, yyPos);
            }
        }

        /// <summary>
        /// Returns the view model itself, so a binding can use it as the source of the chart's data
        /// series.
        /// </summary>
        public ReflexChartViewModel DataSeriesProvider => this;

        public DoubleRange XAxisRange => xAxisRangeProperty.Value;

        public DoubleRange YAxisRange => yAxisRangeProperty.Value;
        
        /// <summary>
        /// Abs keeps the interval positive even when a negative time base is stored.
        /// </summary>
        public double XAxisMajorTickInterval => Math.Abs(xAxisMajorTickIntervalProperty.Value);

        /// <summary>
        /// Comes from the configured scale, not from the current y range, so it stays fixed when
        /// UpdateData rescales the axis.
        /// </summary>
        public double YAxisMajorTickInterval => Math.Abs(configuration.MlScale.Value);

        public ObservableCollection<XyPair> ReflexPoints
        {
            get { return reflexPointsProperty.Value; }
            set { reflexPointsProperty.Value = value; }
        }

        public bool Marked
        {
            get { return markedProperty.Value; }
            set { markedProperty.Value = value; }
        }

        public string Title => titleProperty.Value;

        public string XAxisLabel => xAxisLabelProperty.Value;

        public string YAxisLabel => yAxisLabelProperty.Value;

        public ContralateralEarSide ContralateralEarSide => contralateralEarSideProperty.Value;

        public StimulusEarStatus StimulusEar => stimulusEarProperty.Value;

        /// <summary>
        /// A plain auto-property: UpdateData sets it without raising a change event, so a binding
        /// only sees the value it finds when it next reads the property.
        /// </summary>
        public Brush ChartBorderBrush { get; set; }

        public bool IsDesignMode => designMode;
         
        public Visibility ReflexCheckBoxVisibility
        {
            get { return reflexCheckBoxVisibilityProperty.Value; }
            set { reflexCheckBoxVisibilityProperty.Value = value; }
        }

        public bool IsReflexChecked
        {
            get { return isReflexCheckedProperty.Value; }
            set { isReflexCheckedProperty.Value = value; }
        }

        public Visibility ReflexNSVisibility
        {
            get { return reflexNSVisibilityProperty.Value; }
            set { reflexNSVisibilityProperty.Value = value; }
        }

        /// <summary>
        /// Re-runs the update with the stored test and no y range. Before the first call with a
        /// test, the stored test is null and nothing happens.
        /// </summary>
        public void UpdateData()
        {
            UpdateData(reflexTympanometryTest, null);
        }

        /// <summary>
        /// Copies ear, side and stimulus status, sets the border, y label and ranges, replaces the
        /// points, then sets the tick interval, intensity and deflection from the first trace. A
        /// null test returns at once and leaves every value unchanged.
        /// </summary>
        public virtual void UpdateData(ReflexTympanometry reflexTympanometry, DoubleRange yRange = null, bool invertReflexGraph = false)
        {
            if (reflexTympanometry == null)
            {
                return;
            }

            // Stored so the parameterless overload and OnProbeToneChanged can rebuild the chart
            // later.
            reflexTympanometryTest = reflexTympanometry;
            
            earProperty.Value = reflexTympanometry.Ear;
            contralateralEarSideProperty.Value = reflexTympanometry.ContralateralEarSide;
            stimulusEarProperty.Value = reflexTympanometry.StimulusEarStatus;

            // The border is reset first. markedProperty keeps its earlier value when the test is
            // not an IReflexThresholdTympanometry, so a previous mark can still make the border
            // orange.
            ChartBorderBrush = Brushes.Transparent;

            var irt = reflexTympanometry as IReflexThresholdTympanometry;
            if (irt != null)
            {
                markedProperty.Value = irt.Marked;
            }

            if (markedProperty.Value)
            {
                ChartBorderBrush = Brushes.Orange;
            }
            // Only a 226 Hz probe tone is labelled in ml; every other tone is labelled in mmho.
            yAxisLabelProperty.Value = Equals(reflexTympanometry.ProbeTone, ProbeTone.Hz226) ? Unit.Ml.ToString() : Unit.Mmho.ToString();

            // A caller's y range applies to every device except Allegro. The range it replaces is
            // saved for disposal.
            if (yRange != null && !Equals(reflexTympanometry.OriginatingDevice, TympanometerTypes.Allegro))
            {
                var tempYAxisRange = yAxisRangeProperty.Value;
                yAxisRangeProperty.Value = new DoubleRange(yRange.Minimum, yRange.Maximum);
                oldRangeList.Add(tempYAxisRange);
            }

            // Tests that contain points hide both result markers and clear the check box, because
            // the trace itself is drawn.
            if (reflexTympanometry.XyPairs.Any())
            {
                ReflexCheckBoxVisibility = Visibility.Hidden;
                IsReflexChecked = false;
                ReflexNSVisibility = Visibility.Hidden;
                
                // The current collection is captured before it is replaced, so its pairs end up in
                // oldPointList rather than being lost.
                var tempReflexPoints = ReflexPoints;
                // Inversion negates each y and keeps x, so (0.5, 0.12) becomes (0.5, -0.12). Phase
                // is dropped here, so GetReflexPoints keeps these y values without immittance
                // conversion.
                if (invertReflexGraph)
                {
                    List<XyPair> allegroReflexTestPoints = new List<XyPair>();

                    foreach (XyPair allegroReflex in reflexTympanometry.XyPairs.ToList())
                    {
                        double newY = allegroReflex.Y * -1; 
                        XyPair allegroPair = new XyPair(allegroReflex.X, newY);
                        allegroReflexTestPoints.Add(allegroPair);
                    }

                    ReflexPoints = GetReflexPoints(allegroReflexTestPoints, reflexTympanometry.AdmittanceStatus);
                    oldPointList.AddRange(tempReflexPoints);
                }
                else
                {
                    ReflexPoints = GetReflexPoints(reflexTympanometry.XyPairs, reflexTympanometry.AdmittanceStatus);
                    oldPointList.AddRange(tempReflexPoints);
                }

                // Both calls are safe here: GetReflexPoints returns one point per input, and the
                // input is known to be non-empty.
                var first = ReflexPoints.First();
                var last = ReflexPoints.Last();

                // The x range is rounded down at the start and up at the end from the first and
                // last points. This assumes the points come in x order. Points 0.02..1.98 give 0..2.
                xAxisRangeProperty.Value = new DoubleRange(Math.Floor(first.X), Math.Ceiling(last.X));

                // For Allegro tests, or tests with no device, the y axis is fitted from a table of
                // scales. The scan uses the raw XyPairs, not the inverted or converted
                // ReflexPoints.
                if (Equals(reflexTympanometry.OriginatingDevice, TympanometerTypes.Allegro) ||
                    reflexTympanometry.OriginatingDevice == null)
                {
                    List<XyPair> ss = reflexTympanometry.XyPairs.ToList();

                    // Seeding min and max from the first point needs at least one point, which the
                    // surrounding Any check guarantees.
                    double minYvalue = ss[0].Y, maxYvalue = ss[0].Y;

                    for (int i = 1; i < ss.Count; i++)
                    {
                        if (ss[i].Y > maxYvalue)
                        {
                            maxYvalue = ss[i].Y;
                        }

                        if (ss[i].Y < minYvalue)
                        {
                            minYvalue = ss[i].Y;
                        }
                    }

                    double yyMin = double.NaN, yyMax = double.NaN;

                    // Takes the first scale, in list order, whose minimum lies strictly below the
                    // data minimum. If none qualifies, yyMin stays NaN.
                    foreach (YAxisScaleReflex scale in YAxisScaleReflex.AscendingMinimumValueList)
                    {
                        if (scale.MinimumValue < minYvalue)
                        {
                            yyMin = scale.MinimumValue;
                            break;
                        }
                    }

                    // Takes the first scale, in list order, whose maximum lies strictly above the
                    // data maximum. If none qualifies, yyMax stays NaN.
                    foreach (YAxisScaleReflex scale in YAxisScaleReflex.AscendingMaximumValueList)
                    {
                        if (scale.MaximumValue > maxYvalue)
                        {
                            yyMax = scale.MaximumValue;
                            break;
                        }
                    }

                    // Mirrors the fitted range to match the negated points: limits -0.2..0.1
                    // become -0.1..0.2. A NaN limit stays NaN after negation, so the check below
                    // still catches it.
                    if (invertReflexGraph)
                    {
                        Double tempMax = (yyMax * -1);
                        Double tempMin = (yyMin * -1);
                        yyMin = tempMax;
                        yyMax = tempMin;
                    }

                    // The fitted range is used only when both limits were found; otherwise the
                    // caller's yRange applies, and if there is none the range is left unchanged.
                    if (!double.IsNaN(yyMin) && !double.IsNaN(yyMax))
                    {
                        var tempYAxisRange = yAxisRangeProperty.Value;
                        yAxisRangeProperty.Value = new DoubleRange(yyMin, yyMax);
                        oldRangeList.Add(tempYAxisRange);
                    }
                    else if (yRange != null)
                    {
                        var tempYAxisRange = yAxisRangeProperty.Value;

                        yAxisRangeProperty.Value = new DoubleRange(yRange.Minimum, yRange.Maximum);
                        oldRangeList.Add(tempYAxisRange);
                    }
                }
            }
            else if (!Equals(reflexTympanometry.OriginatingDevice, TympanometerTypes.Allegro))
            {
                // A non-Allegro test without points still gets an x axis spanning its own time
                // base, starting at zero.
                xAxisRangeProperty.Value = new DoubleRange(0, reflexTympanometry.Timebase.Seconds);

                if (yRange != null)
                { 
                        var tempYAxisRange = yAxisRangeProperty.Value;
                        yAxisRangeProperty.Value = new DoubleRange(yRange.Minimum, yRange.Maximum);
                        oldRangeList.Add(tempYAxisRange);
                }
            }
            else
            {
                // An Allegro test without points falls back to the configured default ranges; both
                // replaced ranges are saved for disposal.
                var tempXAxisRange = xAxisRangeProperty.Value;
                var tempYAxisRange = yAxisRangeProperty.Value;

                xAxisRangeProperty.Value = new DoubleRange(0, (double)configuration.TimeBase.Value);
                yAxisRangeProperty.Value = new DoubleRange(configuration.MlScale.Value, 0.05);

                oldRangeList.Add(tempXAxisRange);
                oldRangeList.Add(tempYAxisRange);

                // The result decides the markers: Yes shows a checked box, while NS and NR show
                // the NS marker. Any other result leaves the three flags as the previous call set
                // them.
                if (reflexTympanometry.XyPairs.ToList().Count == 0)
                {
                    if (Equals(reflexTympanometry.ReflexResult, ReflexTestResults.Yes))
                    {
                        ReflexCheckBoxVisibility = Visibility.Visible;
                        IsReflexChecked = true;
                        ReflexNSVisibility = Visibility.Hidden;
                    }
                    else if (Equals(reflexTympanometry.ReflexResult, ReflexTestResults.NS))
                    {
                        ReflexNSVisibility = Visibility.Visible;
                        ReflexCheckBoxVisibility = Visibility.Hidden;
                        IsReflexChecked = false;
                    }
                    else if (Equals(reflexTympanometry.ReflexResult, ReflexTestResults.NR))
                    {
                        ReflexNSVisibility = Visibility.Visible;
                        ReflexCheckBoxVisibility = Visibility.Hidden;
                        IsReflexChecked = false;
                    }
                }
                else
                {
                    ReflexCheckBoxVisibility = Visibility.Hidden;
                    IsReflexChecked = false;
                    ReflexNSVisibility = Visibility.Hidden;
                }
            }


            // Set after the branches, so the test's time base always overrides the configured tick
            // interval.
            xAxisMajorTickIntervalProperty.Value = reflexTympanometry.Timebase.Seconds;
            // Only the first trace is read. A test without traces keeps the intensity and
            // deflection from the previous call.
            var trace = reflexTympanometry.Traces.FirstOrDefault();

            if (trace != null)
            {
                reflexIntensityProperty.Value = trace.Intensity.Value;

                // Allegro amplitudes are used as they are, sign included. Other amplitudes are cut
                // toward zero at three decimals and then made positive: -0.12378 times 1000 is
                // -123.78, Ceiling gives -123, and the result is 0.123.
                var deflection = Equals(reflexTympanometry.OriginatingDevice, TympanometerTypes.Allegro)
                    ? trace.Amplitude
                    : Math.Abs((trace.Amplitude >= 0 ? Math.Floor(trace.Amplitude*1000) : Math.Ceiling(trace.Amplitude*1000))/1000);

                reflexDeflectionProperty.Value = deflection;
                // Values below 1 drop the leading zero: 0.123 shows as ".123", while 1.2345 under
                // "#.000" shows as "1.235" (the Allegro path is not pre-truncated).
                reflexDeflectionStringProperty.Value = string.Format(deflection < 1 ? "{0:.000}" : "{0:#.000}", deflection);
            }
        }

        /// <summary>
        /// Builds a new collection with one point per input, in input order. Points with a phase
        /// get their y converted to immittance for the test's admittance status and keep the phase;
        /// points without one keep their y.
        /// </summary>
        private ObservableCollection<XyPair> GetReflexPoints(IEnumerable<XyPair> originalPoints, AdmittanceStatus admittanceStatus)
        {
            var allegroReflexTestPoints = new ObservableCollection<XyPair>();

            foreach (XyPair allegroReflex in originalPoints)
            {
                // Static Equals, unlike ==, treats two NaN doubles as equal, so this test really
                // detects a NaN phase.
                var y = !Equals(allegroReflex.Phase, double.NaN)
                    ? ImmittanceCalculator.GetImmittance(allegroReflex.Y, allegroReflex.Phase, admittanceStatus)
                    : allegroReflex.Y;

                XyPair allegroPair = !Equals(allegroReflex.Phase, double.NaN)
                    ? new XyPair(allegroReflex.X, y, allegroReflex.Phase)
                    : new XyPair(allegroReflex.X, y);
                allegroReflexTestPoints.Add(allegroPair);
            }

            return allegroReflexTestPoints;
        }

        #region Helpers

        /// <summary>
        /// Shared by the static name fields and the change handlers, so event names always match
        /// the names used to create the properties.
        /// </summary>
        public static string GetPropertyName(Expression<Func<ReflexChartViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        #endregion

        /// <summary>
        /// Filled only by UpdateData and emptied only by Dispose, so these lists grow with every
        /// update that replaces points or ranges.
        /// </summary>
        private List<XyPair> oldPointList;
        private List<DoubleRange> oldRangeList;

        /// <summary>
        /// Only raises a change for Ear; earProperty itself is not read from the configuration
        /// here.
        /// </summary>
        private void OnLayoutChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangedEvent(GetPropertyName(x => x.Ear));
        }

        /// <summary>
        /// Order matters: ProbeTone is announced, the stored test is re-processed, and only then is
        /// DummyTrigger raised to signal that the refreshed data is ready.
        /// </summary>
        private void OnProbeToneChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangedEvent(GetPropertyName(x => x.ProbeTone)); 
            UpdateData(reflexTympanometryTest);  
            RaisePropertyChangedEvent(DummyTriggerPropertyName);
        }

        /// <summary>
        /// Disposes the current points, then the replaced points and ranges, then the two live
        /// ranges and the factory, and calls base.Dispose last.
        /// </summary>
        public override void Dispose()
        {
            foreach (var pair in reflexPointsProperty.Value)
            {
                pair.Dispose();
            }
            reflexPointsProperty.Value.Clear();

            foreach (var pair in oldPointList)
            {
                pair.Dispose();
            }
            oldPointList.Clear();

            foreach (var r in oldRangeList)
            {
                r.Dispose();
            }
            oldRangeList.Clear();

            xAxisRangeProperty.Value.Dispose();
            yAxisRangeProperty.Value.Dispose();
            propertyFactory.Dispose();
            base.Dispose();
        }

        #region Fields

        private readonly IReflexGraphConfiguration configuration;
        private readonly bool designMode;
        private readonly PropertyFactory<ReflexChartViewModel> propertyFactory;
        /// <summary>
        /// Holds the two configuration subscriptions registered in the constructor.
        /// </summary>
        private readonly PrincipalHolder<IReflexGraphConfiguration> configurationHolder;
        private readonly Property<ProbeTone> probeToneProperty;

        public static readonly string DummyTriggerPropertyName = 
            GetPropertyName(x => x.DummyTrigger);

        private readonly Property<bool> dummyTriggerProperty; 

        /// <summary>
        /// The last non-null test given to UpdateData; it stays null until the first call.
        /// </summary>
        private ReflexTympanometry reflexTympanometryTest;

        #endregion
    }
}
