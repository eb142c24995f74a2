using System;
using System.IO;
using System.Text;
using ValbeLia.Instruments.Legacy.Communication;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;
using NLog;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Communication
{
    /// <summary>
    /// Exchanges records with a TympStar over its serial port's stream. A record from the
    /// instrument is '|', its text and a two-digit hexadecimal checksum, the byte sum of '|' and
    /// the text, ended by CR LF. A sound record is acknowledged, decoded and reported; a damaged
    /// one is refused with a Nak, on which the instrument repeats it. Messages to the instrument go
    /// out as '|', their text and CR LF.
    /// </summary>
    public class AutoRepeatClient : MessageChannel
    {
        private const string StartToken = "|";
        private const string EndToken = "\r\n";
        private const int ChecksumLength = 2;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public AutoRepeatClient(Stream stream)
            : base(stream, StartToken, EndToken)
        {
        }

        protected override void OnReceivedEncodedMessage(string encodedMessage)
        {
            var text = encodedMessage.Length < ChecksumLength ? null : encodedMessage.Substring(0, encodedMessage.Length - ChecksumLength);
            if (text == null || encodedMessage.Substring(text.Length) != EncodeChecksum(StartToken + text))
            {
                Logger.Debug("Refusing the damaged record '{0}'.", encodedMessage);
                SendMessage(new NakMessage());
                return;
            }

            SendMessage(new AckMessage());
            LastMessageReceived = TympStarOutputMessageFactory.Instance.DecodeMessage(text);
        }

        private static string EncodeChecksum(string text) =>
            ChecksumAlgorithms.CalculateArithmeticSumChecksum(Encoding.ASCII.GetBytes(text)).ToString("X2");
    }
}
