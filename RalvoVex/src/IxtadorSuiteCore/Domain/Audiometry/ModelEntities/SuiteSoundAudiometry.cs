#region ValbeLia library using statements

#region IXTADOR Core

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

#endregion IXTADOR Core

#region IXTADOR Audiometry

using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;

#endregion IXTADOR Audiometry

#region IXTADOR Suite Core

using ValbeLia.IxtadorSuiteCore.Properties;

#endregion IXTADOR Suite Core

#endregion ValbeLia library using statements

#region System using statements

using System;
using System.Collections.Generic;
using System.Linq;

#endregion System using statements

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities
{
    /// <summary>
    /// Audiometry test information for an individual ear, including thresholds, stimulus levels and transducer information.
    /// This object can be cloned with the Clone method.
    /// </summary>
    public class SuiteSoundAudiometry : SoundAudiometry
    {

        #region static fields and constants

        /// <summary>
        /// A meaningful label for the object
        /// </summary>
        public const string Moniker = "SuiteSoundAudiometry";

        /// <summary>
        /// Written by Serialize and required by CreateValueChooser; changing it makes data saved
        /// under the old value fail to load.
        /// </summary>
        private const string VersionValue = "1.1";

        /// <summary>
        /// Defines the property name for the IsPureToneAverageSuppliedByDevice property.
        /// </summary>
        public static readonly string IsPureToneAverageSuppliedByDevicePropertyName = GetPropertyName(x => x.IsPureToneAverageSuppliedByDevice);

        #endregion static fields and constants

        #region instance fields

        private Property<bool> isPureToneAverageSuppliedByDeviceProperty;
        private PropertyFactory<SuiteSoundAudiometry> propertyFactory;
        private Guid? originalSessionGuid;

        #endregion instance fields

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SuiteSoundAudiometry"/> class.
        /// </summary>
        /// <param name="testType">The type of audiometry test associated with the measurement.</param>
        public SuiteSoundAudiometry(TestType testType)
            : base(testType)
        {
            // A null source gives the factory-backed flag its default value.
            CtorHelper(new DelegateValueChooser<SuiteSoundAudiometry>(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SuiteSoundAudiometry"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="isPureToneAverageSuppliedByDevice">if set to <c>true</c> [is pure tone average supplied by device].</param>
        /// <param name="originalSessionId">Id for the original session.</param>
        public SuiteSoundAudiometry(SoundAudiometry other, bool isPureToneAverageSuppliedByDevice, Guid? originalSessionId = null)
            : base(other)
        {
            CtorHelper(new DelegateValueChooser<SuiteSoundAudiometry>(null));

            isPureToneAverageSuppliedByDeviceProperty.Value = isPureToneAverageSuppliedByDevice;
            // Must follow the base copy, because the setter pushes the id into the copied test
            // details.
            OriginalSessionId = originalSessionId;

            // Setting the flag above marks the property as changed, so the flag is reset and a
            // freshly built copy is not reported as edited.
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SuiteSoundAudiometry"/> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public SuiteSoundAudiometry(SuiteSoundAudiometry other)
            : base(other)
        {
            CtorHelper(new DelegateValueChooser<SuiteSoundAudiometry>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));

            // OriginalSessionId is a plain field outside the property factory, so it is copied by
            // hand; IsBonePtaSupplied is not copied here.
            OriginalSessionId = other.OriginalSessionId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SuiteSoundAudiometry"/> class.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        public SuiteSoundAudiometry(IObjectSource objectSource)
            : base(objectSource)
        {
            // Throws when the stored version is not VersionValue, before any property is read.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        #endregion constructors

        #region instance properties

        /// <summary>
        /// Gets a value indicating whether the Pure Tone Average is supplied by a hardware device.
        /// </summary>
        public bool IsPureToneAverageSuppliedByDevice
        {
            get
            {
                return isPureToneAverageSuppliedByDeviceProperty.Value;
            }
        }

        /// <summary>
        /// Gets or sets the original session id.
        /// 
        /// The original session id will not be null if the test is a completed test being added to a currently active session (this was implemented to help with traceability).
        /// The original session id is null for all other test.
        /// </summary>
        public Guid? OriginalSessionId
        {
            get
            {
                return originalSessionGuid;
            }
            set
            {
                originalSessionGuid = value;

                // Only details present at assignment get the id; details added afterwards keep
                // their own value.
                foreach (SoundAudiometryDetail soundAudiometryDetail in TestDetails)
                {
                    soundAudiometryDetail.OriginalSessionId = originalSessionGuid;
                }
            }
        }

        /// <summary>
        /// Indicates that this Sound Audiometry test was singled out to provide additional PTA information. 
        /// </summary>
        public bool IsBonePtaSupplied
        {
            get;
            set;
        }

        #endregion instance properties

        #region static methods

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<SuiteSoundAudiometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private static IValueChooser<SuiteSoundAudiometry> CreateValueChooser(IObjectSource objectSource)
        {
            // Only an exact match with VersionValue is accepted; any other stored version throws
            // below.
            if (SerializableUtil.ReadVersion(objectSource, Moniker) == VersionValue)
            {
                return new DeserializerValueChooser<SuiteSoundAudiometry>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.SuiteSoundAudiometryPhrase);
        }

        #endregion static methods

        #region instance methods

        private void CtorHelper(IValueChooser<SuiteSoundAudiometry> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<SuiteSoundAudiometry>();
            propertyFactory.CreateProperty(IsPureToneAverageSuppliedByDevicePropertyName, out isPureToneAverageSuppliedByDeviceProperty,
                initialValueChooser.Choose(x => x.IsPureToneAverageSuppliedByDevice));
        }

        /// <summary>
        /// Serializes the specified serializer.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing and raises no error.
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            propertyFactory.Serialize(serializer);

            // The version is tagged under Moniker, the same name CreateValueChooser reads it back
            // with.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue, Moniker);
        }

        /// <summary>
        /// Calculates the PTA based on air conduction frequencies.
        /// </summary>
        /// <param name="airConductionPureToneAverageFrequencies">The air conduction PTA frequencies.</param>
        public void CalculateAirConductionPta(IEnumerable<Hertz> airConductionPureToneAverageFrequencies)
        {
            // Non-air tests are skipped here so one tone list cannot overwrite another medium's
            // average.
            if (!Equals(TransmissionMedium, ConductionType.Air))
            {
                return;
            }

            CalculatePta(airConductionPureToneAverageFrequencies);
        }

        /// <summary>
        /// Calculates the PTA based on bone or forehead conduction frequencies.
        /// </summary>
        /// <param name="boneConductionPureToneAverageFrequencies">The bone conduction PTA frequencies.</param>
        public void CalculateBoneConductionPta(IEnumerable<Hertz> boneConductionPureToneAverageFrequencies)
        {
            // Forehead placement counts as bone conduction for the average.
            if (!Equals(TransmissionMedium, ConductionType.Bone) && !Equals(TransmissionMedium, ConductionType.Forehead))
            {
                return;
            }

            CalculatePta(boneConductionPureToneAverageFrequencies);
        }

        private void CalculatePta(IEnumerable<Hertz> pureToneAverageFrequencies)
        {
            // && binds before ||, so a device-supplied average is kept unless IsBonePtaSupplied is
            // set; a null tone list leaves PureToneAverage unchanged.
            if (pureToneAverageFrequencies == null || isPureToneAverageSuppliedByDeviceProperty.Value && !IsBonePtaSupplied)
            {
                return;
            }

            // Only low-frequency pure-tone tests measuring hearing level get a calculated average.
            if (!Equals(TestType, TestType.PureToneLowFrequency) || !Equals(Purpose, MeasurementType.HearingLevel))
            {
                return;
            }

            List<Hertz> ptaFrequencies = new List<Hertz>(pureToneAverageFrequencies);
            List<SoundAudiometryDetail> soundAudiometryDetailList =
                FindAll(x => ptaFrequencies.Contains(x.Frequency) && x.CompletionStatus == CompletionStatus.Successful);

            // Fewer successful matching details than requested tones clears the average instead of
            // leaving a stale one.
            if (soundAudiometryDetailList.Count < ptaFrequencies.Count)
            {
                PureToneAverage = null;

                return;
            }

            // Rounded to two decimals; thresholds 10, 20 and 35 give 65 / 3 = 21.666…, stored as
            // 21.67.
            double averageThreshold = Math.Round(soundAudiometryDetailList.Aggregate(0.0, (current, soundAudiometryDetail) => current + soundAudiometryDetail.TestEarThreshold) / soundAudiometryDetailList.Count, 2);

            // An empty tone list makes the sum 0 over a count of 0, which is NaN; NaN or an
            // out-of-range result leaves the current average in place.
            if (double.IsNaN(averageThreshold) ||
                averageThreshold < Decibel.MinimumValue ||
                averageThreshold > Decibel.MaximumValue)
            {
                return;
            }

            // The changed-value check below compares against the current average rounded to two
            // decimals.
            Decibel newPureToneAverage = new Decibel(averageThreshold);

            // If the PureToneAverage is just being updated to a new Decibel value of virtually the same value....forget it!!
            if (Math.Abs(newPureToneAverage - Math.Round(PureToneAverage, 2)) < 0.020)
            {
                return;
            }

            PureToneAverage = newPureToneAverage;
        }

        #endregion instance methods

        #region ITest methods

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return String.Format("{0}: Id = {1}", typeof(SuiteSoundAudiometry).Name, EntityId);
        }

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // The factory is disposed after the base has released its own resources.
            propertyFactory.Dispose();
        }

        /// <summary>
        /// Makes a deep copy of this object.
        /// </summary>
        /// <returns>Cloned object.</returns>
        public override ITest Clone()
        {
            // The copy constructor leaves IsBonePtaSupplied at false, so Clone sets it to keep the
            // bone-PTA override.
            return new SuiteSoundAudiometry(this)
            {
                IsBonePtaSupplied = this.IsBonePtaSupplied
            };
        }

        #endregion ITest methods
    }
}
