using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    /// <summary>
    /// Represents an Audiometry Classification.
    /// </summary>
    public class AudiometryClassification : Audiometry, IAudiometryClassification
    {
        #region constants
        public const string Moniker = "AudiometryClassification";
        public const string VersionValue = "1.0";

        public static readonly string AmtasQcSummaryPropertyName = GetPropertyName(x => x.AmtasQcSummary);
        public static readonly string AmtasQcIndicatorsPropertyName = GetPropertyName(x => x.AmtasQcIndicators);
        public static readonly string AmtasQcPredictionPropertyName = GetPropertyName(x => x.AmtasQcPrediction);
        public static readonly string AmtasPTAsPropertyName = GetPropertyName(x => x.AmtasPTAs);
        public static readonly string AmtasCommentsPropertyName = GetPropertyName(x => x.AmtasComments);
        public static readonly string AmclassAudiogramClassificationsPropertyName = GetPropertyName(x => x.AmclassAudiogramClassifications);
        public static readonly string AmtasScreeningPropertyName = GetPropertyName(x => x.AmtasScreening);
        
        /// <summary>
        /// The "#" placeholders drop leading zeros, so 0.5 prints as "0.5" and 12 as "12". The
        /// output follows the current culture.
        /// </summary>
        private const string doubleFormat = "###0.0";
        private const string percentile = "%ile";
        private const string intFormat = "###0";
        #endregion

        #region private fields
        private Property<AmtasQcSummary> amtasQcSummaryProperty;
        private Property<AmtasQcIndicators> amtasQcIndicatorsProperty;
        private Property<AmtasQcPrediction> amtasQcPredictionProperty;
        private Property<List<AmtasPTA>> amtasPTAsProperty;
        private Property<string> amtasCommentsProperty;
        private Property<List<AmclassAudiogramClassification>> amclassAudiogramClassificationsProperty;
        private Property<AmtasScreening> amtasScreeningProperty;
        private PropertyFactory<AudiometryClassification> propertyFactory;
        #endregion

        #region construction
        /// <summary>
        /// Initializes a new instance of the <see cref="AudiometryClassification" /> class.
        /// </summary>
        public AudiometryClassification()
        {
            // With no source object, every property gets the chooser's default value.
            CtorHelper(new DelegateValueChooser<AudiometryClassification>(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiometryClassification" /> class by deep copying the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        public AudiometryClassification(AudiometryClassification other)
            : base((IAudiometry)other)
        {
            // The base copies the inherited state first, and then each property here is taken from
            // the other instance. The parts and the list items are copied through their own copy
            // constructors, so the Clone method gives a copy that can be disposed on its own.
            CtorHelper(new DelegateValueChooser<AudiometryClassification>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiometryClassification"/> class from the specified object source.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        public AudiometryClassification(IObjectSource objectSource)
            : base(objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }
        #endregion

        #region private methods
        /// <summary>
        /// Does the work of the constructors.
        /// </summary>
        /// <param name="initialValueChooser">The initial value chooser.</param>
        private void CtorHelper(IValueChooser<AudiometryClassification> initialValueChooser)
        {
            // The factory must exist before any property is created. IsEmpty, change tracking,
            // equality, hashing, serialization and Dispose all work through it, so every property
            // has to be registered here.
            propertyFactory = new PropertyFactory<AudiometryClassification>();

            #region AmtasQcSummary
            propertyFactory.CreateProperty(AmtasQcSummaryPropertyName, out amtasQcSummaryProperty,
                initialValueChooser.ChooseSerializable(x => x.AmtasQcSummary == null ? null : new AmtasQcSummary(x.AmtasQcSummary)));
            #endregion

            #region AmtasQcIndicators
            propertyFactory.CreateProperty(AmtasQcIndicatorsPropertyName, out amtasQcIndicatorsProperty,
                initialValueChooser.ChooseSerializable(x => x.AmtasQcIndicators == null ? null : new AmtasQcIndicators(x.AmtasQcIndicators)));
            #endregion

            #region AmtasQcPrediction
            propertyFactory.CreateProperty(AmtasQcPredictionPropertyName, out amtasQcPredictionProperty,
                initialValueChooser.ChooseSerializable(x => x.AmtasQcPrediction == null ? null : new AmtasQcPrediction(x.AmtasQcPrediction)));
            #endregion

            #region AmtasPTAs
            // The lists and the comments string go through Choose rather than ChooseSerializable,
            // unlike the object-valued parts.
            propertyFactory.CreateProperty(AmtasPTAsPropertyName, out amtasPTAsProperty,
                initialValueChooser.Choose(x => x.AmtasPTAs?.Select(item => new AmtasPTA(item))));
            #endregion

            #region AmtasComments
            propertyFactory.CreateProperty(AmtasCommentsPropertyName, out amtasCommentsProperty,
                initialValueChooser.Choose(x => x.AmtasComments));
            #endregion

            #region AmclassAudiogramClassifications
            propertyFactory.CreateProperty(AmclassAudiogramClassificationsPropertyName, out amclassAudiogramClassificationsProperty,
                initialValueChooser.Choose(x => x.AmclassAudiogramClassifications?.Select(item => new AmclassAudiogramClassification(item))));
            #endregion

            #region AmtasScreening
            propertyFactory.CreateProperty(AmtasScreeningPropertyName, out amtasScreeningProperty,
                initialValueChooser.ChooseSerializable(x => x.AmtasScreening == null ? null : new AmtasScreening(x.AmtasScreening)));
            #endregion
        }

        /// <summary>
        /// Creates a value chooser from the specified object source.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        /// <returns>A newly created value chooser.</returns>
        /// <exception cref="FrameworkException">Data is from a newer version than this program, you need to update.</exception>
        private static IValueChooser<AudiometryClassification> CreateValueChooser(IObjectSource objectSource)
        {
            var version = SerializableUtil.ReadVersion(objectSource);

            // Only the exact version string is accepted. Any other value is treated as data from a
            // newer program, including an older or missing version.
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<AudiometryClassification>(objectSource);
            }

            // Reading stops here, so unknown newer data is never loaded only partly.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }
        #endregion
        #region public properties
        /// <summary>
        /// Gets the amtas qc summary.
        /// </summary>
        /// <value>
        /// The amtas qc summary.
        /// </value>
        public AmtasQcSummary AmtasQcSummary
        {
            get => amtasQcSummaryProperty.Value;
            set => amtasQcSummaryProperty.Value = value;
        }

        /// <summary>
        /// Gets the amtas qc indicators.
        /// </summary>
        /// <value>
        /// The amtas qc indicators.
        /// </value>
        public AmtasQcIndicators AmtasQcIndicators
        {
            get => amtasQcIndicatorsProperty.Value;
            set => amtasQcIndicatorsProperty.Value = value;
        }

        /// <summary>
        /// Gets the amtas qc prediction.
        /// </summary>
        /// <value>
        /// The amtas qc prediction.
        /// </value>
        public AmtasQcPrediction AmtasQcPrediction
        {
            get => amtasQcPredictionProperty.Value;
            set => amtasQcPredictionProperty.Value = value;
        }

        /// <summary>
        /// Gets the amtas p t as.
        /// </summary>
        /// <value>
        /// The amtas p t as.
        /// </value>
        public IEnumerable<AmtasPTA> AmtasPTAs
        {
            get => amtasPTAsProperty.Value;
            // The incoming sequence is copied into a new List, so later changes to the caller's
            // collection are not seen here. Null is stored as null, not as an empty list.
            set => amtasPTAsProperty.Value = value == null ? null : new List<AmtasPTA>(value);
        }

        /// <summary>
        /// Gets the amtas comments.
        /// </summary>
        /// <value>
        /// The amtas comments.
        /// </value>
        public string AmtasComments
        {
            get => amtasCommentsProperty.Value;
            set => amtasCommentsProperty.Value = value;
        }

        /// <summary>
        /// Gets the amclass audiogram classifications.
        /// </summary>
        /// <value>
        /// The amclass audiogram classifications.
        /// </value>
        public IEnumerable<AmclassAudiogramClassification> AmclassAudiogramClassifications
        {
            get => amclassAudiogramClassificationsProperty.Value;
            // The sequence is copied here for the same reason as AmtasPTAs, and null is kept as
            // null.
            set => amclassAudiogramClassificationsProperty.Value = value == null ? null : new List<AmclassAudiogramClassification>(value);
        }

        /// <summary>
        /// Gets the amtas screening.
        /// </summary>
        /// <value>
        /// The amtas screening.
        /// </value>
        public AmtasScreening AmtasScreening
        {
            get => amtasScreeningProperty.Value;
            set => amtasScreeningProperty.Value = value;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public override bool IsEmpty
        {
            // Only the properties registered in the factory decide emptiness. Inherited state is
            // not considered.
            get => propertyFactory.IsEmpty();
        }

        /// <summary>
        /// Gets the type of the test.
        /// </summary>
        /// <value>
        /// The type of the test.
        /// </value>
        public override TestType TestType
        {
            get => TestType.AutomatedAudiometry;
        }

        /// <summary>
        /// Gets the test description.
        /// </summary>
        /// <value>
        /// The test description.
        /// </value>
        public override string TestDescription
        {
            // The description depends only on whether screening data is present.
            get => AmtasScreening == null ? Resources.AudiometryClassificationPhrase : Resources.AudiometryScreeningPhrase;
        }

        /// <summary>
        /// Gets the short date string of the creation date.
        /// </summary>
        public string ShortDateString
        {
            get => CreationDate.ToShortDateString();
        }

        #endregion
        #region public methods
        /// <summary>
        /// Numerous types implement ITest
        /// but only one will ever be the same kind as another instance of ITest.
        /// It determines true "kind" equivalence rather than leveraging .Net type equivalence.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool IsSameKind(IKind other)
        {
            // Kind is decided by runtime type alone, so any two instances are the same kind
            // whatever their content.
            return other is AudiometryClassification;
        }

        /// <summary>
        /// Returns a new, discrete copy of this instance.
        /// </summary>
        /// <returns>
        /// A new, discrete copy of this instance.
        /// </returns>
        public override ITest Clone()
        {
            return new AudiometryClassification(this);
        }

        /// <summary>
        /// Returns true if this instance is changed since the last Serialized.
        /// </summary>
        /// <returns>Changed indicator.</returns>
        public override bool IsChanged()
        {
            // Changes in either the inherited state or this class's properties count.
            return base.IsChanged() || propertyFactory.IsChanged();
        }

        /// <summary>
        /// Returns true if the value of the specified property is changed since the last Serialized.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Changed indicator.</returns>
        public override bool IsChanged(string propertyName)
        {
            return base.IsChanged(propertyName) || propertyFactory.IsChanged(propertyName);
        }

        /// <summary>
        /// Resets the IsChanged flags to false.
        /// </summary>
        public override void ResetIsChanged()
        {
            base.ResetIsChanged();
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns>The property name.</returns>
        private static string GetPropertyName(Expression<Func<AudiometryClassification, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Serializes this instance to the specified serializer.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored silently and does not throw.
            if (serializer == null)
            {
                return;
            }

            // The order is base state, then own properties, then name and version. Readers of this
            // data expect this layout, so the order must not change.
            base.Serialize(serializer);

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Equality needs the same derived type, equal base state and equal registered
            // properties, and GetHashCode combines the same two parts.
            return obj is AudiometryClassification instance &&
                base.Equals(obj) &&
                propertyFactory.Equals(instance.propertyFactory);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}: Id = {1}", typeof(AudiometryClassification).Name, EntityId);
        }

        /// <summary>
        /// Creates a snapshot of this instance's current state as a string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        /// <summary>
        /// Gets the predicted average absolute difference string.
        /// </summary>
        public string GetPredictedAverageAbsoluteDiffString()
        {
            // The conditional operator covers only a null AmtasQcPrediction. A null
            // PredictionValues would still throw inside ToList.
            var predictionValues = AmtasQcPrediction?.PredictionValues.ToList();
            string valueString = string.Empty;

            // No prediction, or an empty prediction list, gives an empty string rather than "0".
            if (predictionValues == null || !predictionValues.Any())
            {
                return string.Empty;
            }

            // Only the first element is the displayed value, rounded to a whole number by the
            // integer format.
            valueString = predictionValues.First().Value.ToString(intFormat);

            // Add rank percentile consists of 2nd element if not present return without it
            if (predictionValues.Count <= 1)
            {
                return valueString;
            }

            // The second prediction value is a fraction that is shown as a percentile rank. For
            // example, values 12.4 and 0.873 give "12 (87 %ile)". Convert.ToInt32 rounds to the
            // nearest even number on a tie, so 0.125 gives 12.
            return string.Format("{0} ({1:D} {2})", valueString, Convert.ToInt32(predictionValues[1].Value * 100), percentile);
        }

        /// <summary>
        /// Gets the times per trial string.
        /// </summary>
        public string GetTimesPerTrialString()
        {
            // A null AmtasQcIndicators gives an empty string. The indicator lists themselves must
            // not be null.
            var timesPerTrial = AmtasQcIndicators?.TimesPerTrial.ToList();
            string valueString = string.Empty;

            if (timesPerTrial == null || !timesPerTrial.Any())
            {
                return string.Empty;
            }

            double perTrialvalue = timesPerTrial.First().Value;
            // Taking the remainder after a decimal cast gives the exact fractional part, e.g. 2.05
            // gives 0.05 and 2.5 gives 0.5. Casting throws OverflowException when the value is
            // NaN, infinite or beyond the decimal range.
            decimal decimalValue = (decimal)perTrialvalue % 1;
            if (decimalValue != 0)
            {
                // Check if decimal value's one's place value is 0, Display without floating point
                string onesPlaceValue = Math.Abs(decimalValue).ToString(CultureInfo.InvariantCulture).Substring(2, 1);
                // A tenths digit of 0 means the one-decimal format would print ".0", so the
                // integer format is used and the value is rounded to a whole number.
                valueString = perTrialvalue.ToString(!onesPlaceValue.Equals("0") ? doubleFormat : intFormat);
            }
            else
            {
                valueString = perTrialvalue.ToString(intFormat);
            }

            // Add rank percentile consists of 4th element if not present return without it
            if (timesPerTrial.Count <= 3)
            {
                return valueString;
            }

            // The fourth element holds the rank as a fraction. For example, a first value of 3.2
            // and a fourth value of 0.45 give "3.2 (45 %ile)".
            return string.Format("{0} ({1:D} {2})", valueString, Convert.ToInt32(timesPerTrial[3].Value * 100), percentile);
        }

        /// <summary>
        /// Gets the false alarm rate string.
        /// </summary>
        public string GetFalseAlarmRateString()
        {
            var falseAlarmRates = AmtasQcIndicators?.FalseAlarmRates.ToList();
            string valueString = string.Empty;

            if (falseAlarmRates == null || !falseAlarmRates.Any())
            {
                return string.Empty;
            }

            valueString = falseAlarmRates.First().Value.ToString(intFormat);

            // Add rank percentile consists of 4th element if not present return without it
            if (falseAlarmRates.Count <= 3)
            {
                return valueString;
            }

            return string.Format("{0} ({1:D} {2})", valueString, Convert.ToInt32(falseAlarmRates[3].Value * 100), percentile);
        }

        /// <summary>
        /// Gets the average ac test retest difference string.
        /// </summary>
        public string GetAverageAcTestRetestDiffString()
        {
            var retestDiffs = AmtasQcIndicators?.AverageAcTestRetestDiffs.ToList();
            string valueString = string.Empty;

            if (retestDiffs == null || !retestDiffs.Any())
            {
                return string.Empty;
            }

            valueString = retestDiffs.First().Value.ToString(intFormat);

            // Add rank percentile consists of 4th element if not present return without it
            if (retestDiffs.Count <= 3)
            {
                return valueString;
            }

            return string.Format("{0} ({1:D} {2})", valueString, Convert.ToInt32(retestDiffs[3].Value * 100), percentile);
        }

        /// <summary>
        /// Gets the QC fail rate string.
        /// </summary>
        public string GetQcFailRateString()
        {
            var qcFailRates = AmtasQcIndicators?.QcFailRates.ToList();
            string valueString = string.Empty;

            if (qcFailRates == null || !qcFailRates.Any())
            {
                return string.Empty;
            }

            valueString = qcFailRates.First().Value.ToString(intFormat);

            // Add rank percentile consists of 4th element if not present return without it
            if (qcFailRates.Count <= 3)
            {
                return valueString;
            }

            return string.Format("{0} ({1:D} {2})", valueString, Convert.ToInt32(qcFailRates[3].Value * 100), percentile);
        }

        /// <summary>
        /// Gets the masker alert string.
        /// </summary>
        public string GetMaskerAlertString()
        {
            var maskerAlertRates = AmtasQcIndicators?.MaskerAlertRates.ToList();
            string valueString = string.Empty;

            if (maskerAlertRates == null || !maskerAlertRates.Any())
            {
                return string.Empty;
            }

            valueString = maskerAlertRates.First().Value.ToString(intFormat);

            // Add rank percentile consists of 4th element if not present return without it
            if (maskerAlertRates.Count <= 3)
            {
                return valueString;
            }

            return string.Format("{0} ({1:D} {2})", valueString, Convert.ToInt32(maskerAlertRates[3].Value * 100), percentile);
        }

        /// <summary>
        /// Gets the air bone gap string.
        /// </summary>
        public string GetAirBoneGapString()
        {
            var airBoneGaps = AmtasQcIndicators?.AirBoneGaps.ToList();
            string valueString = string.Empty;

            if (airBoneGaps == null || !airBoneGaps.Any())
            {
                return string.Empty;
            }

            valueString = airBoneGaps.First().Value.ToString(intFormat);

            // Add rank percentile consists of 4th element if not present return without it
            if (airBoneGaps.Count <= 3)
            {
                return valueString;
            }

            return string.Format("{0} ({1:D} {2})", valueString, Convert.ToInt32(airBoneGaps[3].Value * 100), percentile);
        }

        /// <summary>
        /// Gets the bone air gap string.
        /// </summary>
        public string GetBoneAirGapString()
        {
            var boneAirGaps = AmtasQcIndicators?.BoneAirGaps.ToList();
            string valueString = string.Empty;

            if (boneAirGaps == null || !boneAirGaps.Any())
            {
                return string.Empty;
            }

            valueString = boneAirGaps.First().Value.ToString(intFormat);

            // Add rank percentile consists of 4th element if not present return without it
            if (boneAirGaps.Count <= 3)
            {
                return valueString;
            }

            return string.Format("{0} ({1:D} {2})", valueString, Convert.ToInt32(boneAirGaps[3].Value * 100), percentile);
        }
        #endregion
        #region IDisposable

        public override void Dispose()
        {
            // Each part that is present is disposed before the factory and the base. The lists are
            // disposed item by item and then cleared, so no disposed element stays reachable
            // through the properties.
            AmtasQcSummary?.Dispose();
            AmtasQcPrediction?.Dispose();
            AmtasQcIndicators?.Dispose();
            // This goes through the backing field to reach the List itself, because the public
            // property exposes only an IEnumerable.
            amtasPTAsProperty.Value?.ForEach(item => item.Dispose());
            amtasPTAsProperty.Value?.Clear();
            amclassAudiogramClassificationsProperty.Value?.ForEach(item => item.Dispose());
            amclassAudiogramClassificationsProperty.Value?.Clear();
            AmtasScreening?.Dispose();
            propertyFactory.Dispose();
            base.Dispose();
        }
        #endregion
    }
}
