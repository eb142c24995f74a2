using System;
using EvnoVik;
using EvnoVik.TestData.Speech;
using Ixtador.Audiogram.Models;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;

namespace Ixtador.Audiogram.Helpers
{
    /// <summary>
    /// Places audiogram points and translates them between chart values and render space, the
    /// pixels of a plot area of a given height and width counted from its top left corner (Y grows
    /// down, as on the audiogram's inverted hearing-level axis). The frequency axis is logarithmic
    /// unless the caller says it is linear, as on the speech chart.
    /// </summary>
    public static class AudiogramCurvePointTranslation
    {
        /// <summary>
        /// The distance in pixels at which a connecting line stops short of a symbol's centre.
        /// </summary>
        public const double SymbolRadius = 6;

        /// <summary>
        /// The score at which a speech point without a percent score (SRT, MCL, UCL) is drawn: the
        /// speech reception threshold is the level of 50 % understanding.
        /// </summary>
        public const int ThresholdScore = 50;

        public static int GetAudiogramScore(SpeechAudiogramDataItem dataItem)
        {
            return dataItem.SpeechTestType.IsScorePercentTest() ? dataItem.SpeechPointsRecord.ScorePercent : ThresholdScore;
        }

        /// <summary>
        /// The speech chart point of an item: its presentation level across, the score up.
        /// </summary>
        public static AudiogramSeriesPoint GetAudiogramSeriesPoint(SpeechAudiogramDataItem dataItem, double score)
        {
            var symbolTemplateName = AudiogramSymbolHelper.GetSymbolTemplateName(dataItem.EarSide, dataItem.SymbolIndex);
            return new AudiogramSeriesPoint(dataItem.SpeechPointsRecord.StimulusLevel, score, symbolTemplateName,
                                            AudiogramSymbolHelper.GetAudiogramSymbolAdditionTag(symbolTemplateName, dataItem.EarSide));
        }

        /// <summary>
        /// The audiogram point of a charted tone point. The X value comes from getXValue (which may
        /// map the frequency onto the chart's axis); the position's pixel offsets, which keep
        /// overlapping symbols apart, are applied in render space.
        /// </summary>
        public static AudiogramSeriesPoint GetAudiogramSeriesPoint(DataPosition dataPosition, DoubleRange yAxisRange, DoubleRange xAxisRange, double height, double width,
                                                                   string symbolTemplateName, string symbolAdditionTemplateName, Func<DataPosition, double> getXValue)
        {
            var point = new AudiogramSeriesPoint(getXValue(dataPosition), dataPosition.Y, symbolTemplateName, symbolAdditionTemplateName);
            if (dataPosition.XAxisOffset == 0 && dataPosition.YAxisOffset == 0)
            {
                return point;
            }

            var renderPoint = GetRenderPoint(point, yAxisRange, xAxisRange, height, width);
            var shifted = Copy(renderPoint, renderPoint.XValue + dataPosition.XAxisOffset, renderPoint.YValue + dataPosition.YAxisOffset);
            return GetRealPoint(shifted, yAxisRange, xAxisRange, height, width);
        }

        /// <summary>
        /// Chart values to pixels.
        /// </summary>
        public static AudiogramSeriesPoint GetRenderPoint(AudiogramSeriesPoint point, DoubleRange yAxisRange, DoubleRange xAxisRange, double height, double width, bool isLinearXAxis = false)
        {
            var x = (Scale(point.XValue, isLinearXAxis) - Scale(xAxisRange.Minimum, isLinearXAxis))
                    / (Scale(xAxisRange.Maximum, isLinearXAxis) - Scale(xAxisRange.Minimum, isLinearXAxis)) * width;
            var y = (point.YValue - yAxisRange.Minimum) / (yAxisRange.Maximum - yAxisRange.Minimum) * height;
            return Copy(point, x, y);
        }

        /// <summary>
        /// Pixels to chart values; the inverse of GetRenderPoint.
        /// </summary>
        public static AudiogramSeriesPoint GetRealPoint(AudiogramSeriesPoint renderPoint, DoubleRange yAxisRange, DoubleRange xAxisRange, double height, double width, bool isLinearXAxis = false)
        {
            var scaledX = Scale(xAxisRange.Minimum, isLinearXAxis)
                          + renderPoint.XValue / width * (Scale(xAxisRange.Maximum, isLinearXAxis) - Scale(xAxisRange.Minimum, isLinearXAxis));
            var x = isLinearXAxis ? scaledX : Math.Pow(10, scaledX);
            var y = yAxisRange.Minimum + renderPoint.YValue / height * (yAxisRange.Maximum - yAxisRange.Minimum);
            return Copy(renderPoint, x, y);
        }

        /// <summary>
        /// The end of a line drawn from source to destination (both in render space): the source
        /// moved one symbol radius towards the destination, so the line starts at the symbol's edge.
        /// Points closer than two radii meet halfway.
        /// </summary>
        public static AudiogramSeriesPoint GetCloserPoint(AudiogramSeriesPoint source, AudiogramSeriesPoint destination)
        {
            var dx = destination.XValue - source.XValue;
            var dy = destination.YValue - source.YValue;
            var distance = Math.Sqrt(dx * dx + dy * dy);
            var part = distance > 2 * SymbolRadius ? SymbolRadius / distance : 0.5;
            return Copy(source, source.XValue + dx * part, source.YValue + dy * part);
        }

        private static double Scale(double value, bool isLinear)
        {
            return isLinear ? value : Math.Log10(value);
        }

        private static AudiogramSeriesPoint Copy(AudiogramSeriesPoint point, double xValue, double yValue)
        {
            return new AudiogramSeriesPoint(xValue, yValue, point.SymbolTemplateName, point.SymbolAdditionTemplateName) { IsSecondary = point.IsSecondary };
        }
    }
}
