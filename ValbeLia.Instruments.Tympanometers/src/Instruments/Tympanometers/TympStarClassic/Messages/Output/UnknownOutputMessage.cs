using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    /// <summary>
    /// A record from the instrument of a type that no message reads, such as the reply to a
    /// query; it keeps its text. It has no record type, and -1 as its sequence number.
    /// </summary>
    public class UnknownOutputMessage : UnknownMessage, IOutputMessage
    {
        public UnknownOutputMessage(string encodedMessage)
            : base(encodedMessage)
        {
        }

        public RecordType RecordType => null;

        public int SequenceNumber => -1;
    }
}
