/*
 * Attaches to a Telerik RadCartesianChart and rebuilds its series when either of two bound values
 * changes: a data object (SeriesDataProvider) and an ISeriesProvider that adds series to the
 * chart. Setting either property moves the PropertyChanged subscription from the old value to the
 * new one and calls UpdateSeries at once. After that, a "DummyTrigger" notification from the data
 * object, or any notification from the series provider, runs UpdateSeries again. UpdateSeries
 * first seeds a blank series on certain chart view model types, then passes the chart and the data
 * object to the series provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Screening;
using ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand;

namespace ValbeLia.IxtadorSuiteCore.Views
{
    public class IxtadorAutoSeriesGeneratorBehavior : System.Windows.Interactivity.Behavior<RadCartesianChart>
    {
        /// <summary>
        /// Registered with RegisterAttached but read and written through the instance wrapper
        /// below. It is typed as object so any view model can be supplied, and its change callback
        /// does the subscription work.
        /// </summary>
        public static readonly DependencyProperty SeriesDataProviderProperty =
            DependencyProperty.RegisterAttached("SeriesDataProvider", typeof(object), typeof(IxtadorAutoSeriesGeneratorBehavior),
                new PropertyMetadata(null, OnSeriesDataProviderChanged));

        public object SeriesDataProvider
        {
            get { return GetValue(SeriesDataProviderProperty); }
            set { SetValue(SeriesDataProviderProperty, value); }
        }

        /// <summary>
        /// Ignores targets that are not this behavior. Unhooking the old value before hooking the
        /// new one stops a replaced data object from still triggering updates on this chart. The
        /// final UpdateSeries call handles the new value even if it never raises notifications.
        /// </summary>
        private static void OnSeriesDataProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var attachedBehavior = d as IxtadorAutoSeriesGeneratorBehavior;
            if (attachedBehavior == null) return;
            var oldNotifyingData = e.OldValue as INotifyPropertyChanged;
            if (oldNotifyingData != null)
                oldNotifyingData.PropertyChanged -= attachedBehavior.OnSeriesDataProviderPropertyChanged;
            var notifyingData = e.NewValue as INotifyPropertyChanged;
            if (notifyingData != null)
                notifyingData.PropertyChanged += attachedBehavior.OnSeriesDataProviderPropertyChanged;
            attachedBehavior.UpdateSeries();
        }

        private void OnSeriesDataProviderPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only this one property name causes a rebuild; the data object's other notifications
            // are ignored.
            if ("DummyTrigger".Equals(propertyChangedEventArgs.PropertyName))
            {
                // Invoke runs UpdateSeries synchronously on the behavior's dispatcher thread, so
                // the chart is updated on its own thread even when the notification comes from
                // another one; the raising thread blocks until it finishes.
                Dispatcher.Invoke(new Action(UpdateSeries));
            }
        }

        public static readonly DependencyProperty SeriesProviderProperty =
            DependencyProperty.RegisterAttached("SeriesProvider", typeof(ISeriesProvider),
                typeof(IxtadorAutoSeriesGeneratorBehavior), new PropertyMetadata(null, OnSeriesProviderChanged));

        public ISeriesProvider SeriesProvider
        {
            get { return (ISeriesProvider) GetValue(SeriesProviderProperty); }
            set { SetValue(SeriesProviderProperty, value); }
        }

        /// <summary>
        /// Same rewiring as OnSeriesDataProviderChanged, but for the series provider, and its
        /// handler reacts to every property name.
        /// </summary>
        private static void OnSeriesProviderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var attachedBehavior = d as IxtadorAutoSeriesGeneratorBehavior;
            if (attachedBehavior == null) return;
            var oldNotifyingData = e.OldValue as INotifyPropertyChanged;
            if (oldNotifyingData != null)
                oldNotifyingData.PropertyChanged -= attachedBehavior.OnSeriesProviderPropertyChanged;
            var notifyingData = e.NewValue as INotifyPropertyChanged;
            if (notifyingData != null)
                notifyingData.PropertyChanged += attachedBehavior.OnSeriesProviderPropertyChanged;
            attachedBehavior.UpdateSeries();
        }

        private void OnSeriesProviderPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Unlike the data-object handler, this calls UpdateSeries on the raising thread
            // without going through the Dispatcher.
            UpdateSeries();
        }

        /// <summary>
        /// Returns without effect until there is an associated chart and both providers are
        /// non-null; a later provider change or notification is then needed to build the series.
        /// </summary>
        public void UpdateSeries()
        {
            var seriesProvider = SeriesProvider;
            var seriesDataProvider = SeriesDataProvider;
            var associatedChart = AssociatedObject;
            if (associatedChart == null || seriesProvider == null || seriesDataProvider == null) return;

            // GetType equality matches only the exact type, so a subclass of one of these view
            // models skips the blank-series step. A matching branch passes AddBlankSeries a
            // one-point list at (XAxisRange.Minimum, YAxisRange.Minimum).
            if (seriesDataProvider.GetType() == typeof(TympanometryChartViewModel))
            {
                if (seriesDataProvider is TympanometryChartViewModel viewModel)
                {
                    var points = new List<XyPair> { new XyPair(viewModel.XAxisRange.Minimum, viewModel.YAxisRange.Minimum) };
                    viewModel.AddBlankSeries(points);
                    foreach (var point in points)
                        point.Dispose();
                }
            }

            if (seriesDataProvider.GetType() == typeof(ScreeningChartViewModel))
            {
                if (seriesDataProvider is ScreeningChartViewModel viewModel)
                {
                    var points = new List<XyPair> { new XyPair(viewModel.XAxisRange.Minimum, viewModel.YAxisRange.Minimum) };
                    viewModel.AddBlankSeries(points);
                    foreach (var point in points)
                        point.Dispose();
                }
            }
            
            if (seriesDataProvider.GetType() == typeof(MultiHzDeltaChartViewModel))
            {
                if (seriesDataProvider is MultiHzDeltaChartViewModel viewModel)
                {
                    var points = new List<XyPair> { new XyPair(viewModel.XAxisRange.Minimum, viewModel.YAxisRange.Minimum) };
                    viewModel.AddBlankSeries(points);
                    foreach (var point in points)
                        point.Dispose();
                }
            }
            
            if (seriesDataProvider.GetType() == typeof(WideBandWBTChartViewModel))
            {
                if (seriesDataProvider is WideBandWBTChartViewModel viewModel)
                {
                    var points = new List<XyPair> { new XyPair(viewModel.XAxisRange.Minimum, viewModel.YAxisRange.Minimum) };
                    viewModel.AddBlankSeries(points);
                    foreach (var point in points)
                        point.Dispose();
                }
            }
            
            if (seriesDataProvider.GetType() == typeof(WideBandAbsorbanceChartViewModel))
            {
                if (seriesDataProvider is WideBandAbsorbanceChartViewModel viewModel)
                {
                    var points = new List<XyPair> { new XyPair(viewModel.XAxisRange.Minimum, viewModel.YAxisRange.Minimum) };
                    viewModel.AddBlankSeries(points);
                }
            }
            
            if (seriesDataProvider.GetType() == typeof(WideBandDiffChartViewModel))
            {
                if (seriesDataProvider is WideBandDiffChartViewModel viewModel)
                {
                    var points = new List<XyPair> { new XyPair(viewModel.XAxisRange.Minimum, viewModel.YAxisRange.Minimum) };
                    viewModel.AddBlankSeries(points);
                    foreach (var point in points)
                        point.Dispose();
                }
            }
            
            // Reached for every data object type, after any blank series has been added above.
            seriesProvider.AddSeries(associatedChart, seriesDataProvider);
        }
    }
}
