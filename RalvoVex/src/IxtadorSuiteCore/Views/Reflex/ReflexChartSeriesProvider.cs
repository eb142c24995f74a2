/*
 * Builds the reflex chart's series. AddSeries replaces whatever series the chart holds with those
 * from GetSeries when the provider is a ReflexChartViewModel, and otherwise leaves the chart
 * empty. GetSeries draws the reflex points as a spline whose color is bound to the view model's
 * Ear. It then adds an orange vertical marker at the first point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Converters;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Action = System.Action;
using NLog;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
  public class ReflexChartSeriesProvider : ISeriesProvider
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public void AddSeries(RadCartesianChart chart, object seriesDataProvider)
    {
      // Stays empty for any other provider type, so the chart ends up with no series after the
      // clear below.
      var seriesList = new List<CartesianSeries>();

      var reflexChartViewModel = seriesDataProvider as ReflexChartViewModel;
      if (reflexChartViewModel != null)
      {
        seriesList = GetSeries(reflexChartViewModel).ToList();
      }

      // Clearing first makes repeated calls replace the series instead of piling them up.
      chart.Series.Clear();
      foreach (var series in seriesList)
      {
        chart.Series.Add(series);
      }
    }

    private static IEnumerable<CartesianSeries> GetSeries(ReflexChartViewModel reflexChartViewModel)
    {
      //Master list of plots to return to the chart.
      var pointList = new List<CartesianSeries>();

      if (reflexChartViewModel?.ReflexPoints == null)
      {
        return pointList;
      }

      // With the view model as source and Ear as path, the stroke color follows later changes to
      // Ear.
      var contraAlphaBinding = new Binding(ReflexChartViewModel.GetPropertyName(x => x.Ear)) { Source = reflexChartViewModel };
      // A contralateral stimulus needs the contralateral converter, which takes the contralateral
      // ear side as its parameter.
      if (reflexChartViewModel.StimulusEar.IsContra())
      {
        contraAlphaBinding.Converter = new EarColorContralateralConverter();
        contraAlphaBinding.ConverterParameter = reflexChartViewModel.ContralateralEarSide;
      }
      else
      {
        contraAlphaBinding.Converter = new EarColorConverter();
      }

      const double lineThickness = 1;

      var reflexLineSeries = new ScatterSplineSeries();
      foreach (var reflexPoint in reflexChartViewModel.ReflexPoints)
      {
        reflexLineSeries.DataPoints.Add(new Telerik.Charting.ScatterDataPoint {XValue = reflexPoint.X, YValue = reflexPoint.Y});
      }
      reflexLineSeries.SetBinding(ScatterLineSeries.StrokeProperty, contraAlphaBinding);
      reflexLineSeries.StrokeThickness = lineThickness;


      pointList.Add(reflexLineSeries);

      // Only the first reflex point gets the vertical target marker.
      var targetValue = reflexChartViewModel.ReflexPoints.FirstOrDefault();
      if (targetValue != null)
      {
        var min = reflexChartViewModel.YAxisRange.Minimum;
        // The step is 1% of the Y axis span, and the loop covers 11 steps either side. For
        // example, a range of 0 to 1 gives steps of 0.01 from Y−0.11 to Y+0.11, about 23 points.
        var increment = (reflexChartViewModel.YAxisRange.Maximum - min) / 100;
        var targetSectionList = new ScatterSplineSeries();
        for (var i = (targetValue.Y - increment * 11); i <= (targetValue.Y + increment * 11); i += increment)
        {
          targetSectionList.DataPoints.Add(new Telerik.Charting.ScatterDataPoint { XValue = targetValue.X, YValue = i });
        }
        // This is a fixed color, not bound to the ear like the reflex line.
        targetSectionList.Stroke = Brushes.Orange;
        pointList.Add(targetSectionList);
      }

      return pointList;

    }
  }
}
