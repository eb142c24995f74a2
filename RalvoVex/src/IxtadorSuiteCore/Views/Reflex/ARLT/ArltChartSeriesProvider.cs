/*
 * Builds the series of a Telerik cartesian chart from an ARLT chart view model: the reflex curve,
 * a thick stimulus bar, short vertical tick marks at the stimulus onset and latency points, and
 * invisible point series that only carry text labels. AddSeries clears the chart and hands off to
 * AddData, which draws the curve and bar and collects label positions in a list. AddTickSeries
 * appends its tick labels to that same list before AddCustomLabelSeries turns the list into
 * labels, so those two calls must stay in that order. Nothing is drawn if the provider object is
 * another type or has no reflex points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Converters;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Source.ValbeLia.IxtadorSuiteCore.Views;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex.ARLT
{
	public class ArltChartSeriesProvider : ISeriesProvider
	{
		public void AddSeries(RadCartesianChart chart, object seriesDataProvider)
		{
			// Clearing before the type check means a provider object of another type leaves an
			// empty chart rather than stale series.
			chart.Series.Clear();
			if (!(seriesDataProvider is ArltChartViewModel arltChartViewModel))
			{
				return;
			}
			AddData(chart, arltChartViewModel);
		}

		private void AddData(RadCartesianChart chart, ArltChartViewModel chartViewModel)
		{
			// With null or empty reflex points the method returns before anything is added, so the
			// bar, ticks and labels are skipped as well.
			if (chartViewModel.ReflexPoints == null || !chartViewModel.ReflexPoints.Any())
			{
				return;
			}
			Binding binding = new Binding(ArltChartViewModel.GetPropertyName((ArltChartViewModel x) => x.Ear))
			{
				Source = chartViewModel
			};
			// The stroke colour follows the view model's Ear property; for a contralateral
			// stimulus the converter also receives the contralateral ear side as its parameter.
			if (chartViewModel.StimulusEar.IsContra())
			{
				binding.Converter = new EarColorContralateralConverter();
				binding.ConverterParameter = chartViewModel.ContralateralEarSide;
			}
			else
			{
				binding.Converter = new EarColorConverter();
			}
			ScatterSplineSeries scatterSplineSeries = new ScatterSplineSeries();
			foreach (XyPair reflexPoint in chartViewModel.ReflexPoints)
			{
				scatterSplineSeries.DataPoints.Add(new ScatterDataPoint
				{
					XValue = reflexPoint.X,
					YValue = reflexPoint.Y
				});
			}
			scatterSplineSeries.SetBinding(ScatterLineSeries.StrokeProperty, binding);
			scatterSplineSeries.StrokeThickness = 1.0;
			chart.Series.Add(scatterSplineSeries);
			double xAxisMinorTickInterval = chartViewModel.XAxisMinorTickInterval;
			double minimum = chartViewModel.YAxisRange.Minimum;
			double yAxisMajorTickInterval = chartViewModel.YAxisMajorTickInterval;
			// The bar sits a third of a major tick above the y-axis minimum, e.g. minimum 0 and
			// major interval 0.3 give a bar at 0.1.
			double stimulusBarY = minimum + yAxisMajorTickInterval / 3.0;
			double stimulusOnTime = chartViewModel.StimulusOnTime;
			double stimulusOnX = chartViewModel.StimulusOnPoint.X;
			double stimulusOffX = stimulusOnX + stimulusOnTime;
			ScatterSplineSeries stimulusBarSeries = new ScatterSplineSeries
			{
				Stroke = Brushes.Black,
				StrokeThickness = 5.0
			};
			// Points are spaced one minor tick apart from onset up to but not including the
			// offset; e.g. onset 100, on-time 50 and interval 20 give 100, 120 and 140, then the
			// point added after the loop closes the bar exactly at 150.
			for (double barX = stimulusOnX; barX < stimulusOffX; barX += xAxisMinorTickInterval)
			{
				stimulusBarSeries.DataPoints.Add(new ScatterDataPoint
				{
					XValue = barX,
					YValue = stimulusBarY
				});
			}
			stimulusBarSeries.DataPoints.Add(new ScatterDataPoint
			{
				XValue = stimulusOffX,
				YValue = stimulusBarY
			});
			chart.Series.Add(stimulusBarSeries);
			List<TextPoint> textPoints = new List<TextPoint>();
			XyPair peakPoint = chartViewModel.PeakPoint;
			if (peakPoint != null && !double.IsNaN(peakPoint.Y))
			{
				// The peak is truncated to thousandths, not rounded, and its sign dropped: Y =
				// -0.0347 gives -34.7, then -34, then 0.034, shown as ".034" because the format
				// has no leading zero.
				double peakThousandths = chartViewModel.PeakPoint.Y * 1000.0;
				string text = string.Format("{0:.000}", Math.Abs((int)peakThousandths) / 1000.0);
				// The peak label goes one minor tick left of the x-axis midpoint and one major
				// tick above the stimulus bar.
				textPoints.Add(new TextPoint(chartViewModel.XAxisRange.Maximum / 2.0 - xAxisMinorTickInterval, stimulusBarY + chartViewModel.YAxisMajorTickInterval, text));
			}
			// Anchored at the onset x and bar height; AddCustomLabelSeries later shifts it 10 x
			// units left and left-aligns it.
			TextPoint stimOnLabelPoint = new TextPoint(chartViewModel.StimulusOnPoint.X, stimulusBarY, Resources.StimulusPhase);
			// Must run before AddCustomLabelSeries, because it adds the latency labels to
			// textPoints.
			AddTickSeries(chart, chartViewModel, textPoints);
			AddCustomLabelSeries(chart, stimOnLabelPoint, textPoints);
		}

		private void AddCustomLabelSeries(RadCartesianChart chart, TextPoint stimOnLabelPoint, IEnumerable<TextPoint> textPoints)
		{
			// Transparent fill and stroke hide the point markers so only the labels are visible.
			Style style = new Style(typeof(Path));
			style.Setters.Add(new Setter(Shape.FillProperty, Brushes.Transparent));
			style.Setters.Add(new Setter(Shape.StrokeProperty, Brushes.Transparent));
			style.Setters.Add(new Setter(Shape.StrokeThicknessProperty, 1.0));
			ScatterPointSeries scatterPointSeries = new ScatterPointSeries
			{
				ShowLabels = true,
				DefaultVisualStyle = style
			};
			foreach (TextPoint textPoint in textPoints)
			{
				DataPointCollection<ScatterDataPoint> dataPoints = scatterPointSeries.DataPoints;
				ScatterDataPoint scatterDataPoint = new ScatterDataPoint
				{
					XValue = textPoint.Xposition,
					YValue = textPoint.Yposition
				};
				scatterDataPoint.Label = textPoint.Text;
				dataPoints.Add(scatterDataPoint);
			}
			Style textLabelStyle = new Style();
			textLabelStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.FontSizeProperty, 9.0));
			textLabelStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0.0, -5.0, 0.0, 5.0)));
			scatterPointSeries.LabelDefinitions.Add(new ChartSeriesLabelDefinition
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
				VerticalAlignment = System.Windows.VerticalAlignment.Top,
				DefaultVisualStyle = textLabelStyle
			});
			chart.Series.Add(scatterPointSeries);
			ScatterPointSeries stimulusLabelSeries = new ScatterPointSeries
			{
				ShowLabels = true,
				DefaultVisualStyle = style
			};
			DataPointCollection<ScatterDataPoint> stimulusLabelDataPoints = stimulusLabelSeries.DataPoints;
			ScatterDataPoint stimulusLabelDataPoint = new ScatterDataPoint
			{
				XValue = stimOnLabelPoint.Xposition - 10.0,
				YValue = stimOnLabelPoint.Yposition
			};
			stimulusLabelDataPoint.Label = stimOnLabelPoint.Text;
			stimulusLabelDataPoints.Add(stimulusLabelDataPoint);
			Style stimulusLabelStyle = new Style();
			stimulusLabelStyle.Setters.Add(new Setter(System.Windows.Controls.TextBlock.FontSizeProperty, 9.0));
			stimulusLabelStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0.0, -5.0, 0.0, 2.0)));
			stimulusLabelSeries.LabelDefinitions.Add(new ChartSeriesLabelDefinition
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
				VerticalAlignment = System.Windows.VerticalAlignment.Top,
				DefaultVisualStyle = stimulusLabelStyle
			});
			chart.Series.Add(stimulusLabelSeries);
		}

		private void AddTickSeries(RadCartesianChart chart, ArltChartViewModel chartViewModel, List<TextPoint> textPoints)
		{
			// Each tick spans from y minus this value to y plus it, two thirds of a major tick in
			// all.
			double tickHalfLength = chartViewModel.YAxisMajorTickInterval / 3.0;
			List<TextPoint> tickPoints = new List<TextPoint>
			{
				new TextPoint(chartViewModel.StimulusOnPoint.X, chartViewModel.StimulusOnPoint.Y)
			};
			// The onset tick comes first and has no text, so it adds no label; the latency points
			// follow.
			tickPoints.AddRange(chartViewModel.LatencyPoints);
			foreach (TextPoint item in tickPoints)
			{
				double xposition = item.Xposition;
				double yposition = item.Yposition;
				if (!string.IsNullOrEmpty(item.Text))
				{
					// The label sits one major tick (three half-lengths) away, above negative
					// points and below others; e.g. major interval 0.3 and y = -0.05 put it at
					// 0.25.
					textPoints.Add(new TextPoint(xposition, (yposition < 0.0) ? (yposition + tickHalfLength * 3.0) : (yposition - tickHalfLength * 3.0), item.Text));
				}
				// Each tick is a separate series so the spline does not join neighbouring ticks
				// into one line.
				ScatterSplineSeries scatterSplineSeries = new ScatterSplineSeries
				{
					Stroke = Brushes.Black,
					StrokeThickness = 2.0
				};
				scatterSplineSeries.DataPoints.Add(new ScatterDataPoint
				{
					XValue = xposition,
					YValue = yposition - tickHalfLength
				});
				scatterSplineSeries.DataPoints.Add(new ScatterDataPoint
				{
					XValue = xposition,
					YValue = yposition
				});
				scatterSplineSeries.DataPoints.Add(new ScatterDataPoint
				{
					XValue = xposition,
					YValue = yposition + tickHalfLength
				});
				chart.Series.Add(scatterSplineSeries);
			}
		}
	}
}
