/*
 * Domain entity for an acoustic contrast threshold test. It holds two channel setups (ear, signal
 * output, transducer id), per-ear audiogram text and intensity, a threshold value and a points
 * string. Each value lives in a Property<T> created through one PropertyFactory, and emptiness,
 * change tracking, equality, hashing, snapshots, serialization and disposal all merge the base
 * result with the factory's. The three constructors differ only in where initial values come from:
 * no instance, another instance, or an object source whose stored version must equal VersionValue.
 * Serialize writes the base, then the properties, then the name and version that
 * CreateValueChooser checks on reading.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public partial class AcousticContrastThresholdTest : Audiometry, IAcousticContrastThresholdTest
    {
        #region Public Fields

        public const string Moniker = "AcousticContrastThresholdTest";
        /// <summary>
        /// Each name is taken from an expression tree through TypeUtil and becomes the key that
        /// CtorHelper registers with the factory.
        /// </summary>
        public static readonly string Channel1EarSidePropertyName = GetPropertyName(x => x.Channel1EarSide);
        public static readonly string Channel2EarSidePropertyName = GetPropertyName(x => x.Channel2EarSide);
        public static readonly string Channel1SignalOutputPropertyName = GetPropertyName(x => x.Channel1SignalOutput);
        public static readonly string Channel2SignalOutputPropertyName = GetPropertyName(x => x.Channel2SignalOutput);
        public static readonly string Channel1TransducerGuidPropertyName = GetPropertyName(x => x.Channel1TransducerGuid);
        public static readonly string Channel2TransducerGuidPropertyName = GetPropertyName(x => x.Channel2TransducerGuid);
        public static readonly string RightAudiogramDataPropertyName = GetPropertyName(x => x.RightAudiogramData);
        public static readonly string LeftAudiogramDataPropertyName = GetPropertyName(x => x.LeftAudiogramData);
        public static readonly string LeftIntensityPropertyName = GetPropertyName(x => x.LeftIntensity);
        public static readonly string RightIntensityPropertyName = GetPropertyName(x => x.RightIntensity);
        public static readonly string ActThresholdPropertyName = GetPropertyName(x => x.ACTThreshold);
        public static readonly string PointsPropertyName = GetPropertyName(x => x.Points);

        #endregion

        #region Fields

        /// <summary>
        /// Serialize writes this value and CreateValueChooser demands it back, so changing it stops
        /// data written under the old value from loading.
        /// </summary>
        private const string VersionValue = "1.0";
        private Property<Ear> channel1EarSideProperty;
        private Property<Ear> channel2EarSideProperty;
        private Property<SignalOutputType> channel1SignalOutputProperty;
        private Property<SignalOutputType> channel2SignalOutputProperty;
        private Property<string> channel1TransducerGuidProperty;
        private Property<string> channel2TransducerGuidProperty;
        private Property<string> rightAudiogramDataProperty;
        private Property<string> leftAudiogramDataProperty;
        private Property<int> leftIntensityProperty;
        private Property<int> rightIntensityProperty;
        private Property<double> actThresholdProperty;
        private Property<string> pointsProperty;
        /// <summary>
        /// Assigned first in CtorHelper, with OnPropertyChangedEvent as its callback, and owns
        /// every Property&lt;T&gt; field above.
        /// </summary>
        private PropertyFactory<AcousticContrastThresholdTest> propertyFactory;

        #endregion

        #region Constructors

        public AcousticContrastThresholdTest()
        {
            // default(...) of an interface type is null, so no existing object is given to supply
            // the initial values.
            CtorHelper(new DelegateValueChooser<IAcousticContrastThresholdTest>(default(IAcousticContrastThresholdTest)));
        }

        public AcousticContrastThresholdTest(AcousticContrastThresholdTest other) : base(other)
        {
            // The base constructor runs first with other, then each property is seeded through the
            // Choose lambdas from the matching getter on other.
            CtorHelper(new DelegateValueChooser<AcousticContrastThresholdTest>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        /// <summary>
        /// CreateValueChooser checks the stored version before any property exists, so a mismatch
        /// throws out of this constructor.
        /// </summary>
        public AcousticContrastThresholdTest(IObjectSource objectSource) : base(objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
        }

        /// <summary>
        /// A new property is seen by the factory's equality, hashing and serialization only if it
        /// gets a name constant, a field, a CreateProperty call here and an accessor.
        /// </summary>
        private void CtorHelper(IValueChooser<IAcousticContrastThresholdTest> initialValueChooser)
        {
            // Must come before the CreateProperty calls, which all go through this factory.
            propertyFactory = new PropertyFactory<AcousticContrastThresholdTest>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(Channel1EarSidePropertyName, out channel1EarSideProperty, initialValueChooser.Choose(x => x.Channel1EarSide));
            propertyFactory.CreateProperty(Channel2EarSidePropertyName, out channel2EarSideProperty, initialValueChooser.Choose(x => x.Channel2EarSide));
            propertyFactory.CreateProperty(Channel1SignalOutputPropertyName, out channel1SignalOutputProperty, initialValueChooser.Choose(x => x.Channel1SignalOutput));
            propertyFactory.CreateProperty(Channel2SignalOutputPropertyName, out channel2SignalOutputProperty, initialValueChooser.Choose(x => x.Channel2SignalOutput));
            propertyFactory.CreateProperty(Channel1TransducerGuidPropertyName, out channel1TransducerGuidProperty, initialValueChooser.Choose(x => x.Channel1TransducerGuid));
            propertyFactory.CreateProperty(Channel2TransducerGuidPropertyName, out channel2TransducerGuidProperty, initialValueChooser.Choose(x => x.Channel2TransducerGuid));
            propertyFactory.CreateProperty(RightAudiogramDataPropertyName, out rightAudiogramDataProperty, initialValueChooser.Choose(x => x.RightAudiogramData));
            propertyFactory.CreateProperty(LeftAudiogramDataPropertyName, out leftAudiogramDataProperty, initialValueChooser.Choose(x => x.LeftAudiogramData));
            propertyFactory.CreateProperty(LeftIntensityPropertyName, out leftIntensityProperty, initialValueChooser.Choose(x => x.LeftIntensity));
            propertyFactory.CreateProperty(RightIntensityPropertyName, out rightIntensityProperty, initialValueChooser.Choose(x => x.RightIntensity));
            propertyFactory.CreateProperty(ActThresholdPropertyName, out actThresholdProperty, initialValueChooser.Choose(x => x.ACTThreshold));
            propertyFactory.CreateProperty(PointsPropertyName, out pointsProperty, initialValueChooser.Choose(x => x.Points));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Only the factory is asked; the base's own state plays no part in emptiness.
        /// </summary>
        public override bool IsEmpty => propertyFactory.IsEmpty();

        public override TestType TestType => TestType.ACT;

        /// <summary>
        /// The same moniker Serialize writes as the serializer name.
        /// </summary>
        public override string TestDescription => AcousticContrastThresholdTest.Moniker;

        public string ShortDateString => CreationDate.ToShortDateString();

        /// <summary>
        /// Every accessor below reads and writes its Property&lt;T&gt;.Value, not a plain field, so
        /// values stay in the factory that compares, hashes and serializes them.
        /// </summary>
        public Ear Channel1EarSide
        {
            get { return channel1EarSideProperty.Value; }
            set { channel1EarSideProperty.Value = value; }
        }

        public Ear Channel2EarSide
        {
            get { return channel2EarSideProperty.Value; }
            set { channel2EarSideProperty.Value = value; }
        }

        public SignalOutputType Channel1SignalOutput
        {
            get { return channel1SignalOutputProperty.Value; }
            set { channel1SignalOutputProperty.Value = value; }
        }

        public SignalOutputType Channel2SignalOutput
        {
            get { return channel2SignalOutputProperty.Value; }
            set { channel2SignalOutputProperty.Value = value; }
        }

        /// <summary>
        /// Transducer ids are kept as plain strings and are not parsed here.
        /// </summary>
        public string Channel1TransducerGuid
        {
            get { return channel1TransducerGuidProperty.Value; }
            set { channel1TransducerGuidProperty.Value = value; }
        }

        public string Channel2TransducerGuid
        {
            get { return channel2TransducerGuidProperty.Value; }
            set { channel2TransducerGuidProperty.Value = value; }
        }

        public string RightAudiogramData
        {
            get { return rightAudiogramDataProperty.Value; }
            set { rightAudiogramDataProperty.Value = value; }
        }

        public string LeftAudiogramData
        {
            get { return leftAudiogramDataProperty.Value; }
            set { leftAudiogramDataProperty.Value = value; }
        }

        public int LeftIntensity
        {
            get { return leftIntensityProperty.Value; }
            set { leftIntensityProperty.Value = value; }
        }

        public int RightIntensity
        {
            get { return rightIntensityProperty.Value; }
            set { rightIntensityProperty.Value = value; }
        }

        public double ACTThreshold
        {
            get { return actThresholdProperty.Value; }
            set { actThresholdProperty.Value = value; }
        }

        /// <summary>
        /// The points are held as one string; no structure is imposed on it in this class.
        /// </summary>
        public string Points
        {
            get { return pointsProperty.Value; }
            set { pointsProperty.Value = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fixes the lambda's parameter type to this class so the static name fields above can name
        /// its properties.
        /// </summary>
        private static string GetPropertyName(Expression<Func<AcousticContrastThresholdTest, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The is test also holds for any derived type, since this partial class is not sealed.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            return other is AcousticContrastThresholdTest;
        }

        /// <summary>
        /// A copy made through the copy constructor, so the base and every property start from this
        /// instance's values.
        /// </summary>
        public override ITest Clone()
        {
            return new AcousticContrastThresholdTest(this);
        }

        public override void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored, unlike the constructors, which verify their mandatory
            // arguments.
            if (serializer is null)
            {
                return;
            }

            base.Serialize(serializer);

            // The properties are written after the base data; the name and version are set only
            // once both are done.
            propertyFactory.Serialize(serializer);
            serializer.Name = AcousticContrastThresholdTest.Moniker;
            SerializableUtil.WriteVersion(serializer, AcousticContrastThresholdTest.VersionValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The pattern also binds other, so the factories of both instances can be compared
            // below.
            if (!(obj is AcousticContrastThresholdTest other))
            {
                return false;
            }

            // Both the base and the factory must agree; GetHashCode combines the same two parts so
            // equal objects hash alike.
            return base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            // Only the type name and id appear, e.g. "AcousticContrastThresholdTest: Id = 42", not
            // the property values.
            return string.Format(@"{0}: Id = {1}", typeof(AcousticContrastThresholdTest).Name, EntityId);
        }

        public override string CreateStateSnapshot()
        {
            // The base snapshot comes first, then the factory's text, joined by a comma.
            return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        public override bool IsChanged()
        {
            // The factory is asked only when the base reports no change.
            return base.IsChanged() || propertyFactory.IsChanged();
        }

        public override bool IsChanged(string propertyName)
        {
            // Names of this class's properties are the constants above; the base is checked first,
            // then the factory.
            return base.IsChanged(propertyName) || propertyFactory.IsChanged(propertyName);
        }

        public override void ResetIsChanged()
        {
            // Both levels must be cleared, or IsChanged would still report the part that was left.
            base.ResetIsChanged();

            propertyFactory.ResetIsChanged();
        }

        private static IValueChooser<IAcousticContrastThresholdTest> CreateValueChooser(IObjectSource objectSource)
        {
            // An exact string match: any other stored version, e.g. "1.1", falls through to the
            // exception below.
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<AcousticContrastThresholdTest>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.ACTTestPhrase);
        }

        public override void Dispose()
        {
            // The factory is released before the base, the reverse of construction, where the base
            // constructor ran before CtorHelper.
            propertyFactory.Dispose();
            base.Dispose();
        }

        #endregion
    }
}
