namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// Writes an object's state through an ISerializer.
    /// </summary>
    public interface ISerializable
    {
        void Serialize(ISerializer serializer);
    }
}
