/*
 * Builds the Telerik chart series and annotations for a pure-tone audiogram of one or both ears,
 * and exposes them through ChartCartesianSeries and ChartAnnotations for a view to bind. The
 * constructor does all the work in order. It resets the collections and adds three point-less
 * series that carry the visible frequency and hearing-level axes, with grid-line and label
 * annotations. Then, when the session holds pure-tone data and a SoundAudiometry test, it adds
 * scatter series for the symbols and one two-point line series per connecting segment. The
 * audiogram format maps to a private FreqRange, which selects the frequency filter, the line span,
 * and the axis ranges and grid sizes used to turn data positions into chart values. Selected data
 * goes to a secondary layer with a lower Z-index, and the lines of any test with a selected point
 * are drawn gray.
 */
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using Ixtador.Audiogram.Converters;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Converters;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Source.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Source.Graphing;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;
using NLog;
using EvnoVik;
using EvnoVik.Queries;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.ChartView;
using Colors = System.Windows.Media.Colors;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;
using EarSide = EvnoVik.EarSide;
using Ixtador.Audiogram.Helpers;
using Ixtador.Audiogram.Models;

namespace ValbeLia.IxtadorSuiteCore.Graphing.Audiometry
{
    /// <summary>
    /// Each instance is built for one view model and ear, and its collections are filled once in
    /// the constructor. The static labelStyle and the template-key overrides on
    /// AudiogramPointTemplateSelectorHelper are shared by all instances and are rewritten by every
    /// construction.
    /// </summary>
    public class AudiogramChartSeriesBuilder
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These two keys are written into the override properties of
        /// AudiogramPointTemplateSelectorHelper by every constructor call.
        /// </summary>
        public const string DefaultAudiogramPointTemplateKey = "Suite_DefaultAudiogramPointTemplateKey";
        public const string ContentPresenterAudiogramPointTemplateKey = "Suite_ContentPresenterAudiogramPointTemplateKey";

        /// <summary>
        /// The bounds are the first and last entries of the sorted standard and high frequency
        /// lists, cast through double to int, so a fractional frequency is truncated. They drive
        /// both the point filter and the line span limits.
        /// </summary>
        private static readonly int HighestFrequencyFull = (int)(double)FrequencyUtil.SortedHighFrequencies.Last();
        private static readonly int HighestFrequencyStandard = (int)(double)FrequencyUtil.SortedLowFrequencies.Last();
        private static readonly int LowestFrequencyHigh = (int)(double)FrequencyUtil.SortedHighFrequencies.First();
        private static readonly int LowestFrequencyStandard = (int)(double)FrequencyUtil.SortedLowFrequencies.First();
        /// <summary>
        /// These cached ranges are picked by GetXAxisRange and GetYAxisRange for data-to-chart
        /// conversion, keyed by FreqRange. The constructor separately asks AudiogramChartAxisRanges
        /// for ranges by audiogram format to set the collapsed series axes.
        /// </summary>
        private static readonly DoubleRange YAxisStandardRange = AudiogramChartAxisRanges.AudiogramYAxisStandardRange;
        private static readonly DoubleRange YAxisHighRange = AudiogramChartAxisRanges.AudiogramYAxisHighRange;
        private static readonly DoubleRange XAxisLowRange = AudiogramChartAxisRanges.AudiogramXAxisStandardRange;
        private static readonly DoubleRange XAxisHighRange = AudiogramChartAxisRanges.AudiogramXAxisHighRange;
        private static readonly DoubleRange XAxisFullRange = AudiogramChartAxisRanges.AudiogramXAxisFullRange;
        /// <summary>
        /// A shared style with no setters, assigned as MajorTickStyle on both frequency axes.
        /// </summary>
        private static readonly Style EmptyStyle = new Style();

        /// <summary>
        /// Static, so it is shared across instances; Initialize replaces it with a style that sets
        /// font size 10 and black text.
        /// </summary>
        private static Style labelStyle;

        /// <summary>
        /// The protected setters let Initialize swap in new, empty collections on each
        /// construction.
        /// </summary>
        public ObservableCollection<ScatterPointSeries> ChartCartesianSeries { get; protected set; }
        public ObservableCollection<CartesianChartAnnotation> ChartAnnotations { get; protected set; }

