/*
 * Holds what a Telerik chart needs to draw the ETF perforated tympanometry result for one ear:
 * axis ranges, labels, tick intervals and first ticks, and the chart lines built from the test's
 * XY pairs. The ear comes from the configuration's Layout. The test is looked up in the data
 * provider's session on construction and again whenever Layout changes. Each refresh runs
 * UpdateAxis before UpdateLines and then raises a change notice: DummyTrigger after the public
 * UpdateData, DataSeriesProvider after a layout change. Bindable values are Property objects made
 * by one PropertyFactory, which routes their changes to OnPropertyChangedEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.ETF {
    public class EtfPerforatedChartViewModel : ViewModel {
        /// <summary>
        /// Only the change notice for this name is used; the backing value is never assigned
        /// anywhere in this class.
        /// </summary>
        public static readonly string DummyTriggerPropertyName = GetPropertyName(x => x.DummyTrigger);
        private readonly Property<bool> dummyTriggerProperty;
        private readonly PrincipalHolder<EtfPerforatedConfiguration> configurationHolder;
        private readonly PrincipalHolder<IDataProvider> dataProviderHolder;
        private readonly Property<DoubleRange> xAxisRangeProperty;
        private readonly Property<DoubleRange> yAxisRangeProperty;
        private readonly Property<decimal> xAxisFirstTickProperty;
        private readonly Property<decimal> yAxisFirstTickProperty;
        private readonly Property<string> xAxisLabelProperty;
        private readonly Property<string> yAxisLabelProperty;
        private readonly Property<double> xAxisMajorTickIntervalProperty;
        private readonly Property<double> yAxisMajorTickIntervalProperty;
        private readonly Property<ObservableCollection<XyPair>> linesProperty;
        private readonly Property<ObservableCollection<TympanometryChartLine>> tympanometryChartLines;
        /// <summary>
        /// Holds the test currently shown, which is null when the session has no test for the
        /// configured ear.
        /// </summary>
        private readonly PrincipalHolder<EtfPerforatedTympanometry> etfPerfHolder;
        private readonly PropertyFactory<EtfPerforatedChartViewModel> propertyFactory;
        public EtfPerforatedChartViewModel(EtfPerforatedConfiguration configuration, IDataProvider dataProvider) {
            etfPerfHolder = new PrincipalHolder<EtfPerforatedTympanometry>();

            configurationHolder = new PrincipalHolder<EtfPerforatedConfiguration>(configuration);
            // Subscribing here means every later Layout change looks up the test again and redraws
            // through OnLayoutChanged.
            configurationHolder.Add(p => p.Layout, OnLayoutChanged);

            // Every property must exist before the UpdateData call at the end of the constructor,
            // because UpdateAxis and UpdateLines write to them.
            propertyFactory = new PropertyFactory<EtfPerforatedChartViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(XAxisRangePropertyName, out xAxisRangeProperty);
            propertyFactory.CreateProperty(YAxisRangePropertyName, out yAxisRangeProperty);
            propertyFactory.CreateProperty(XAxisFirstTickPropertyName, out xAxisFirstTickProperty);
            propertyFactory.CreateProperty(YAxisFirstTickPropertyName, out yAxisFirstTickProperty);
            propertyFactory.CreateProperty(XAxisLabelPropertyName, out xAxisLabelProperty);
            propertyFactory.CreateProperty(YAxisLabelPropertyName, out yAxisLabelProperty);
            propertyFactory.CreateProperty(XAxisMajorTickIntervalPropertyName, out xAxisMajorTickIntervalProperty);
            propertyFactory.CreateProperty(YAxisMajorTickIntervalPropertyName, out yAxisMajorTickIntervalProperty);
            // Lines and ChartLines start as empty collections, so their getters do not return null
            // and UpdateLines can clear ChartLines straight away.
            propertyFactory.CreateProperty(LinesPropertyName, out linesProperty, new ObservableCollection<XyPair>());
            propertyFactory.CreateProperty(TympanometryChartLinesPropertyName, out tympanometryChartLines, new ObservableCollection<TympanometryChartLine>());
            propertyFactory.CreateProperty(DummyTriggerPropertyName, out dummyTriggerProperty);

            // dataProvider is checked by VerifyMandatoryArgument before it is used. If the session
            // is null or holds no test for this ear, UpdateData is not called, and the axis
            // properties are not set here.
            dataProviderHolder = new PrincipalHolder<IDataProvider>(dataProvider.VerifyMandatoryArgument(nameof(dataProvider)));
            //initialize etfPerforatedTymp                                                                                              
            var etfPerforatedTympanometry = dataProvider.Session?.FindTest<EtfPerforatedTympanometry>(x => Equals(x.Ear, configuration.Layout));
            if (etfPerforatedTympanometry != null) UpdateData(etfPerforatedTympanometry);
        }

        private static readonly string DataSeriesProviderPropertyName = GetPropertyName(x => x.DataSeriesProvider);
        /// <summary>
        /// Returns the instance itself, so raising its change notice in UpdateData() lets listeners
        /// bound to it see a change even though the object stays the same.
        /// </summary>
        public EtfPerforatedChartViewModel DataSeriesProvider => this;
        /// <summary>
        /// The ear shown is the configured Layout; the test is found by matching its ear to this
        /// value.
        /// </summary>
        public Ear Ear => configurationHolder.Principal.Layout;

        #region Chart Bindings

        private static readonly string XAxisRangePropertyName = GetPropertyName(x => x.XAxisRange);
        private static readonly string YAxisRangePropertyName = GetPropertyName(x => x.YAxisRange);
        private static readonly string XAxisFirstTickPropertyName = GetPropertyName(x => x.XAxisFirstTick);
        private static readonly string YAxisFirstTickPropertyName = GetPropertyName(x => x.YAxisFirstTick);
        private static readonly string XAxisLabelPropertyName = GetPropertyName(x => x.XAxisLabel);
        private static readonly string YAxisLabelPropertyName = GetPropertyName(x => x.YAxisLabel);
        private static readonly string XAxisMajorTickIntervalPropertyName = GetPropertyName(x => x.XAxisMajorTickInterval);
        private static readonly string YAxisMajorTickIntervalPropertyName = GetPropertyName(x => x.YAxisMajorTickInterval);
        private static readonly Unit DefaultUnit = Unit.DaPa;

        public string XAxisLabel {
            get { return xAxisLabelProperty.Value; }
            set { xAxisLabelProperty.Value = value; }
        }
        public string YAxisLabel {
            get { return yAxisLabelProperty.Value; }
            set { yAxisLabelProperty.Value = value; }
        }
        public DoubleRange XAxisRange {
            get { return xAxisRangeProperty.Value; }
            set { xAxisRangeProperty.Value = value; }
        }
        public DoubleRange YAxisRange {
            get { return yAxisRangeProperty.Value; }
            set { yAxisRangeProperty.Value = value; }
        }
        public decimal XAxisFirstTick {
            get { return xAxisFirstTickProperty.Value; }
            set { xAxisFirstTickProperty.Value = value; }
        }
        public decimal YAxisFirstTick {
            get { return yAxisFirstTickProperty.Value; }
            set { yAxisFirstTickProperty.Value = value; }
        }
        public double XAxisMajorTickInterval {
            get { return xAxisMajorTickIntervalProperty.Value; }
            set { xAxisMajorTickIntervalProperty.Value = value; }
        }
        public double YAxisMajorTickInterval {
            get { return yAxisMajorTickIntervalProperty.Value; }
            set { yAxisMajorTickIntervalProperty.Value = value; }
        }
        private static readonly string LinesPropertyName = GetPropertyName(x => x.Lines);
        public ObservableCollection<XyPair> Lines => linesProperty.Value;

        private static readonly string TympanometryChartLinesPropertyName = GetPropertyName(x => x.ChartLines);
        public ObservableCollection<TympanometryChartLine> ChartLines => tympanometryChartLines.Value;
        
        public bool DummyTrigger=> dummyTriggerProperty.Value;

        /// <summary>
        /// These are plain auto-properties. UpdateAxis sets them only when a test exists, and they
        /// raise no change notice.
        /// </summary>
        public int YAxisTickCount { get; set; }
        public int XAxisTickCount { get; set; }
        #endregion Chart Bindings

        /// <summary>
        /// Refresh after a layout change. With no test found, the axes keep their previous values
        /// while the lines are cleared.
        /// </summary>
        private void UpdateData() {
            if (etfPerfHolder.Principal != null) UpdateAxis(etfPerfHolder.Principal);
            UpdateLines();
            RaisePropertyChangedEvent(DataSeriesProviderPropertyName);
        }

        /// <summary>
        /// Public entry point: stores the test, then rebuilds the axes and the lines. A null test
        /// is accepted: UpdateAxis falls back to its defaults and UpdateLines leaves ChartLines
        /// empty.
        /// </summary>
        public void UpdateData(EtfPerforatedTympanometry etfTympanometry) {
            etfPerfHolder.Principal = etfTympanometry;
            UpdateAxis(etfTympanometry);
            UpdateLines();
            RaisePropertyChangedEvent(DummyTriggerPropertyName);
        }

        /// <summary>
        /// Derives all axis settings from the test, falling back to fixed defaults. X runs from 0
        /// to the test's Timebase in seconds, which is 30000 ms or 30 s by default, with 5 s ticks.
        /// Y uses the test's minimum and maximum, 0 to 400 with 50-unit ticks when no values are
        /// available.
        /// </summary>
        private void UpdateAxis(EtfPerforatedTympanometry etfTympanometry) {
            yAxisLabelProperty.Value = DefaultUnit.ToString();
            var x = 5.0;
            var y = 50.0;
            xAxisLabelProperty.Value = "Seconds";
            var maximumTimebase = new Millisecond(30000);
            if (etfTympanometry != null) {
                maximumTimebase = etfTympanometry.GetValue(uuu => uuu.Timebase, new Millisecond(30000));
            }
            xAxisRangeProperty.Value = new DoubleRange(0, maximumTimebase.Seconds);
            XAxisFirstTick = Convert.ToDecimal(XAxisRange.Minimum);

            if (etfTympanometry != null && !double.IsNaN(etfTympanometry.XAxisTickInterval)) {
                x = etfTympanometry.XAxisTickInterval;
            }
            xAxisMajorTickIntervalProperty.Value = x;

            // Equals on boxed doubles treats NaN as equal to NaN, so this check matches the IsNaN
            // check used for X.
            if (etfTympanometry != null && !Equals(etfTympanometry.YAxisTickInterval, double.NaN)) {
                y = etfTympanometry.YAxisTickInterval;
            }
            yAxisMajorTickIntervalProperty.Value = y;
            // If either bound is NaN, whether because no test was given or because the test's own
            // values are NaN, the 0 to 400 default range is used.
            double etfYMin = Double.NaN;
            double etfYMax = Double.NaN;
            if (etfTympanometry != null) {
                etfYMin = etfTympanometry.GetValue(uuu => uuu.YAxisMinimum, 0);
                etfYMax = etfTympanometry.GetValue(uuu => uuu.YAxisMaximum, 0);
            }
            var yAxis = !double.IsNaN(etfYMin) && !double.IsNaN(etfYMax) ? new ScaleRange(etfYMin, etfYMax) : new ScaleRange(0.0, 400.0);
            yAxisRangeProperty.Value = new DoubleRange(yAxis.Minimum, yAxis.Maximum);
            // For TympStar results, the range is widened by 10 according to the maximum pressure:
            // a value of 400 raises the Y maximum and a value of -600 lowers the Y minimum.
            if (Equals(etfTympanometry?.OriginatingDevice, TympanometerTypes.TympStar)) {
                if (Equals(etfTympanometry.MaximumPressure.Value, 400)) {
                    yAxisRangeProperty.Value.Maximum = yAxisRangeProperty.Value.Maximum + 10;
                }
                if (Equals(etfTympanometry.MaximumPressure.Value, -600)) {
                    yAxisRangeProperty.Value.Minimum = yAxisRangeProperty.Value.Minimum - 10;
                }
            }

            // Picks the first Y tick. It is the minimum when the range ends at 0, the maximum when
            // the range starts at 0, and the minimum otherwise. A bound widened by 10 above is
            // stepped back, so a range of -610 to 0 gives a first tick of -600 and a range of 0 to
            // 410 gives 400.
            if (Equals(YAxisRange.Maximum, 0.0)) {
                YAxisFirstTick = Convert.ToDecimal(YAxisRange.Minimum);
                if (Equals(YAxisRange.Minimum, -610.0)) {
                    YAxisFirstTick = Convert.ToDecimal(YAxisRange.Minimum + 10);
                }
            } else if (Equals(YAxisRange.Minimum, 0.0)) {
                YAxisFirstTick = Convert.ToDecimal(YAxisRange.Maximum);
                if (Equals(YAxisRange.Maximum, 410.0)) {
                    YAxisFirstTick = Convert.ToDecimal(YAxisRange.Maximum - 10);
                }
            } else {
                YAxisFirstTick = Convert.ToDecimal(YAxisRange.Minimum);
            }

            if (etfTympanometry != null) {
                XAxisTickCount = etfTympanometry.XAxisTickCount;
                YAxisTickCount = etfTympanometry.YAxisTickCount;
            }
        }
        /// <summary>
        /// Rebuilds ChartLines as at most one line from the current test's XY pairs, blue for the
        /// left ear and red otherwise. Clearing first means a missing test leaves no lines, which
        /// the series provider draws as one invisible point.
        /// </summary>
        private void UpdateLines() {
            ChartLines.Clear();
            if (etfPerfHolder.Principal == null) return;
            var color = Equals(etfPerfHolder.Principal.Ear, Ear.Left) ? System.Windows.Media.Brushes.Blue : System.Windows.Media.Brushes.Red;
            var dataPointCollection = new ObservableCollection<Telerik.Charting.ScatterDataPoint>();
            foreach (var point in etfPerfHolder.Principal.XyPairs) {
                dataPointCollection.Add(new Telerik.Charting.ScatterDataPoint {
                    XValue = point.X,
                    YValue = point.Y
                });
            }

            ChartLines.Add(new TympanometryChartLine {
                DataPointCollection = dataPointCollection,
                LineStroke = color,
                LineStrokeThickness = 1
            });
        }
        /// <summary>
        /// Layout changed: look up the test for the new ear, which may be null, then refresh. Ear
        /// is announced last so bindings on it, such as the series colour, update.
        /// </summary>
        private void OnLayoutChanged(object sender, PropertyChangedEventArgs e) {
            etfPerfHolder.Principal = dataProviderHolder.Principal?.Session?.FindTest<EtfPerforatedTympanometry>(x => Equals(x.Ear, configurationHolder.Principal.Layout));
            UpdateData();
            RaisePropertyChangedEvent(nameof(Ear));
        }

        /// <summary>
        /// Hides the base GetPropertyName so that property-name lambdas are typed against this
        /// class.
        /// </summary>
        public static new string GetPropertyName(System.Linq.Expressions.Expression<Func<EtfPerforatedChartViewModel, object>> propertyExpression) {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Disposes the base first, then the property factory and each holder, and finally empties
        /// both collections.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            propertyFactory.Dispose();
            configurationHolder.Dispose();
            dataProviderHolder.Dispose();
            etfPerfHolder.Dispose();
            ChartLines.Clear();
            Lines.Clear();
        }
    }
}
