/*
 * Holds one wide-band norm entry: a frequency, four values P1 to P4, a values type and a Values
 * list built from the four values. Every field lives in a property created by a PropertyFactory,
 * which also supplies equality, hashing, the text form and the changed state. Each constructor,
 * whether it starts from raw values, a copy or serialized data, feeds an IValueChooser to
 * CtorHelper, which creates the properties and then fills Values. Serialization writes every
 * property except Values with version "1.0", and loading rebuilds Values from P1 to P4.
 */
#region Using Directives

using System.Collections.ObjectModel;
using System.Linq;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

#endregion

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public class WideBandNormDataPoint : IWideBandNormDataPoint, ICustomSerializableEx, ISerializable, System.IDisposable
    {
        public const string Moniker = "WideBandNormDataPoint";
        private const string VersionValue = "1.0";
        /// <summary>
        /// Names come from the member expressions, so they follow renames; they label each property
        /// in CtorHelper, and ValuesPropertyName is also the name that Serialize skips.
        /// </summary>
        public static readonly string FrequencyPropertyName = GetPropertyName(x => x.Frequency);
        public static readonly string ValuesPropertyName = GetPropertyName(x => x.Values);
        public static readonly string ValuesTypePropertyName = GetPropertyName(x => x.ValuesType);
        public static readonly string P1PropertyName = GetPropertyName(x => x.P1);
        public static readonly string P2PropertyName = GetPropertyName(x => x.P2);
        public static readonly string P3PropertyName = GetPropertyName(x => x.P3);
        public static readonly string P4PropertyName = GetPropertyName(x => x.P4);
        private PropertyFactory<WideBandNormDataPoint> propertyFactory;
        private Property<int> frequencyProperty;
        private Property<ObservableCollection<double>> valuesProperty;
        private Property<double> p1Property;
        private Property<double> p2Property;
        private Property<double> p3Property;
        private Property<double> p4Property;
        private Property<WideBandNormDataPointType> valuesTypeProperty;

        /// <summary>
        /// Frequency is 0 and all four values are NaN, so Values holds four NaN entries; ValuesType
        /// keeps the default of its type because the Initializer never sets it.
        /// </summary>
        public WideBandNormDataPoint()
            : this(0, double.NaN, double.NaN, double.NaN, double.NaN)
        {
        }

        public WideBandNormDataPoint(int frequency, double value1, double value2, double value3, double value4)
        {
            // Frequency, P1 to P4 and Values are set here. CtorHelper reads P1 to P4 instead of
            // Values, so value1 to value4 reach it through P1 to P4.
            var valueChooser =
                new Initializer
                {
                    Frequency = frequency,
                    P1 = value1,
                    P2 = value2,
                    P3 = value3,
                    P4 = value4,
                    Values = new ObservableCollection<double>
                    {
                        value1,
                        value2,
                        value3,
                        value4
                    }
                };
            this.CtorHelper(new DelegateValueChooser<IWideBandNormDataPoint>(valueChooser));
        }

        /// <summary>
        /// Copies Frequency, P1 to P4 and ValuesType from other; Values is rebuilt from the copied
        /// P1 to P4 and is not taken from other.Values.
        /// </summary>
        public WideBandNormDataPoint(WideBandNormDataPoint other)
        {
            this.CtorHelper(
                new DelegateValueChooser<IWideBandNormDataPoint>(
                    ArgumentUtil.VerifyMandatoryArgument(other, @"other")));
        }

        /// <summary>
        /// Order matters: the version is checked before any property exists, OnCompletion runs only
        /// after CtorHelper has created the properties, and ResetIsChanged runs last, after
        /// everything set during loading.
        /// </summary>
        public WideBandNormDataPoint(IObjectSource objectSource)
        {
            var valueChooser =
                CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
            this.CtorHelper(valueChooser);
            valueChooser.OnCompletion(this);
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// A new factory is made on every call. Values starts as an empty collection whatever the
        /// chooser holds, and P1 to P4 must exist before the four Add calls read them; for example,
        /// (1000, 1.5, 2, 3, 4) ends with Values holding 1.5, 2, 3, 4.
        /// </summary>
        private void CtorHelper(IValueChooser<IWideBandNormDataPoint> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<WideBandNormDataPoint>();

            this.propertyFactory.CreateProperty(
                FrequencyPropertyName,
                out this.frequencyProperty,
                initialValueChooser.Choose(x => x.Frequency));
            this.propertyFactory.CreateProperty(
                ValuesPropertyName,
                out this.valuesProperty,
                new ObservableCollection<double>());
            this.propertyFactory.CreateProperty(
                P1PropertyName,
                out this.p1Property,
                initialValueChooser.Choose(x => x.P1));
            this.propertyFactory.CreateProperty(
                P2PropertyName,
                out this.p2Property,
                initialValueChooser.Choose(x => x.P2));
            this.propertyFactory.CreateProperty(
                P3PropertyName,
                out this.p3Property,
                initialValueChooser.Choose(x => x.P3));
            this.propertyFactory.CreateProperty(
                P4PropertyName,
                out this.p4Property,
                initialValueChooser.Choose(x => x.P4));
            this.propertyFactory.CreateProperty(
                ValuesTypePropertyName,
                out this.valuesTypeProperty,
                initialValueChooser.Choose(x => x.ValuesType));
            // Values is filled once here; nothing in this class updates it when P1 to P4 are set
            // later.
            this.Values.Add(this.P1);
            this.Values.Add(this.P2);
            this.Values.Add(this.P3);
            this.Values.Add(this.P4);
        }

        /// <summary>
        /// Each accessor reads or writes through its Property object, so every change goes through
        /// the factory that Equals, GetHashCode and Serialize rely on.
        /// </summary>
        public int Frequency
        {
            get => this.frequencyProperty.Value;
            set => this.frequencyProperty.Value = value;
        }

        public ObservableCollection<double> Values
        {
            get => this.valuesProperty.Value;
            set => this.valuesProperty.Value = value;
        }

        public double P1
        {
            get => this.p1Property.Value;
            set => this.p1Property.Value = value;
        }

        public double P2
        {
            get => this.p2Property.Value;
            set => this.p2Property.Value = value;
        }

        public double P3
        {
            get => this.p3Property.Value;
            set => this.p3Property.Value = value;
        }

        public double P4
        {
            get => this.p4Property.Value;
            set => this.p4Property.Value = value;
        }

        public WideBandNormDataPointType ValuesType
        {
            get => this.valuesTypeProperty.Value;
            set => this.valuesTypeProperty.Value = value;
        }

        private static string GetPropertyName(
            System.Linq.Expressions.Expression<System.Func<WideBandNormDataPoint, object>> propertyExpression) =>
            TypeUtil.GetPropertyName(propertyExpression);

        /// <summary>
        /// A null serializer is ignored. Values is left out because CtorHelper rebuilds it from P1
        /// to P4 on load, so only every other property is written, followed by the name and the
        /// version.
        /// </summary>
        public virtual void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            foreach (var prop in this.propertyFactory.Properties)
            {
                if (!string.Equals(prop.Name, ValuesPropertyName))
                {
                    prop.Serialize(serializer);
                }
            }

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Only data marked exactly "1.0" loads; any other version string throws FrameworkException
        /// with the newer-data phrase and this type's moniker.
        /// </summary>
        private static DeserializerValueChooser<WideBandNormDataPoint> CreateValueChooser(IObjectSource objectSource)
        {
            const string MyVersion = VersionValue;
            string dataVersion;
            objectSource.Choose("Version", out dataVersion);

            return dataVersion == MyVersion
                       ? new DeserializerValueChooser<WideBandNormDataPoint>(objectSource)
                       : throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        /// <summary>
        /// Two points are equal when the other object is a WideBandNormDataPoint, a subclass
        /// included, whose property factory equals this one; GetHashCode uses the same factory, so
        /// equal points hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as WideBandNormDataPoint;
            return other != null && this.propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString() => this.propertyFactory.ToString();

        public override int GetHashCode() => this.propertyFactory.GetHashCode();

        public void Dispose()
        {
            this.Values?.ToList().Clear();
            this.propertyFactory?.Dispose();
        }

        /// <summary>
        /// Plain holder of initial values that lets the raw-values constructor reach CtorHelper
        /// through the same DelegateValueChooser path as the copy constructor.
        /// </summary>
        private class Initializer : IWideBandNormDataPoint
        {
            public int Frequency { get; set; }

            public ObservableCollection<double> Values { get; set; }

            public double P1 { get; set; }

            public double P2 { get; set; }

            public double P3 { get; set; }

            public double P4 { get; set; }

            public WideBandNormDataPointType ValuesType { get; set; }
        }
    }
}
