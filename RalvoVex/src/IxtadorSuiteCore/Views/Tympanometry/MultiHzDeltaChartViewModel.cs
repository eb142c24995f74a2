/*
 * Turns one multi-frequency tympanometry test into chart series for a delta chart. For each probe
 * tone it takes the change in admittance or phase between the first recorded point and the point
 * at the standard test's peak pressure, and plots that change against the tone's frequency. A
 * constructor accepts either of two configuration types, keeps the ear layout in a shared ear
 * property, and creates the bindable axis and line properties with their defaults. Callers then
 * pass a test to UpdateData, which rebuilds ChartLines, resets both axes for the chosen mode and
 * raises a DummyTrigger change last. Resonance-frequency markers and a vertical line at the
 * resonance tone are added to whichever mode is drawn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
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
using Telerik.Charting;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry
{
    /// <summary>
    /// Bindable state for one delta chart. Every public axis value is backed by a Property created
    /// through propertyFactory, so setting it goes through OnPropertyChangedEvent rather than a
    /// plain field.
    /// </summary>
    public class MultiHzDeltaChartViewModel : ViewModel
    {
        /// <summary>
        /// Fixed y range for the delta-admittance mode; it also sets the height of the vertical
        /// resonance line in that mode, which runs from -3 to 3.
        /// </summary>
        private const int DeltaAdmittanceYAxisMinimumValue = -3;
        private const int DeltaAdmittanceYAxisMaximumValue = 3;

        /// <summary>
        /// Fixed y range for the delta-phase mode; the phase-mode resonance line spans these same
        /// values, giving 51 points from -45 to 5.
        /// </summary>
        private const int YAxisMinimumValue = -45;
        private const int YAxisMaximumValue = 5;

        #region Constructor

        /// <summary>
        /// Used when the chart is driven by a general tympanometry graph configuration; only
        /// configurationHolder is set, and configurationHolder2 stays null.
        /// </summary>
        public MultiHzDeltaChartViewModel(TympanometryGraphConfiguration configuration)
        {
            // The list is created here because the field is readonly and can only be assigned
            // inside a constructor.
            if (tympanometryList == null)
            {
                tympanometryList = new List<IDiagnosticTympanometryMultiHz<DiagnosticLine>>();
            }

            configurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(configuration);

            // Registers a callback against the configuration's Layout that raises a change
            // notification under the Ear property name, so bindings on Ear are refreshed.
            configurationHolder.Add(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));
            // Also listens to every property change on the configuration; the handler copies
            // Layout into earProperty whenever the two differ.
            configurationHolder.Principal.PropertyChanged += PrincipalOnPropertyChanged;

            OriginalDevice = TympanometerTypes.TympStarPro;

            if (propertyFactory == null)
            {
                propertyFactory = new PropertyFactory<MultiHzDeltaChartViewModel>(OnPropertyChangedEvent);
            }

            if (earProperty == null)
            {
                // The ear property starts from the configuration's Layout. From then on it is kept
                // in step only by the PropertyChanged handler.
                propertyFactory.CreateProperty(
                    EarPropertyName,
                    out earProperty,
                    configuration.Layout);
            }
            else
            {
                earProperty.Value = configuration.Layout;
            }

            // Must run after earProperty exists and before any UpdateData call, because the axis
            // and line properties it creates are read without null checks later on.
            CreateProperties();
        }

        /// <summary>
        /// Same setup as the other constructor, but for a multi-Hz delta graph configuration; only
        /// configurationHolder2 is set, and Dispose relies on the other holder being null.
        /// </summary>
        public MultiHzDeltaChartViewModel(MultiHzDeltaGraphConfiguration configuration)
        {
            if (tympanometryList == null)
            {
                tympanometryList = new List<IDiagnosticTympanometryMultiHz<DiagnosticLine>>();
            }

            configurationHolder2 = new PrincipalHolder<MultiHzDeltaGraphConfiguration>(configuration);

            configurationHolder2.Add(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));
            configurationHolder2.Principal.PropertyChanged += PrincipalOnPropertyChanged2;

            OriginalDevice = TympanometerTypes.TympStarPro;

            if (propertyFactory == null)
            {
                propertyFactory = new PropertyFactory<MultiHzDeltaChartViewModel>(OnPropertyChangedEvent);
            }

            if (earProperty == null)
            {
                propertyFactory.CreateProperty(
                    EarPropertyName,
                    out earProperty,
                    configuration.Layout);
            }
            else
            {
                earProperty.Value = configuration.Layout;
            }

            CreateProperties();
        }
        #endregion

        /// <summary>
        /// Returns the view model itself, so a view can bind to it through a property with this
        /// name.
        /// </summary>
        public MultiHzDeltaChartViewModel DataSeriesProvider => this;

        /// <summary>
        /// Read-only for callers; the value is changed only from the configuration's Layout through
        /// the change handlers.
        /// </summary>
        public Ear Ear => earProperty.Value;

        public string XAxisLabel
        {
            get => xAxisLabelProperty.Value;

            set => xAxisLabelProperty.Value = value;
        }

        public decimal XAxisFirstTick
        {
            get => xAxisFirstTickProperty.Value;

            private set => xAxisFirstTickProperty.Value = value;
        }

        /// <summary>
        /// No setter; UpdateXAxis and CreateProperties write the backing property directly.
        /// </summary>
        public double XAxisTickInterval => xAxisTickIntervalProperty.Value;

        public DoubleRange XAxisRange
        {
            get => xAxisRangeProperty.Value;

            private set => xAxisRangeProperty.Value = value;
        }

        public string YAxisLabel
        {
            get => yAxisLabelProperty.Value;

            set => yAxisLabelProperty.Value = value;
        }

        public DoubleRange YAxisRange
        {
            get => yAxisRangeProperty.Value;

            private set => yAxisRangeProperty.Value = value;
        }

        public decimal YAxisFirstTick
        {
            get => yAxisFirstTickProperty.Value;

            private set => yAxisFirstTickProperty.Value = value;
        }

        public double YAxisTickInterval
        {
            get => yAxisTickIntervalProperty.Value;

            private set => yAxisTickIntervalProperty.Value = value;
        }

        public double YAxisMinorTickCount
        {
            get => yAxisMinorTickCountProperty.Value;

            private set => yAxisMinorTickCountProperty.Value = value;
        }
        
        /// <summary>
        /// Replaced wholesale on each UpdateData: UpdateLines clears the collection and
        /// BuildChartLines adds the lines for the selected mode.
        /// </summary>
        public ObservableCollection<TympanometryChartLine> ChartLines => tympanometryChartLines.Value;

        public TympanometerTypes OriginalDevice { get; set; }
        
        /// <summary>
        /// Never assigned in the shown code; UpdateData raises a change for it after every other
        /// update, as one final notification.
        /// </summary>
        public bool DummyTrigger => dummyTriggerProperty.Value;

        public Brush LeftEarBrush { get; set; }

        public Brush RightEarBrush { get; set; }

        public Brush ResonanceFrequencyBrush { get; set; }
        
        public double FontSize { get; set; }

        #region Public Methods

        /// <summary>
        /// Public entry point. It stores the test for BuildChartLines, empties tympanometryList so
        /// SetYAxisIntervalAndMinorTickCount cannot use a previous entry, and then rebuilds lines
        /// and axes. isDeltaAdmittance selects admittance deltas (true) or phase deltas (false).
        /// </summary>
        public void UpdateData(MultiHzTympanometry multiHzTest, AdmittanceStatus immittance, bool isDeltaAdmittance = true)
        {
            multiHzTympanometry = multiHzTest;
            tympanometryList.Clear();
            UpdateData(immittance, isDeltaAdmittance);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Order matters: xAxisRangeProperty has to exist before the first-tick and interval
        /// properties that read it, and yAxisRangeProperty before
        /// SetYAxisIntervalAndMinorTickCount.
        /// </summary>
        private void CreateProperties()
        {
            propertyFactory?.CreateProperty(
                XAxisRangePropertyName,
                out xAxisRangeProperty,
                new DoubleRange(250, 2000));

            propertyFactory?.CreateProperty(
                XAxisFirstTickPropertyName,
                out xAxisFirstTickProperty,
                Convert.ToDecimal(xAxisRangeProperty.Value.Minimum));

            // (2000 - 250) / 7 = 250, so ticks fall at 250, 500 and so on up to 2000.
            propertyFactory?.CreateProperty(
                XAxisTickIntervalPropertyName,
                out xAxisTickIntervalProperty,
                (XAxisRange.Maximum - XAxisRange.Minimum) / 7);

            propertyFactory?.CreateProperty(
                YAxisRangePropertyName,
                out yAxisRangeProperty,
                new DoubleRange(DeltaAdmittanceYAxisMinimumValue, DeltaAdmittanceYAxisMaximumValue));

            propertyFactory?.CreateProperty(
                YAxisFirstTickPropertyName,
                out yAxisFirstTickProperty,
                0);

            propertyFactory?.CreateProperty(
                YAxisTickIntervalPropertyName,
                out yAxisTickIntervalProperty);

            propertyFactory?.CreateProperty(
                YAxisMinorTickCountPropertyName,
                out yAxisMinorTickCountProperty);

            propertyFactory?.CreateProperty(
                YAxisLabelPropertyName,
                out yAxisLabelProperty);

            propertyFactory?.CreateProperty(
                XAxisLabelPropertyName,
                out xAxisLabelProperty);

            propertyFactory?.CreateProperty(
                TympanometryChartLinesPropertyName,
                out tympanometryChartLines,
                new ObservableCollection<TympanometryChartLine>());

            propertyFactory?.CreateProperty(DummyTriggerPropertyName, out dummyTriggerProperty);

            // At construction tympanometryList is empty and the y range is -3 to 3 (diff 6), so
            // this sets a tick interval of 1 and a minor tick count of 1.
            SetYAxisIntervalAndMinorTickCount();
            // FindResource throws when a key cannot be found; the as cast yields null when the
            // resource is found but is not a Brush.
            LeftEarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            RightEarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
            ResonanceFrequencyBrush = Application.Current.FindResource("MultiHzDeltaResonanceFrequencyBrush") as Brush;
        }

        /// <summary>
        /// Fires on any configuration property change, not only Layout. The inequality check keeps
        /// earProperty from being reassigned when nothing relevant changed.
        /// </summary>
        private void PrincipalOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (!Equals(configurationHolder.Principal.Layout, earProperty.Value))
            {
                earProperty.Value = configurationHolder.Principal.Layout;
            }
        }

        private void PrincipalOnPropertyChanged2(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (!Equals(configurationHolder2.Principal.Layout, earProperty.Value))
            {
                earProperty.Value = configurationHolder2.Principal.Layout;
            }
        }

        /// <summary>
        /// Lines come first because BuildChartLines also calls UpdateYAxis. The axes are then reset
        /// so that both always match the requested mode, even when no lines could be built.
        /// </summary>
        private void UpdateData(AdmittanceStatus immittance, bool isDeltaAdmittance = true)
        {
            UpdateLines(immittance, isDeltaAdmittance);
            UpdateXAxis();
            UpdateYAxis(isDeltaAdmittance);
            RaisePropertyChangedEvent(DummyTriggerPropertyName);
        }

        private void UpdateXAxis()
        {
            // Reapplies the same 250 to 2000 range and 250 interval that CreateProperties uses,
            // together with the frequency label.
            XAxisRange = new DoubleRange(250, 2000);
            XAxisFirstTick = Convert.ToDecimal(XAxisRange.Minimum);
            xAxisTickIntervalProperty.Value = (XAxisRange.Maximum - XAxisRange.Minimum) / 7;
            xAxisLabelProperty.Value = Properties.Resources.FrequencyPhrase;
        }

        /// <summary>
        /// Minimum and Maximum are changed on the existing range object, so the YAxisRange setter
        /// is not invoked here. The minor tick count is left as it is.
        /// </summary>
        private void UpdateYAxis(bool isDeltaAdmittance = true)
        {
            if (isDeltaAdmittance)
            {
                YAxisRange.Minimum = DeltaAdmittanceYAxisMinimumValue;
                YAxisRange.Maximum = DeltaAdmittanceYAxisMaximumValue;
                // (3 - -3) / 6 = 1, so ticks fall on every whole unit.
                yAxisTickIntervalProperty.Value = (YAxisRange.Maximum - YAxisRange.Minimum) / 6;
                yAxisLabelProperty.Value = Properties.Resources.MmhoPhrase;
            }
            else
            {
                YAxisRange.Minimum = YAxisMinimumValue;
                YAxisRange.Maximum = YAxisMaximumValue;
                // (5 - -45) / 5 = 10, so ticks fall at -45, -35 and so on up to 5.
                yAxisTickIntervalProperty.Value = (YAxisRange.Maximum - YAxisRange.Minimum) / 5;
                yAxisLabelProperty.Value = Properties.Resources.DegreesPhrase;
            }
        }

        /// <summary>
        /// The first entry in tympanometryList wins if its interval is a number. Otherwise the
        /// interval comes from the range width: up to 3 gives 0.5, over 8 gives 2, anything in
        /// between gives 1. Minor ticks are 0 for widths up to 3 and 1 above that.
        /// </summary>
        private void SetYAxisIntervalAndMinorTickCount()
        {
            if (YAxisRange == null)
            {
                return;
            }

            var diff = YAxisRange.Maximum - YAxisRange.Minimum;
            var tymp = tympanometryList.FirstOrDefault();

            // Equals is used instead of == because NaN == NaN is false, while double.Equals treats
            // NaN as equal to NaN.
            if (tymp != null && !Equals(tymp.YAxisTickInterval, double.NaN))
            {
                YAxisTickInterval = tymp.YAxisTickInterval;
            }
            else
            {
                YAxisTickInterval = diff <= 3 ? 0.5 : diff > 8 ? 2 : 1;
            }

            YAxisMinorTickCount = diff <= 3 ? 0 : 1;
        }

        /// <summary>
        /// The previous lines are always removed first. With no test, or with a test that has no
        /// Delta, the chart stays empty and both labels are blanked.
        /// </summary>
        private void UpdateLines(AdmittanceStatus immittance, bool isDeltaAdmittance = true)
        {
            ChartLines.Clear();

            if (multiHzTympanometry == null)
            {
                xAxisLabelProperty.Value = string.Empty;
                yAxisLabelProperty.Value = string.Empty;
                return;
            }

            if (multiHzTympanometry.Delta == null)
            {
                xAxisLabelProperty.Value = string.Empty;
                yAxisLabelProperty.Value = string.Empty;
                return;
            }

            BuildChartLines(immittance, isDeltaAdmittance);
        }

        /// <summary>
        /// Builds every candidate series, then adds only those for the requested mode. Any missing
        /// input among raw tympanometries, resonance tympanometry, Delta or peak pressure returns
        /// before lines are added, which leaves ChartLines empty.
        /// </summary>
        private void BuildChartLines(AdmittanceStatus immittance, bool isDeltaAdmittanceChart)
        {
            if (multiHzTympanometry?.MultiHzRawTympanometries == null)
            {
                return;
            }

            if (multiHzTympanometry?.ResonanceTympanometry == null)
            {
                return;
            }

            if (multiHzTympanometry?.MultiHzRawTympanometries.Count == 0)
            {
                return;
            }

            if (multiHzTympanometry?.Delta == null)
            {
                return;
            }

            // The peak pressure of the first line of the standard test is the x value that every
            // probe tone's curve is sampled at.
            var peakPressure = multiHzTympanometry?.StandardTympanometry?.Lines.ToList()[0].PeakPressure;

            if (peakPressure == null)
            {
                return;
            }

            // Maps the resonance tone to its numeric frequency through the tone table. When no
            // entry matches, FirstOrDefault yields the default value of the tuple's second item.
            var resonanceFrequency = MultiHzProbeTone.ProbeToneIntTuples
                .Where(tuple => Equals(tuple.Item1, multiHzTympanometry.ResonanceTympanometry.MultiHzProbeTone))
                .Select(tuple => tuple.Item2).FirstOrDefault();

            var lineOfDelta = new ObservableCollection<XyPair>();
            var lineOfZero = new ObservableCollection<XyPair>();
            var lineOfDeltaPhase = new ObservableCollection<XyPair>();

            // Delta and phase lines take the ear's colour; every resonance marker uses
            // ResonanceFrequencyBrush.
            Brush chartLineBrush = Equals(Ear, Ear.Left) ? LeftEarBrush : RightEarBrush;
            var chartZeroLineBrush = new SolidColorBrush(Colors.Gray);

            var deltaAdmittanceChartLine = new TympanometryChartLine { LineStroke = chartLineBrush, LineStrokeThickness = 1, LineDashArray = null };
            var chartZeroLine = new TympanometryChartLine { LineStroke = ResonanceFrequencyBrush, LineStrokeThickness = 1, LineDashArray = null };
            var chartZeroLine2 = new TympanometryChartLine { LineStroke = chartZeroLineBrush, LineStrokeThickness = 0.5, LineDashArray = null };
            var deltaPhaseChartLine = new TympanometryChartLine { LineStroke = chartLineBrush, LineStrokeThickness = 1, LineDashArray = null };
            var rawMultiHz = new ObservableCollection<MultiHzRawTympanometry>();

            // Builds new raw tympanometry objects with these fields assigned from the test's
            // entries. The loop below reads only XyPoints and MultiHzProbeTone from them.
            foreach (var rawTymp in multiHzTympanometry.MultiHzRawTympanometries.ToList())
            {
                var tempRawTymp = new MultiHzRawTympanometry { TestTime = rawTymp.TestTime };
                tempRawTymp.Ear = rawTymp.Ear;
                tempRawTymp.MultiHzProbeTone = rawTymp.MultiHzProbeTone;
                tempRawTymp.TestType = rawTymp.TestType;
                tempRawTymp.Volume = rawTymp.Volume;
                tempRawTymp.VolumeGradient = rawTymp.VolumeGradient;
                tempRawTymp.PressureGradient = rawTymp.PressureGradient;
                tempRawTymp.TestDirection = rawTymp.TestDirection;
                tempRawTymp.StartPressure = rawTymp.StartPressure;
                tempRawTymp.Peaks = rawTymp.Peaks;
                tempRawTymp.XyPoints = rawTymp.XyPoints;

                rawMultiHz.Add(tempRawTymp);
            }

            // Each tone adds at most one point to each of the three series, in the order of the
            // raw list; tones with no points, or with no point near peak pressure, add nothing.
            foreach (var rawTymp in rawMultiHz)
            {
                var xyPoints = new ObservableCollection<XyPair>();

                if (rawTymp.XyPoints.ToList().Count > 0)
                {
                    // Null points are dropped, so the first point is the first non-null sample.
                    foreach (var point in rawTymp.XyPoints)
                    {
                        if (point != null)
                        {
                            xyPoints.Add(point);
                        }
                    }

                    var firstPoint = xyPoints.First();
                    // Requires a point whose X lies within 0.1 of the standard test's peak
                    // pressure; a tone with no such point is skipped. Each delta is
                    // the value at peak pressure minus the value at the first point.
                    var lastPoint = xyPoints.ToList().FirstOrDefault(x => Math.Abs(x.X - peakPressure.Value) < 0.1);

                    if (lastPoint == null)
                    {
                        continue;
                    }

                    double immittanceDelta;

                    // A requested status that is non-null and differs from the stored Delta status
                    // is used; otherwise the Delta status is. For example, passing null, or the
                    // same status Delta already holds, computes both values with Delta's status.
                    if (multiHzTympanometry?.Delta != null && (immittance != null && !Equals(multiHzTympanometry.Delta.AdmittanceStatus, immittance)))
                    {
                        immittanceDelta = ImmittanceCalculator.GetImmittance(lastPoint.Y, lastPoint.Phase, immittance) - ImmittanceCalculator.GetImmittance(firstPoint.Y, firstPoint.Phase, immittance);
                    }
                    else
                    {
                        immittanceDelta = ImmittanceCalculator.GetImmittance(lastPoint.Y, lastPoint.Phase, multiHzTympanometry.Delta.AdmittanceStatus) - ImmittanceCalculator.GetImmittance(firstPoint.Y, firstPoint.Phase, multiHzTympanometry.Delta.AdmittanceStatus);
                    }

                    // Phase change across the same two samples, e.g. a first phase of 10 and a
                    // phase of 25 at peak pressure gives 15.
                    var phaseDelta = lastPoint.Phase - firstPoint.Phase;

                    // Same tone-to-frequency lookup as the resonance frequency. The conversion
                    // lets the x values be compared exactly with the converted resonance frequency
                    // further down.
                    var frequency = Convert.ToDouble(MultiHzProbeTone.ProbeToneIntTuples
                        .Where(tuple => Equals(tuple.Item1, rawTymp.MultiHzProbeTone))
                        .Select(tuple => tuple.Item2).FirstOrDefault());

                    var dataPoint = new XyPair(frequency, immittanceDelta);

                    lineOfDelta.Add(dataPoint);

                    if (deltaAdmittanceChartLine.DataPointCollection == null)
                    {
                        deltaAdmittanceChartLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();
                    }

                    deltaAdmittanceChartLine.DataPointCollection.Add(
                        new ScatterDataPoint { XValue = dataPoint.X, YValue = dataPoint.Y });

                    // A point at y = 0 for each plotted frequency forms the thin gray baseline of
                    // the admittance chart.
                    dataPoint = new XyPair(frequency, 0);

                    lineOfZero.Add(dataPoint);

                    if (chartZeroLine2.DataPointCollection == null)
                    {
                        chartZeroLine2.DataPointCollection = new ObservableCollection<ScatterDataPoint>();
                    }

                    chartZeroLine2.DataPointCollection.Add(
                        new ScatterDataPoint { XValue = dataPoint.X, YValue = dataPoint.Y });

                    dataPoint = new XyPair(frequency, phaseDelta);

                    lineOfDeltaPhase.Add(dataPoint);

                    if (deltaPhaseChartLine.DataPointCollection == null)
                    {
                        deltaPhaseChartLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();
                    }

                    deltaPhaseChartLine.DataPointCollection.Add(
                        new ScatterDataPoint { XValue = dataPoint.X, YValue = dataPoint.Y });
                }
            }

            // chartZeroLine was created just above, so in practice a new collection is made here.
            if (chartZeroLine.DataPointCollection == null)
            {
                chartZeroLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();
            }
            else
            {
                chartZeroLine.DataPointCollection.Clear();
            }

            // Despite its name, chartZeroLine is a vertical line at the resonance frequency, with
            // one point per whole value from -3 to 3 (seven points).
            for (var i = DeltaAdmittanceYAxisMinimumValue; i <= DeltaAdmittanceYAxisMaximumValue; i++)
            {
                chartZeroLine.DataPointCollection.Add(
                    new ScatterDataPoint
                    {
                        XValue = resonanceFrequency,
                        YValue = i
                    });
            }

            var zeroLine = new TympanometryChartLine
            {
                DataPointCollection = new ObservableCollection<ScatterDataPoint>(),
                LineStroke = ResonanceFrequencyBrush,
                LineStrokeThickness = 1,
                LineDashArray = null
            };

            // Sets the y range for the mode before the phase-mode vertical line is built, matching
            // the range that line spans.
            UpdateYAxis(isDeltaAdmittanceChart);

            for (var i = YAxisMinimumValue; i <= YAxisMaximumValue; i++)
            {
                var dataPoint = new XyPair(resonanceFrequency, i);
                zeroLine.DataPointCollection.Add(new ScatterDataPoint { XValue = dataPoint.X, YValue = dataPoint.Y });
            }

            // The two resonance marker lines for the admittance chart; they keep a null point
            // collection unless a delta point lands exactly on the resonance frequency.
            var resFreqChartLine = new TympanometryChartLine
            { LineStroke = ResonanceFrequencyBrush, LineStrokeThickness = 1.5, LineDashArray = null };
            var resFreqChartLine2 = new TympanometryChartLine
            { LineStroke = ResonanceFrequencyBrush, LineStrokeThickness = 1.5, LineDashArray = null };
            var resFreqCollection = new ObservableCollection<ScatterDataPoint>();
            var resFreqCollection2 = new ObservableCollection<ScatterDataPoint>();

            // Finds the first delta point at the resonance frequency and draws a small V above it.
            // With a delta of 1.2 the segments run from (f, 1.5) to (f - 20, 1.6) and from (f,
            // 1.5) to (f + 20, 1.6). If the resonance tone was skipped earlier, there is no
            // marker.
            foreach (var dataPoint in deltaAdmittanceChartLine.DataPointCollection ?? Enumerable.Empty<ScatterDataPoint>())
            {
                if (dataPoint.XValue.Equals(Convert.ToDouble(resonanceFrequency)))
                {
                    var yValue = dataPoint.YValue;
                    // The points were made from non-null doubles, so the NaN fallback applies only
                    // to a missing value.
                    var delta = yValue.GetValueOrDefault(double.NaN);
                    resFreqCollection.Add(new ScatterDataPoint { XValue = resonanceFrequency, YValue = delta + 0.3 });
                    resFreqCollection.Add(new ScatterDataPoint { XValue = resonanceFrequency - 20, YValue = delta + 0.4 });
                    resFreqCollection2.Add(new ScatterDataPoint { XValue = resonanceFrequency, YValue = delta + 0.3 });
                    resFreqCollection2.Add(new ScatterDataPoint
                    {
                        XValue = resonanceFrequency + 20,
                        YValue = delta + 0.4
                    });

                    resFreqChartLine.DataPointCollection = resFreqCollection;
                    resFreqChartLine2.DataPointCollection = resFreqCollection2;
                    break;
                }
            }

            var yAxisResonanceFrequencyChartLine2 = new TympanometryChartLine
            { LineStroke = ResonanceFrequencyBrush, LineStrokeThickness = 1.5, LineDashArray = null };
            var yAxisResonanceFrequencyChartLine3 = new TympanometryChartLine
            { LineStroke = ResonanceFrequencyBrush, LineStrokeThickness = 1.5, LineDashArray = null };
            var deltaPhaseResFreqCollection = new ObservableCollection<ScatterDataPoint>();
            var resFreqPhaseResFreqCollection2 = new ObservableCollection<ScatterDataPoint>();

            // Same V marker for the phase chart, scaled to phase degrees: a phase delta of 15
            // gives segments from (f, 17) to (f - 20, 18) and (f + 20, 18).
            foreach (var dataPoint in deltaPhaseChartLine.DataPointCollection ?? Enumerable.Empty<ScatterDataPoint>())
            {
                if (dataPoint.XValue.Equals(Convert.ToDouble(resonanceFrequency)))
                {
                    var yValue = dataPoint.YValue;
                    var deltaPhase = yValue.GetValueOrDefault(double.NaN);

                    deltaPhaseResFreqCollection.Add(new ScatterDataPoint { XValue = resonanceFrequency, YValue = deltaPhase + 2 });
                    deltaPhaseResFreqCollection.Add(new ScatterDataPoint { XValue = resonanceFrequency - 20, YValue = deltaPhase + 3 });

                    resFreqPhaseResFreqCollection2.Add(new ScatterDataPoint { XValue = resonanceFrequency, YValue = deltaPhase + 2 });
                    resFreqPhaseResFreqCollection2.Add(new ScatterDataPoint { XValue = resonanceFrequency + 20, YValue = deltaPhase + 3 });

                    yAxisResonanceFrequencyChartLine2.DataPointCollection = deltaPhaseResFreqCollection;
                    yAxisResonanceFrequencyChartLine3.DataPointCollection = resFreqPhaseResFreqCollection2;
                    break;
                }
            }

            // Five lines in admittance mode (delta, resonance vertical line, zero baseline, two
            // marker segments); four in phase mode (phase delta, resonance vertical line, two
            // marker segments). The shared zero baseline is only drawn in admittance mode.
            if (isDeltaAdmittanceChart)
            {
                ChartLines.Add(deltaAdmittanceChartLine);
                ChartLines.Add(chartZeroLine);
                ChartLines.Add(chartZeroLine2);
                ChartLines.Add(resFreqChartLine);
                ChartLines.Add(resFreqChartLine2);
            }
            else
            {
                ChartLines.Add(deltaPhaseChartLine);
                ChartLines.Add(zeroLine);
                ChartLines.Add(yAxisResonanceFrequencyChartLine2);
                ChartLines.Add(yAxisResonanceFrequencyChartLine3);
            }
        }

        /// <summary>
        /// Resolves a property name from a lambda, so the static name fields below follow the
        /// property when it is renamed.
        /// </summary>
        public static string GetPropertyName(Expression<Func<MultiHzDeltaChartViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Adds a transparent series with zero thickness. Its points stay part of ChartLines until
        /// the next UpdateData clears it.
        /// </summary>
        public void AddBlankSeries(List<XyPair> seriesPoints)
        {
            var blankSeries = new ObservableCollection<ScatterDataPoint>();
            foreach (var xyPair in seriesPoints)
            {
                blankSeries.Add(new ScatterDataPoint { XValue = xyPair.X, YValue = xyPair.Y });
            }

            ChartLines.Add(new TympanometryChartLine { DataPointCollection = blankSeries, LineStroke = System.Windows.Media.Brushes.Transparent, LineStrokeThickness = 0 });
        }

        /// <summary>
        /// Only one configuration holder is non-null, depending on the constructor used, so both
        /// are unsubscribed and disposed through null checks. ChartLines is still read here, so its
        /// property must not be disposed in a way that makes it null.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (configurationHolder?.Principal != null)
            {
                configurationHolder.Principal.PropertyChanged -= PrincipalOnPropertyChanged;
            }

            if (configurationHolder2?.Principal != null)
            {
                configurationHolder2.Principal.PropertyChanged -= PrincipalOnPropertyChanged2;
            }

            propertyFactory.Dispose();
            configurationHolder?.Dispose();
            configurationHolder2?.Dispose();
            ChartLines.Clear();
        }
        #endregion

        /// <summary>
        /// Set only by the TympanometryGraphConfiguration constructor.
        /// </summary>
        private readonly PrincipalHolder<TympanometryGraphConfiguration> configurationHolder;
        /// <summary>
        /// Set only by the MultiHzDeltaGraphConfiguration constructor.
        /// </summary>
        private readonly PrincipalHolder<MultiHzDeltaGraphConfiguration> configurationHolder2;

        #region DummyTriggerProperty and properties

        /// <summary>
        /// Public name used when UpdateData raises the final change notification.
        /// </summary>
        public static readonly string DummyTriggerPropertyName = GetPropertyName(x => x.DummyTrigger);
        private Property<bool> dummyTriggerProperty;
        #endregion

        #region earProperty and properties

        public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);
        /// <summary>
        /// Shared by both constructors and both change handlers; it is the only source for Ear and
        /// for the choice of line colour.
        /// </summary>
        private readonly Property<Ear> earProperty;
        #endregion

        #region XAxisRangeProperty and properties

        private static readonly string XAxisRangePropertyName = GetPropertyName(x => x.XAxisRange);
        private Property<DoubleRange> xAxisRangeProperty;
        #endregion

        #region XAxisFirstTickProperty and properties

        private static readonly string XAxisFirstTickPropertyName = GetPropertyName(x => x.XAxisFirstTick);
        private Property<decimal> xAxisFirstTickProperty;
        #endregion

        #region xAxisTickIntervalProperty

        private static readonly string XAxisTickIntervalPropertyName = GetPropertyName(x => x.XAxisTickInterval);
        private Property<double> xAxisTickIntervalProperty;

        #endregion

        #region YAxisRangeProperty and properties

        private static readonly string YAxisRangePropertyName = GetPropertyName(x => x.YAxisRange);
        private Property<DoubleRange> yAxisRangeProperty;

        #endregion

        #region YAxisLabelProperty and properties

        private static readonly string YAxisLabelPropertyName = GetPropertyName(x => x.YAxisLabel);
        private Property<string> yAxisLabelProperty;

        #endregion

        #region XAxisLabelProperty and properties

        private static readonly string XAxisLabelPropertyName = GetPropertyName(x => x.XAxisLabel);
        private Property<string> xAxisLabelProperty;

        #endregion

        #region YAxisFirstTickProperty and properties

        private static readonly string YAxisFirstTickPropertyName = GetPropertyName(x => x.YAxisFirstTick);
        private Property<decimal> yAxisFirstTickProperty;

        #endregion

        #region yAxisTickIntervalProperty

        private static readonly string YAxisTickIntervalPropertyName = GetPropertyName(x => x.YAxisTickInterval);
        private Property<double> yAxisTickIntervalProperty;

        #endregion

        #region yAxisMinorTickCountProperty

        private static readonly string YAxisMinorTickCountPropertyName = GetPropertyName(x => x.YAxisMinorTickCount);
        private Property<double> yAxisMinorTickCountProperty;

        #endregion

        /// <summary>
        /// The key under which the ChartLines collection property is created.
        /// </summary>
        private static readonly string TympanometryChartLinesPropertyName =
            GetPropertyName(x => x.ChartLines);

        /// <summary>
        /// Only its first entry is read, as a source for the y tick interval; UpdateData empties it
        /// before every rebuild.
        /// </summary>
        private readonly List<IDiagnosticTympanometryMultiHz<DiagnosticLine>> tympanometryList;


        private readonly PropertyFactory<MultiHzDeltaChartViewModel> propertyFactory;
        private Property<ObservableCollection<TympanometryChartLine>> tympanometryChartLines;
        /// <summary>
        /// Set by UpdateData; null until the first call, which UpdateLines treats as an empty
        /// chart.
        /// </summary>
        private MultiHzTympanometry multiHzTympanometry;
    }
}
