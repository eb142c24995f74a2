/*
 * Declares an object that writes its own encoded form to a TextWriter.
 */
using System.IO;

namespace ValbeLia.IxtadorCore.Domain.Communication
{
    public interface IEncodable
    {
        void Encode(TextWriter textWriter);
    }
}
