using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Legacy.Messages.Encoders;

/// <summary>
/// Lets a field of another encoder be left blank: no value is written as spaces, and spaces or
/// dashes are read as no value.
/// </summary>
public class NullableEncoder<TValue> : IEncoder<TValue?> where TValue : struct
{
    private readonly IEncoder<TValue> encoder;

    public NullableEncoder(IEncoder<TValue> encoder)
    {
        this.encoder = encoder;
    }

    public int NumberOfCharacters => encoder.NumberOfCharacters;

    public void Encode(TextWriter textWriter, TValue? value)
    {
        if (value.HasValue)
        {
            encoder.Encode(textWriter, value.Value);
        }
        else
        {
            textWriter?.Write(new string(' ', NumberOfCharacters));
        }
    }

    public TValue? Decode(TextReader textReader)
    {
        var text = textReader.ReadCharacters(NumberOfCharacters);
        return text.Trim(' ', '-').Length == 0 ? (TValue?) null : encoder.Decode(new StringReader(text));
    }
}
