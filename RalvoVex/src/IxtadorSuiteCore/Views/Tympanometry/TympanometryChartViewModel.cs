/*
 * Builds the data a tympanometry chart binds to: the plotted lines, both axis ranges, tick
 * spacing, labels, the normative-curve flag and the peak pressure and compliance readouts for up
 * to two tests. Callers pass tests to UpdateData, which clears and refills the test list and
 * rebuilds ChartLines per originating device type. It then derives the X axis from the pressure
 * range set while the lines were built, and the Y axis from the lines, the recorded scales and a
 * default scale per probe tone. One constructor serves a standard graph configuration and watches
 * its layout, probe tone and normative option. The other serves a wideband configuration and an
 * optional settings object whose normative setting it follows. Every bindable value is a Property
 * created through one PropertyFactory that reports changes through OnPropertyChangedEvent, and
 * Dispose detaches handlers and releases ranges, lines and tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Telerik.Charting;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using System.Windows.Media;
using System.Windows;
using NLog;
using SweepDirection = ValbeLia.IxtadorTympanometry.Domain.Model.SweepDirection;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry
{
    /// <summary>
    /// Instances subscribe to objects passed into the constructor, so Dispose is what detaches
    /// those handlers again.
    /// </summary>
    public class TympanometryChartViewModel : ViewModel
    {
        /// <summary>
        /// Public so views can listen for it. A change on this name is raised after each data
        /// update, after a probe-tone change in the configuration, and from RefreshChartArea.
        /// </summary>
        public static readonly string DummyTriggerPropertyName = GetPropertyName(x => x.DummyTrigger);
        /// <summary>
        /// Each property name is resolved once from a lambda, so the name given to CreateProperty
        /// and the name used in change notifications come from the same expression.
        /// </summary>
        private static readonly string XAxisRangePropertyName = GetPropertyName(x => x.XAxisRange);
        private static readonly string XAxisFirstTickPropertyName = GetPropertyName(x => x.XAxisFirstTick);
        private static readonly string XAxisTickIntervalPropertyName = GetPropertyName(x => x.XAxisTickInterval);
        private static readonly string YAxisRangePropertyName = GetPropertyName(x => x.YAxisRange);
        private static readonly string YAxisLabelPropertyName = GetPropertyName(x => x.YAxisLabel);
        private static readonly string YAxisFirstTickPropertyName = GetPropertyName(x => x.YAxisFirstTick);
        private static readonly string YAxisTickIntervalPropertyName = GetPropertyName(x => x.YAxisTickInterval);
        private static readonly string YAxisMinorTickCountPropertyName = GetPropertyName(x => x.YAxisMinorTickCount);
        private static readonly string PressureRangePropertyName = GetPropertyName(x => x.PressureRange);
        public static readonly string NormativeEnabledPropertyName = GetPropertyName(x => x.NormativeEnabled);
        public static readonly string BaselineConfigurationPropertyName = GetPropertyName(x => x.BaselineConfiguration);
        private static readonly string TympanometryChartLinesPropertyName = GetPropertyName(x => x.ChartLines);
        private static readonly string ProbeTonePropertyName = GetPropertyName(x => x.ProbeTone);
        private static readonly string BaselineStatusPropertyName = GetPropertyName(x => x.BaselineStatus);
        private static readonly string IsWideBandUserSelectPropertyName = GetPropertyName(x => x.IsFromWideBandUserSelect);
        private static readonly string UserTabIndexPropertyName = GetPropertyName(x => x.UserTabIndex);
        private static readonly string DisplayWideBandPeakIndicatorPropertyName = GetPropertyName(x => x.DisplayWideBandPeakIndicator);
        private static readonly string WideBandStdTympPeakPressurePropertyName = GetPropertyName(x => x.WideBandStdTympPeakPressure);
        private static readonly string WideBandStdTympPeakPressure2ndEarPropertyName = GetPropertyName(x => x.WideBandStdTympPeakPressure2ndEar);
        private static readonly string WideBandStdTympPeakCompliancePropertyName = GetPropertyName(x => x.WideBandStdTympPeakCompliance);
        private static readonly string WideBandStdTympPeakCompliance2ndEarPropertyName = GetPropertyName(x => x.WideBandStdTympPeakCompliance2ndEar);
        private static readonly string WideBandStdTympPeakPressureGPropertyName = GetPropertyName(x => x.WideBandStdTympPeakPressureG);
        private static readonly string WideBandStdTympPeakPressureG2ndEarPropertyName = GetPropertyName(x => x.WideBandStdTympPeakPressureG2ndEar);
        private static readonly string WideBandStdTympPeakComplianceGPropertyName = GetPropertyName(x => x.WideBandStdTympPeakComplianceG);
        private static readonly string WideBandStdTympPeakComplianceG2ndEarPropertyName = GetPropertyName(x => x.WideBandStdTympPeakComplianceG2ndEar);
        private static readonly string WideBandStdTympAdmittanceStatusPropertyName = GetPropertyName(x => x.WideBandStdTympAdmittaceStatus);
        private static readonly string WideBandStdTympAdmittanceStatus2ndEarPropertyName = GetPropertyName(x => x.WideBandStdTympAdmittaceStatus2ndEar);
        /// <summary>
        /// Assigned only by the standard constructor and null in wideband mode, which is why Ear,
        /// BaselineStatus and UpdateLines check IsFromWideBandUserSelect or null before reading it.
        /// </summary>
        private readonly PrincipalHolder<TympanometryGraphConfiguration> configurationHolder;
        /// <summary>
        /// Assigned only by the wideband constructor and null in standard mode.
        /// </summary>
        private readonly PrincipalHolder<WideBandGraphConfiguration> widebandConfigurationHolder;
        /// <summary>
        /// Its value is never assigned in this class; only change notifications for its name are
        /// raised.
        /// </summary>
        private readonly Property<bool> dummyTriggerProperty;

        //XAxis properties
        private readonly Property<DoubleRange> xAxisRangeProperty;

        /// <summary>
        /// Kept equal to the X range minimum so ticks start at the left edge, for example -400 for
        /// the normal pressure range.
        /// </summary>
        private readonly Property<decimal> xAxisFirstTickProperty;
        /// <summary>
        /// Set to 100 at construction; nothing in this class reassigns it.
        /// </summary>
        private readonly Property<double> xAxisTickIntervalProperty;

        //YAxis properties
        private readonly Property<DoubleRange> yAxisRangeProperty;

        /// <summary>
        /// Filled while lines are built: mmho for admittance-component lines, otherwise the test's
        /// own unit or DefaultUnit.
        /// </summary>
        private readonly Property<string> yAxisLabelProperty;
        /// <summary>
        /// GetYAxisFirstTick gives -0.5 or -1 for baseline-on 226 Hz or 1000 Hz and 0 otherwise,
        /// while SetYAxisRange takes the value from the recorded tests instead.
        /// </summary>
        private readonly Property<decimal> yAxisFirstTickProperty;
        private readonly Property<double> yAxisTickIntervalProperty;
        /// <summary>
        /// 0 minor ticks for a Y span of 3 or less, otherwise 1.
        /// </summary>
        private readonly Property<double> yAxisMinorTickCountProperty;
        /// <summary>
        /// Read by UpdateXAxis: Wide selects the wider X range, and any other value selects the
        /// normal range.
        /// </summary>
        private readonly Property<PressureRange> pressureRangeProperty;
        /// <summary>
        /// Recomputed from the last test's admittance, probe tone and baseline status each time
        /// lines are rebuilt, so manual writes last only until the next rebuild.
        /// </summary>
        private readonly Property<bool> normativeEnabledProperty;
        /// <summary>
        /// Set per drawn diagnostic line from the TympStarPro or TympStarPro2 test's own
        /// configuration, or to PositiveTail for other device types; the last line processed wins.
        /// </summary>
        private readonly Property<BaselineConfiguration> baselineConfigurationProperty;
        /// <summary>
        /// Created once with an empty collection and never replaced, so bindings keep the same
        /// instance; rebuilds only call Clear and Add on it.
        /// </summary>
        private readonly Property<ObservableCollection<TympanometryChartLine>> tympanometryChartLines;
        private readonly Property<ProbeTone> probeToneProperty;
        /// <summary>
        /// In standard mode the BaselineStatus getter overwrites it from the configuration on every
        /// read.
        /// </summary>
        private readonly Property<OnOff> baselineStatusProperty;
        /// <summary>
        /// Set to true by the wideband constructor and false by the standard one. It decides which
        /// holder Ear and BaselineStatus read, and routes UpdateLines to UpdateWideBandTympLine.
        /// </summary>
        private readonly Property<bool> isWideBandUserSelectProperty;
        /// <summary>
        /// -1 after construction.
        /// </summary>
        private readonly Property<int> userTabIndexProperty;
        /// <summary>
        /// When true, UpdateYAxis and the line builders add 0.7 to the Y maximum whenever the first
        /// ear's peak compliance comes within 0.5 of it.
        /// </summary>
        private readonly Property<bool> displayWideBandPeakIndicatorProperty;
        /// <summary>
        /// First-test readouts. The 2ndEar fields are filled only by UpdateLines, from the second
        /// test in the list; the G fields come from conductance peaks.
        /// </summary>
        private readonly Property<int?> widebandStdTympPeakPressureProperty;
        private readonly Property<int?> widebandStdTympPeakPressure2ndEarProperty;
        private readonly Property<double?> widebandStdTympPeakComplianceProperty;
        private readonly Property<double?> widebandStdTympPeakCompliance2ndEarProperty;
        private readonly Property<int?> widebandStdTympPeakPressureGProperty;
        private readonly Property<int?> widebandStdTympPeakPressureG2ndEarProperty;
        private readonly Property<double?> widebandStdTympPeakComplianceGProperty;
        private readonly Property<double?> widebandStdTympPeakComplianceG2ndEarProperty;
        /// <summary>
        /// Admittance status of the first test; the 2ndEar field below holds that of the second
        /// test.
        /// </summary>
        private readonly Property<AdmittanceStatus> widebandStdTympAdmittanceStatusProperty;
        private readonly Property<AdmittanceStatus> widebandStdTympAdmittanceStatus2ndEarProperty;
        /// <summary>
        /// Y label for legacy-device tests that carry no unit of their own.
        /// </summary>
        private static readonly Unit DefaultUnit = Unit.Ml;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Tests currently charted. UpdateData clears and refills it, and its first entry decides
        /// most axis choices: device type, recorded scale, recorded tick interval and probe tone.
        /// </summary>
        private readonly List<IDiagnosticTympanometry<DiagnosticLine>> tympanometryList = new List<IDiagnosticTympanometry<DiagnosticLine>>();
        /// <summary>
        /// Every Property is created here with OnPropertyChangedEvent as its change callback. The
        /// factory is disposed near the end of Dispose, just before the base class.
        /// </summary>
        private readonly PropertyFactory<TympanometryChartViewModel> propertyFactory;
        /// <summary>
        /// Watches the standard configuration's normative-curve Option; null in wideband mode.
        /// </summary>
        private readonly PrincipalHolder<Option> normativeCurveHolder;
        /// <summary>
        /// Optional settings from the wideband constructor. Its DisplayNormativeCurves value
        /// replaces the current flag in UpdateWideBandTympLine.
        /// </summary>
        private ITympanometryConfiguration widebandUserSelecttympConfiguration;

        /// <summary>
        /// Standard-graph constructor. Creation order matters: IsFromWideBandUserSelect, ProbeTone
        /// and BaselineStatus must exist before the Y range and first tick are computed, because
        /// GetDefaultScaleForProbeTone and GetYAxisFirstTick read them. The Y range must exist
        /// before SetYAxisIntervalAndMinorTickCount reads its span.
        /// </summary>
        public TympanometryChartViewModel(TympanometryGraphConfiguration configuration)
        {
            // The flag is true only while a probe-tone change from the configuration is being
            // applied.
            ProbeToneChangedFromConfiguration = false;

            configurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(configuration);
            // Ear reads Layout from the configuration, so a layout change is passed on as a change
            // of Ear.
            configurationHolder.Add(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));
            // The flag is raised around UpdateYAxis so that, with no tests loaded, UpdateYAxis
            // copies the new tone into ProbeTone before SetDefaults picks that tone's default
            // scale. The flag is then cleared, and DummyTrigger is raised so the chart re-reads
            // the axes.
            configurationHolder.Add(p => p.ProbeTone, (c, d) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.ProbeTone));
                ProbeToneChangedFromConfiguration = true;
                UpdateYAxis(true);
                ProbeToneChangedFromConfiguration = false;
                RaisePropertyChangedEvent(DummyTriggerPropertyName);
            });

            // Wraps the Option object the configuration holds at construction, so toggling
            // IsSelected on it, for example through UpdateNormcurveDisplayConfig, rebuilds the
            // lines and with them the normative flag.
            normativeCurveHolder = new PrincipalHolder<Option>(configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve);
            normativeCurveHolder.Add(p => p.IsSelected, (c, d) =>
            {
                UpdateLines();
            });

            // Standard graphs record TympStarPro here, and wideband graphs record TympStarPro2.
            OriginalDevice = TympanometerTypes.TympStarPro;

            //Create Property Factory and properties
            propertyFactory = new PropertyFactory<TympanometryChartViewModel>(OnPropertyChangedEvent);
            // Created first because the Ear and BaselineStatus getters, which run while later
            // defaults are computed, branch on it.
            propertyFactory.CreateProperty(IsWideBandUserSelectPropertyName, out isWideBandUserSelectProperty, false);
            propertyFactory.CreateProperty(DisplayWideBandPeakIndicatorPropertyName, out displayWideBandPeakIndicatorProperty, false);
            propertyFactory.CreateProperty(WideBandStdTympPeakPressurePropertyName, out widebandStdTympPeakPressureProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakPressure2ndEarPropertyName, out widebandStdTympPeakPressure2ndEarProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakCompliancePropertyName, out widebandStdTympPeakComplianceProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakCompliance2ndEarPropertyName, out widebandStdTympPeakCompliance2ndEarProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakPressureGPropertyName, out widebandStdTympPeakPressureGProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakPressureG2ndEarPropertyName, out widebandStdTympPeakPressureG2ndEarProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakComplianceGPropertyName, out widebandStdTympPeakComplianceGProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakComplianceG2ndEarPropertyName, out widebandStdTympPeakComplianceG2ndEarProperty);
            propertyFactory.CreateProperty(WideBandStdTympAdmittanceStatusPropertyName, out widebandStdTympAdmittanceStatusProperty);
            propertyFactory.CreateProperty(WideBandStdTympAdmittanceStatus2ndEarPropertyName, out widebandStdTympAdmittanceStatus2ndEarProperty);
            // Seeded from the configuration before the Y range is created, so
            // GetDefaultScaleForProbeTone picks the scale for the configured tone.
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty, configurationHolder.Principal.ProbeTone);
            propertyFactory.CreateProperty(BaselineStatusPropertyName, out baselineStatusProperty, configurationHolder.Principal.BaselineStatus);
            //XAxis
            propertyFactory.CreateProperty(XAxisRangePropertyName, out xAxisRangeProperty, new DoubleRange(-400, 200));
            // The first X tick starts at the range minimum, which is -400 here.
            propertyFactory.CreateProperty(XAxisFirstTickPropertyName, out xAxisFirstTickProperty, Convert.ToDecimal(xAxisRangeProperty.Value.Minimum));
            propertyFactory.CreateProperty(XAxisTickIntervalPropertyName, out xAxisTickIntervalProperty, 100);

            //YAxis
            propertyFactory.CreateProperty(YAxisRangePropertyName, out yAxisRangeProperty, GetDefaultScaleForProbeTone());
            // With no tests loaded, GetYAxisFirstTick falls back to ProbeTone and BaselineStatus;
            // for example, 226 Hz with baseline On gives -0.5.
            propertyFactory.CreateProperty(YAxisFirstTickPropertyName, out yAxisFirstTickProperty, GetYAxisFirstTick());
            propertyFactory.CreateProperty(YAxisTickIntervalPropertyName, out yAxisTickIntervalProperty);
            propertyFactory.CreateProperty(YAxisMinorTickCountPropertyName, out yAxisMinorTickCountProperty);
            propertyFactory.CreateProperty(YAxisLabelPropertyName, out yAxisLabelProperty);
            propertyFactory.CreateProperty(BaselineConfigurationPropertyName, out baselineConfigurationProperty);
            propertyFactory.CreateProperty(PressureRangePropertyName, out pressureRangeProperty, PressureRange.Normal);
            // The normative flag starts from the configuration's option.
            propertyFactory.CreateProperty(NormativeEnabledPropertyName, out normativeEnabledProperty, configuration.TympanometryGraphOptions.NormativeCurve.IsSelected);

            //Chart lines collection
            propertyFactory.CreateProperty(TympanometryChartLinesPropertyName, out tympanometryChartLines, new ObservableCollection<TympanometryChartLine>());

            propertyFactory.CreateProperty(DummyTriggerPropertyName, out dummyTriggerProperty);

            // With no tests loaded, the interval comes from the span of the default Y range; for
            // example, a span of 2 gives 0.5 with no minor ticks.
            SetYAxisIntervalAndMinorTickCount(false);
            propertyFactory.CreateProperty(UserTabIndexPropertyName, out userTabIndexProperty, -1);
            // FindResource throws when the key is missing, and the as-cast gives null if the
            // resource found is not a Brush.
            LeftEarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            RightEarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
            IsAdmittancedValueUpdated = false;
            IsReportDesignMode = false;
        }
        /// <summary>
        /// Wideband constructor. No standard configuration or normative-option holder is created,
        /// so configurationHolder and normativeCurveHolder stay null. The optional settings object,
        /// when given, seeds NormativeEnabled and then keeps driving it.
        /// </summary>
        public TympanometryChartViewModel(WideBandGraphConfiguration configuration, int userTabIndex, ITympanometryConfiguration tympanometryConfigurationSettings = null)
        {
            if (tympanometryConfigurationSettings != null)
            {
                widebandUserSelecttympConfiguration = tympanometryConfigurationSettings;
                // Subscribed here and unsubscribed in Dispose.
                widebandUserSelecttympConfiguration.PropertyChanged += WideBandUserSelectedTympConfiguration_PropertyChanged;
            }
            ProbeToneChangedFromConfiguration = false;
            widebandConfigurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            // As in the standard constructor, a layout change is forwarded as a change of Ear.
            widebandConfigurationHolder.Add(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));

            OriginalDevice = TympanometerTypes.TympStarPro2;

            //Create Property Factory and properties
            propertyFactory = new PropertyFactory<TympanometryChartViewModel>(OnPropertyChangedEvent);
            // Set to true before anything reads it. The BaselineStatus getter then takes its
            // wideband branch, which copes with baselineStatusProperty not existing yet when
            // GetYAxisFirstTick runs below.
            propertyFactory.CreateProperty(IsWideBandUserSelectPropertyName, out isWideBandUserSelectProperty, true);
            propertyFactory.CreateProperty(DisplayWideBandPeakIndicatorPropertyName, out displayWideBandPeakIndicatorProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakPressurePropertyName, out widebandStdTympPeakPressureProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakPressure2ndEarPropertyName, out widebandStdTympPeakPressure2ndEarProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakCompliancePropertyName, out widebandStdTympPeakComplianceProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakCompliance2ndEarPropertyName, out widebandStdTympPeakCompliance2ndEarProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakPressureGPropertyName, out widebandStdTympPeakPressureGProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakPressureG2ndEarPropertyName, out widebandStdTympPeakPressureG2ndEarProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakComplianceGPropertyName, out widebandStdTympPeakComplianceGProperty);
            propertyFactory.CreateProperty(WideBandStdTympPeakComplianceG2ndEarPropertyName, out widebandStdTympPeakComplianceG2ndEarProperty);
            propertyFactory.CreateProperty(WideBandStdTympAdmittanceStatusPropertyName, out widebandStdTympAdmittanceStatusProperty);
            propertyFactory.CreateProperty(WideBandStdTympAdmittanceStatus2ndEarPropertyName, out widebandStdTympAdmittanceStatus2ndEarProperty);
            // Created with no initial value passed; UpdateWideBandTympLine and UpdateLines later
            // write each drawn test's tone into it.
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty);
            //XAxis
            propertyFactory.CreateProperty(XAxisRangePropertyName, out xAxisRangeProperty, new DoubleRange(-400, 200));
            propertyFactory.CreateProperty(XAxisFirstTickPropertyName, out xAxisFirstTickProperty, Convert.ToDecimal(xAxisRangeProperty.Value.Minimum));
            propertyFactory.CreateProperty(XAxisTickIntervalPropertyName, out xAxisTickIntervalProperty, 100);

            //YAxis
            propertyFactory.CreateProperty(YAxisRangePropertyName, out yAxisRangeProperty, GetDefaultScaleForProbeTone());
            // Runs before baselineStatusProperty is created, so BaselineStatus returns null here
            // and GetYAxisFirstTick yields 0.
            propertyFactory.CreateProperty(YAxisFirstTickPropertyName, out yAxisFirstTickProperty, GetYAxisFirstTick());
            propertyFactory.CreateProperty(YAxisTickIntervalPropertyName, out yAxisTickIntervalProperty);
            propertyFactory.CreateProperty(YAxisMinorTickCountPropertyName, out yAxisMinorTickCountProperty);
            propertyFactory.CreateProperty(YAxisLabelPropertyName, out yAxisLabelProperty);
            propertyFactory.CreateProperty(BaselineConfigurationPropertyName, out baselineConfigurationProperty);

            // In wideband mode BaselineStatus reads and writes only this property and never a
            // configuration.
            propertyFactory.CreateProperty(BaselineStatusPropertyName, out baselineStatusProperty);
            propertyFactory.CreateProperty(PressureRangePropertyName, out pressureRangeProperty, PressureRange.Normal);
            propertyFactory.CreateProperty(NormativeEnabledPropertyName, out normativeEnabledProperty);
            // Without settings, the flag keeps the value the factory gave it.
            if (tympanometryConfigurationSettings != null)
            {
                // The settings object's normative choice becomes the starting flag.
                normativeEnabledProperty.Value = tympanometryConfigurationSettings.DisplayNormativeCurves;
            }
            //Chart lines collection
            propertyFactory.CreateProperty(TympanometryChartLinesPropertyName, out tympanometryChartLines, new ObservableCollection<TympanometryChartLine>());

            propertyFactory.CreateProperty(DummyTriggerPropertyName, out dummyTriggerProperty);

            SetYAxisIntervalAndMinorTickCount(false);
            propertyFactory.CreateProperty(UserTabIndexPropertyName, out userTabIndexProperty, -1);
            LeftEarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            RightEarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
            IsAdmittancedValueUpdated = false;
            IsReportDesignMode = false;
        }

        /// <summary>
        /// Copies DisplayNormativeCurves from the optional settings into NormativeEnabled and
        /// rebuilds the lines, where UpdateWideBandTympLine narrows it again by admittance, probe
        /// tone and baseline. Other property names are ignored, and a sender that is not an
        /// ITympanometryConfiguration changes nothing.
        /// </summary>
        private void WideBandUserSelectedTympConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Equals(e.PropertyName,"DisplayNormativeCurves"))
            {
                var normCurve = sender as ITympanometryConfiguration;
                if (normCurve != null)
                {
                    normativeEnabledProperty.Value = normCurve.DisplayNormativeCurves;
                    UpdateLines();
                }
            }
        }

        /// <summary>
        /// Returns the view model itself, giving bindings a path to the whole object.
        /// </summary>
        public TympanometryChartViewModel DataSeriesProvider
        {
            get { return this; }
        }

        /// <summary>
        /// Reads Layout from whichever configuration this instance was built with; the other holder
        /// is null.
        /// </summary>
        public Ear Ear
        {
            get
            {
                if (IsFromWideBandUserSelect)
                    return widebandConfigurationHolder.Principal.Layout;
                else
                    return configurationHolder.Principal.Layout;
            }
        }

        public bool IsFromWideBandUserSelect
        {
            get => isWideBandUserSelectProperty.Value;
            set => isWideBandUserSelectProperty.Value = value;
        }

        public int UserTabIndex
        {
            get => userTabIndexProperty.Value;
            set => userTabIndexProperty.Value = value;
        }

        public bool DisplayWideBandPeakIndicator
        {
            get => displayWideBandPeakIndicatorProperty.Value;
            set => displayWideBandPeakIndicatorProperty.Value = value;
        }

        public int? WideBandStdTympPeakPressure
        {
            get => widebandStdTympPeakPressureProperty.Value;
            set => widebandStdTympPeakPressureProperty.Value = value;
        }

        public int? WideBandStdTympPeakPressure2ndEar
        {
            get => widebandStdTympPeakPressure2ndEarProperty.Value;
            set => widebandStdTympPeakPressure2ndEarProperty.Value = value;
        }

        public int? WideBandStdTympPeakPressureG
        {
            get => widebandStdTympPeakPressureGProperty.Value;
            set => widebandStdTympPeakPressureGProperty.Value = value;
        }

        public int? WideBandStdTympPeakPressureG2ndEar
        {
            get => widebandStdTympPeakPressureG2ndEarProperty.Value;
            set => widebandStdTympPeakPressureG2ndEarProperty.Value = value;
        }

        public double? WideBandStdTympPeakCompliance
        {
            get => widebandStdTympPeakComplianceProperty.Value;
            set => widebandStdTympPeakComplianceProperty.Value = value;
        }

        public double? WideBandStdTympPeakCompliance2ndEar
        {
            get => widebandStdTympPeakCompliance2ndEarProperty.Value;
            set => widebandStdTympPeakCompliance2ndEarProperty.Value = value;
        }

        public double? WideBandStdTympPeakComplianceG
        {
            get => widebandStdTympPeakComplianceGProperty.Value;
            set => widebandStdTympPeakComplianceGProperty.Value = value;
        }

        public double? WideBandStdTympPeakComplianceG2ndEar
        {
            get => widebandStdTympPeakComplianceG2ndEarProperty.Value;
            set => widebandStdTympPeakComplianceG2ndEarProperty.Value = value;
        }

        public AdmittanceStatus WideBandStdTympAdmittaceStatus
        {
            get => widebandStdTympAdmittanceStatusProperty.Value;
            set => widebandStdTympAdmittanceStatusProperty.Value = value;
        }

        public AdmittanceStatus WideBandStdTympAdmittaceStatus2ndEar
        {
            get => widebandStdTympAdmittanceStatus2ndEarProperty.Value;
            set => widebandStdTympAdmittanceStatus2ndEarProperty.Value = value;
        }

        public ProbeTone ProbeTone
        {
            get => probeToneProperty.Value;
            set => probeToneProperty.Value = value;
        }

        /// <summary>
        /// In standard mode the configuration value wins: each read copies it into the property if
        /// the two differ, and the setter writes both. In wideband mode only the property is used,
        /// and a read before the property exists returns null.
        /// </summary>
        public OnOff BaselineStatus
        {
            get
            {
                if (!IsFromWideBandUserSelect)
                {
                    if (!Equals(baselineStatusProperty.Value,configurationHolder.Principal.BaselineStatus))
                    {
                        baselineStatusProperty.Value = configurationHolder.Principal.BaselineStatus;
                    }
                    return baselineStatusProperty.Value;
                }
                else
                {
                    return baselineStatusProperty == null ? null : baselineStatusProperty.Value;
                }
            }
            set
            {
                baselineStatusProperty.Value = value;
                if (!IsFromWideBandUserSelect)
                {
                    configurationHolder.Principal.BaselineStatus = value;
                }
            }
        }

        public bool NormativeEnabled
        {
            get => normativeEnabledProperty.Value;
            set => normativeEnabledProperty.Value = value;
        }

        public BaselineConfiguration BaselineConfiguration
        {
            get => baselineConfigurationProperty.Value;
            set => baselineConfigurationProperty.Value = value;
        }

        /// <summary>
        /// The X axis is always labelled with the DaPa unit's text.
        /// </summary>
        public string XAxisLabel => Unit.DaPa.ToString();

        public decimal XAxisFirstTick
        {
            get => xAxisFirstTickProperty.Value;
            private set => xAxisFirstTickProperty.Value = value;
        }

        public double XAxisTickInterval => xAxisTickIntervalProperty.Value;

        /// <summary>
        /// Replaced by UpdateXAxis; the single-test UpdateData also writes recorded limits into the
        /// current object in place.
        /// </summary>
        public DoubleRange XAxisRange
        {
            get => xAxisRangeProperty.Value;
            private set => xAxisRangeProperty.Value = value;
        }

        public string YAxisLabel
        {
            get => yAxisLabelProperty.Value;
            set => yAxisLabelProperty.Value = value;
        }

        /// <summary>
        /// Usually replaced rather than mutated, with the previous object disposed only after the
        /// new one is set so change callbacks never see a disposed range.
        /// </summary>
        public DoubleRange YAxisRange
        {
            get => yAxisRangeProperty.Value;
            private set => yAxisRangeProperty.Value = value;
        }

        public decimal YAxisFirstTick
        {
            get => yAxisFirstTickProperty.Value;
            set => yAxisFirstTickProperty.Value = value;
        }

        public double YAxisTickInterval
        {
            get => yAxisTickIntervalProperty.Value;
            set => yAxisTickIntervalProperty.Value = value;
        }

        public double YAxisMinorTickCount
        {
            get => yAxisMinorTickCountProperty.Value;
            private set => yAxisMinorTickCountProperty.Value = value;
        }

        public PressureRange PressureRange
        {
            get => pressureRangeProperty.Value;
            set => pressureRangeProperty.Value = value;
        }

        /// <summary>
        /// The same collection instance for the object's whole lifetime.
        /// </summary>
        public ObservableCollection<TympanometryChartLine> ChartLines => tympanometryChartLines.Value;

        // Using this property to set MultiHz Ear state for 11G multiHz graphing
        public TympanometerTypes OriginalDevice { get; set; }

        // Dummy Property for force update Graph IsVisible Property
        public bool DummyTrigger => dummyTriggerProperty.Value;

        public Brush LeftEarBrush { get; set; }

        public Brush RightEarBrush { get; set; }

        /// <summary>
        /// When true, the manual path of UpdateYAxis computes a fresh range from the data instead
        /// of restoring the recorded original scale.
        /// </summary>
        public bool IsAdmittancedValueUpdated { get; set; }

        /// <summary>
        /// When true, the TympStar branch of UpdateLines does not add the ear canal volume back
        /// onto each point.
        /// </summary>
        public bool IsSessionFromNoah { get; set; }
        // flag to check if probe tone In the configuration setting change
        public bool ProbeToneChangedFromConfiguration { get; set; }

        /// <summary>
        /// Lets UpdateLines turn the normative flag on for an empty chart when the option is
        /// selected, so report design and preview show the curve.
        /// </summary>
        public bool IsReportDesignMode { get; set; }

        /// <summary>
        /// Writes the standard configuration's option, the same Option object normativeCurveHolder
        /// watches; it needs the standard constructor, since configurationHolder is null otherwise.
        /// </summary>
        public void UpdateNormcurveDisplayConfig(bool value)
        {
            configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected = value;
        }

        /// <summary>
        /// Replaces the charted tests with one test, or none for null. It copies the test's
        /// baseline status, probe tone and pressure range into the view model first, so line
        /// building and axis defaults see them, then runs the shared update.
        /// </summary>
        public void UpdateData(IDiagnosticTympanometry<DiagnosticLine> tympanometryTest, bool manualChange = false)
        {
            tympanometryList?.Clear();
            if (tympanometryTest != null)
            {
                tympanometryList?.Add(tympanometryTest);
                // Goes through the BaselineStatus setter, which in standard mode also updates the
                // configuration's baseline status.
                BaselineStatus = tympanometryTest.BaselineStatus;
                // Set before lines are built so GetDefaultScaleForProbeTone and GetYAxisFirstTick
                // see this test's tone.
                ProbeTone = tympanometryTest.ProbeTone;
                PressureRange = tympanometryTest.PressureRange;
                // Equals is used because NaN never equals NaN with ==, while Double.Equals treats
                // two NaN values as equal. The recorded X limits are copied only when both are
                // present.
                if (!Equals(tympanometryTest.XAxisMinimum, double.NaN) && !Equals(tympanometryTest.XAxisMaximum, double.NaN))
                {
                    XAxisRange.Minimum = tympanometryTest.XAxisMinimum;
                    XAxisRange.Maximum = tympanometryTest.XAxisMaximum;
                }
            }

            UpdateData(manualChange);
        }

        /// <summary>
        /// Replaces the charted tests with the non-null entries of the list. Order matters: the
        /// first entry decides most axis choices, and UpdateLines fills first-ear readouts from the
        /// first entry and 2ndEar readouts from the second. Unlike the single-test overload, it
        /// does not copy probe tone or pressure range in advance.
        /// </summary>
        public void UpdateData(List<IDiagnosticTympanometry<DiagnosticLine>> tympanometryTests, bool manualChange = false)
        {
            tympanometryList?.Clear();
            if (tympanometryTests != null && tympanometryTests.Count > 0)
            {
                // Null entries are dropped, so positions in the list count only real tests.
                tympanometryList?.AddRange(tympanometryTests.Where(x => x != null));
            }

            UpdateData(manualChange);
        }

        /// <summary>
        /// Sets the flag without rebuilding lines; the next UpdateLines recomputes it from the
        /// tests.
        /// </summary>
        public void SetMultiHzNormEnabled(bool value)
        {
            normativeEnabledProperty.Value = value;
        }

        /// <summary>
        /// Only raises the DummyTrigger change; nothing is recomputed.
        /// </summary>
        public void RefreshChartArea()
        {
            RaisePropertyChangedEvent(DummyTriggerPropertyName);
        }

        /// <summary>
        /// Lines are built first because UpdateLines sets PressureRange, which UpdateXAxis reads,
        /// and fills ChartLines, which the Y range calculation reads. DummyTrigger is raised last,
        /// once lines and both axes agree.
        /// </summary>
        private void UpdateData(bool manualChange)
        {
            UpdateLines();
            UpdateXAxis();
            UpdateYAxis(manualChange);
            RaisePropertyChangedEvent(DummyTriggerPropertyName);
        }

        /// <summary>
        /// The using statement captures the range object current on entry and disposes it after the
        /// new one is assigned, so bindings never hold a disposed range. Wide gives -600..400 with
        /// a first tick of -600; any other pressure range gives -400..200 with -400.
        /// </summary>
        private void UpdateXAxis()
        {
            using (XAxisRange)
            {
                XAxisRange = Equals(PressureRange, PressureRange.Wide) ? new DoubleRange(-600, 400) : new DoubleRange(-400, 200); // [MMPV20-169]

                XAxisFirstTick = Convert.ToDecimal(XAxisRange.Minimum);
            }
        }


        /// <summary>
        /// Picks the Y range in stages. Allegro tests, EtfIntact tests and wideband standard
        /// configurations always get the union of the data-derived and default scales. Otherwise an
        /// empty list or a missing recorded maximum takes defaults, a manual request recomputes
        /// from data or restores the recorded scale, and anything else uses SetYAxisRange. Finally
        /// the maximum may be raised to make room for the peak indicator.
        /// </summary>
        private void UpdateYAxis(bool manualChange)
        {
            if (tympanometryList.Any())
            {
                var tymp = tympanometryList[0];
                // configurationHolder is null in wideband mode, so this is false there.
                var session = configurationHolder != null && configurationHolder.Principal != null && configurationHolder.Principal.IsWideBand; //to hack the IsSessionFromViewer call in a wideband HFe context
                if ((Equals(tympanometryList?.FirstOrDefault()?.OriginatingDevice, TympanometerTypes.Allegro) || session) || tymp is EtfIntactTympanometry)
                {
                    //Calculate and get Default Scale

                    double XMaxRange, XMinRange;
                    // For example, if the data rounds to -0.5..2.0 and the default scale were
                    // 0..1.5, the range becomes -0.5..2.0; the union never falls inside the
                    // default scale.
                    CalculateYRangeBasedOnData(out DoubleRange yRangeBasedOnData);
                    var defaultScaleForProbeTone = GetDefaultScaleForProbeTone();

                    XMinRange = Math.Min(yRangeBasedOnData.Minimum, defaultScaleForProbeTone.Minimum);
                    XMaxRange = Math.Max(yRangeBasedOnData.Maximum, defaultScaleForProbeTone.Maximum);
                    // The old range is kept and disposed only after the property holds the new
                    // one.
                    var old = YAxisRange;
                    YAxisRange = new DoubleRange(XMinRange, XMaxRange);
                    YAxisFirstTick = GetYAxisFirstTick();
                    // true makes the interval follow the new span rather than the test's recorded
                    // interval.
                    SetYAxisIntervalAndMinorTickCount(true);
                    old.Dispose();
                    return;
                }

                // For TympStar and Norrinix tests whose baseline status still matches the recorded
                // one, a manual request is downgraded so that the recorded scale is used.
                if (manualChange)
                {
                    //Skip dynamic scaling if the session is from TympstarClassic, as results viewed in NOAH has 'tymp.OrigBaseline' to Off and 'tymp.Baseline' to On
                    //Moreover to handle cases with manual computations of Equivalent volume
                    if (Equals(tympanometryList?.FirstOrDefault()?.OriginatingDevice, TympanometerTypes.TympStar) ||
                        Equals(tympanometryList?.FirstOrDefault()?.OriginatingDevice, TympanometerTypes.Norrinix))
                    {
                        var singleTymp = tympanometryList?.FirstOrDefault();
                        if (singleTymp != null &&
                            Equals(singleTymp.BaselineStatus, singleTymp.OrigBaselineStatus))
                        {
                            // With the flag cleared, the later branches restore the recorded scale
                            // through SetYAxisRange instead of recomputing from the data.
                            manualChange = false;
                        }
                    }
                }
            }

            // NaN as the first test's recorded maximum means there is no recorded scale to
            // restore.
            if (!tympanometryList.Any() || double.IsNaN(tympanometryList.First().YAxisMaximum))
            {
                var firstTymp = tympanometryList?.FirstOrDefault();
                if (firstTymp != null && firstTymp.OriginatingDevice == null)
                // reserved scalelines unconditionally for empty chart case
                {
                    SetYAxisRange();
                }
                else
                {
                    // Only during a probe-tone change from the configuration with no tests loaded:
                    // ProbeTone is synced from the configuration first, because SetDefaults reads
                    // ProbeTone to choose the scale.
                    if (ProbeToneChangedFromConfiguration && !tympanometryList.Any())
                    {
                        var probeTone = configurationHolder.Principal.ProbeTone;
                        if (!Equals(ProbeTone, probeTone))
                        {
                            ProbeTone = probeTone;
                            ProbeToneChangedFromConfiguration = false;
                        }
                    }

                    SetDefaults();
                }
            }
            else if (manualChange)
            {
                // Manual request with recorded data. The recorded original scale is restored when
                // the baseline status is unchanged, no admittance value was edited and both
                // original limits exist; otherwise the range is widened from the data as in the
                // first branch.
                var tymp = tympanometryList.FirstOrDefault();
                var originalYAxisMin = tymp.OrigYScaleRange.Minimum;
                var originalYAxisMax = tymp.OrigYScaleRange.Maximum;
                // Equals rather than == so that NaN limits are recognised.
                var originalYAxisValuesAvailable = !Equals(originalYAxisMin, double.NaN) && !Equals(originalYAxisMax, double.NaN);
                if (tymp != null && Equals(tymp.BaselineStatus, tymp.OrigBaselineStatus) && !IsAdmittancedValueUpdated && originalYAxisValuesAvailable) // very edge case that there is tymp data but we keep the same baseline status, happens in HFe compensated reporting
                {
                    var originalYAxisMin1 = tymp.OrigYScaleRange.Minimum;
                    var originalYAxisMax1 = tymp.OrigYScaleRange.Maximum;
                    var old = YAxisRange;
                    YAxisRange = new DoubleRange(originalYAxisMin1, originalYAxisMax1);
                    YAxisFirstTick = GetYAxisFirstTick();
                    // false lets the test's recorded tick interval apply to the restored scale.
                    SetYAxisIntervalAndMinorTickCount(false);
                    old?.Dispose(); // YAxisRange should be replace before Disposing else error as disposed double would throw in the callback

                }
                else
                {
                    //Calculate and get Default Scale

                    double yAxisMax, yAxisMin;
                    // The same union of data-derived and default scales as the first branch.
                    CalculateYRangeBasedOnData(out DoubleRange yRangeBasedOnData);
                    var defaultScaleForProbeTone = GetDefaultScaleForProbeTone();

                    yAxisMin = Math.Min(yRangeBasedOnData.Minimum, defaultScaleForProbeTone.Minimum);
                    yAxisMax = Math.Max(yRangeBasedOnData.Maximum, defaultScaleForProbeTone.Maximum);
                    var old = YAxisRange;
                    YAxisRange = new DoubleRange(yAxisMin, yAxisMax);
                    YAxisFirstTick = GetYAxisFirstTick();
                    SetYAxisIntervalAndMinorTickCount(true);
                    old.Dispose(); // YAxisRange should be replace before Disposing else error as disposed double would throw in the callback
                }
            }
            else
            {
                // Non-manual update of a test that has a recorded maximum.
                SetYAxisRange();
            }

            // Peak-indicator room is added only while the indicator is shown. For example, a
            // maximum of 1.5 with peak compliance 1.2 differs by 0.3, so the maximum becomes 2.2;
            // a compliance of 1.0 differs by exactly 0.5 and changes nothing.
            if (!DisplayWideBandPeakIndicator)
                return;

            //Check the Peak Compliance value should stay with the graph display area; if its near the MaxBounds value and graph area is show indicators, then refresh the Maximum value
            if (widebandStdTympPeakComplianceProperty.Value != null && YAxisRange.Maximum - widebandStdTympPeakComplianceProperty.Value < 0.5)
            {
                var old = YAxisRange;
                YAxisRange = new DoubleRange(YAxisRange.Minimum, YAxisRange.Maximum + 0.7);
                old.Dispose();
            }
        }

        /// <summary>
        /// Applies CalculateYAxisRange, then lets the recorded tick interval apply to it.
        /// </summary>
        private void SetYAxisRange()
        {
            var old = YAxisRange;
            YAxisRange = CalculateYAxisRange();
            // The lower of the first and last tests' recorded first ticks; for example, -0.5 and 0
            // give -0.5.
            YAxisFirstTick = Math.Min(tympanometryList.First().YAxisFirstTick, tympanometryList.Last()?.YAxisFirstTick ?? decimal.Zero);
            SetYAxisIntervalAndMinorTickCount(false);
            old?.Dispose(); // YAxisRange should be replace before Disposing else error as disposed double would throw in the callback
        }

        /// <summary>
        /// If the first test has a recorded original scale, that scale is used as is, unless the
        /// baseline status changed since recording; then it is widened to include the data-derived
        /// range. Without a recorded scale, the range is the union of the data-derived range, the
        /// default scale for the probe tone and the recorded Y limits across all tests, leaving a
        /// recorded limit out when its aggregate is NaN.
        /// </summary>
        private DoubleRange CalculateYAxisRange()
        {
            double yAxisMin, yAxisMax;
            var scale = GetDefaultScaleForProbeTone();

            var tymp = tympanometryList?.FirstOrDefault();
            // NaN limits mean the test carries no recorded scale.
            if (tymp != null && !double.IsNaN(tymp.OrigYScaleRange.Minimum) && !double.IsNaN(tymp.OrigYScaleRange.Maximum))
            {
                yAxisMin = tymp.OrigYScaleRange.Minimum;
                yAxisMax = tymp.OrigYScaleRange.Maximum;

                if (!Equals(tymp.BaselineStatus, tymp.OrigBaselineStatus))
                {
                    CalculateYRangeBasedOnData(out DoubleRange yRangeBasedOnData);

                    // For example, a recorded 0..1.5 with data at -1.0..0.5 after a baseline
                    // switch gives -1.0..1.5.
                    yAxisMin = Math.Min(yRangeBasedOnData.Minimum, tymp.OrigYScaleRange.Minimum);
                    yAxisMax = Math.Max(yRangeBasedOnData.Maximum, tymp.OrigYScaleRange.Maximum);
                    yRangeBasedOnData.Dispose();
                }
            }
            else
            {
                CalculateYRangeBasedOnData(out DoubleRange yRangeBasedOnData);

                // For example, recorded minimum -1.0, data minimum -0.5 and default minimum 0 give
                // -1.0.
                yAxisMin = GetMinYAxisMin().Equals(double.NaN) ? Math.Min(yRangeBasedOnData.Minimum, scale.Minimum) : MathUtil.Min(GetMinYAxisMin(), yRangeBasedOnData.Minimum, scale.Minimum);
                yAxisMax = GetMaxYAxisMax().Equals(double.NaN) ? Math.Max(yRangeBasedOnData.Maximum, scale.Maximum) : MathUtil.Max(GetMaxYAxisMax(), yRangeBasedOnData.Maximum, scale.Maximum);
                yRangeBasedOnData?.Dispose();
            }

            return new DoubleRange(yAxisMin, yAxisMax);
        }

        /// <summary>
        /// Smallest recorded Y minimum across all held tests; the caller compares the result with
        /// NaN.
        /// </summary>
        private double GetMinYAxisMin()
        {
            return tympanometryList.Select(tymp => tymp.YAxisMinimum).Min();
        }

        /// <summary>
        /// Largest recorded Y maximum across all held tests; the caller compares the result with
        /// NaN.
        /// </summary>
        private double GetMaxYAxisMax()
        {
            return tympanometryList.Select(tymp => tymp.YAxisMaximum).Max();
        }

        /// <summary>
        /// Starts from the default scale for the probe tone. When ChartLines holds points, both
        /// limits are replaced by the data's extremes, moved outward to a multiple of 0.5 with more
        /// than 0.1 of space. Null Y values are ignored, and with no usable points the default
        /// limit stays. The range returned is a new object that the caller owns and disposes.
        /// </summary>
        private void CalculateYRangeBasedOnData(out DoubleRange yRange)
        {
            yRange = GetDefaultScaleForProbeTone();

            if (!ChartLines.Any())
            {
                return;
            }
            // Points from every line, including transparent ones added by AddBlankSeries.
            var allDataPoints = ChartLines.SelectMany(l => l.DataPointCollection).ToList();
            double minY = allDataPoints.Min(point => point.YValue) ?? yRange.Minimum;
            // For example, minY 0.8 doubles to 1.6, rounds to 2 and halves to 1.0. That lies above
            // the data, so it drops to 0.5, which is 0.3 away and stays.
            double finalMinY = Math.Round(minY * 2, MidpointRounding.AwayFromZero) / 2;

            if (finalMinY > minY)
            {
                finalMinY -= 0.5;
            }

            // A limit within 0.1 of the data gets another 0.5 of space: minY 0.05 rounds to 0.0,
            // only 0.05 away, so the minimum becomes -0.5.
            if (Math.Abs(minY - finalMinY) <= 0.1)
            {
                finalMinY -= 0.5;
            }

            double maxY = allDataPoints.Max(point => point.YValue) ?? yRange.Maximum;
            // For example, maxY 1.2 rounds to 1.0, below the data, so it becomes 1.5. maxY 1.45
            // rounds to 1.5, only 0.05 above, so it becomes 2.0.
            double finalMaxY = Math.Round(maxY * 2, MidpointRounding.AwayFromZero) / 2;

            if (finalMaxY < maxY)
            {
                finalMaxY += 0.5;
            }

            if (Math.Abs(finalMaxY - maxY) <= 0.1)
            {
                finalMaxY += 0.5;
            }

            yRange.Minimum = finalMinY;
            yRange.Maximum = finalMaxY;
        }

        /// <summary>
        /// Uses the first test's probe tone and baseline status, or the view model's when no tests
        /// are loaded. Baseline On starts ticks at -0.5 for 226 Hz and at -1 for 1000 Hz; every
        /// other combination, or a null tone or status, starts at 0.
        /// </summary>
        private decimal GetYAxisFirstTick()
        {
            decimal result = 0;
            ProbeTone probeTone;
            OnOff baselineStatus;
            if (tympanometryList != null && tympanometryList.Count > 0)
            {
                probeTone = tympanometryList.First().ProbeTone;
                baselineStatus = tympanometryList.First().BaselineStatus;
            }
            else
            {
                probeTone = ProbeTone;
                baselineStatus = BaselineStatus;
            }

            if (probeTone != null && baselineStatus != null)
            {
                if (probeTone.Equals(ProbeTone.Hz226) && baselineStatus.Equals(OnOff.On))
                {
                    result = -0.5M;
                }

                if (probeTone.Equals(ProbeTone.Hz1000) && baselineStatus.Equals(OnOff.On))
                {
                    result = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// The range is set before the interval is computed, because the interval reads the span.
        /// </summary>
        private void SetDefaults()
        {
            YAxisRange = GetDefaultScaleForProbeTone();
            SetYAxisIntervalAndMinorTickCount(false);
            YAxisFirstTick = GetYAxisFirstTick();
        }

        /// <summary>
        /// Returns a new range on each call: Scale2 for 678 Hz, Scale3 for 1000 Hz, and Scale0 for
        /// any other tone or none.
        /// </summary>
        private DoubleRange GetDefaultScaleForProbeTone()
        {
            var scale = new DoubleRange(YAxisScale.Scale0.MinimumValue, YAxisScale.Scale0.MaximumValue);

            if (Equals(ProbeTone, ProbeTone.Hz678))
            {
                scale = new DoubleRange(YAxisScale.Scale2.MinimumValue, YAxisScale.Scale2.MaximumValue);
            }
            else if (Equals(ProbeTone, ProbeTone.Hz1000))
            {
                scale = new DoubleRange(YAxisScale.Scale3.MinimumValue, YAxisScale.Scale3.MaximumValue);
            }

            return scale;
        }

        /// <summary>
        /// Uses the first test's recorded tick interval when it exists and manualChange is false.
        /// Otherwise the interval is 0.5 for a span up to 3, 1 up to 8 and 2 above; for example, a
        /// span of 6 gives 1 with one minor tick, and 2.5 gives 0.5 with none. The minor tick count
        /// always follows the span, even with a recorded interval.
        /// </summary>
        private void SetYAxisIntervalAndMinorTickCount(bool manualChange)
        {
            double yAxisRange = YAxisRange.Maximum - YAxisRange.Minimum;
            var first = tympanometryList?.FirstOrDefault();
            if (first != null && !Equals(first.YAxisTickInterval, double.NaN) && !manualChange)
            {
                YAxisTickInterval = first.YAxisTickInterval;
            }
            else
            {
                YAxisTickInterval = yAxisRange <= 3 ? 0.5 : yAxisRange <= 8 ? 1 : 2;
            }
            YAxisMinorTickCount = yAxisRange <= 3 ? 0 : 1;
        }

        /// <summary>
        /// Rebuilds lines for EtfIntact tests. With none loaded, the normative flag goes back to
        /// the configured option. TympStarPro tests are drawn as admittance components, and other
        /// devices as legacy lines; each test overwrites PressureRange, the label and the normative
        /// flag, so the last test decides.
        /// </summary>
        private void UpdateEtfIntactLine()
        {
            ChartLines.Clear();

            if (!tympanometryList.Any())
            {
                normativeEnabledProperty.Value = configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected;
                return;
            }

            // A 3-on, 2-off dash pattern shared by every dashed line in this rebuild.
            var dashCollection = new DoubleCollection { 3, 2 };
            foreach (var line in tympanometryList)
            {
                // Normal and Wide are kept; any other pressure range falls back to Normal.
                PressureRange = Equals(line.PressureRange, PressureRange.Normal) || Equals(line.PressureRange, PressureRange.Wide) ? line.PressureRange : PressureRange.Normal;

                if (Equals(line.OriginatingDevice, TympanometerTypes.TympStarPro))
                {
                    foreach (DiagnosticLine diagnosticLine in line.Lines)
                    {
                        if (Equals(line.AdmittanceStatus, AdmittanceStatus.Bg))
                        {
                            // ConfigureLineAdmittance accepts only Y, B or G, so Bg is split into
                            // a solid B line and a dashed G line.
                            TympanometryChartLine tympanometryChartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), AdmittanceStatus.B, line.BaselineStatus, null, line.Ear, true);
                            if (tympanometryChartLine != null)
                            {
                                ChartLines.Add(tympanometryChartLine);
                            }

                            tympanometryChartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), AdmittanceStatus.G, line.BaselineStatus, dashCollection, line.Ear, true);
                            if (tympanometryChartLine != null)
                            {
                                ChartLines.Add(tympanometryChartLine);
                            }
                        }
                        else
                        {
                            TympanometryChartLine tympanometryChartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), line.AdmittanceStatus, line.BaselineStatus, null, line.Ear, true);
                            if (tympanometryChartLine != null)
                            {
                                ChartLines.Add(tympanometryChartLine);
                            }
                        }
                    }
                    // Admittance-component lines are labelled in mmho whatever the test's unit.
                    YAxisLabel = Unit.Mmho.Value;
                }
                else
                {
                    if (Equals(line.AdmittanceStatus, AdmittanceStatus.Bg))
                    {
                        var notfirsttime = 0;
                        foreach (DiagnosticLine diagnosticLine in line.Lines)
                        {
                            // The postfix increment leaves only the first diagnostic line solid: 0
                            // == 0 gives no dash array, and later lines get the dash pattern.
                            ChartLines.Add(LegacyTympChartLine(diagnosticLine,
                                                               notfirsttime++ == 0 ? null : dashCollection,
                                                               line.OriginatingDevice,
                                                               line.Ear));
                        }
                    }
                    else
                    {
                        foreach (DiagnosticLine diagnosticLine in line.Lines)
                        {
                            ChartLines.Add(LegacyTympChartLine(diagnosticLine,
                                                               null,
                                                               line.OriginatingDevice,
                                                               line.Ear));
                        }
                    }

                    // Legacy lines use the test's own unit, or DefaultUnit when it has none.
                    YAxisLabel = line.GetValue(x => x.Unit, DefaultUnit).Value;
                }
                // Normative curves are allowed only for Y admittance with the option selected, and
                // then only for 226 Hz with baseline On or 1000 Hz with baseline Off.
                normativeEnabledProperty.Value = Equals(line.AdmittanceStatus, AdmittanceStatus.Y)
                                                 && configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected
                                                 && ((Equals(line.ProbeTone, ProbeTone.Hz226) && Equals(line.BaselineStatus, OnOff.On))
                                                     || (Equals(line.ProbeTone, ProbeTone.Hz1000) && Equals(line.BaselineStatus, OnOff.Off)));
            }
        }

        /// <summary>
        /// Returns the peak's Impedance value. When baseline is On, it first subtracts the absolute
        /// immittance at the offset point, with the point's Y passed as ear canal volume and the
        /// peak's phase and admittance type. For example, peak 1.4 and offset immittance -0.6 give
        /// 0.8; with baseline Off the peak value is returned unchanged.
        /// </summary>
        private double CalculateAdmittance(TympanometryPeak peak, double earCanalVolume, OnOff baseLineStatus)
        {
            double admittance = peak.Impedance;
            if (!Equals(baseLineStatus, OnOff.On))
            {
                return admittance;
            }

            double compliance = Math.Abs(ImmittanceCalculator.GetImmittance(earCanalVolume, peak.Phase, peak.Admittance));
            return admittance - compliance;
        }

        /// <summary>
        /// Rebuilds lines in wideband mode. Only TympStarPro2 tests are drawn and fill the
        /// first-ear readouts; tests from other devices only set PressureRange and the normative
        /// flag. For each diagnostic line it decides whether the baseline offset comes from the
        /// first or the last point, reads out the matching peaks and adds one or two admittance
        /// lines.
        /// </summary>
        private void UpdateWideBandTympLine()
        {
            ChartLines.Clear();
            if (!tympanometryList.Any())
            {
                return;
            }
            // Starts true and keeps the value from the last diagnostic line processed; the
            // normative rule below reads it for a 1000 Hz Auto baseline.
            bool isFromNoah_Extras = true;
            var dashCollection = new DoubleCollection { 3, 2 };
            foreach (var line in tympanometryList)
            {
                // PositiveTail unless a TympStarPro2 test carries its own configuration.
                var baselineConfiguration = BaselineConfiguration.PositiveTail;
                PressureRange = line.PressureRange;
                if (Equals(line.OriginatingDevice, TympanometerTypes.TympStarPro2))
                {
                    baselineConfiguration = line.BaselineConfiguration ?? BaselineConfiguration.PositiveTail;
                    // Written straight to the property, which GetDefaultScaleForProbeTone later
                    // reads.
                    probeToneProperty.Value = line.ProbeTone;

                    foreach (DiagnosticLine diagnosticLine in line.Lines)
                    {
                        //Convert the latest XyPair to Observable Collection
                        ObservableCollection<XyPair> xyPairs = new ObservableCollection<XyPair>();
                        // A copy that keeps phase, used only to ask ImmittanceCalculator whether
                        // the offset point is the first one; the drawn lines are built from the
                        // diagnostic line's own pairs.
                        List<XyPair> xyPairList = diagnosticLine.XyPairs.ToList();
                        for (var cc = 0; cc < xyPairList.Count; cc++)
                        {
                            var xx = xyPairList[cc].X;
                            var yy = xyPairList[cc].Y;
                            double pp = xyPairList[cc].Phase;
                            xyPairs.Add(new XyPair(xx, yy, pp));
                        }
                        //End:Convert the latest XyPair to Observable Collection

                        isFromNoah_Extras = ImmittanceCalculator.IsC1CalculateFromFirstPoint(xyPairs, line.BaselineConfiguration, line.ProbeTone);
                        // Set once per diagnostic line, so the last line processed wins.
                        BaselineConfiguration = baselineConfiguration;


                        TympanometryPeak peakAdmittance = null;
                        TympanometryPeak peakCompliance = null;
                        var admittanceStatus = line.AdmittanceStatus;
                        {
                            // Wideband mode keeps only the first-ear status, and each diagnostic
                            // line overwrites it.
                            widebandStdTympAdmittanceStatusProperty.Value = line.AdmittanceStatus;
                        }

                        // Y and B read a peak of their own kind, Bg reads both a B and a G peak,
                        // and G reads a G peak; a missing peak leaves its readouts as they were.
                        if (Equals(admittanceStatus, AdmittanceStatus.Y) || Equals(admittanceStatus, AdmittanceStatus.B))
                        {
                            peakAdmittance = diagnosticLine.Peaks.FirstOrDefault(x => Equals(x.Admittance, admittanceStatus));
                        }

                        if (Equals(admittanceStatus, AdmittanceStatus.Bg))
                        {
                            peakAdmittance = diagnosticLine.Peaks.FirstOrDefault(x => Equals(x.Admittance, AdmittanceStatus.B));
                            peakCompliance = diagnosticLine.Peaks.FirstOrDefault(x => Equals(x.Admittance, AdmittanceStatus.G));
                        }

                        if (Equals(admittanceStatus, AdmittanceStatus.G))
                        {
                            peakCompliance = diagnosticLine.Peaks.FirstOrDefault(x => Equals(x.Admittance, AdmittanceStatus.G));
                        }

                        double? peakValue = diagnosticLine.PeakCompliance;
                        // The first point is used only when no baseline configuration or probe
                        // tone is known.
                        XyPair xyPairOffsetAdmittance = diagnosticLine.XyPairs.FirstOrDefault();
                        ProbeTone probeTone = line.ProbeTone;
                        OnOff baselineStatus = line.BaselineStatus;

                        if (baselineConfiguration != null && probeTone != null) { xyPairOffsetAdmittance = ImmittanceCalculator.GetOffsetPoint(diagnosticLine, probeTone, baselineConfiguration); }

                        // Readouts change only when the line has a peak compliance and an offset
                        // point.
                        if (peakValue.HasValue && xyPairOffsetAdmittance != null)
                        {
                            if (Equals(admittanceStatus, AdmittanceStatus.Y) && peakAdmittance != null)
                            {
                                // For Y the readout is the peak minus the offset point's
                                // immittance (see CalculateAdmittance); for B and G,
                                // ImmittanceCalculator derives it from the whole line.
                                widebandStdTympPeakComplianceProperty.Value = CalculateAdmittance(peakAdmittance, xyPairOffsetAdmittance.Y, baselineStatus);
                                widebandStdTympPeakPressureProperty.Value = peakAdmittance.Pressure.Value;
                            }
                            if (Equals(admittanceStatus, AdmittanceStatus.B) && peakAdmittance != null)
                            {
                                widebandStdTympPeakComplianceProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.B, baselineStatus, probeTone, baselineConfiguration);
                                widebandStdTympPeakPressureProperty.Value = peakAdmittance.Pressure.Value;
                            }
                            if (Equals(admittanceStatus, AdmittanceStatus.G) && peakCompliance != null)
                            {
                                widebandStdTympPeakComplianceGProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.G, baselineStatus, probeTone, baselineConfiguration);
                                widebandStdTympPeakPressureGProperty.Value = peakCompliance.Pressure.Value;
                            }
                            if (Equals(admittanceStatus, AdmittanceStatus.Bg))
                            {
                                if (peakAdmittance != null)
                                {
                                    widebandStdTympPeakComplianceProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.B, baselineStatus,
                                                                                                          probeTone, baselineConfiguration);
                                    widebandStdTympPeakPressureProperty.Value = peakAdmittance.Pressure.Value;
                                }
                                if (peakCompliance != null)
                                {
                                    widebandStdTympPeakComplianceGProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.G, baselineStatus,
                                                                                                           probeTone, baselineConfiguration);
                                    widebandStdTympPeakPressureGProperty.Value = peakCompliance.Pressure.Value;
                                }
                            }
                            //Adjust Y axis value if annotation area is shown for standard tymp graph Or Compliance Warning Indicator will be invalidated
                            if (widebandStdTympPeakComplianceProperty.Value != null && DisplayWideBandPeakIndicator && YAxisRange.Maximum - widebandStdTympPeakComplianceProperty.Value < 0.5)
                            {
                                var old = YAxisRange;
                                YAxisRange = new DoubleRange(YAxisRange.Minimum, YAxisRange.Maximum + 0.7);
                                old.Dispose();
                            }

                        }

                        if (Equals(line.AdmittanceStatus, AdmittanceStatus.Bg))
                        {
                            // isFromNoah_Extras false makes ConfigureLineAdmittance take the
                            // baseline offset from the last point instead of the first.
                            TympanometryChartLine tympanometryChartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), AdmittanceStatus.B, line.BaselineStatus, null, line.Ear, isFromNoah_Extras);
                            if (tympanometryChartLine != null)
                            {
                                ChartLines.Add(tympanometryChartLine);
                            }

                            tympanometryChartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), AdmittanceStatus.G, line.BaselineStatus, dashCollection, line.Ear, isFromNoah_Extras);
                            if (tympanometryChartLine != null)
                            {
                                ChartLines.Add(tympanometryChartLine);
                            }

                            // The phase-carrying copies are disposed once the Bg lines are built.
                            foreach (var xpair in xyPairs)
                            {
                                xpair.Dispose();
                            }
                        }
                        else
                        {
                            TympanometryChartLine tympanometryChartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), line.AdmittanceStatus, line.BaselineStatus, null, line.Ear, isFromNoah_Extras);
                            if (tympanometryChartLine != null)
                            {
                                ChartLines.Add(tympanometryChartLine);
                            }
                        }
                    }
                    // Drawn TympStarPro2 lines are labelled in mmho.
                    YAxisLabel = Unit.Mmho.Value;
                }

                // For 1000 Hz with baseline On, the normative curve depends on the baseline
                // configuration: NegativeTail allows it, PositiveTail does not, and Auto allows it
                // only when the offset came from the last point. For example, Auto with
                // isFromNoah_Extras false gives true.
                bool multiHzProbetoneIs1000 = false;
                if (Equals(line.ProbeTone, ProbeTone.Hz1000) && Equals(line.BaselineStatus, OnOff.On))
                {
                    if (Equals(line.BaselineConfiguration, BaselineConfiguration.PositiveTail))
                    {
                        multiHzProbetoneIs1000 = false;
                    }
                    if (Equals(line.BaselineConfiguration, BaselineConfiguration.NegativeTail))
                    {
                        multiHzProbetoneIs1000 = true;
                    }
                    if (Equals(line.BaselineConfiguration, BaselineConfiguration.Auto))
                    {
                        multiHzProbetoneIs1000 = !isFromNoah_Extras;
                    }
                }
                // With settings present, their DisplayNormativeCurves decides; without them, only
                // the current flag can stay true or turn false.
                if (widebandUserSelecttympConfiguration != null)
                {
                    // multiHzProbetoneIs1000 is one more probe-tone case; admittance Y and the
                    // DisplayNormativeCurves setting are still required.
                    normativeEnabledProperty.Value = Equals(line.AdmittanceStatus, AdmittanceStatus.Y)
                                                 && widebandUserSelecttympConfiguration.DisplayNormativeCurves
                                                 && ((Equals(line.ProbeTone, ProbeTone.Hz226) && Equals(line.BaselineStatus, OnOff.On))
                                                     || (Equals(line.ProbeTone, ProbeTone.Hz1000) && Equals(line.BaselineStatus, OnOff.Off)) || multiHzProbetoneIs1000);
                }
                else
                {
                    // This reads the flag's own current value, so here it can only stay true or
                    // turn false.
                    var showNormCurves = Equals(line.AdmittanceStatus, AdmittanceStatus.Y)
                                         && normativeEnabledProperty.Value
                                         && ((Equals(line.ProbeTone, ProbeTone.Hz226) && Equals(line.BaselineStatus, OnOff.On))
                                             || (Equals(line.ProbeTone, ProbeTone.Hz1000) && Equals(line.BaselineStatus, OnOff.Off)) || multiHzProbetoneIs1000);

                    normativeEnabledProperty.Value = showNormCurves;
                }
            }
        }

        /// <summary>
        /// Single entry point for rebuilding ChartLines and the normative flag. With no tests, only
        /// the flag is adjusted: left alone for a MultiHz configuration or in wideband mode, false
        /// when the option is off, and true in report design mode. EtfIntact tests and wideband
        /// mode go to their own builders; the loop handles the rest per device, with the last test
        /// deciding PressureRange, YAxisLabel and the flag.
        /// </summary>
        private void UpdateLines()
        {
            ChartLines.Clear();
            if (!tympanometryList.Any())
            {
                // configurationHolder is null in wideband mode, so the null-conditional check
                // yields false there.
                if (configurationHolder?.Principal is MultiHzTympanometryGraphConfiguration)
                {
                    return;
                }
                if (!IsFromWideBandUserSelect)
                {
                    if (!(configurationHolder != null && configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected))
                    {
                        normativeEnabledProperty.Value = false;
                        return;
                    }
                    // when the graph is loaded without data and in design mode have normative curve on.
                    // we mark isReportDesignMode = true this will ensure that design or preview will show normative curve
                    else if (IsReportDesignMode)
                    {
                        normativeEnabledProperty.Value = true;
                    }
                }
                return;
            }

            //Draw Etf Intact Allegro Tymp
            if (tympanometryList.Count > 0 && tympanometryList[0] is EtfIntactTympanometry)
            {
                // Only the first test's type is checked; the whole list is then drawn by the
                // EtfIntact builder.
                UpdateEtfIntactLine();
                return;
            }
            if (tympanometryList.Count > 0 && IsFromWideBandUserSelect)
            {
                // Returning here keeps the loop below, which reads configurationHolder, to the
                // standard constructor's instances.
                UpdateWideBandTympLine();
                return;
            }  //End: Draw Etf Intact Allegro Tymp
            var dashCollection = new DoubleCollection { 3, 2 };
            var isFromNoah_Extras = true;
            // 1-based position of the current test: 1 fills the first-ear readouts, 2 fills the
            // 2ndEar readouts, and later tests fill none.
            int tympListIndex = 0;

            foreach (IDiagnosticTympanometry<DiagnosticLine> line in tympanometryList)
            {
                tympListIndex++;
                BaselineConfiguration baselineConfig = BaselineConfiguration.PositiveTail;

                PressureRange = line.PressureRange;
                // Legacy devices and tests without a device always use PositiveTail; TympStarPro
                // and TympStarPro2 use their own configuration when they have one.
                if (Equals(line.OriginatingDevice, TympanometerTypes.TympStar) || Equals(line.OriginatingDevice, TympanometerTypes.Norrinix) || line.OriginatingDevice == null || Equals(line.OriginatingDevice, TympanometerTypes.Allegro))
                {
                    baselineConfig = BaselineConfiguration.PositiveTail;
                }
                else if (Equals(line.OriginatingDevice, TympanometerTypes.TympStarPro) || Equals(line.OriginatingDevice, TympanometerTypes.TympStarPro2))
                {
                    baselineConfig = line.BaselineConfiguration ?? BaselineConfiguration.PositiveTail;
                }

                if (Equals(line.OriginatingDevice, TympanometerTypes.TympStarPro) || Equals(line.OriginatingDevice, TympanometerTypes.TympStarPro2))
                {
                    probeToneProperty.Value = line.ProbeTone;

                    if (line is MultiHzStandardTympanometry)
                    {
                        BaselineConfiguration = BaselineConfiguration.PositiveTail;
                    }

                    foreach (DiagnosticLine diagnosticLine in line.Lines)
                    {
                        //Convert the latest XyPair to Observable Collection
                        ObservableCollection<XyPair> xyPairs = new ObservableCollection<XyPair>();
                        // Copies X and Y only, for the first-or-last-point decision below.
                        List<XyPair> xyPairList = diagnosticLine.XyPairs.ToList();
                        for (var cc = 0; cc < xyPairList.Count; cc++)
                        {
                            var xx = xyPairList[cc].X;
                            var yy = xyPairList[cc].Y;
                            xyPairs.Add(new XyPair(xx, yy));
                        }
                        //End:Convert the latest XyPair to Observable Collection

                        isFromNoah_Extras = ImmittanceCalculator.IsC1CalculateFromFirstPoint(xyPairs, baselineConfig, line.ProbeTone);
                        // Set once per diagnostic line, so the last line drawn wins.
                        BaselineConfiguration = baselineConfig;


                        TympanometryPeak peakAdmittance = null;
                        TympanometryPeak peakCompliance = null;
                        var admittanceStatus = line.AdmittanceStatus;
                        // Each test's admittance status goes to the readout for its list position.
                        if (tympListIndex == 1)
                        {
                            widebandStdTympAdmittanceStatusProperty.Value = line.AdmittanceStatus;
                        }
                        if (tympListIndex == 2)
                        {
                            widebandStdTympAdmittanceStatus2ndEarProperty.Value = line.AdmittanceStatus;
                        }

                        if (Equals(admittanceStatus, AdmittanceStatus.Y) || Equals(admittanceStatus, AdmittanceStatus.B))
                        {
                            peakAdmittance = diagnosticLine.Peaks.FirstOrDefault(x => Equals(x.Admittance, admittanceStatus));
                        }

                        if (Equals(admittanceStatus, AdmittanceStatus.Bg))
                        {
                            peakAdmittance = diagnosticLine.Peaks.FirstOrDefault(x => Equals(x.Admittance, AdmittanceStatus.B));
                            peakCompliance = diagnosticLine.Peaks.FirstOrDefault(x => Equals(x.Admittance, AdmittanceStatus.G));
                        }

                        if (Equals(admittanceStatus, AdmittanceStatus.G))
                        {
                            peakCompliance = diagnosticLine.Peaks.FirstOrDefault(x => Equals(x.Admittance, AdmittanceStatus.G));
                        }

                        double? peakValue = diagnosticLine.PeakCompliance;
                        XyPair xyPairOffsetAdmittance = diagnosticLine.XyPairs.FirstOrDefault();
                        ProbeTone probeTone = line.ProbeTone;
                        OnOff baselineStatus = line.BaselineStatus;

                        if (baselineConfig != null && probeTone != null) { xyPairOffsetAdmittance = ImmittanceCalculator.GetOffsetPoint(diagnosticLine, probeTone, baselineConfig); }

                        if (peakValue.HasValue && xyPairOffsetAdmittance != null)
                        {
                            if (Equals(admittanceStatus, AdmittanceStatus.Y) && peakAdmittance != null)
                            {
                                if (tympListIndex == 1)
                                {
                                    // The first test fills the unsuffixed readouts and the second
                                    // test the 2ndEar ones; Y readouts subtract the offset point's
                                    // immittance when baseline is On.
                                    widebandStdTympPeakComplianceProperty.Value = CalculateAdmittance(peakAdmittance, xyPairOffsetAdmittance.Y, baselineStatus);
                                    widebandStdTympPeakPressureProperty.Value = peakAdmittance.Pressure.Value;
                                }
                                if (tympListIndex == 2)
                                {
                                    widebandStdTympPeakCompliance2ndEarProperty.Value = CalculateAdmittance(peakAdmittance, xyPairOffsetAdmittance.Y, baselineStatus);
                                    widebandStdTympPeakPressure2ndEarProperty.Value = peakAdmittance.Pressure.Value;
                                }
                            }
                            if (Equals(admittanceStatus, AdmittanceStatus.B) && peakAdmittance != null)
                            {
                                if (tympListIndex == 1)
                                {
                                    widebandStdTympPeakComplianceProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.B, baselineStatus, probeTone, baselineConfig);
                                    widebandStdTympPeakPressureProperty.Value = peakAdmittance.Pressure.Value;
                                }
                                if (tympListIndex == 2)
                                {
                                    widebandStdTympPeakCompliance2ndEarProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.B, baselineStatus, probeTone, baselineConfig);
                                    widebandStdTympPeakPressure2ndEarProperty.Value = peakAdmittance.Pressure.Value;
                                }
                            }
                            if (Equals(admittanceStatus, AdmittanceStatus.G) && peakCompliance != null)
                            {
                                if (tympListIndex == 1)
                                {
                                    widebandStdTympPeakComplianceGProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.G, baselineStatus, probeTone, baselineConfig);
                                    widebandStdTympPeakPressureGProperty.Value = peakCompliance.Pressure.Value;
                                }
                                if (tympListIndex == 2)
                                {
                                    widebandStdTympPeakComplianceG2ndEarProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.G, baselineStatus, probeTone, baselineConfig);
                                    widebandStdTympPeakPressureG2ndEarProperty.Value = peakCompliance.Pressure.Value;
                                }
                            }
                            if (Equals(admittanceStatus, AdmittanceStatus.Bg))
                            {

                                if (peakAdmittance != null)
                                {
                                    if (tympListIndex == 1)
                                    {
                                        widebandStdTympPeakComplianceProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.B, baselineStatus,
                                                                                                              probeTone, baselineConfig);
                                        widebandStdTympPeakPressureProperty.Value = peakAdmittance.Pressure.Value;
                                    }
                                    if (tympListIndex == 2)
                                    {
                                        widebandStdTympPeakCompliance2ndEarProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.B, baselineStatus,
                                                                                                                   probeTone, baselineConfig);
                                        widebandStdTympPeakPressure2ndEarProperty.Value = peakAdmittance.Pressure.Value;
                                    }
                                }
                                if (peakCompliance != null)
                                {
                                    if (tympListIndex == 1)
                                    {
                                        widebandStdTympPeakComplianceGProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.G, baselineStatus,
                                                                                                               probeTone, baselineConfig);
                                        widebandStdTympPeakPressureGProperty.Value = peakCompliance.Pressure.Value;
                                    }
                                    if (tympListIndex == 2)
                                    {
                                        widebandStdTympPeakComplianceG2ndEarProperty.Value = ImmittanceCalculator.GetImmittance(diagnosticLine, AdmittanceStatus.G, baselineStatus,
                                                                                                                probeTone, baselineConfig);
                                        widebandStdTympPeakPressureG2ndEarProperty.Value = peakCompliance.Pressure.Value;
                                    }
                                }
                            }

                            //Adjust Y axis value if annotation area is shown for standard tymp graph Or Compliance Warning Indicator will be invalidated
                            if (widebandStdTympPeakComplianceProperty.Value != null && DisplayWideBandPeakIndicator && YAxisRange.Maximum - widebandStdTympPeakComplianceProperty.Value < 0.5)
                            {
                                var old = YAxisRange;
                                YAxisRange = new DoubleRange(YAxisRange.Minimum, YAxisRange.Maximum + 0.7);
                                old.Dispose();
                            }

                        }

                        //End:Calculation for wideband tymp values

                        if (Equals(line.AdmittanceStatus, AdmittanceStatus.Bg))
                        {
                            TympanometryChartLine tympanometryChartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), AdmittanceStatus.B, line.BaselineStatus, null, line.Ear, isFromNoah_Extras);
                            if (tympanometryChartLine != null)
                            {
                                ChartLines.Add(tympanometryChartLine);
                            }

                            tympanometryChartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), AdmittanceStatus.G, line.BaselineStatus, dashCollection, line.Ear, isFromNoah_Extras);
                            if (tympanometryChartLine != null)
                            {
                                ChartLines.Add(tympanometryChartLine);
                            }

                            foreach (var xpair in xyPairs)
                            {
                                xpair.Dispose();
                            }
                        }
                        else
                        {
                            TympanometryChartLine tympanometryChartLine = ConfigureLineAdmittance(diagnosticLine.XyPairs.ToList(), line.AdmittanceStatus, line.BaselineStatus, null, line.Ear, isFromNoah_Extras);
                            if (tympanometryChartLine != null)
                            {
                                ChartLines.Add(tympanometryChartLine);
                            }
                        }
                    }
                    // Admittance-component lines are labelled in mmho.
                    YAxisLabel = Unit.Mmho.Value;
                }
                else if (Equals(line.OriginatingDevice, TympanometerTypes.TympStar))
                {
                    BaselineConfiguration = BaselineConfiguration.PositiveTail;

                    // The ear canal volume is added back only when the test was recorded with
                    // baseline On.
                    double baseLine = Equals(line.OrigBaselineStatus, OnOff.On) ? line.EarCanalVolumeOrC1 : 0;
                    int notfirsttime = 0;

                    foreach (DiagnosticLine diagnosticLine in line.Lines)
                    {
                        //Convert the latest XyPair to Observable Collection
                        ObservableCollection<XyPair> xyPairs = new ObservableCollection<XyPair>();
                        List<XyPair> xyPairList = diagnosticLine.XyPairs.ToList();
                        for (var cc = 0; cc < xyPairList.Count; cc++)
                        {
                            var xx = xyPairList[cc].X;
                            var yy = xyPairList[cc].Y;
                            XyPair doRound = new XyPair(xx, yy);
                            xyPairs.Add(doRound);
                        }
                        //End:Convert the latest XyPair to Observable Collection

                        if (!IsSessionFromNoah)
                        {
                            // For example, recorded points 0.0, 0.4 and 0.1 with volume 1.2 become
                            // 1.2, 1.6 and 1.3; this step is skipped when IsSessionFromNoah is
                            // true.
                            foreach (XyPair xyPair in xyPairs)
                            {
                                double yVal = xyPair.Y;
                                xyPair.Y = yVal + baseLine;
                            }
                        }

                        //Add the Calculation here before we render the chart, display the peak value and map that staight line value to everyother point available
                        {
                            double lineOffSetValue = 0;

                            // With baseline On now, the first point becomes the zero line: 1.2,
                            // 1.6 and 1.3 turn back into 0.0, 0.4 and 0.1. With baseline Off the
                            // absolute values stay.
                            if (Equals(line.BaselineStatus, OnOff.On) && xyPairs.Count > 0)
                            {
                                lineOffSetValue = xyPairs.First().Y;
                            }

                            //Subtract the offset value with Base Line
                            foreach (var sbs in xyPairs)
                            {
                                sbs.Y -= lineOffSetValue;
                            }

                            //End: Add the Calculation here before we render the chart, display the peak value and map that staight line value to everyother point available

                            if (Equals(line.AdmittanceStatus, AdmittanceStatus.Bg))
                            {
                                // Bg draws the first diagnostic line solid and the rest dashed.
                                // The pairs' values are copied into new data points, so disposing
                                // the pairs afterwards leaves the chart line intact.
                                ChartLines.Add(LegacyTympChartLine(xyPairs, diagnosticLine.PressureRate, diagnosticLine.SweepDirection, notfirsttime++ == 0 ? null : dashCollection, line.OriginatingDevice, line.Ear));
                            }
                            else
                            {
                                ChartLines.Add(LegacyTympChartLine(xyPairs, diagnosticLine.PressureRate, diagnosticLine.SweepDirection, null, line.OriginatingDevice, line.Ear));
                            }

                            // Dispose the XYParis
                            foreach (var sds in xyPairs)
                            {
                                sds.Dispose();
                            }
                        }
                    }
                    // The test's own unit, or DefaultUnit when it has none.
                    YAxisLabel = line.GetValue(x => x.Unit, DefaultUnit).Value;
                }
                else if (Equals(line.OriginatingDevice, TympanometerTypes.Allegro))
                {
                    BaselineConfiguration = BaselineConfiguration.PositiveTail;
                    foreach (DiagnosticLine diagnosticLine in line.Lines)
                    {
                        //Convert the latest XyPair to Observable Collection
                        ObservableCollection<XyPair> xyPairs = new ObservableCollection<XyPair>();
                        List<XyPair> xyPairList = diagnosticLine.XyPairs.ToList();
                        for (var cc = 0; cc < xyPairList.Count; cc++)
                        {
                            var xx = xyPairList[cc].X;
                            var yy = xyPairList[cc].Y;
                            XyPair doRound = new XyPair(xx, yy);
                            xyPairs.Add(doRound);

                        }
                        //End:Convert the latest XyPair to Observable Collection

                        //Forcefully Calculated the Adjusted Admittance here to fit the Multihz Admittance Fields.
                        {
                            double lineOffSetValue = 0;
                            // Acts only when the baseline status differs from the recorded one:
                            // switching On to Off adds the ear canal volume to every point, and
                            // Off to On subtracts it. For example, a volume of 0.9 and a point at
                            // 0.3 give 1.2 after switching off.
                            if (!Equals(line.BaselineStatus, line.OrigBaselineStatus))
                            {
                                if (xyPairs.Count > 0) { lineOffSetValue = line.EarCanalVolumeOrC1; }

                                if (Equals(line.OrigBaselineStatus, OnOff.On) && Equals(line.BaselineStatus, OnOff.Off))
                                {
                                    foreach (var sas in xyPairs)
                                    {
                                        sas.Y += lineOffSetValue;
                                    }
                                }
                                else if (Equals(line.OrigBaselineStatus, OnOff.Off) && Equals(line.BaselineStatus, OnOff.On))
                                {

                                    foreach (var sas in xyPairs)
                                    {
                                        sas.Y -= lineOffSetValue;
                                    }
                                }
                            }
                        }
                        //End:Forcefully Calculated the Adjusted Admittance here to fit the Multihz Admittance Fields.

                        ChartLines.Add(LegacyTympChartLine(xyPairs, diagnosticLine.PressureRate, diagnosticLine.SweepDirection, null, line.OriginatingDevice, line.Ear));

                        //Dispse the object and move on to another item in the List.
                        foreach (var sds in xyPairs)
                        {
                            sds.Dispose();
                        }
                        // The disposed pairs are also removed from the copy before the next
                        // diagnostic line.
                        xyPairs.Clear();
                        //end: Dispse the object and move on to another item in the List.
                    }
                    YAxisLabel = line.GetValue(x => x.Unit, DefaultUnit).Value;
                }
                else if (line.OriginatingDevice == null || Equals(line.OriginatingDevice, TympanometerTypes.Norrinix))
                {
                    BaselineConfiguration = BaselineConfiguration.PositiveTail;
                    int notfirsttime = 0;
                    foreach (DiagnosticLine diagnosticLine in line.Lines)
                    {
                        //Convert the latest XyPair to Observable Collection
                        ObservableCollection<XyPair> xyPairs = new ObservableCollection<XyPair>();
                        List<XyPair> xyPairList = diagnosticLine.XyPairs.ToList();
                        for (var cc = 0; cc < xyPairList.Count; cc++)
                        {
                            var xx = xyPairList[cc].X;
                            var yy = xyPairList[cc].Y;
                            XyPair doRound = new XyPair(xx, yy);
                            xyPairs.Add(doRound);
                        }
                        //End:Convert the latest XyPair to Observable Collection

                        // Do not Offset any value if BaseLine is Off
                        //Subtract the offset value with Base Line
                        {
                            double lineOffSetValue = 0;

                            // For Norrinix and tests without a device, baseline on shifts the curve
                            // so that its first point is 0. An empty line is left as is.
                            if (Equals(line.BaselineStatus, OnOff.On) && xyPairs.Count > 0)
                            {
                                lineOffSetValue = xyPairs.First().Y;
                            }
                            foreach (var sds in xyPairs)
                            {
                                sds.Y -= lineOffSetValue;
                            }
                        }
                        //End: Subtract the offset value with Base Line

                        if (Equals(line.AdmittanceStatus, AdmittanceStatus.Bg))
                        {
                            ChartLines.Add(LegacyTympChartLine(xyPairs, diagnosticLine.PressureRate, diagnosticLine.SweepDirection, notfirsttime++ == 0 ? null : dashCollection, line.OriginatingDevice, line.Ear));

                        }
                        else
                        {
                            ChartLines.Add(LegacyTympChartLine(xyPairs, diagnosticLine.PressureRate, diagnosticLine.SweepDirection, null, line.OriginatingDevice, line.Ear));
                        }

                        foreach (var sds in xyPairs)
                        {
                            sds.Dispose();
                        }
                        xyPairs.Clear();
                    }
                    YAxisLabel = line.GetValue(x => x.Unit, DefaultUnit).Value;
                }

                // Normative rule per device. MultiHz resonance tests never show the curve, and
                // other MultiHz tests need Y, the option and the 226 Hz MultiHz tone with baseline
                // On. Non-MultiHz TympStarPro tests add the 1000 Hz baseline-On case, and all
                // other devices use only the 226 Hz On and 1000 Hz Off cases.
                bool multiHzProbetoneIs1000 = false;
                if (Equals(line.OriginatingDevice, TympanometerTypes.TympStarPro) || Equals(line.OriginatingDevice, TympanometerTypes.TympStarPro2))
                {
                    if (line is MultiHzStandardTympanometry)
                    {
                        MultiHzStandardTympanometry mht = line as MultiHzStandardTympanometry;
                        if (mht != null)
                        {
                            if (Equals(mht.MultiHzSubTestType, MultiHzSubTestType.Resonance))
                            {
                                normativeEnabledProperty.Value = false;
                            }
                            else
                            {
                                // Only the 226 Hz MultiHz probe tone with baseline On qualifies,
                                // together with Y admittance and the selected option.
                                normativeEnabledProperty.Value = Equals(line.AdmittanceStatus, AdmittanceStatus.Y)
                                                                 && configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected
                                                                 && (Equals(((MultiHzStandardTympanometry)line).MultiHzProbeTone, MultiHzProbeTone.Hz226) && Equals(line.BaselineStatus, OnOff.On));
                            }
                        }
                    }
                    else
                    {
                        //Special Case Handling
                        if (Equals(line.ProbeTone, ProbeTone.Hz1000) && Equals(line.BaselineStatus, OnOff.On))
                        {
                            if (Equals(line.BaselineConfiguration, BaselineConfiguration.PositiveTail))
                            {
                                multiHzProbetoneIs1000 = false;
                            }
                            if (Equals(line.BaselineConfiguration, BaselineConfiguration.NegativeTail))
                            {
                                multiHzProbetoneIs1000 = true;
                            }
                            if (Equals(line.BaselineConfiguration, BaselineConfiguration.Auto))
                            {
                                multiHzProbetoneIs1000 = !isFromNoah_Extras;
                            }
                        }
                        // multiHzProbetoneIs1000 is one more probe-tone case; admittance Y and the
                        // selected option are still required.
                        normativeEnabledProperty.Value = Equals(line.AdmittanceStatus, AdmittanceStatus.Y)
                                                         && configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected
                                                         && ((Equals(line.ProbeTone, ProbeTone.Hz226) && Equals(line.BaselineStatus, OnOff.On))
                                                             || (Equals(line.ProbeTone, ProbeTone.Hz1000) && Equals(line.BaselineStatus, OnOff.Off)) || multiHzProbetoneIs1000);
                    }
                }
                else
                {
                    // Legacy devices and tests without a device use the basic rule with no 1000 Hz
                    // baseline-On case.
                    normativeEnabledProperty.Value = Equals(line.AdmittanceStatus, AdmittanceStatus.Y)
                                                     && configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected
                                                     && ((Equals(line.ProbeTone, ProbeTone.Hz226) && Equals(line.BaselineStatus, OnOff.On))
                                                         || (Equals(line.ProbeTone, ProbeTone.Hz1000) && Equals(line.BaselineStatus, OnOff.Off)));
                }
            }
        }

        /// <summary>
        /// Copies a diagnostic line's X and Y, without phase, into new pairs and passes its
        /// pressure rate and sweep direction to the overload that builds the chart line.
        /// </summary>
        private TympanometryChartLine LegacyTympChartLine(
            DiagnosticLine line,
            DoubleCollection lineDashArray,
            TympanometerTypes deviceType,
            Ear ear)
        {
            var ppi = new ObservableCollection<XyPair>();
            foreach (var xyPair in line.XyPairs)
            {
                double x = xyPair.X;
                double y = xyPair.Y;
                ppi.Add(new XyPair(x, y));
            }

            return LegacyTympChartLine(ppi,
                                       line.PressureRate,
                                       line.SweepDirection,
                                       lineDashArray,
                                       deviceType,
                                       ear);
        }

        /// <summary>
        /// Shifts every X by a pressure offset that depends on device type, pressure rate and sweep
        /// direction, and leaves Y unchanged. For example, an offset of 10 moves a point at -100
        /// daPa to -90. The line uses LeftEarBrush for Ear.Left and RightEarBrush for anything
        /// else.
        /// </summary>
        private TympanometryChartLine LegacyTympChartLine(
            ObservableCollection<XyPair> xyPairs,
            PressureRate pressureRate,
            SweepDirection sweepDirection,
            DoubleCollection lineDashArray,
            TympanometerTypes deviceType,
            Ear ear)
        {
            var pressureOffset = ValbeLia.IxtadorTympanometry.Domain.Util.GetTympPressureOffset(
                deviceType, pressureRate, sweepDirection);

            ObservableCollection<ScatterDataPoint> dataPoints = new ObservableCollection<ScatterDataPoint>();
            foreach (XyPair xyPair in xyPairs)
            {
                dataPoints.Add(new ScatterDataPoint { XValue = xyPair.X + pressureOffset, YValue = xyPair.Y });
            }
            var brush = Equals(ear, Ear.Left) ? LeftEarBrush : RightEarBrush;
            return new TympanometryChartLine
            {
                DataPointCollection = dataPoints,
                LineStroke = brush,
                LineStrokeThickness = 1.0,
                LineDashArray = lineDashArray
            };
        }

        /// <summary>
        /// Returns null for an empty list or for an admittance other than Y, B or G, and callers
        /// skip null. Each point's Y becomes the immittance of the requested component from its Y
        /// and phase. With baseline On, the absolute immittance at the offset point is subtracted;
        /// for example, offset 0.8 and a point at 1.5 give 0.7. X values are not shifted, unlike in
        /// LegacyTympChartLine.
        /// </summary>
        private TympanometryChartLine ConfigureLineAdmittance(
            List<XyPair> pairs,
            AdmittanceStatus admittance,
            OnOff baseLineStatus,
            DoubleCollection lineDashArray,
            Ear ear,
            bool isOffsetCalculateFromFirstPoint = true)
        {
            if (!pairs.Any() ||
                !admittance.EqualsOneOf(
                    AdmittanceStatus.Y,
                    AdmittanceStatus.B,
                    AdmittanceStatus.G))
            {
                return null;
            }

            // The point whose immittance becomes the zero line: the first by default, the last
            // when isOffsetCalculateFromFirstPoint is false.
            var xyPairWithOffset = pairs.First();
            if (!isOffsetCalculateFromFirstPoint)
            {
                xyPairWithOffset = pairs.Last();
            }
            double lineOffset = 0;
            if (Equals(baseLineStatus, OnOff.On))
            {
                // The absolute value means the curve is always shifted down by the size of that
                // immittance, whatever its sign.
                lineOffset = Math.Abs(ImmittanceCalculator.GetImmittance(xyPairWithOffset.Y, xyPairWithOffset.Phase, admittance));
            }

            ObservableCollection<ScatterDataPoint> dataPoints = new ObservableCollection<ScatterDataPoint>();
            foreach (XyPair xyPair in pairs)
            {
                var result = ImmittanceCalculator.GetImmittance(xyPair.Y, xyPair.Phase, admittance) - lineOffset;
                dataPoints.Add(new ScatterDataPoint { XValue = xyPair.X, YValue = result });
            }
            var brush = Equals(ear, Ear.Left) ? LeftEarBrush : RightEarBrush;
            return new TympanometryChartLine
            {
                DataPointCollection = dataPoints,
                LineStroke = brush,
                LineStrokeThickness = 1.0,
                LineDashArray = lineDashArray
            };
        }

        /// <summary>
        /// Resolves a property name from a lambda through TypeUtil; the static name fields are
        /// built with it.
        /// </summary>
        public static string GetPropertyName(Expression<Func<TympanometryChartViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Adds a line with no visible stroke. Its points still count as data in
        /// CalculateYRangeBasedOnData until the next UpdateLines clears ChartLines.
        /// </summary>
        public void AddBlankSeries(List<XyPair> seriesPoints)
        {
            ObservableCollection<ScatterDataPoint> dataPoints = new ObservableCollection<ScatterDataPoint>();
            foreach (XyPair point in seriesPoints)
            {
                dataPoints.Add(new ScatterDataPoint { XValue = point.X, YValue = point.Y });
            }

            ChartLines.Add(new TympanometryChartLine
            {
                DataPointCollection = dataPoints,
                LineStroke = Brushes.Transparent,
                LineStrokeThickness = 0
            });
        }

        /// <summary>
        /// Disposes every point and diagnostic line of the held tests, then empties the list. These
        /// tests came from UpdateData callers, so their lines are disposed for those callers too.
        /// </summary>
        private void DisposeTympanometryList()
        {
            if (tympanometryList != null && tympanometryList.Count > 0)
            {
                foreach (IDiagnosticTympanometry<DiagnosticLine> line in tympanometryList)
                {
                    foreach (DiagnosticLine diagnosticLine in line.Lines)
                    {
                        foreach (var xypair in diagnosticLine.XyPairs)
                        {
                            xypair.Dispose();//Dispose instance
                        }
                        diagnosticLine.XyPairs.ToList().Clear();
                        diagnosticLine.Dispose(); //Dispose instance
                    }
                    line.Lines.ToList().Clear();
                }
                tympanometryList.RemoveRange(0, tympanometryList.Count);
            }

            tympanometryList?.Clear();
        }

        /// <summary>
        /// Clears each line's data points and then the collection itself.
        /// </summary>
        private void DisposeChartLines()
        {

            if (ChartLines != null && ChartLines.Count > 0)
            {
                foreach (TympanometryChartLine line in ChartLines)
                {
                    line.DataPointCollection?.Clear();
                }
            }
            ChartLines?.Clear();
        }
        /// <summary>
        /// Unsubscribes from configuration and settings changes before disposing the holders. It
        /// then releases chart lines, both axis ranges, the held tests and the property factory,
        /// and finally the base view model.
        /// </summary>
        public override void Dispose()
        {
            // Null-conditional calls let the same method serve both modes, since each mode leaves
            // the other mode's holders null.
            configurationHolder?.Remove(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));
            configurationHolder?.Remove(p => p.ProbeTone, (c, d) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.ProbeTone));
                ProbeToneChangedFromConfiguration = true;
                UpdateYAxis(true);
                ProbeToneChangedFromConfiguration = false;
                RaisePropertyChangedEvent(DummyTriggerPropertyName);
            });
            normativeCurveHolder?.Remove(p => p.IsSelected, (c, d) =>
            {
                UpdateLines();
            });
            if (widebandUserSelecttympConfiguration != null)
            {
                widebandUserSelecttympConfiguration.PropertyChanged -= WideBandUserSelectedTympConfiguration_PropertyChanged;
            }
            widebandConfigurationHolder?.Remove(p => p.Layout, (c, d) => RaisePropertyChangedEvent(GetPropertyName(x => x.Ear)));

            // Holders are disposed only after their subscriptions have been removed.
            configurationHolder?.Dispose();
            widebandConfigurationHolder?.Dispose();
            normativeCurveHolder?.Dispose();

            DisposeChartLines();
            XAxisRange?.Dispose(); // Disposing the chart range to avoid assertion calls after graph recreate and clear.
            YAxisRange?.Dispose();// Disposing the chart range to avoid assertion calls after graph recreate and clear.
            DisposeTympanometryList();
            propertyFactory?.Dispose();
            base.Dispose();
        }
    }
}
