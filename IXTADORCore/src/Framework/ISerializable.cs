/*
 * Object that writes itself through an ISerializer; not the runtime interface.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface ISerializable
    {
        void Serialize(ISerializer serializer);
    }
}
