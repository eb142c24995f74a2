using System.IO;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

/// <summary>
/// Table encoder whose codes are strings of one fixed length.
/// </summary>
public abstract class FixedStringEncoder<TValue> : DictionaryEncoder<string, TValue>
{
    private readonly int length;

    protected FixedStringEncoder(int length)
    {
        this.length = length;
    }

    public override int NumberOfCharacters => length;

    protected override string ReadKey(TextReader reader) => reader.ReadCharacters(length);
}
