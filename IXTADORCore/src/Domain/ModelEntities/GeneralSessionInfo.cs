using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    /// <summary>
    /// The session's general comments; all data is held by SessionInfo, this type adds its moniker and
    /// version so that the comments are read back as general ones.
    /// </summary>
    public class GeneralSessionInfo : SessionInfo
    {
        public const string Moniker = nameof(GeneralSessionInfo);

        private const string VersionValue = "1.0";

        public GeneralSessionInfo() { }

        public GeneralSessionInfo(IObjectSource objectSource)
            : base(objectSource) { }

        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override bool Equals(object obj)
        {
            return (this == obj) || ((obj is GeneralSessionInfo) && base.Equals(obj));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool IsSameKind(IKind other)
        {
            return other is GeneralSessionInfo;
        }
    }
}
