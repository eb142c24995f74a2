/*
 * Fills a Telerik RadCartesianChart from a StandardAudiogramViewModel. It hides the chart through
 * ShowChart, clears existing series and annotations, and builds a hidden base-2 logarithmic
 * frequency axis and an inverted linear level axis. In counsel mode, or when overlays are switched
 * on, it adds each selected overlay: hearing loss shading with band labels, the speech banana,
 * phoneme letters and common sound images. It then adds the measured data series and annotations
 * produced by AudiogramChartSeriesBuilder. Drawing order comes from each series' ZIndex, not from
 * the order of insertion. The chart is shown again on its first UIUpdated event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ValbeLia.IxtadorCore.Domain.Model;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using System.Windows;
using System.Windows.Media;
using Ixtador.Audiogram.Helpers;
using ValbeLia.IxtadorSuiteCore.Converters;
using ValbeLia.SyriTra.Converters;
using ValbeLia.IxtadorSuiteCore.Graphing;
using ValbeLia.IxtadorSuiteCore.Graphing.Audiometry;
using ValbeLia.IxtadorSuiteCore.Source.Domain.Audiometry.ModelEntities;
using NLog;
using DataPoint = Telerik.Charting.DataPoint;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    public class StandardAudiogramChartSeriesProvider : ISeriesProvider
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const string AudiogramImageDataTemplate = "AudiogramImageDataTemplate";

        /// <summary>
        /// Anything other than a StandardAudiogramViewModel is ignored, and in that case the chart
        /// is left untouched.
        /// </summary>
        public void AddSeries(RadCartesianChart chart, object seriesDataProvider)
        {
            if (!(seriesDataProvider is StandardAudiogramViewModel viewModel))
            {
                return;
            }

            // Hides the chart while its series are rebuilt. ChartOnUiUpdated sets ShowChart back
            // to true once the chart has redrawn.
            viewModel.ShowChart = false;
            chart.UIUpdated += ChartOnUiUpdated;
            // Clearing first means repeated calls replace the overlays and data instead of
            // stacking new ones on the old.
            chart.Annotations.Clear();
            chart.Series.Clear();

            // Base 2 gives every octave the same width, so 250, 500, 1000 and 2000 Hz are evenly
            // spaced. The axis is collapsed, so it positions points without drawing anything.
            var xAxis = new LogarithmicAxis
            {
                Minimum = viewModel.XAxisRange.Minimum, 
                Maximum = viewModel.XAxisRange.Maximum, 
                LogarithmBase = 2,
                Visibility = Visibility.Collapsed
            };

            // IsInverse puts larger level values lower on the plot, so 80 is drawn below 20.
            var yAxis = new LinearAxis
            {
                Minimum = viewModel.YAxisRange.Minimum,
                Maximum = viewModel.YAxisRange.Maximum,
                Visibility = Visibility.Collapsed,
                IsInverse = true,
            };

            // Overlays require counsel mode or ShowOverlays. Within that, each overlay is added
            // only if its own option is selected.
            if (viewModel.IsCounselMode || viewModel.AudiogramConfiguration.ShowOverlays)
            {
                var overlayOptions = viewModel.AudiogramConfiguration.AudiogramOverlayOptions;
                if (overlayOptions.SeverityLevels.IsSelected)
                {
                    AddHearingLoss(chart, viewModel, xAxis, yAxis);
                }

                if (overlayOptions.SpeechBanana.IsSelected)
                {
                    AddSpeechBanana(chart, viewModel, xAxis, yAxis);
                }

                if (overlayOptions.Letters.IsSelected)
                {
                    AddPhonemes(chart, viewModel, xAxis, yAxis);
                }

                if (overlayOptions.CommonSounds.IsSelected)
                {
                    AddCommonSounds(chart, viewModel);
                }
            }

            // Data series are added whether or not any overlays were drawn.
            AddDataSeries(chart, viewModel);
        }

        private void ChartOnUiUpdated(object sender, EventArgs eventArgs)
        {
            var chart = sender as RadCartesianChart;
            // The view model is read from the chart's DataContext, not from AddSeries' argument.
            // If the DataContext is not a StandardAudiogramViewModel, the handler stays subscribed
            // and ShowChart is left unchanged.
            var viewModel = (chart as FrameworkElement)?.DataContext as StandardAudiogramViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Unsubscribing keeps later redraws from calling this handler, so it acts once per
            // AddSeries call.
            chart.UIUpdated -= ChartOnUiUpdated;
            viewModel.ShowChart = true;
        }

        private void AddSpeechBanana(RadCartesianChart chart, StandardAudiogramViewModel viewModel, LogarithmicAxis xAxis, LinearAxis yAxis)
        {
            if (CheckForNulls(chart, viewModel))
            {
                return;
            }

            // A single closed area is filled from SpeechBananaData in the order the points are
            // given, and that order sets the outline of the shape.
            var chartSeries = new ScatterAreaSeries
            {
                Name = AudiogramChartSeriesNames.SpeechBananaOverlay,
                Fill = Brushes.Yellow,
                Stroke = Brushes.Yellow,
                StrokeThickness = 1,
                StrokeMode = AreaSeriesStrokeMode.All,
                ZIndex = AudiogramChartSeriesZOrders.SpeechBanana,
                Opacity = AudiogramChartSeriesOpacities.SpeechBanana,
                HorizontalAxis = xAxis,
                VerticalAxis = yAxis
            };

            foreach (var bananaPoint in viewModel.SpeechBananaData)
            {
                chartSeries.DataPoints.Add(new ScatterDataPoint
                {
                    XValue = bananaPoint.X,
                    YValue = bananaPoint.Y
                });
            }

            chart.Series.Add(chartSeries);
        }

        private void AddCommonSounds(RadCartesianChart chart, StandardAudiogramViewModel viewModel)
        {
            if (CheckForNulls(chart, viewModel))
            {
                return;
            }

            // Adds one annotation per image, placed on the chart's own HorizontalAxis and
            // VerticalAxis rather than on the hidden axes built in AddSeries.
            foreach (var point in viewModel.ImagesData)
            {
                var customAnnotation =  new CartesianCustomAnnotation
                {
                    Name = AudiogramChartSeriesNames.CommonSoundsOverlay,
                    ZIndex = AudiogramChartSeriesZOrders.CommonSounds,
                    Opacity = AudiogramChartSeriesOpacities.CommonSounds,
                    HorizontalAxis = chart.HorizontalAxis,
                    VerticalAxis = chart.VerticalAxis,
                    HorizontalValue = point.Xposition, 
                    VerticalValue = point.Yposition,
                    Content = point.ImageUri,
                    ContentTemplate = Application.Current.TryFindResource(AudiogramImageDataTemplate) as DataTemplate
                };

                chart.Annotations.Add(customAnnotation);
            }
        }

        private void AddPhonemes(RadCartesianChart chart, StandardAudiogramViewModel viewModel, LogarithmicAxis xAxis, LinearAxis yAxis)
        {
            if (CheckForNulls(chart, viewModel))
            {
                return;
            }

            // The phoneme series gets its own hidden axes with the same ranges. No LogarithmBase
            // is set on this logarithmic axis.
            var chartSeries = new ScatterPointSeries
            {
                Name = AudiogramChartSeriesNames.PhonemeOverlay,
                ZIndex = AudiogramChartSeriesZOrders.Phonemes,
                HorizontalAxis = new LogarithmicAxis{Minimum = viewModel.XAxisRange.Minimum, Maximum = viewModel.XAxisRange.Maximum, Visibility = Visibility.Collapsed},
                VerticalAxis = new LinearAxis{Minimum = viewModel.YAxisRange.Minimum, Maximum = viewModel.YAxisRange.Maximum, IsInverse = true, Visibility = Visibility.Collapsed},
                PointTemplate = Application.Current.TryFindResource("AudiogramPhonemeDataTemplate") as DataTemplate
            };

            var chartData = new List<ScatterDataPoint>();
            
            // Phonemes at exactly the same X and Y are merged into one point with labels joined by
            // a space. For example, "p" and "k" both at (1000, 30) become one point labelled "p
            // k". The search is linear, so each point is compared against every point merged so
            // far.
            foreach (var point in viewModel.PhonemesData)
            {
                var phoneme = chartData.FirstOrDefault(x => Equals(x.XValue, point.XValue) && Equals(x.YValue, point.YValue));
                if (phoneme != null)
                {
                    phoneme.Label = $"{phoneme.Label} {point.Label}";
                }
                else
                {
                    chartData.Add(new ScatterDataPoint
                    {
                        XValue = point.XValue,
                        YValue = point.YValue,
                        Label = point.Label
                    });
                }
            }

            // Copies the merged points into new ScatterDataPoint instances for the series.
            foreach (var point in chartData)
            {
                chartSeries.DataPoints.Add(new ScatterDataPoint
                {
                    XValue = point.XValue,
                    YValue = point.YValue,
                    Label = point.Label
                });
            }

            chart.Series.Add(chartSeries);
        }

        private void AddHearingLoss(RadCartesianChart chart, StandardAudiogramViewModel viewModel, LogarithmicAxis xAxis, LinearAxis yAxis)
        {
            if (CheckForNulls(chart, viewModel))
            {
                return;
            }

            var converter = new HearingLossDegreeToBrushConverter();

            // Each band becomes its own filled area series. Its brush comes from
            // HearingLossDegreeToBrushConverter, using the installed UI culture.
            foreach (var band in viewModel.HearingLossBands)
            {
                var color = converter.Convert(band.HearingLossDegree, typeof(Brush), null, System.Globalization.CultureInfo.InstalledUICulture) as Brush;

                var chartSeries = new ScatterAreaSeries
                {
                    Name = AudiogramChartSeriesNames.HearingLossOverlay,
                    Fill = color,
                    Stroke = color,
                    StrokeMode = AreaSeriesStrokeMode.All,
                    ZIndex = AudiogramChartSeriesZOrders.HearingLossShading,
                    Opacity = AudiogramChartSeriesOpacities.HearingLoss,
                    HorizontalAxis = xAxis,
                    VerticalAxis = yAxis,
                };

                foreach (var chartPoint in band.HearingLossBandData)
                {
                    chartSeries.DataPoints.Add(new ScatterDataPoint
                    {
                        XValue = chartPoint.X,
                        YValue = chartPoint.Y
                    });
                }

                chart.Series.Add(chartSeries);
            }
            
            // A separate point series draws each band's name as a text label, using the
            // AudiogramHearingLossDataTemplate resource. It has the same series name as the shaded
            // areas but a different ZIndex.
            var hlChartSeries = new ScatterPointSeries
            {
                Name = AudiogramChartSeriesNames.HearingLossOverlay,
                ZIndex = AudiogramChartSeriesZOrders.HearingLossText,
                HorizontalAxis = xAxis,
                VerticalAxis = yAxis,
                PointTemplate = Application.Current.TryFindResource("AudiogramHearingLossDataTemplate") as DataTemplate
            };

            foreach (var band in viewModel.HearingLossBands)
            {
                // Each label is placed vertically at the midpoint of its band's Y range. For a
                // band spanning 25 to 40, min is 25 and y is 25 + (40 − 25) / 2 = 32.5.
                var min = band.HearingLossBandData.Min(x => x.Y);
                var y = min + (band.HearingLossBandData.Max(x => x.Y) - min) / 2;
                hlChartSeries.DataPoints.Add(new ScatterDataPoint
                {
                    XValue = 1000,
                    YValue = y,
                    Label = band.HearingLossDegree,
                });
            }
            
            chart.Series.Add(hlChartSeries);
        }

        /// <summary>
        /// Virtual so that a derived provider can supply different measured-data series. The
        /// builder produces both series and annotations for the view model's ear.
        /// </summary>
        protected virtual void AddDataSeries(RadCartesianChart chart, StandardAudiogramViewModel viewModel)
        {
            if (CheckForNulls(chart, viewModel))
            {
                return;
            }

            var builder = new AudiogramChartSeriesBuilder(viewModel, viewModel.Ear);
            var soundSeries = builder.ChartCartesianSeries;
            var chartAnnotations = builder.ChartAnnotations;
            foreach (var scatterPointSeries in soundSeries)
            {
                chart.Series.Add(scatterPointSeries);
            }

            foreach (var annotation in chartAnnotations)
            {
                chart.Annotations.Add(annotation);
            }
        }

        /// <summary>
        /// Returns true when the caller should skip its work. The chart is checked before the view
        /// model, so only one error is logged. CallerMemberName fills methodName with the calling
        /// method's name, for example "AddPhonemes".
        /// </summary>
        private static bool CheckForNulls(RadCartesianChart chart, StandardAudiogramViewModel viewModel, [CallerMemberName] string methodName = "")
        {
            var retVal = false;
            if (chart == null)
            {
                retVal = true;
                logger.Error($"Null chart passed to {methodName}, skipping method call");
            }
            else if (viewModel == null)
            {
                retVal = true;
                logger.Error($"Null viewmodel passed to {methodName}, skipping method call");
            }

            return retVal;
        }
    }
}