        public AudiogramChartSeriesBuilder(StandardAudiogramViewModel viewModel, Ear ear)
        {
            try
            {
                //- initialize tone symbols & masked tone symbols for drawing the points in DataTemplate
                AudiogramPointTemplateSelectorHelper.OverrideDefaultAudiogramPointTemplateKey = AudiogramChartSeriesBuilder.DefaultAudiogramPointTemplateKey;
                AudiogramPointTemplateSelectorHelper.OverrideContentPresenterAudiogramPointTemplateKey = AudiogramChartSeriesBuilder.ContentPresenterAudiogramPointTemplateKey;

                // Initialize must come first, because SetChartAxes adds to both collections and
                // GetTopAxisSeries adds a setter to labelStyle, and all three are created there.
                Initialize();
                SetChartAxes(viewModel);

                // A missing principal, audiometry data or session makes pureToneData null and
                // triggers the early return below; the axis series added above stay in place.
                var audSession = viewModel.SessionHolder.Principal?.SpiritIIAudData?.DeviceAudSession;
                var pureToneData = audSession?.AudData?.PureToneData;

                // In both early exits the chart keeps its axes and gets a dummy series, but no
                // tone points or lines are built.
                if (pureToneData == null)
                {
                    // Missing PureTone data at root
                    AddHiddenSeriesToChart();
                    return;
                }

                if (viewModel.SessionHolder.Principal?.FindTest<SoundAudiometry>() == null)
                {
                    // Missing SoundAudiometry
                    AddHiddenSeriesToChart();
                    return;
                }

                var suiteDataProvider = viewModel.DataProvider as ISuiteDataProvider;
                // audSession cannot be null here, since pureToneData was read through it and
                // checked; AudSettings itself is read without a check.
                var allowMaskedUnmaskedCohabit = audSession.AudSettings.AllowMaskedUnmaskedCohabit;
                // The queries that make the points read the session's symbol set from SymbolImages.
                new SymbolSet().UpdateSymbolSet(audSession);
                // Each flag is on when either the suite configuration or the report configuration
                // enables it.
                var areGraphsFullyConnected = AreGraphsFullyConnected(viewModel, suiteDataProvider);
                var areBoneSymbolsConnected = AreBoneSymbolsConnected(viewModel, suiteDataProvider);
                // Only hearing-level tests get lines; the points come from GetAudTonePointRecords,
                // which does not apply this HL filter.
                var pureToneAudiograms = pureToneData.PureToneTest.Where(x => x.TestType == AudTestType.HL).ToList();
                var earSide = ear.ToShelbyEarSide();
                var audiogramFormat = viewModel.AudiogramFormat;
                // When both ears are shown, the points are requested as overlaid positions
                // (isOverlaidGraph in BuildChartSeriesPoints).
                var isBothEars = Equals(ear, Ear.Both);
                // Any format other than HighFrequency or FullFrequency stays on the standard
                // range.
                var freqRange = FreqRange.Standard;

                if (Equals(audiogramFormat, AudiogramFormat.HighFrequency))
                {
                    freqRange = FreqRange.High;
                }
                else if (Equals(audiogramFormat, AudiogramFormat.FullFrequency))
                {
                    freqRange = FreqRange.Full;
                }

                // These format-based ranges only set the collapsed axes of the point and line
                // series; GetAudiogramSeriesPoint converts values using its own FreqRange-based
                // ranges.
                var yAxisRange = AudiogramChartAxisRanges.YAxisRange(audiogramFormat);
                var xAxisRange = AudiogramChartAxisRanges.XAxisRange(audiogramFormat);

                //--------
                //-Build chart series points
                //--------
                var audTonePointRecords = GetAudTonePointRecords(pureToneData, earSide);
                // Points for the whole ear selection are added once, before any lines, so the
                // point series precede the line series in the collection.
                BuildChartSeriesPoints(freqRange, audTonePointRecords, ChartCartesianSeries, xAxisRange, yAxisRange, isBothEars);

                //--------
                //-Build chart series line
                //--------
                foreach (var pureToneAudiogram in pureToneAudiograms)
                {
                    // The flag is written onto the model entity, and the cohabit rule is processed
                    // for the same test, before the lines are computed from it.
                    pureToneAudiogram.IsLineFullyConnected = areGraphsFullyConnected;
                    QueryComponent.ProcessChangeMaskedUnmaskedCohabitRule(pureToneAudiogram, allowMaskedUnmaskedCohabit);
                    BuildChartSeriesLines(freqRange, earSide, pureToneAudiogram, allowMaskedUnmaskedCohabit, areBoneSymbolsConnected, ChartCartesianSeries, xAxisRange, yAxisRange);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the caller gets a builder whose
                // collections may be only partly filled.
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Copies the values onto a chart point and derives the data template name from the symbol
        /// template name, using the same helper whose override keys the constructor sets.
        /// </summary>
        public static AudiometryScatterPoint GetAudiometryScatterPoint(AudiogramSeriesPoint point)
        {
            return new AudiometryScatterPoint
            {
                XValue = point.XValue,
                YValue = point.YValue,
                SymbolTemplateName = point.SymbolTemplateName,
                SymbolAdditionTemplateName = point.SymbolAdditionTemplateName,
                DataTemplateName = AudiogramPointTemplateSelectorHelper.GetDataTemplateName(point.SymbolTemplateName),
                IsSecondary = point.IsSecondary
            };
        }

        /// <summary>
        /// Adds a named series holding one point at X 100, Y 50 with zero point size, so the
        /// collection gets a series with a data point. No axes are assigned to this series.
        /// </summary>
        public static void AddHiddenSeries(ICollection<ScatterPointSeries> chartSeries)
        {
            var chartDataSeriesDummy = new ScatterPointSeries
            {
                Name = "DummySeries",
                PointSize = new Size(0, 0),
            };

            chartDataSeriesDummy.DataPoints.Add(new AudiometryScatterPoint
            {
                XValue = 100,
                YValue = 50,
                DataTemplateName = "AudiometrySymbolDataTemplate"
            });

            chartSeries.Add(chartDataSeriesDummy);
        }

        /// <summary>
        /// Both ears are always queried. For Both, the right-ear records come first, followed by
        /// the left; for a single ear, the list from the query is returned directly.
        /// </summary>
        public static List<AudTonePointRecord> GetAudTonePointRecords(PureToneData pureToneData, EarSide earSide)
        {
            var rightEarData = pureToneData.GetAudTonePointRdsAllTestForCharting(EarSide.Right);
            var leftEarData = pureToneData.GetAudTonePointRdsAllTestForCharting(EarSide.Left);
            if (earSide == EarSide.Both)
                return rightEarData.Concat(leftEarData).ToList();

            return earSide == EarSide.Right ? rightEarData : leftEarData;
        }

        /// <summary>
        /// Selects the frequency filter, the line span, the axis ranges and the grid size. Full
        /// differs from High in starting at the standard lowest frequency and in remapping X values
        /// through LogicalToDisplayGridLines.
        /// </summary>
        private enum FreqRange { Standard, High, Full }

        /// <summary>
        /// Creating new collections discards anything a previous build left behind, and the static
        /// label style is rebuilt from scratch.
        /// </summary>
        private void Initialize()
        {
            ChartCartesianSeries = new ObservableCollection<ScatterPointSeries>();
            ChartAnnotations = new ObservableCollection<CartesianChartAnnotation>();

            labelStyle = new Style();
            labelStyle.Setters.Add(new Setter { Property = TextBlock.FontSizeProperty, Value = 10.0 });
            labelStyle.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = Brushes.Black });
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as (suite provider present and its
        /// flag set) or the report flag. With no suite provider, the report configuration alone
        /// decides, and reaching it needs viewModel.DataProvider to be non-null.
        /// </summary>
        private static bool AreGraphsFullyConnected(StandardAudiogramViewModel viewModel, ISuiteDataProvider suiteDataProvider)
        {
            return suiteDataProvider != null && suiteDataProvider.Config.AudiometryConfiguration.AreGraphsFullyConnected ||
                   viewModel.DataProvider.ReportDataProvider.ReportConfiguration.AreGraphsFullyConnected;
        }

        /// <summary>
        /// Same precedence and fallback as AreGraphsFullyConnected, reading the bone-symbol
        /// connection flags instead.
        /// </summary>
        private static bool AreBoneSymbolsConnected(StandardAudiogramViewModel viewModel, ISuiteDataProvider suiteDataProvider)
        {
            return suiteDataProvider != null && suiteDataProvider.Config.AudiometryConfiguration.UseBoneSymbolConnection ||
                   viewModel.DataProvider.ReportDataProvider.ReportConfiguration.UseBoneSymbolConnection;
        }

        /// <summary>
        /// Consults only the suite configuration and returns true only when a suite provider exists
        /// and its masked display option equals Replace; there is no report fallback. The
        /// constructor reads the cohabit setting from the session's AudSettings instead.
        /// </summary>
        private static bool AllowMaskedUnmaskedCohabit(StandardAudiogramViewModel viewModel, ISuiteDataProvider suiteDataProvider)
        {
            return suiteDataProvider != null &&
                   suiteDataProvider.Config.AudiometryConfiguration.MaskedDisplay.Equals(MaskedDisplayOptions.Replace);
        }

        #region Add Audiogram Points

        /// <summary>
        /// Shortcut that adds the dummy series to this builder's own collection.
        /// </summary>
        void AddHiddenSeriesToChart()
        {
            AddHiddenSeries(this.ChartCartesianSeries);
        }

        /// <summary>
        /// Adds all audiogram points to the chart.
        /// </summary>
        /// <param name="audTonePointRecords">Audiogram points to add.</param>
        /// <param name="xAxisRange">The X axis Range.</param>
        /// <param name="yAxisRange">The Y axis Range.</param>
        /// <param name="isOverlaidGraph"> Determine if the graph is overlaid.</param>
        private static void BuildChartSeriesPoints(FreqRange freqRange, List<AudTonePointRecord> audTonePointRecords, ICollection<ScatterPointSeries> chartSeries, DoubleRange xAxisRange, DoubleRange yAxisRange, bool isOverlaidGraph)
        {
            // For Full, the unfiltered record list passes through unchanged.
            var audiogramPoints = GetAudiogramPointsInRange(audTonePointRecords, freqRange);

            // With no points in range, the dummy series takes the place of both point series.
            if (!audiogramPoints.Any())
            {
                AddHiddenSeries(chartSeries);
                return;
            }

            // The point series get their own collapsed axes with the format's ranges, and the Y
            // axis is inverted like the visible hearing-level axis.
            var chartAxisX = new LogarithmicAxis { Minimum = xAxisRange.Minimum, Maximum = xAxisRange.Maximum, Visibility = Visibility.Collapsed };
            var chartAxisY = new LinearAxis { Minimum = yAxisRange.Minimum, Maximum = yAxisRange.Maximum, IsInverse = true, Visibility = Visibility.Collapsed };

            var audiogramSeriesPoints = new ObservableCollection<AudiogramSeriesPoint>(audiogramPoints.Select(x =>
            {
                // Each record becomes a data position (overlaid when both ears are shown) plus its
                // symbol names. IsSelected is passed as isSecondary, so selected records land in
                // the secondary series.
                var dp = x.GetDataPositionsFromAPoint(isOverlaidGraph);
                var symbolTemplateName = AudiogramSymbolHelper.GetSymbolTemplateName(x);
                var symbolAdditionTemplateName = AudiogramSymbolHelper.GetSymbolAdditionTemplateName(x);
                
                return GetAudiogramSeriesPoint(dp, freqRange, x.IsSelected, symbolTemplateName, symbolAdditionTemplateName);
            }));

            var primarySeriesPoints = audiogramSeriesPoints.Where(p => !p.IsSecondary).ToList();
            var secondarySeriesPoints = audiogramSeriesPoints.Where(p => p.IsSecondary).ToList();

            // Primary points sit 20 above the secondary ones, so unselected symbols draw over
            // selected ones where they overlap.
            int zIndexPrimarySeriesOffset = 20;

            ScatterPointSeries secondaryChartSeriesPoint = new ScatterPointSeries
            {
                PointTemplateSelector = new ScatterPointTemplateSelector(),
                HorizontalAxis = chartAxisX,
                VerticalAxis = chartAxisY,
                ZIndex = AudiogramChartSeriesZOrders.AudiogramPoints
            };

            ScatterPointSeries primaryChartSeriesPoint = new ScatterPointSeries
            {
                PointTemplateSelector = new ScatterPointTemplateSelector(),
                HorizontalAxis = chartAxisX,
                VerticalAxis = chartAxisY,
                ZIndex = AudiogramChartSeriesZOrders.AudiogramPoints + zIndexPrimarySeriesOffset
            };

            foreach (var point in primarySeriesPoints)
            {
                var scatterPoint = GetAudiometryScatterPoint(point);
                primaryChartSeriesPoint.DataPoints.Add(scatterPoint);
            }

            foreach (var point in secondarySeriesPoints)
            {
                var scatterPoint = GetAudiometryScatterPoint(point);
                secondaryChartSeriesPoint.DataPoints.Add(scatterPoint);
            }

            // Both series are always added, primary first, even when one of them holds no points.
            chartSeries.Add(primaryChartSeriesPoint);
            chartSeries.Add(secondaryChartSeriesPoint);
        }

        /// <summary>
        /// Builds all the chart series lines and points.
        /// </summary>
        /// <param name="earSide">The ear side.</param>
        /// <param name="pureToneTest">PureToneTest entity.</param>
        /// <param name="allowMaskedUnmaskedCohabit">if set to <c>true</c> [allow masked unmasked cohabit].</param>
        /// <param name="xAxisRange">The X axis Range.</param>
        /// <param name="yAxisRange">The Y axis Range.</param>
        private static void BuildChartSeriesLines(FreqRange freqRange, EarSide earSide, PureToneDataPureToneTest pureToneTest, bool allowMaskedUnmaskedCohabit, bool areBoneSymbolsConnected, ICollection<ScatterPointSeries> chartSeries, DoubleRange xAxisRange, DoubleRange yAxisRange)
        {
            // For Full, the span runs from the standard lowest frequency to the high highest; High
            // starts at the high list's lowest, and Standard ends at the standard list's highest.
            int lowestFrequency = GetLowestFrequency(freqRange);
            int highestFrequency = GetHighestFrequency(freqRange);
            var linePositions = AudiogramLineHelper.GetLinePositions(earSide, pureToneTest, lowestFrequency, highestFrequency, allowMaskedUnmaskedCohabit);

            // When bone symbols are not to be connected, lines flagged as bone-conduction or
            // forehead bone-conduction are dropped.
            if (!areBoneSymbolsConnected && linePositions != null && linePositions.Any())
            {
                linePositions = linePositions.Where(l => !l.IsBCOrBCForheadLine).ToList();
            }

            // A single selected point in the test makes all of that test's lines secondary: gray
            // and on the lower Z-index.
            var isSecondary = pureToneTest.AudTonePoint.Any(x => x.IsSelected);
            var lineSeries = GetBrokenLines(linePositions, xAxisRange, yAxisRange, freqRange, isSecondary);
            foreach (var series in lineSeries)
            {
                chartSeries.Add(series);
            }
        }

        #endregion

        /// <summary>
        /// High and Full share the top bound; only Standard stops at the last frequency of the
        /// standard list.
        /// </summary>
        private static int GetHighestFrequency(FreqRange frequencyRange)
        {
            switch (frequencyRange)
            {
                case FreqRange.Full:
                case FreqRange.High:
                    return HighestFrequencyFull;
                default:
                    return HighestFrequencyStandard;
            }
        }

        /// <summary>
        /// Only High starts higher; Full and Standard both begin at the first frequency of the
        /// standard list.
        /// </summary>
        private static int GetLowestFrequency(FreqRange frequencyRange)
        {
            switch (frequencyRange)
            {
                case FreqRange.High:
                    return LowestFrequencyHigh;
                default:
                    return LowestFrequencyStandard;
            }
        }

        /// <summary>
        /// Each line position becomes its own two-point line series rather than joining a polyline,
        /// so segments can differ in brush, dash and layer, and separate segments are never joined.
        /// </summary>
        private static List<ScatterLineSeries> GetBrokenLines(IEnumerable<LinePosition> linePositions, DoubleRange xAxisRange, DoubleRange yAxisRange, FreqRange frequencyRange, bool isSecondary)
        {
            var chartAxisX = new LogarithmicAxis { Minimum = xAxisRange.Minimum, Maximum = xAxisRange.Maximum, Visibility = Visibility.Collapsed };
            var chartAxisY = new LinearAxis { Minimum = yAxisRange.Minimum, Maximum = yAxisRange.Maximum, IsInverse = true, Visibility = Visibility.Collapsed };

            var chartLineSeries = new List<ScatterLineSeries>();

            foreach (var linePosition in linePositions)
            {
                // If the DashedConnectingLineArray resource is missing or is not a
                // DoubleCollection, this yields null and the segment is drawn solid.
                DoubleCollection dashedLine = linePosition.Dashed ? Application.Current.TryFindResource("DashedConnectingLineArray") as DoubleCollection : null;
                var brush = AudiogramLineHelper.GetBrush(linePosition);
                
                // Gray replaces the helper's brush for every segment of a secondary test.
                if(isSecondary)
                {
                    brush = new SolidColorBrush(Colors.Gray);
                }

                // This uses the same offset of 20 as the point series, so primary lines share the
                // primary points' layer and secondary lines the secondary points' layer.
                int zIndexOffset = isSecondary ? 0 : 20;

                var chartLineSeriesItem = new ScatterLineSeries
                {
                    Stroke = brush,
                    StrokeThickness = 1,
                    HorizontalAxis = chartAxisX,
                    VerticalAxis = chartAxisY,
                    DashArray = dashedLine,
                    ZIndex = AudiogramChartSeriesZOrders.AudiogramPoints + zIndexOffset
                };

                var audiogramseriesPointFirst = GetAudiogramSeriesPoint(linePosition.StartingPoint, frequencyRange, isSecondary);
                var audiogramseriesPointSecond = GetAudiogramSeriesPoint(linePosition.EndingPoint, frequencyRange, isSecondary);

                // Each end is adjusted with the other end as reference, using the original pair in
                // both calls: the start is computed against the end, and the end against the
                // start. This is done in render space by GetCloserPoint and then converted back to
                // chart values.
                var closerStartPoint = GetCloserPoint(frequencyRange, audiogramseriesPointFirst, audiogramseriesPointSecond);
                var closerEndPoint = GetCloserPoint(frequencyRange, audiogramseriesPointSecond, audiogramseriesPointFirst);

                var scatterPoint1 = GetAudiometryScatterPoint(closerStartPoint);
                var scatterPoint2 = GetAudiometryScatterPoint(closerEndPoint);

                chartLineSeriesItem.DataPoints.Add(scatterPoint1);
                chartLineSeriesItem.DataPoints.Add(scatterPoint2);

                chartLineSeries.Add(chartLineSeriesItem);
            }

            return chartLineSeries;
        }

        /// <summary>
        /// Symbol points pass their template names, while line endpoints leave them null. For Full,
        /// the X value is mapped through LogicalToDisplayGridLines, so a Full data position's X
        /// must be a key in that table; other ranges use X unchanged.
        /// </summary>
        private static AudiogramSeriesPoint GetAudiogramSeriesPoint(DataPosition dataPosition, FreqRange frequencyRange, bool isSecondary, string symbolTemplateName = null, string symbolAdditionTemplateName = null)
        {
            var yAxisRange = GetYAxisRange(frequencyRange);
            var xAxisRange = GetXAxisRange(frequencyRange);
            var audiogramGridThreshold = GetAudiogramGridHeight(frequencyRange);
            var audiogramGridWidth = GetAudiogramGridWidth(frequencyRange);

            // The mapping lambda reads the captured dataPosition, not its own parameter.
            AudiogramSeriesPoint audiogramPoint = AudiogramCurvePointTranslation.GetAudiogramSeriesPoint(dataPosition, yAxisRange, xAxisRange, audiogramGridThreshold, audiogramGridWidth, symbolTemplateName, symbolAdditionTemplateName, dp => frequencyRange == FreqRange.Full ? AudiogramFullChartXValues.LogicalToDisplayGridLines[dataPosition.X] : dataPosition.X);

            audiogramPoint.IsSecondary = isSecondary;

            return audiogramPoint;
        }

        /// <summary>
        /// Both widths are reduced by the same 40, and High uses the standard width; only Full
        /// takes the full width. The default branch cannot be reached with the three enum values.
        /// </summary>
        private static double GetAudiogramGridWidth(FreqRange frequencyRange)
        {
            const double halfGridWidth = 40;

            switch (frequencyRange)
            {
                case FreqRange.Standard:
                case FreqRange.High:
                    return StandardFullHzGridWidthConverter.StandardWidth - halfGridWidth;
                case FreqRange.Full:
                    return StandardFullHzGridWidthConverter.FullWidth - halfGridWidth;
                default:
                    return StandardFullHzGridWidthConverter.StandardWidth - halfGridWidth;
            }
        }

        /// <summary>
        /// Standard uses the smaller height, and High and Full the larger one.
        /// GetAudiogramSeriesPoint and GetCloserPoint both read it, so their conversions share the
        /// same grid size.
        /// </summary>
        private static double GetAudiogramGridHeight(FreqRange frequencyRange)
        {
            if (frequencyRange == FreqRange.Standard)
            {
                return 320;
            }

            return 460;
        }

        /// <summary>
        /// Standard falls through to the default (low) range.
        /// </summary>
        private static DoubleRange GetXAxisRange(FreqRange frequencyRange)
        {
            switch (frequencyRange)
            {
                case FreqRange.Full:
                    return XAxisFullRange;
                case FreqRange.High:
                    return XAxisHighRange;
                default:
                    return XAxisLowRange;
            }
        }

        /// <summary>
        /// High and Full share the extended Y range.
        /// </summary>
        private static DoubleRange GetYAxisRange(FreqRange frequencyRange)
        {
            switch (frequencyRange)
            {
                case FreqRange.Standard:
                    return YAxisStandardRange;
                default:
                    return YAxisHighRange;
            }
        }

        /// <summary>
        /// Converts both points to render coordinates on the same grid and asks the translation
        /// helper for the closer point relative to the destination. It then converts that point
        /// back to chart values with the same ranges and grid sizes.
        /// </summary>
        private static AudiogramSeriesPoint GetCloserPoint(FreqRange frequencyRange, AudiogramSeriesPoint sourcePoint, AudiogramSeriesPoint destinationPoint)
        {
            var yAxisRange = GetYAxisRange(frequencyRange);
            var xAxisRange = GetXAxisRange(frequencyRange);

            var audiogramGridHeight = GetAudiogramGridHeight(frequencyRange);
            var audiogramGridWidth = GetAudiogramGridWidth(frequencyRange);

            var renderPointSource = AudiogramCurvePointTranslation.GetRenderPoint(sourcePoint, yAxisRange, xAxisRange, audiogramGridHeight, audiogramGridWidth);
            var renderPointDestination = AudiogramCurvePointTranslation.GetRenderPoint(destinationPoint, yAxisRange, xAxisRange, audiogramGridHeight, audiogramGridWidth);

            var closerPoint = AudiogramCurvePointTranslation.GetCloserPoint(renderPointSource, renderPointDestination);
            return AudiogramCurvePointTranslation.GetRealPoint(closerPoint, yAxisRange, xAxisRange, audiogramGridHeight, audiogramGridWidth);
        }

        /// <summary>
        /// Both bounds are inclusive: High keeps records at or above the high list's lowest
        /// frequency, and Standard keeps those at or below the standard list's highest. Full
        /// returns the same list instance, unfiltered.
        /// </summary>
        private static List<AudTonePointRecord> GetAudiogramPointsInRange(List<AudTonePointRecord> allAudiogramPoints, FreqRange freqRange)
        {
            switch (freqRange)
            {
                case FreqRange.High:
                    return allAudiogramPoints.Where(x => x.StimulusFrequency >= LowestFrequencyHigh).ToList();
                case FreqRange.Standard:
                    return allAudiogramPoints.Where(x => x.StimulusFrequency <= HighestFrequencyStandard).ToList();
                default:
                    return allAudiogramPoints;
            }
        }

        /// <summary>
        /// Builds the visible axes and then three data-less series that place them, with all grid
        /// lines and labels added as annotations. As the location properties show, leftAxis is the
        /// base-2 logarithmic frequency axis at the top, and bottomAxis is the inverted linear
        /// hearing-level axis on the left.
        /// </summary>
        private void SetChartAxes(StandardAudiogramViewModel viewModel)
        {
            // The transparent foreground hides the axes' built-in labels; the visible labels are
            // the custom annotations added below.
            var greyLabelStyle = new Style();
            greyLabelStyle.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = Brushes.Transparent });

            var axisRange = AudiogramChartAxisRanges.XAxisRange(viewModel.AudiogramFormat);
            // Same High/Full versus Standard choice as GetYAxisRange.
            var yAxisRange = Equals(viewModel.AudiogramFormat, AudiogramFormat.HighFrequency) || Equals(viewModel.AudiogramFormat, AudiogramFormat.FullFrequency) ? YAxisHighRange : YAxisStandardRange;

            var leftAxis = new LogarithmicAxis
            {
                VerticalLocation = Telerik.Charting.AxisVerticalLocation.Top,
                LogarithmBase = 2,
                Minimum = axisRange.Minimum,
                Maximum = axisRange.Maximum,
                MajorTickOffset = 1,
                LastLabelVisibility = Telerik.Charting.AxisLastLabelVisibility.Hidden,
                MajorTickStyle = EmptyStyle,
                LabelStyle = greyLabelStyle,
                Background = Brushes.Transparent,
                Style = Application.Current.TryFindResource("LogChartSolidAxis") as Style
            };

            var bottomAxis = new LinearAxis
            {
                Visibility = Visibility.Visible,
                Margin = new Thickness(0),
                HorizontalLocation = Telerik.Charting.AxisHorizontalLocation.Left,
                Minimum = yAxisRange.Minimum,
                Maximum = yAxisRange.Maximum,
                MajorStep = 5.0,
                LabelInterval = 2,
                LabelStyle = greyLabelStyle,
                MajorTickStyle = EmptyStyle,
                IsInverse = true,
                Background = Brushes.Transparent,
                Title = Properties.Resources.HearingLevelDbHlPhrase,
                TitleTemplate = Application.Current.TryFindResource("AudiogramLeftAxisTitleTemplate") as DataTemplate,
                Style = Application.Current.TryFindResource("LogChartSolidAxis") as Style
            };

            //--------
            //-Get all series and add to chart
            this.ChartCartesianSeries.Add(GetLeftAxisSeries(this.ChartAnnotations, bottomAxis, leftAxis));
            // Each series carries only one axis; the other axis passed in is used only to position
            // annotations.
            this.ChartCartesianSeries.Add(GetTopAxisSeries(this.ChartAnnotations, leftAxis, bottomAxis, viewModel));
            this.ChartCartesianSeries.Add(GetBottomAxisSeries(this.ChartAnnotations, bottomAxis, viewModel));
        }

        private static ScatterPointSeries GetTopAxisSeries(ICollection<CartesianChartAnnotation> annotations, CartesianAxis horizontalAxis, NumericalAxis verticalAxis, StandardAudiogramViewModel viewModel)
        {
            // This adds to the static style created in Initialize, and it runs once per
            // construction, so each build has one margin setter.
            labelStyle.Setters.Add(new Setter { Property = FrameworkElement.MarginProperty, Value = new Thickness(0, 5, 0, -2) });

            var horizontalTicks = viewModel.PrimaryTicks;
            var audiogramFormat = viewModel.AudiogramFormat;

            foreach (var xTick in horizontalTicks)
            {
                // For FullFrequency, the tick is a logical index mapped to its display position,
                // while the label still shows the tick value itself.
                double xValue = (double)xTick;
                double horizontalAxisValues = Equals(audiogramFormat, AudiogramFormat.FullFrequency)
                    ? AudiogramFullChartXValues.LogicalToDisplayGridLines[(int)xValue]
                    : xValue;

                CartesianGridLineAnnotation annotation = new CartesianGridLineAnnotation
                {
                    Axis = horizontalAxis,
                    Value = horizontalAxisValues,
                    ZIndex = AudiogramChartSeriesZOrders.GridLines,
                    Style = Application.Current.TryFindResource("GridLineAnnotationSolidStyle") as Style,
                    Opacity = AudiogramChartSeriesOpacities.Gridlines
                };
                annotations.Add(annotation);

                // The label sits at the level axis minimum, which is the top edge because that
                // axis is inverted; for example, 500 shows as 500 and 2000 as 2K.
                CartesianCustomAnnotation customAnnotation = new CartesianCustomAnnotation
                {
                    ClipToPlotArea = false,
                    HorizontalAxis = horizontalAxis,
                    VerticalAxis = verticalAxis,
                    HorizontalValue = horizontalAxisValues,
                    VerticalValue = verticalAxis.Minimum,
                    Content = xValue < 1000
                        ? xValue.ToString(CultureInfo.InvariantCulture)
                        : $"{xValue / 1000.0}K", // for 8500 -> "8.5K"
                    ContentTemplate = Application.Current.TryFindResource("AudiogramTopAxisLabelTemplate") as DataTemplate,
                };

                annotations.Add(customAnnotation);
            }

            // The series has no points; it only brings the top frequency axis into the chart.
            return new ScatterPointSeries
            {
                HorizontalAxis = horizontalAxis,
            };
        }

        private static ScatterPointSeries GetBottomAxisSeries(ICollection<CartesianChartAnnotation> annotations, NumericalAxis verticalAxis, StandardAudiogramViewModel viewModel)
        {
            var greyLabelStyle = new Style();
            greyLabelStyle.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = Brushes.Transparent });

