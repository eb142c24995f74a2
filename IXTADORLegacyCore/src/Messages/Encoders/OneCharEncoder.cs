/*
 * Supplies single-character keys, read one at a time, to dictionary-based encoders.
 */
using System.IO;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

public abstract class OneCharEncoder<TValue> : DictionaryEncoder<char, TValue>
{
    public override int NumberOfCharacters => 1;

    protected override char ReadKey(TextReader reader)
    {
        return (char) reader.Read();
    }
}
