namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq.Expressions;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Properties;

    /// <summary>
    /// Represents one MultiHz Tympanometry test
    /// </summary>
    public class MultiHzTympanometry : TympanometryMultiHzProperties, ICustomSerializableEx
    {
        /// <summary>
        /// A unique string associated with the class of objects represented by this entity
        /// </summary>
        public const string Moniker = "MultiHzTympanometry";

        /// <summary>
        /// The version of this entity's serialized data
        /// </summary>
        private const string VersionValue = "1.0";

        /// <summary>
        /// IsComplete property name
        /// </summary>
        public static readonly string IsCompletePropertyName = GetPropertyName(x => x.IsComplete);

        /// <summary>
        /// StartPressure property name
        /// </summary>
        public static readonly string StartPressurePropertyName = GetPropertyName(x => x.StartPressure);

        /// <summary>
        /// PressureRange property name
        /// </summary>
        public static readonly string PressureRangePropertyName = GetPropertyName(x => x.PressureRange);

        /// <summary>
        /// PressureRate property name
        /// </summary>
        public static readonly string PressureRatePropertyName = GetPropertyName(x => x.PressureRate);

        /// <summary>
        /// ClientAge property name
        /// </summary>
        public static readonly string ClientAgePropertyName = GetPropertyName(x => x.ClientAge);

        /// <summary>
        /// Frequencies property name
        /// </summary>
        public static readonly string FrequenciesPropertyName = GetPropertyName(x => x.Frequencies);

        /// <summary>
        /// StandardTympanometry property name
        /// </summary>
        public static readonly string StandardTympanometryPropertyName = GetPropertyName(x => x.StandardTympanometry);

        /// <summary>
        /// Delta property name
        /// </summary>
        public static readonly string DeltaPropertyName = GetPropertyName(x => x.Delta);

        /// <summary>
        /// Resonance Tympanometry property name
        /// </summary>
        public static readonly string ResonanceTympanometryPropertyName = GetPropertyName(x => x.ResonanceTympanometry);

        /// <summary>
        /// SavedTympanometries property name
        /// </summary>
        public static readonly string SavedTympanometriesPropertyName = GetPropertyName(x => x.SavedTympanometries);

        /// <summary>
        /// MultiHzLiveTympanometry property name
        /// </summary>
        public static readonly string MultiHzLiveTympanometryPropertyName = GetPropertyName(x => x.MultiHzLiveTympanometry);

        /// <summary>
        /// MultiHzRawTympanometries property name
        /// </summary>
        public static readonly string MultiHzRawTympanometriesPropertyName = GetPropertyName(x => x.MultiHzRawTympanometries);

        /// <summary>
        /// Encapsulates the management of this class's properties
        /// </summary>
        private PropertyFactory<MultiHzTympanometry> propertyFactory;
        /// <summary>
        /// Indicates whether the test is complete
        /// </summary>
        private Property<bool> isCompleteProperty;

        /// <summary>
        /// The start pressure of the test
        /// </summary>
        private Property<Pressure> startPressureProperty;

        /// <summary>
        /// The pressure range of the test
        /// </summary>
        private Property<PressureRange> pressureRangeProperty;

        /// <summary>
        /// The rate at which the pressure changes
        /// </summary>
        private Property<PressureRate> pressureRateProperty;

        /// <summary>
        /// The age of the person under test
        /// </summary>
        private Property<SuiteClientAge> clientAgeProperty;

        /// <summary>
        /// The selected frequencies
        /// </summary>
        private Property<string> frequenciesProperty;

        /// <summary>
        /// Is the Standard Multi-Hz Tympanometry
        /// </summary>
        private Property<MultiHzStandardTympanometry> standardTympanometryProperty;

        /// <summary>
        /// Is the Multi-Hz Delta
        /// </summary>
        private Property<MultiHzDelta> deltaProperty;

        /// <summary>
        /// Is the Resonance Tympanometry
        /// </summary>
        private Property<MultiHzResonanceTympanometry> resonanceTympanometryProperty;

        /// <summary>
        /// A collection of Multi-Hz Standard Tympanometry results
        /// </summary>
        private Property<ObservableCollection<MultiHzStandardTympanometry>> savedTympanometriesProperty;

        /// <summary>
        /// The Multi-Hz Live Tympanometry result
        /// </summary>
        private Property<MultiHzRawTympanometry> multiHzLiveTympanometryProperty;

        /// <summary>
        /// The Multi-Hz Live Tympanometry results for the graph
        /// </summary>
        private Property<ObservableCollection<MultiHzRawTympanometry>> multiHzRawTympanometriesProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiHzTympanometry"/> class
        /// </summary>
        public MultiHzTympanometry()
        {
            // A chooser over a null source supplies default values for every property of a new
            // test.
            this.CtorHelper(new DelegateValueChooser<MultiHzTympanometry>((MultiHzTympanometry)null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiHzTympanometry"/> class
        /// </summary>
        /// <param name="other">
        /// A MultiHzTympanometry object whose values will be copied
        /// </param>
        public MultiHzTympanometry(MultiHzTympanometry other)
            : base(other)
        {
            // Throws for a null source before any property is copied. The base constructor has
            // already run with the same argument.
            this.CtorHelper(new DelegateValueChooser<MultiHzTympanometry>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiHzTympanometry"/> class
        /// </summary>
        /// <param name="objectSource">
        /// Abstraction for deserialization
        /// </param>
        public MultiHzTympanometry(IObjectSource objectSource)
            : base(objectSource)
        {
            // Checks the stored version before any property is read, so data of another version
            // fails here and not halfway through construction.
            DeserializerValueChooser<MultiHzTympanometry> chooser = CreateValueChooser(
                ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
            this.CtorHelper(chooser);
            // Runs only after every property exists, so completion work on the chooser can see a
            // fully built instance.
            chooser.OnCompletion(this);
            // Loading sets every property, so the change flags are cleared here. A freshly loaded
            // test then reads as unchanged.
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Gets the description of this test
        /// </summary>
        public override string TestDescription
        {
            get
            {
                // Formats the resource phrase with no arguments, so the phrase must not hold
                // format placeholders.
                return string.Format(Resources.MultiHzTestDescriptionPhrase);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this object has any valuable data
        /// </summary>
        public override bool IsEmpty => false;

        /// <summary>
        /// Gets or sets a value indicating whether the test is complete
        /// </summary>
        public bool IsComplete
        {
            get
            {
                return this.isCompleteProperty.Value;
            }

            set
            {
                this.isCompleteProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the start pressure of the test
        /// </summary>
        public Pressure StartPressure
        {
            get { return this.startPressureProperty.Value; }
            set { this.startPressureProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the pressure range of the test
        /// </summary>
        public PressureRange PressureRange
        {
            get { return this.pressureRangeProperty.Value; }
            set { this.pressureRangeProperty.Value = value; }
        }


        /// <summary>
        /// Gets or sets the rate of change of the the pressure during the test
        /// </summary>
        public PressureRate PressureRate
        {
            get { return this.pressureRateProperty.Value; }
            set { this.pressureRateProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the age of the person under test
        /// </summary>
        public SuiteClientAge ClientAge
        {
            get { return this.clientAgeProperty.Value; }
            set { this.clientAgeProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the Multi-Hz Standard Tympanometry
        /// </summary>
        public MultiHzStandardTympanometry StandardTympanometry
        {
            get { return this.standardTympanometryProperty.Value; }
            set
            {
                this.standardTympanometryProperty.Value = value;
                // Every assigned standard result is stamped as the Standard sub-test, whatever
                // type it had before. Null is stored without stamping.
                if (this.standardTympanometryProperty.Value != null)
                {
                    this.standardTympanometryProperty.Value.MultiHzSubTestType = MultiHzSubTestType.Standard;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Multi-Hz Delta
        /// </summary>
        public MultiHzDelta Delta
        {
            get { return this.deltaProperty.Value; }
            set { this.deltaProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the Multi-Hz Resonance Tympanometry
        /// </summary>
        public MultiHzResonanceTympanometry ResonanceTympanometry
        {
            get { return this.resonanceTympanometryProperty.Value; }
            set { this.resonanceTympanometryProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the collection of Multi-Hz Standard Tympanometry tests
        /// </summary>
        public ObservableCollection<MultiHzStandardTympanometry> SavedTympanometries
        {
            get
            {
                return this.savedTympanometriesProperty.Value;
            }

            set
            {
                this.savedTympanometriesProperty.Value = value;
                // The index in the collection decides the sub-test type. Position 0 becomes
                // SavedTymp1, position 1 SavedTymp2 and position 2 SavedTymp3. Items past the
                // third, and null items, are left unchanged. Adding items to the same collection
                // later does not stamp them, because this runs only on assignment.
                if (this.savedTympanometriesProperty.Value != null && this.savedTympanometriesProperty.Value.Count > 0)
                {
                    for (int i = 0; i < value.Count; i++)
                    {
                        var tympanometry = this.savedTympanometriesProperty.Value[i];
                        if (tympanometry != null)
                        {
                            if (i == 0)
                            {
                                this.savedTympanometriesProperty.Value[i].MultiHzSubTestType = MultiHzSubTestType.SavedTymp1;
                            }

                            if (i == 1)
                            {
                                this.savedTympanometriesProperty.Value[i].MultiHzSubTestType = MultiHzSubTestType.SavedTymp2;
                            }

                            if (i == 2)
                            {
                                this.savedTympanometriesProperty.Value[i].MultiHzSubTestType = MultiHzSubTestType.SavedTymp3;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the Multi-Hz Live Tympanometry test
        /// </summary>
        public MultiHzRawTympanometry MultiHzLiveTympanometry
        {
            get
            {
                // Null-conditional access lets CtorHelper read this before the property is
                // created.
                return this.multiHzLiveTympanometryProperty?.Value;
            }

            set
            {
                this.multiHzLiveTympanometryProperty.Value = value;
                // A live result assigned here is always retyped as LiveTympanometry.
                if (this.multiHzLiveTympanometryProperty.Value != null)
                {
                    this.multiHzLiveTympanometryProperty.Value.MultiHzSubTestType = MultiHzSubTestType.LiveTympanometry;
                }
            }
        }

        /// <summary>
        /// Gets or sets the collection of Multi-Hz Live Tympanometry tests
        /// </summary>
        public ObservableCollection<MultiHzRawTympanometry> MultiHzRawTympanometries
        {
            get
            {
                return this.multiHzRawTympanometriesProperty.Value;
            }

            set
            {
                this.multiHzRawTympanometriesProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected frequency in the UI
        /// </summary>
        public string Frequencies
        {
            get { return this.frequenciesProperty.Value; }
            set { this.frequenciesProperty.Value = value; }
        }

        #region Method

        /// <summary>
        /// Returns the name of the property described by a lambda expression
        /// </summary>
        /// <param name="propertyExpression">
        /// An expression that references a property
        /// </param>
        /// <returns>
        /// The name of the property
        /// </returns>
        private static string GetPropertyName(Expression<Func<MultiHzTympanometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Provides external de-serialization instructions to the serialization abstraction
        /// </summary>
        /// <param name="serializer">
        /// Abstraction for serialization
        /// </param>
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing and raises no error.
            if (serializer == null)
            {
                return;
            }

            // Base fields are written first, then this class's properties. The name and version
            // are set last and apply to the whole record.
            base.Serialize(serializer);
            this.propertyFactory.Serialize(serializer);
            serializer.Name = MultiHzTympanometry.Moniker;
            // Writes the version that CreateValueChooser later requires. Raising VersionValue
            // makes data saved under the old value unreadable by this class.
            SerializableUtil.WriteVersion(serializer, MultiHzTympanometry.VersionValue);
        }

        /// <summary>
        /// Verifies whether the other entity is of the same kind
        /// </summary>
        /// <param name="other">
        /// The entity against which to test
        /// </param>
        /// <returns>
        /// True if kind is same
        /// </returns>
        public override bool IsSameKind(IKind other)
        {
            MultiHzTympanometry otherObject = other as MultiHzTympanometry;

            bool standardTympanometryEquivalenceCheck = false;
            bool isDeltaSame = false;
            bool isResonanceTympanometrySame = false;
            bool savedTympanometryEquivalenceCheck = false;
            bool savedTymp1EquivalenceCheck = false;
            bool savedTymp2EquivalenceCheck = false;
            bool savedTymp3EquivalenceCheck = false;

            if (otherObject != null)
            {
                // For each sub-result, both null counts as the same, exactly one null counts as
                // different, and otherwise the sub-result's own IsSameKind decides.
                if (this.StandardTympanometry == null && otherObject.StandardTympanometry == null)
                {
                    standardTympanometryEquivalenceCheck = true;
                }

                if ((this.StandardTympanometry == null && otherObject.StandardTympanometry != null) || (this.StandardTympanometry != null && otherObject.StandardTympanometry == null))
                {
                    standardTympanometryEquivalenceCheck = false;
                }

                if (this.StandardTympanometry != null && otherObject.StandardTympanometry != null)
                {
                    standardTympanometryEquivalenceCheck = this.StandardTympanometry.IsSameKind(otherObject.StandardTympanometry);
                }

                if (this.Delta == null && otherObject.Delta == null)
                {
                    isDeltaSame = true;
                }

                if ((this.Delta == null && otherObject.Delta != null) || (this.Delta != null && otherObject.Delta == null))
                {
                    isDeltaSame = false;
                }

                if (this.Delta != null && otherObject.Delta != null)
                {
                    isDeltaSame = this.Delta.IsSameKind(otherObject.Delta);
                }

                if (this.ResonanceTympanometry == null && otherObject.ResonanceTympanometry == null)
                {
                    isResonanceTympanometrySame = true;
                }

                if ((this.ResonanceTympanometry == null && otherObject.ResonanceTympanometry != null) || (this.ResonanceTympanometry != null && otherObject.ResonanceTympanometry == null))
                {
                    isResonanceTympanometrySame = false;
                }

                if (this.ResonanceTympanometry != null && otherObject.ResonanceTympanometry != null)
                {
                    isResonanceTympanometrySame = this.ResonanceTympanometry.IsSameKind(otherObject.ResonanceTympanometry);
                }

                // Saved runs are compared only when both lists have the same non-zero count. Each
                // filled slot of the first three must pass; a slot that the lists do not fill
                // counts as the same. A null entry at a slot in this list leaves that slot false.
                if (this.SavedTympanometries != null && otherObject.SavedTympanometries != null && this.SavedTympanometries.Count > 0 && this.SavedTympanometries.Count == otherObject.SavedTympanometries.Count)
                {
                    if (SavedTympanometries.Count > 0 && otherObject.SavedTympanometries.Count > 0 && this.SavedTympanometries[0] != null)
                    {
                        savedTymp1EquivalenceCheck = this.SavedTympanometries[0].IsSameKind(otherObject.SavedTympanometries[0]);
                    }

                    if (SavedTympanometries.Count > 1 && otherObject.SavedTympanometries.Count > 1 && this.SavedTympanometries[1] != null)
                    {
                        savedTymp2EquivalenceCheck = this.SavedTympanometries[1].IsSameKind(otherObject.SavedTympanometries[1]);
                    }

                    if (SavedTympanometries.Count > 2 && otherObject.SavedTympanometries.Count > 2 && this.SavedTympanometries[2] != null)
                    {
                        savedTymp3EquivalenceCheck = this.SavedTympanometries[2].IsSameKind(otherObject.SavedTympanometries[2]);
                    }

                    savedTympanometryEquivalenceCheck = savedTymp1EquivalenceCheck && (savedTymp2EquivalenceCheck || SavedTympanometries.Count < 2) && (savedTymp3EquivalenceCheck || SavedTympanometries.Count < 3);
                }
                else if ((this.SavedTympanometries == null && otherObject.SavedTympanometries == null) || (this.SavedTympanometries != null && SavedTympanometries.Count == 0 && otherObject.SavedTympanometries != null && otherObject.SavedTympanometries.Count == 0))
                {
                    savedTympanometryEquivalenceCheck = true;
                }
            }

            // A non-MultiHzTympanometry argument, including null, always gives false, because
            // every flag starts as false.
            return otherObject != null
                && standardTympanometryEquivalenceCheck
                && isDeltaSame
                && isResonanceTympanometrySame
                && savedTympanometryEquivalenceCheck;
        }

        /// <summary>
        /// Gets a deep copy of this object
        /// </summary>
        /// <returns>
        /// Clone of this object
        /// </returns>
        public override ITest Clone()
        {
            // The copy constructor builds all properties through the chooser, except the live
            // result, which CtorHelper takes from the new instance itself and so is not copied.
            return new MultiHzTympanometry(this);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object
        /// </summary>
        /// <param name="obj">
        /// The System.Object to compare with the current System.Object
        /// </param>
        /// <returns>
        /// True if specified System.Object is equal to the current System.Object; otherwise, false
        /// </returns>
        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            MultiHzTympanometry point = obj as MultiHzTympanometry;
            // Equality needs the same type, equal base state and equal values in every factory
            // property. The check runs after the reference test, so an instance is always equal to
            // itself.
            return point != null && base.Equals(obj) && this.propertyFactory.Equals(point.propertyFactory);
        }

        /// <summary>
        /// Returns a string that represents the current object
        /// </summary>
        /// <returns>
        /// Name of the object
        /// </returns>
        public override string ToString()
        {
            Type type = typeof(MultiHzTympanometry);
            return string.Format(
                "{0}: Entity Id = {1}", type.Name, this.EntityId);
        }

        /// <summary>
        /// Returns a unique hash code for this instance
        /// </summary>
        /// <returns>
        /// A hash code unique to each instance
        /// </returns>
        public override int GetHashCode()
        {
            // Combines the base hash with the property factory, in line with Equals, which
            // compares the factory.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), this.propertyFactory);
        }

        public override void Dispose()
        {
            // The factory is disposed first. The later getters still read the backing property
            // objects, so each sub-result is reached and disposed.
            this.propertyFactory?.Dispose();

            if (this.SavedTympanometries != null)
            {
                foreach (var item in this.SavedTympanometries)
                {
                    // Null entries are skipped. Each list is cleared after disposal, so no
                    // disposed item stays reachable through it.
                    item?.Dispose();
                }

                this.SavedTympanometries.Clear();
            }

            if (this.MultiHzRawTympanometries != null)
            {
                foreach (var item in this.MultiHzRawTympanometries)
                {
                    item?.Dispose();
                }

                this.MultiHzRawTympanometries.Clear();
            }

            this.StandardTympanometry?.Dispose();
            this.Delta?.Dispose();
            this.ResonanceTympanometry?.Dispose();
            this.MultiHzLiveTympanometry?.Dispose();

            // Removes the subscription added in CtorHelper, so the disposed instance no longer
            // gets change callbacks.
            this.MyPropertyChanged -= this.OnMyPropertyChanged;
        }

        /// <summary>
        /// Gets the string representation of the details of each property of this instance
        /// </summary>
        /// <returns>
        /// Property details
        /// </returns>
        public override string CreateStateSnapshot()
        {
            // The factory part is skipped when the factory is null, which can happen if
            // construction did not finish.
            return base.ToString() + ", " + this.propertyFactory?.ToString();
        }
        #endregion
        #region event handling
        /// <summary>
        /// Handles the MyPropertyChanged event
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that has changed
        /// </param>
        private void OnMyPropertyChanged(string propertyName)
        {
        }
        #endregion
        #region Helper
        /// <summary>
        /// Provides an object containing the information required to construct this type of object
        /// </summary>
        /// <param name="objectSource">
        /// Abstraction for deserialization
        /// </param>
        /// <returns>
        /// A DeserializerValueChooser of type MultiHzTympanometry
        /// </returns>
        private static DeserializerValueChooser<MultiHzTympanometry> CreateValueChooser(IObjectSource objectSource)
        {
            string version;
            // The version is read by name before the chooser is built. It must match the "Version"
            // entry written in Serialize.
            objectSource.Choose("Version", out version);
            // Only the exact version string "1.0" is accepted. Any other value, including a
            // missing one, is treated as newer data and throws.
            if (version == MultiHzTympanometry.VersionValue)
            {
                return new DeserializerValueChooser<MultiHzTympanometry>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, MultiHzTympanometry.Moniker);
        }

        /// <summary>
        /// Initializes the data members of this instance
        /// </summary>
        /// <param name="initialValueChooser">
        /// Provides initial data values
        /// </param>
        protected void CtorHelper(IValueChooser<MultiHzTympanometry> initialValueChooser)
        {
            // The factory must exist before any property is created, because every CreateProperty
            // call goes through it and change notifications go to OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<MultiHzTympanometry>(this.OnPropertyChangedEvent);
            // Each CreateProperty call binds one backing field to its serialized name. A property
            // added to this class must also be created here, or its field stays null and its
            // getter and setter throw.
            this.propertyFactory.CreateProperty(IsCompletePropertyName, out this.isCompleteProperty, initialValueChooser.Choose(x => x.IsComplete));
            this.propertyFactory.CreateProperty(StartPressurePropertyName, out this.startPressureProperty, initialValueChooser.Choose(x => x.StartPressure));

            this.propertyFactory.CreateProperty(PressureRangePropertyName, out this.pressureRangeProperty, initialValueChooser.Choose(x => x.PressureRange));
            this.propertyFactory.CreateProperty(PressureRatePropertyName, out this.pressureRateProperty, initialValueChooser.Choose(x => x.PressureRate));
            this.propertyFactory.CreateProperty(ClientAgePropertyName, out this.clientAgeProperty, initialValueChooser.Choose(x => x.ClientAge));
            this.propertyFactory.CreateProperty(FrequenciesPropertyName, out this.frequenciesProperty, initialValueChooser.Choose(x => x.Frequencies));
            // Properties are created in this order, so the raw collection exists before the
            // sub-tests and the saved runs. The setters of those sub-tests stamp
            // MultiHzSubTestType only when assigned through the property, not when created here.
            this.propertyFactory.CreateProperty(MultiHzRawTympanometriesPropertyName, out this.multiHzRawTympanometriesProperty, initialValueChooser.ChooseCollection<ObservableCollection<MultiHzRawTympanometry>, MultiHzRawTympanometry>(x => x.MultiHzRawTympanometries));
            this.propertyFactory.CreateProperty(StandardTympanometryPropertyName, out this.standardTympanometryProperty, initialValueChooser.ChooseSerializable<MultiHzStandardTympanometry>(x => x.StandardTympanometry));
            this.propertyFactory.CreateProperty(DeltaPropertyName, out this.deltaProperty, initialValueChooser.ChooseSerializable<MultiHzDelta>(x => x.Delta));
            this.propertyFactory.CreateProperty(ResonanceTympanometryPropertyName, out this.resonanceTympanometryProperty, initialValueChooser.ChooseSerializable<MultiHzResonanceTympanometry>(x => x.ResonanceTympanometry));
            this.propertyFactory.CreateProperty(SavedTympanometriesPropertyName, out this.savedTympanometriesProperty, initialValueChooser.ChooseCollection<ObservableCollection<MultiHzStandardTympanometry>, MultiHzStandardTympanometry>(x => x.SavedTympanometries));
            // The selector reads this instance's own MultiHzLiveTympanometry, not the source
            // object's, so a copy or a load never takes the live result from the chooser. At this
            // point the property is not yet created, and the getter's null-conditional access
            // yields null instead of throwing.
            this.propertyFactory.CreateProperty(MultiHzLiveTympanometryPropertyName, out this.multiHzLiveTympanometryProperty, initialValueChooser.ChooseSerializable<MultiHzRawTympanometry>(x => this.MultiHzLiveTympanometry));

            // This handler is detached in Dispose. Every call to CtorHelper adds one more
            // subscription.
            this.MyPropertyChanged += this.OnMyPropertyChanged;
        }
        #endregion
    }
}
