using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using SweepDirection = ValbeLia.IxtadorTympanometry.Domain.Model.SweepDirection;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry
{
    /// <summary>
    /// SummaryData ViewModel
    /// </summary>
    public class TympSummaryData : ViewModel
    {
        private readonly int? index;

        private Property<TympanometerTypes> tympanometerTypeProperty;
        private readonly Property<Ear> earProperty;
        private readonly Property<double?> earVolumeProperty;
        private readonly Property<SweepDirection> sweepDirectionProperty;
        private readonly Property<AdmittanceStatus> immittanceProperty;
        private readonly Property<Pressure> peakPressureProperty;
        private readonly Property<Pressure> peakPressureGProperty;
        private readonly Property<double?> peakImmittanceProperty;
        private readonly Property<double?> peakImmittanceGProperty;
        private readonly Property<string> typeProperty;
        private readonly Property<string> subTypeProperty;
        private readonly Property<double?> gradientProperty;
        private readonly Property<string> volumeGradientStringProperty;
        private readonly Property<string> pressureGradientStringProperty;
        private readonly Property<Pressure> etfShiftPressureProperty;
        private readonly Property<string> etfShiftTympProperty;
        private readonly Property<GradientStatus> gradientStatusProperty;
        private readonly Property<string> immittanceString1Property;
        private readonly Property<string> immittanceString2Property;
        private readonly Property<bool> immittanceIsNotBgProperty;

        private readonly PropertyFactory<TympSummaryData> propertyFactory;

        /// <summary>
        /// Property names come from expressions, so renaming a property keeps them in step. This
        /// field's name maps to OriginatingDevice.
        /// </summary>
        private static readonly string TympanometerTypePropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.OriginatingDevice);
        private static readonly string EarPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.Ear);
        private static readonly string EarVolumePropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.EarVolume);
        private static readonly string SweepDirectionPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.SweepDirection);
        private static readonly string ImmittancePropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.AdmittanceStatus);
        private static readonly string PeakPressurePropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.PeakPressure);
        private static readonly string PeakPressureGPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.PeakPressureG);
        private static readonly string PeakImmittancePropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.PeakImmittance);
        private static readonly string PeakImmittanceGPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.PeakImmittanceG);
        private static readonly string TypePropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.TympanogramType);
        private static readonly string SubTypePropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.TympanogramSubType);
        private static readonly string GradientPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.Gradient);
        private static readonly string VolumeGradientPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.VolumeGradientString);
        private static readonly string PressureGradientPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.PressureGradientString);
        private static readonly string EtfShiftPressurePropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.EtfShiftPressure);
        private static readonly string EtfShiftTympPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.EtfShiftTymp);
        private static readonly string GradientStatusPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.GradientStatus);
        private static readonly string ImmittanceString1PropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.ImmittanceString1);
        private static readonly string ImmittanceString2PropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.ImmittanceString2);
        private static readonly string ImmittanceIsNotBgPropertyName = TypeUtil.GetPropertyName<TympSummaryData>(x => x.ImmittanceIsNotBg);

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private ObservableCollection<XyPair> dataPointsCollection;
        private ObservableCollection<XyPair> newPointList;
        /// <summary>
        /// Initializes a new instance of TympSummaryData
        /// </summary>
        /// <param name="ear"></param>
        /// <param name="index"></param>
        /// <param name="vea"></param>
        public TympSummaryData(Ear ear, int? index = null, double? vea = null)
        {
            this.index = index;

            // The factory must exist before the CreateProperty calls below. Every Value set then
            // raises a change notification through OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<TympSummaryData>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(EarPropertyName, out this.earProperty, ear);
            this.propertyFactory.CreateProperty(EarVolumePropertyName, out this.earVolumeProperty, vea);
            this.propertyFactory.CreateProperty(SweepDirectionPropertyName, out this.sweepDirectionProperty);
            this.propertyFactory.CreateProperty(ImmittancePropertyName, out this.immittanceProperty);
            this.propertyFactory.CreateProperty(PeakPressurePropertyName, out this.peakPressureProperty);
            this.propertyFactory.CreateProperty(PeakImmittancePropertyName, out this.peakImmittanceProperty);
            this.propertyFactory.CreateProperty(PeakPressureGPropertyName, out this.peakPressureGProperty);
            this.propertyFactory.CreateProperty(PeakImmittanceGPropertyName, out this.peakImmittanceGProperty);
            this.propertyFactory.CreateProperty(TypePropertyName, out this.typeProperty);
            this.propertyFactory.CreateProperty(SubTypePropertyName, out this.subTypeProperty);
            this.propertyFactory.CreateProperty(GradientPropertyName, out this.gradientProperty);
            this.propertyFactory.CreateProperty(EtfShiftPressurePropertyName, out this.etfShiftPressureProperty);
            this.propertyFactory.CreateProperty(EtfShiftTympPropertyName, out this.etfShiftTympProperty);
            this.propertyFactory.CreateProperty(VolumeGradientPropertyName, out this.volumeGradientStringProperty);
            this.propertyFactory.CreateProperty(PressureGradientPropertyName, out this.pressureGradientStringProperty);
            this.propertyFactory.CreateProperty(GradientStatusPropertyName, out this.gradientStatusProperty);
            this.propertyFactory.CreateProperty(ImmittanceString1PropertyName, out this.immittanceString1Property);
            this.propertyFactory.CreateProperty(ImmittanceString2PropertyName, out this.immittanceString2Property);
            // This starts true so that the single-row immittance layout is used until a Bg result
            // arrives.
            this.propertyFactory.CreateProperty(ImmittanceIsNotBgPropertyName, out this.immittanceIsNotBgProperty, true);
            this.propertyFactory.CreateProperty(TympanometerTypePropertyName, out this.tympanometerTypeProperty);

            // Point copies made in Update are added here, and all of them are disposed in Dispose.
            this.dataPointsCollection = new ObservableCollection<XyPair>();
        }

        /// <summary>
        /// Gets the index string
        /// </summary>
        public string IndexString => this.index.ToString();

        /// <summary>
        /// Gets or sets the originating device
        /// </summary>
        public TympanometerTypes OriginatingDevice
        {
            get => this.tympanometerTypeProperty.Value;
            set { this.tympanometerTypeProperty.Value = value; }
        }

        /// <summary>
        /// Gets the Ear value
        /// </summary>
        public Ear Ear => this.earProperty.Value;

        /// <summary>
        /// Gets the volume in cubic centimeters
        /// </summary>
        public double? EarVolume => this.earVolumeProperty.Value;

        /// <summary>
        /// Gets the volume in cubic centimeters as a string
        /// </summary>
        public string EarVolumeString => string.Format("{0:N1}", this.earVolumeProperty.Value);

        /// <summary>
        /// Gets the sweep direction
        /// </summary>
        public SweepDirection SweepDirection => this.sweepDirectionProperty.Value;

        /// <summary>
        /// Gets the immittance value: compliance or admittance
        /// </summary>
        public AdmittanceStatus AdmittanceStatus => this.immittanceProperty.Value;

        /// <summary>
        /// Gets the value that determines if bg was used or not.
        /// </summary>
        public bool ImmittanceIsNotBg => this.immittanceIsNotBgProperty.Value;

        /// <summary>
        /// Gets the pressure at the peak
        /// </summary>
        public Pressure PeakPressure => this.peakPressureProperty.Value;

        /// <summary>
        /// Gets the pressure at G peak point (UNC)
        /// </summary>
        public Pressure PeakPressureG => this.peakPressureGProperty.Value;

        /// <summary>
        /// Gets the immittance at the peak
        /// </summary>
        public double? PeakImmittance => this.peakImmittanceProperty.Value;

        /// <summary>
        /// Gets the G peak Immittance (UNC)
        /// </summary>
        public double? PeakImmittanceG => this.peakImmittanceGProperty.Value;

        /// <summary>
        /// Gets the Tympanogram Type.
        /// </summary>
        public string TympanogramType => this.typeProperty.Value;

        /// <summary>
        /// Gets the Tympanogram SubType.
        /// </summary>
        public string TympanogramSubType => this.subTypeProperty.Value;

        /// <summary>
        /// Gets the gradient value.
        /// </summary>
        public double? Gradient => this.gradientProperty.Value;

        /// <summary>
        /// Gets the pressure at the eustachian tube function shift
        /// </summary>
        public Pressure EtfShiftPressure => this.etfShiftPressureProperty.Value;

        /// <summary>
        /// Gets or sets the string indicating the direction and magnitude of shift of the tympanogram
        /// from the equator
        /// </summary>
        public string EtfShiftTymp
        {
            get => this.etfShiftTympProperty.Value;
            set { this.etfShiftTympProperty.Value = value; }
        }

        /// <summary>
        /// Gets the string indicating the volume-gradient
        /// </summary>
        public string VolumeGradientString => this.volumeGradientStringProperty.Value;
       
        /// <summary>
        /// Gets the string indicating the pressure-gradient
        /// </summary>
        public string PressureGradientString => this.pressureGradientStringProperty.Value;

        /// <summary>
        /// Gets the value indicating the gradient status.
        /// </summary>
        public GradientStatus GradientStatus => this.gradientStatusProperty.Value;

        /// <summary>
        /// Gets the string for the first row of the immittance column.
        /// </summary>
        public string ImmittanceString1 => this.immittanceString1Property.Value;

        /// <summary>
        /// Gets the string for the second row of the immittance column.
        /// </summary>
        public string ImmittanceString2 => this.immittanceString2Property.Value;

        /// <summary>
        /// This is a flag that is being set before the session data is unpacked and sent to this view-model.
        /// The point is to signal the various update methods in this view-model that the session is from
        /// Noah.  This will let us know to not add the earcanal volume(C1) to each Y-axis value, so that
        /// the compliance peak value is identical to Noah and NORRINIX.
        ///
        /// When set the Allegro to Noah conversions function,the C1 is already added to all Y-axis values.
        /// This is a mismatch for the Noah side.
        /// </summary>
        public bool IsSessionFromNoah { get; set; }

        /// <summary>
        /// </summary>
        /// <param name="line"></param>
        /// <param name="test"></param>
        public void Update(DiagnosticLine line, ScreeningTympanometry test)
        {
            // Screening tests are always shown as Y with baseline On.
            this.Update(line, AdmittanceStatus.Y, OnOff.On, test.ProbeTone, test.BaselineConfiguration);
        }

        /// <summary>
        /// </summary>
        /// <param name="line"></param>
        /// <param name="test"></param>
        public void Update(DiagnosticLine line, IDiagnosticTympanometry<DiagnosticLine> test)
        {
            this.Update(line, test.AdmittanceStatus, test.BaselineStatus, test.ProbeTone, test.BaselineConfiguration);
        }

        /// <summary>
        /// This serves both public Update overloads above. It sets every summary field from one
        /// line, using the given status and baseline instead of the line's own.
        /// </summary>
        private void Update(DiagnosticLine line, AdmittanceStatus admittanceStatus, OnOff baseline, ProbeTone probeTone, BaselineConfiguration baselineConfig)
        {
            line.AdmittanceStatus = admittanceStatus;

            // For Bg, the single "Y" peak shown is the B peak, and G is read separately below. For
            // any other status, the peak with that exact admittance is used, or null if there is
            // none.
            TympanometryPeak peakY = admittanceStatus == AdmittanceStatus.Bg
                                         ? line.Peaks.FirstOrDefault(x => x.Admittance == AdmittanceStatus.B)
                                         : line.Peaks.FirstOrDefault(x => x.Admittance == admittanceStatus);

            TympanometryPeak peakG = admittanceStatus == AdmittanceStatus.Bg
                                         ? line.Peaks.FirstOrDefault(x => x.Admittance == AdmittanceStatus.G)
                                         : null;

            var peakAdmittanceY = line.PeakCompliance;
            var yPairAtZero = line.XyPairs.FirstOrDefault();

            // When both a probe tone and a baseline configuration are given, the calculator's
            // offset point replaces the first stored point as the baseline reference.
            if (baselineConfig != null && probeTone != null)
            {
                yPairAtZero = ImmittanceCalculator.GetOffsetPoint(line, probeTone, baselineConfig);
            }

            // Peak compliance is recomputed only when the line already has one, a matching peak
            // exists and a reference point is available. Otherwise the line's stored value is left
            // untouched.
            if (peakAdmittanceY.HasValue && peakY != null && yPairAtZero != null)
            {
                // This overwrites line.PeakCompliance on the caller's line. It is rebuilt from
                // peak.Impedance each time, so repeated calls give the same value rather than
                // subtracting twice.
                line.PeakCompliance = CalculateAdmittance(peakY, yPairAtZero.Y, baseline);
            }

            this.earVolumeProperty.Value = line.Volume;
            this.sweepDirectionProperty.Value = line.SweepDirection;
            this.immittanceProperty.Value = line.AdmittanceStatus;

            //immittancestring property
            if (Equals(this.immittanceProperty.Value, AdmittanceStatus.Bg))
            {
                // Bg is shown as two rows, B over G. ImmittanceIsNotBg is false only here.
                this.immittanceString1Property.Value = AdmittanceStatus.B.Moniker;
                this.immittanceString2Property.Value = AdmittanceStatus.G.Moniker;
                this.immittanceIsNotBgProperty.Value = false;
            }
            else
            {
                this.immittanceString1Property.Value = ((Enumeration<AdmittanceStatus>)this.immittanceProperty.Value).Moniker;
                this.immittanceString2Property.Value = string.Empty;
                this.immittanceIsNotBgProperty.Value = true;
            }

            // Peak Pressure and PeakPressure G
            this.peakPressureProperty.Value = peakY?.Pressure;
            // The G peak pressure is set only for Bg and is null for every other status.
            this.peakPressureGProperty.Value = peakG?.Pressure;

            // double.MaxValue is treated as "no gradient" and shown as the N/A phrase rather than
            // formatted.
            if (line.VolumeGradient.Equals(double.MaxValue))
                this.volumeGradientStringProperty.Value = Resources.NAPhrase;
            else
                this.volumeGradientStringProperty.Value = $"{line.VolumeGradient:N1}";
            
            if (line.PressureGradient.Equals(double.MaxValue))
                this.pressureGradientStringProperty.Value = Resources.NAPhrase;
            else
                this.pressureGradientStringProperty.Value = $"{line.PressureGradient:N1}";

            this.gradientStatusProperty.Value = line.GradientStatus;

            // This must follow the pressure-gradient formatting above. When the gradient status is
            // Off, the pressure string is forced to the N/A phrase whatever value was formatted.
            if (line.GradientStatus.Equals(GradientStatus.Off))
                this.pressureGradientStringProperty.Value = Resources.NAPhrase;

            if (peakY != null)
            {
                this.peakImmittanceProperty.Value = ImmittanceCalculator.GetImmittance(line, peakY.Admittance, baseline, probeTone, baselineConfig);
            }
            else
            {
                var yPairAt0 = line.XyPairs.FirstOrDefault();
                if (yPairAt0 != null)
                {
                    var y = yPairAt0.Y;
                    // Fallback when no peak matches. With baseline On, the offset point's Y is
                    // subtracted, and the result is null if there is no offset point. If there are
                    // no points at all, the peak immittance keeps the value from the previous
                    // call.
                    this.peakImmittanceProperty.Value = Equals(baseline, OnOff.On) ? y - yPairAtZero?.Y : y;
                }
            }

            // The G immittance is non-null only when a Bg line has a G peak.
            if (peakG != null)
            {
                this.peakImmittanceGProperty.Value = ImmittanceCalculator.GetImmittance(line, AdmittanceStatus.G, baseline, probeTone, baselineConfig);
            }
            else
            {
                this.peakImmittanceGProperty.Value = null;
            }
            // Only the Y status uses the Y type and subtype. Every other status, including B, G
            // and Bg, uses the Bg type with an empty subtype.
            if (Equals(admittanceStatus, AdmittanceStatus.Y))
            {
                this.typeProperty.Value = line.TympanogramTypeY;
                this.subTypeProperty.Value = line.TympanogramSubTypeY;
            }
            else
            {
                this.typeProperty.Value = line.TympanogramTypeBg;
                this.subTypeProperty.Value = string.Empty;
            }

            this.gradientProperty.Value = line.Gradient;
            
            // The ETF shift is matched on the same admittance status. Its pressure is null if no
            // shift matches.
            EtfShift etfShift = line.EtfShifts.FirstOrDefault(x => x.Admittance.Equals(admittanceStatus));
            this.etfShiftPressureProperty.Value = etfShift?.Pressure;
        }

        /// <summary>
        /// Peak immittance is adjusted between the baseline the test was stored with
        /// (originalBaselineValue) and the one now shown (baseline). How the adjustment is made
        /// depends on originatingDevice.
        /// </summary>
        public void Update(
            DiagnosticLine line, TympanometerTypes originatingDevice, AdmittanceStatus admittance,
            OnOff baseline,
            ProbeTone probeTone, BaselineConfiguration baselineConfig, OnOff originalBaselineValue, double earCanalVolumeOrC1)
        {

            // Called from a ListenerView's TestUpdateEvent method, this happens after every test is played.
            // Works together with UpdateTympSummaryData in LoaderPresenter & the Data() in LoaderData.

            if (line == null)
            {
                this.sweepDirectionProperty.Value = null;
                this.immittanceProperty.Value = null;
                this.immittanceString1Property.Value = null;
                this.immittanceString2Property.Value = string.Empty;
                this.peakPressureProperty.Value = null;
                this.peakImmittanceProperty.Value = double.NaN;
                this.typeProperty.Value = null;
                this.subTypeProperty.Value = null;
                this.gradientProperty.Value = null;
                this.gradientStatusProperty.Value = null;
                this.volumeGradientStringProperty.Value = string.Empty;
                this.pressureGradientStringProperty.Value = string.Empty;
                return;
            }

            this.sweepDirectionProperty.Value = line.SweepDirection;
            this.immittanceProperty.Value = line.AdmittanceStatus;
            // AdmittanceStatus may be null here, so the moniker is read with ?. through the
            // Enumeration base.
            this.immittanceString1Property.Value = ((Enumeration<AdmittanceStatus>)this.immittanceProperty.Value)?.Moniker;
            this.immittanceString2Property.Value = string.Empty;

            // Set Pressures.
            this.peakPressureProperty.Value = line.PeakPressure;

            // TympanometerTypes is compared against null, so a null device takes this branch.
            // Device values other than null, TympStar and Allegro match no branch and leave the
            // peak immittance from the previous call.
            if (originatingDevice == null)
            {
                XyPair yPairAt0 = line.XyPairs.FirstOrDefault();
                double? peakAdmittanceY = line.PeakCompliance;

                // Fix for bad compliance value.
                if (Equals(line.PeakCompliance, 0.0))
                {
                    peakAdmittanceY = double.NaN;
                }

                if (peakAdmittanceY.HasValue && yPairAt0 != null)
                {
                    if (Equals(baseline, OnOff.Off))
                    {
                        // This Data object does what it should (represent whats on the screen)
                        if (originalBaselineValue == null)
                        {
                            // Tympstars / Allegros
                            this.peakImmittanceProperty.Value = peakAdmittanceY;
                        }
                        else if (Equals(baseline, originalBaselineValue))
                        {
                            // BRINODOR9s / Noah
                            this.peakImmittanceProperty.Value = peakAdmittanceY;
                        }
                        else
                        {
                            // The value was stored with baseline On but is shown with it Off, so
                            // the first point's magnitude is added back. With a stored peak of 0.6
                            // and a first Y of -1.2, the shown peak is 1.8. When the stored and
                            // shown baselines match, the stored value is shown as is.
                            this.peakImmittanceProperty.Value = peakAdmittanceY + Math.Abs(yPairAt0.Y);
                        }
                    }
                    else if (Equals(baseline, OnOff.On))
                    {
                        // This Data object does what it should (represent whats on the screen)
                        if (originalBaselineValue == null)
                        {
                            // Tympstars / Allegros
                            this.peakImmittanceProperty.Value = peakAdmittanceY;
                        }
                        else if (Equals(baseline, originalBaselineValue))
                        {
                            // BRINODOR9s
                            this.peakImmittanceProperty.Value = peakAdmittanceY;
                        }
                        else
                        {
                            // The value was stored with baseline Off but is shown with it On, so
                            // the first point's magnitude is taken off. With a stored peak of 1.8
                            // and a first Y of 1.2, the shown peak is 0.6.
                            this.peakImmittanceProperty.Value = peakAdmittanceY - Math.Abs(yPairAt0.Y);
                        }
                    }
                }
                else
                {
                    this.peakImmittanceProperty.Value = double.NaN;
                }
            }
            else if (Equals(originatingDevice, TympanometerTypes.TympStar))
            {
                // TympStars have an CanalVolume included in their xy values for tymp_processor.dll.
                // There is no way to specify baseline 'on' or 'off'.
                if (this.newPointList == null)
                {
                    this.newPointList = new ObservableCollection<XyPair>();
                }
                else
                {
                    if (this.newPointList.Count > 0)
                    {
                        // These copies are also held in dataPointsCollection. They are disposed
                        // here before the new copies are added.
                        foreach (var pair in this.newPointList)
                        {
                            pair.Dispose();
                        }
                        this.newPointList.Clear();
                    }
                }

                // The copies are taken from a ToList snapshot. The shift below changes only the
                // copies and leaves line.XyPairs as stored.
                foreach (var pair in line.XyPairs.ToList())
                {
                    double x = pair.X;
                    double y = pair.Y;
                    var pairCopy = new XyPair(x, y);
                    this.newPointList.Add(pairCopy);
                    this.dataPointsCollection.Add(pairCopy);
                }

                // baseline = on -> do not subtract out C1
                // baseline = off -> add back in C1
                var earcanalVolume = Equals(originalBaselineValue, OnOff.On) ? earCanalVolumeOrC1 : 0.0;

                // When IsSessionFromNoah is set, the copies are left unshifted. The first copy's Y
                // is then the raw stored value.
                if (!this.IsSessionFromNoah)
                {
                    foreach (var pair in this.newPointList)
                    {
                        pair.Y += earcanalVolume;
                    }
                }

                // The first point comes from the shifted copies, not from line.XyPairs. With a
                // stored first Y of -0.2 and a C1 of 1.0 (baseline On), 0.8 is used below.
                var yPairAt0 = this.newPointList.FirstOrDefault();
                var peakAdmittanceY = line.PeakCompliance;

                // Fix for bad compliance value.
                if (Equals(line.PeakCompliance, 0.0))
                {
                    peakAdmittanceY = double.NaN;
                }

                if (peakAdmittanceY.HasValue && yPairAt0 != null)
                {
                    if (Equals(baseline, OnOff.Off))
                    {
                        if (Equals(baseline, originalBaselineValue))
                        {
                            // the peak immittance value was saved with the BSL off, no changes are needed, just the GUI is showing changes 
                            this.peakImmittanceProperty.Value = peakAdmittanceY;
                        }
                        else
                        {
                            this.peakImmittanceProperty.Value = peakAdmittanceY + Math.Abs(yPairAt0.Y);
                        }
                    }
                    else if (Equals(baseline, OnOff.On))
                    {
                        if (Equals(baseline, originalBaselineValue))
                        {
                            // the peak immittance value was saved with the BSL on, no changes are needed, just the GUI is showing changes 
                            this.peakImmittanceProperty.Value = peakAdmittanceY;
                        }
                        else
                        {
                            this.peakImmittanceProperty.Value = peakAdmittanceY - Math.Abs(yPairAt0.Y);
                        }
                    }
                }
                else
                {
                    this.peakImmittanceProperty.Value = double.NaN;
                }
            }
            else if (Equals(originatingDevice, TympanometerTypes.Allegro))
            {
                // Allegros, when being test'd, are stored without C1 added in.  The plotting algorithms add the C1 to the values.
                // When loaded, Noah files come in with C1 already included.  Allegros don't know that.  This is mismatch.

                // Testing shows this to be the clear difference.
                // NORRINIX = NOAH
                // TympStars = Allegro (TympStars' C1 is added back in after updating compliance.)

                foreach (var pair in line.XyPairs.ToList())
                {
                    double x = pair.X;
                    double y = pair.Y;
                    var pairCopy = new XyPair(x, y);
                    this.dataPointsCollection.Add(pairCopy);
                }

                {
                    var peakAdmittanceY = line.PeakCompliance;

                    // Fix for bad compliance value.
                    if (Equals(line.PeakCompliance, 0.0))
                    {
                        peakAdmittanceY = double.NaN;
                    }

                    if (peakAdmittanceY.HasValue)
                    {
                        if (Equals(baseline, OnOff.Off))
                        {
                            if (Equals(baseline, originalBaselineValue))
                            {
                                this.peakImmittanceProperty.Value = peakAdmittanceY;
                            }
                            else
                            {
                                // Unlike the other branches, this one adjusts by
                                // earCanalVolumeOrC1 rather than by the first point. It therefore
                                // needs no points to be present. With a stored peak of 0.6 and a
                                // C1 of 1.2, the shown peak is 1.8.
                                this.peakImmittanceProperty.Value = peakAdmittanceY + Math.Abs(earCanalVolumeOrC1);
                            }
                        }
                        else if (Equals(baseline, OnOff.On))
                        {
                            if (Equals(baseline, originalBaselineValue))
                            {
                                this.peakImmittanceProperty.Value = peakAdmittanceY;
                            }
                            else
                            {
                                this.peakImmittanceProperty.Value = peakAdmittanceY - Math.Abs(earCanalVolumeOrC1);
                            }
                        }
                    }
                    else
                    {
                        this.peakImmittanceProperty.Value = double.NaN;
                    }
                }
            }

            // Type and subtype are always cleared on this path.
            this.typeProperty.Value = null;
            this.subTypeProperty.Value = null;

            this.gradientProperty.Value = line.Gradient;

            // We need to set up this way because line.GradientStatus is just an enum without a Moniker.
            this.gradientStatusProperty.Value = line.GradientStatus;
            // The gradient value is cleared here. It is set again only by CalculateGradientColumn
            // for TympStarPro and Allegro devices.
            this.gradientProperty.Value = null;
            this.pressureGradientStringProperty.Value = string.Empty;
            this.volumeGradientStringProperty.Value = string.Empty;

            // The above this.gradientStatusProperty.Value will be null if the Baseline configuration is set to Server Set.
            if (this.gradientStatusProperty.Value == null || Equals(this.gradientStatusProperty.Value, GradientStatus.Off))
            {
                // If this.gradientStatusProperty.Value is null, there isn't a Gradient, set the value to 'off' so that we can explicity
                // set the value to 'n/a' below.
                if (this.gradientStatusProperty.Value == null)
                {
                    this.gradientStatusProperty.Value = GradientStatus.Off;
                }

                this.pressureGradientStringProperty.Value = Resources.NAPhrase;
            }
            else
            {
                // From the host GUI's perspective a 'None' or 'On' status means the same.
                if (originatingDevice != null)
                {
                    // Only TympStarPro and Allegro get a gradient column. The return skips the N/A
                    // assignment below, so the column keeps what CalculateGradientColumn wrote.
                    if (originatingDevice.Equals(TympanometerTypes.TympStarPro) ||
                        originatingDevice.Equals(TympanometerTypes.Allegro))
                    {
                        // Call this UNC
                        CalculateGradientColumn(line);
                        return;
                    }
                }

                this.pressureGradientStringProperty.Value = Resources.NAPhrase;
            }
        }

        /// <summary>
        /// This is called only with a non-null, non-Off status, which keeps the Equals calls below
        /// safe. TympWithDaPa fills the pressure column and RatioMl fills the volume column, each
        /// rounded to one decimal.
        /// </summary>
        private void CalculateGradientColumn(DiagnosticLine line)
        {
            if (this.gradientStatusProperty.Value.Equals(GradientStatus.TympWithDaPa))
            {
                // A stored double.MaxValue is rounded and kept as the gradient value, while the
                // string shows the N/A phrase.
                this.gradientProperty.Value = Math.Round(line.PressureGradient, 1);

                if (line.PressureGradient.Equals(double.MaxValue))
                    this.pressureGradientStringProperty.Value = Resources.NAPhrase;
                else
                    this.pressureGradientStringProperty.Value = $"{line.PressureGradient:N1}";

                return;
            }
            
            if (this.gradientStatusProperty.Value.Equals(GradientStatus.RatioMl))
            {
                this.gradientProperty.Value = Math.Round(line.VolumeGradient, 1);

                if (line.VolumeGradient.Equals(double.MaxValue))
                    this.volumeGradientStringProperty.Value = Resources.NAPhrase;
                else
                    this.volumeGradientStringProperty.Value = $"{line.VolumeGradient:N1}";

                return;
            }

            if (Equals(this.gradientStatusProperty.Value, GradientStatus.Off))
                this.pressureGradientStringProperty.Value = Resources.NAPhrase;
        }

        /// <summary>
        /// This method handles all of the calcuations of the TympSummaryData.  trying to address new features for
        /// TympStar Pros.  We do *not* get a baseline config, like the Allegro, so we must consult, 'line.PeakCompliance',
        /// etc. to determine how (if) to calculate out new values.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="originatingDevice"></param>
        /// <param name="manualUpdateBaselineStatus"></param>
        public void Update(DiagnosticLine line, TympanometerTypes originatingDevice, bool manualUpdateBaselineStatus = false)
        {
            // This overload reads the peak straight from line.PeakCompliance, with no baseline
            // configuration. The null-line reset and the gradient handling match the overload
            // above.
            if (line == null)
            {
                this.sweepDirectionProperty.Value = null;
                this.immittanceProperty.Value = null;
                this.immittanceString1Property.Value = null;
                this.immittanceString2Property.Value = string.Empty;
                this.peakPressureProperty.Value = null;
                this.peakImmittanceProperty.Value = double.NaN;
                this.typeProperty.Value = null;
                this.subTypeProperty.Value = null;
                this.gradientProperty.Value = null;
                this.gradientStatusProperty.Value = null;
                this.volumeGradientStringProperty.Value = string.Empty;
                this.pressureGradientStringProperty.Value = string.Empty;
                return;
            }

            // Set linetype-related values.
            this.sweepDirectionProperty.Value = line.SweepDirection;
            this.immittanceProperty.Value = line.AdmittanceStatus;
            this.immittanceString1Property.Value = ((Enumeration<AdmittanceStatus>)this.immittanceProperty.Value)?.Moniker;
            this.immittanceString2Property.Value = string.Empty;

            // Set Pressures.
            this.peakPressureProperty.Value = line.PeakPressure;

            // A TympStar Pro can report a LineType Compliance.
            var changeValues = false;
            // For TympanometerTypes.Norrinix, a peak under 0.1 or a null peak is shown as NaN.
            // Only a peak of 0.1 or more allows the manual baseline adjustment below.
            if (Equals(originatingDevice, TympanometerTypes.Norrinix))
            {
                // Fix for bad compliance value.
                this.peakImmittanceProperty.Value =
                    line.PeakCompliance >= 0.1
                        ? line.PeakCompliance
                        : double.NaN;

                if (line.PeakCompliance >= 0.1)
                {
                    changeValues = true;
                }
            }
            else
            {
                // For other devices, only null becomes NaN. A 0.0 peak is shown as 0.0, unlike the
                // zero check in the overload above.
                this.peakImmittanceProperty.Value = line.PeakCompliance ?? double.NaN;

                if (line.PeakCompliance != null)
                {
                    changeValues = true;
                }
            }

            if (changeValues)
            {
                if (manualUpdateBaselineStatus)
                {
                    // The magnitude of the first point's Y is subtracted. When there are no
                    // points, 0.0 is subtracted and the peak is unchanged. With a peak of 1.4 and
                    // a first Y of -0.9, the result is 0.5.
                    var y = line.XyPairs.Any() ? line.XyPairs.ToList()[0].Y : 0.0;
                    this.peakImmittanceProperty.Value = this.peakImmittanceProperty.Value - Math.Abs(y);
                }
            }
            this.typeProperty.Value = null;
            this.subTypeProperty.Value = null;

            this.gradientProperty.Value = line.Gradient;

            // We need to set up this way because line.GradientStatus is just a enum without a Moniker.
            this.gradientStatusProperty.Value = line.GradientStatus;
            this.gradientProperty.Value = null;
            this.pressureGradientStringProperty.Value = string.Empty;
            this.volumeGradientStringProperty.Value = string.Empty;

            // The above this.gradientStatusProperty.Value will be null if the Baseline configuration is set to Server Set.
            if (this.gradientStatusProperty.Value == null || Equals(this.gradientStatusProperty.Value, GradientStatus.Off))
            {
                // If this.gradientStatusProperty.Value is null, there isn't a Gradient, set the value to 'off' so that we can explicity
                // set the value to 'n/a' below.
                if (this.gradientStatusProperty.Value == null)
                {
                    this.gradientStatusProperty.Value = GradientStatus.Off;
                }

                this.pressureGradientStringProperty.Value = Resources.NAPhrase;
            }
            else
            {
                // From the host GUI's perspective a 'None' or 'On' status means the same.
                if (originatingDevice != null)
                {
                    if (originatingDevice.Equals(TympanometerTypes.TympStarPro) ||
                        originatingDevice.Equals(TympanometerTypes.Allegro))
                    {
                        // Call this UNC
                        CalculateGradientColumn(line);
                        return;
                    }
                }

                this.pressureGradientStringProperty.Value = Resources.NAPhrase;
            }
        }

        /// <summary>
        /// If the baseline is not On (Off or null), the raw peak impedance is returned. When it is
        /// On, the magnitude of the immittance computed for the offset point's Y, at the peak's
        /// phase and admittance, is subtracted. With an impedance of 1.5 and a computed 0.7, the
        /// result is 0.8.
        /// </summary>
        private static double CalculateAdmittance(TympanometryPeak peak, double earCanalVolume, OnOff baseLineStatus)
        {
            var immittanceReturnValue = peak.Impedance;

            if (!Equals(baseLineStatus, OnOff.On))
            {
                return immittanceReturnValue;
            }

            // when BSL is on and Zeroed out then we need to add the Y Origin ECV back in.
            var peakAdmittance = Math.Abs(ImmittanceCalculator.GetImmittance(earCanalVolume, peak.Phase, peak.Admittance));
            return immittanceReturnValue - peakAdmittance;
        }

        public override void Dispose()
        {
            // Point copies are disposed before the property factory and the base class.
            foreach (var dataPoint in this.dataPointsCollection)
            {
                dataPoint.Dispose();
            }
            this.dataPointsCollection.Clear();

            if (this.newPointList != null && this.newPointList.Count > 0)
            {
                foreach (var dataPoint in this.newPointList)
                {
                    dataPoint.Dispose();
                }
                this.newPointList.Clear();
            }
            this.propertyFactory.Dispose();
            base.Dispose();
        }
    }
}
