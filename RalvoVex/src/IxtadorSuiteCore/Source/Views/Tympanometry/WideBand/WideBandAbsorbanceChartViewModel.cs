/*
 * Holds the state behind a wideband absorbance or reflectance chart: fixed axes from 250 to 8000
 * Hz and from 0 to 100 percent, plus two observable collections of chart lines built from a
 * WideBandTympanometry measurement or from one of its three saved user tabs. A caller picks the
 * source with one of the two public UpdateData overloads. Each overload records the source, the
 * user-data flag and the tab index, and sets GraphType and ShowNorm. It then runs the private
 * UpdateData, which rebuilds the lines, then the X axis, then the Y axis, and finally raises a
 * change for DummyTrigger. The Layout of the shared WideBandGraphConfiguration decides the ear and
 * so the colour of the measured curve. Every bindable value lives in a Property created by one
 * PropertyFactory, which reports changes through OnPropertyChangedEvent. Dispose unhooks the
 * configuration, disposes the factory and holder, empties every line and disposes both axis
 * ranges.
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
using NLog;
using Telerik.Charting;

namespace ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand
{
    /// <summary>
    /// The chart is only ever filled by UpdateData or AddBlankSeries. Until one of them runs, the
    /// axes show their constructor defaults and both line collections are empty.
    /// </summary>
    public class WideBandAbsorbanceChartViewModel : ViewModel
    {
        #region constants 

        /// <summary>
        /// The X axis spans 250 to 8000 Hz. Norm points below the minimum are dropped when bands
        /// are built.
        /// </summary>
        private const int ABSXAxisMinimumValue = 250;

        /// <summary>
        /// The upper end of the X range. It is used both when the constructor creates the range and
        /// each time UpdateXAxis rebuilds it.
        /// </summary>
        private const int ABSXAxisMaximumValue = 8000;

        /// <summary>
        /// The lower end of the Y range. UpdateYAxis copies it into YAxisFirstTick, so the first Y
        /// tick sits at 0.
        /// </summary>
        private const int ABSYAxisMinimumValue = 0;

        /// <summary>
        /// The Y axis is a percentage from 0 to 100 for both absorbance and reflectance.
        /// </summary>
        private const int ABSYAxisMaximumValue = 100;

        /// <summary>
        /// This is only the starting tick interval passed in the constructor. UpdateYAxis replaces
        /// it with the value computed from the range and ABSYAxisIntervalCount, which comes out the
        /// same, 25.
        /// </summary>
        private const int ABSYAxisTickInterval = 25;

        /// <summary>
        /// Used to derive the Y tick interval from the range: 100 / 4 = 25.
        /// </summary>
        private const int ABSYAxisIntervalCount = 4;
        #endregion

        #region fields

        /// <summary>
        /// Wraps the configuration passed to the constructor. Its Layout is the single source for
        /// Ear and for the measured-curve brush, and Dispose disposes the holder after removing the
        /// Layout subscription.
        /// </summary>
        private readonly PrincipalHolder<WideBandGraphConfiguration> configurationHolder;

        /// <summary>
        /// This name is public and is the only property change raised directly at the end of every
        /// rebuild, so outside code can watch it to learn that lines and axes are complete.
        /// </summary>
        public static readonly string DummyTriggerPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.DummyTrigger);

        /// <summary>
        /// No code in this class assigns a value to this property; only the change notification
        /// raised under its name carries meaning.
        /// </summary>
        private readonly Property<bool> dummyTriggerProperty;

        public static readonly string EarPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.Ear);

        /// <summary>
        /// A notifying copy of configuration Layout. It is kept equal to Layout by
        /// PrincipalOnPropertyChanged, while the public Ear property reads Layout itself.
        /// </summary>
        private readonly Property<Ear> earProperty;

        /// <summary>
        /// Each name is taken from a lambda over the matching property, so renaming the property
        /// keeps the string used for change notification in step.
        /// </summary>
        private static readonly string XAxisRangePropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.XAxisRange);

        private readonly Property<DoubleRange> xAxisRangeProperty;

        private static readonly string XAxisFirstTickPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.XAxisFirstTick);

        private readonly Property<decimal> xAxisFirstTickProperty;

        private static readonly string XAxisTickIntervalPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.XAxisTickInterval);

        private readonly Property<double> xAxisTickIntervalProperty;

        private static readonly string XAxisMinorTickCountPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.XAxisMinorTickCount);

        private readonly Property<double> xAxisMinorTickCountProperty;

        private static readonly string XAxisLabelPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.XAxisLabel);

        /// <summary>
        /// Written by the constructor, by UpdateLines, which blanks it, and by UpdateXAxis, which
        /// sets it back to the Hz text.
        /// </summary>
        private Property<string> xAxisLabelProperty;

        private static readonly string YAxisRangePropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.YAxisRange);

        private readonly Property<DoubleRange> yAxisRangeProperty;

        private static readonly string YAxisLabelPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.YAxisLabel);

        private readonly Property<string> yAxisLabelProperty;

        private static readonly string YAxisFirstTickPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.YAxisFirstTick);

        private readonly Property<decimal> yAxisFirstTickProperty;

        private static readonly string YAxisTickIntervalPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.YAxisTickInterval);

        private readonly Property<double> yAxisTickIntervalProperty;

        private static readonly string YAxisMinorTickCountPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.YAxisMinorTickCount);

        private readonly Property<double> yAxisMinorTickCountProperty;

        private static readonly string IsWideBandUserDataPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.IsWideBandUserData);

        private readonly Property<bool> isWideBandUserDataProperty;

        private static readonly string GraphTypePropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.GraphType);

        /// <summary>
        /// Read by UpdateYAxis to pick the Y label. BuildChartLines does not read it, so the points
        /// drawn are the same for both graph types and only the label differs.
        /// </summary>
        private readonly Property<WbAbsGraphType> graphTypeProperty;

        private static readonly string ShowNormPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.ShowNorm);

        private readonly Property<bool> showNormProperty;

        private static readonly string UserTabIndexPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.UserTabIndex);

        private readonly Property<int> userTabIndexProperty;

        private static readonly string TympanometryChartLinesPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.ChartLines);

        /// <summary>
        /// The collection instance is created once in the constructor and never replaced.
        /// UpdateLines clears and refills it, so bindings to ChartLines keep pointing at the same
        /// object.
        /// </summary>
        private readonly Property<ObservableCollection<TympanometryChartLine>> tympanometryChartLines;

        private static readonly string NormChartLinesPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(x => x.NormChartLines);

        /// <summary>
        /// Receives only the shaded bands built from two or four norm lines; a single norm line
        /// goes into ChartLines instead.
        /// </summary>
        private readonly Property<ObservableCollection<TympanometryChartLine>> normChartLines;

        /// <summary>
        /// Must exist before any CreateProperty call, and every property it creates reports changes
        /// through OnPropertyChangedEvent. Dispose disposes it before the chart lines are cleared.
        /// </summary>
        private readonly PropertyFactory<WideBandAbsorbanceChartViewModel> propertyFactory;

        /// <summary>
        /// The measurement being shown, set by both public UpdateData overloads and read by
        /// UpdateLines and BuildChartLines. When it is null, UpdateLines leaves the chart empty.
        /// </summary>
        private WideBandTympanometry wideBandTympanometry;
        #endregion

        #region logger

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region construction

        /// <summary>
        /// The constructor needs a running WPF Application, because it reads brushes through
        /// Application.Current. The configuration is dereferenced at once for Layout, so a null
        /// argument fails here.
        /// </summary>
        public WideBandAbsorbanceChartViewModel(WideBandGraphConfiguration configuration)
        {
            configurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            // A change of Layout raises a change for Ear, so bindings to Ear follow the
            // configuration.
            configurationHolder.Add(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));
            // Any property change on the configuration, not only Layout, runs the handler, and the
            // handler compares values before writing.
            configurationHolder.Principal.PropertyChanged += PrincipalOnPropertyChanged;

            // Set to one fixed tympanometer type here; nothing else in this class reads or changes
            // it.
            OriginalDevice = TympanometerTypes.TympStarPro2;

            // The factory has to be created before the CreateProperty calls below, because each
            // call hands it the out field to fill.
            propertyFactory = new PropertyFactory<WideBandAbsorbanceChartViewModel>(OnPropertyChangedEvent);
            
            if( earProperty == null )
            {
                // Starts earProperty at the configuration's current Layout, so the mirror matches
                // before the first change event.
                propertyFactory.CreateProperty(EarPropertyName, out earProperty, configuration.Layout);
            }
            else
            {
                earProperty.Value = configuration.Layout;
            }
            
            propertyFactory.CreateProperty(XAxisRangePropertyName, out xAxisRangeProperty, new DoubleRange(ABSXAxisMinimumValue, ABSXAxisMaximumValue));
            // Starts the first X tick at the range minimum, 250, converted to decimal.
            propertyFactory.CreateProperty(XAxisFirstTickPropertyName, out xAxisFirstTickProperty, Convert.ToDecimal(xAxisRangeProperty.Value.Minimum));
            // No starting value is passed for the X tick interval or the X minor tick count, and
            // no method in this class writes either one later.
            propertyFactory.CreateProperty<double>(XAxisTickIntervalPropertyName, out xAxisTickIntervalProperty);
            propertyFactory.CreateProperty<double>(XAxisMinorTickCountPropertyName, out xAxisMinorTickCountProperty);
            propertyFactory.CreateProperty(XAxisLabelPropertyName, out xAxisLabelProperty, Resources.HzPhrase);

            // The Y axis starts with the same range, first tick, interval and absorbance label
            // that UpdateYAxis produces, so the chart looks the same before and after the first
            // update when GraphType is Absorbance.
            propertyFactory.CreateProperty(YAxisRangePropertyName, out yAxisRangeProperty, new DoubleRange(ABSYAxisMinimumValue, ABSYAxisMaximumValue));
            propertyFactory.CreateProperty(YAxisFirstTickPropertyName, out yAxisFirstTickProperty, Convert.ToDecimal(yAxisRangeProperty.Value.Minimum));
            propertyFactory.CreateProperty<double>(YAxisTickIntervalPropertyName, out yAxisTickIntervalProperty, ABSYAxisTickInterval);
            propertyFactory.CreateProperty<double>(YAxisMinorTickCountPropertyName, out yAxisMinorTickCountProperty);
            propertyFactory.CreateProperty(YAxisLabelPropertyName, out yAxisLabelProperty, Resources.AbsorbancePercentPhrase);

            // Starts in measurement mode. Only the tab overload of UpdateData sets this to true.
            propertyFactory.CreateProperty(IsWideBandUserDataPropertyName, out isWideBandUserDataProperty, false);

            // GraphType and ShowNorm are created without a starting value. Each UpdateData path
            // assigns both of them before the lines and axes are rebuilt.
            propertyFactory.CreateProperty(GraphTypePropertyName, out graphTypeProperty);
            propertyFactory.CreateProperty(ShowNormPropertyName, out showNormProperty);

            // -1 means the current measurement is shown rather than a user tab.
            propertyFactory.CreateProperty(UserTabIndexPropertyName, out userTabIndexProperty,-1);

            // Both line collections are created here once. Every later change adds to or clears
            // these same instances.
            propertyFactory.CreateProperty(TympanometryChartLinesPropertyName, out tympanometryChartLines, new ObservableCollection<TympanometryChartLine>());
            propertyFactory.CreateProperty(NormChartLinesPropertyName, out normChartLines, new ObservableCollection<TympanometryChartLine>());

            propertyFactory.CreateProperty(DummyTriggerPropertyName, out dummyTriggerProperty);

            // FindResource throws if a key is missing. The "as Brush" cast yields null if the
            // resource exists but is not a Brush.
            LeftEarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            // The right-ear brush is used for any Ear value other than Left when the measured
            // curve is built.
            RightEarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
            PeakLineBrush = Application.Current.FindResource("WbAbsChartPeakLineBrush") as Brush;
            AmbientLineBrush = Application.Current.FindResource("WbAbsChartAmbientLineBrush") as Brush;
            NormSingleLineBrush = Application.Current.FindResource("WbAbsNormSingleLineBrush") as Brush;
            NormDualLineBrush = Application.Current.FindResource("WbAbsNormDualLineBrush") as Brush;
            NormQuadLineBrush = Application.Current.FindResource("WbAbsNormQuadLineBrush") as Brush;
           
            // Starts false; nothing else in this class reads this flag.
            IsReportDesignMode = false;
        }
        #endregion

        #region properties

        /// <summary>
        /// Returns this same instance, so a binding can reach the view model through a named
        /// property.
        /// </summary>
        public WideBandAbsorbanceChartViewModel DataSeriesProvider => this;

        /// <summary>
        /// This reads the configuration directly, so it is current even before earProperty has been
        /// synced.
        /// </summary>
        public Ear Ear => configurationHolder.Principal.Layout;

        /// <summary>
        /// Read-only from outside. Its value comes from the constructor, UpdateLines and
        /// UpdateXAxis.
        /// </summary>
        public string XAxisLabel => xAxisLabelProperty.Value;

        public decimal XAxisFirstTick { get => xAxisFirstTickProperty.Value; private set => xAxisFirstTickProperty.Value = value; }

        public double XAxisTickInterval => xAxisTickIntervalProperty.Value;

        public double XAxisMinorTickCount { get => xAxisMinorTickCountProperty.Value; private set => xAxisMinorTickCountProperty.Value = value; }

        public DoubleRange XAxisRange { get => xAxisRangeProperty.Value; private set => xAxisRangeProperty.Value = value; }

        /// <summary>
        /// Although this setter is public, UpdateYAxis overwrites the label on every rebuild, so an
        /// outside value lasts only until the next UpdateData.
        /// </summary>
        public string YAxisLabel { get => yAxisLabelProperty.Value; set => yAxisLabelProperty.Value = value; }

        public DoubleRange YAxisRange { get => yAxisRangeProperty.Value; private set => yAxisRangeProperty.Value = value; }

        /// <summary>
        /// UpdateYAxis also overwrites this and the tick interval below on every rebuild.
        /// </summary>
        public decimal YAxisFirstTick { get => yAxisFirstTickProperty.Value; set => yAxisFirstTickProperty.Value = value; }

        public double YAxisTickInterval { get => yAxisTickIntervalProperty.Value; set => yAxisTickIntervalProperty.Value = value; }

        public double YAxisMinorTickCount { get => yAxisMinorTickCountProperty.Value; private set => yAxisMinorTickCountProperty.Value = value; }

        public bool IsWideBandUserData { get => isWideBandUserDataProperty.Value; set => isWideBandUserDataProperty.Value = value; }

        public WbAbsGraphType GraphType { get => graphTypeProperty.Value; set => graphTypeProperty.Value = value; }

        /// <summary>
        /// Gates the norm bands in BuildChartLines. Setting it alone does not redraw anything; the
        /// lines change only on the next UpdateData.
        /// </summary>
        public bool ShowNorm { get => showNormProperty.Value; set => showNormProperty.Value = value; }

        /// <summary>
        /// 1, 2 and 3 choose WBUserTab1 to WBUserTab3. Any other value, including -1, makes
        /// BuildChartLines find no tab data when IsWideBandUserData is true.
        /// </summary>
        public int UserTabIndex { get => userTabIndexProperty.Value; set => userTabIndexProperty.Value = value; }

        public ObservableCollection<TympanometryChartLine> ChartLines => tympanometryChartLines.Value;

        public ObservableCollection<TympanometryChartLine> NormChartLines => normChartLines.Value;

        public TympanometerTypes OriginalDevice { set; get; }

        public bool DummyTrigger => dummyTriggerProperty.Value;

        /// <summary>
        /// A chart line takes the brush at the moment BuildChartLines creates it, so replacing a
        /// brush here only affects lines built by a later UpdateData.
        /// </summary>
        public Brush LeftEarBrush { get; set; }

        public Brush RightEarBrush { get; set; }

        public Brush PeakLineBrush { get; set; }

        public Brush AmbientLineBrush { get; set; }

        public Brush NormSingleLineBrush { get; set; }

        public Brush NormDualLineBrush { get; set; }

        public Brush NormQuadLineBrush { get; set; }

        public double FontSize { get; set; }

        public bool IsSessionFromNoah => false;
        
        public bool IsReportDesignMode { get; set; }
        #endregion

        #region methods

        /// <summary>
        /// Shows the current measurement. UserTabIndex is reset to -1 so BuildChartLines reads
        /// WBAbsData rather than a user tab.
        /// </summary>
        public void UpdateData(WideBandTympanometry wideBandTympanometryTest)
        {
            wideBandTympanometry = wideBandTympanometryTest;
            // Both mode flags are written before SetGraphType and UpdateData, because
            // BuildChartLines reads IsWideBandUserData and userTabIndexProperty to choose its
            // source.
            isWideBandUserDataProperty.Value = false;
            userTabIndexProperty.Value = -1;
            SetGraphType(wideBandTympanometryTest);
            // The norm is shown only if the measurement carries WBAbsData with ShowNorm set; a
            // null test or null data gives false.
            ShowNorm = (wideBandTympanometryTest?.WBAbsData != null) && wideBandTympanometryTest.WBAbsData.ShowNorm;
            UpdateData();
        }

        /// <summary>
        /// Shows a saved user tab. The graph type and norm visibility come from that tab's
        /// WBAbsData, not from the measurement's.
        /// </summary>
        public void UpdateData(WideBandTympanometry wideBandTympanometryTest, int userTabIndex)
        {
            wideBandTympanometry = wideBandTympanometryTest;
            // Tab mode is switched on before the private UpdateData runs, so BuildChartLines reads
            // the tab rather than the measurement's own WBAbsData.
            isWideBandUserDataProperty.Value = true;
            userTabIndexProperty.Value = userTabIndex;
            // The tab index is stored before this call, but this method takes the index as its
            // argument and does not read the stored value.
            SetGraphTypeAndShowNorm(wideBandTympanometryTest, userTabIndex);
            UpdateData();
        }

        /// <summary>
        /// Works through a null test, null WBAbsData and a null graph type, each giving Absorbance.
        /// For example, WBAbsData whose WbAbsGraphType is Reflectance gives Reflectance. This
        /// method leaves ShowNorm alone; the caller sets it next.
        /// </summary>
        private void SetGraphType( WideBandTympanometry wideBandTympanometryTest)
        {
            if (wideBandTympanometryTest == null)
            {
                GraphType = WbAbsGraphType.Absorbance;
            }
            else
            {
                var wbAbsData = wideBandTympanometryTest.WBAbsData;

                if (wbAbsData == null)
                {
                    GraphType = WbAbsGraphType.Absorbance;
                }
                else
                {
                    if (wbAbsData.WbAbsGraphType == null)
                    {
                        GraphType = WbAbsGraphType.Absorbance;
                    }
                    else
                    {
                        // Only an explicit Reflectance maps to Reflectance; null or any other
                        // value gives Absorbance.
                        GraphType = Object.Equals(wbAbsData.WbAbsGraphType, WbAbsGraphType.Reflectance) ? WbAbsGraphType.Reflectance : WbAbsGraphType.Absorbance;
                    }
                }
            }
        }

        /// <summary>
        /// For example, index 2 with a WBUserTab2 item of type WBAbsData, ShowNorm true and
        /// WbAbsGraphType Reflectance gives Reflectance with the norm shown. Index -1, or a null
        /// test, gives Absorbance with no norm.
        /// </summary>
        private void SetGraphTypeAndShowNorm(WideBandTympanometry wideBandTympanometryTest, int userTabIndex)
        {
            if (wideBandTympanometryTest == null)
            {
                GraphType = WbAbsGraphType.Absorbance;
                ShowNorm = false;
            }
            else
            {
                WBAbsData wbAbsData = null;

                // Tabs 1 to 3 map to WBUserTab1 to WBUserTab3. Any other index, or an item that is
                // not WBAbsData, falls back to Absorbance with no norm.
                if (userTabIndex == 1)
                {
                    wbAbsData = wideBandTympanometryTest.WBUserTab1?.Item as WBAbsData;
                }
                
                // These tests are separate ifs rather than else-ifs, but one index can match at
                // most one of them, so at most one tab is read.
                if (userTabIndex == 2)
                {
                    wbAbsData = wideBandTympanometryTest.WBUserTab2?.Item as WBAbsData;
                }
                
                if (userTabIndex == 3)
                {
                    wbAbsData = wideBandTympanometryTest.WBUserTab3?.Item as WBAbsData;
                }

                if (wbAbsData == null)
                {
                    GraphType = WbAbsGraphType.Absorbance;
                    ShowNorm = false;
                }
                else
                {
                    // ShowNorm is taken from the tab even when its graph type is null, in which
                    // case the type falls back to Absorbance.
                    ShowNorm = wbAbsData.ShowNorm;
                    
                    if (wbAbsData.WbAbsGraphType == null)
                    {
                        GraphType = WbAbsGraphType.Absorbance;
                    }
                    else
                    {
                        GraphType = Object.Equals(wbAbsData.WbAbsGraphType, WbAbsGraphType.Reflectance) ? WbAbsGraphType.Reflectance : WbAbsGraphType.Absorbance;
                    }
                }
            }
        }

        /// <summary>
        /// Any change on the configuration resyncs the ear. The value is written only when it
        /// differs, so no change notification is raised for an unchanged layout.
        /// </summary>
        private void PrincipalOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The sender and event arguments are ignored; the handler only compares Layout with
            // the stored mirror.
            if (!Object.Equals(configurationHolder.Principal.Layout, earProperty.Value))
            {
                earProperty.Value = configurationHolder.Principal.Layout;
            }
        }

        /// <summary>
        /// Both public overloads end here. Each step reads the source, the mode and the GraphType
        /// that the overload has just set.
        /// </summary>
        private void UpdateData()
        {
            // Lines are rebuilt before the axes, so the labels end up set by UpdateXAxis and
            // UpdateYAxis, not by the blanking here.
            UpdateLines();
            UpdateXAxis();
            UpdateYAxis();

            // This is raised after the lines and both axes have been rebuilt, so anything
            // listening for DummyTrigger sees the finished state.
            RaisePropertyChangedEvent(DummyTriggerPropertyName);
        }

        private void UpdateXAxis()
        {
            // The old range is disposed only after the new one has been assigned, so the bound
            // property never holds a disposed range.
            var oldRange = XAxisRange;
            XAxisRange = new DoubleRange(ABSXAxisMinimumValue, ABSXAxisMaximumValue);
            // Puts back the Hz label that UpdateLines may have blanked when there was no source or
            // no average peak.
            xAxisLabelProperty.Value = Resources.HzPhrase;
            oldRange?.Dispose();
        }

        private void UpdateYAxis()
        {
            var oldRange = YAxisRange;
            YAxisRange = new DoubleRange(ABSYAxisMinimumValue, ABSYAxisMaximumValue);
            // With the range starting at 0, the first Y tick becomes 0m.
            YAxisFirstTick = Convert.ToDecimal(YAxisRange.Minimum);
            // With the range 0 to 100 and 4 intervals, this gives (100 - 0) / 4 = 25, the same
            // value as ABSYAxisTickInterval.
            yAxisTickIntervalProperty.Value = ((YAxisRange.Maximum - YAxisRange.Minimum)/ABSYAxisIntervalCount);
            // This depends on GraphType, so both UpdateData overloads set GraphType before calling
            // UpdateData().
            yAxisLabelProperty.Value = Object.Equals(GraphType, WbAbsGraphType.Reflectance) ? Resources.ReflectancePercentPhrase : Resources.AbsorbancePercentPhrase;
            oldRange?.Dispose();
        }

        /// <summary>
        /// Entry point for rebuilding the lines. It empties both collections first, then either
        /// leaves them empty with blank axis labels or calls BuildChartLines.
        /// </summary>
        private void UpdateLines()
        {
            // Clearing comes before the null and peak checks, so a missing source leaves an empty
            // chart rather than the previous measurement's lines.
            ChartLines.Clear();
            NormChartLines.Clear();

            if (wideBandTympanometry == null)
            {
                // These blank labels are replaced by UpdateXAxis and UpdateYAxis, which run right
                // after this method.
                xAxisLabelProperty.Value = String.Empty;
                yAxisLabelProperty.Value = String.Empty;
            }
            else
            {
                // Lines are built only when an average peak exists; otherwise the chart is left
                // empty.
                if (wideBandTympanometry.WbtAveragePeak == null )
                {
                    xAxisLabelProperty.Value = String.Empty;
                    yAxisLabelProperty.Value = String.Empty;
                }
                else
                {
                    BuildChartLines();
                }
            }
        }

        /// <summary>
        /// Builds the measured, peak and ambient curves into ChartLines, and the norm bands into
        /// NormChartLines only when ShowNorm is set.
        /// </summary>
        private void BuildChartLines()
        {
            if (wideBandTympanometry == null)
            {
                return;
            }

            // These checks read the current measurement even when a user tab is shown. A user tab
            // is therefore drawn only if the current measurement also has at least one graph line.
            if (wideBandTympanometry.WBAbsData == null)
            {
                return;
            }

            if (wideBandTympanometry.WBAbsData.WideBandGraphLines == null)
            {
                return;
            }

            // With a non-null list this is a plain empty-list check; an empty list ends the build
            // with both collections still empty.
            if (wideBandTympanometry.WBAbsData.WideBandGraphLines?.Count == 0)
            {
                return;
            }

            // Only Ear.Left picks the left brush. Right, or any other value, picks the right
            // brush.
            var chartLineStroke = Object.Equals(Ear, Ear.Left) ? LeftEarBrush : RightEarBrush;
            // One dash pattern, 3 on and 2 off in units of stroke thickness, is shared by every
            // norm line, so changing it changes them all.
            var dashArray = new DoubleCollection { 3, 2 };

            // All eight chart line objects are created on every build, even though only those that
            // get points are added to a collection.
            var chartLine = new TympanometryChartLine
            {
                LineStroke = chartLineStroke,
                LineStrokeThickness = 1,
                LineDashArray = null
            };
            // This empty point collection is a placeholder. It is replaced by the graph line's own
            // points when the line is added.
            chartLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();

            var peakLine = new TympanometryChartLine
            {
                LineStroke = PeakLineBrush,
                LineStrokeThickness = 1,
                LineDashArray = null
            };
            peakLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();

            var ambientLine = new TympanometryChartLine
            {
                LineStroke = AmbientLineBrush,
                LineStrokeThickness = 1,
                LineDashArray = null
            };
            ambientLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();

            var normSingleLine = new TympanometryChartLine
            {
                LineStroke = NormSingleLineBrush,
                LineStrokeThickness = 1,
                LineDashArray = dashArray
            };
            normSingleLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();

            // Used only when there are exactly two norm lines. In the four-line case the first
            // band is drawn with normDualEndLine instead.
            var normDualStartLine = new TympanometryChartLine
            {
                LineStroke = NormDualLineBrush,
                LineStrokeThickness = 1,
                LineDashArray = dashArray
            };
            normDualStartLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();

            var normDualEndLine = new TympanometryChartLine
            {
                LineStroke = NormDualLineBrush,
                LineStrokeThickness = 1,
                LineDashArray = dashArray
            };
            normDualEndLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();

            var normQuadStartLine = new TympanometryChartLine
            {
                LineStroke = NormQuadLineBrush,
                LineStrokeThickness = 1,
                LineDashArray = dashArray
            };
            normQuadStartLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();

            var normQuadEndLine = new TympanometryChartLine
            {
                LineStroke = NormDualLineBrush,
                LineStrokeThickness = 1,
                LineDashArray = dashArray
            };
            normQuadEndLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();

            // Both lists start empty, but the null-conditional chains below can replace either one
            // with null. The loop and the norm check that follow use ?.Count, so a null list draws
            // nothing.
            List<WideBandGraphLine> wideBandGraphLines = new List<WideBandGraphLine>();
            List<WideBandGraphLine> wideBandNormLines = new List<WideBandGraphLine>();
            WBAbsData wbAbsData = null;

            if (IsWideBandUserData == false)
            {
                //we want to plot baseline (current measurement) data
                wideBandGraphLines = wideBandTympanometry.WBAbsData?.WideBandGraphLines?.ToList();
                wideBandNormLines = wideBandTympanometry.WBAbsData?.NormLines?.ToList();
            }
            else
            {
                //we want to plot user saved data
                if (userTabIndexProperty.Value == 1)
                {
                    wbAbsData = wideBandTympanometry.WBUserTab1?.Item as WBAbsData;
                }
                
                if (userTabIndexProperty.Value == 2)
                {
                    wbAbsData = wideBandTympanometry.WBUserTab2?.Item as WBAbsData;
                }

                if (userTabIndexProperty.Value == 3)
                {
                    wbAbsData =  wideBandTympanometry.WBUserTab3?.Item as WBAbsData;
                }

                // An index other than 1, 2 or 3, or a tab whose item is not WBAbsData, leaves both
                // lists empty, so no lines are drawn.
                if (wbAbsData != null)
                {
                    wideBandGraphLines = wbAbsData.WideBandGraphLines?.ToList();
                    wideBandNormLines = wbAbsData.NormLines?.ToList();
                }
            }

            // When the list is null, counter < null is false, so the loop body never runs.
            for (var counter = 0; counter < wideBandGraphLines?.Count; counter++)
            {
                var wideBandGraphLine = wideBandGraphLines[counter];
                var lineSeriesPoints = new ObservableCollection<ScatterDataPoint>();

                // The measured points are added in their stored order and are not filtered at 250
                // Hz, unlike the two- and four-line norm bands.
                foreach (var xyPair in wideBandGraphLine.XyPairs.ToList())
                {
                    var x = xyPair.X;
                    var y = xyPair.Y;
                    //this is what plots a normal line
                    lineSeriesPoints.Add(new ScatterDataPoint { XValue = x, YValue = y });
                }

                // The first graph line is always drawn as the measured curve in the ear colour,
                // whatever its line type. If it is also a peak or ambient line, it is added a
                // second time, and both chart lines share the same point collection.
                if (counter == 0)
                {
                    chartLine.DataPointCollection = lineSeriesPoints;
                    ChartLines.Add(chartLine);
                }

                // The peak and ambient tests are independent. A line whose type is PeakLine gets
                // the peak brush, and a second line of that type would replace the same peakLine's
                // points and add it to ChartLines again.
                if (Object.Equals(wideBandGraphLine.WbAbsGraphLineType, WbAbsGraphLineType.PeakLine))
                {
                    peakLine.DataPointCollection = lineSeriesPoints;
                    ChartLines.Add(peakLine);
                }

                if (Object.Equals(wideBandGraphLine.WbAbsGraphLineType, WbAbsGraphLineType.AmbientLine))
                {
                    ambientLine.DataPointCollection = lineSeriesPoints;
                    ChartLines.Add(ambientLine);
                }
            }

            // Only exactly 1, 2 or 4 norm lines produce output. A count of 3, or more than 4,
            // draws no norm at all, as does ShowNorm being false.
            if (wideBandNormLines?.Count > 0 && ShowNorm)
            {
                // Point lists for up to four norm boundaries. The single and two-line cases use
                // only the first.
                var normSeriesPoints = new ObservableCollection<ScatterDataPoint>();
                var normSeriesPoints1 = new ObservableCollection<ScatterDataPoint>();
                var normSeriesPoints2 = new ObservableCollection<ScatterDataPoint>();
                var normSeriesPoints3 = new ObservableCollection<ScatterDataPoint>();

                // A single norm line is added to ChartLines, not NormChartLines, and unlike the
                // two- and four-line cases its points are not cut at 250 Hz.
                if (wideBandNormLines.Count == 1)
                {
                    foreach (var xyPair in wideBandNormLines[0].XyPairs.ToList())
                    {
                        var x = xyPair.X;
                        var y = xyPair.Y;

                        normSeriesPoints.Add(new ScatterDataPoint { XValue = x, YValue = y });
                    }
                    normSingleLine.DataPointCollection = normSeriesPoints;
                    ChartLines.Add(normSingleLine);
                }

                if (wideBandNormLines.Count == 2)
                {
                    for (var lineIndex = 0; lineIndex < 2; lineIndex++)
                    {
                        if (lineIndex == 0)
                        {
                            foreach (var xyPair in wideBandNormLines[lineIndex].XyPairs.ToList())
                            {
                                if (xyPair.X >= ABSXAxisMinimumValue)
                                {
                                    var x = xyPair.X;
                                    var y = xyPair.Y;
                                    normSeriesPoints.Add(new ScatterDataPoint { XValue = x, YValue = y });
                                }
                            }
                        };

                        if (lineIndex == 1)
                        {
                            var xyPairs = wideBandNormLines[lineIndex].XyPairs.ToList();

                            // Walking from the last index down reverses the second boundary, so
                            // the outline returns along it to where the first boundary began.
                            for (var index = xyPairs.Count() - 1; index >= 0; index--)
                            {
                                if (xyPairs[index].X >= ABSXAxisMinimumValue)
                                {
                                    var x = xyPairs[index].X;
                                    var y = xyPairs[index].Y;
                                    normSeriesPoints.Add(new ScatterDataPoint { XValue = x, YValue = y });
                                }
                            }
                        }
                    }

                    normDualStartLine.DataPointCollection = normSeriesPoints;
                    NormChartLines.Add(normDualStartLine);
                }

                if (wideBandNormLines.Count == 4)
                {
                    // First every line's points at or above 250 Hz are sorted by index into
                    // normSeriesPoints to normSeriesPoints3; the outlines are then put together
                    // from those four lists.
                    for (var index = 0; index < 4; index++)
                    {
                        foreach (var xyPair in wideBandNormLines[index].XyPairs.ToList())
                        {
                            if (xyPair.X >= ABSXAxisMinimumValue)
                            {
                                var x = xyPair.X;
                                var y = xyPair.Y;

                                if (index == 0)
                                {
                                    normSeriesPoints.Add(new ScatterDataPoint { XValue = x, YValue = y });
                                }

                                if (index == 1)
                                {
                                    normSeriesPoints1.Add(new ScatterDataPoint { XValue = x, YValue = y });
                                }

                                if (index == 2)
                                {
                                    normSeriesPoints2.Add(new ScatterDataPoint { XValue = x, YValue = y });
                                }

                                if (index == 3)
                                {
                                    normSeriesPoints3.Add(new ScatterDataPoint { XValue = x, YValue = y });
                                }
                            }
                        }
                    }

                    normDualEndLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();
                    foreach (var xyPair in normSeriesPoints)
                    {
                        if (xyPair.XValue >= ABSXAxisMinimumValue)
                        {
                            normDualEndLine.DataPointCollection.Add(new ScatterDataPoint { XValue = xyPair.XValue, YValue = xyPair.YValue });
                        }
                    }

                    for (var index = normSeriesPoints1.Count - 1; index >= 0; index--)
                    {
                        if (normSeriesPoints1[index].XValue >= ABSXAxisMinimumValue)
                        {

                            var x = normSeriesPoints1[index].XValue;
                            var y = normSeriesPoints1[index].YValue;
                            normDualEndLine.DataPointCollection.Add(new ScatterDataPoint { XValue = x, YValue = y });
                        }
                    }

                    normQuadStartLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();
                    foreach (var xyPair in normSeriesPoints1)
                    {
                        if (xyPair.XValue >= ABSXAxisMinimumValue)
                        {
                            normQuadStartLine.DataPointCollection.Add(new ScatterDataPoint { XValue = xyPair.XValue, YValue = xyPair.YValue });
                        }
                    }

                    for (var index = normSeriesPoints2.Count - 1; index >= 0; index--)
                    {
                        if (normSeriesPoints2[index].XValue >= ABSXAxisMinimumValue)
                        {
                            var x = normSeriesPoints2[index].XValue;
                            var y = normSeriesPoints2[index].YValue;
                            normQuadStartLine.DataPointCollection.Add(new ScatterDataPoint { XValue = x, YValue = y });
                        }
                    }

                    normQuadEndLine.DataPointCollection = new ObservableCollection<ScatterDataPoint>();
                    foreach (var xyPair in normSeriesPoints2)
                    {
                        if (xyPair.XValue >= ABSXAxisMinimumValue)
                        {
                            normQuadEndLine.DataPointCollection.Add(new ScatterDataPoint { XValue = xyPair.XValue, YValue = xyPair.YValue });
                        }
                    }

                    for (var index = normSeriesPoints3.Count - 1; index >= 0; index--)
                    {
                        if (normSeriesPoints3[index].XValue >= ABSXAxisMinimumValue)
                        {
                            var x = normSeriesPoints3[index].XValue;
                            var y = normSeriesPoints3[index].YValue;
                            normQuadEndLine.DataPointCollection.Add(new ScatterDataPoint { XValue = x, YValue = y });
                        }
                    }

                    // The outlines are added from the lowest boundary pair to the highest;
                    // normDualStartLine is not added in the four-line case.
                    NormChartLines.Add(normDualEndLine);
                    NormChartLines.Add(normQuadStartLine);
                    NormChartLines.Add(normQuadEndLine);
                }
            }
        }

        /// <summary>
        /// Turns a lambda such as x =&gt; x.Ear into its property name. The constructor and Dispose
        /// use it to name the Ear change.
        /// </summary>
        public static string GetPropertyName(Expression<Func<WideBandAbsorbanceChartViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<WideBandAbsorbanceChartViewModel>(propertyExpression);
        }

        /// <summary>
        /// Adds points on a transparent, zero-thickness line, so they sit in ChartLines but draw
        /// nothing visible. The next UpdateLines clears them along with every other line.
        /// </summary>
        public void AddBlankSeries(List<XyPair> seriesPoints)
        {
            // The points are copied into new ScatterDataPoint objects in list order. Passing a
            // null list throws when the foreach starts.
            var scatterLineCollection = new ObservableCollection<ScatterDataPoint>();
            foreach (var xyPair in seriesPoints)
            {
                scatterLineCollection.Add(new ScatterDataPoint { XValue = xyPair.X, YValue = xyPair.Y });
            }
            // No dash array is set, and the line is appended after any lines already built, so it
            // stays in ChartLines until the next UpdateLines clears it.
            ChartLines.Add(new TympanometryChartLine { DataPointCollection = scatterLineCollection, LineStroke = Brushes.Transparent, LineStrokeThickness = 0 });
        }

        /// <summary>
        /// Each line's point collection is cleared before the outer collections, so no point list
        /// outlives the view model through a chart line still referenced elsewhere.
        /// </summary>
        private void DisposeChartLines()
        {
            // Each collection is null-checked before it is read, and a line with a null point
            // collection is skipped through the ?. call.
            if (ChartLines != null && ChartLines.Count > 0)
            {
                foreach (var tympanometryChartLine in ChartLines)
                {
                    tympanometryChartLine.DataPointCollection?.Clear();
                }
            }

            ChartLines?.Clear();

            if (NormChartLines != null && NormChartLines.Count > 0)
            {
                foreach (var tympanometryChartLine in NormChartLines)
                {
                    tympanometryChartLine.DataPointCollection?.Clear();
                }
            }

            NormChartLines?.Clear();
        }

        /// <summary>
        /// Teardown runs in this order: the Layout subscription is removed, then the base disposes,
        /// then the property factory and the configuration holder are disposed, then the lines are
        /// emptied and the ranges are disposed.
        /// </summary>
        public override void Dispose()
        {
            // The removal repeats the same property selector and the same kind of handler that the
            // constructor added for Layout.
            configurationHolder.Remove(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));
            base.Dispose();

            // Both null checks are defensive, since the constructor always assigns these fields.
            if (propertyFactory != null)
            {
                propertyFactory.Dispose();
            }

            if (configurationHolder != null)
            {
                configurationHolder.Dispose();
            }

            // Empties every point collection and both line collections through the ChartLines and
            // NormChartLines getters.
            DisposeChartLines();

            // The axis ranges are disposed last, after the chart lines have been cleared.
            if (XAxisRange != null)
            {
                XAxisRange.Dispose();
            }

            if (YAxisRange != null)
            {
                YAxisRange.Dispose();
            }
        }
        #endregion
    }
}
