/*
 * Tympanometry-specific session info that adds no state to SessionInfo. It only asserts its own
 * kind in serialization, equality, IsSameKind and ToString.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Util;

    public class TympanometrySessionInfo : SessionInfo
    {
        public const string Moniker = "TympanometrySessionInfo";

        private const string VersionValue = "1.0";

        public TympanometrySessionInfo() { }

        public TympanometrySessionInfo(TympanometrySessionInfo other)
            : base(other) { }

        public TympanometrySessionInfo(IObjectSource objectSource)
            : base(objectSource) { }

        /// <summary>
        /// A null serializer writes nothing; otherwise base data is written before this type's name
        /// and version are set.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }

        #region Member: Object

        /// <summary>
        /// True for the same reference, or for another TympanometrySessionInfo whose base data is
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (this == obj) || ((obj is TympanometrySessionInfo) && base.Equals(obj));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// True for any TympanometrySessionInfo, whatever its contents.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            return (other is TympanometrySessionInfo);
        }

        public override string ToString()
        {
            // Returns only the type name, with no session data.
            return typeof(TympanometrySessionInfo).Name;
        }
        #endregion
    }
}
