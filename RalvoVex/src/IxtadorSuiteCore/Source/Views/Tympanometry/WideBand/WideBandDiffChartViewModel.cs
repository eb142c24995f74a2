/*
 * Builds the points, axes and labels for a chart of wide-band difference curves. UpdateData stores
 * the test and tab index, looks up the tab's WBDiffData through GetDiffData and rebuilds
 * ChartLines from its graph lines. It then raises DummyTrigger so the chart redraws once. The ear,
 * and so the line colour, is read live from the shared WideBandGraphConfiguration, whose Layout
 * changes are forwarded as Ear notices. ChartLines is one collection kept for the object's life
 * and only cleared and refilled; Dispose unhooks the configuration before releasing the rest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Telerik.Charting;

namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand
{
    /// <summary>
    /// The wide-band difference chart of a user tab: the curves of the tab's WBDiffData (the difference
    /// of two absorbance or reflectance curves, in percent) over 250 to 8000 Hz. Sibling of
    /// WideBandAbsorbanceChartViewModel; WideBandDiffChartSeriesProvider draws it with a zero line.
    /// </summary>
    public class WideBandDiffChartViewModel : ViewModel
    {
        #region constants

        private const int DiffXAxisMinimumValue = 250;

        private const int DiffXAxisMaximumValue = 8000;

        /// <summary>
        /// A difference of two percentages lies between -100 and 100.
        /// </summary>
        private const int DiffYAxisMinimumValue = -100;

        private const int DiffYAxisMaximumValue = 100;

        /// <summary>
        /// Number of equal steps the Y range is cut into; the constructor turns it into the tick
        /// interval.
        /// </summary>
        private const int DiffYAxisIntervalCount = 4;
        #endregion

        #region fields

        /// <summary>
        /// Wraps the shared graph configuration; its Layout is the ear, read by the Ear property
        /// and watched through OnLayoutChanged.
        /// </summary>
        private readonly PrincipalHolder<WideBandGraphConfiguration> configurationHolder;

        /// <summary>
        /// The trigger's value is never assigned in this class; UpdateData raises a change notice
        /// for it by name so bindings on it refresh after all lines are added.
        /// </summary>
        public static readonly string DummyTriggerPropertyName = GetPropertyName(x => x.DummyTrigger);

        public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);

        private static readonly string XAxisRangePropertyName = GetPropertyName(x => x.XAxisRange);

        private static readonly string XAxisLabelPropertyName = GetPropertyName(x => x.XAxisLabel);

        private static readonly string YAxisRangePropertyName = GetPropertyName(x => x.YAxisRange);

        private static readonly string YAxisLabelPropertyName = GetPropertyName(x => x.YAxisLabel);

        private static readonly string YAxisTickIntervalPropertyName = GetPropertyName(x => x.YAxisTickInterval);

        private static readonly string GraphTypePropertyName = GetPropertyName(x => x.GraphType);

        private static readonly string UserTabIndexPropertyName = GetPropertyName(x => x.UserTabIndex);

        private static readonly string ChartLinesPropertyName = GetPropertyName(x => x.ChartLines);

        private readonly Property<bool> dummyTriggerProperty;

        private readonly Property<DoubleRange> xAxisRangeProperty;

        private readonly Property<string> xAxisLabelProperty;

        private readonly Property<DoubleRange> yAxisRangeProperty;

        private readonly Property<string> yAxisLabelProperty;

        private readonly Property<double> yAxisTickIntervalProperty;

        private readonly Property<WbAbsGraphType> graphTypeProperty;

        private readonly Property<int> userTabIndexProperty;

        private readonly Property<ObservableCollection<TympanometryChartLine>> chartLinesProperty;

        private readonly PropertyFactory<WideBandDiffChartViewModel> propertyFactory;

        /// <summary>
        /// Test last passed to UpdateData; GetDiffData reads its user tabs, so it must be set
        /// before that call.
        /// </summary>
        private WideBandTympanometry wideBandTympanometry;
        #endregion

        #region construction

        public WideBandDiffChartViewModel(WideBandGraphConfiguration configuration)
        {
            configurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            configurationHolder.Add(p => p.Layout, OnLayoutChanged);

            propertyFactory = new PropertyFactory<WideBandDiffChartViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(XAxisRangePropertyName, out xAxisRangeProperty, new DoubleRange(DiffXAxisMinimumValue, DiffXAxisMaximumValue));
            propertyFactory.CreateProperty(XAxisLabelPropertyName, out xAxisLabelProperty, Resources.HzPhrase);
            propertyFactory.CreateProperty(YAxisRangePropertyName, out yAxisRangeProperty, new DoubleRange(DiffYAxisMinimumValue, DiffYAxisMaximumValue));
            // Integer arithmetic gives (100 - (-100)) / 4 = 50, so ticks fall at -100, -50, 0, 50
            // and 100.
            propertyFactory.CreateProperty<double>(YAxisTickIntervalPropertyName, out yAxisTickIntervalProperty, (DiffYAxisMaximumValue - DiffYAxisMinimumValue) / DiffYAxisIntervalCount);
            propertyFactory.CreateProperty(YAxisLabelPropertyName, out yAxisLabelProperty, Resources.AbsorbancePercentPhrase);
            propertyFactory.CreateProperty(GraphTypePropertyName, out graphTypeProperty);
            // -1 matches no case in GetDiffData, so until UpdateData supplies 1, 2 or 3 the chart
            // has no data.
            propertyFactory.CreateProperty(UserTabIndexPropertyName, out userTabIndexProperty, -1);
            propertyFactory.CreateProperty(ChartLinesPropertyName, out chartLinesProperty, new ObservableCollection<TympanometryChartLine>());
            propertyFactory.CreateProperty(DummyTriggerPropertyName, out dummyTriggerProperty);

            // Application.FindResource throws if a key is not found; the as cast leaves a brush
            // null when the resource is of another type.
            LeftEarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            RightEarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
        }
        #endregion

        #region properties

        /// <summary>
        /// Returns the instance itself so the view can bind a series provider to the view model.
        /// </summary>
        public WideBandDiffChartViewModel DataSeriesProvider => this;

        /// <summary>
        /// Read from the configuration on every get, so OnLayoutChanged only needs to raise the
        /// notice.
        /// </summary>
        public Ear Ear => configurationHolder.Principal.Layout;

        public string XAxisLabel => xAxisLabelProperty.Value;

        public DoubleRange XAxisRange { get => xAxisRangeProperty.Value; private set => xAxisRangeProperty.Value = value; }

        public string YAxisLabel => yAxisLabelProperty.Value;

        public DoubleRange YAxisRange => yAxisRangeProperty.Value;

        public double YAxisTickInterval => yAxisTickIntervalProperty.Value;

        public WbAbsGraphType GraphType { get => graphTypeProperty.Value; set => graphTypeProperty.Value = value; }

        public int UserTabIndex { get => userTabIndexProperty.Value; set => userTabIndexProperty.Value = value; }

        public ObservableCollection<TympanometryChartLine> ChartLines => chartLinesProperty.Value;

        public bool DummyTrigger => dummyTriggerProperty.Value;

        /// <summary>
        /// The brushes are looked up in the constructor; like FontSize, they are plain properties
        /// that raise no change notice when set.
        /// </summary>
        public Brush LeftEarBrush { get; set; }

        public Brush RightEarBrush { get; set; }

        public double FontSize { get; set; }
        #endregion

        #region methods

        /// <summary>
        /// Shows the difference curves of user tab 1, 2 or 3 of the test. A null test, another index,
        /// or a tab that holds no WBDiffData leaves the chart empty.
        /// </summary>
        public void UpdateData(WideBandTympanometry wideBandTympanometryTest, int userTabIndex)
        {
            // Both fields are stored before GetDiffData, which reads them.
            wideBandTympanometry = wideBandTympanometryTest;
            UserTabIndex = userTabIndex;

            // Clears the previous curves, including any added by AddBlankSeries, before the new
            // ones are added.
            DisposeChartLines();
            var wbDiffData = GetDiffData();
            // A null WBDiffData makes the comparison false, so an empty chart still gets the
            // Absorbance type.
            GraphType = Equals(wbDiffData?.WbAbsGraphType, WbAbsGraphType.Reflectance) ? WbAbsGraphType.Reflectance : WbAbsGraphType.Absorbance;
            // Labels are blanked when no data is found, so an empty chart shows no axis titles.
            yAxisLabelProperty.Value = wbDiffData == null
                ? String.Empty
                : Equals(GraphType, WbAbsGraphType.Reflectance) ? Resources.ReflectancePercentPhrase : Resources.AbsorbancePercentPhrase;
            xAxisLabelProperty.Value = wbDiffData == null ? String.Empty : Resources.HzPhrase;

            // The left ear uses LeftEarBrush; any other Ear value falls to RightEarBrush.
            var chartLineStroke = Equals(Ear, Ear.Left) ? LeftEarBrush : RightEarBrush;
            // One chart line per graph line, and each XyPair becomes a point with the same X and
            // Y; a null WBDiffData yields an empty sequence and no lines.
            foreach (var wideBandGraphLine in wbDiffData?.WideBandGraphLines ?? Enumerable.Empty<WideBandGraphLine>())
            {
                var points = new ObservableCollection<ScatterDataPoint>(
                    wideBandGraphLine.XyPairs.Select(xyPair => new ScatterDataPoint { XValue = xyPair.X, YValue = xyPair.Y }));
                ChartLines.Add(new TympanometryChartLine { DataPointCollection = points, LineStroke = chartLineStroke, LineStrokeThickness = 1 });
            }

            // ChartLines stays the same collection object, so its own property never changes; this
            // notice signals that the refill is complete.
            RaisePropertyChangedEvent(DummyTriggerPropertyName);
        }

        /// <summary>
        /// Picks user tab 1, 2 or 3 by UserTabIndex; a missing test or tab, or a tab whose Item is
        /// another type, gives null.
        /// </summary>
        private WBDiffData GetDiffData()
        {
            switch (UserTabIndex)
            {
                case 1:
                    return wideBandTympanometry?.WBUserTab1?.Item as WBDiffData;
                case 2:
                    return wideBandTympanometry?.WBUserTab2?.Item as WBDiffData;
                case 3:
                    return wideBandTympanometry?.WBUserTab3?.Item as WBDiffData;
                default:
                    return null;
            }
        }

        public static string GetPropertyName(Expression<Func<WideBandDiffChartViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Adds points on a transparent, zero-thickness line, so they sit in ChartLines but draw
        /// nothing visible.
        /// </summary>
        public void AddBlankSeries(List<XyPair> seriesPoints)
        {
            // Does not clear ChartLines, so blank series join whatever UpdateData built and are
            // removed by the next UpdateData or Dispose. A null list throws from Select.
            var scatterLineCollection = new ObservableCollection<ScatterDataPoint>(
                seriesPoints.Select(xyPair => new ScatterDataPoint { XValue = xyPair.X, YValue = xyPair.Y }));
            ChartLines.Add(new TympanometryChartLine { DataPointCollection = scatterLineCollection, LineStroke = Brushes.Transparent, LineStrokeThickness = 0 });
        }

        private void OnLayoutChanged(object sender, PropertyChangedEventArgs args)
        {
            // Ear has no stored value of its own, so a notice is all a layout change needs.
            RaisePropertyChangedEvent(EarPropertyName);
        }

        private void DisposeChartLines()
        {
            // Each point collection is emptied before the list is cleared, so a view still holding
            // one sees it empty.
            foreach (var chartLine in ChartLines)
            {
                chartLine.DataPointCollection?.Clear();
            }

            ChartLines.Clear();
        }

        public override void Dispose()
        {
            // Unsubscribes first, while the holder is still alive to remove the handler.
            configurationHolder.Remove(p => p.Layout, OnLayoutChanged);
            base.Dispose();
            propertyFactory.Dispose();
            configurationHolder.Dispose();
            DisposeChartLines();
            XAxisRange?.Dispose();
            YAxisRange?.Dispose();
        }
        #endregion
    }
}
