using System;
using System.Linq.Expressions;
using System.Xml.Serialization;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// Base for tympanometry results. It holds ear, probe and device data plus graph axis settings,
    /// and all of these are stored as factory-managed properties.
    /// </summary>
    public abstract class Tympanometry : Test, ITympanometry
    {
        #region Fields

        private PropertyFactory<Tympanometry> propertyFactory;

        #region Property Initializations

        private Property<Ear> earProperty;
        /// <summary>
        /// Names come from the property expressions, so renaming a property keeps its serialized
        /// and change-notification name in sync.
        /// </summary>
        public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);

        private Property<string> probeSerialNumberProperty;
        public static readonly string ProbeSerialNumberPropertyName = GetPropertyName(x => x.ProbeSerialNumber);

        private Property<ProbeTone> probeToneProperty;
        public static readonly string ProbeTonePropertyName = GetPropertyName(x => x.ProbeTone);

        private Property<TympanometerTypes> tympanometerTypeProperty;
        /// <summary>
        /// This name is built from OriginatingDevice even though its field is called
        /// tympanometerTypeProperty.
        /// </summary>
        public static readonly string OriginatingDeviceTypeName = GetPropertyName(x => x.OriginatingDevice);

        private Property<double> yAxisMinimumProperty;
        public static readonly string YAxisMinimumPropertyName = GetPropertyName(x => x.YAxisMinimum);

        private Property<double> yAxisMaximumProperty;
        public static readonly string YAxisMaximumPropertyName = GetPropertyName(x => x.YAxisMaximum);

        private Property<decimal> yAxisFirstTickProperty;
        public static readonly string YAxisFirstTickPropertyName = GetPropertyName(x => x.YAxisFirstTick);

        private Property<double> yAxisTickIntervalProperty;
        public static readonly string YAxisTickIntervalPropertyName = GetPropertyName(x => x.YAxisTickInterval);

        private Property<double> xAxisMinimumProperty;
        public static readonly string XAxisMinimumPropertyName = GetPropertyName(x => x.XAxisMinimum);

        private Property<double> xAxisMaximumProperty;
        public static readonly string XAxisMaximumPropertyName = GetPropertyName(x => x.XAxisMaximum);

        private Property<decimal> xAxisFirstTickProperty;
        public static readonly string XAxisFirstTickPropertyName = GetPropertyName(x => x.XAxisFirstTick);

        private Property<double> xAxisTickIntervalProperty;
        public static readonly string XAxisTickIntervalPropertyName = GetPropertyName(x => x.XAxisTickInterval);

        #endregion

        #endregion

        #region Constructors and disposal

        protected Tympanometry()
        {
            CtorHelper(new DelegateValueChooser<Tympanometry>());
        }

        protected Tympanometry(Tympanometry other) : base(other)
        {
            // A null source is rejected here before any property is copied.
            CtorHelper(new DelegateValueChooser<Tympanometry>(other.VerifyMandatoryArgument("other")));
        }

        // Core deserialization constructor
        protected Tympanometry(IObjectSource objectSource) : base(objectSource)
        {
            CtorHelper(new DeserializerValueChooser<Tympanometry>(objectSource.VerifyMandatoryArgument(nameof(objectSource))));
        }

        protected void CtorHelper(IValueChooser<Tympanometry> initialValueChooser)
        {
            // The factory must exist before any property is created. Every property change is
            // raised through OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<Tympanometry>(OnPropertyChangedEvent);

            #region Property initializations

            // Each property takes its initial value from the chooser. This lets one helper serve
            // the default, copy and deserialization constructors.
            propertyFactory.CreateProperty(EarPropertyName, out earProperty,
                initialValueChooser.Choose(x => x.Ear));
            propertyFactory.CreateProperty(ProbeSerialNumberPropertyName, out probeSerialNumberProperty,
                initialValueChooser.Choose(x => x.ProbeSerialNumber));
            propertyFactory.CreateProperty(ProbeTonePropertyName, out probeToneProperty,
                initialValueChooser.Choose(x => x.ProbeTone));
            propertyFactory.CreateProperty(OriginatingDeviceTypeName, out tympanometerTypeProperty,
                initialValueChooser.Choose(x => x.OriginatingDevice));
            propertyFactory.CreateProperty(YAxisMinimumPropertyName, out yAxisMinimumProperty,
                initialValueChooser.Choose(x => x.YAxisMinimum));
            propertyFactory.CreateProperty(YAxisMaximumPropertyName, out yAxisMaximumProperty,
                initialValueChooser.Choose(x => x.YAxisMaximum));
            propertyFactory.CreateProperty(YAxisFirstTickPropertyName, out yAxisFirstTickProperty,
                initialValueChooser.Choose(x => x.YAxisFirstTick));
            propertyFactory.CreateProperty(YAxisTickIntervalPropertyName, out yAxisTickIntervalProperty,
                initialValueChooser.Choose(x => x.YAxisTickInterval));
            propertyFactory.CreateProperty(XAxisMinimumPropertyName, out xAxisMinimumProperty,
                initialValueChooser.Choose(x => x.XAxisMinimum));
            propertyFactory.CreateProperty(XAxisMaximumPropertyName, out xAxisMaximumProperty,
                initialValueChooser.Choose(x => x.XAxisMaximum));
            propertyFactory.CreateProperty(XAxisFirstTickPropertyName, out xAxisFirstTickProperty,
                initialValueChooser.Choose(x => x.XAxisFirstTick));
            propertyFactory.CreateProperty(XAxisTickIntervalPropertyName, out xAxisTickIntervalProperty,
                initialValueChooser.Choose(x => x.XAxisTickInterval));

            // Get original instrument type.  Default enums to common TympStar value
            if (OriginatingDevice == null)
            {
                tympanometerTypeProperty.Value = initialValueChooser.Choose(x => x.OriginatingDevice)
                    .Invoke("OrigninatingDevice");
            }

            // The switch only matches these exact strings. Any other description leaves
            // OriginatingDevice null, and a null description counts as TympStar.
            if (OriginatingDevice == null)
            {
                switch (InstrumentDescription?.ToString())
                {
                    case null:
                    case "TympStar":
                        OriginatingDevice = TympanometerTypes.TympStar;
                        break;

                    case "IXTADOR 39 Auto Tymp":
                        OriginatingDevice = TympanometerTypes.Norrinix;
                        break;
                }
            }

            // A range whose ends are both 0.0 is treated as unset and replaced with NaN on both
            // ends. As a result, a genuine 0..0 range cannot survive construction.
            if (yAxisMinimumProperty.Value == 0.0 && yAxisMaximumProperty.Value == 0.0)
            {
                yAxisMinimumProperty.Value = yAxisMaximumProperty.Value = double.NaN;
            }

            if (xAxisMinimumProperty.Value == 0.0 && xAxisMaximumProperty.Value == 0.0)
            {
                xAxisMinimumProperty.Value = xAxisMaximumProperty.Value = double.NaN;
            }

            // This snapshot is taken after the NaN substitution, so an unset range is captured as
            // NaN..NaN. Later setters and SetYAxisScaleRange do not refresh it.
            OrigYScaleRange = new ScaleRange(yAxisMinimumProperty.Value, yAxisMaximumProperty.Value);

            #endregion
        }

        #endregion

        #region Test Settings

        public ProbeTone ProbeTone
        {
            get => probeToneProperty.Value;
            set => probeToneProperty.Value = value;
        }

        #endregion

        #region Test Conditions

        public Ear Ear
        {
            get => earProperty.Value;
            set => earProperty.Value = value;
        }

        public string ProbeSerialNumber
        {
            get => probeSerialNumberProperty.Value;
            // The serial number is trimmed on assignment, so the stored value can differ from the
            // one passed in.
            set => probeSerialNumberProperty.Value = value.TrimEvenNulls();
        }

        #endregion

        #region Test Result

        public TympanometerTypes OriginatingDevice
        {
            get => tympanometerTypeProperty.Value;
            set => tympanometerTypeProperty.Value = value;
        }

        /// <summary>
        /// Property to set the low scale value on the y axis. This should be set when the test is performed by the test performing device.
        /// 
        /// As a test gets serialized and copied over to the display device, the Display will have the correct range. 
        /// No need to further analyze the data.
        /// </summary>
        public double YAxisMinimum
        {
            get => yAxisMinimumProperty.Value;
            set => yAxisMinimumProperty.Value = value;
        }

        /// <summary>
        /// Property to set the high scale value on the y axis. This should be set when the test is performed by the test performing device.
        /// 
        /// As a test gets serialized and copied over to the display device, the Display will have the correct range. 
        /// No need to further analyze the data.
        /// </summary>
        public double YAxisMaximum
        {
            get => yAxisMaximumProperty.Value;
            set => yAxisMaximumProperty.Value = value;
        }

        /// <summary>
        /// Property to set the starting tick value for the y axis.
        /// 
        /// With this the Graph will be able to draw the axis correctly.
        /// </summary>
        public decimal YAxisFirstTick
        {
            get => yAxisFirstTickProperty.Value;
            set => yAxisFirstTickProperty.Value = value;
        }

        /// <summary>
        /// Property to set the distance, in value points, between ticks on the y axis.
        /// 
        /// With this, the Graph will know what interval to draw between the Y - axis ticks.
        /// </summary>
        public double YAxisTickInterval
        {
            get => yAxisTickIntervalProperty.Value;
            set => yAxisTickIntervalProperty.Value = value;
        }

        /// <summary>
        /// Property to set the low scale value on the x axis.  This should be set when the test is performed by the test performing device.
        /// 
        /// As a test gets serialized and copied over to the display device, the Display will have the correct range. 
        /// No need to further analyze the data.
        /// </summary>
        public double XAxisMinimum
        {
            get => xAxisMinimumProperty.Value;
            set => xAxisMinimumProperty.Value = value;
        }

        /// <summary>
        /// Property to set the high scale value on the x axis. This should be set when the test is performed by the test performing device.
        /// 
        /// As a test gets serialized and copied over to the display device, the Display will have the correct range. 
        /// No need to further analyze the data.
        /// </summary>
        public double XAxisMaximum
        {
            get => xAxisMaximumProperty.Value;
            set => xAxisMaximumProperty.Value = value;
        }

        /// <summary>
        /// Property to set the starting tick value for the x axis.
        /// 
        /// With this the Graph will be able to draw the axis correctly.
        /// </summary>
        public decimal XAxisFirstTick
        {
            get => xAxisFirstTickProperty.Value;
            set => xAxisFirstTickProperty.Value = value;
        }

        /// <summary>
        /// Property to set the distance, in value points, between ticks on the x axis.
        /// 
        /// With this the Graph will know what interval to draw between the X - axis ticks.
        /// </summary>
        public double XAxisTickInterval
        {
            get => xAxisTickIntervalProperty.Value;
            set => xAxisTickIntervalProperty.Value = value;
        }

        /// <summary>
        /// This should only be used when the test is put on the test recorder and is not accessible in ObjectData.
        /// As a test gets serialized and copied over to the display device, the Display will have the correct range. 
        /// No need to further analyze the data.
        /// </summary>
        [XmlIgnore]
        public ScaleRange OrigYScaleRange { get; set; }

        /// <summary>
        /// Get short date string
        /// </summary>
        public string ShortDateString => CreationDate.ToShortDateString();

        #endregion

        #region Public

        public abstract bool IsEmpty { get; }

        /// <summary>
        /// Lambdas must refer to Tympanometry members. Value-type properties are boxed to object by
        /// the expression.
        /// </summary>
        private static string GetPropertyName(Expression<Func<Tympanometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override void Serialize(ISerializer serializer)
        {
            // A null serializer returns silently, and neither the base data nor the properties are
            // written.
            if (serializer == null)
            {
                return;
            }

            // The base data is written before this class's properties. Deserialization through the
            // IObjectSource constructor runs in the same base-then-derived order.
            base.Serialize(serializer);
            propertyFactory.Serialize(serializer);
        }

        #endregion

        #region Standard Overrides

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // All tympanometry properties live in the factory, so equality covers every one of
            // them. GetHashCode combines the same two parts, which keeps it consistent with
            // Equals.
            return obj is Tympanometry other && base.Equals(obj)
                   && propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            return StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        public override bool IsSameKind(IKind other)
        {
            // Kind depends only on ear and probe tone. Device, serial number and axis ranges do
            // not affect it.
            return other is Tympanometry tym
                   && earProperty.Equals(tym.earProperty)
                   && tym.probeToneProperty.Equals(probeToneProperty);
        }

        #endregion

        #region Setters

        /// <summary>
        /// Method to set the y axis scale range.
        /// </summary>
        /// <param name="yAxisScale"></param>
        public void SetYAxisScaleRange(YAxisScale yAxisScale)
        {
            // A null scale leaves both ends unchanged. Minimum and maximum are always set
            // together.
            if (yAxisScale != null)
            {
                yAxisMinimumProperty.Value = yAxisScale.MinimumValue;
                yAxisMaximumProperty.Value = yAxisScale.MaximumValue;
            }
        }

        /// <summary>
        /// Method to set the x axis scale range
        /// </summary>
        /// <param name="xAxisScale"></param>
        public void SetXAxisScaleRange(ScaleRange xAxisScale)
        {
            // A null range is ignored, and both x ends are written as a pair.
            if (xAxisScale != null)
            {
                xAxisMinimumProperty.Value = xAxisScale.Minimum;
                xAxisMaximumProperty.Value = xAxisScale.Maximum;
            }
        }

        #endregion

        #region Public Static Methods

        public static string GetEarCanalVolumeOrC1Label(TympanometerTypes originatingDevice = null,
            ProbeTone probeTone = null,
            OnOff baselineStatus = null,
            AdmittanceStatus admittanceStatus = null)
        {
            // Any missing setting takes priority over a missing device and yields the VEA label.
            // The device is only consulted once all three settings are present.
            if (probeTone == null || baselineStatus == null || admittanceStatus == null)
            {
                return Resources.VeaCm3Phrase;
            }

            if (originatingDevice == null)
            {
                return Resources.EcvPhrase;
            }

            // For this device, only the probe tone decides the label. Baseline and admittance are
            // ignored.
            if (Equals(originatingDevice, TympanometerTypes.Norrinix))
            {
                return Equals(probeTone, ProbeTone.Hz226) ? Resources.EcvPhrase : Resources.C1Phrase;
            }

            if (Equals(originatingDevice, TympanometerTypes.TympStar))
            {
                // All three conditions must hold for the ECV label. Any other combination from
                // this device gets the C1 label.
                return Equals(baselineStatus, OnOff.On) &&
                       Equals(probeTone, ProbeTone.Hz226) &&
                       Equals(admittanceStatus, AdmittanceStatus.Y)
                    ? Resources.EcvPhrase
                    : Resources.C1Phrase;
            }

            // A known device that is neither of the two above falls back to the VEA label.
            return Resources.VeaCm3Phrase;
        }

        /// <summary>
        /// Calculate the value per the algorithm of ECV
        /// </summary>
        /// <param name="probeTone">Probe tone type</param>
        /// <param name="c1">VEA as C1 value</param>
        /// <returns>Result of the calculation</returns>
        public static double? CalculateEcvValue(ProbeTone probeTone, double c1)
        {
            double? idealProbeTone = ProbeTone.GetProbeToneValue(probeTone);
            // A tone with no numeric value yields null rather than a number. Callers must handle a
            // missing ECV.
            if (idealProbeTone == null)
            {
                return null;
            }

            // The literal 226 is divided by a double, so this is floating-point division. The
            // factor is 1 when the tone value is 226, and less than 1 for higher tones. For
            // example, a tone value of 1000 gives 226 / 1000 = 0.226, and a c1 of 2.0 then yields
            // 0.452, which rounds to 0.45.
            double factor = 226 / idealProbeTone.Value;
            return Math.Round(factor * c1, 2);
        }

        #endregion

        /// <summary>
        /// The base is disposed before the property factory that this class owns.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
