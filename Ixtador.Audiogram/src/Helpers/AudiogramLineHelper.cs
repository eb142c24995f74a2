using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Ixtador.Audiogram.Models;
using ShelbyConfigData;
using EvnoVik;
using EvnoVik.Queries;
using EvnoVik.TestData.Speech;
using ValbeLia.IxtadorSuiteCore.Source.Domain.Audiometry.ModelEntities;

namespace Ixtador.Audiogram.Helpers
{
    public static class AudiogramLineHelper
    {
        public const string NormCurveId = "NormCurve";

        #region ===== Line Positions =====

        /// <summary>
        /// Note: This method's main purpose is to properly check drawing masked vs. unmasked data points
        /// and determine how to align the lines on the same x-axis point. No actual lines are drawn until
        /// the chart component is created.
        /// </summary>
        /// <param name="test">The PureToneDataPureToneTest object containing data items to be processed</param>
        /// <param name="lowestFrequency">The lowest frequency to look at</param>
        /// <param name="highestFrequency">The highest frequency to look at</param>
        /// <param name="allowMaskedUnmaskedCohabit">True to allow masked and unmasked frequencies overlap (If viewing both masked/unmasked)</param>
        /// <param name="earSide">Optional value indicating which ear side to view (if not both ears)</param>
        /// <returns>A list of LinePosition</returns>
        public static List<LinePosition> GetLinePositions(EarSide earSide, PureToneDataPureToneTest test, int lowestFrequency, int highestFrequency, bool allowMaskedUnmaskedCohabit)
        {
            // A null test yields an empty list, so callers can chart nothing without a null check.
            if (test == null)
                return new List<LinePosition>();

            // Both ears use the overlaid query so that the two ears' points are placed together; a
            // single ear uses the per-ear query. The out value is discarded in both cases.
            return earSide == EarSide.Both
                       ? QueryComponent.GetLinePositionsForOverlaidCharting(test, lowestFrequency, highestFrequency, allowMaskedUnmaskedCohabit, out _).ToList()
                       : QueryComponent.GetLinePositionsForCharting2(test, earSide, lowestFrequency, highestFrequency, allowMaskedUnmaskedCohabit, out _).ToList();
        }

        #endregion

        private static readonly Brush RightEarSpeechLineBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EE423E"));
        private static readonly Brush LeftEarSpeechLineBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#069ACD"));
        private static readonly Brush BothEarSpeechLineBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#666666"));

        public static Brush GetBrush(LinePosition linePosition)
        {
            var color = linePosition.LineColor;

            // A new brush is built from the line's colour channels, so callers never share a brush
            // instance with the line position.
            return new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
        }

        public static Brush GetBrush(SpeechAudiogramDataItem speechDataItem)
        {
            var earSide = speechDataItem.SpeechMeasConditionsRecord.EarSide;
            // A black sound-field item is drawn in the shared grey whatever ear its record names.
            if (speechDataItem.IsBlackSF)
                earSide = EarSide.Both;

            switch (earSide)
            {
                case EarSide.Right:
                    return RightEarSpeechLineBrush;
                case EarSide.Left:
                    return LeftEarSpeechLineBrush;
                case EarSide.Both:
                // Any ear value other than left or right falls back to grey.
                default:
                    return BothEarSpeechLineBrush;
            }
        }

        /// <summary>
        /// Helper method which converts a List of ordered SpeechAudiogramDataItems into 
        /// lines in the proper format for the chart.
        /// </summary>
        /// <param name="dataItems">List of ordered SpeechAudiogramDataItems</param>
        /// <param name="curveId">The IDataPointRenderer id to tag the converted lines</param>
        /// <returns></returns>
        public static List<AudiogramLine> GetAudiogramLines(List<SpeechAudiogramDataItem> dataItems, string curveId)
        {
            var audiogramLines = new List<AudiogramLine>();
            // Starting at 1 pairs each item with the one before it; a list of zero or one item
            // yields no lines, and n items yield n - 1 segments.
            for (var i = 1; i < dataItems.Count; ++i)
            {
                var leftItem = dataItems[i - 1];
                var rightItem = dataItems[i];

                var leftPoint = AudiogramCurvePointTranslation.GetAudiogramSeriesPoint(leftItem, leftItem.SpeechPointsRecord.ScorePercent);
                var rightPoint = AudiogramCurvePointTranslation.GetAudiogramSeriesPoint(rightItem, rightItem.SpeechPointsRecord.ScorePercent);

                // Each end is swapped for the point the translation picks as closer to the other
                // end, measured in render space, so the line stops at an edge rather than running
                // between the two raw scores.
                var sourcePoint = GetCloserSpeechPoint(leftPoint, rightPoint);
                // The arguments are reversed relative to the line above so that the destination
                // end is clipped towards the source.
                var destinationPoint = GetCloserSpeechPoint(rightPoint, leftPoint);

                // The segment takes its colour from the earlier item of the pair, so a run that
                // switches ears gets the earlier item's colour on the segment that joins them.
                var line = new AudiogramLine(sourcePoint, destinationPoint, GetBrush(leftItem), false) { Tag = curveId };
                audiogramLines.Add(line);
            }

            return audiogramLines;
        }

