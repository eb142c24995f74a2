namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand
{
    #region Usings

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Media;
    using Configuration;
    using Domain.ModelEntities;
    using IxtadorCore.Framework;
    using IxtadorCore.Framework.Property;
    using IxtadorCore.Domain.Model;
    using IxtadorSuiteCore.Properties;
    using IxtadorSuiteCore.Views.Tympanometry;
    using IxtadorTympanometry.Domain.Model;
    using IxtadorTympanometry.Domain.ModelEntities;
    using NLog;
    using Telerik.Charting;
    using IxtadorCore.Util;
    using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
    using Convert = System.Convert;

    #endregion

    /// <seealso cref="ValbeLia.IxtadorCore.Framework.ViewModel" />
    public class WideBandWBTChartViewModel : ViewModel
    {
        #region Properties

        /// <summary>
        /// The dummy trigger property name
        /// </summary>
        public static readonly string DummyTriggerPropertyName = GetPropertyName(x => x.DummyTrigger);

        /// <summary>
        /// The ear property name
        /// </summary>
        public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);

        /// <summary>
        /// The x axis range property name
        /// </summary>
        private static readonly string XAxisRangePropertyName = GetPropertyName(x => x.XAxisRange);

        /// <summary>
        /// The x axis first tick property name
        /// </summary>
        private static readonly string XAxisFirstTickPropertyName = GetPropertyName(x => x.XAxisFirstTick);

        /// <summary>
        /// The x axis tick interval property name
        /// </summary>
        private static readonly string XAxisTickIntervalPropertyName = GetPropertyName(x => x.XAxisTickInterval);

        /// <summary>
        /// The x axis minor tick count property name
        /// </summary>
        private static readonly string XAxisMinorTickCountPropertyName = GetPropertyName(x => x.XAxisMinorTickCount);

        /// <summary>
        /// The x axis label property name
        /// </summary>
        private static readonly string XAxisLabelPropertyName = GetPropertyName(x => x.XAxisLabel);

        /// <summary>
        /// The y axis range property name
        /// </summary>
        private static readonly string YAxisRangePropertyName = GetPropertyName(x => x.YAxisRange);

        /// <summary>
        /// The y axis label property name
        /// </summary>
        private static readonly string YAxisLabelPropertyName = GetPropertyName(x => x.YAxisLabel);

        /// <summary>
        /// The y axis first tick property name
        /// </summary>
        private static readonly string YAxisFirstTickPropertyName = GetPropertyName(x => x.YAxisFirstTick);

        /// <summary>
        /// The y axis tick interval property name
        /// </summary>
        private static readonly string YAxisTickIntervalPropertyName = GetPropertyName(x => x.YAxisTickInterval);

        /// <summary>
        /// The y axis minor tick count property name
        /// </summary>
        private static readonly string YAxisMinorTickCountPropertyName = GetPropertyName(x => x.YAxisMinorTickCount);

        /// <summary>
        /// The is wide band user data property name
        /// </summary>
        private static readonly string IsWideBandUserDataPropertyName = GetPropertyName(x => x.IsWideBandUserData);

        /// <summary>
        /// The user tab index property name
        /// </summary>
        private static readonly string UserTabIndexPropertyName = GetPropertyName(x => x.UserTabIndex);

        /// <summary>
        /// The tympanometry chart lines property name
        /// </summary>
        private static readonly string TympanometryChartLinesPropertyName = GetPropertyName(x => x.ChartLines);

        /// <summary>
        /// The wb tympanogram x axis minimum value
        /// </summary>
        private const int WBTXAxisMinimumValue = -400;

        /// <summary>
        /// The wb tympanogram x axis maximum value
        /// </summary>
        private const int WBTXAxisMaximumValue = 200;

        /// <summary>
        /// The wb tympanogram x axis tick interval
        /// </summary>
        private const int WBTXAxisTickInterval = 100;

        /// <summary>
        /// The wb tympanogram x axis interval count
        /// </summary>
        private const int WBTXAxisIntervalCount = 6;

        /// <summary>
        /// The wb tympanogram y axis minimum value
        /// </summary>
        private const int WBTYAxisMinimumValue = 0;

        /// <summary>
        /// The wb tympanogram y axis maximum value
        /// </summary>
        private const int WBTYAxisMaximumValue = 100;

        /// <summary>
        /// The wb tympanogram y axis tick interval
        /// </summary>
        private const int WBTYAxisTickInterval = 25;

        /// <summary>
        /// The wb tympanogram y axis interval count
        /// </summary>
        private const int WBTYAxisIntervalCount = 4;

        /// <summary>
        /// The configuration holder
        /// </summary>
        private readonly PrincipalHolder<WideBandGraphConfiguration> configurationHolder;

        /// <summary>
        /// The dummy trigger property
        /// </summary>
        private readonly Property<bool> dummyTriggerProperty;

        /// <summary>
        /// The ear property
        /// </summary>
        private readonly Property<Ear> earProperty;

        /// <summary>
        /// The x axis range property
        /// </summary>
        private readonly Property<DoubleRange> xAxisRangeProperty;

        /// <summary>
        /// The x axis first tick property
        /// </summary>
        private readonly Property<decimal> xAxisFirstTickProperty;

        /// <summary>
        /// The x axis tick interval property
        /// </summary>
        private readonly Property<double> xAxisTickIntervalProperty;

        /// <summary>
        /// The x axis minor tick count property
        /// </summary>
        private readonly Property<double> xAxisMinorTickCountProperty;

        /// <summary>
        /// The x axis label property
        /// </summary>
        private Property<string> xAxisLabelProperty;

        /// <summary>
        /// The y axis range property
        /// </summary>
        private readonly Property<DoubleRange> yAxisRangeProperty;

        /// <summary>
        /// The y axis label property
        /// </summary>
        private readonly Property<string> yAxisLabelProperty;

        /// <summary>
        /// The y axis first tick property
        /// </summary>
        private readonly Property<decimal> yAxisFirstTickProperty;

        /// <summary>
        /// The y axis tick interval property
        /// </summary>
        private readonly Property<double> yAxisTickIntervalProperty;

        /// <summary>
        /// The y axis minor tick count property
        /// </summary>
        private readonly Property<double> yAxisMinorTickCountProperty;

        /// <summary>
        /// The is wide band user data property
        /// </summary>
        private readonly Property<bool> isWideBandUserDataProperty;

        /// <summary>
        /// The user tab index property
        /// </summary>
        private readonly Property<int> userTabIndexProperty;

        /// <summary>
        /// The tympanogram chart lines property
        /// </summary>
        private readonly Property<ObservableCollection<TympanometryChartLine>>
            tympanometryChartLines;

        /// <summary>
        /// The property factory
        /// </summary>
        private readonly PropertyFactory<WideBandWBTChartViewModel> propertyFactory;

        /// <summary>
        /// The wide band tympanometry
        /// </summary>
        private WideBandTympanometry wideBandTympanometry;

        #endregion

        #region ConstructorWbtChart

        /// <summary>
        /// Creates a new instance of the WideBandWBTChartViewModel class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public WideBandWBTChartViewModel(WideBandGraphConfiguration configuration)
        {
            configurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            // When Layout changes, Ear is raised again, because Ear reads the configuration
            // directly rather than earProperty.
            configurationHolder.Add(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));
            // This keeps earProperty in step with the configuration's Layout. Dispose detaches the
            // handler.
            configurationHolder.Principal.PropertyChanged += PrincipalOnPropertyChanged;
            this.OriginalDevice = TympanometerTypes.TympStarPro2;
            // The factory must exist before any CreateProperty call. Value changes of the created
            // properties are reported through OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<WideBandWBTChartViewModel>(this.OnPropertyChangedEvent);

            if (earProperty == null)
            {
                // earProperty starts from the configuration's Layout.
                this.propertyFactory.CreateProperty(EarPropertyName, out this.earProperty, configuration.Layout);
            }
            else
            {
                this.earProperty.Value = configuration.Layout;
            }

            this.propertyFactory.CreateProperty(
                XAxisRangePropertyName,
                out this.xAxisRangeProperty,
                new DoubleRange(WBTXAxisMinimumValue, WBTXAxisMaximumValue));
            // The first tick is derived from the range minimum just created, so the x range must
            // be created before this call.
            this.propertyFactory.CreateProperty(
                XAxisFirstTickPropertyName,
                out this.xAxisFirstTickProperty,
                Convert.ToDecimal(this.xAxisRangeProperty.Value.Minimum));
            this.propertyFactory.CreateProperty(
                XAxisTickIntervalPropertyName,
                out this.xAxisTickIntervalProperty,
                WBTXAxisTickInterval);
            this.propertyFactory.CreateProperty(XAxisMinorTickCountPropertyName, out this.xAxisMinorTickCountProperty);
            // The initial label comes from Unit.DaPa. UpdateXAxis replaces it with the resource
            // phrase.
            this.propertyFactory.CreateProperty(
                XAxisLabelPropertyName,
                out this.xAxisLabelProperty,
                Unit.DaPa.ToString());
            this.propertyFactory.CreateProperty(
                YAxisRangePropertyName,
                out this.yAxisRangeProperty,
                new DoubleRange(WBTYAxisMinimumValue, WBTYAxisMaximumValue));
            // The first tick is derived from the y range minimum, so the y range must already
            // exist.
            this.propertyFactory.CreateProperty(
                YAxisFirstTickPropertyName,
                out this.yAxisFirstTickProperty,
                Convert.ToDecimal(this.yAxisRangeProperty.Value.Minimum));
            this.propertyFactory.CreateProperty(
                YAxisTickIntervalPropertyName,
                out this.yAxisTickIntervalProperty,
                WBTYAxisTickInterval);
            this.propertyFactory.CreateProperty(YAxisMinorTickCountPropertyName, out this.yAxisMinorTickCountProperty);
            this.propertyFactory.CreateProperty(
                YAxisLabelPropertyName,
                out this.yAxisLabelProperty,
                Resources.AbsorbancePercentPhrase);
            this.propertyFactory.CreateProperty(
                IsWideBandUserDataPropertyName,
                out this.isWideBandUserDataProperty,
                false);
            // -1 means no saved tab is selected. UpdateData without a tab index resets to this
            // value.
            this.propertyFactory.CreateProperty(UserTabIndexPropertyName, out this.userTabIndexProperty, -1);
            this.propertyFactory.CreateProperty(
                TympanometryChartLinesPropertyName,
                out this.tympanometryChartLines,
                new ObservableCollection<TympanometryChartLine>());
            this.propertyFactory.CreateProperty(DummyTriggerPropertyName, out this.dummyTriggerProperty);
            // Application.Current must be set, and each key must resolve, or FindResource throws.
            // A resource that is not a Brush gives null.
            this.LeftEarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            this.RightEarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
            this.CustomFreqAvgLineBrush = Application.Current.FindResource("WbAbsChartPeakLineBrush") as Brush;
            this.IsReportDesignMode = false;
        }

        /// <summary>
        /// Gets the data series provider.
        /// </summary>
        /// <value>
        /// The data series provider.
        /// </value>
        public WideBandWBTChartViewModel DataSeriesProvider => this;

        /// <summary>
        /// Gets the ear.
        /// </summary>
        /// <value>
        /// The ear.
        /// </value>
        public Ear Ear => this.configurationHolder.Principal.Layout;

        /// <summary>
        /// Gets the x axis label.
        /// </summary>
        /// <value>
        /// The x axis label.
        /// </value>
        public string XAxisLabel => this.xAxisLabelProperty.Value;

        /// <summary>
        /// Gets the first tick on the x axis.
        /// </summary>
        /// <value>
        /// The x axis first tick.
        /// </value>
        public decimal XAxisFirstTick
        {
            get => this.xAxisFirstTickProperty.Value;
            private set => this.xAxisFirstTickProperty.Value = value;
        }

        /// <summary>
        /// Gets the x axis tick interval.
        /// </summary>
        /// <value>
        /// The x axis tick interval.
        /// </value>
        public double XAxisTickInterval => this.xAxisTickIntervalProperty.Value;

        /// <summary>
        /// Gets the x axis minor tick count.
        /// </summary>
        /// <value>
        /// The x axis minor tick count.
        /// </value>
        public double XAxisMinorTickCount
        {
            get => this.xAxisMinorTickCountProperty.Value;
            private set => this.xAxisMinorTickCountProperty.Value = value;
        }

        /// <summary>
        /// Gets the x axis range.
        /// </summary>
        /// <value>
        /// The x axis range.
        /// </value>
        public DoubleRange XAxisRange
        {
            get => this.xAxisRangeProperty.Value;
            private set => this.xAxisRangeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the y axis label.
        /// </summary>
        /// <value>
        /// The y axis label.
        /// </value>
        public string YAxisLabel
        {
            get => this.yAxisLabelProperty.Value;
            set => this.yAxisLabelProperty.Value = value;
        }

        /// <summary>
        /// Gets the y axis range.
        /// </summary>
        /// <value>
        /// The y axis range.
        /// </value>
        public DoubleRange YAxisRange
        {
            get => this.yAxisRangeProperty.Value;
            private set => this.yAxisRangeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the first tick on the y axis.
        /// </summary>
        /// <value>
        /// The y axis first tick.
        /// </value>
        public decimal YAxisFirstTick
        {
            get => this.yAxisFirstTickProperty.Value;
            set => this.yAxisFirstTickProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the y tick interval.
        /// </summary>
        /// <value>
        /// The y axis tick interval.
        /// </value>
        public double YAxisTickInterval
        {
            get => this.yAxisTickIntervalProperty.Value;
            set => this.yAxisTickIntervalProperty.Value = value;
        }

        /// <summary>
        /// Gets the y minor tick count.
        /// </summary>
        /// <value>
        /// The y axis minor tick count.
        /// </value>
        public double YAxisMinorTickCount
        {
            get => this.yAxisMinorTickCountProperty.Value;
            private set => this.yAxisMinorTickCountProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is wide band user data.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is wide band user data; otherwise, <c>false</c>.
        /// </value>
        public bool IsWideBandUserData
        {
            get => this.isWideBandUserDataProperty.Value;
            set => this.isWideBandUserDataProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the index of the user tab.
        /// </summary>
        /// <value>
        /// The index of the user tab.
        /// </value>
        public int UserTabIndex
        {
            get => this.userTabIndexProperty.Value;
            set => this.userTabIndexProperty.Value = value;
        }

        /// <summary>
        /// Gets the chart lines.
        /// </summary>
        /// <value>
        /// The chart lines.
        /// </value>
        public ObservableCollection<TympanometryChartLine> ChartLines => this.tympanometryChartLines.Value;

        /// <summary>
        /// Gets or sets the original device.
        /// </summary>
        /// <value>
        /// The original device.
        /// </value>
        public TympanometerTypes OriginalDevice { get; set; }

        /// <summary>
        /// Gets the dummy trigger.
        /// </summary>
        /// <value>
        /// The dummy trigger.
        /// </value>
        public bool DummyTrigger => this.dummyTriggerProperty.Value;

        /// <summary>
        /// Gets or sets the colour of the left ear brush.
        /// </summary>
        /// <value>
        /// The colour of the left ear brush.
        /// </value>
        public Brush LeftEarBrush { get; set; }

        /// <summary>
        /// Gets or sets the right ear brush.
        /// </summary>
        /// <value>
        /// The right ear brush.
        /// </value>
        public Brush RightEarBrush { get; set; }

        /// <summary>
        /// Gets or sets the custom frequency average line brush.
        /// </summary>
        /// <value>
        /// The custom frequency average line brush.
        /// </value>
        public Brush CustomFreqAvgLineBrush { get; set; }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>
        /// The size of the font.
        /// </value>
        public double FontSize { get; set; }

        /// <summary>
        /// Gets a value indicating whether this session is from noah.
        /// </summary>
        /// <value>
        /// <c>true</c> if this session is from noah; otherwise, <c>false</c>.
        /// </value>
        public bool IsSessionFromNoah => false;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is report design mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is report design mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsReportDesignMode { get; set; }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Updates the wide band tympanometry data.
        /// </summary>
        /// <param name="wideBandTympanometryTest">The wide band tympanometry test.</param>
        public void UpdateData(WideBandTympanometry wideBandTympanometryTest)
        {
            // IsWideBandUserData and UserTabIndex must be set before UpdateData() runs, because
            // BuildChartLines picks its source from them. This overload always returns to the main
            // result with no tab selected.
            this.wideBandTympanometry = wideBandTympanometryTest;
            this.isWideBandUserDataProperty.Value = false;
            this.userTabIndexProperty.Value = -1;
            this.UpdateData();
        }

        /// <summary>
        /// Updates the wide band tympanometry data.
        /// </summary>
        /// <param name="wideBandTympanometryTest">The wide band tympanometry test.</param>
        /// <param name="userTabIndex">Index of the user tab.</param>
        public void UpdateData(WideBandTympanometry wideBandTympanometryTest, int userTabIndex)
        {
            // Only tab indices 1, 2 and 3 draw anything. Any other value leaves the chart empty.
            // User-tab mode still needs the main WbtAveragePeak and its graph lines to be
            // non-null, or UpdateLines and BuildChartLines return before a tab is read.
            this.wideBandTympanometry = wideBandTympanometryTest;
            this.isWideBandUserDataProperty.Value = true;
            this.userTabIndexProperty.Value = userTabIndex;
            this.UpdateData();
        }

        #endregion

        #region Privates

        /// <summary>
        /// Handles the PropertyChanged event of the Principal control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="propertyChangedEventArgs">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void PrincipalOnPropertyChanged(
            object sender,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The value is assigned only when it differs, so unrelated configuration changes raise
            // no Ear notification.
            if (!Equals(this.configurationHolder.Principal.Layout, this.earProperty.Value))
            {
                this.earProperty.Value = this.configurationHolder.Principal.Layout;
            }
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        private void UpdateData()
        {
            this.UpdateLines();
            this.UpdateXAxis();
            this.UpdateYAxis();
            // DummyTrigger's value is never set here; raising its name is a refresh signal sent
            // after lines and both axes are updated, so a listener sees the finished state.
            this.RaisePropertyChangedEvent(DummyTriggerPropertyName);
        }

        /// <summary>
        /// Updates the x axis.
        /// </summary>
        private void UpdateXAxis()
        {
            // The old range is read before the replacement is assigned and disposed only
            // afterwards, so the property never holds a disposed instance while bindings may still
            // read it.
            var xAxisRangeProvided = this.XAxisRange;
            this.XAxisRange = new DoubleRange(WBTXAxisMinimumValue, WBTXAxisMaximumValue);

            // The first tick is taken from the new range minimum, so labels start at -400.
            this.XAxisFirstTick = Convert.ToDecimal(this.XAxisRange.Minimum);
            // With -400 to 200 and 6 intervals, (200 - (-400)) / 6 = 100. That gives major ticks
            // at -400, -300, ..., 200, matching the constructor's WBTXAxisTickInterval.
            this.xAxisTickIntervalProperty.Value = (this.XAxisRange.Maximum - this.XAxisRange.Minimum) / WBTXAxisIntervalCount;
            this.xAxisLabelProperty.Value = Resources.daPaPhrase;
            // One minor tick sits between neighbouring major ticks.
            this.xAxisMinorTickCountProperty.Value = 1;
            xAxisRangeProvided?.Dispose();
        }

        /// <summary>
        /// Updates the y axis.
        /// </summary>
        private void UpdateYAxis()
        {
            // As on the x axis, the previous range is disposed only after the new one is in place.
            var yAxisRangeProvided = this.YAxisRange;
            this.YAxisRange = new DoubleRange(WBTYAxisMinimumValue, WBTYAxisMaximumValue);

            // The first tick is taken from the new range minimum, so labels start at 0.
            this.YAxisFirstTick = Convert.ToDecimal(this.YAxisRange.Minimum);
            // With 0 to 100 and 4 intervals, (100 - 0) / 4 = 25. That gives ticks at 0, 25, 50, 75
            // and 100, matching WBTYAxisTickInterval.
            this.yAxisTickIntervalProperty.Value = (this.YAxisRange.Maximum - this.YAxisRange.Minimum) / WBTYAxisIntervalCount;
            this.yAxisLabelProperty.Value = Resources.AbsorbancePercentPhrase;
            yAxisRangeProvided?.Dispose();
        }

        /// <summary>
        /// Updates the lines.
        /// </summary>
        private void UpdateLines()
        {
            // Lines are cleared before the early returns, so no stale curves from a previous test
            // remain when the new data is missing. Series added through AddBlankSeries are removed
            // here too.
            this.ChartLines.Clear();

            if (this.wideBandTympanometry == null)
            {
                this.xAxisLabelProperty.Value = string.Empty;
                this.yAxisLabelProperty.Value = string.Empty;
                return;
            }

            // Without an average peak there is nothing to plot, even in user-tab mode.
            if (this.wideBandTympanometry.WbtAveragePeak == null)
            {
                this.xAxisLabelProperty.Value = string.Empty;
                this.yAxisLabelProperty.Value = string.Empty;
                return;
            }

            this.BuildChartLines();
        }

        /// <summary>
        /// Gets the wide band tympanometry test.
        /// </summary>
        public WideBandTympanometry GetWideBandTympanometryTest()
        {
            return this.wideBandTympanometry;
        }

        /// <summary>
        /// Creates an empty chart line with the same style as the given one.
        /// </summary>
        /// <param name="template">The chart line whose style is copied.</param>
        private static TympanometryChartLine NewChartLineLike(TympanometryChartLine template)
        {
            return new TympanometryChartLine
            {
                LineStroke = template.LineStroke,
                LineStrokeThickness = template.LineStrokeThickness,
                LineDashArray = template.LineDashArray,
                DataPointCollection = new ObservableCollection<ScatterDataPoint>(),
            };
        }

        /// <summary>
        /// Builds the chart lines.
        /// </summary>
        private void BuildChartLines()
        {
            // These repeat UpdateLines's checks and also need WideBandGraphLines. Any failed check
            // leaves ChartLines empty.
            if (wideBandTympanometry == null)
            {
                return;
            }

            if (this.wideBandTympanometry.WbtAveragePeak == null)
            {
                return;
            }

            if (this.wideBandTympanometry.WbtAveragePeak.WideBandGraphLines == null)
            {
                return;
            }

            // Average and frequency-average lines take the ear colour. Any Layout other than
            // Ear.Left gets the right-ear brush.
            Brush lineStroke = Equals(this.Ear, Ear.Left) ? this.LeftEarBrush : this.RightEarBrush;
            // The dash pattern is 3 on and 2 off, in multiples of the stroke thickness. This sets
            // the frequency-average line apart from the solid average line.
            var freqAvgDash = new DoubleCollection { 3, 2 };

            var wideBandAverageChartLine = new TympanometryChartLine()
            {
                LineStroke = lineStroke,
                LineStrokeThickness = 1.0,
                LineDashArray = null,
            };
            // This makes sure a point collection exists before any point is added.
            if (wideBandAverageChartLine.DataPointCollection == null)
            {
                wideBandAverageChartLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();
            }

            var wideBandFreqAvgChartLine = new TympanometryChartLine()
            {
                LineStroke = lineStroke,
                LineStrokeThickness = 1.0,
                LineDashArray = freqAvgDash,
            };
            if (wideBandFreqAvgChartLine.DataPointCollection == null)
            {
                wideBandFreqAvgChartLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();
            }

            // The custom average line always uses its own brush, whatever the ear.
            var wideBandCustomFreqAvgChartLine = new TympanometryChartLine()
            {
                LineStroke = this.CustomFreqAvgLineBrush,
                LineStrokeThickness = 1.0,
                LineDashArray = null,
            };
            if (wideBandCustomFreqAvgChartLine.DataPointCollection == null)
            {
                wideBandCustomFreqAvgChartLine.DataPointCollection =
                    new ObservableCollection<ScatterDataPoint>();
            }

            // Each of the three chart lines above collects the points of one source line. Once a
            // chart line is added to ChartLines, a fresh line with the same style takes its place.
            WbtAveragePeak wbtAveragePeakToUse = null;
            WideBandGraphLine wideBandGraphLineScreener;
            bool containsWbtAvgLine;
            bool containsWbtFreqLine;
            bool containsWbtCustomAvgLine;
            int? lineWithPoints;

            switch (this.IsWideBandUserData)
            {
                case false:
                    {
                        foreach (WideBandGraphLine wideBandGraphLine in this.wideBandTympanometry.WbtAveragePeak.WideBandGraphLines)
                        {
                            wideBandGraphLineScreener = new WideBandGraphLine();
                            wideBandGraphLineScreener = wideBandGraphLine;
                            containsWbtAvgLine = Equals(
                                wideBandGraphLine.WbAbsGraphLineType,
                                WbAbsGraphLineType.WBTAvgLine);
                            containsWbtFreqLine = Equals(
                                wideBandGraphLine.WbAbsGraphLineType,
                                WbAbsGraphLineType.WBTFreqLine);
                            containsWbtCustomAvgLine = Equals(
                               wideBandGraphLine.WbAbsGraphLineType,
                               WbAbsGraphLineType.WBTCustAvgLine);

                            if (wideBandGraphLineScreener != null)
                            {
                                // lineWithPoints is null when XyPairs is null. The lifted
                                // comparison null > 0 is false, so such a line adds no points.
                                lineWithPoints = wideBandGraphLineScreener.XyPairs?.ToList().Count;

                                if (lineWithPoints > 0)
                                {
                                    // Points are enumerated from a ToList copy, not from the
                                    // source collection itself.
                                    foreach (XyPair xyPair in wideBandGraphLineScreener?.XyPairs?.ToList())
                                    {
                                        var xVal = xyPair.X;
                                        var yVal = xyPair.Y;

                                        // A source line whose type is none of the three known
                                        // types adds no points and no chart line.
                                        if (containsWbtAvgLine)
                                        {
                                            wideBandAverageChartLine.DataPointCollection.Add(
                                                new ScatterDataPoint
                                                {
                                                    XValue = xVal,
                                                    YValue = yVal,
                                                });
                                        }
                                        else if (containsWbtFreqLine)
                                        {
                                            wideBandFreqAvgChartLine.DataPointCollection.Add(
                                                new ScatterDataPoint
                                                {
                                                    XValue = xVal,
                                                    YValue = yVal,
                                                });
                                        }
                                        else if (containsWbtCustomAvgLine)
                                        {
                                            wideBandCustomFreqAvgChartLine.DataPointCollection.Add(
                                                new ScatterDataPoint
                                                {
                                                    XValue = xVal,
                                                    YValue = yVal,
                                                });
                                        }
                                    }

                                    // A chart line is added to ChartLines only once it holds at
                                    // least one point, so empty series are never plotted.
                                    if (containsWbtAvgLine)
                                    {
                                        if (wideBandAverageChartLine.DataPointCollection.ToList().Count > 0)
                                        {
                                            this.ChartLines.Add(wideBandAverageChartLine);
                                            wideBandAverageChartLine = NewChartLineLike(wideBandAverageChartLine);
                                        }
                                    }
                                    else if (containsWbtFreqLine)
                                    {
                                        if (wideBandFreqAvgChartLine.DataPointCollection.ToList().Count > 0)
                                        {
                                            this.ChartLines.Add(wideBandFreqAvgChartLine);
                                            wideBandFreqAvgChartLine = NewChartLineLike(wideBandFreqAvgChartLine);
                                        }
                                    }
                                    else if (containsWbtCustomAvgLine)
                                    {
                                        if (wideBandCustomFreqAvgChartLine.DataPointCollection.ToList().Count > 0)
                                        {
                                            this.ChartLines.Add(wideBandCustomFreqAvgChartLine);
                                            wideBandCustomFreqAvgChartLine = NewChartLineLike(wideBandCustomFreqAvgChartLine);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    break;

                case true:
                    {
                        // Each index maps to one saved tab. A missing tab, or a tab whose Item is
                        // not a WbtAveragePeak, leaves wbtAveragePeakToUse null, and nothing is
                        // drawn.
                        if (this.userTabIndexProperty.Value == 1)
                        {
                            wbtAveragePeakToUse = this.wideBandTympanometry.WBUserTab1?.Item as WbtAveragePeak;
                        }

                        if (this.userTabIndexProperty.Value == 2)
                        {
                            wbtAveragePeakToUse = this.wideBandTympanometry.WBUserTab2?.Item as WbtAveragePeak;
                        }

                        if (this.userTabIndexProperty.Value == 3)
                        {
                            wbtAveragePeakToUse = this.wideBandTympanometry.WBUserTab3?.Item as WbtAveragePeak;
                        }

                        if (wbtAveragePeakToUse != null)
                        {
                            // A saved tab with a null or empty graph-line list draws nothing.
                            if (wbtAveragePeakToUse.WideBandGraphLines != null
                                && wbtAveragePeakToUse.WideBandGraphLines.Count > 0)
                            {
                                foreach (WideBandGraphLine wideBandGraphLine in
                                    wbtAveragePeakToUse.WideBandGraphLines)
                                {
                                    containsWbtAvgLine = Equals(
                                        wideBandGraphLine.WbAbsGraphLineType,
                                        WbAbsGraphLineType.WBTAvgLine);
                                    containsWbtFreqLine = Equals(
                                        wideBandGraphLine.WbAbsGraphLineType,
                                        WbAbsGraphLineType.WBTFreqLine);
                                    containsWbtCustomAvgLine = Equals(
                                       wideBandGraphLine.WbAbsGraphLineType,
                                       WbAbsGraphLineType.WBTCustAvgLine);

                                    var wideBandGraphLine2 = new WideBandGraphLine();
                                    wideBandGraphLine2 = wideBandGraphLine;

                                    if (wideBandGraphLine2 != null)
                                    {
                                        // A null XyPairs gives null here, and null > 0 is false,
                                        // so the line contributes no points.
                                        lineWithPoints = wideBandGraphLine2.XyPairs?.ToList().Count;

                                        if (lineWithPoints > 0)
                                        {
                                            foreach (XyPair xyPair in wideBandGraphLine2?.XyPairs?.ToList())
                                            {
                                                var xVal = xyPair.X;
                                                var yVal = xyPair.Y;

                                                if (containsWbtAvgLine)
                                                {
                                                    wideBandAverageChartLine.DataPointCollection.Add(
                                                        new ScatterDataPoint
                                                        {
                                                            XValue = xVal,
                                                            YValue = yVal,
                                                        });
                                                }
                                                else if (containsWbtFreqLine)
                                                {
                                                    wideBandFreqAvgChartLine.DataPointCollection.Add(
                                                        new ScatterDataPoint
                                                        {
                                                            XValue = xVal,
                                                            YValue = yVal,
                                                        });
                                                }
                                                else if (containsWbtCustomAvgLine)
                                                {
                                                    wideBandCustomFreqAvgChartLine.DataPointCollection.Add(
                                                        new ScatterDataPoint
                                                        {
                                                            XValue = xVal,
                                                            YValue = yVal,
                                                        });
                                                }
                                            }
                                        }
                                    }

                                    // In this branch the add step runs even for a source line
                                    // without pairs. The point-count check still keeps empty chart
                                    // lines out.
                                    if (containsWbtAvgLine)
                                    {
                                        if (wideBandAverageChartLine.DataPointCollection.ToList().Count > 0)
                                        {
                                            this.ChartLines.Add(wideBandAverageChartLine);
                                            wideBandAverageChartLine = NewChartLineLike(wideBandAverageChartLine);
                                        }
                                    }
                                    else if (containsWbtFreqLine)
                                    {
                                        if (wideBandFreqAvgChartLine.DataPointCollection.ToList().Count > 0)
                                        {
                                            this.ChartLines.Add(wideBandFreqAvgChartLine);
                                            wideBandFreqAvgChartLine = NewChartLineLike(wideBandFreqAvgChartLine);
                                        }
                                    }
                                    else if (containsWbtCustomAvgLine
                                             && wideBandCustomFreqAvgChartLine.DataPointCollection.ToList().Count > 0)
                                    {
                                        this.ChartLines.Add(wideBandCustomFreqAvgChartLine);
                                        wideBandCustomFreqAvgChartLine = NewChartLineLike(wideBandCustomFreqAvgChartLine);
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        public static string GetPropertyName(
            Expression<System.Func<WideBandWBTChartViewModel, object>> propertyExpression)
        {
            // The static name fields use this, so renaming a property also renames its change
            // notification.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Adds the blank series.
        /// </summary>
        /// <param name="seriesPoints">The series points.</param>
        public void AddBlankSeries(List<XyPair> seriesPoints)
        {
            // The points are copied into a new collection, so later changes to seriesPoints do not
            // reach the chart. A null list throws in the foreach.
            var pointsForSeries = new ObservableCollection<ScatterDataPoint>();

            foreach (XyPair xyPair in seriesPoints)
            {
                pointsForSeries.Add(new ScatterDataPoint
                {
                    XValue = xyPair.X,
                    YValue = xyPair.Y,
                });
            }

            // A transparent, zero-thickness line takes part in the chart without drawing a visible
            // stroke. The next UpdateData clears it along with all other lines.
            this.ChartLines.Add(
                new TympanometryChartLine
                {
                    DataPointCollection = pointsForSeries,
                    LineStroke = Brushes.Transparent,
                    LineStrokeThickness = 0,
                });
        }

        /// <summary>
        /// Disposes the chart lines.
        /// </summary>
        private void DisposeChartLines()
        {
            // Each line's points are cleared before the list itself is cleared.
            if (this.ChartLines != null && this.ChartLines.Count > 0)
            {
                foreach (TympanometryChartLine tympanometryChartLine in this.ChartLines)
                {
                    tympanometryChartLine.DataPointCollection?.Clear();
                }
            }

            this.ChartLines?.Clear();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
            // This is the counterpart of the Layout registration made in the constructor. It must
            // run while configurationHolder is still alive.
            this.configurationHolder.Remove(p => p.Layout, (c, d) => this.RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));
            // The handler is detached before the holder is disposed on the next line.
            this.configurationHolder.Principal.PropertyChanged -= this.PrincipalOnPropertyChanged;
            this.configurationHolder?.Dispose();
            this.DisposeChartLines();
            // These are the ranges last assigned by the axis updates. Earlier ones were already
            // disposed there.
            this.XAxisRange?.Dispose();
            this.YAxisRange?.Dispose();
            this.propertyFactory?.Dispose();
            // The base class is disposed last, after every member that may still raise property
            // changes.
            base.Dispose();
        }

        #endregion

        /// <summary>
        /// The logger
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
