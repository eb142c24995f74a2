namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    using System;
    using System.Linq.Expressions;
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;

    /// <summary>
    /// Class representing an Audiometry Test Detail.
    /// </summary>
    public class SoundAudiometryDetail : NotifyPropertyChanged, ISoundAudiometryDetail, ISerializable, IChanged, IDisposable
    {
        #region Moniker and Version

        /// <summary>
        /// Defines the object moniker for serialization.
        /// </summary>
        public const string Moniker = "TestDetail";

        /// <summary>
        /// Defines the version of this object.
        /// </summary>
        private const string VersionValue = "1.2";

        #endregion Moniker and Version

        #region Property Names

        /// <summary>
        /// Defines the name for the TestCondition property.
        /// </summary>
        public static readonly string TestConditionPropertyName = GetPropertyName(x => x.TestCondition);

        /// <summary>
        /// Defines the name for the CompletionStatus property.
        /// </summary>
        public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);

        /// <summary>
        /// Defines the name for the Ear property.
        /// </summary>
        public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);

        /// <summary>
        /// Defines the name for the Frequency property.
        /// </summary>
        public static readonly string FrequencyPropertyName = GetPropertyName(x => x.Frequency);

        /// <summary>
        /// Defines the name for the IsStandardHzResFreq property.
        /// </summary>
        public static readonly string IsStandardHzResFreqPropertyName = GetPropertyName(x => x.IsStandardHzResFreq);

        /// <summary>
        /// Defines the name for the TestEarThreshold property.
        /// </summary>
        public static readonly string TestEarThresholdPropertyName = GetPropertyName(x => x.TestEarThreshold);

        /// <summary>
        /// Defines the name for the MaskingEarThreshold property.
        /// </summary>
        public static readonly string MaskingEarThresholdPropertyName = GetPropertyName(x => x.MaskingEarThreshold);

        /// <summary>
        /// Defines the name for the TransmissionMedium property.
        /// </summary>
        public static readonly string TransmissionMediumPropertyName = GetPropertyName(x => x.TransmissionMedium);

        /// <summary>
        /// Defines the name for the Transducer property.
        /// </summary>
        public static readonly string TransducerPropertyName = GetPropertyName(x => x.Transducer);

        /// <summary>
        /// Defines the name for the TestType property.
        /// </summary>
        public static readonly string TestTypePropertyName = GetPropertyName(x => x.TestType);

        #endregion Property Names

        /// <summary>
        /// The PropertyFactory instance.
        /// </summary>
        private PropertyFactory<SoundAudiometryDetail> propertyFactory;

        /// <summary>
        /// The backing Property for the CompletionStatus property.
        /// </summary>
        private Property<CompletionStatus> completionStatusProperty;

        /// <summary>
        /// The backing Property for the Ear property.
        /// </summary>
        private Property<Ear> earProperty;

        /// <summary>
        /// The backing Property for the Frequency property.
        /// </summary>
        private Property<Hertz> frequencyProperty;

        /// <summary>
        /// The backing Property for the IsStandardHzResFreq property.
        /// </summary>
        private Property<bool> isStandardHzResFreqProperty;

        /// <summary>
        /// The backing Property for the MaskingEarThreshold property.
        /// </summary>
        private Property<Decibel> maskingEarThresholdProperty;

        /// <summary>
        /// The backing Property for the TestEarThreshold property.
        /// </summary>
        private Property<Decibel> testEarThresholdProperty;

        /// <summary>
        /// The backing Property for the TestType property.
        /// </summary>
        private Property<TestType> testTypeProperty;

        /// <summary>
        /// The backing Property for the TransmissionMedium property.
        /// </summary>
        private Property<ConductionType> transmissionMediumProperty;

        /// <summary>
        /// The backing Property for the Transducer property.
        /// </summary>
        private Property<string> transducerProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundAudiometryDetail"/> class.
        /// </summary>
        /// <param name="completionStatus">The point completion status.</param>
        /// <param name="ear">The ear under test.</param>
        /// <param name="frequency">The frequency being tested at.</param>
        /// <param name="testEarThreshold">The last tested intensity level.</param>
        /// <param name="maskingEarThreshold">The masking ear threshold.</param>
        /// <param name="transmissionMedium">The conduction medium, air or bone.</param>
        /// <param name="testType">The Test Type.</param>
        public SoundAudiometryDetail(
            CompletionStatus completionStatus,
            Ear ear,
            Hertz frequency,
            Decibel testEarThreshold,
            Decibel maskingEarThreshold,
            ConductionType transmissionMedium,
            TestType testType)
            : this(new Initializer
            {
                CompletionStatus = completionStatus,
                Ear = ear,
                Frequency = frequency,
                TestEarThreshold = testEarThreshold,
                MaskingEarThreshold = maskingEarThreshold,
                TransmissionMedium = transmissionMedium,
                TestType = testType,
            })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundAudiometryDetail"/> class.
        /// </summary>
        /// <param name="completionStatus">The point completion status.</param>
        /// <param name="ear">The ear under test.</param>
        /// <param name="frequency">The frequency being tested at.</param>
        /// <param name="testEarThreshold">The last tested intensity level.</param>
        /// <param name="maskingEarThreshold">The masking ear threshold.</param>
        /// <param name="transmissionMedium">The conduction medium, air or bone.</param>
        /// <param name="testType">The Test Type.</param>
        /// <param name="transducer">The transducer.</param>
        /// <param name="isStandardHzResFreq">Indicates whether or not the frequency tested is a standard audiometric frequency.</param>
        public SoundAudiometryDetail(
            CompletionStatus completionStatus,
            Ear ear,
            Hertz frequency,
            Decibel testEarThreshold,
            Decibel maskingEarThreshold,
            ConductionType transmissionMedium,
            TestType testType,
            string transducer,
            bool isStandardHzResFreq)
            : this(new Initializer
            {
                CompletionStatus = completionStatus,
                Ear = ear,
                Frequency = frequency,
                IsStandardHzResFreq = isStandardHzResFreq,
                TestEarThreshold = testEarThreshold,
                MaskingEarThreshold = maskingEarThreshold,
                TransmissionMedium = transmissionMedium,
                TestType = testType,
                Transducer = transducer,
            })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundAudiometryDetail"/> class.
        /// </summary>
        /// <param name="ear">Ear used for nominal point frequency and response.</param>
        /// <param name="frequency">Nominal point frequency value.</param>
        /// <param name="testEarThreshold">Thresh in dB HL for Nominal point frequency and response.</param>
        /// <param name="pointStatus">The completion status (i.e. calibration).</param>
        /// <param name="testType">The Test Type.</param>
        public SoundAudiometryDetail(Ear ear, Hertz frequency, Decibel testEarThreshold, CompletionStatus pointStatus, TestType testType)
        {
            // Masking ear threshold, transmission medium, transducer and the standard-frequency
            // flag are left at their defaults here. The initializer is the source for every value
            // that CtorHelper reads.
            var initializer = new Initializer
            {
                Ear = ear,
                Frequency = frequency,
                TestEarThreshold = testEarThreshold,
                TestType = testType,
                CompletionStatus = pointStatus,
            };

            // The initializer was just created, so this check cannot fail. Unlike the copy
            // constructor, no individual field such as Ear or Frequency is checked, so nulls in
            // the arguments pass straight through.
            ArgumentUtil.VerifyMandatoryArgument(initializer, "ISoundAudiometryDetail");
            // The values are taken directly from the initializer object. Later changes to that
            // object have no effect once the properties have been created.
            this.CtorHelper(new DelegateValueChooser<ISoundAudiometryDetail>(initializer));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundAudiometryDetail"/> class.
        /// </summary>
        /// <param name="other">The ISoundAudiometryDetail to be copied.</param>
        public SoundAudiometryDetail(ISoundAudiometryDetail other)
        {
            // The copy constructor rejects a missing source and missing mandatory fields before
            // any property is built. Because of that, a failed copy never leaves a
            // half-initialized instance behind.
            _ = ArgumentUtil.VerifyMandatoryArgument(other, nameof(other));
            // Only these five fields are checked. Both thresholds, the transducer and the
            // standard-frequency flag may still be null or default on the source.
            _ = ArgumentUtil.VerifyMandatoryArgument(other.CompletionStatus, nameof(other.CompletionStatus));
            _ = ArgumentUtil.VerifyMandatoryArgument(other.Ear, nameof(other.Ear));
            _ = ArgumentUtil.VerifyMandatoryArgument(other.Frequency, nameof(other.Frequency));
            _ = ArgumentUtil.VerifyMandatoryArgument(other.TransmissionMedium, nameof(other.TransmissionMedium));
            _ = ArgumentUtil.VerifyMandatoryArgument(other.TestType, nameof(other.TestType));

            // Every value is read from the other detail through its interface. OriginalSessionId
            // and StyleOverride are not part of the property set, so they are not copied.
            this.CtorHelper(new DelegateValueChooser<ISoundAudiometryDetail>(other));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoundAudiometryDetail"/> class.
        /// </summary>
        /// <param name="objectSource">The serialized ISoundAudiometryDetail information.</param>
        public SoundAudiometryDetail(IObjectSource objectSource)
        {
            // The deserialization path does not read or compare the stored version before it reads
            // values. This differs from SpeechCurvePoint, which rejects any version other than its
            // own.
            this.CtorHelper(new DeserializerValueChooser<ISoundAudiometryDetail>(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
        }

        #region Constructor Helper

        /// <summary>
        /// Initializes property objects.
        /// </summary>
        /// <param name="initialValueChooser">The value chooser used to fetch the initial values.</param>
        private void CtorHelper(IValueChooser<ISoundAudiometryDetail> initialValueChooser)
        {
            // The factory has to exist before any property is created. Its callback sends every
            // later value change to OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<SoundAudiometryDetail>(this.OnPropertyChangedEvent);

            // All nine backed properties are registered here. Any property missing from this list
            // is left out of serialization, equality, the hash code and change tracking, because
            // those all delegate to the factory.
            this.propertyFactory.CreateProperty(CompletionStatusPropertyName, out this.completionStatusProperty, initialValueChooser.Choose(x => x.CompletionStatus));
            this.propertyFactory.CreateProperty(EarPropertyName, out this.earProperty, initialValueChooser.Choose(x => x.Ear));
            this.propertyFactory.CreateProperty(FrequencyPropertyName, out this.frequencyProperty, initialValueChooser.Choose(x => x.Frequency));
            this.propertyFactory.CreateProperty(IsStandardHzResFreqPropertyName, out this.isStandardHzResFreqProperty, initialValueChooser.Choose(x => x.IsStandardHzResFreq));
            this.propertyFactory.CreateProperty(MaskingEarThresholdPropertyName, out this.maskingEarThresholdProperty, initialValueChooser.Choose(x => x.MaskingEarThreshold));
            this.propertyFactory.CreateProperty(TestEarThresholdPropertyName, out this.testEarThresholdProperty, initialValueChooser.Choose(x => x.TestEarThreshold));
            this.propertyFactory.CreateProperty(TestTypePropertyName, out this.testTypeProperty, initialValueChooser.Choose(x => x.TestType));
            this.propertyFactory.CreateProperty(TransmissionMediumPropertyName, out this.transmissionMediumProperty, initialValueChooser.Choose(x => x.TransmissionMedium));
            // The transducer is registered with the same factory as the other properties. It
            // therefore takes part in equality and IsChanged, just like the numeric fields.
            this.propertyFactory.CreateProperty(TransducerPropertyName, out this.transducerProperty, initialValueChooser.Choose(x => x.Transducer));
        }

        #endregion Constructor Helper

        /// <summary>
        /// Gets or sets value indicating if this is an 'alternate' Sound Method.
        /// </summary>
        public string StyleOverride { get; set; }

        /// <summary>
        /// Gets unmasked/masked test condition.
        /// </summary>
        public TestCondition TestCondition => this.MaskingEarThreshold == null ? TestCondition.Unmasked : TestCondition.Masked;

        /// <summary>
        /// Gets the point completion status.
        /// </summary>
        public CompletionStatus CompletionStatus => this.completionStatusProperty.Value;

        /// <summary>
        /// Gets the ear under test.
        /// </summary>
        public Ear Ear => this.earProperty.Value;

        /// <summary>
        /// Gets the frequency being tested at.
        /// </summary>
        public Hertz Frequency => this.frequencyProperty.Value;

        /// <summary>
        /// Gets a value indicating whether or not the frequency tested is a standard audiometric frequency.
        /// </summary>
        public bool IsStandardHzResFreq => this.isStandardHzResFreqProperty.Value;

        /// <summary>
        /// Gets the last tested intensity level.
        /// </summary>
        public Decibel TestEarThreshold => this.testEarThresholdProperty.Value;

        /// <summary>
        /// Gets the masking ear threshold.
        /// </summary>
        public Decibel MaskingEarThreshold => this.maskingEarThresholdProperty.Value;

        /// <summary>
        /// Gets the medium through which the test signal is transmitted.
        /// </summary>
        public ConductionType TransmissionMedium => this.transmissionMediumProperty.Value;

        /// <summary>
        /// Gets the transducer.
        /// </summary>
        public string Transducer => this.transducerProperty.Value;

        /// <summary>
        /// Gets the Test Type.
        /// </summary>
        public TestType TestType => this.testTypeProperty.Value;

        /// <summary>
        /// Gets or sets the id for the original test session this point belongs to.
        /// </summary>
        public Guid? OriginalSessionId { get; set; }

        /// <summary>
        /// Gets the property name from the property expression.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns>The name of the property from the property expression.</returns>
        private static string GetPropertyName(Expression<Func<SoundAudiometryDetail, object>> propertyExpression)
        {
            // This runs while the static fields are initialized. Renaming a property therefore
            // changes the names used by the factory, which includes the serialized field names.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Serializes this object.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored silently, and no exception is thrown.
            if (serializer == null)
            {
                return;
            }

            // The name is set before the property values are written. The version is written after
            // them.
            serializer.Name = Moniker;
            this.propertyFactory.Serialize(serializer);

            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Compare for equality.
        /// </summary>
        /// <param name="obj">The object to which to compare this instance.</param>
        /// <returns>A value indicating the result of comparison.</returns>
        public override bool Equals(object obj)
        {
            // This is a reference-equality shortcut. It works because this class does not overload
            // the equality operator.
            if (this == obj)
            {
                return true;
            }

            // Equality depends only on the values held by the factory. Two details that differ
            // only in OriginalSessionId or StyleOverride still compare equal.
            return obj is SoundAudiometryDetail lhs && this.propertyFactory.Equals(lhs.propertyFactory);
        }

        /// <summary>
        /// Get the hash code for this instance.
        /// </summary>
        /// <returns>The hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // The hash code comes from the same factory state that Equals compares. As a result,
            // it changes whenever a property value changes, so an instance should not be changed
            // while it is used as a dictionary key.
            return this.propertyFactory.GetHashCode();
        }

        /// <summary>
        /// Determines if this instance or any of its sub-objects is-changed.
        /// </summary>
        /// <returns>Value indicating if this instance or any of its sub-objects is-changed.</returns>
        public bool IsChanged()
        {
            // Only the properties held by the factory are tracked. Changes to OriginalSessionId or
            // StyleOverride are never reported here.
            return this.propertyFactory.IsChanged();
        }

        /// <summary>
        /// Determines if the specified property is-changed.
        /// </summary>
        /// <param name="propertyName">The name of the property to check.</param>
        /// <returns>A value indicating if the specified property is-changed.</returns>
        public bool IsChanged(string propertyName)
        {
            // The propertyName argument should be one of the static property-name fields, such as
            // EarPropertyName.
            return this.propertyFactory.IsChanged(propertyName);
        }

        /// <summary>
        /// Sets IsChanged to false for this instance and all its child objects.
        /// </summary>
        public void ResetIsChanged()
        {
            // This clears the changed state without altering any value. It is typically called
            // after a save.
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Releases the resources held by the property factory.
        /// </summary>
        public void Dispose()
        {
            // The factory holds the change-notification wiring. After Dispose, this instance
            // should not be used again.
            this.propertyFactory.Dispose();
        }

        #region Initializer Implementation

        /// <summary>
        /// Helper class used to implement ISoundAudiometryDetail.
        /// </summary>
        public class Initializer : ISoundAudiometryDetail
        {
            /// <summary>
            /// Gets the Point Completion Status.
            /// </summary>
            public CompletionStatus CompletionStatus { get; set; }

            /// <summary>
            /// Gets the frequency being tested at.
            /// </summary>
            public Hertz Frequency { get; set; }

            /// <summary>
            /// Gets a value indicating whether or not the frequency tested is a standard audiometric frequency.
            /// </summary>
            public bool IsStandardHzResFreq { get; set; }

            /// <summary>
            /// Gets the last tested intensity level.
            /// </summary>
            public Decibel TestEarThreshold { get; set; }

            /// <summary>
            /// Gets the masking ear threshold.
            /// </summary>
            public Decibel MaskingEarThreshold { get; set; }

            /// <summary>
            /// Gets the ear under test.
            /// </summary>
            public Ear Ear { get; set; }

            /// <summary>
            /// Gets the medium through which the test signal is transmitted.
            /// </summary>
            public ConductionType TransmissionMedium { get; set; }

            /// <summary>
            /// Gets the Test Type.
            /// </summary>
            public TestType TestType { get; set; }

            /// <summary>
            /// Gets the transducer.
            /// </summary>
            public string Transducer { get; set; }
        }

        #endregion Initializer Implementation
    }
}
