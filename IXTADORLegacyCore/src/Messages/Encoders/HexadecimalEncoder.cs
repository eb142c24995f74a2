using System.Globalization;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

/// <summary>
/// Writes whole numbers as a fixed count of uppercase hexadecimal digits. Four digits or more
/// hold a two's-complement word, so "FFFC" is -4 and "8000" is -32768; one or two digits hold an
/// unsigned nibble or byte, so "FF" is 255. A negative value keeps its low digits: -1 in two digits
/// is "FF". Digits are padded with zeros, or with spaces when asked.
/// </summary>
public class HexadecimalEncoder : IEncoder<int>
{
    private const int SignedDigits = 4;

    private readonly bool isSpacePadded;

    public HexadecimalEncoder(int numberOfCharacters, bool isSpacePadded)
    {
        NumberOfCharacters = numberOfCharacters;
        this.isSpacePadded = isSpacePadded;
    }

    public int NumberOfCharacters { get; }

    public void Encode(TextWriter textWriter, int value)
    {
        var digits = (value & ((1L << (4 * NumberOfCharacters)) - 1)).ToString("X" + (isSpacePadded ? string.Empty : NumberOfCharacters.ToString()));
        textWriter?.Write(digits.PadLeft(NumberOfCharacters));
    }

    public int Decode(TextReader textReader)
    {
        var value = long.Parse(textReader.ReadCharacters(NumberOfCharacters).Trim(), NumberStyles.AllowHexSpecifier);
        var bits = 4 * NumberOfCharacters;
        return (int) (NumberOfCharacters >= SignedDigits && value >= 1L << (bits - 1) ? value - (1L << bits) : value);
    }
}
