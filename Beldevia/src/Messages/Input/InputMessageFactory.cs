/*
 * One shared factory gives its MessageFactory base three things: a table from record type to a
 * constructor that reads from a StreamReader, a decoder for the type digit, and a fallback for
 * records it does not know. Only the pushbutton code record is in the table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Input
{
    /// <summary>
    /// Decodes the records the PC sends to an IXTADOR 61 by their one-digit record type.
    /// </summary>
    public sealed class InputMessageFactory : MessageFactory<int, IMessage>
    {
        public static readonly InputMessageFactory Instance = new InputMessageFactory();

        private readonly Dictionary<int, Func<StreamReader, IMessage>> messageFactories = new Dictionary<int, Func<StreamReader, IMessage>>
        {
            { PushbuttonCodeMessage.RecordTypeValue, streamReader => new PushbuttonCodeMessage(streamReader) }
        };

        /// <summary>
        /// Private, so Instance is the only factory and its table is built once.
        /// </summary>
        private InputMessageFactory()
        {
        }

        protected override Dictionary<int, Func<StreamReader, IMessage>> MessageFactories => messageFactories;

        /// <summary>
        /// NumberStyles.None admits digits only, so a sign, space or letter in that position makes
        /// int.Parse throw FormatException.
        /// </summary>
        protected override int DecodeMessageType(StreamReader streamReader) =>
            int.Parse(streamReader.ReadCharacters(1), NumberStyles.None, CultureInfo.InvariantCulture);

        protected override IMessage CreateUnknownMessage(string encodedMessage) => new UnknownMessage(encodedMessage);
    }
}
