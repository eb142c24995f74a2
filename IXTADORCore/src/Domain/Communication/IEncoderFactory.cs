/*
 * Declares a factory that produces an encoder for any requested value type.
 */
namespace ValbeLia.IxtadorCore.Domain.Communication
{
    public interface IEncoderFactory
    {
        IEncoder<TType> CreateEncoder<TType>();
    }
}
