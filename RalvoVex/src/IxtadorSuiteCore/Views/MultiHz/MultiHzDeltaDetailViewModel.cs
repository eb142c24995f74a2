/*
 * Computes the per-probe-tone delta values shown in the multi-frequency tympanometry delta details
 * box and exposes them as bindable properties, together with the pressures and the resonance probe
 * tone. A constructor wraps one of two configuration types and subscribes to its layout changes so
 * Ear follows them. It then builds the notifying properties through a property factory, looks up
 * the session's MultiHzTympanometry for that ear and passes it to UpdateData. UpdateData measures,
 * for each raw tympanometry, how far immittance and phase at the peak pressure differ from the
 * first recorded point. It keys each result by probe-tone frequency and publishes the deltas found
 * at the resonance frequency as rounded strings. Dispose removes the configuration subscriptions
 * and disposes the factory and the holders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Ixtador.Audiogram;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Telerik.Charting;

namespace ValbeLia.IxtadorSuiteCore.Views.MultiHz
{
    /// <summary>
    ///     The view model which maintains the model-aware state for the MultiHzDeltaDetailView.
    /// </summary>
    public class MultiHzDeltaDetailViewModel : ViewModel
    {
        #region Constructors


        /// <summary>
        ///     Initializes a new instance of the MultiHzDeltaDetailViewModel class.
        /// </summary>
        /// <param name="configuration">
        ///     The custom configuration for the Tympanometry Graph.
        /// </param>
        public MultiHzDeltaDetailViewModel(TympanometryGraphConfiguration configuration, IDataProvider dataProvider, Ear ear = null)
        {
            // CtorHelper must run first. It creates earProperty, which the Ear getter in the
            // lookup lambda reads, and the other properties that UpdateData writes to. A missing
            // session gives null here, which UpdateData treats as incomplete data.
            CtorHelper(configuration, ear);
            var modelIn =  dataProvider.Session?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, Ear));
            UpdateData(modelIn);
        }

        /// <summary>
        ///     Initializes a new instance of the MultiHzDeltaDetailViewModel class.
        /// </summary>
        /// <param name="configuration">
        ///     The custom configuration for the multihz delta Graph.
        /// </param>
        public MultiHzDeltaDetailViewModel(MultiHzDeltaGraphConfiguration configuration, IDataProvider dataProvider, Ear ear = null)
        {
            // Same sequence as the other constructor with the delta graph configuration, so only
            // configurationHolder2 is set and configurationHolder stays null.
            CtorHelper(configuration, ear);
            var modelIn = dataProvider.Session?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, Ear));
            UpdateData(modelIn);
        }
        /// <summary>
        /// Wraps the configuration and subscribes to its changes so a later layout change moves
        /// Ear. It creates the factory and the ear property before the rest, because every other
        /// property comes from the same factory.
        /// </summary>
        private void CtorHelper(TympanometryGraphConfiguration configuration, Ear ear)
        {
            configurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(configuration);
            configurationHolder.Principal.PropertyChanged += ConfigurationHolderOnPrincipalsPropertiesChanged;
            if (propertyFactory == null)
            {
                propertyFactory = new PropertyFactory<MultiHzDeltaDetailViewModel>(OnPropertyChangedEvent);
            }
            if (earProperty == null)
            {
                // An explicit ear argument wins over the configuration's Layout. If both are null,
                // Ear is null and the session lookup matches a test whose Ear is also null.
                propertyFactory.CreateProperty(EarPropertyName, out earProperty, ear ?? configurationHolder.Principal.Layout);
            }
            else
            {
                earProperty.Value = configuration.Layout;
            }
            CreateProperties();
        }
        private void CtorHelper(MultiHzDeltaGraphConfiguration configuration, Ear ear)
        {
            // Mirror of the other helper; the subscription goes to the delta graph configuration
            // and its own layout handler.
            configurationHolder2 = new PrincipalHolder<MultiHzDeltaGraphConfiguration>(configuration);
            configurationHolder2.Principal.PropertyChanged += ConfigurationHolder2OnPrincipalsPropertiesChanged;
            if (propertyFactory == null)
            {
                propertyFactory = new PropertyFactory<MultiHzDeltaDetailViewModel>(OnPropertyChangedEvent);
            }
            if (earProperty == null)
            {
                propertyFactory.CreateProperty(EarPropertyName, out earProperty, ear ?? configurationHolder2.Principal.Layout);
            }
            else
            {
                earProperty.Value = configuration.Layout;
            }
            CreateProperties();
        }

        #endregion

        #region Public Properties


        /// <summary>
        ///     Gets or sets the ear.
        /// </summary>
        public Ear Ear
        {
            get { return earProperty.Value; }
            set { earProperty.Value = value; }
        }

        /// <summary>
        ///     Gets the line heights.
        /// </summary>
        /// <value>
        ///     The line heights.
        /// </value>
        public ObservableCollection<GridLength> LineHeights => lineHeightsProperty.Value;

        /// <summary>
        ///     Gets or sets the size of the font used in each details box to display each value.
        /// </summary>
        /// <value>
        ///     The size of the font.
        /// </value>
        public int FontSize { get; set; }

        /// <summary>
        ///     Gets or sets the peak pressure.
        /// </summary>
        /// <value>
        ///     The peak pressure.
        /// </value>
        public Pressure PeakPressure
        {
            get { return peakPressureProperty.Value; }
            set { peakPressureProperty.Value = value; }
        }

        /// <summary>
        ///     Gets or sets the start pressure.
        /// </summary>
        /// <value>
        ///     The start pressure.
        /// </value>
        public Pressure StartPressure
        {
            get { return startPressureProperty.Value; }
            set { startPressureProperty.Value = value; }
        }

        /// <summary>
        ///     Gets or sets the resonance probe tone.
        /// </summary>
        /// <value>
        ///     The resonance probe tone.
        /// </value>
        public MultiHzProbeTone ResonanceProbeTone
        {
            get { return resonanceProbeToneProperty.Value; }
            set { resonanceProbeToneProperty.Value = value; }
        }

        /// <summary>
        ///     Gets or sets the delta admittance status.
        /// </summary>
        /// <value>
        ///     The delta admittance status.
        /// </value>
        public AdmittanceStatus DeltaAdmittanceStatus { get; set; }

        /// <summary>
        ///     Gets or sets the delta compliance string.
        /// </summary>
        /// <value>
        ///     The delta compliance string.
        /// </value>
        public string DeltaComplianceColumnLabel
        {
            // Rebuilt from DeltaAdmittanceStatus at the start of UpdateData and again once the
            // status has been read from the current data.
            get { return deltaComplianceColumnLabelProperty.Value; }
            set { deltaComplianceColumnLabelProperty.Value = value; }
        }

        /// <summary>
        ///     Gets or sets the delta value in compliance.
        /// </summary>
        /// <value>
        ///     The delta value in compliance.
        /// </value>
        public double DeltaValueInCompliance { get; set; }

        /// <summary>
        ///     Gets or sets the delta value in phase.
        /// </summary>
        /// <value>
        ///     The delta value in phase.
        /// </value>
        public double DeltaValueInPhase { get; set; }

        /// <summary>
        ///     Gets or sets the delta compliance string.
        /// </summary>
        /// <value>
        ///     The delta compliance string.
        /// </value>
        public string DeltaComplianceString
        {
            // Holds DeltaValueInCompliance rounded to one decimal, or empty when that value is NaN
            // or the data is incomplete.
            get { return deltaComplianceStringProperty.Value; }
            set { deltaComplianceStringProperty.Value = value; }
        }

        /// <summary>
        ///     Gets or sets the delta phase string.
        /// </summary>
        /// <value>
        ///     The delta phase string.
        /// </value>
        public string DeltaPhaseString
        {
            // Holds DeltaValueInPhase rounded to one decimal, or empty under the same conditions
            // as the compliance string.
            get { return deltaPhaseStringProperty.Value; }
            set { deltaPhaseStringProperty.Value = value; }
        }

        /// <summary>
        ///     Gets or sets the left ear brush.
        /// </summary>
        /// <value>
        ///     The left ear brush.
        /// </value>
        public Brush LeftEarBrush { get; set; }

        /// <summary>
        ///     Gets or sets the right ear brush.
        /// </summary>
        /// <value>
        ///     The right ear brush.
        /// </value>
        public Brush RightEarBrush { get; set; }

        /// <summary>
        ///     Gets or sets the resonance frequency brush.
        /// </summary>
        /// <value>
        ///     The resonance frequency brush.
        /// </value>
        public Brush ResonanceFrequencyBrush { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Registers the notifying properties with the factory. All three line heights start at
        /// zero, so each row is collapsed until UpdateData opens the first. The deltas start as
        /// NaN, which the string builders turn into empty text.
        /// </summary>
        private void CreateProperties()
        {
            propertyFactory.CreateProperty(ResonanceProbeTonePropertyName, out resonanceProbeToneProperty);
            propertyFactory.CreateProperty(StartPressurePropertyName, out startPressureProperty);
            propertyFactory.CreateProperty(PeakPressurePropertyName, out peakPressureProperty);
            propertyFactory.CreateProperty(LineHeightsPropertyName, out lineHeightsProperty,
                new ObservableCollection<GridLength>()
                {
                    new GridLength(0),
                    new GridLength(0),
                    new GridLength(0)
                });
            propertyFactory.CreateProperty(DeltaComplianceStringPropertyName, out deltaComplianceStringProperty);
            propertyFactory.CreateProperty(DeltaPhaseStringPropertyName, out deltaPhaseStringProperty);
            propertyFactory.CreateProperty(DeltaComplianceColumnLabelPropertyName, out deltaComplianceColumnLabelProperty);

            DeltaValueInCompliance = double.NaN;
            DeltaValueInPhase = double.NaN;

            // FindResource throws when a key is absent from the application resources. A resource
            // of another type leaves the brush null through the as cast.
            LeftEarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            RightEarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
            ResonanceFrequencyBrush = Application.Current.FindResource("MultiHzDeltaResonanceFrequencyBrush") as Brush;
        }

        /// <summary>
        /// Only a change of the graph layout matters here. It moves Ear to the new layout;
        /// UpdateData is not called from this handler.
        /// </summary>
        private void ConfigurationHolderOnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Equals(e.PropertyName, TympanometryGraphConfiguration.TympanometryGraphLayoutPropertyName))
            {
                earProperty.Value = configurationHolder.Principal.Layout;
            }
        }
        private void ConfigurationHolder2OnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            // Same rule as the other handler, keyed on the delta graph's layout property name.
            if (Equals(e.PropertyName, MultiHzDeltaGraphConfiguration.DeltaGraphLayoutPropertyName))
            {
                earProperty.Value = configurationHolder2.Principal.Layout;
            }
        }

        #endregion

        public void UpdateData(MultiHzTympanometry multiHzTympanometry)
        {
                // Opens the first row of the details box; the other two rows keep the height they
                // already have.
                lineHeightsProperty.Value[0] = new GridLength(LineHeightNormal);

                // These run before the data check, so the compliance and phase strings reflect the
                // delta values left from construction or the previous call until they are
                // recomputed further down.
                DeltaComplianceColumnLabel = UpdateDeltaComplianceColumnLabel();
                DeltaComplianceString = UpdateDeltaComplianceString();
                DeltaPhaseString = UpdateDeltaPhaseString();

                // Return: we don't have the data we need
                if (multiHzTympanometry?.MultiHzRawTympanometries == null
                    || multiHzTympanometry?.ResonanceTympanometry == null
                    || multiHzTympanometry.MultiHzRawTympanometries.Count == 0
                    || multiHzTympanometry?.Delta == null
                    || multiHzTympanometry?.StandardTympanometry?.Lines.ToList()[0].PeakPressure == null)
                {
                    // The guard requires raw tympanometries, a resonance tympanometry, a delta and
                    // a peak pressure on the first standard line, because each is read without a
                    // null check below. Here the tone, pressures and strings are cleared, while
                    // the numeric deltas and the column label keep their current values.
                    ResonanceProbeTone = null;
                    DeltaComplianceString = string.Empty;
                    DeltaPhaseString = string.Empty;
                    StartPressure = null;
                    PeakPressure = null;
                    return;
                }

                // Get the pressure XYPair (from each line) and create the corresponding ZYPair (frequency,deltacalculation)
                var listOfComplianceDeltaPairs = new ObservableCollection<XyPair>();
                var listOfPhaseDeltaPairs = new ObservableCollection<XyPair>();
                // Any ear other than Left, including a null Ear, is drawn with RightEarBrush.
                Brush brush = Equals(Ear, Ear.Left) ? LeftEarBrush : RightEarBrush;
                // Each chart line collects one scatter point per usable raw tympanometry, with X
                // the probe-tone frequency and Y the compliance or phase delta.
                var doubleTympanometryChartLeftEarLineCompliance = new TympanometryChartLine
                {
                    LineStroke = brush,
                    LineStrokeThickness = 1,
                    LineDashArray = null
                };
                var doubleTympanometryChartLeftEarLinePhase = new TympanometryChartLine
                {
                    LineStroke = brush,
                    LineStrokeThickness = 1,
                    LineDashArray = null
                };

                StartPressure = multiHzTympanometry.StandardTympanometry?.StartPressure;
                // PeakPressure is set before the loop because the point search reads
                // PeakPressure.Value for every raw tympanometry.
                PeakPressure = multiHzTympanometry.StandardTympanometry?.Lines?.ToList()[0]?.PeakPressure;

                ResonanceProbeTone = multiHzTympanometry.ResonanceTympanometry?.MultiHzProbeTone;
                // The status is stored first so the column label on the next line reflects the
                // current data rather than the previous call.
                DeltaAdmittanceStatus = multiHzTympanometry.Delta.AdmittanceStatus;
                DeltaComplianceColumnLabel = UpdateDeltaComplianceColumnLabel();

                // Builds new MultiHzRawTympanometry objects from a ToList snapshot of the source
                // collection, carrying only the listed fields; the loop below reads these objects
                // rather than the source ones.
                var multiHzRawTympanometriesIn = new ObservableCollection<MultiHzRawTympanometry>();
                foreach (var tymp in multiHzTympanometry.MultiHzRawTympanometries.ToList())
                {
                    var newTymp = new MultiHzRawTympanometry
                    {
                        TestTime = tymp.TestTime,
                        MultiHzProbeTone = tymp.MultiHzProbeTone,
                        TestType = tymp.TestType,
                        Volume = tymp.Volume,
                        VolumeGradient = tymp.VolumeGradient,
                        PressureGradient =  tymp.PressureGradient,
                        TestDirection = tymp.TestDirection,
                        StartPressure = tymp.StartPressure,
                        Peaks = tymp.Peaks,
                        XyPoints = tymp.XyPoints
                    };
                    multiHzRawTympanometriesIn.Add(newTymp);
                }

                // Each raw tympanometry stands for one probe tone. One without points adds nothing
                // to either chart line.
                foreach (MultiHzRawTympanometry rawTymp in multiHzRawTympanometriesIn)
                {
                    var xyPoints = new ObservableCollection<XyPair>();
                    if (rawTymp.XyPoints.ToList().Count > 0)
                    {
                        foreach (var xy in rawTymp.XyPoints)
                        {
                            if (xy != null)
                            {
                                xyPoints.Add(xy);
                            }
                        }
                        // The first non-null point recorded is the zero reference for both the
                        // compliance and the phase delta.
                        XyPair deltaZeroPairForDeltaCompliance = xyPoints.First();

                        // A raw tympanometry with no point within 0.1 of PeakPressure.Value adds
                        // no chart point. For a peak of -50, only X between -50.1 and
                        // -49.9 matches. The same peak is used for every probe tone.
                        XyPair xy1 = xyPoints.ToList().FirstOrDefault(x => Math.Abs(x.X - PeakPressure.Value) < 0.1);
                        if (xy1 == null)
                        {
                            continue;
                        }
                        // Compliance delta is the immittance at the peak point minus the
                        // immittance at the reference point. Both are computed with the same
                        // admittance status taken from the Delta.
                        double deltaCompliance = ImmittanceCalculator.GetImmittance(xy1.Y, xy1.Phase, multiHzTympanometry.Delta.AdmittanceStatus) -
                                                 ImmittanceCalculator.GetImmittance(deltaZeroPairForDeltaCompliance.Y, deltaZeroPairForDeltaCompliance.Phase, multiHzTympanometry.Delta.AdmittanceStatus);

                        var xyPhaseDeltaZeroPair = xyPoints.First();

                        // Example: a phase of 40 at the peak point and 25 at the reference point
                        // gives a delta phase of 15.
                        double deltaPhase = xy1.Phase - xyPhaseDeltaZeroPair.Phase;

                        // Maps the probe tone to its integer frequency. A tone missing from
                        // ProbeToneIntTuples yields 0, so its points land at X = 0.
                        double frequency = Convert.ToDouble(MultiHzProbeTone.ProbeToneIntTuples
                            .Where(tuple => Equals(tuple.Item1, rawTymp.MultiHzProbeTone))
                            .Select(tuple => tuple.Item2).FirstOrDefault());
                        var compPair = new XyPair(frequency, deltaCompliance);

                        listOfComplianceDeltaPairs.Add(compPair);

                        // The point collection is created on first use, so a line with no usable
                        // tympanometry keeps a null collection. The two loops after this one fall
                        // back to an empty sequence for that case.
                        if (doubleTympanometryChartLeftEarLineCompliance.DataPointCollection == null)
                        {
                            doubleTympanometryChartLeftEarLineCompliance.DataPointCollection =
                                new ObservableCollection<ScatterDataPoint>();
                        }
                        doubleTympanometryChartLeftEarLineCompliance.DataPointCollection.Add(
                            new ScatterDataPoint
                            {
                                XValue = compPair.X,
                                YValue = compPair.Y
                            });

                        var phasePair = new XyPair(frequency, deltaPhase);

                        listOfPhaseDeltaPairs.Add(phasePair);

                        if (doubleTympanometryChartLeftEarLinePhase.DataPointCollection == null)
                        {
                            doubleTympanometryChartLeftEarLinePhase.DataPointCollection =
                                new ObservableCollection<ScatterDataPoint>();
                        }
                        doubleTympanometryChartLeftEarLinePhase.DataPointCollection.Add(
                            new ScatterDataPoint
                            {
                                XValue = phasePair.X,
                                YValue = phasePair.Y
                            });
                    }                    
                }

                // Frequency of the resonance probe tone, or 0 when the tone is not in the table.
                // It selects which chart point's delta is reported.
                int frequencyIn = MultiHzProbeTone.ProbeToneIntTuples.Where(tuple => Equals(tuple.Item1,
                    multiHzTympanometry.ResonanceTympanometry.MultiHzProbeTone)).Select(tuple => tuple.Item2).FirstOrDefault();

                // Reset before searching so a value from an earlier call never survives when the
                // current data has no point at the resonance frequency.
                DeltaValueInCompliance = double.NaN;
                DeltaValueInPhase = double.NaN;
                DeltaComplianceString = string.Empty;
                DeltaPhaseString = string.Empty;

                foreach (var chartValue in doubleTympanometryChartLeftEarLineCompliance.DataPointCollection ?? Enumerable.Empty<ScatterDataPoint>())
                {
                    // Both sides come from an int converted to double, so exact equality holds for
                    // a matching tone. Only the first point at the resonance frequency is used.
                    // When none matches, the delta value stays NaN and the string stays empty.
                    if (chartValue.XValue.Equals(Convert.ToDouble(frequencyIn)))
                    {
                        DeltaValueInCompliance = chartValue.YValue.GetValueOrDefault(double.NaN);
                        DeltaComplianceString = UpdateDeltaComplianceString();
                        break;
                    }
                }
                // Same search for the phase line, with the same first-match and NaN rules as the
                // compliance loop.
                foreach (var chartValue in doubleTympanometryChartLeftEarLinePhase.DataPointCollection ?? Enumerable.Empty<ScatterDataPoint>())
                {
                    if (chartValue.XValue.Equals(Convert.ToDouble(frequencyIn)))
                    {
                        DeltaValueInPhase = chartValue.YValue.GetValueOrDefault(double.NaN);
                        DeltaPhaseString = UpdateDeltaPhaseString();
                        break;
                    }
                }
            }
        /// <summary>
        /// Parses one "x,y[,phase]" text point with ParseUtil.TryParseDouble. An unparsable x or y
        /// yields null, while a missing or unparsable phase becomes NaN; for example "-50,0.8"
        /// gives XyPair(-50, 0.8, NaN).
        /// </summary>
        private static XyPair ToXyPair(string pointCsv)
        {
            var pointComponents = pointCsv.Split(',');
            if (!ParseUtil.TryParseDouble(pointComponents[0], out double x))
            {
                return null;
            }
            if (!ParseUtil.TryParseDouble(pointComponents[1], out double y))
            {
                return null;
            }
            // Phase is not a required component.
            if (pointComponents.Count() < 3 || !ParseUtil.TryParseDouble(pointComponents[2], out double phase))
            {
                return new XyPair(x, y, double.NaN);
            }
            return new XyPair(x, y, phase);
        }

        /// <summary>
        /// Uses Math.Round's default midpoint-to-even rule and formats with the invariant culture,
        /// so the decimal mark is always a dot regardless of the UI culture. For example, 1.25
        /// gives "1.2", 0.36 gives "0.4" and NaN gives an empty string.
        /// </summary>
        private string UpdateDeltaComplianceString()
        {
            return double.IsNaN(DeltaValueInCompliance) ?
                String.Empty:
                Convert.ToString(Math.Round(
                    DeltaValueInCompliance, 1), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Same rounding and formatting as the compliance string, applied to the phase delta.
        /// </summary>
        private string UpdateDeltaPhaseString()
        {
            return double.IsNaN(DeltaValueInPhase) ?
                String.Empty :
                Convert.ToString(Math.Round(
                    DeltaValueInPhase, 1), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Without an admittance status the label falls back to the bare delta symbol resource.
        /// Otherwise the status is inserted into the label format through its string form.
        /// </summary>
        private string UpdateDeltaComplianceColumnLabel()
        {
            return (DeltaAdmittanceStatus == null) ?
                Resources.DeltaSympol :
                string.Format(Resources.DeltaComplianceColumnLabel, DeltaAdmittanceStatus);
        }

        /// <summary>
        ///     Releases the configuration subscriptions and the properties.
        /// </summary>
        public override void Dispose()
        {
            // Unsubscribing lets the configuration objects drop their references to this view
            // model. Each instance sets only one of the two holders, hence the null-conditional
            // checks.
            base.Dispose();
            if (configurationHolder?.Principal != null)
            {
                configurationHolder.Principal.PropertyChanged -= ConfigurationHolderOnPrincipalsPropertiesChanged;
            }
            if (configurationHolder2?.Principal != null)
            {
                configurationHolder2.Principal.PropertyChanged -= ConfigurationHolder2OnPrincipalsPropertiesChanged;
            }
            // The factory is created in CtorHelper, which every constructor calls, so it is
            // non-null for any constructed instance.
            propertyFactory.Dispose();
            configurationHolder?.Dispose();
            configurationHolder2?.Dispose();
        }

        #region Properties

        /// <summary>
        /// Exactly one of the two holders is set, by the constructor whose configuration type was
        /// passed; the other stays null.
        /// </summary>
        private PrincipalHolder<TympanometryGraphConfiguration> configurationHolder;
        private PrincipalHolder<MultiHzDeltaGraphConfiguration> configurationHolder2;
        /// <summary>
        /// Creates every Property field below and routes their changes to OnPropertyChangedEvent.
        /// </summary>
        private PropertyFactory<MultiHzDeltaDetailViewModel> propertyFactory;

        #endregion
        #region Constants
        /// <summary>
        /// Height, in device-independent pixels, that UpdateData gives the first details row.
        /// </summary>
        private const int LineHeightNormal = 25;
        #endregion
        #region Properties

        // LineHeightsProperty
        public static readonly string LineHeightsPropertyName = TypeUtil.GetPropertyName<MultiHzDeltaDetailViewModel>(x => x.LineHeights);
        /// <summary>
        /// Three rows, indexed 0 to 2. UpdateData replaces the element at index 0 in place instead
        /// of replacing the collection, so bindings see a replace change on the same collection.
        /// </summary>
        private Property<ObservableCollection<GridLength>> lineHeightsProperty;
        // EarProperty
        public static readonly string EarPropertyName = TypeUtil.GetPropertyName<MultiHzDeltaDetailViewModel>(x => x.Ear);
        /// <summary>
        /// Backs Ear. It starts from the constructor argument or the configuration layout and
        /// follows later layout changes.
        /// </summary>
        private Property<Ear> earProperty;
        // ResonanceProbeToneProperty
        public static readonly string ResonanceProbeTonePropertyName = TypeUtil.GetPropertyName<MultiHzDeltaDetailViewModel>(x => x.ResonanceProbeTone);
        private Property<MultiHzProbeTone> resonanceProbeToneProperty;
        // StartPressureProperty
        public static readonly string StartPressurePropertyName = TypeUtil.GetPropertyName<MultiHzDeltaDetailViewModel>(x => x.StartPressure);
        private Property<Pressure> startPressureProperty;
        // PeakPressureProperty
        public static readonly string PeakPressurePropertyName = TypeUtil.GetPropertyName<MultiHzDeltaDetailViewModel>(x => x.PeakPressure);
        /// <summary>
        /// Read by the point search in UpdateData, where it must be non-null. The data guard
        /// secures this by requiring a peak pressure on the first standard line.
        /// </summary>
        private Property<Pressure> peakPressureProperty;
        //deltaComplianceStringProperty
        private static readonly string DeltaComplianceStringPropertyName = TypeUtil.GetPropertyName<MultiHzDeltaDetailViewModel>(x => x.DeltaComplianceString);
        private Property<string> deltaComplianceStringProperty;
        // delta Phase String Property
        private static readonly string DeltaPhaseStringPropertyName = TypeUtil.GetPropertyName<MultiHzDeltaDetailViewModel>(x => x.DeltaPhaseString);
        private Property<string> deltaPhaseStringProperty;
        // Column Label For Compliance 
        private static readonly string DeltaComplianceColumnLabelPropertyName =
            TypeUtil.GetPropertyName<MultiHzDeltaDetailViewModel>(x => x.DeltaComplianceColumnLabel);
        private Property<string> deltaComplianceColumnLabelProperty;

        #endregion
    }




}
