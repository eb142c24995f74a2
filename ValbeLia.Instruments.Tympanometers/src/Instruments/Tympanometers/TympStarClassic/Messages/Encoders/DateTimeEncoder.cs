using System;
using System.Globalization;
using System.IO;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.IxtadorCore.Domain.Communication;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Encoders
{
    /// <summary>
    /// Encodes the date and time of a test as the TympStar writes it, in 19 characters such as
    /// "03/14/2019 02:05 PM": month, day and year, then a 12-hour clock with AM or PM.
    /// </summary>
    public sealed class DateTimeEncoder : IEncoder<DateTime>
    {
        private const string Format = "MM/dd/yyyy hh:mm tt";

        public static readonly DateTimeEncoder Instance = new DateTimeEncoder();

        private DateTimeEncoder()
        {
        }

        public int NumberOfCharacters => Format.Length;

        public void Encode(TextWriter textWriter, DateTime value) =>
            textWriter?.Write(value.ToString(Format, CultureInfo.InvariantCulture));

        public DateTime Decode(TextReader textReader) =>
            DateTime.ParseExact(textReader.ReadCharacters(NumberOfCharacters), Format, CultureInfo.InvariantCulture);
    }
}
