using System.Globalization;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

/// <summary>
/// Writes whole numbers in decimal, right-aligned with spaces in a fixed number of characters, as
/// in " 5" or "-600".
/// </summary>
public class IntEncoder : IEncoder<int>
{
    public IntEncoder(int numberOfCharacters)
    {
        NumberOfCharacters = numberOfCharacters;
    }

    public int NumberOfCharacters { get; }

    public void Encode(TextWriter textWriter, int value) =>
        textWriter?.Write(value.ToString(CultureInfo.InvariantCulture).PadLeft(NumberOfCharacters));

    public int Decode(TextReader textReader) =>
        int.Parse(textReader.ReadCharacters(NumberOfCharacters), NumberStyles.Integer, CultureInfo.InvariantCulture);
}
