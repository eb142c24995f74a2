using System;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public partial class AudiometrySessionInfo
    {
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
