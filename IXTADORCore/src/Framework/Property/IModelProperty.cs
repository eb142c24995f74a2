/*
 * A property that can write itself through an ISerializer.
 */
namespace ValbeLia.IxtadorCore.Framework.Property
{
    public interface IModelProperty : IProperty
    {
        void Serialize(ISerializer serializer);
    }
}
