namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
    using ValbeLia.IxtadorCore.Domain.Communication;
    using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Types;

    /// <summary>
    ///     A Norrinix output message.
    /// </summary>
    public interface IOutputMessage : IMessage, IEncodable
    {
        /// <summary>
        ///     The type for this message's contained record.
        /// </summary>
        RecordType RecordType { get; }

        /// <summary>
        ///     The sequence number for this message's contained record.
        /// </summary>
        int SequenceNumber { get; }

        /// <summary>
        ///     The index of this message's contained record within the sequence of all records with the same sequence number.
        /// </summary>
        int RecordIndex { get; }

        /// <summary>
        ///     The total number of records within the sequence of all records with the same sequence number.
        /// </summary>
        int RecordCount { get; }
    }
}
