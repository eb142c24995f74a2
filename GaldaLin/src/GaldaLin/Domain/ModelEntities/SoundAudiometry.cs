/*
 * Models one sound (pure-tone) audiometry test: a set of observable properties (ear, test type,
 * medium, signal types, pure-tone average and more) plus an ordered list of per-frequency detail
 * records. Every property is built in CtorHelper through one PropertyFactory, which then drives
 * serialization, change tracking, equality, hashing and state snapshots. Property values come from
 * an IValueChooser: defaults for a new test, another instance for a copy, or a stored source for a
 * loaded one. For stored data, CreateValueChooser reads the version tag and picks a chooser that
 * maps versions 1.0 and 1.1 onto the current 1.2 layout. Serialize always writes version 1.2.
 */
namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
    using Model;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using IxtadorCore;
    using IxtadorCore.Domain.Model;
    using IxtadorCore.Framework;
    using IxtadorCore.Framework.Property;
    using IxtadorCore.Util;
    using Properties;

    public partial class SoundAudiometry : Audiometry, ISoundAudiometry<SoundAudiometryDetail>
    {
        /// <summary>
        /// Reads data written as version 1.0, or with no version tag, into the 1.2 layout.
        /// PureToneAverage is read from its old name, and TestDetails is read from the old detail
        /// name.
        /// </summary>
        private class Version10ToVersion12 : DeserializerValueChooser<SoundAudiometry>
        {
            /// <summary>
            /// Maps a current property name to the name it had in 1.0 data. The base chooser is
            /// given this map.
            /// </summary>
            private static readonly IDictionary<string, string> newNameToOldNameDictionay;

            /// <summary>
            /// The old names whose values make up TestDetails in 1.0 data.
            /// </summary>
            private static readonly string[] names;

            public const string OldVersionValue = "1.0";

            private const string OldPureToneAveragePropertyName = "PTA";

            static Version10ToVersion12()
            {
                names = new string[1] { "TestDetail" };
                newNameToOldNameDictionay = new Dictionary<string, string>(1) { { PureToneAveragePropertyName, "PTA" } };
            }

            /// <summary>
            /// The check accepts a missing version as well as "1.0", which matches the cases
            /// CreateValueChooser sends here. Any other tag is rejected as data from a newer
            /// version.
            /// </summary>
            public Version10ToVersion12(IObjectSource objectSource)
                : base(objectSource, newNameToOldNameDictionay)
            {
                ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");
                string text = SerializableUtil.ReadVersion(objectSource);
                if (text != null && text != "1.0")
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.StandardorHighFrequencyAudiometeryPhrase);
                }
            }

            /// <summary>
            /// Wraps the base chooser. Every property except TestDetails is looked up as usual,
            /// with the base chooser's renaming. TestDetails is built by ChooseAll over the old
            /// names in names.
            /// </summary>
            public override Func<string, List<TResult>> Choose<TResult>(Func<SoundAudiometry, IEnumerable<TResult>> f)
            {
                Func<string, List<TResult>> choose = base.Choose(f);
                return delegate (string name)
                {
                    if (TestDetailsPropertyName != name)
                    {
                        return choose(name);
                    }
                    return ChooseAll<TResult>(names);
                };
            }
        }

        /// <summary>
        /// Reads data tagged "1.1". It uses the base chooser with no renaming, so only the version
        /// check differs from reading current data.
        /// </summary>
        private class Version11ToVersion12 : DeserializerValueChooser<SoundAudiometry>
        {
            public const string OldVersionValue = "1.1";

            /// <summary>
            /// Unlike the 1.0 chooser, a missing version tag is rejected here, because null is not
            /// equal to "1.1".
            /// </summary>
            public Version11ToVersion12(IObjectSource objectSource)
                : base(objectSource)
            {
                string mode = SerializableUtil.ReadVersion(objectSource);
                if (mode != "1.1")
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.StandardorHighFrequencyAudiometeryPhrase);
                }
            }
        }

        /// <summary>
        /// Treats two tests as the same key when test type, ear and transmission medium are all
        /// equal. Other properties and the details are ignored.
        /// </summary>
        private class Comparer : IEqualityComparer<SoundAudiometry>
        {
            public bool Equals(SoundAudiometry x, SoundAudiometry y)
            {
                return object.Equals(x.TestType, y.TestType) && object.Equals(x.Ear, y.Ear) && object.Equals(x.TransmissionMedium, y.TransmissionMedium);
            }

            /// <summary>
            /// Hashes the same three values that Equals compares, so equal keys get equal hash
            /// codes.
            /// </summary>
            public int GetHashCode(SoundAudiometry obj)
            {
                return ObjectUtil.CalculateHashCode(obj.TestType, obj.Ear, obj.TransmissionMedium);
            }
        }

        public const string Moniker = "SoundAudiometry";

        /// <summary>
        /// The version written by Serialize and the only tag that CreateValueChooser reads without
        /// mapping.
        /// </summary>
        private const string VersionValue = "1.2";

        /// <summary>
        /// Owns every Property below. It raises OnPropertyChangedEvent and does the per-property
        /// work for serialization, change tracking, equality and hashing.
        /// </summary>
        private PropertyFactory<SoundAudiometry> propertyFactory;

        private Property<Assist> assistProperty;

        private Property<BoneVibrator> boneVibratorCalibrationProperty;

        private Property<Ear> earProperty;

        private Property<Decibel> pureToneAverageProperty;

        private Property<MeasurementType> purposeProperty;

        private Property<List<SoundAudiometryDetail>> testDetailsProperty;

        private Property<TestType> testTypeProperty;

        private Property<ConductionType> transmissionMediumProperty;

        private Property<Stimulus> signalTypeProperty;

        private Property<Stimulus> maskingSignalTypeProperty;

        private Property<double?> siiProperty;

        private Property<string> acTransducerModelProperty;

        /// <summary>
        /// Holds the properties compared by IsSimilarKind. It is filled in CtorHelper and emptied
        /// by Dispose.
        /// </summary>
        private List<IModelProperty> similarProperties;

        private Property<bool> isSecondaryProperty;

        private Property<bool> allowMaskedUnmaskedCohabitProperty;

        public static readonly IEqualityComparer<SoundAudiometry> KeyComparer = new Comparer();

        /// <summary>
        /// Each name is taken from a property lambda, so a renamed property keeps its serialized
        /// key in step. The 1.0 chooser's rename map depends on this value.
        /// </summary>
        public static readonly string PureToneAveragePropertyName = GetPropertyName((SoundAudiometry x) => x.PureToneAverage);

        public static readonly string BoneVibratorCalibrationPropertyName = GetPropertyName((SoundAudiometry x) => x.BoneVibratorCalibration);

        public static readonly string AssistPropertyName = GetPropertyName((SoundAudiometry x) => x.Assist);

        public static readonly string EarPropertyName = GetPropertyName((SoundAudiometry x) => x.Ear);

        public static readonly string PurposePropertyName = GetPropertyName((SoundAudiometry x) => x.Purpose);

        public static readonly string TransmissionMediumPropertyName = GetPropertyName((SoundAudiometry x) => x.TransmissionMedium);

        public static readonly string TestTypePropertyName = GetPropertyName((SoundAudiometry x) => x.TestType);

        public static readonly string TestDetailsPropertyName = GetPropertyName((SoundAudiometry x) => x.TestDetails);

        public static readonly string SignalTypePropertyName = GetPropertyName((SoundAudiometry x) => x.SignalType);

        public static readonly string MaskingSignalTypePropertyName = GetPropertyName((SoundAudiometry x) => x.MaskingSignalType);

        public static readonly string SiiPropertyName = GetPropertyName((SoundAudiometry x) => x.SII);

        public static readonly string AcTransducerModelPropertyName = GetPropertyName((SoundAudiometry x) => x.ACTransducerModel);

        public static readonly string IsSecondaryPropertyName = GetPropertyName((SoundAudiometry x) => x.IsSecondary);

        public static readonly string AllowMaskedUnmaskedCohabitPropertyName = GetPropertyName((SoundAudiometry x) => x.AllowMaskedUnmaskedCohabit);

        /// <summary>
        /// Holds the properties compared by IsSameKind, in a fixed order. The comparison is
        /// positional, so order matters.
        /// </summary>
        private readonly List<IModelProperty> kindProperties = new List<IModelProperty>();

        public Stimulus SignalType
        {
            get
            {
                return signalTypeProperty.Value;
            }
            set
            {
                signalTypeProperty.Value = value;
            }
        }

        public Stimulus MaskingSignalType
        {
            get
            {
                return maskingSignalTypeProperty.Value;
            }
            set
            {
                maskingSignalTypeProperty.Value = value;
            }
        }

        public BoneVibrator BoneVibratorCalibration
        {
            get
            {
                return boneVibratorCalibrationProperty.Value;
            }
            set
            {
                boneVibratorCalibrationProperty.Value = value;
            }
        }

        public Decibel PureToneAverage
        {
            get
            {
                return pureToneAverageProperty.Value;
            }
            set
            {
                pureToneAverageProperty.Value = value;
            }
        }

        /// <summary>
        /// There is no setter. The value comes from the constructor or the value chooser.
        /// </summary>
        public override TestType TestType => testTypeProperty.Value;

        public MeasurementType Purpose
        {
            get
            {
                return purposeProperty.Value;
            }
            set
            {
                purposeProperty.Value = value;
            }
        }

        public ConductionType TransmissionMedium
        {
            get
            {
                return transmissionMediumProperty.Value;
            }
            set
            {
                transmissionMediumProperty.Value = value;
            }
        }

        public Assist Assist
        {
            get
            {
                return assistProperty.Value;
            }
            set
            {
                assistProperty.Value = value;
            }
        }

        public Ear Ear
        {
            get
            {
                return earProperty.Value;
            }
            set
            {
                earProperty.Value = value;
            }
        }

        public double? SII
        {
            get
            {
                return siiProperty.Value;
            }
            set
            {
                siiProperty.Value = value;
            }
        }

        public string ACTransducerModel
        {
            get
            {
                return acTransducerModelProperty.Value;
            }
            set
            {
                acTransducerModelProperty.Value = value;
            }
        }

        public IEnumerable<SoundAudiometryDetail> TestDetails => testDetailsProperty.Value;

        /// <summary>
        /// Checks the most specific case first. A high-frequency test that also has low frequencies
        /// counts as full-frequency. Any test type other than PureToneHighFrequency is standard.
        /// </summary>
        public override string TestDescription
        {
            get
            {
                if (IsFullFrequency)
                {
                    return Resources.FullFrequencyAudiometry;
                }
                if (!object.Equals(testTypeProperty.Value, TestType.PureToneHighFrequency))
                {
                    return Resources.StandardAudiometry;
                }
                return Resources.HighFrequencyAudiometry;
            }
        }

        /// <summary>
        /// True only for a high-frequency test whose lowest detail frequency lies below the first
        /// entry of the sorted high-frequency list. The Any check keeps Min from running over an
        /// empty list.
        /// </summary>
        public bool IsFullFrequency
        {
            get
            {
                if (TestDetails.Any() && object.Equals(TestType, TestType.PureToneHighFrequency))
                {
                    return TestDetails.Min((SoundAudiometryDetail x) => x.Frequency) < FrequencyUtil.SortedHighFrequencies.First();
                }
                return false;
            }
        }

        /// <summary>
        /// Despite the name, one detail at any frequency from the low list is enough. The result is
        /// always false for test types other than PureToneHighFrequency.
        /// </summary>
        public bool HasFullLowFrequency
        {
            get
            {
                if (!object.Equals(TestType, TestType.PureToneHighFrequency))
                {
                    return false;
                }
                return TestDetails.Any((SoundAudiometryDetail x) => FrequencyUtil.SortedLowFrequencies.Contains(x.Frequency));
            }
        }

        /// <summary>
        /// Same rule as HasFullLowFrequency, but it checks the high-frequency list.
        /// </summary>
        public bool HasFullHighFrequency
        {
            get
            {
                if (!object.Equals(TestType, TestType.PureToneHighFrequency))
                {
                    return false;
                }
                return TestDetails.Any((SoundAudiometryDetail x) => FrequencyUtil.SortedHighFrequencies.Contains(x.Frequency));
            }
        }

        public override bool IsEmpty => false;

        public bool IsSecondary
        {
            get
            {
                return isSecondaryProperty.Value;
            }
            set
            {
                isSecondaryProperty.Value = value;
            }
        }

        public bool AllowMaskedUnmaskedCohabit
        {
            get
            {
                return allowMaskedUnmaskedCohabitProperty.Value;
            }
            set
            {
                allowMaskedUnmaskedCohabitProperty.Value = value;
            }
        }

        /// <summary>
        /// Formats CreationDate with the current culture's short date pattern.
        /// </summary>
        public string ShortDateString => base.CreationDate.ToShortDateString();

        /// <summary>
        /// Starts from the default chooser's initial values. The test type is set only after
        /// CtorHelper, because testTypeProperty does not exist before that call.
        /// </summary>
        public SoundAudiometry(TestType testType)
        {
            CtorHelper(new DelegateValueChooser<SoundAudiometry>());
            testTypeProperty.Value = ArgumentUtil.VerifyMandatoryArgument(testType, "testType");
        }

        /// <summary>
        /// Takes every property value from other through the chooser. Clone also copies IsSecondary
        /// after this.
        /// </summary>
        public SoundAudiometry(SoundAudiometry other)
            : base(other)
        {
            CtorHelper(new DelegateValueChooser<SoundAudiometry>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Lets the version tag in the source decide how values are read (see CreateValueChooser).
        /// </summary>
        public SoundAudiometry(IObjectSource objectSource)
            : base(objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Creates every property with its name and initial value. Properties must exist before the
        /// public accessors, IsSameKind or Serialize are used, so each constructor calls this
        /// first.
        /// </summary>
        private void CtorHelper(IValueChooser<SoundAudiometry> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<SoundAudiometry>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(AssistPropertyName, out assistProperty, initialValueChooser.Choose(x => x.Assist));
            propertyFactory.CreateProperty(BoneVibratorCalibrationPropertyName, out boneVibratorCalibrationProperty, initialValueChooser.Choose(x => x.BoneVibratorCalibration));
            propertyFactory.CreateProperty(EarPropertyName, out earProperty, initialValueChooser.Choose(x => x.Ear));
            propertyFactory.CreateProperty(PureToneAveragePropertyName, out pureToneAverageProperty, initialValueChooser.Choose(x => x.PureToneAverage));
            propertyFactory.CreateProperty(PurposePropertyName, out purposeProperty, initialValueChooser.Choose(x => x.Purpose));
            propertyFactory.CreateProperty(TestDetailsPropertyName, out testDetailsProperty, initialValueChooser.Choose(x => x.TestDetails));
            propertyFactory.CreateProperty(TestTypePropertyName, out testTypeProperty, initialValueChooser.Choose(x => x.TestType));
            propertyFactory.CreateProperty(TransmissionMediumPropertyName, out transmissionMediumProperty, initialValueChooser.Choose(x => x.TransmissionMedium));
            propertyFactory.CreateProperty(SignalTypePropertyName, out signalTypeProperty, initialValueChooser.Choose(x => x.SignalType));
            propertyFactory.CreateProperty(MaskingSignalTypePropertyName, out maskingSignalTypeProperty, initialValueChooser.Choose(x => x.MaskingSignalType));
            propertyFactory.CreateProperty(SiiPropertyName, out siiProperty, initialValueChooser.Choose(x => x.SII));
            propertyFactory.CreateProperty(AcTransducerModelPropertyName, out acTransducerModelProperty, initialValueChooser.Choose(x => x.ACTransducerModel));
            propertyFactory.CreateProperty(IsSecondaryPropertyName, out isSecondaryProperty, initialValueChooser.Choose(x => x.IsSecondary));
            propertyFactory.CreateProperty(AllowMaskedUnmaskedCohabitPropertyName, out allowMaskedUnmaskedCohabitProperty, initialValueChooser.Choose(x => x.AllowMaskedUnmaskedCohabit));

            // A kind is one test type, ear, medium, purpose, assist and signal pair; similar
            // tests share only the KeyComparer key (test type, ear and medium).
            kindProperties.AddRange(new IModelProperty[] { testTypeProperty, earProperty, transmissionMediumProperty, purposeProperty, assistProperty, signalTypeProperty, maskingSignalTypeProperty });
            similarProperties = new List<IModelProperty> { testTypeProperty, earProperty, transmissionMediumProperty };
        }

        /// <summary>
        /// Routes by stored version. "1.2" is read directly. Null or "1.0" goes to the 1.0 mapper,
        /// and "1.1" to the 1.1 mapper. Any other value is treated as data from a newer version and
        /// throws. For example, "1.3" throws.
        /// </summary>
        private static IValueChooser<SoundAudiometry> CreateValueChooser(IObjectSource objectSource)
        {
            string text = SerializableUtil.ReadVersion(objectSource);
            if (text == "1.2")
            {
                return new DeserializerValueChooser<SoundAudiometry>(objectSource);
            }
            if (text == null || "1.0" == text)
            {
                return new Version10ToVersion12(objectSource);
            }
            if ("1.1" == text)
            {
                return new Version11ToVersion12(objectSource);
            }
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.StandardorHighFrequencyAudiometeryPhrase);
        }

        /// <summary>
        /// Sets IsSecondary again after the copy constructor has run, so the clone carries the
        /// source's flag.
        /// </summary>
        public override ITest Clone()
        {
            return new SoundAudiometry(this)
            {
                IsSecondary = IsSecondary
            };
        }

        /// <summary>
        /// Same kind means equal kind properties, compared pairwise in order, plus equal detail
        /// lists. The detail lists must have the same count and equal items at each position, so
        /// the same details in another order fail the test.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            if (!(other is SoundAudiometry soundAudiometry))
            {
                return false;
            }
            if (!kindProperties.SequenceEqual(soundAudiometry.kindProperties))
            {
                return false;
            }
            List<SoundAudiometryDetail> first = TestDetails.ToList();
            List<SoundAudiometryDetail> second = ((SoundAudiometry)other).TestDetails.ToList();
            if (!object.Equals(first.Count, second.Count))
            {
                return false;
            }
            bool result = true;
            for (int i = 0; i < first.Count; i++)
            {
                // The static object.Equals, which handles nulls and then calls the detail's own
                // Equals.
                if (!Equals(first[i], second[i]))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// A looser match than IsSameKind. Only test type, ear and transmission medium are
        /// compared, and the details are ignored.
        /// </summary>
        public bool IsSimilarKind(IKind other)
        {
            if (!(other is SoundAudiometry soundAudiometry))
            {
                return false;
            }
            return similarProperties.SequenceEqual(soundAudiometry.similarProperties);
        }

        /// <summary>
        /// Builds a new list holding the old items plus the new one and assigns it, so the change
        /// passes through the property's setter instead of mutating the stored list in place. A
        /// null detail is ignored.
        /// </summary>
        public virtual void Add(SoundAudiometryDetail soundAudiometryDetail)
        {
            if (soundAudiometryDetail != null)
            {
                testDetailsProperty.Value = new List<SoundAudiometryDetail>(testDetailsProperty.Value)
                {
                    soundAudiometryDetail
                };
            }
        }

        /// <summary>
        /// A null serializer writes nothing. The base fields go first, then every factory property,
        /// then the name and the "1.2" tag that CreateValueChooser reads back.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer != null)
            {
                base.Serialize(serializer);
                propertyFactory.Serialize(serializer);
                serializer.Name = "SoundAudiometry";
                SerializableUtil.WriteVersion(serializer, "1.2");
            }
        }

        private static string GetPropertyName(Expression<Func<SoundAudiometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override bool IsChanged()
        {
            return base.IsChanged() || propertyFactory.IsChanged();
        }

        /// <summary>
        /// Checks the base class first and asks the factory only if the base reports no change.
        /// </summary>
        public override bool IsChanged(string propertyName)
        {
            if (!base.IsChanged(propertyName))
            {
                return propertyFactory.IsChanged(propertyName);
            }
            return true;
        }

        /// <summary>
        /// Clears the change flags in both the base and the factory, so IsChanged returns false
        /// until the next edit.
        /// </summary>
        public override void ResetIsChanged()
        {
            base.ResetIsChanged();
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Copies and then assigns, like the single-item Add. A null sequence is ignored, and null
        /// items inside it are added as they are.
        /// </summary>
        public void Add(IEnumerable<SoundAudiometryDetail> testDetails)
        {
            if (testDetails != null)
            {
                List<SoundAudiometryDetail> list = new List<SoundAudiometryDetail>(testDetailsProperty.Value);
                list.AddRange(testDetails);
                testDetailsProperty.Value = list;
            }
        }

        /// <summary>
        /// Returns the first detail at this frequency that is masked and not marked NotTested. It
        /// returns null when there is no match or the frequency is null.
        /// </summary>
        public SoundAudiometryDetail FindMaskingTestDetail(Hertz frequency)
        {
            if (frequency == null)
            {
                return null;
            }
            return testDetailsProperty.Value.Find((SoundAudiometryDetail x) => object.Equals(x.TestCondition, TestCondition.Masked) && !object.Equals(x.CompletionStatus, CompletionStatus.NotTested) && frequency.Equals(x.Frequency));
        }

        /// <summary>
        /// A null predicate gives null instead of an exception.
        /// </summary>
        public SoundAudiometryDetail Find(Predicate<SoundAudiometryDetail> predicate)
        {
            if (predicate != null)
            {
                return testDetailsProperty.Value.Find(predicate);
            }
            return null;
        }

        /// <summary>
        /// A null predicate gives a new empty list. Callers always get a list they can change
        /// without touching the stored details.
        /// </summary>
        public List<SoundAudiometryDetail> FindAll(Predicate<SoundAudiometryDetail> predicate)
        {
            if (predicate != null)
            {
                return testDetailsProperty.Value.FindAll(predicate);
            }
            return new List<SoundAudiometryDetail>();
        }

        /// <summary>
        /// Assigns a new list instead of clearing the old one, so the change goes through the
        /// setter. The removed details are not disposed here.
        /// </summary>
        public void ClearTestDetails()
        {
            testDetailsProperty.Value = new List<SoundAudiometryDetail>();
        }

        /// <summary>
        /// Two tests are equal when base equality holds and all factory properties are equal. A
        /// reference match returns true at once.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }
            if (!(obj is SoundAudiometry soundAudiometry))
            {
                return false;
            }
            if (base.Equals(obj))
            {
                return propertyFactory.Equals(soundAudiometry.propertyFactory);
            }
            return false;
        }

        public override string ToString()
        {
            return $"{typeof(SoundAudiometry).Name}: Id = {base.EntityId}";
        }

        /// <summary>
        /// Adds the factory's text form of all properties to the base snapshot.
        /// </summary>
        public override string CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
        }

        /// <summary>
        /// Combines the same two parts that Equals checks, which keeps equal objects' hash codes
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Disposes the base and the factory, then each detail record, then empties the detail,
        /// kind and similar lists. The instance should not be used after this call.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            testDetailsProperty.Value?.ForEach(delegate (SoundAudiometryDetail dt)
            {
                dt.Dispose();
            });
            testDetailsProperty.Value?.Clear();
            kindProperties.Clear();
            similarProperties.Clear();
        }
    }
}