            var axisRange = AudiogramChartAxisRanges.XAxisRange(viewModel.AudiogramFormat);
            // A second frequency axis at the bottom with the same range, styled as hidden. The
            // dashed grid lines and labels of the secondary ticks are positioned against it.
            var topAxis = new LogarithmicAxis
            {
                VerticalLocation = Telerik.Charting.AxisVerticalLocation.Bottom,
                LogarithmBase = 2,
                Minimum = axisRange.Minimum,
                Maximum = axisRange.Maximum,
                LabelStyle = greyLabelStyle,
                MajorTickStyle = EmptyStyle,
                Style = Application.Current.TryFindResource("LogChartHiddenAxis") as Style,
            };

            var audiogramFormat = viewModel.AudiogramFormat;
            // Only HighFrequency shifts the frequency title 40 to the left.
            bool isFrequencyExtended = Equals(audiogramFormat, AudiogramFormat.HighFrequency);

            var verticalticks = viewModel.SecondaryTicks;
            CartesianCustomAnnotation textAnnotation;

            foreach (var xTick in verticalticks)
            {
                double horizontalAxisValues;
                double xValue = (double)xTick;

                horizontalAxisValues = Equals(audiogramFormat, AudiogramFormat.FullFrequency) ? AudiogramFullChartXValues.LogicalToDisplayGridLines[(int)xValue] : xValue;
                CartesianGridLineAnnotation annotation = new CartesianGridLineAnnotation
                {
                    Axis = topAxis,
                    Value = horizontalAxisValues,
                    ZIndex = AudiogramChartSeriesZOrders.GridLines,
                    Style = Application.Current.TryFindResource("GridLineAnnotationDashedStyle") as Style,
                    Opacity = AudiogramChartSeriesOpacities.Gridlines
                };

                annotations.Add(annotation);

                // Maximum is the bottom edge of the inverted level axis, so these labels run along
                // the bottom of the plot.
                textAnnotation = new CartesianCustomAnnotation
                {
                    ClipToPlotArea = false,
                    HorizontalAxis = topAxis,
                    VerticalAxis = verticalAxis,
                    HorizontalValue = horizontalAxisValues,
                    VerticalValue = verticalAxis.Maximum,
                    Content = xValue < 1000
                        ? xValue.ToString(CultureInfo.InvariantCulture)
                        : $"{xValue / 1000.0}K",
                    ContentTemplate = Application.Current.TryFindResource("AudiogramBottomAxisLabelTemplate") as DataTemplate
                };

                annotations.Add(textAnnotation);
            }

