using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input
{
    /// <summary>
    /// Represents the command that commands the TympStar to reply with an
    /// ACK Message
    /// </summary>
    public class AckMessage : InputMessage
    {
        /// <summary>
        /// Used to uniquely identify instances of the class upon deserialization
        /// </summary>
        public const int RecordTypeValue = 120;

        /// <summary>
        /// Initializes all the objects of this class
        /// </summary>
        public AckMessage()
            : base(RecordTypeValue, Request.Send)
        {
        }

        /// <summary>
        /// Initializes all the objects of this class from the given <see cref="StreamReader"/>
        /// </summary>
        /// <param name="streamReader">A <see cref="StreamReader"/> that contains a serialized instance
        /// of a <see cref="AckMessage"/></param>
        public AckMessage(StreamReader streamReader)
            : base(streamReader)
        {
            // Rejects a stream whose record type is not 120, so another record is never read as an
            // acknowledgement.
            if (!RecordTypeValue.Equals(RecordType))
            {
                throw new IncompatibleStreamContentException();
            }
        }

        public override string ToString()
        {
            // Fixed text, so logs show only the kind of message and none of its fields.
            return "Ack";
        }
    }
}
