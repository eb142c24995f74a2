using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    /// <summary>
    /// The session's clinical comments; all data is held by SessionInfo, this type adds its moniker and
    /// version so that the comments are read back as clinical ones.
    /// </summary>
    public class ClinicalSessionInfo : SessionInfo
    {
        public const string Moniker = nameof(ClinicalSessionInfo);

        private const string VersionValue = "1.0";

        public ClinicalSessionInfo() { }

        public ClinicalSessionInfo(IObjectSource objectSource)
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
            return (this == obj) || ((obj is ClinicalSessionInfo) && base.Equals(obj));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool IsSameKind(IKind other)
        {
            return other is ClinicalSessionInfo;
        }
    }
}
