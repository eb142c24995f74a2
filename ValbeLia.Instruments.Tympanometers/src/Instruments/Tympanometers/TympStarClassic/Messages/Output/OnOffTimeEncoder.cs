using System.Globalization;
using System.IO;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    /// <summary>
    /// Encodes a latency of an acoustic reflex, in milliseconds, right-aligned in five characters.
    /// A field of blanks or dashes, or one the instrument fills with text instead of a number,
    /// has no latency.
    /// </summary>
    public class OnOffTimeEncoder : IEncoder<int?>
    {
        public int NumberOfCharacters => 5;

        public void Encode(TextWriter textWriter, int? value) =>
            textWriter?.Write(value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture).PadLeft(NumberOfCharacters) : new string('-', NumberOfCharacters));

        public int? Decode(TextReader textReader)
        {
            var text = textReader.ReadCharacters(NumberOfCharacters).Trim();
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (int?) null;
        }
    }
}
