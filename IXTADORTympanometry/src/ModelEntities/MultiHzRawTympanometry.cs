/*
 * Holds the raw-tympanometry sub-test of a MultiHz record. Its fields are test time, type and
 * direction, volume and its gradient, pressure gradient, start pressure, and collections of peaks
 * and XY points, each kept as a property in one PropertyFactory. All three constructors run
 * CtorHelper with a value chooser. The copy constructor's chooser draws on the source instance.
 * The deserializing constructor's chooser comes from CreateValueChooser, which checks the stored
 * version first. That constructor then completes loading and clears change tracking. Equality,
 * hashing, the state snapshot, serialization and disposal all go through the same factory.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public class MultiHzRawTympanometry : TympanometryMultiHzProperties, ICustomSerializableEx
    {
        /// <summary>
        /// Written as the serializer name in Serialize and passed into the exception raised for an
        /// unsupported stored version.
        /// </summary>
        public const string Moniker = "MultiHzRawTympanometry";

        /// <summary>
        /// Names are extracted from lambda expressions rather than literals and serve as the keys
        /// under which CtorHelper registers each property.
        /// </summary>
        public static readonly string TestTimePropertyName = GetPropertyName(x => x.TestTime);
        public static readonly string TestTypePropertyName = GetPropertyName(x => x.TestType);
        public static readonly string VolumePropertyName = GetPropertyName(x => x.Volume);
        public static readonly string VolumeGradientPropertyName = GetPropertyName(x => x.VolumeGradient);
        public static readonly string PressureGradientPropertyName = GetPropertyName(x => x.PressureGradient);
        public static readonly string TestDirectionPropertyName = GetPropertyName(x => x.TestDirection);
        public static readonly string StartPressurePropertyName = GetPropertyName(x => x.StartPressure);
        public static readonly string PeaksPropertyName = GetPropertyName(x => x.Peaks);
        public static readonly string XYPointsPropertyName = GetPropertyName(x => x.XyPoints);

        /// <summary>
        /// The only version CreateValueChooser accepts, and the one Serialize writes.
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// Owns every property below, so Equals, GetHashCode, CreateStateSnapshot, Serialize and
        /// Dispose all reach the values through it.
        /// </summary>
        private PropertyFactory<MultiHzRawTympanometry> propertyFactory;
        private Property<DateTime> testTimeProperty;
        private Property<string> testTypeProperty;
        private Property<double> volumeProperty;
        private Property<double> volumeGradientProperty;
        private Property<double> pressureGradientProperty;
        private Property<string> testDirectionProperty;
        private Property<Pressure> startPressureProperty;
        private Property<ObservableCollection<TympanometryPeak>> peaksProperty;
        private Property<ObservableCollection<XyPair>> xyPointsProperty;

        public MultiHzRawTympanometry()
        {
            CtorHelper(new DelegateValueChooser<MultiHzRawTympanometry>(null));
        }

        public MultiHzRawTympanometry(MultiHzRawTympanometry other)
            : base(other)
        {
            CtorHelper(new DelegateValueChooser<MultiHzRawTympanometry>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public MultiHzRawTympanometry(IObjectSource objectSource)
            : base(objectSource)
        {
            var initialValueChooser =
                CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));

            // CtorHelper must run before OnCompletion, since the properties that completion works
            // on only exist once the factory has created them.
            CtorHelper(initialValueChooser);
            initialValueChooser.OnCompletion(this);
            // Called after loading has finished, so the factory's changed state no longer reflects
            // the values just read from the object source.
            propertyFactory.ResetIsChanged();

            // Reasserted after OnCompletion, so the sub-test type ends as RawTympanometry whatever
            // the loading step left there.
            MultiHzSubTestType = MultiHzSubTestType.RawTympanometry;
        }


        /// <summary>
        /// Sets the sub-test type, then creates the factory with OnPropertyChangedEvent as its
        /// change callback before any property is registered. The out arguments bind the backing
        /// fields. Scalar values come from Choose, and the two collections from ChooseCollection.
        /// </summary>
        protected void CtorHelper(IValueChooser<MultiHzRawTympanometry> initialValueChooser)
        {
            MultiHzSubTestType = MultiHzSubTestType.RawTympanometry;
            propertyFactory = new PropertyFactory<MultiHzRawTympanometry>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(
                TestTimePropertyName,
                out testTimeProperty,
                initialValueChooser.Choose(x => x.TestTime));
            propertyFactory.CreateProperty(
                TestTypePropertyName,
                out testTypeProperty,
                initialValueChooser.Choose(x => x.TestType));
            propertyFactory.CreateProperty(
                VolumePropertyName,
                out volumeProperty,
                initialValueChooser.Choose(x => x.Volume));
            propertyFactory.CreateProperty(
                VolumeGradientPropertyName,
                out volumeGradientProperty,
                initialValueChooser.Choose(x => x.VolumeGradient));
            propertyFactory.CreateProperty(
                PressureGradientPropertyName,
                out pressureGradientProperty,
                initialValueChooser.Choose(x => x.PressureGradient));
            propertyFactory.CreateProperty(
                TestDirectionPropertyName,
                out testDirectionProperty,
                initialValueChooser.Choose(x => x.TestDirection));
            propertyFactory.CreateProperty(
                StartPressurePropertyName,
                out startPressureProperty,
                initialValueChooser.Choose(x => x.StartPressure));
            propertyFactory.CreateProperty(
                PeaksPropertyName,
                out peaksProperty,
                initialValueChooser.ChooseCollection(x => x.Peaks));
            propertyFactory.CreateProperty(
                XYPointsPropertyName,
                out xyPointsProperty,
                initialValueChooser.ChooseCollection(x => x.XyPoints));
        }

        public override string TestDescription
        {
            get { return string.Format(Properties.Resources.MultiHzTestDescriptionPhrase); }
        }

        /// <summary>
        /// Always false, whatever the properties hold.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return false;
            }
        }

        public DateTime TestTime { get { return testTimeProperty.Value; } set { testTimeProperty.Value = value; } }
        public string TestType { get { return testTypeProperty.Value; } set { testTypeProperty.Value = value; } }
        public double Volume { get { return volumeProperty.Value; } set { volumeProperty.Value = value; } }
        public double VolumeGradient { get { return volumeGradientProperty.Value; } set { volumeGradientProperty.Value = value; } }
        public double PressureGradient { get { return pressureGradientProperty.Value; } set { pressureGradientProperty.Value = value; } }
        public string TestDirection { get { return testDirectionProperty.Value; } set { testDirectionProperty.Value = value; } }
        public Pressure StartPressure { get { return startPressureProperty.Value; } set { startPressureProperty.Value = value; } }
        /// <summary>
        /// Peaks and XyPoints are replaced wholesale by their setters; Dispose disposes each
        /// element the collections hold.
        /// </summary>
        public ObservableCollection<TympanometryPeak> Peaks { get { return peaksProperty.Value; } set { peaksProperty.Value = value; } }
        public ObservableCollection<XyPair> XyPoints { get { return xyPointsProperty.Value; } set { xyPointsProperty.Value = value; } }

        /// <summary>
        /// Requires the other object to be a MultiHzRawTympanometry and then defers to the base
        /// comparison; none of this class's own properties are compared.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            return other is MultiHzRawTympanometry && base.IsSameKind(other);
        }

        public override ITest Clone()
        {
            return new MultiHzRawTympanometry(this);
        }

        /// <summary>
        /// A null serializer is ignored. Base data is written first, then the factory's properties,
        /// then the name and the version that CreateValueChooser checks when reading.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Beyond base equality, compares the factories, which hold every property of this class;
        /// GetHashCode combines the same two parts.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var tympanometry = obj as MultiHzRawTympanometry;

            return tympanometry != null &&
                   base.Equals(obj) &&
                   propertyFactory.Equals(tympanometry.propertyFactory);
        }

        /// <summary>
        /// Yields text such as "MultiHzRawTympanometry: Entity Id = 42" when EntityId is 42.
        /// </summary>
        public override string ToString()
        {
            var type = typeof(MultiHzRawTympanometry);
            return string.Format("{0}: Entity Id = {1}", type.Name, EntityId);
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(
                base.GetHashCode(),
                propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Joins the base snapshot and the factory's text with a comma, so this class's property
        /// values are added to the inherited state.
        /// </summary>
        public override string CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(
                base.CreateStateSnapshot(),
                propertyFactory.ToString());
        }

        private static string GetPropertyName(
            Expression<Func<MultiHzRawTympanometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Reads the stored "Version" entry and accepts only VersionValue; any other value throws a
        /// FrameworkException that carries the Moniker.
        /// </summary>
        private static DeserializerValueChooser<MultiHzRawTympanometry> CreateValueChooser(IObjectSource objectSource)
        {
            string versionString;
            objectSource.Choose("Version", out versionString);

            if (versionString == VersionValue)
            {
                return new DeserializerValueChooser<MultiHzRawTympanometry>(objectSource);
            }

            throw new FrameworkException(
                SerializableUtil.NewerDataPhrase,
                Moniker);
        }

        /// <summary>
        /// Disposes the factory, then each peak and each XY point, then empties both collections; a
        /// null collection is skipped at each step.
        /// </summary>
        public override void Dispose()
        {
            propertyFactory.Dispose();
            if (Peaks != null)
            {
                foreach (var peak in Peaks)
                {
                    peak.Dispose();
                }
            }
            Peaks?.Clear();
            if (XyPoints != null)
            {
                foreach (var point in XyPoints)
                {
                    point.Dispose();
                }
            }
            XyPoints?.Clear();
        }
    }
}
