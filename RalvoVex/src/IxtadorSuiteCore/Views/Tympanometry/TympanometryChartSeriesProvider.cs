/*
 * Draws normative reference overlays on a tympanometry chart: a rectangular box for the 226 Hz
 * probe tone, or two solid curves and two dashed vertical bounds for the 1000 Hz tone. Each
 * overlay series takes its Visibility from a MultiBinding over the view model's norms-enabled flag
 * and probe tone. A shared nested converter shows a series only when norms are enabled and the
 * bound tone equals the tone stored in the binding's ConverterParameter. The screening overload
 * adds only the overlay for the tone current at call time, while the tympanometry overload adds
 * both and lets the bindings hide the one that does not match. Which curve pair is drawn, and the
 * height of the vertical bounds, are fixed when the series are built and do not follow later view
 * model changes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry
{
    public class TympanometryChartSeriesProvider
    {
        #region static fields

        /// <summary>
        /// One converter instance serves every binding this class creates; it keeps no per-call
        /// state, because each call reads only its values and parameter.
        /// </summary>
        private static readonly NormativeDataVisibilityConverter normativeDataVisibilityConverter;

        #endregion

        /// <summary>
        /// Runs once per type, before first use, so the converter exists before any
        /// AddNormativeData call.
        /// </summary>
        static TympanometryChartSeriesProvider()
        {
            normativeDataVisibilityConverter = new NormativeDataVisibilityConverter();
        }

        #region protected methods

        /// <summary>
        /// Picks the overlay once, from the probe tone at call time. If the tone later changes from
        /// 226 to 1000, the box is hidden by its binding, but the curves were never added, so
        /// nothing takes its place.
        /// </summary>
        protected void AddNormativeData(RadCartesianChart chart, ScreeningChartViewModel chartViewModel)
        {
            // The two child bindings feed the converter's values array. The converter tells them
            // apart by runtime type, not by order.
            var normsEnabledBinding = new Binding(ScreeningChartViewModel.IsNormativeEnabledPropertyName) { Source = chartViewModel };

            var probeToneBinding = new Binding(ScreeningChartViewModel.GetPropertyName(x => x.ProbeTone)) { Source = chartViewModel };

            var visibilityBinding = new MultiBinding { Converter = normativeDataVisibilityConverter };
            visibilityBinding.Bindings.Add(normsEnabledBinding);
            visibilityBinding.Bindings.Add(probeToneBinding);

            // A tone that is neither 226 nor 1000, or a null tone, adds no overlay at all.
            if (Equals(chartViewModel.ProbeTone, ProbeTone.Hz226))
            {
                AddNormativeBox(chart, visibilityBinding);
            }

            if (Equals(chartViewModel.ProbeTone, ProbeTone.Hz1000))
            {
                AddScreeningNormativeCurves(chart, visibilityBinding, chartViewModel);
            }
        }

        /// <summary>
        /// Adds both overlays whatever the current tone. The converter parameter set in each helper
        /// keeps at most one of them visible at a time.
        /// </summary>
        protected void AddNormativeData(RadCartesianChart chart, TympanometryChartViewModel chartViewModel)
        {
            var normsEnabledBinding = new Binding(TympanometryChartViewModel.NormativeEnabledPropertyName) { Source = chartViewModel };

            var probeToneBinding = new Binding(TympanometryChartViewModel.GetPropertyName(x => x.ProbeTone)) { Source = chartViewModel };

            var visibilityBinding = new MultiBinding { Converter = normativeDataVisibilityConverter };
            visibilityBinding.Bindings.Add(normsEnabledBinding);
            visibilityBinding.Bindings.Add(probeToneBinding);
            
            AddNormativeBox(chart, visibilityBinding);

            // A fresh MultiBinding is needed here. WPF seals a binding once it has been applied,
            // so the first one cannot take the 1000 Hz parameter after the box uses it with 226.
            // The same child bindings are reused.
            visibilityBinding = new MultiBinding { Converter = normativeDataVisibilityConverter };
            visibilityBinding.Bindings.Add(normsEnabledBinding);
            visibilityBinding.Bindings.Add(probeToneBinding);
            
            AddNormativeCurves(chart, visibilityBinding, chartViewModel);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Draws the 226 Hz box as one closed polyline series.
        /// </summary>
        private void AddNormativeBox(RadCartesianChart chart, MultiBinding visibilityBinding)
        {
            // Must be set before SetBinding below, because the binding cannot be changed once
            // applied.
            visibilityBinding.ConverterParameter = ProbeTone.Hz226;

            // FindResource throws if the key is absent. The `as` cast gives null if the resource
            // is not a Style.
            var normLineStyle = Application.Current.FindResource("LineSolidStyle") as Style;

            // Five points trace a rectangle from x -150 to 100 and y 0.2 to 1.4. The last point
            // repeats the first so the outline closes.
            var leftNormLine226 = new ScatterLineSeries
            {
                DataPoints =
                {
                    new ScatterDataPoint { XValue = -150, YValue = .2 },
                    new ScatterDataPoint { XValue = 100, YValue = .2 },
                    new ScatterDataPoint { XValue = 100, YValue = 1.4 },
                    new ScatterDataPoint { XValue = -150, YValue = 1.4 },
                    new ScatterDataPoint { XValue = -150, YValue = .2 }
                }
            };

            // The box shows only when norms are enabled and the bound tone is Hz226.
            leftNormLine226.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            leftNormLine226.StrokeShapeStyle = normLineStyle;
            chart.Series.Add(leftNormLine226);
        }

        /// <summary>
        /// Builds four curve series but adds only two of them, chosen by the baseline status. All
        /// of them, plus the bounds, share one MultiBinding, so they show and hide together.
        /// </summary>
        private void AddNormativeCurves(RadCartesianChart chart, MultiBinding visibilityBinding, TympanometryChartViewModel chartViewModel)
        {
            // Set before any series below applies the binding. After the first SetBinding it can
            // no longer change.
            visibilityBinding.ConverterParameter = ProbeTone.Hz1000;

            var normLineStyle = Application.Current.FindResource("LineSolidStyle") as Style;
            var normLineStyle2 = Application.Current.FindResource("LineDashedStyle") as Style;

            // Each curve runs through three points at x -400, 0 and 200, and the chart joins them
            // with straight segments.
            var leftNormLine1000One = new ScatterLineSeries
            {
                DataPoints =
                {
                    new ScatterDataPoint { XValue = -400, YValue = 0.3 },
                    new ScatterDataPoint { XValue = 0, YValue = 1.2 },
                    new ScatterDataPoint { XValue = 200, YValue = 0.8 },

                }
            };
            leftNormLine1000One.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            leftNormLine1000One.StrokeShapeStyle = normLineStyle;

            var leftNormLine1000Two = new ScatterLineSeries
            {
                DataPoints =
                {
                    new ScatterDataPoint { XValue = -400, YValue = 1.4 },
                    new ScatterDataPoint { XValue = 0, YValue = 4.8 },
                    new ScatterDataPoint { XValue = 200, YValue = 2.2 }
                }
            };
            leftNormLine1000Two.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            leftNormLine1000Two.StrokeShapeStyle = normLineStyle;

            var leftNormLine1000Three = new ScatterLineSeries
            {
                DataPoints =
                {
                    new ScatterDataPoint { XValue = -400, YValue = -.0 },
                    new ScatterDataPoint { XValue = 0, YValue = .6 },
                    new ScatterDataPoint { XValue = 200, YValue = .5 }
                }
            };

            leftNormLine1000Three.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            leftNormLine1000Three.StrokeShapeStyle = normLineStyle;

            var leftNormLine1000Four = new ScatterLineSeries
            {
                DataPoints =
                {
                    new ScatterDataPoint  { XValue = -400 , YValue = 0},
                    new ScatterDataPoint { XValue = 0, YValue = 4.3 },
                    new ScatterDataPoint { XValue = 200, YValue = 0.8 },

                }
            };

             
            leftNormLine1000Four.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            leftNormLine1000Four.StrokeShapeStyle = normLineStyle;

            // Example: tone Hz1000 with baseline On adds curves Three and Four. Baseline Off, a
            // null status, a null view model or any other tone adds One and Two. A null view model
            // still gets curves but no bounds.
            if (chartViewModel != null && chartViewModel.ProbeTone != null && chartViewModel.BaselineStatus != null
                 && chartViewModel.ProbeTone.Equals(ProbeTone.Hz1000) && chartViewModel.BaselineStatus.Equals(OnOff.On))
            {
                chart.Series.Add(leftNormLine1000Three);
                chart.Series.Add(leftNormLine1000Four);
            }
            else
            {
                chart.Series.Add(leftNormLine1000One);
                chart.Series.Add(leftNormLine1000Two);
            }

            // The vertical bounds at x -133 and x 113 span the Y axis range read now. A later
            // range change leaves them at their old height.
            if (chartViewModel != null)
            {
                var leftBoundVert = new ScatterLineSeries
                {
                    DataPoints =
                    {
                        new ScatterDataPoint {XValue = -133, YValue = chartViewModel.YAxisRange.Minimum},
                        new ScatterDataPoint {XValue = -133, YValue = chartViewModel.YAxisRange.Maximum},
                    }
                };
                // Reuses the same applied MultiBinding. A binding can be applied to many targets,
                // just not modified afterward.
                leftBoundVert.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
                // Dashed style distinguishes the bounds from the solid curves.
                leftBoundVert.StrokeShapeStyle = normLineStyle2;

                chart.Series.Add(leftBoundVert);

                var rightBoundVert = new ScatterLineSeries
                {
                    DataPoints =
                    {
                        new ScatterDataPoint {XValue = 113, YValue = chartViewModel.YAxisRange.Minimum},
                        new ScatterDataPoint {XValue = 113, YValue = chartViewModel.YAxisRange.Maximum},
                    }
                };

                rightBoundVert.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
                rightBoundVert.StrokeShapeStyle = normLineStyle2;

                chart.Series.Add(rightBoundVert);
            }
        }

        /// <summary>
        /// Screening counterpart of AddNormativeCurves, with the same points, selection rule and
        /// bounds. From the shown caller it runs only when the tone is already Hz1000, so in
        /// practice the baseline status alone picks the curve pair.
        /// </summary>
        private void AddScreeningNormativeCurves(RadCartesianChart chart, MultiBinding visibilityBinding, ScreeningChartViewModel chartViewModel)
        {
            // Must precede the first SetBinding below, for the same sealing reason as in the other
            // helpers.
            visibilityBinding.ConverterParameter = ProbeTone.Hz1000;

            var normLineStyle = Application.Current.FindResource("LineSolidStyle") as Style;
            var normLineStyle2 = Application.Current.FindResource("LineDashedStyle") as Style;

            var leftNormLine1000One = new ScatterLineSeries
            {
                DataPoints =
                {
                    new ScatterDataPoint { XValue = -400, YValue = 0.3 },
                    new ScatterDataPoint { XValue = 0, YValue = 1.2 },
                    new ScatterDataPoint { XValue = 200, YValue = 0.8 },

                }
            };
            leftNormLine1000One.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            leftNormLine1000One.StrokeShapeStyle = normLineStyle;

            var leftNormLine1000Two = new ScatterLineSeries
            {
                DataPoints =
                {
                    new ScatterDataPoint { XValue = -400, YValue = 1.4 },
                    new ScatterDataPoint { XValue = 0, YValue = 4.8 },
                    new ScatterDataPoint { XValue = 200, YValue = 2.2 }
                }
            };
            leftNormLine1000Two.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            leftNormLine1000Two.StrokeShapeStyle = normLineStyle;

            var leftNormLine1000Three = new ScatterLineSeries
            {
                DataPoints =
                {
                    new ScatterDataPoint { XValue = -400, YValue = -.0 },
                    new ScatterDataPoint { XValue = 0, YValue = .6 },
                    new ScatterDataPoint { XValue = 200, YValue = .5 }
                }
            };

            leftNormLine1000Three.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            leftNormLine1000Three.StrokeShapeStyle = normLineStyle;

            var leftNormLine1000Four = new ScatterLineSeries
            {
                DataPoints =
                {
                    new ScatterDataPoint  { XValue = -400 , YValue = 0},
                    new ScatterDataPoint { XValue = 0, YValue = 4.3 },
                    new ScatterDataPoint { XValue = 200, YValue = 0.8 },

                }
            };
            leftNormLine1000Four.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            leftNormLine1000Four.StrokeShapeStyle = normLineStyle;

            // The null-conditional makes a null view model fail the test and fall to curves One
            // and Two.
            if (chartViewModel?.ProbeTone != null && chartViewModel.BaselineStatus != null && chartViewModel.ProbeTone.Equals(ProbeTone.Hz1000) && chartViewModel.BaselineStatus.Equals(OnOff.On))
            {
                chart.Series.Add(leftNormLine1000Three);
                chart.Series.Add(leftNormLine1000Four);
            }
            else
            {
                chart.Series.Add(leftNormLine1000One);
                chart.Series.Add(leftNormLine1000Two);
            }

            // Without a view model there is no axis range, so no bounds are drawn.
            if (chartViewModel != null)
            {
                var leftBoundVert = new ScatterLineSeries
                {
                    DataPoints =
                    {
                        new ScatterDataPoint {XValue = -133, YValue = chartViewModel.YAxisRange.Minimum},
                        new ScatterDataPoint {XValue = -133, YValue = chartViewModel.YAxisRange.Maximum},
                    }
                };
                leftBoundVert.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
                leftBoundVert.StrokeShapeStyle = normLineStyle2;
                chart.Series.Add(leftBoundVert);

                var rightBoundVert = new ScatterLineSeries
                {
                    DataPoints =
                    {
                        new ScatterDataPoint { XValue = 113, YValue = chartViewModel.YAxisRange.Minimum },
                        new ScatterDataPoint { XValue = 113, YValue = chartViewModel.YAxisRange.Maximum },
                    }
                };
                rightBoundVert.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
                rightBoundVert.StrokeShapeStyle = normLineStyle2;
                chart.Series.Add(rightBoundVert);
            }
        }

        #endregion

        #region Nested type: NormativeDataVisibilityConverter

        /// <summary>
        /// Turns the norms flag and the probe tone into a series Visibility, matched against the
        /// tone carried in the parameter.
        /// </summary>
        private class NormativeDataVisibilityConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // The parameter must be a ProbeTone; any other type throws InvalidCastException.
                var displayedProbeTone = (ProbeTone)parameter;

                // Defaults apply when a value is missing or unresolved. With norms defaulting to
                // false, an unresolved flag always yields Hidden.
                var normsEnabled = false;
                var probeTone = ProbeTone.Hz226;

                // Values are sorted by type, not position. If two bools arrive, the last one wins.
                foreach (var value in values)
                {
                    if (value is bool)
                    {
                        normsEnabled = (bool) value;
                    }
                    else if (value is ProbeTone)
                    {
                        probeTone = (ProbeTone) value;
                    }
                }

                // Example: values {true, Hz1000} with parameter Hz1000 give Visible. The same
                // values with parameter Hz226 give Hidden.
                var probeToneIsTheSame = Equals(displayedProbeTone, probeTone);
                // Returns Hidden rather than Collapsed when either condition fails.
                return normsEnabled && probeToneIsTheSame ? Visibility.Visible : Visibility.Hidden;
            }

            /// <summary>
            /// The bindings are only read from the view model, so nothing is converted back. Null
            /// is returned instead.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                return null;
            }
        }

        #endregion
    }
}
