using System.IO;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Encoders
{
    /// <summary>
    /// Encodes one character as it stands, for a code that the message itself interprets, such as
    /// the reflex frequencies of a screening record.
    /// </summary>
    public sealed class CharEncoder : IEncoder<char>
    {
        public static readonly CharEncoder Instance = new CharEncoder();

        private CharEncoder()
        {
        }

        public int NumberOfCharacters => 1;

        public void Encode(TextWriter textWriter, char value) => textWriter?.Write(value);

        public char Decode(TextReader textReader) => textReader.ReadCharacters(NumberOfCharacters)[0];
    }
}
