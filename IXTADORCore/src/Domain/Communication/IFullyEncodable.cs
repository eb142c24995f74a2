/*
 * Extends IEncodable with Decode, so the object can also restore itself from text.
 */
using System.IO;

namespace ValbeLia.IxtadorCore.Domain.Communication
{
    public interface IFullyEncodable : IEncodable
    {
        void Decode(TextReader textReader);
    }
}