            // The frequency title reuses the variable and sits at the low end of the frequency
            // range, on the bottom edge.
            textAnnotation = new CartesianCustomAnnotation
            {
                ClipToPlotArea = false,
                HorizontalAxis = topAxis,
                VerticalAxis = verticalAxis,
                HorizontalValue = axisRange.Minimum,
                VerticalValue = verticalAxis.Maximum,
                Content = Properties.Resources.FrequencyPhrase,
                Margin = isFrequencyExtended ? new Thickness(-40, 4, 0, 0) : new Thickness(0, 4, 0, 0),
                ContentTemplate = Application.Current.TryFindResource("AudiogramFrequencyLabelTemplate") as DataTemplate
            };

            annotations.Add(textAnnotation);

            return new ScatterPointSeries
            {
                HorizontalAxis = topAxis,
            };
        }

        private static ScatterPointSeries GetLeftAxisSeries(ICollection<CartesianChartAnnotation> annotations, NumericalAxis verticalAxis, NumericalAxis horizontalAxis)
        {
            var greyLabelStyle = new Style();
            greyLabelStyle.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = Brushes.Transparent });

            var chartCartesianSeries = new ScatterPointSeries
            {
                VerticalAxis = verticalAxis,
            };

            // Dashed grid lines go every 10 from Minimum + 10 up to, but not including, Maximum,
            // so neither edge gets one. For example, a range of -10 to 120 gives lines at 0, 10, …
            // 110.
            for (double j = verticalAxis.Minimum + 10; j < verticalAxis.Maximum; j += 10)
            {
                var annotation = new CartesianGridLineAnnotation
                {
                    Axis = verticalAxis,
                    Value = j,
                    ZIndex = AudiogramChartSeriesZOrders.GridLines,
                    Style = Application.Current.TryFindResource("GridLineAnnotationDashedStyle") as Style,
                    Opacity = AudiogramChartSeriesOpacities.Gridlines
                };
                annotations.Add(annotation);

                // Each level label sits at the frequency axis minimum (the left end) at its grid
                // line's value, with invariant-culture text.
                var k = new CartesianCustomAnnotation
                {
                    ClipToPlotArea = false,
                    HorizontalAxis = horizontalAxis,
                    VerticalAxis = verticalAxis,
                    HorizontalValue = horizontalAxis.Minimum,
                    VerticalValue = j,
                    Content = j.ToString(CultureInfo.InvariantCulture),
                    ContentTemplate = Application.Current.TryFindResource("AudiogramLeftAxisLabelTemplate") as DataTemplate,
                };

                annotations.Add(k);
            }

            // The series carries only the vertical hearing-level axis and holds no points.
            return chartCartesianSeries;
        }
    }
}
