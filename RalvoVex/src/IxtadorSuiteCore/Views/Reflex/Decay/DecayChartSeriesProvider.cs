/*
 * Builds the Telerik chart series for a decay view from a DecayChartViewModel. AddSeries replaces
 * everything on the chart with the series GetSeries produces, in a fixed order: the measured
 * reflex curve, the dashed half-amplitude line, two dashed vertical markers, and a short orange
 * vertical tick. The measured curve and markers are shifted right by one fifteenth of the view
 * model's Timebase. The curve's colour is a live binding to the view model's Ear property rather
 * than a fixed brush. Every other shape is built from values read once, at call time.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Reflex.Decay
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Media;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorSuiteCore.Converters;

    using Telerik.Charting;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.ChartView;

    #endregion

    public class DecayChartSeriesProvider : ISeriesProvider
    {
        #region Public Methods and Operators

        /// <summary>
        /// Any seriesDataProvider that is not a DecayChartViewModel, including null, leaves the
        /// list empty, so the chart ends up with no series at all.
        /// </summary>
        public void AddSeries(RadCartesianChart chart, object seriesDataProvider)
        {
            var series = new List<CartesianSeries>();
            var chartViewModel = seriesDataProvider as DecayChartViewModel;
            if (chartViewModel != null)
            {
                series = this.GetSeries(chartViewModel).ToList();
            }

            // Clearing first keeps series from earlier calls from piling up, because each call
            // builds brand-new series objects.
            chart.Series.Clear();
            foreach (var chartSerie in series)
            {
                chart.Series.Add(chartSerie);
            }
        }

        #endregion

        #region Methods

        private IEnumerable<CartesianSeries> GetSeries(DecayChartViewModel chartViewModel)
        {
            var series = new List<CartesianSeries>();
            // With no reflex points nothing is drawn, not even the reference lines.
            // FiftyPercentLine needs no such check because the view model seeds it with an empty
            // list.
            if (chartViewModel?.ReflexPoints == null)
            {
                return series;
            }

            // The binding path is the Ear property name and the source is the view model, so the
            // curve's Stroke follows later Ear changes without rebuilding the series.
            var plotColorBinding = new Binding(DecayChartViewModel.GetPropertyName(x => x.Ear))
                                       {
                                           Source = chartViewModel
                                       };

            // Contralateral stimulation colours by the contralateral ear side. That side is passed
            // as a fixed parameter captured now, while the ipsilateral case converts the Ear value
            // alone.
            if (chartViewModel.StimulusEar.IsContra())
            {
                plotColorBinding.Converter = new EarColorContralateralConverter();
                plotColorBinding.ConverterParameter = chartViewModel.ContralateralEarSide;
            }
            else
            {
                plotColorBinding.Converter = new EarColorConverter();
            }

            var countSeries = new ScatterSplineSeries { StrokeThickness = 1 };
            // One fifteenth of the timebase, the same divisor UpdateData uses for the X-axis major
            // tick interval. For example, a timebase of 15000 gives an offset of 1000.
            var timebaseOffset = chartViewModel.Timebase.Value / 15;

            // These two points make the curve start at the origin and run flat along zero until
            // the offset, where the measured data begins.
            countSeries.DataPoints.Add(
                new ScatterDataPoint
                    {
                        XValue = 0,
                        YValue = 0
                    });

            countSeries.DataPoints.Add(
                new ScatterDataPoint
                    {
                        XValue = timebaseOffset,
                        YValue = 0
                    });

            // Each measured X is shifted by the offset. With an offset of 1000, a point at X = 200
            // is plotted at 1200.
            foreach (var xyPair in chartViewModel.ReflexPoints)
            {
                countSeries.DataPoints.Add(
                    new ScatterDataPoint { XValue = xyPair.X + timebaseOffset, YValue = xyPair.Y });
            }

            countSeries.SetBinding(ScatterSplineSeries.StrokeProperty, plotColorBinding);
            series.Add(countSeries);

            // This line is taken as-is from the view model and is not shifted. It spans 0 to the
            // X-axis maximum.
            var fiftyPercentLine = new ScatterSplineSeries
                                       {
                                           Stroke = Brushes.Gray,
                                           StrokeThickness = 1,
                                           DashArray = new DoubleCollection { 2 }
                                       };
            foreach (var xyPair in chartViewModel.FiftyPercentLine)
            {
                fiftyPercentLine.DataPoints.Add(
                    new ScatterDataPoint { XValue = xyPair.X, YValue = xyPair.Y });
            }

            series.Add(fiftyPercentLine);

            // The Y range is ordered here because the constructor builds it as (MlScale, 0.05)
            // with no ordering, so its Minimum may be the larger value.
            var minAdmit = System.Math.Min(
                chartViewModel.YAxisRange.Minimum,
                chartViewModel.YAxisRange.Maximum);

            var maxAdmit = System.Math.Max(
                chartViewModel.YAxisRange.Minimum,
                chartViewModel.YAxisRange.Maximum);

            // A dashed vertical line spanning the whole Y range at X = 5000 plus the offset. The
            // next series does the same at 10000, so both markers move with the curve.
            var vTStartPointA = new ScatterSplineSeries
                                    {
                                        Stroke = Brushes.Gray,
                                        StrokeThickness = 1,
                                        DashArray = new DoubleCollection { 2 }
                                    };

            vTStartPointA.DataPoints.Add(
                new ScatterDataPoint
                    {
                        XValue = 5000 + timebaseOffset,
                        YValue = minAdmit
                    });

            vTStartPointA.DataPoints.Add(
                new ScatterDataPoint
                    {
                        XValue = 5000 + timebaseOffset,
                        YValue = maxAdmit
                    });

            series.Add(vTStartPointA);

            var vTStartPointB = new ScatterSplineSeries
                                    {
                                        Stroke = Brushes.Gray,
                                        StrokeThickness = 1,
                                        DashArray = new DoubleCollection { 2 }
                                    };

            vTStartPointB.DataPoints.Add(
                new ScatterDataPoint
                    {
                        XValue = 10000 + timebaseOffset,
                        YValue = minAdmit
                    });

            vTStartPointB.DataPoints.Add(
                new ScatterDataPoint
                    {
                        XValue = 10000 + timebaseOffset,
                        YValue = maxAdmit
                    });

            series.Add(vTStartPointB);

            // Y axis offset
            var origin = new XyPair(timebaseOffset, 0);
            // One hundredth of the Y span. For example, a span of 0 to 1 gives a step of 0.01.
            var symbolSpace = (maxAdmit - minAdmit) / 100;
            var verticalOffsetSeries = new ScatterSplineSeries
                                           {
                                               Stroke = Brushes.Orange,
                                               StrokeThickness = 1,
                                           };

            // The loop walks from 8 steps below y = 0 to 8 steps above it at X = offset, giving
            // about 17 points. With a step of 0.01 that covers -0.08 to 0.08. Floating-point
            // accumulation can drop the last point.
            for (double y = origin.Y - (symbolSpace * 8); y <= origin.Y + (symbolSpace * 8); y += symbolSpace)
            {
                verticalOffsetSeries.DataPoints.Add(
                    new ScatterDataPoint
                        {
                            XValue = origin.X,
                            YValue = y
                        });
            }

            series.Add(verticalOffsetSeries);

            return series;
        }

        #endregion
    }
}
