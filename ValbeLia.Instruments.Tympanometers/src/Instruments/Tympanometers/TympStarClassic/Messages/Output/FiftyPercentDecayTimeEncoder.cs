using System.Globalization;
using System.IO;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    /// <summary>
    /// Encodes the time a reflex takes to decay to half its size, in milliseconds, right-aligned
    /// in five characters. "NA" marks a time the instrument could not give and reads as -1; other
    /// text in place of a number, an error of the instrument, reads as int.MinValue; blanks or
    /// dashes read as no time.
    /// </summary>
    public class FiftyPercentDecayTimeEncoder : IEncoder<int?>
    {
        private const string NotAvailable = "NA";

        public int NumberOfCharacters => 5;

        public void Encode(TextWriter textWriter, int? value) =>
            textWriter?.Write(!value.HasValue ? new string('-', NumberOfCharacters) :
                (value.Value < 0 ? NotAvailable : value.Value.ToString(CultureInfo.InvariantCulture)).PadLeft(NumberOfCharacters));

        public int? Decode(TextReader textReader)
        {
            var text = textReader.ReadCharacters(NumberOfCharacters).Trim();
            if (text.Trim('-').Length == 0)
            {
                return null;
            }

            if (text == NotAvailable)
            {
                return -1;
            }

            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : int.MinValue;
        }
    }
}
