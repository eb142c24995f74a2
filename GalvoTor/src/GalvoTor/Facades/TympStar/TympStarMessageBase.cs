/*
 * Provides the shared framing and field formatting for the TympStar text records. Each message
 * takes the next value of one process-wide sequence counter when it is constructed, and
 * GetMessagePart starts its text with '|', the record type and that two-digit number. Derived
 * messages append fixed-width fields and finish with AddTail, which adds a two-digit hex checksum
 * of the ASCII text and CRLF. The static mapper tables turn instrument enums into codes through
 * linear lookups that return the type's default for an unlisted value.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
    using System;
    using System.Linq;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
    using ChecksumAlgorithms = ValbeLia.Instruments.Legacy.Communication.ChecksumAlgorithms;
    using Stimulus = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Stimulus;
    using StimulusEar = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar;

    public class TympStarMessageBase
    {
        /// <summary>
        /// Static, so one counter is shared by all instances of every derived type.
        /// </summary>
        private static short SequenceNumber;

        private const char StarOfRecord = '|';

        private readonly short recordType = 1;

        private readonly short mySequencNumber;

        /// <summary>
        /// Y, B, G and Bg map to '0' to '3'.
        /// </summary>
        public static readonly Tuple<AdmittanceStatus, char>[] AdmittanceMapper = new[]
        {
            new Tuple<AdmittanceStatus, char>(AdmittanceStatus.Y, '0'),
            new Tuple<AdmittanceStatus, char>(AdmittanceStatus.B, '1'),
            new Tuple<AdmittanceStatus, char>(AdmittanceStatus.G, '2'),
            new Tuple<AdmittanceStatus, char>(AdmittanceStatus.Bg, '3')
        };

        public static readonly Tuple<Admittance, AdmittanceStatus>[] AdmittanceStatusMapper = new[]
        {
            new Tuple<Admittance, AdmittanceStatus>(Admittance.Y, AdmittanceStatus.Y),
            new Tuple<Admittance, AdmittanceStatus>(Admittance.B, AdmittanceStatus.B),
            new Tuple<Admittance, AdmittanceStatus>(Admittance.G, AdmittanceStatus.G),
            new Tuple<Admittance, AdmittanceStatus>(Admittance.BG, AdmittanceStatus.Bg),
        };

        /// <summary>
        /// 226 Hz, 1000 Hz and 678 Hz give 0, 1 and 2; an unlisted value also gives 0, the same as
        /// 226 Hz.
        /// </summary>
        private static readonly Tuple<ProbeToneFrequency, short>[] ProbeToneFrequencyMapper = new[]
        {
            new Tuple<ProbeToneFrequency, short>(ProbeToneFrequency.Item226Hz, 0),
            new Tuple<ProbeToneFrequency, short>(ProbeToneFrequency.Item1000Hz, 1),
            new Tuple<ProbeToneFrequency, short>(ProbeToneFrequency.Item678Hz, 2)
        };

        /// <summary>
        /// Codes run '0' to '7' plus '9'; no stimulus maps to '8', and any unlisted stimulus gives
        /// '\0'.
        /// </summary>
        private static readonly Tuple<Stimulus, char>[] ActivatorStimulusMapper = new[]
        {
            new Tuple<Stimulus, char>(Stimulus.PureTone250, '0'),
            new Tuple<Stimulus, char>(Stimulus.PureTone500, '1'),
            new Tuple<Stimulus, char>(Stimulus.PureTone1000, '2'),
            new Tuple<Stimulus, char>(Stimulus.PureTone2000, '3'),
            new Tuple<Stimulus, char>(Stimulus.PureTone4000, '4'),
            new Tuple<Stimulus, char>(Stimulus.LowPass, '5'),
            new Tuple<Stimulus, char>(Stimulus.HighPass, '6'),
            new Tuple<Stimulus, char>(Stimulus.BroadBand, '7'),
            new Tuple<Stimulus, char>(Stimulus.External, '9')
        };

        /// <summary>
        /// The codes are shifted from the full table: 500 Hz gives '0' here but '1' above, and
        /// stimuli other than these four pure tones give '\0'.
        /// </summary>
        private static readonly Tuple<Stimulus, char>[] ScreenerActivatorStimulusMapper = new[]
        {
            new Tuple<Stimulus, char>(Stimulus.PureTone500, '0'),
            new Tuple<Stimulus, char>(Stimulus.PureTone1000, '1'),
            new Tuple<Stimulus, char>(Stimulus.PureTone2000, '2'),
            new Tuple<Stimulus, char>(Stimulus.PureTone4000, '3')
        };

        /// <summary>
        /// Contra appears twice, and FirstOrDefault returns the first match, so '2' is never
        /// returned; Ipsi gives '0' and any value not listed gives '\0'.
        /// </summary>
        private static readonly Tuple<StimulusEar, char>[] StimulusEarMapper = new[]
        {
            new Tuple<StimulusEar, char>(StimulusEar.Ipsi, '0'),
            new Tuple<StimulusEar, char>(StimulusEar.Contra, '1'),
            new Tuple<StimulusEar, char>(StimulusEar.Contra, '2')
        };

        protected static short GetProbeTone(ProbeToneFrequency probeTone)
        {
            return ProbeToneFrequencyMapper.Where(tuple => Equals(tuple.Item1, probeTone)).Select(tuple => tuple.Item2)
                .FirstOrDefault();
        }

        public static char GetActivatorStimulus(Stimulus stimulus)
        {
            return ActivatorStimulusMapper.Where(tuple => Equals(tuple.Item1, stimulus)).Select(tuple => tuple.Item2)
                .FirstOrDefault();
        }

        public static char GetScreenerActivatorStimulus(Stimulus stimulus)
        {
            return ScreenerActivatorStimulusMapper.Where(tuple => Equals(tuple.Item1, stimulus)).Select(tuple => tuple.Item2)
                .FirstOrDefault();
        }

        public static char GetStimulusEarStatus(StimulusEar stimulusEar)
        {
            return StimulusEarMapper.Where(tuple => Equals(tuple.Item1, stimulusEar)).Select(tuple => tuple.Item2)
                .FirstOrDefault();
        }

        /// <summary>
        /// The counter is incremented before the wrap check, so messages get 1 to 99 and then 0;
        /// numbers follow the order of construction, not the order in which GetMessagePart is
        /// called.
        /// </summary>
        protected TympStarMessageBase(short recordType)
        {
            if (++SequenceNumber > 99)
            {
                SequenceNumber = 0;
            }

            this.mySequencNumber = SequenceNumber;
            this.recordType = recordType;
        }

        public virtual string GetMessagePart()
        {
            // The record type is not padded; record type 1 with sequence 5 gives "|105".
            return $"{StarOfRecord}{this.recordType}{this.mySequencNumber:D2}";
        }

        protected static string AddTail(string message)
        {
            // The checksum covers everything before it, including the leading '|'; ASCII encoding
            // turns any non-ASCII character into '?' before summing, and "X2" writes at least two
            // uppercase hex digits.
            message += ChecksumAlgorithms.CalculateArithmeticSumChecksum(
                    System.Text.Encoding.ASCII.GetBytes(message))
                .ToString("X2");
            message += "\r\n";
            return message;
        }

        protected static string ConvertToHexString(short value, int totalLength)
        {
            // The width is a minimum, not a limit: (26, 4) gives "001A", and -1 gives "FFFF".
            return value.ToString($"X{totalLength}");
        }

        public static string FormatToLength(double? value, int totalLength, char filler)
        {
            // A real value goes to the generic overload with its default space filler, so the
            // filler argument only applies to null or NaN.
            if (value.HasValue && !Double.IsNaN(value.Value))
            {
                return FormatToLength(value.Value, totalLength);
            }

            // The filler is repeated to fill the width: (null, 5, '-') gives "-----".
            return FormatToLength(filler, totalLength, filler);
        }

        public static string FormatToLength<T>(T value, int totalLength, char filler = ' ')
        {
            // ToString follows the current culture, and Substring keeps the leftmost characters,
            // so (1234567, 6) gives "123456".
            var stringValue = value.ToString();
            return stringValue.PadLeft(totalLength, filler).Substring(0, totalLength);
        }
        public static string FormatPadRight(string value, int totalLengtih)
        {
            // A null value becomes all spaces at the full width.
            if(value == null)
            {
                value = string.Empty;
            }

            // Left-aligned: ("AB", 4) gives "AB  ", and longer text keeps its first totalLengtih
            // characters.
            return value.PadRight(totalLengtih).Substring(0, totalLengtih);
        }

        public static string FormatPadLeft(string value, int totalLengtih)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            // Right-aligned for short text, but long text still keeps its leftmost part:
            // ("ABCDEF", 4) gives "ABCD".
            return value.PadLeft(totalLengtih).Substring(0, totalLengtih);
        }
    }
}
