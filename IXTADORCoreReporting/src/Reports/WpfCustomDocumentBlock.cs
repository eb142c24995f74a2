/*
 * Base for the blocks that turn part of a template into document pages. Subclasses return their
 * pages through a callback, either asynchronously or synchronously. The shared helpers refresh
 * charts inside a block's visual tree before the pages are captured. Telerik cartesian charts get
 * their audiogram annotations and a layout pass, and LiveCharts cartesian charts get their axes
 * and series copied from the chart's view model. Then each chart is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCoreReporting.Source.Interfaces;
using Ixtador.Audiogram.ViewModels;
using LiveCharts.Wpf;
using LiveCharts;
using LiveCharts.Wpf.Charts.Base;
using Brushes = System.Windows.Media.Brushes;

namespace ValbeLia.IxtadorCoreReporting.Reports
{
  public abstract class WpfCustomDocumentBlock : IDisposable
  {
    public abstract void GetPagesAsync(Size pageSize, MarginSettings marginSettings, Action<List<CustomDocumentPage>> callback);
    public abstract List<CustomDocumentPage> GetPagesSynchronous(Size pageSize, MarginSettings marginSettings, Action<List<CustomDocumentPage>> callback);
    public abstract void Dispose();

    #region Chart Stuff
    protected void InvalidateCharts(DependencyObject parent)
    {
      UpdateTelerikCharts(parent);
      this.UpdateLiveCharts(parent);
    }

    private static void UpdateTelerikCharts(DependencyObject parent)
    {
      IEnumerable<RadCartesianChart> telerikCharts = FindChildren<RadCartesianChart>(parent);
      foreach (RadCartesianChart chart in telerikCharts)
      {
        // Annotations are assigned from the audiogram view model, then the dispatcher is pumped so
        // the chart can process them before it is invalidated.
        if (chart.AnnotationsProvider != null)
        {
          SpeechAudiogramViewModel audiogramViewModel = chart.DataContext as SpeechAudiogramViewModel;
          if (audiogramViewModel != null)
          {
            chart.AnnotationsProvider.Source = audiogramViewModel.AnnotationModels;
            PushDispatcherFrame(chart.AnnotationsProvider.Dispatcher);
          }
        }

        chart.InvalidateVisual();
        chart.UpdateLayout();
      }
    }

    private void UpdateLiveCharts(DependencyObject parent)
    {
      IEnumerable<CartesianChart> chartsView = FindChildren<CartesianChart>(parent);
      foreach (CartesianChart chart in chartsView)
      {
        ChartInfoViewModel chartViewModel = chart.DataContext as ChartInfoViewModel;
        if (chartViewModel != null)
        {
          // Set chart properties according to datacontext
          Axis yLeftAxis = chart.AxisY.FirstOrDefault();
          if (yLeftAxis != null)
          {
            if (chartViewModel.YAxisRange != null)
            {
              yLeftAxis.MinValue = chartViewModel.YAxisRange.Minimum;
              yLeftAxis.MaxValue = chartViewModel.YAxisRange.Maximum;
            }
            // A step of zero or less becomes NaN, the axis default, leaving the step to the chart;
            // an absent range leaves the axis limits untouched.
            yLeftAxis.Separator.Step = chartViewModel.YAxisStep > 0 ? chartViewModel.YAxisStep : double.NaN;
            yLeftAxis.LabelFormatter = chartViewModel.YLabelFormatter;
            yLeftAxis.Title = chartViewModel.YAxisLabel;
          }

          Axis xAxis = chart.AxisX.FirstOrDefault();
          if (xAxis != null)
          {
            if (chartViewModel.XAxisRange != null)
            {
              xAxis.MinValue = chartViewModel.XAxisRange.Minimum;
              xAxis.MaxValue = chartViewModel.XAxisRange.Maximum;
            }

            xAxis.Separator.Step = chartViewModel.XAxisStep > 0 ? chartViewModel.XAxisStep : double.NaN;
            xAxis.Title = chartViewModel.XAxisLabel;
          }

          // Series are swapped only when the view model asks for it, so other charts keep the
          // series already bound.
          if (chartViewModel.UpdateSeriesForReports)
            chart.Series = chartViewModel.SeriesCollection;
        }

        // Charts without a ChartInfoViewModel are still redrawn and laid out.
        chart.Update(true, true);
        chart.UpdateLayout();
      }
    }

    /// <summary>
    /// Depth-first search in child order; a match is collected but not searched further, so a T
    /// nested inside another T is not returned. A null parent gives an empty list.
    /// </summary>
    protected static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
    {
      List<T> level = new List<T>();
      if (parent == null)
        return level;

      int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
      for (int i = 0; i < childrenCount; i++)
      {
        DependencyObject child = VisualTreeHelper.GetChild(parent, i);
        if (child as T == null)
        {
          level.AddRange(FindChildren<T>(child));
        }
        else
        {
          level.Add((T)child);
        }
      }

      return level;
    }

    /// <summary>
    /// Runs a nested message loop that ends when a Background-priority item runs, so all queued
    /// work of higher priority, such as layout and rendering, is processed first; the caller blocks
    /// until then.
    /// </summary>
    private static void PushDispatcherFrame(Dispatcher dispatcher)
    {
      var frame = new DispatcherFrame();
      dispatcher.BeginInvoke(
        System.Windows.Threading.DispatcherPriority.Background, new Action(() => { frame.Continue = false; }));
      Dispatcher.PushFrame(frame);
    }
    #endregion
  }
}
