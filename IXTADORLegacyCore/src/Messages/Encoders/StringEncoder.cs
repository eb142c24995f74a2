using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

/// <summary>
/// Writes text left-aligned in a fixed number of characters, cut or padded with spaces. Reading
/// drops the trailing spaces; a blank field reads as null.
/// </summary>
public class StringEncoder : IEncoder<string>
{
    public StringEncoder(int numberOfCharacters)
    {
        NumberOfCharacters = numberOfCharacters;
    }

    public int NumberOfCharacters { get; }

    public void Encode(TextWriter textWriter, string value) =>
        textWriter?.Write((value ?? string.Empty).PadRight(NumberOfCharacters).Substring(0, NumberOfCharacters));

    public string Decode(TextReader textReader)
    {
        var text = textReader.ReadCharacters(NumberOfCharacters).TrimEnd();
        return text.Length == 0 ? null : text;
    }
}
