/*
 * Defines the audiometry session record, which extends SessionInfo with the curve and frequency
 * properties declared in its other part. Each constructor passes a value chooser to CtorHelper.
 * The parameterless one passes a delegate chooser with no source, the copy constructor passes one
 * over the other instance, and the object-source one passes whatever CreateValueChooser builds.
 * Serialization, equality, hashing and state snapshots go to the base class first and then to
 * propertyFactory, which stands for this class's own properties.
 */
using System;
using System.Collections.Generic;

using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public partial class AudiometrySessionInfo : SessionInfo, IAudiometrySessionInfo
    {
        public const String Moniker = "AudiometrySessionInfo";

        private const String VersionValue = "1.0";

        private PropertyFactory<AudiometrySessionInfo> propertyFactory;

        /// <summary>
        /// These backing fields hold concrete List values, and the public accessors expose them
        /// only as IEnumerable.
        /// </summary>
        private Property<List<SpeechCurvePoint>> freeFieldMultiSyllabicNormCurveProperty;
        private Property<List<SpeechCurvePoint>> freeFieldSingleSyllabicNormCurveProperty;

        private Property<List<SpeechCurvePoint>> phoneMultiSyllabicNormCurveProperty;
        private Property<List<SpeechCurvePoint>> phoneSingleSyllabicNormCurveProperty;

        private Property<List<Frequency>> ptaFrequenciesAcProperty;
        private Property<List<Frequency>> ptaFrequenciesBcProperty;

        public AudiometrySessionInfo()
        {
            CtorHelper(new DelegateValueChooser<AudiometrySessionInfo>((AudiometrySessionInfo) null));
        }

        public AudiometrySessionInfo(AudiometrySessionInfo other) : base(other)
        {
            CtorHelper(new DelegateValueChooser<AudiometrySessionInfo>(other.VerifyMandatoryArgument("other")));
        }

        public AudiometrySessionInfo(IObjectSource objectSource) : base(objectSource)
        {
            CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")));
        }

        public override void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored rather than rejected, so nothing is written at all, not
            // even the base state.
            if (serializer == null)
            {
                return;
            }

            // The order is the base state first, then this type's name and version, then this
            // class's own property values.
            base.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as AudiometrySessionInfo;

            // Equality requires a compatible runtime type, equal base state and equal own
            // properties. GetHashCode below combines the same two parts, so equal objects hash
            // alike.
            return other != null &&
                   base.Equals(obj) &&
                   propertyFactory.Equals(other.propertyFactory);
        }

        public override Int32 GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        public override Boolean IsSameKind(IKind other)
        {
            // The check uses is, so subclasses of this type also count as the same kind.
            return other is AudiometrySessionInfo;
        }

        public override String ToString()
        {
            // Returns only the type name, with no id or property values.
            return typeof(AudiometrySessionInfo).Name;
        }

        public override String CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
        }
    }
}
