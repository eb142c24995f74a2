/*
 * Declares a two-way text encoder for one value type, reporting a character count.
 */
using System.IO;

namespace ValbeLia.IxtadorCore.Domain.Communication
{
    public interface IEncoder<TValue>
    {
        int NumberOfCharacters { get; }
        void Encode(TextWriter textWriter, TValue value);
        TValue Decode(TextReader textReader);
    }
}