        public static List<AudiogramLine> GetNormCurveLines(IReadOnlyList<NormCurveData> modelCurve)
        {
            var normCurveLines = new List<AudiogramLine>();
            // Consecutive curve points become segments, all grey and tagged with NormCurveId so
            // they can be told apart from speech lines; fewer than two points give no lines.
            for (var i = 1; i < modelCurve.Count; i++)
            {
                var leftItem = modelCurve[i - 1];
                var rightItem = modelCurve[i];

                // If the points aren't round to the nearest int, the lines don't draw
                var leftPointX = (int)Math.Round(leftItem.X);
                // Rounding is to the nearest integer, so two points closer than one unit apart can
                // collapse into a zero-length segment.
                var leftPointY = (int)Math.Round(leftItem.Y);
                var rightPointX = (int)Math.Round(rightItem.X);
                var rightPointY = (int)Math.Round(rightItem.Y);

                var source = new AudiogramSeriesPoint(leftPointX, leftPointY, string.Empty, string.Empty);
                var destination = new AudiogramSeriesPoint(rightPointX, rightPointY, string.Empty, string.Empty);

                normCurveLines.Add(new AudiogramLine(source, destination, new SolidColorBrush(Colors.Gray), false) { Tag = NormCurveId });
            }

            return normCurveLines;
        }

        public static List<AudiogramLine> GetNormCurveLines(IReadOnlyList<XYDataListXYData> modelCurve)
        {
            // Converts each XY pair so the NormCurveData overload can build the lines.
            var normCurveData = modelCurve.Select(x => new NormCurveData(x.X, x.Y)).ToList();

            return GetNormCurveLines(normCurveData);
        }

        private static AudiogramSeriesPoint GetCloserSpeechPoint(AudiogramSeriesPoint sourcePoint, AudiogramSeriesPoint destinationPoint)
        {
            var sourceRenderPoint = GetRenderSpeechPoint(sourcePoint);
            var destinationRenderPoint = GetRenderSpeechPoint(destinationPoint);

            var closerPoint = AudiogramCurvePointTranslation.GetCloserPoint(sourceRenderPoint, destinationRenderPoint);
            return GetRealSpeechPoint(closerPoint);
        }

        private static AudiogramSeriesPoint GetRenderSpeechPoint(AudiogramSeriesPoint pointIn)
        {
            var yRange = AudiogramChartAxisRanges.SpeechYAxisRange;
            var xRange = AudiogramChartAxisRanges.SpeechXAxisRange;
            // The speech-chart size is fixed here and must match the value in GetRealSpeechPoint,
            // or the round trip from value to render space and back shifts the point.
            var chartWidth = 231d;
            var chartHeight = 500d;

            return AudiogramCurvePointTranslation.GetRenderPoint(pointIn, yRange, xRange, chartWidth, chartHeight, true);
        }

        private static AudiogramSeriesPoint GetRealSpeechPoint(AudiogramSeriesPoint pointIn)
        {
            var yRange = AudiogramChartAxisRanges.SpeechYAxisRange;
            var xRange = AudiogramChartAxisRanges.SpeechXAxisRange;
            var chartWidth = 231d;
            var chartHeight = 500d;

            return AudiogramCurvePointTranslation.GetRealPoint(pointIn, yRange, xRange, chartWidth, chartHeight, true);
        }
    }
}
