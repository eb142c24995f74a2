using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
   /// <summary>
   /// ETF patulous tympanometry test
   /// </summary>
    public class EtfPatulousTympanometry : Tympanometry, IEtfPatulousTympanometry
    {
        public const string Moniker = "EtfPatulousTympanometry";

        /// <summary>
        /// The property name constants are the keys under which the factory registers, notifies and
        /// serializes each property; renaming a property changes its key.
        /// </summary>
        public static readonly string AutoSequencePropertyName =
           TypeUtil.GetPropertyName<EtfPatulousTympanometry>(p => p.AutoSequence);

        public static readonly string ClickRatePropertyName =
            TypeUtil.GetPropertyName<EtfPatulousTympanometry>(p => p.ClickRate);

        public static readonly string EtfPatulousDataPropertyName =
            TypeUtil.GetPropertyName<EtfPatulousTympanometry>(p => p.EtfPatulousData);

        public static readonly string InvertedPropertyName =
            TypeUtil.GetPropertyName<EtfPatulousTympanometry>(p => p.Inverted);

        public static readonly string ReflexResultPropertyName =
            TypeUtil.GetPropertyName<EtfPatulousTympanometry>(p => p.ReflexTestResult);

        public static readonly string TestErrorCodePropertyName =
            TypeUtil.GetPropertyName<EtfPatulousTympanometry>(p => p.TestErrorCode);


        /// <summary>
        /// Static helper <see cref="IComparer{T}.Compare(T,T)"/> implementation on <see cref="EtfPatulousTympanometry.EntityId"/>
        /// </summary>
        /// <typeparam name="T">Type of the compared tests</typeparam>
        public class EtfPatulousTympanometryComparer<T> : IComparer<T>
            where T : EtfPatulousTympanometry
        {
            #region IComparer<T> Members

            /// <summary>
            /// Static helper <see cref="IComparer{T}.Compare(T,T)"/> implementation on <see cref="EtfPatulousTympanometry.EntityId"/>
            /// </summary>
            public int Compare(T x, T y)
            {
                // Two null tests compare equal; otherwise a null test sorts before any non-null
                // test.
                if (Equals(x, null) && Equals(y, null)) return 0;

                if (Equals(x, null)) return -1;

                if (Equals(y, null)) return 1;

                // Ordering uses EntityId alone, so tests with equal ids compare as 0 even if their
                // other properties differ.
                return x.EntityId.CompareTo(y.EntityId);
            }

            #endregion
        }
        /// <summary>
        /// Written by Serialize as this type's format version.
        /// </summary>
        private const string VersionValue = "1.0";
        private PropertyFactory<EtfPatulousTympanometry> propertyFactory;
        private Property<OnOff> autoSequenceProperty;
        private Property<int> clickRateProperty;
        private Property<IEnumerable<EtfPatulousData>> etfPatulousDataProperty;
        private Property<bool> invertedProperty;
        private Property<ReflexTestResults> reflexResultProperty;
        private Property<TestErrorCode> testErrorCodeProperty;

        /// <summary>
        /// Default c'tor
        /// </summary>
        public EtfPatulousTympanometry()
        {
            CtorHelper(new DelegateValueChooser<EtfPatulousTympanometry>(null));
        }

        /// <summary>
        /// Copy c'tor
        /// </summary>
        /// <param name="other">Item to copy</param>
        public EtfPatulousTympanometry(EtfPatulousTympanometry other) : base(other)
        {
            // The argument check runs only after base(other) has already received the same
            // argument.
            CtorHelper(
                new DelegateValueChooser
                    <EtfPatulousTympanometry>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="objectSource">Serialized Data</param>
        public EtfPatulousTympanometry(IObjectSource objectSource) : base(objectSource)
        {
            CtorHelper(
                new DeserializerValueChooser
                    <EtfPatulousTympanometry>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// All three constructors come through here. The chooser supplies each starting value: the
        /// copy source's value, the deserialized value, or, with a null source, the chooser's
        /// default.
        /// </summary>
        private void CtorHelper(IValueChooser<EtfPatulousTympanometry> valueChooser)
        {
            // Property change notifications are routed to OnPropertyChangedEvent; the factory also
            // drives serialization, hashing and disposal below, so every property must be created
            // through it.
            propertyFactory = new PropertyFactory<EtfPatulousTympanometry>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(AutoSequencePropertyName, out autoSequenceProperty,
                valueChooser.Choose(p => p.AutoSequence));
            propertyFactory.CreateProperty(ClickRatePropertyName, out clickRateProperty,
                valueChooser.Choose(p => p.ClickRate));
            propertyFactory.CreateProperty(EtfPatulousDataPropertyName, out etfPatulousDataProperty,
                valueChooser.Choose(p => p.EtfPatulousData));
            propertyFactory.CreateProperty(InvertedPropertyName, out invertedProperty,
                valueChooser.Choose(p => p.Inverted));
            propertyFactory.CreateProperty(ReflexResultPropertyName, out reflexResultProperty,
                valueChooser.Choose(p => p.ReflexTestResult));
            propertyFactory.CreateProperty(TestErrorCodePropertyName, out testErrorCodeProperty,
                valueChooser.Choose(p => p.TestErrorCode));

            // A null data list is replaced with an empty one, so EtfPatulousData is non-null once
            // construction finishes, whichever constructor ran, including when a copied or
            // deserialized value was null.
            if (EtfPatulousData == null)
            {
                etfPatulousDataProperty.Value = new List<EtfPatulousData>();
            }
        }

        /// <summary>
        /// Property holding the auto sequence state
        /// </summary>
        public OnOff AutoSequence
        {
            get => autoSequenceProperty.Value;
            set => autoSequenceProperty.Value = value;
        }

        /// <summary>
        /// Property holding the click rate
        /// </summary>
        public int ClickRate
        {
            get => clickRateProperty.Value;
            set => clickRateProperty.Value = value;
        }

        /// <summary>
        /// Property holding the list of ETF patulous data
        /// </summary>
        public IEnumerable<EtfPatulousData> EtfPatulousData
        {
            get => etfPatulousDataProperty.Value;
            set => etfPatulousDataProperty.Value = value;
        }

        /// <summary>
        /// Property holding the Inverted state
        /// </summary>
        public bool Inverted
        {
            get => invertedProperty.Value;
            set => invertedProperty.Value = value;
        }


        /// <summary>
        /// Check if this object contains empty data
        /// </summary>
        public override bool IsEmpty => false;

        /// <summary>
        /// Property holding the reflex stimulated shift result
        /// </summary>
        public ReflexTestResults ReflexTestResult
        {
            get => reflexResultProperty.Value;
            set => reflexResultProperty.Value = value;
        }

        /// <summary>
        /// Property holding the test error code
        /// </summary>
        public TestErrorCode TestErrorCode
        {
            get => testErrorCodeProperty.Value;
            set => testErrorCodeProperty.Value = value;
        }

        /// <summary>
        /// Property holding the description of the test
        /// </summary>
        public override string TestDescription =>
            string.Format(Resources.PatulousETFTestDescriptionPhrase);

        /// <summary>
        /// Default comparer for ordering <see cref="EtfPatulousTympanometry.EntityId"/>
        /// </summary>
        public static IComparer<EtfPatulousTympanometry> EntityIdComparer =>
            new EtfPatulousTympanometryComparer<EtfPatulousTympanometry>();

        /// <summary>
        /// Creates a new instance of this object with same type
        /// </summary>
        public override ITest Clone()
        {
            // The copy goes through the copy constructor, so the base part and every factory
            // property are taken from this instance.
            return new EtfPatulousTympanometry(this);
        }


        /// <summary>
        /// String representation of this instance
        /// </summary>
        public override string ToString()
        {
            // typeof is used rather than GetType(), so subclasses print this class name as well.
            var thisType = typeof(EtfPatulousTympanometry);

            return
                $"{thisType.Name}: Entity Id = {EntityId}";
        }

        /// <summary>
        /// Returns the hashcode for this object.
        /// </summary>
        /// <returns>The hashcode for this object.</returns>
        public override int GetHashCode()
        {
            // The hash combines the base hash with the factory's string form, so it follows
            // property values only as far as that string reflects them.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.ToString());
        }

        /// <summary>
        /// Serialize this object
        /// </summary>
        /// <param name="serializer">Serializer</param>
        public override void Serialize(ISerializer serializer)
        {
            // With a null serializer, nothing is written, the base part included, and no exception
            // is raised.
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            // Property values are written after the base data and before the moniker and version;
            // a reader of this format relies on that order.
            propertyFactory.Serialize(serializer);

            // The serializer name is set to Moniker after the base has written its data, so this
            // type's name replaces any name set by the base.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Object release
        /// </summary>
        public override void Dispose()
        {
            // The base is released first, then the factory that owns the property objects.
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
