/*
 * Builds the observable properties of an audiometry session info object and checks the version of
 * stored data for it. CtorHelper creates a PropertyFactory tied to the change-event handler, then
 * registers six properties, each seeded by asking a value chooser for the matching interface
 * member. CreateValueChooser reads a version from an object source and hands back a deserializing
 * chooser only on an exact match. GetPropertyName turns a lambda over the interface into a member
 * name.
 */
using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public partial class AudiometrySessionInfo
    {
        private void CtorHelper(IValueChooser<IAudiometrySessionInfo> initialValueChooser)
        {
            // The factory is assigned first because every CreateProperty call below goes through
            // this field, and binding OnPropertyChangedEvent here is what lets each new property
            // report changes.
            propertyFactory = new PropertyFactory<AudiometrySessionInfo>(OnPropertyChangedEvent);
            // Each call fills its backing field through out and takes its starting value from the
            // chooser, which resolves it by the interface member the lambda names.
            propertyFactory.CreateProperty(FreeFieldMultiSyllabicNormCurvePropertyName, out freeFieldMultiSyllabicNormCurveProperty,
                initialValueChooser.Choose(x => x.FreeFieldMultiSyllabicNormCurve));
            propertyFactory.CreateProperty(FreeFieldSingleSyllabicNormCurvePropertyName, out freeFieldSingleSyllabicNormCurveProperty,
                initialValueChooser.Choose(x => x.FreeFieldSingleSyllabicNormCurve));
            propertyFactory.CreateProperty(PhoneMultiSyllabicNormCurvePropertyName, out phoneMultiSyllabicNormCurveProperty,
                initialValueChooser.Choose(x => x.PhoneMultiSyllabicNormCurve));
            propertyFactory.CreateProperty(PhoneSingleSyllabicNormCurvePropertyName, out phoneSingleSyllabicNormCurveProperty,
                initialValueChooser.Choose(x => x.PhoneSingleSyllabicNormCurve));
            propertyFactory.CreateProperty(PtaFrequenciesAcPropertyName, out ptaFrequenciesAcProperty,
                initialValueChooser.Choose(x => x.PtaFrequenciesAc));
            propertyFactory.CreateProperty(PtaFrequenciesBcPropertyName, out ptaFrequenciesBcProperty,
                initialValueChooser.Choose(x => x.PtaFrequenciesBc));
        }

        /// <summary>
        /// Only data written with exactly the current version is accepted; any other version, older
        /// or newer, throws instead of being read with the wrong layout.
        /// </summary>
        private static DeserializerValueChooser<IAudiometrySessionInfo> CreateValueChooser(IObjectSource objectSource)
        {
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<IAudiometrySessionInfo>(objectSource);
            }

            // The same exception and phrase are raised for older data as well as newer, since any
            // version that is not equal to VersionValue falls through to this line.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.AudiometrySessionInformationPhrase);
        }

        /// <summary>
        /// Lambdas are typed against the interface, so only members declared on it can be named
        /// here.
        /// </summary>
        private static String GetPropertyName(Expression<Func<IAudiometrySessionInfo, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
    }
}
