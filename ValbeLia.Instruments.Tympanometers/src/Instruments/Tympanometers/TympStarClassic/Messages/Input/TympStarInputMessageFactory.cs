/*
 * Turns a TympStar input record read from a stream into its message object, keyed by the numeric
 * record type. The overrides give the base class three things: the record type reader in
 * DecodeMessageType, the table in MessageFactories and CreateUnknownMessage for raw text. Each
 * table entry calls the stream constructor of its message class. That constructor checks the
 * decoded record type again and throws IncompatibleStreamContentException on a mismatch.
 */
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Encoders;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using System.Collections.Generic;
using System.IO;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input
{
    public class TympStarInputMessageFactory : MessageFactory<int, IInputMessage>
    {
        private readonly Dictionary<int, System.Func<StreamReader, IInputMessage>> messageFactories = new Dictionary<int, System.Func<StreamReader, IInputMessage>>();

        private TympStarInputMessageFactory()
        {
            // The keys are 121, 120, 102 and 119. Dictionary.Add throws ArgumentException on a
            // repeated key, so each new message class needs its own RecordTypeValue.
            this.messageFactories.Add(NakMessage.RecordTypeValue, stream => new NakMessage(stream));
            this.messageFactories.Add(AckMessage.RecordTypeValue, stream => new AckMessage(stream));
            this.messageFactories.Add(PatientNameInputMessage.RecordTypeValue, stream => new PatientNameInputMessage(stream));
            this.messageFactories.Add(TransmitTestDataInputMessage.RecordTypeValue, stream => new TransmitTestDataInputMessage(stream));
        }

        public static TympStarInputMessageFactory Instance
        {
            get { return SingletonHelper.instance; }
        }
        
        protected override int DecodeMessageType(StreamReader streamReader)
        {
            // Reads the record type as a three-character integer, the same width InputMessage
            // gives its record type field.
            return new IntEncoder(3).Decode(streamReader);
        }

        protected override Dictionary<int, System.Func<StreamReader, IInputMessage>> MessageFactories
        {
            get { return this.messageFactories; }
        }

        protected override ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.IInputMessage CreateUnknownMessage(string encodedMessage)
        {
            // Wraps the raw encoded text in an UnknownInputMessage.
            return new ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.UnknownInputMessage(encodedMessage);
        }

        #region Nested Types

        private class SingletonHelper
        {
            public SingletonHelper()
            {
            }

            internal static readonly TympStarInputMessageFactory instance = new TympStarInputMessageFactory();
        }

        #endregion
    }
}
