/*
 * Builds the LiveCharts content for a screening tympanometry chart: curve series for one or both
 * ears, optional normative overlays, white cover strokes and a gray frame, plus axis labels,
 * ranges and steps. The constructor subscribes to configuration changes, so a new probe tone or
 * normative-curve toggle redraws the chart. Callers push tests in through either UpdateData
 * overload, which fills tympanometryList and calls UpdateChart. UpdateChart rebuilds everything in
 * a fixed order: axes first, then normative overlays and curves (which read the Y range), then a
 * data-driven Y range correction, then the border. Curve building and the cover strokes share the
 * static endpoint fields, and allDataPoints is a scratch buffer used only while the series are
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Source.Interfaces;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.UILib.ChartViewModels;
using ValbeLia.IxtadorSuiteCore.Views.LineEditor.Interfaces;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening
{
    /// <summary>
    /// Chart view model for one screening graph. The axis, series and formatter properties it
    /// assigns come from ChartInfoViewModel, and every public entry point ends in UpdateChart.
    /// </summary>
    public class ScreeningGraphViewModel : ChartInfoViewModel
    {
        /// <summary>
        /// Always null. Comparing a test's OriginatingDevice with it matches tests that carry no
        /// device value, and each device check below lists it beside TympStar and Norrinix.
        /// </summary>
        private static readonly TympanometerTypes Noah = null;
        /// <summary>
        /// Both brushes are looked up once, from the running WPF application's resources, when the
        /// type is first used. The "as" cast leaves a brush null when the resource is not a Brush.
        /// </summary>
        private static readonly Brush RightEarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
        private static readonly Brush LeftEarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
        private readonly PrincipalHolder<ScreeningConfiguration> configurationHolder;
        private readonly PrincipalHolder<Option> normativeCurveHolder;
        /// <summary>
        /// Current test. It drives the axis labels, steps, X range and single-ear Y range. It can
        /// be set when the list is empty, and it can differ from the list's other entries.
        /// </summary>
        private ScreeningTympanometry screeningTympanometry;
        /// <summary>
        /// Tests whose curves are drawn. Dispose casts every entry to ScreeningTympanometry, so
        /// only that type may be stored here.
        /// </summary>
        private readonly List<IScreeningTympanometry<DiagnosticLine>> tympanometryList;
        private const double StandardXAxisStep = 100;
        private const double StandardYAxisStep = 0.5;
        /// <summary>
        /// Amount the cover strokes start below each curve endpoint, so the white stroke does not
        /// reach the endpoint itself.
        /// </summary>
        private const double ArtifactOffset = 0.0038;
        /// <summary>
        /// Pressure span in daPa for Normal range tests. The Wide range below extends only the
        /// negative side, from -400 to -600.
        /// </summary>
        private readonly ScaleRange StandardXAxisRange = new ScaleRange(-400, 200);
        private readonly ScaleRange WideXAxisRange = new ScaleRange(-600, 200);
        private static readonly PressureRange DefaultPressureRange = PressureRange.Normal;
        /// <summary>
        /// Static, so these are shared by every instance. GetConfiguredTympanometryChartLine
        /// overwrites them with the last-built line's end points, and AddCoveredChartLines reads
        /// them straight after.
        /// </summary>
        private static ObservablePoint lowestFrequencyPoint = new ObservablePoint();
        private static ObservablePoint highestFrequencyPoint = new ObservablePoint();
        /// <summary>
        /// Scratch copies of the plotted points for the current rebuild. They are filled while
        /// lines are added, read once to widen the Y range, then disposed and cleared.
        /// </summary>
        private ObservableCollection<XyPair> allDataPoints;

        public ScreeningGraphViewModel(ScreeningConfiguration screeningConfiguration, IDataProvider dataProvider)
        {
            tympanometryList = new List<IScreeningTympanometry<DiagnosticLine>>();

            // A ProbeTone change must refresh the labels and steps as well as the curves, so that
            // handler reruns UpdateChart and then raises change notifications for the series and
            // every axis property.
            configurationHolder = new PrincipalHolder<ScreeningConfiguration>(screeningConfiguration);
            configurationHolder.Add(p => p.ScreeningGraphOptions.NormativeCurve.IsSelected, 
                (c, d) =>
                {
                    RaisePropertyChangedEvent(nameof(DisplayNormativeCurve));
                });
            
            configurationHolder.Add(p => p.ProbeTone, 
                (c, d) =>
                {
                    // PROBE TONE ALSO CONTROLS YAXIS LABEL, STEP AND RANGE
                    UpdateChart();
                    RaisePropertyChangedEvent(nameof(SeriesCollection));
                    RaisePropertyChangedEvent(nameof(YAxisLabel));
                    RaisePropertyChangedEvent(nameof(YAxisRange));
                    RaisePropertyChangedEvent(nameof(YAxisStep));
                    RaisePropertyChangedEvent(nameof(XAxisLabel));
                    RaisePropertyChangedEvent(nameof(XAxisRange));
                    RaisePropertyChangedEvent(nameof(XAxisStep));
                });

            // Watches the Option instance that exists at construction. Toggling it redraws the
            // chart, and the configuration holder's handler above raises DisplayNormativeCurve for
            // the same toggle.
            normativeCurveHolder = new PrincipalHolder<Option>(configurationHolder.Principal.ScreeningGraphOptions.NormativeCurve);
            normativeCurveHolder.Add(p => p.IsSelected,
                (c, d) =>
                {
                    // NORMATIVE CURVE UPDATE ALSO TRIGGERS Y AXIS VALUES
                    UpdateChart();
                });

            // Picks the session test whose ear equals the configured layout and whose probe tone
            // matches. It is null when there is no session or no match. The list stays empty, so
            // no curve is drawn until UpdateData is called.
            screeningTympanometry = dataProvider.Session?.FindTest<ScreeningTympanometry>(t => Equals(t.Ear, 
                screeningConfiguration.Layout) && Equals(t.ProbeTone, screeningConfiguration.ProbeTone));

            UpdateSeriesForReports = true;

            allDataPoints = new ObservableCollection<XyPair>();
        }

        public bool DisplayNormativeCurve => configurationHolder.Principal.ScreeningGraphOptions.NormativeCurve.IsSelected;

        public ProbeTone ProbeTone => configurationHolder.Principal.ProbeTone;

        /// <summary>
        /// Replaces the plotted set with this single test. Passing null clears the chart to axes,
        /// overlays and border only.
        /// </summary>
        public void UpdateData(ScreeningTympanometry test)
        {
            screeningTympanometry = test;
            tympanometryList.Clear();

            if (screeningTympanometry != null)
            {
                tympanometryList.Add(screeningTympanometry);
            }

            UpdateChart();
        }

        /// <summary>
        /// With an empty list, screeningTympanometry keeps its previous value and only the curves
        /// are cleared. Otherwise the first entry, cast to ScreeningTympanometry, becomes the
        /// current test; null entries are skipped for plotting.
        /// </summary>
        public void UpdateData(List<IScreeningTympanometry<DiagnosticLine>> screeningTympanometries)
        {
            tympanometryList.Clear();

            if (screeningTympanometries.Any())
            {
                screeningTympanometry = screeningTympanometries.FirstOrDefault() as ScreeningTympanometry;
                tympanometryList.AddRange(screeningTympanometries.Where(t => t != null));
            }

            UpdateChart();
        }

        /// <summary>
        /// The order matters. The axes are set first because AddNormativeCurves and
        /// AddCoveredChartLines read YAxisRange. The border is added last, so it uses the range
        /// after UpdateSeriesCollection has widened it for the data. A new SeriesCollection is
        /// created each time, so nothing from the last draw is kept.
        /// </summary>
        public void UpdateChart()
        {
            SeriesCollection = new SeriesCollection();

            UpdateXAxis();
            UpdateYAxis();

            if (DisplayNormativeCurve)
            {
                AddNormativeData();
            }

            UpdateSeriesCollection();

            AddChartBorder();
        }

        private void UpdateXAxis()
        {
            XAxisLabel = Unit.DaPa.ToString();

            // The X range depends on the current test's pressure range. The X step depends on its
            // tick interval.
            UpdateXAxisRange();

            UpdateXAxisStep();
        }

        private void UpdateYAxis()
        {
            UpdateYAxisLabel();

            UpdateYAxisRange();

            UpdateYAxisStep();

            // One decimal place, so a tick at 1 reads "1.0" and a tick at 0.5 reads "0.5".
            YLabelFormatter = value => value.ToString(@"F1");
        }

        private void UpdateSeriesCollection()
        {
            // Disposes any points left in the buffer before adding new ones, so each rebuild
            // starts from an empty buffer.
            if (allDataPoints?.Count > 0)
            {
                foreach (var xyPair in allDataPoints)
                {
                    xyPair.Dispose();
                }
                allDataPoints.Clear();
            }
                
            // Each test adds its own curve series and cover strokes, and appends its points to
            // allDataPoints.
            foreach (var test in tympanometryList)
            {
                AddChartLines(test);
            }

            // The range from UpdateYAxis is widened with every plotted point. The buffer is then
            // emptied, because it is needed only for that one calculation.
            if (allDataPoints != null && allDataPoints.Count > 0)
            {
                // ADDED TO CHANGE THE RANGE OF THE AXIS IF THE DATA FALLS OUTSIDE THE DEFAULT AXIS RANGE.
                AdjustYAxisRangeValue(allDataPoints.ToList());
                foreach (var xyPair in allDataPoints)
                {
                    xyPair.Dispose();
                }
                allDataPoints.Clear();
            }
        }

        /// <summary>
        /// Builds every series for one test. On the pressure-offset path, each point's X is shifted
        /// by a device, pressure-rate and sweep-direction offset. On the other path, the Y values
        /// are shifted so that one chosen end sits at zero. Each curve is followed by two cover
        /// strokes, which depend on the endpoint fields that curve's build just set.
        /// </summary>
        private void AddChartLines(IScreeningTympanometry<DiagnosticLine> test)
        {
            // TympStar, Norrinix and tests with no originating device use the pressure-offset path.
            // Every other device, TympStarPro included, uses the baseline-corrected admittance
            // path.
            if (test.OriginatingDevice.EqualsOneOf(TympanometerTypes.TympStar, TympanometerTypes.Norrinix, Noah))
            {
                foreach (var diagnosticLine in test.Lines)
                {
                    // Tests with no originating device take a different path when the baseline
                    // setting has been changed since recording.
                    if (Equals(test.OriginatingDevice,Noah))
                    {
                        // Baseline unchanged: the stored points are plotted as they are, apart
                        // from the pressure offset.
                        if (Equals(test.BaselineStatus,test.OrigBaselineStatus))
                        {
                            SeriesCollection.Add(GetLegacyTympanometryChartLines(diagnosticLine, test));
                            foreach (var ap in diagnosticLine.XyPairs)
                            {
                                var aX = ap.X;
                                var aY = ap.Y;
                                var xyPair = new XyPair(aX, aY);
                                if (allDataPoints == null)
                                {
                                    allDataPoints = new ObservableCollection<XyPair>();
                                }
                                allDataPoints.Add(xyPair);
                            }
                        }
                        else
                        {
                            // Baseline changed: the points are copied so the Y values can be
                            // shifted without touching the test's own data.
                            var copiedList = new ObservableCollection<XyPair>();
                            foreach (var op in diagnosticLine.XyPairs.ToList())
                            {
                                var oX = op.X;
                                var oY = op.Y;
                                var xyPair = new XyPair(oX, oY);
                                copiedList.Add(xyPair);
                            }

                            var normalizationOffset = 0.0;
                            // With the baseline turned on, the first point's Y is subtracted from
                            // all points. For example, Y values 0.3, 0.9, 0.35 become 0, 0.6,
                            // 0.05. With the baseline off, the offset stays 0 and the values are
                            // unchanged.
                            if (Equals(test.BaselineStatus, OnOff.On) && copiedList.Count > 0)
                            {
                                normalizationOffset = copiedList.First().Y;
                            }
                            foreach (var xyPair in copiedList)
                            {
                                xyPair.Y -= normalizationOffset;
                            }
                            
                            var tympPressureOffset = Util.GetTympPressureOffset(test.OriginatingDevice,
                                diagnosticLine.PressureRate, diagnosticLine.SweepDirection);

                            var pointsWithOffset = copiedList.Select(
                                point => new ObservablePoint(point.X + tympPressureOffset, point.Y)).ToList();

                            SeriesCollection.Add(GetConfiguredTympanometryChartLine(pointsWithOffset, test.Ear));

                            // The buffer gets the shifted Y values, so the Y range fits what is
                            // drawn. The copies are disposed afterwards because only the new
                            // XyPairs added here outlive this block.
                            foreach (var ap in copiedList)
                            {
                                var aX = ap.X;
                                var aY = ap.Y;
                                var xyPair = new XyPair(aX, aY);
                                if (allDataPoints == null)
                                {
                                    allDataPoints = new ObservableCollection<XyPair>();
                                }
                                allDataPoints.Add(xyPair);
                            }
                            foreach (var xyPair in copiedList)
                            {
                                xyPair.Dispose();
                            }
                            copiedList.Clear();
                        }
                    }
                    else
                    {
                        // TympStar and Norrinix tests are plotted from their stored points with
                        // only the pressure offset applied.
                        SeriesCollection.Add(GetLegacyTympanometryChartLines(diagnosticLine, test));
                        foreach (var ap in diagnosticLine.XyPairs)
                        {
                            var aX = ap.X;
                            var aY = ap.Y;
                            var xyPair = new XyPair(aX, aY);
                            if (allDataPoints == null)
                            {
                                allDataPoints = new ObservableCollection<XyPair>();
                            }
                            allDataPoints.Add(xyPair);
                        }
                    }
                    // Must come straight after the curve is added, because it reads the endpoint
                    // fields that curve's build just set.
                    AddCoveredChartLines();
                }
            }
            else
            {
                // Taken from the current test, not from the test being drawn. With no current test
                // it defaults to On.
                var baselineStatus = screeningTympanometry?.BaselineStatus ?? OnOff.On;

                foreach (var diagnosticLine in test.Lines)
                {
                    // Copy used only to decide which end of the line is the zero reference. The
                    // plotted values come from diagnosticLine.XyPairs.
                    var copiedList = new ObservableCollection<XyPair>();
                    foreach (var xyPair in diagnosticLine.XyPairs)
                    {
                        var aX = xyPair.X;
                        var aY = xyPair.Y;
                        var xyValue = new XyPair(aX, aY);
                        copiedList.Add(xyValue);
                    }

                    // Falls back to the PositiveTail configuration and this chart's configured
                    // probe tone when there is no current test.
                    var isOffsetCalculateFromFirstPoint = ImmittanceCalculator.IsC1CalculateFromFirstPoint(copiedList,
                        screeningTympanometry?.BaselineConfiguration ?? BaselineConfiguration.PositiveTail,screeningTympanometry?.ProbeTone ?? ProbeTone);

                    var lineChartAdmittance = GetConfiguredLineAdmittance(diagnosticLine.XyPairs.ToList(), AdmittanceStatus.Y, 
                        baselineStatus, test.Ear, isOffsetCalculateFromFirstPoint);
                    if (lineChartAdmittance != null)
                    {
                        SeriesCollection.Add(lineChartAdmittance);
                        AddCoveredChartLines();
                        // Copies the points this series holds into allDataPoints, so the Y range
                        // adjustment uses the offset values. allDataPoints is never set to null
                        // after construction, so no null check is needed here.
                        foreach (var point in lineChartAdmittance.ChartPoints.ToList())
                        {
                            var pX = point.X;
                            var pY = point.Y;
                            var newPair = new XyPair(pX, pY);
                            allDataPoints.Add(newPair);
                        }
                        foreach (var xyPair in copiedList)
                        {
                            xyPair.Dispose();
                        }
                        copiedList.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// The caller must pass at least one point, because the first point seeds min and max. The
        /// result always covers both the default probe-tone scale and all the data. It snaps to a
        /// TympStar scale when FindTympStarAxisScale returns one, and uses the raw bounds
        /// otherwise.
        /// </summary>
        private void AdjustYAxisRangeValue(List<XyPair> dataPoints)
        {
            var defaultScale = GetDefaultScaleForProbeTone();

            var min = dataPoints.ToList()[0].Y;
            var max = dataPoints.ToList()[0].Y;

            foreach (var point in dataPoints)
            {
                if (point.Y < min)
                {
                    min = point.Y;
                }

                if (point.Y > max)
                {
                    max = point.Y;
                }
            }
            var minimum = Math.Min(defaultScale.Minimum, min);
            var maximum = Math.Max(defaultScale.Maximum, max);

            var displayScale = YAxisScale.FindTympStarAxisScale(minimum, maximum);
            if (displayScale != null)
            {
                YAxisRange = new ScaleRange(displayScale.MinimumValue, displayScale.MaximumValue);
            }
            else
            {
                YAxisRange = new ScaleRange(minimum, maximum);
            }
        }

        /// <summary>
        /// Pressure-offset path: only X changes, by the value Util.GetTympPressureOffset returns
        /// for the test's device and the line's rate and direction. Y is passed through unchanged.
        /// </summary>
        private static LineSeries GetLegacyTympanometryChartLines(IDiagnosticLine diagnosticLine, ITympanometry test)
        {
            var tympManufacturer = test.OriginatingDevice;
            var ear = test.Ear;

            var tympPressureOffset = Util.GetTympPressureOffset(tympManufacturer,
                diagnosticLine.PressureRate, diagnosticLine.SweepDirection);

            var pointsWithOffset = diagnosticLine.XyPairs.Select(
                    point => new ObservablePoint(point.X + tympPressureOffset, point.Y))
                .ToList();

            return GetConfiguredTympanometryChartLine(pointsWithOffset, ear);
        }

        /// <summary>
        /// Returns null for an empty line or for any admittance status other than Y. Callers skip a
        /// null result.
        /// </summary>
        private static LineSeries GetConfiguredLineAdmittance(IReadOnlyCollection<XyPair> xyPairs,
            AdmittanceStatus admittanceStatus, OnOff baselineStatus, Ear ear, bool isOffsetCalculateFromFirstPoint)
        {
            if (!xyPairs.Any()) return null;

            if (!Equals(admittanceStatus, AdmittanceStatus.Y)) return null;
            
            // The zero reference is the first point, or the last point when the offset is not
            // taken from the first point.
            var firstPoint = xyPairs.First();
            if (!isOffsetCalculateFromFirstPoint)
            {
                firstPoint = xyPairs.Last();
            }

            // With the baseline on, the reference point's absolute Y is subtracted from every
            // point. For example, a reference at 0.4 and a peak at 1.1 plot as 0 and 0.7. With the
            // baseline off, the points are drawn as they are.
            var offset = Equals(baselineStatus, OnOff.On) ? Math.Abs(firstPoint.Y) : 0.0;
            return GetConfiguredTympanometryChartLine(xyPairs.Select(point => new ObservablePoint(point.X, point.Y - offset)), ear);
        }

        private static LineSeries GetConfiguredTympanometryChartLine(
            IEnumerable<ObservablePoint> linePoints, Ear ear)
        {
            // The last point is stored as lowestFrequencyPoint and the first as
            // highestFrequencyPoint. The linePoints sequence is materialised once, because First
            // and Last are both taken and the list is added to the series.
            var list = linePoints.ToList();
            lowestFrequencyPoint = list.Last();
            highestFrequencyPoint = list.First();

            // Any ear other than Left, including Both, gets the right-ear brush.
            var brush = Equals(ear, Ear.Left) ? LeftEarBrush : RightEarBrush;

            var lineSeries = new ChartValues<ObservablePoint>();
            lineSeries.AddRange(list);
            var lineChart = new LineSeries
            {
                Values = lineSeries,
                LineSmoothness = 1, //0.0, straight lines, 1.0, really smooth curves
                PointGeometry = DefaultGeometries.None,
                Stroke = brush,
                StrokeThickness = 1,
                Fill = Brushes.Transparent,
            };
            Panel.SetZIndex(lineChart, Convert.ToInt16(ChartZLevels.Default));

            return lineChart;
        }

        /// <summary>
        /// Adds two vertical white strokes, one at each end of the last-built curve. Each runs from
        /// just under the endpoint down to the current Y minimum, covering whatever is drawn below
        /// the curve's ends at those X values.
        /// </summary>
        private void AddCoveredChartLines()
        {
            var lowEndArtifact = new List<ObservablePoint>
            {
                new ObservablePoint(lowestFrequencyPoint.X, lowestFrequencyPoint.Y - ArtifactOffset), 
                new ObservablePoint(lowestFrequencyPoint.X, YAxisRange.Minimum)
            };
            SeriesCollection.Add(GetCoveredChartLine(lowEndArtifact));
            
            var highEndArtifact = new List<ObservablePoint>
            {
                new ObservablePoint(highestFrequencyPoint.X, highestFrequencyPoint.Y - ArtifactOffset), 
                new ObservablePoint(highestFrequencyPoint.X, YAxisRange.Minimum)
            };
            SeriesCollection.Add(GetCoveredChartLine(highEndArtifact));
        }

        /// <summary>
        /// Same shape as a curve, but straight, white and 3 units wide, so it paints over the lines
        /// beneath it.
        /// </summary>
        private static LineSeries GetCoveredChartLine(IEnumerable<ObservablePoint> linePoints)
        {
            var lineSeries = new ChartValues<ObservablePoint>();
            lineSeries.AddRange(linePoints);
            var lineChart = new LineSeries
            {
                Values = lineSeries,
                LineSmoothness = 0, //0.0, straight lines, 1.0, really smooth curves
                PointGeometry = DefaultGeometries.None,
                Stroke = Brushes.White,
                StrokeThickness = 3,
                Fill = Brushes.Transparent,
            };
            Panel.SetZIndex(lineChart, Convert.ToInt16(ChartZLevels.Default));
            return lineChart;
        }

        /// <summary>
        /// No test: 226 Hz uses the Ml unit label and every other tone uses Mmho. TympStarPro tests
        /// always show Mmho. TympStar, Norrinix and tests with no device follow the probe-tone
        /// rule. Any other device gets an empty label.
        /// </summary>
        private void UpdateYAxisLabel()
        {
            if (screeningTympanometry == null)
            {
                YAxisLabel = Equals(ProbeTone, ProbeTone.Hz226) ? Unit.Ml.Value : Unit.Mmho.Value;
            }
            else if (Equals(screeningTympanometry.OriginatingDevice, TympanometerTypes.TympStarPro))
            {
                YAxisLabel = Unit.Mmho.Value;
            }
            else if (Equals(screeningTympanometry.OriginatingDevice, TympanometerTypes.Norrinix) || Equals(screeningTympanometry.OriginatingDevice, TympanometerTypes.TympStar) || Equals(screeningTympanometry.OriginatingDevice, Noah))
            {
                YAxisLabel = Equals(ProbeTone, ProbeTone.Hz226) ? Unit.Ml.Value : Unit.Mmho.Value;
            }
            else
            {
                YAxisLabel = string.Empty;
            }
        }

        private void UpdateXAxisRange()
        {
            // Normal is passed to GetValue as the fallback pressure range.
            var pressureRange = screeningTympanometry.GetValue(t => t.PressureRange, DefaultPressureRange);
            if (Equals(pressureRange, PressureRange.Normal))
            {
                XAxisRange = StandardXAxisRange;
            }

            // A pressure range that is neither Normal nor Wide leaves XAxisRange as it was.
            if (Equals(pressureRange, PressureRange.Wide))
            {
                XAxisRange = WideXAxisRange;
            }
        }

        private void UpdateYAxisRange()
        {
            // A Both layout takes the union of the per-test ranges. Any other layout uses only the
            // current test's data.
            var calculatedYAxisRange = !Equals(configurationHolder.Principal.Layout.Key, Ear.Both.Key)
                ? CalculateYRangeValue()
                : CalculateYRangeValueBothEars();
            var previousYAxisRange = YAxisRange;

            // A new ScaleRange is built from the calculated values, so both the calculated range
            // and the range it replaces can be disposed safely on the next two lines.
            YAxisRange = new ScaleRange(calculatedYAxisRange.Minimum, calculatedYAxisRange.Maximum);

            calculatedYAxisRange?.Dispose();
            previousYAxisRange?.Dispose();
        }

        /// <summary>
        /// Returns the probe tone's default scale when no tests are plotted. Otherwise the
        /// data-based range from the current test only is merged with the default and snapped to a
        /// TympStar scale when one is found.
        /// </summary>
        private ScaleRange CalculateYRangeValue()
        {
            var defaultScale = GetDefaultScaleForProbeTone();

            if (tympanometryList == null)
            {
                return defaultScale;
            }

            if (tympanometryList == null || !tympanometryList.Any()) return defaultScale;

            var yAxisRange = CalculateYRangeBasedOnData(screeningTympanometry);

            var minimum = Math.Min(defaultScale.Minimum, yAxisRange.Minimum);
            var maximum = Math.Max(defaultScale.Maximum, yAxisRange.Maximum);
            var displayScale = YAxisScale.FindTympStarAxisScale(minimum, maximum);
            if (displayScale != null)
            {
                return new ScaleRange(displayScale.MinimumValue, displayScale.MaximumValue);
            }

            return new ScaleRange(minimum, maximum);
        }

        /// <summary>
        /// For each test, its data range is merged with the default scale and snapped to a TympStar
        /// scale where possible, then added to yAxisRangeList.
        /// </summary>
        private ScaleRange CalculateYRangeValueBothEars()
        {
            var defaultScale = GetDefaultScaleForProbeTone();

            if (tympanometryList == null)
            {
                return defaultScale;
            }

            if (tympanometryList == null || !tympanometryList.Any()) return defaultScale;

            var yAxisRangeList = new List<ScaleRange>();
            // Both bounds start at 0. They are replaced by a test's display scale whenever one is
            // found.
            double minimum = 0;
            double maximum = 0;
            foreach (var test in tympanometryList)
            {
                var screeningTymp = test as ScreeningTympanometry;
                var yAxisRange = CalculateYRangeBasedOnData(screeningTymp);

                var min = Math.Min(defaultScale.Minimum, yAxisRange.Minimum);
                var max = Math.Max(defaultScale.Maximum, yAxisRange.Maximum);
                var displayScale = YAxisScale.FindTympStarAxisScale(min, max);
                if (displayScale != null)
                {
                    minimum = displayScale.MinimumValue;
                    maximum = displayScale.MaximumValue;
                    yAxisRangeList.Add(new ScaleRange(displayScale.MinimumValue, displayScale.MaximumValue));
                }
                else
                {
                    yAxisRangeList.Add(new ScaleRange(min, max));
                }

                // Rescans every range collected so far. When a later test's display scale
                // overwrites minimum and maximum above, the earlier tests' extents are restored,
                // so the result spans all the tests.
                foreach (var scaleRange in yAxisRangeList)
                {
                    if (scaleRange.Minimum < minimum)
                    {
                        minimum = scaleRange.Minimum;
                    }

                    if (scaleRange.Maximum > maximum)
                    {
                        maximum = scaleRange.Maximum;
                    }
                }
            }

            return new ScaleRange(minimum, maximum);
        }

        /// <summary>
        /// Bounds the test's Y values to half-unit steps. Each bound moves a further 0.5 outward
        /// when it would otherwise fall inside the data or within 0.1 of it. The probe tone's
        /// default scale is returned unchanged when the test has no lines.
        /// </summary>
        private DoubleRange CalculateYRangeBasedOnData(ScreeningTympanometry screeningTymp)
        {
            var defaultScale = GetDefaultScaleForProbeTone();

            var range = new DoubleRange
            {
                Minimum = defaultScale.Minimum,
                Maximum = defaultScale.Maximum
            };

            if (!screeningTymp.Lines.Any()) return range;

            var allPoints = screeningTymp.Lines.SelectMany(l => l.XyPairs).ToList();
            var minValue = allPoints.Min(point => point.Y);
            // Rounds to the nearest 0.5. For example, a minValue of 0.3 gives round(0.6) = 1, so
            // minimum = 0.5, and the check below lowers it to 0. A minValue of 0.19 gives 0
            // directly.
            var minimum = Math.Round(minValue * 2, MidpointRounding.AwayFromZero) / 2;
            // If this is rounding up, then the point will not fit within the limits of the chart axis.
            // If this is rounding down, then the point will fit within the limits of the chart axis but may not appear to because it is at the edge of the Y axis.  The default
            // axis starts at 0.2ml, so there would be a point at 0.19ml. In this case, the axis value would be rounded down, and the point would show up but appear on the edge. 
            // So, we will round down in all instances except when the value rounds up, so it's within the data display range. 
            if (minimum > minValue)
            {
                minimum -= 0.5; // This will round down the values by 0.5 when the value after rounding up would be outside of the axis range
            }

            // Keeps a gap under the lowest point. For example, a minValue of 0.05 rounds to 0,
            // which is only 0.05 away, so the minimum becomes -0.5.
            if (Math.Abs(minValue - minimum) <= 0.1)
            {
                minimum -= 0.5;
            }

            var maxValue = allPoints.Max(point => point.Y);
            // For example, a maxValue of 1.3 gives round(2.6) = 3, so maximum = 1.5, which is 0.2
            // above the data and is kept. A maxValue of 1.45 also gives 1.5, but that is within
            // 0.1, so the maximum becomes 2.0.
            var maximum = Math.Round(maxValue * 2, MidpointRounding.AwayFromZero) / 2;
            if (maximum < maxValue)
            {
                maximum += 0.5; // This will round up the values by 0.5 when the value after rounding down would be outside of the axis range.
            }

            if (Math.Abs(maximum - maxValue) <= 0.1)
            {
                maximum += 0.5;
            }

            range.Minimum = minimum;
            range.Maximum = maximum;

            return range;
        }

        /// <summary>
        /// 678 Hz uses Scale2, 1000 Hz uses Scale3, and 226 Hz or any other tone uses Scale0. A new
        /// ScaleRange is built on each call, so callers may dispose the result.
        /// </summary>
        private ScaleRange GetDefaultScaleForProbeTone()
        {
            // Return a default range if needed
            var defaultScale = new ScaleRange(
                YAxisScale.Scale0.MinimumValue,
                YAxisScale.Scale0.MaximumValue);
            if (Equals(ProbeTone, ProbeTone.Hz678))
            {
                defaultScale = new ScaleRange(
                    YAxisScale.Scale2.MinimumValue,
                    YAxisScale.Scale2.MaximumValue);
            }
            else if (Equals(ProbeTone, ProbeTone.Hz1000))
            {
                defaultScale = new ScaleRange(
                    YAxisScale.Scale3.MinimumValue,
                    YAxisScale.Scale3.MaximumValue);
            }

            return defaultScale;
        }

        private void UpdateXAxisStep()
        {
            // The test's own tick interval is used only when it is a positive number. NaN, zero,
            // negative values or no test fall back to 100 daPa.
            if (screeningTympanometry != null && !double.IsNaN(screeningTympanometry.XAxisTickInterval) &&
                screeningTympanometry.XAxisTickInterval > 0)
            {
                XAxisStep = screeningTympanometry.XAxisTickInterval;
            }
            else
            {
                XAxisStep = StandardXAxisStep;
            }
        }

        private void UpdateYAxisStep()
        {
            // Same rule as the X step. The fallback is 0.5 on the Y axis.
            if (screeningTympanometry != null && !double.IsNaN(screeningTympanometry.YAxisTickInterval) &&
                screeningTympanometry.YAxisTickInterval > 0)
            {
                YAxisStep = screeningTympanometry.YAxisTickInterval;
            }
            else
            {
                YAxisStep = StandardYAxisStep;
            }
        }

        /// <summary>
        /// Closed gray rectangle tracing the current axis limits: five points, with the first
        /// repeated to close it. It is built from the final ranges because UpdateChart adds it
        /// last.
        /// </summary>
        private void AddChartBorder()
        {
            var borderLine = new List<ObservablePoint>
            {
                new ObservablePoint(XAxisRange.Minimum, YAxisRange.Minimum),
                new ObservablePoint(XAxisRange.Minimum, YAxisRange.Maximum),
                new ObservablePoint(XAxisRange.Maximum, YAxisRange.Maximum),
                new ObservablePoint(XAxisRange.Maximum, YAxisRange.Minimum),
                new ObservablePoint(XAxisRange.Minimum, YAxisRange.Minimum)
            };

            var lineSeries = new ChartValues<ObservablePoint>();
            lineSeries.AddRange(borderLine);
            var lineChart = new LineSeries
            {
                Values = lineSeries,
                LineSmoothness = 0, 
                PointGeometry = DefaultGeometries.None,
                Stroke = Brushes.Gray,
                StrokeThickness = 2,
                Fill = Brushes.Transparent
            };
            
            SeriesCollection.Add(lineChart);
        }

        /// <summary>
        /// Only 226 Hz and 1000 Hz have overlays. 678 Hz draws none.
        /// </summary>
        private void AddNormativeData()
        {
            if (Equals(ProbeTone, ProbeTone.Hz226))
            {
                AddNormativeBox();
            }

            if (Equals(ProbeTone, ProbeTone.Hz1000))
            {
                AddNormativeCurves();
            }
        }

        /// <summary>
        /// Fixed box from -150 to 100 daPa and from 0.2 to 1.4 on the Y axis. The right edge reuses
        /// StandardXAxisStep, so changing that constant also moves the box.
        /// </summary>
        private void AddNormativeBox()
        {
            var normativeLine = new List<ObservablePoint>
            {
                new ObservablePoint(-150, 0.2),
                new ObservablePoint(StandardXAxisStep, 0.2),
                new ObservablePoint(StandardXAxisStep, 1.4),
                new ObservablePoint(-150, 1.4),
                new ObservablePoint(-150, 0.2)
            };

            var lineSeries = new ChartValues<ObservablePoint>();
            lineSeries.AddRange(normativeLine);

            var lineChart = new LineSeries
            {
                Values = lineSeries,
                LineSmoothness = 0, //0.0, straight lines, 1.0, really smooth curves
                PointGeometry = DefaultGeometries.None,
                Stroke = Brushes.Gray,
                StrokeThickness = 1,
                Fill = Brushes.Transparent,
            };
            Panel.SetZIndex(lineChart, Convert.ToInt16(ChartZLevels.Default));
            SeriesCollection.Add(lineChart);

            // Added straight after the box, so the white stroke is drawn after it.
            CoverNormativeBoxArtifacts();
        }

        /// <summary>
        /// White stroke at -150 daPa from 0.1962 down to the current Y minimum. It starts just
        /// below the box's bottom-left corner at 0.2.
        /// </summary>
        private void CoverNormativeBoxArtifacts()
        {
            var lowEndArtifact = new List<ObservablePoint>
            {
                new ObservablePoint(-150, 0.1962), 
                new ObservablePoint(-150, YAxisRange.Minimum)
            };

            var lineSeries = new ChartValues<ObservablePoint>();
            lineSeries.AddRange(lowEndArtifact);
            var lineChart = new LineSeries
            {
                Values = lineSeries,
                LineSmoothness = 0, //0.0, straight lines, 1.0, really smooth curves
                PointGeometry = DefaultGeometries.None,
                Stroke = Brushes.White,
                StrokeThickness = 1.5,
                Fill = Brushes.Transparent,
            };
            Panel.SetZIndex(lineChart, Convert.ToInt16(ChartZLevels.Default));
            SeriesCollection.Add(lineChart);
        }

        private void AddNormativeCurves()
        {
            // Both curves run through (-400, 0) and meet the right edge at 200 daPa, peaking at X
            // = 0: at 0.6 for the upper list and at 4.3 for the lower list.
            var uppercurve = new List<ObservablePoint>
            {
                new ObservablePoint(-400, -0.0),
                new ObservablePoint(0, 0.6),
                new ObservablePoint(200, 0.5)
            };

            var lowercurve = new List<ObservablePoint>
            {
                new ObservablePoint(-400, -0.0),
                new ObservablePoint(0, 4.3),
                new ObservablePoint(200, 0.8)
            };

            var lineSeriesUpper = new ChartValues<ObservablePoint>();
            lineSeriesUpper.AddRange(uppercurve);
            var lineChartUpper = new LineSeries
            {
                Values = lineSeriesUpper,
                LineSmoothness = 0, //0.0, straight lines, 1.0, really smooth curves
                PointGeometry = DefaultGeometries.None,
                Stroke = Brushes.Gray,
                StrokeThickness = 1,
                Fill = Brushes.Transparent,
            };

            Panel.SetZIndex(lineChartUpper, Convert.ToInt16(ChartZLevels.Default));
            SeriesCollection.Add(lineChartUpper);

            var lineSeriesLower = new ChartValues<ObservablePoint>();
            lineSeriesLower.AddRange(lowercurve);

            var lineChartLower = new LineSeries
            {
                Values = lineSeriesLower,
                LineSmoothness = 0, //0.0, straight lines, 1.0, really smooth curves
                PointGeometry = DefaultGeometries.None,
                Stroke = Brushes.Gray,
                StrokeThickness = 1,
                Fill = Brushes.Transparent,
            };

            Panel.SetZIndex(lineChartLower, Convert.ToInt16(ChartZLevels.Default));
            SeriesCollection.Add(lineChartLower);

            // Dashed markers at -133 and 133 daPa span the whole Y axis. They are skipped when
            // YAxisRange is missing or either bound is NaN. They use the range set by UpdateYAxis,
            // before any widening for the data.
            if (YAxisRange != null && !double.IsNaN(YAxisRange.Minimum) && !double.IsNaN(YAxisRange.Maximum))
            {
                var leftLine = new List<ObservablePoint>
                {
                    new ObservablePoint(-133, YAxisRange.Minimum), 
                    new ObservablePoint(-133, YAxisRange.Maximum)
                };
                var rightLine = new List<ObservablePoint>
                {
                    new ObservablePoint(133, YAxisRange.Minimum), 
                    new ObservablePoint(133, YAxisRange.Maximum)
                };

                var lineSeriesLeft = new ChartValues<ObservablePoint>();
                lineSeriesLeft.AddRange(leftLine);
                var lineChartLeft = new LineSeries
                {
                    Values = lineSeriesLeft,
                    LineSmoothness = 0, //0.0, straight lines, 1.0, really smooth curves
                    PointGeometry = DefaultGeometries.None,
                    Stroke = Brushes.Gray,
                    StrokeThickness = 1,
                    Fill = Brushes.Transparent,
                    StrokeDashArray = new DoubleCollection {4, 2},
                };

                Panel.SetZIndex(lineChartLeft, Convert.ToInt16(ChartZLevels.Default));
                SeriesCollection.Add(lineChartLeft);

                var lineSeriesRight = new ChartValues<ObservablePoint>();
                lineSeriesRight.AddRange(rightLine);

                var lineChartRight = new LineSeries
                {
                    Values = lineSeriesRight,
                    LineSmoothness = 0, //0.0, straight lines, 1.0, really smooth curves
                    PointGeometry = DefaultGeometries.None,
                    Stroke = Brushes.Gray,
                    StrokeThickness = 1,
                    Fill = Brushes.Transparent,
                    StrokeDashArray = new DoubleCollection {4, 2},
                };

                Panel.SetZIndex(lineChartRight, Convert.ToInt16(ChartZLevels.Default));
                SeriesCollection.Add(lineChartRight);
            }
        }

        /// <summary>
        /// Detaches the configuration handlers, disposes both holders, then releases the series,
        /// buffered points, stored tests and X range objects before the base class cleans up.
        /// </summary>
        public override void Dispose()
        {
            // Detaches the three handlers attached in the constructor, using matching property
            // paths and handler bodies.
            configurationHolder.Remove(p => p.ScreeningGraphOptions.NormativeCurve.IsSelected, 
                (c, d) =>
                    {
                        RaisePropertyChangedEvent(nameof(DisplayNormativeCurve));
                    });
            
            configurationHolder.Remove(p => p.ProbeTone, 
                (c, d) =>
                    {
                        // PROBE TONE ALSO CONTROLS YAXIS LABEL, STEP AND RANGE
                        UpdateChart();
                        RaisePropertyChangedEvent(nameof(SeriesCollection));
                        RaisePropertyChangedEvent(nameof(YAxisLabel));
                        RaisePropertyChangedEvent(nameof(YAxisRange));
                        RaisePropertyChangedEvent(nameof(YAxisStep));
                        RaisePropertyChangedEvent(nameof(XAxisLabel));
                        RaisePropertyChangedEvent(nameof(XAxisRange));
                        RaisePropertyChangedEvent(nameof(XAxisStep));
                    });

            normativeCurveHolder.Remove(p => p.IsSelected,
                (c, d) =>
                    {
                        // NORMATIVE CURVE UPDATE ALSO TRIGGERS Y AXIS VALUES
                        UpdateChart();
                    });
            
            // Handler removal above must come first, because it still uses both holders.
            configurationHolder.Dispose();
            normativeCurveHolder.Dispose();
            SeriesCollection.Clear();
            if (allDataPoints != null && allDataPoints.Count > 0)
            {
                foreach (var xyPair in allDataPoints)
                {
                    xyPair.Dispose();
                }

                allDataPoints.Clear();
            }
            // Disposes the test objects themselves, not just the list, so these tests must not be
            // used by anything else after this view model is disposed.
            if (tympanometryList != null && tympanometryList.Count > 0)
            {
                foreach (var screeningTympanometry in tympanometryList)
                {
                    ((ScreeningTympanometry)screeningTympanometry).Dispose();
                }

                tympanometryList.Clear();
            }

            // These instance ranges may currently be referenced by XAxisRange, so they are
            // disposed only here, at the end of the view model's life.
            StandardXAxisRange?.Dispose();
            WideXAxisRange?.Dispose();

            base.Dispose();
        }
    }
}
