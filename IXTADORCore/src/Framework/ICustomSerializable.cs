namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// An object that XmlSerializer writes as a child element wrapping an element that carries the
    /// object's type name, so that a reader can rebuild the concrete type.
    /// </summary>
    public interface ICustomSerializable : ISerializable
    {
        void Serialize(ISerializer serializer);
    }
}
