/*
 * Holds a set of quality-control indicator collections and one nested response object as
 * change-tracked properties. Each property is created through a shared PropertyFactory under a
 * name taken from the property's own expression. All three constructors funnel into CtorHelper and
 * differ only in where initial values come from: nothing, another instance, or a serialized source
 * whose version must match. Collection setters store a fresh List copy, IsChanged and
 * ResetIsChanged act on the factory's properties, and Serialize writes the properties followed by
 * the type's Moniker and version.
 */
using System;
using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
    public class AmtasQcIndicators : IAmtasQcIndicators, ICustomSerializableEx, ISerializable, IChanged, IDisposable
    {
        /// <summary>
        /// Written as the serializer's Name in Serialize, and carried in the exception raised when
        /// a stored version is not accepted.
        /// </summary>
        public const string Moniker = "AmtasQcIndicators";

        /// <summary>
        /// The only version CreateValueChooser accepts, and the one Serialize writes, so data
        /// written here can be read back here.
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// Each name is derived from a property-access expression rather than typed as a string, so
        /// renaming the property renames the key. These keys register the properties in CtorHelper
        /// and are what callers pass to IsChanged(string).
        /// </summary>
        public static readonly string FalseAlarmRatesPropertyName = GetPropertyName(x => x.FalseAlarmRates);

        public static readonly string QcFailRatesPropertyName = GetPropertyName(x => x.QcFailRates);

        public static readonly string AverageAcTestRetestDiffsPropertyName = GetPropertyName(x => x.AverageAcTestRetestDiffs);

        public static readonly string TimesPerTrialPropertyName = GetPropertyName(x => x.TimesPerTrial);

        public static readonly string ResponsePropertyName = GetPropertyName(x => x.Response);

        public static readonly string AirBoneGapsPropertyName = GetPropertyName(x => x.AirBoneGaps);

        public static readonly string BoneAirGapsPropertyName = GetPropertyName(x => x.BoneAirGaps);

        public static readonly string MaskerAlertRatesPropertyName = GetPropertyName(x => x.MaskerAlertRates);

        /// <summary>
        /// Backing holders created by CtorHelper through propertyFactory; the public properties
        /// read and write only their Value.
        /// </summary>
        private Property<List<QcFalseAlarmRate>> falseAlarmRatesProperty;

        private Property<List<QcFailRate>> qcFailRatesProperty;

        private Property<List<QcRetestDiff>> averageAcTestRetestDiffsProperty;

        private Property<List<QcTimePerTrial>> timesPerTrialProperty;

        private Property<AmtasQcResponse> responseProperty;

        private Property<List<QcAirBoneGap>> airBoneGapsProperty;

        private Property<List<QcBoneAirGap>> boneAirGapsProperty;

        private Property<List<QcMaskerAlertRate>> maskerAlertRatesProperty;

        /// <summary>
        /// Owns every property created in CtorHelper and answers the change, serialization and
        /// disposal calls for all of them together.
        /// </summary>
        private PropertyFactory<AmtasQcIndicators> propertyFactory;

        public AmtasQcIndicators()
        {
            // A null source object is handed to the chooser here, whereas the copy constructor
            // hands it the instance to copy from.
            CtorHelper(new DelegateValueChooser<AmtasQcIndicators>(null));
        }

        public AmtasQcIndicators(AmtasQcIndicators other)
        {
            // A null other is rejected by VerifyMandatoryArgument before any property is created.
            CtorHelper(new DelegateValueChooser<AmtasQcIndicators>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public AmtasQcIndicators(IObjectSource objectSource)
        {
            // The source's version is checked in CreateValueChooser before CtorHelper runs, so a
            // rejected version leaves no properties built.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<AmtasQcIndicators> initialValueChooser)
        {
            // The factory must exist before any CreateProperty call, since each call registers its
            // property with it and fills the matching field through the out parameter.
            propertyFactory = new PropertyFactory<AmtasQcIndicators>();
            propertyFactory.CreateProperty<List<QcFalseAlarmRate>>(FalseAlarmRatesPropertyName, out falseAlarmRatesProperty, initialValueChooser.Choose(x => x.FalseAlarmRates));
            propertyFactory.CreateProperty<List<QcFailRate>>(QcFailRatesPropertyName, out qcFailRatesProperty, initialValueChooser.Choose(x => x.QcFailRates));
            propertyFactory.CreateProperty<List<QcRetestDiff>>(AverageAcTestRetestDiffsPropertyName, out averageAcTestRetestDiffsProperty, initialValueChooser.Choose(x => x.AverageAcTestRetestDiffs));
            propertyFactory.CreateProperty<List<QcTimePerTrial>>(TimesPerTrialPropertyName, out timesPerTrialProperty, initialValueChooser.Choose(x => x.TimesPerTrial));
            // Response is a nested AmtasQcResponse and is picked with ChooseSerializable, while
            // every other entry here uses Choose.
            propertyFactory.CreateProperty<AmtasQcResponse>(ResponsePropertyName, out responseProperty, initialValueChooser.ChooseSerializable(x => x.Response));
            propertyFactory.CreateProperty<List<QcAirBoneGap>>(AirBoneGapsPropertyName, out airBoneGapsProperty, initialValueChooser.Choose(x => x.AirBoneGaps));
            propertyFactory.CreateProperty<List<QcBoneAirGap>>(BoneAirGapsPropertyName, out boneAirGapsProperty, initialValueChooser.Choose(x => x.BoneAirGaps));
            propertyFactory.CreateProperty<List<QcMaskerAlertRate>>(MaskerAlertRatesPropertyName, out maskerAlertRatesProperty, initialValueChooser.Choose(x => x.MaskerAlertRates));
        }

        private static IValueChooser<AmtasQcIndicators> CreateValueChooser(IObjectSource objectSource)
        {
            // The version is compared as an exact string: 1.0 passes, while anything else, for
            // example 1.1 or 2.0, falls through to the exception.
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<AmtasQcIndicators>(objectSource);
            }

            // Any unaccepted version ends here, and the exception carries the newer-data phrase
            // and this type's Moniker.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public IEnumerable<QcFalseAlarmRate> FalseAlarmRates
        {
            get => falseAlarmRatesProperty.Value;
            // The setter copies the incoming sequence into a new List, so later changes to the
            // caller's collection do not reach the stored value. Null is stored as null rather
            // than as an empty list, and the getter hands back the stored list itself.
            set => falseAlarmRatesProperty.Value = value == null ? null : new List<QcFalseAlarmRate>(value);
        }

        public IEnumerable<QcFailRate> QcFailRates
        {
            get => qcFailRatesProperty.Value;
            set => qcFailRatesProperty.Value = value == null ? null : new List<QcFailRate>(value);
        }

        public IEnumerable<QcRetestDiff> AverageAcTestRetestDiffs
        {
            get => averageAcTestRetestDiffsProperty.Value;
            set => averageAcTestRetestDiffsProperty.Value = value == null ? null : new List<QcRetestDiff>(value);
        }

        public IEnumerable<QcTimePerTrial> TimesPerTrial
        {
            get => timesPerTrialProperty.Value;
            set => timesPerTrialProperty.Value = value == null ? null : new List<QcTimePerTrial>(value);
        }

        public AmtasQcResponse Response
        {
            get => responseProperty.Value;
            // Stored as given, with no copy, unlike the collection setters.
            set => responseProperty.Value = value;
        }

        public IEnumerable<QcAirBoneGap> AirBoneGaps
        {
            get => airBoneGapsProperty.Value;
            set => airBoneGapsProperty.Value = value == null ? null : new List<QcAirBoneGap>(value);
        }

        public IEnumerable<QcBoneAirGap> BoneAirGaps
        {
            get => boneAirGapsProperty.Value;
            set => boneAirGapsProperty.Value = value == null ? null : new List<QcBoneAirGap>(value);
        }

        public IEnumerable<QcMaskerAlertRate> MaskerAlertRates
        {
            get => maskerAlertRatesProperty.Value;
            set => maskerAlertRatesProperty.Value = value == null ? null : new List<QcMaskerAlertRate>(value);
        }

        public bool IsChanged()
        {
            // True when any property held by the factory reports a change; the string overload
            // narrows this to one name, such as FalseAlarmRatesPropertyName.
            return propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<AmtasQcIndicators, object>> propertyExpression)
        {
            // Shared by the static name fields above, so every key in this class comes from the
            // same expression-to-name conversion.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored silently, writing nothing and raising no error.
            if (serializer == null)
            {
                return;
            }

            // Property values are written first, then the Moniker and the version that
            // CreateValueChooser later checks when reading.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public void Dispose()
        {
            // Disposal goes through the factory, which holds every property created in CtorHelper.
            propertyFactory.Dispose();
        }
    }
}
