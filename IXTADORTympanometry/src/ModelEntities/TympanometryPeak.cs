/*
 * Stores one tympanometry peak as four values: admittance status, pressure, impedance and phase.
 * Each value is held in a Property created by a PropertyFactory. The three constructors differ
 * only in where the starting values come from, and all of them funnel into CtorHelper, which
 * builds the factory and the properties. Accessors read and write through those properties.
 * Serialization, equality, hashing, text form and disposal are all delegated to the factory.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    using System.Linq.Expressions;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;

    using ValbeLia.IxtadorTympanometry.Domain.Model;

    public class TympanometryPeak : ISerializable, ITympanometryPeak, System.IDisposable
    {
        /// <summary>
        /// The names are taken from member expressions through TypeUtil, and CtorHelper registers
        /// each property under them.
        /// </summary>
        public static readonly string AdmittancePropertyName = GetPropertyName(x => x.Admittance);

        public static readonly string PressurePropertyName = GetPropertyName(x => x.Pressure);

        public static readonly string ImpedancePropertyName = GetPropertyName(x => x.Impedance);

        public static readonly string PhasePropertyName = GetPropertyName(x => x.Phase);

        /// <summary>
        /// Serialize sets Moniker and VersionValue on the serializer after the property values are
        /// written.
        /// </summary>
        public const string Moniker = "TympanometryPeak";

        private const string VersionValue = "1.0";

        private PropertyFactory<TympanometryPeak> propertyFactory;

        private Property<AdmittanceStatus> admittanceProperty;

        private Property<Pressure> pressureProperty;

        private Property<double> impedanceProperty;

        private Property<double> phaseePropety;

        /// <summary>
        /// Wraps the four arguments in an Initializer so they reach CtorHelper through the same
        /// DelegateValueChooser path as the copy constructor.
        /// </summary>
        public TympanometryPeak(AdmittanceStatus admittance, Pressure pressure, double impedance, double phase)
        {
            var initializer = new Initializer
                                  {
                                      Admittance = admittance,
                                      Pressure = pressure,
                                      Impedance = impedance,
                                      Phase = phase
                                  };

            this.CtorHelper(new DelegateValueChooser<ITympanometryPeak>(initializer));
        }

        public TympanometryPeak(ITympanometryPeak other)
        {
            this.CtorHelper(new DelegateValueChooser<ITympanometryPeak>(other.VerifyMandatoryArgument("other")));
        }

        public TympanometryPeak(IObjectSource objectSource)
        {
            this.CtorHelper(new DeserializerValueChooser<ITympanometryPeak>(objectSource.VerifyMandatoryArgument("objectSource")));
        }

        /// <summary>
        /// Every accessor, Serialize, Equals, GetHashCode and Dispose goes through propertyFactory
        /// and the fields filled here, so this must run in each constructor first. Each
        /// CreateProperty call asks the chooser for one member's initial value and stores the new
        /// property in the out field.
        /// </summary>
        private void CtorHelper(IValueChooser<ITympanometryPeak> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<TympanometryPeak>();

            this.propertyFactory.CreateProperty(AdmittancePropertyName, out this.admittanceProperty, initialValueChooser.Choose(x => x.Admittance));

            this.propertyFactory.CreateProperty(PressurePropertyName, out this.pressureProperty, initialValueChooser.Choose(x => x.Pressure));

            this.propertyFactory.CreateProperty(ImpedancePropertyName, out this.impedanceProperty, initialValueChooser.Choose(x => x.Impedance));

            this.propertyFactory.CreateProperty(PhasePropertyName, out this.phaseePropety, initialValueChooser.Choose(x => x.Phase));
        }

        #region ITympanometryPeak

        public AdmittanceStatus Admittance
        {
            get => this.admittanceProperty.Value;
            set => this.admittanceProperty.Value = value;
        }

        public Pressure Pressure
        {
            get => this.pressureProperty.Value;
            set => this.pressureProperty.Value = value;
        }

        public double Impedance
        {
            get => this.impedanceProperty.Value;
            set => this.impedanceProperty.Value = value;
        }

        public double Phase
        {
            get => this.phaseePropety.Value;
            set => this.phaseePropety.Value = value;
        }

        #endregion

        /// <summary>
        /// In the lambdas, value-typed members such as Impedance are converted to object, so the
        /// expression is a conversion around the member access.
        /// </summary>
        private static string GetPropertyName(Expression<System.Func<TympanometryPeak, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #region Initializer

        /// <summary>
        /// Minimal ITympanometryPeak that exists only to carry constructor arguments into the value
        /// chooser.
        /// </summary>
        private class Initializer : ITympanometryPeak
        {
            public AdmittanceStatus Admittance { get; set; }

            public Pressure Pressure { get; set; }

            public double Impedance { get; set; }

            public double Phase { get; set; }
        }

        #endregion

        #region Member ISerializable

        /// <summary>
        /// A null serializer leaves nothing written. Otherwise the property values go out first,
        /// and then the name and version are set.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            this.propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }
        #endregion

        #region Member: IDisposable

        public void Dispose()
        {
            this.propertyFactory.Dispose();
        }

        #endregion

        #region Member: Object

        /// <summary>
        /// A non-TympanometryPeak, including null, gives false; otherwise equality rests on the two
        /// factories, and GetHashCode below also comes from the factory.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            var other = obj as TympanometryPeak;
            return other != null && this.propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            return this.propertyFactory.ToString();
        }

        public override int GetHashCode()
        {
            return this.propertyFactory.GetHashCode();
        }

        #endregion
    }
}
