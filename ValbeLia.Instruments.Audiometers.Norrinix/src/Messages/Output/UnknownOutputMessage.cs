using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
    /// <summary>
    /// Placeholder for an unknown output message.
    /// </summary>
    /// <seealso cref="ValbeLia.Instruments.Legacy.Messages.UnknownMessage" />
    /// <seealso cref="ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.IOutputMessage" />
    public class UnknownOutputMessage : UnknownMessage, IOutputMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownOutputMessage"/> class.
        /// </summary>
        /// <param name="encodedMessage">The encoded message.</param>
        public UnknownOutputMessage(string encodedMessage)
            : base(encodedMessage)
        {
            // Unknown messages carry no place in the sequence, so -1 marks them. RecordType and
            // the record index and count keep their defaults.
            this.SequenceNumber = -1;
        }

        /// <summary>
        /// Gets the type of the record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public RecordType RecordType { get; private set; }

        /// <summary>
        /// Gets the ordinal number of this message in the "sequence" (message stream).
        /// </summary>
        /// <value>
        /// The sequence number.
        /// </value>
        public int SequenceNumber { get; private set; }

        /// <summary>
        /// Gets the index of this record relative to the other <see cref="RecordCount">records</see> in the message stream.
        /// </summary>
        /// <value>
        /// The index of the record.
        /// </value>
        public int RecordIndex { get; private set; }

        /// <summary>
        /// Gets the number of total message records in the message stream.
        /// </summary>
        /// <value>
        /// The record count.
        /// </value>
        public int RecordCount { get; private set; }
    }
}
