namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.Properties;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;

    public partial class QuickSinTest : Audiometry, IQuickSinTest
    {
        /// <summary>
        /// The moniker for the serialized object
        /// </summary>
        public const string Moniker = "QuickSIN";

        /// <summary>
        /// Version String for this class
        /// </summary>
        private const string VersionValue = "1.2";

        /// <summary>
        /// The property name for the measured values
        /// </summary>
        public static readonly string MeasuredName = GetPropertyName(x => x.Measured);

        /// <summary>
        /// The property name for the Group 1 results
        /// </summary>
        public static readonly string Group1PropertyName = GetPropertyName(x => x.Group1);

        /// <summary>
        /// The property name for the Group 2 results
        /// </summary>
        public static readonly string Group2PropertyName = GetPropertyName(x => x.Group2);

        /// <summary>
        /// The property factory for this object. This handles all of the reads and writes to the properties in the object
        /// while preserving the NotifyPropetyChanged behavior needed for data binding.
        /// </summary>
        private PropertyFactory<QuickSinTest> propertyFactory;

        /// <summary>
        /// The Quick Sin data
        /// </summary>
        private Property<IEnumerable<QuickSinMeasured>> measuredProperty;

        /// <summary>
        /// Holds the QuickSin Group 1 data
        /// </summary>
        private Property<QuickSinGroup> group1Property;

        /// <summary>
        /// Holds the Quick SIn Group 2 data
        /// </summary>
        private Property<QuickSinGroup> group2Property;

        /// <summary>
        /// Initializes a new instance of the QuickSinTest class with default values.
        /// </summary>
        /// <remarks>
        /// The explicit default constructor allows us to have a public default ctor without allowing 
        /// the derived classes from using the parameterized constructors.
        /// </remarks>
        public QuickSinTest()
        {
            // The default test starts with an empty measured list and two groups named "Group1"
            // and "Group2", so a new test already has both groups in place before any data is
            // entered.
            Initializer initializer = new Initializer
            {
                Measured = new List<QuickSinMeasured>(),
                Group1 = new QuickSinGroup { GroupName = "Group1"},
                Group2 = new QuickSinGroup() {GroupName = "Group2"}
            };
            // CtorHelper is not shown here; the initializer supplies every starting value it reads
            // through the value chooser.
            this.CtorHelper(new DelegateValueChooser<IQuickSinTest>(initializer));
        }

        /// <summary>
        /// Initializes a new instance of the QuickSin class by copying another.
        /// </summary>
        /// <param name="other">The other QuickSin</param>
        /// <exception cref="ArgumentNullException">If other is null</exception>
        public QuickSinTest(QuickSinTest other)
            : base(other)
        {
            // A null source throws ArgumentNullException here, but only after the base copy
            // constructor has already run with the same argument.
            this.CtorHelper(new DelegateValueChooser<QuickSinTest>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Initializes a new instance of the QuickSin class by deserializing it from an object source.
        /// </summary>
        /// <param name="objectSource">
        /// The object source from which the data needed to construct 
        /// the QuickSin is taken.
        /// </param>
        /// <exception cref="ArgumentNullException">If objectSource is null</exception>
        public QuickSinTest(IObjectSource objectSource)
            : base(objectSource)
        {
            // The version check happens inside CreateValueChooser, so an unknown version throws
            // before any property of this object is created.
            this.CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<IQuickSinTest> initialValueChooser)
        {
            this.propertyFactory = new PropertyFactory<QuickSinTest>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(MeasuredName, out this.measuredProperty, initialValueChooser.Choose(x => x.Measured));
            this.propertyFactory.CreateProperty(Group1PropertyName, out this.group1Property,
                initialValueChooser.ChooseSerializable(x => x.Group1, typeof(QuickSinGroup)));
            this.propertyFactory.CreateProperty(Group2PropertyName, out this.group2Property,
                initialValueChooser.ChooseSerializable(x => x.Group2, typeof(QuickSinGroup)));
        }

        /// <summary>
        /// Gets the Quick Sin Measured
        /// </summary>
        public IEnumerable<QuickSinMeasured> Measured
        {
            get { return this.measuredProperty.Value; }
            set { this.measuredProperty.Value = value; }
        }

        /// <summary>
        /// Gets the Group 1 results
        /// </summary>
        public QuickSinGroup Group1
        {
            get { return this.group1Property.Value;  }
            set { this.group1Property.Value = value; }
        }

        /// <summary>
        /// Gets the Group 2 results
        /// </summary>
        public QuickSinGroup Group2
        {
            get { return this.group2Property.Value; }
            set { this.group2Property.Value = value; }
        }
        /// <summary>
        /// Gets a value indicating whether the test object is empty
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                // Emptiness depends only on the properties held by the property factory; the base
                // class state does not count toward it.
                return this.propertyFactory.IsEmpty();
            }
        }

        /// <summary>
        /// Gets the type name of this audiometry test. The type name of this object indicates
        /// that this test has all of the features of a standard audiometry speech in noise test.
        /// </summary>
        public override TestType TestType
        {
            get { return TestType.QuickSin; }
        }

        /// <summary>
        /// Gets the creation date of this audiometry as a short string.
        /// </summary>
        public string ShortDateString
        {
            get { return this.CreationDate.ToShortDateString(); }
        }

        /// <summary>
        /// Retrieves the property name
        /// </summary>
        /// <param name="propertyExpression">the property expression to evaluate</param>
        /// <returns>a string that cooresponds to the property value</returns>
        private static string GetPropertyName(Expression<Func<QuickSinTest, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName<QuickSinTest>(propertyExpression);
        }

        /// <summary>
        /// The two objects are kind-equal if their type (e.g. the Kind) are equal.
        /// </summary>
        /// <param name="other">The other object</param>
        /// <returns>True if both objects have the same kind. False otherwise.</returns>
        public override bool IsSameKind(IKind other)
        {
            // Any QuickSinTest counts as the same kind, whatever its data, and this includes
            // derived types.
            return other is QuickSinTest;
        }

        /// <summary>
        /// Gets the test type description string
        /// </summary>
        public override string TestDescription
        {
            get { return Resources.QuickSINPhrase; }
        }

        /// <summary>
        /// Makes a distinct, deep copy of this object.
        /// </summary>
        /// <returns>
        /// A new object that is a deep copy of this Audiometry and its properties.
        /// </returns>
        public override ITest Clone()
        {
            // The copy constructor does the work, so the depth of the copy depends on how that
            // constructor copies each property.
            return new QuickSinTest(this);
        }

        /// <summary>
        /// Serializes the audiometry to the specified output source
        /// </summary>
        /// <param name="serializer">
        /// Provides a place to output the data needed to restore the 
        /// audiometry to the object source.
        /// </param>
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer makes this a silent no-op rather than throwing, so nothing is
            // written at all.
            if (serializer == null)
            {
                return;
            }

            // Base data is written first, then this class's properties, and only then the name and
            // version; any reader of this format must follow the same order.
            base.Serialize(serializer);

            this.propertyFactory.Serialize(serializer);

            // Store Moniker/Version so we can recongnize the data during deserialization
            serializer.Name = Moniker; // moniker
            // The version written here is the one CreateValueChooser compares against on load, so
            // raising VersionValue means adding a branch there for the old value.
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the QuickSinTest.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the QuickSinTest.</param>
        /// <returns>True if the specified object equal to the QuickSinTest. Otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Checking for the same reference first skips the full property comparison.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            QuickSinTest other = obj as QuickSinTest;
            // Equality needs both the base fields and every factory property to match; GetHashCode
            // combines the same two parts, so the two methods must change together.
            return other != null
                && base.Equals(obj)
                && this.propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Returns a System.String that represents the current QuickSinTest.
        /// </summary>
        /// <returns>A string that represents the current QuickSinTest.</returns>
        public override string ToString()
        {
            return string.Format("{0}: Id = {1}", typeof(QuickSinTest).Name, this.EntityId);
        }

        /// <summary>
        /// Creates a state snapshot of this object, combining the base snapshot
        /// with the values of this object's properties.
        /// </summary>
        /// <returns>A comma separated string describing the object's state.</returns>
        public override string CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(
                base.CreateStateSnapshot(),
                this.propertyFactory.ToString());
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns> a hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // hashcodes are usually a combination of each property's hashcode.
            return ObjectUtil.CalculateHashCode(
                base.GetHashCode(),
                this.propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Determines whether any of this object's inspected properties have changed.
        /// </summary>
        /// <returns>true if any property has changed. Otherwise, false.</returns>
        public override bool IsChanged()
        {
            // A change in either the base fields or any factory property marks the whole test as
            // changed.
            return base.IsChanged() || this.propertyFactory.IsChanged();
        }

        /// <summary>
        /// Determines whether any of this object's inspected properties have changed.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property to inspect. 
        /// </param>
        /// <returns>true if the property has changed. Otherwise, false.</returns>
        public override bool IsChanged(string propertyName)
        {
            // The base is asked first, and the factory is consulted only when the base does not
            // report the named property as changed.
            return base.IsChanged(propertyName) || this.propertyFactory.IsChanged(propertyName);
        }

        /// <summary>
        /// Resets the cached "IsChanged" state of this object and its properties.
        /// </summary>
        public override void ResetIsChanged()
        {
            // Both layers must be reset, or IsChanged would keep returning true from whichever
            // layer was skipped.
            base.ResetIsChanged();
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Create a value chooser from the specified object source.
        /// </summary>
        /// <param name="objectSource">the object source from where to construct the value chooser</param>
        /// <returns>an IValueChooser<IQuickSinTest></returns>
        private static IValueChooser<IQuickSinTest> CreateValueChooser(IObjectSource objectSource)
        {
            string versionAsString = SerializableUtil.ReadVersion(objectSource);
            // Data at the current version is read directly through the deserializer.
            if (versionAsString == VersionValue)
            {
                return new DeserializerValueChooser<QuickSinTest>(objectSource);
            }
            else if (versionAsString == "1.1")
            {
                // Version 1.1 data stored one signal-to-noise value per ear; it is read with the
                // old reader and mapped into the new group structure.
                QuickSinTest11 quicksin11 = new QuickSinTest11(objectSource);

                // Each old value becomes the BasicSNRLossAvg of its ear. For example, a 1.1
                // right-ear value of 3.5 becomes Group1.CalculatedValues.RightEar.BasicSNRLossAvg
                // = 3.5.
                QuickSinCalculated calculated = new QuickSinCalculated
                {
                    RightEar = new QuickSinEar { BasicSNRLossAvg = quicksin11.RightEarSignalToNoiseRatio },
                    LeftEar = new QuickSinEar { BasicSNRLossAvg = quicksin11.LeftEarSignalToNoiseRatio },
                    BothEars = new QuickSinEar { BasicSNRLossAvg = quicksin11.BothEarsSignalToNoiseRatio }
                };
                // Measured is left unset, so it stays null for converted data; code that reads
                // Measured must allow for null. Only Group1 receives the converted values.
                Initializer initializer = new Initializer
                {
                    // Note the measured is null because it was not date in the V1.1 object
                    Group1 = new QuickSinGroup { GroupName = "Group1", CalculatedValues = calculated },
                    Group2 = new QuickSinGroup{ GroupName = "Group2" }
                };

                return new DelegateValueChooser<IQuickSinTest>(initializer);
            }

            // Any version other than the current one or "1.1", including a missing version, is
            // refused here.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.StandardorHighFrequencyAudiometeryPhrase);
        }

        /// <summary>
        /// Disposes any managed and unmanaged properties
        /// </summary>
        public override void Dispose()
        {
            // The base and the factory are disposed first, then the child groups; the null checks
            // allow groups that were set to null.
            base.Dispose();
            this.propertyFactory.Dispose();
            this.Group1?.Dispose();
            this.Group2?.Dispose();
            // The measured items are disposed and then replaced with an empty list, so the
            // property no longer exposes disposed items.
            if (this.measuredProperty.Value != null)
            {
                foreach (QuickSinMeasured item in this.measuredProperty.Value)
                {
                    item.Dispose();
                }

                this.measuredProperty.Value = new List<QuickSinMeasured>();
            }
        }

        /// <summary>
        /// The class that allows for construction for the ValueChooser
        /// </summary>
        private class Initializer : IQuickSinTest
        {
            /// <summary>
            /// Gets or sets the measued
            /// </summary>
            public IEnumerable<QuickSinMeasured> Measured { get; set; }

            /// <summary>
            /// Gets or sets the Group 1 results
            /// </summary>
            public QuickSinGroup Group1 { get; set; }

            /// <summary>
            /// Gets or sets the Group 2 results
            /// </summary>
            public QuickSinGroup Group2 { get; set; }
        }
    }
}
