namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// An object that XmlSerializer writes inline: its attributes and nodes go straight into the
    /// element named after the property, with no type name.
    /// </summary>
    public interface ICustomSerializableEx : ISerializable
    {
        void Serialize(ISerializer serializer);
    }
}
