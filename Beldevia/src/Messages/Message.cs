/*
 * Base for messages built from fixed-size fields. Each instance owns a field factory whose first
 * field is the one-character record type, and Encode writes the factory's fields to a text writer.
 */
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Encoders;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages
{
    public abstract class Message : IMessage, IEncodable
    {
        #region Protected

        protected Message(int recordType)
        {
            CtorHelper(recordType);
        }

        /// <summary>
        /// Creates the record-type field, with value 0, before the reader is handed to the same
        /// factory, so the field exists when decoding runs.
        /// </summary>
        protected Message(TextReader streamReader)
        {
            CtorHelper(0);
            fieldFactory.Decode(streamReader);
        }

        #endregion Protected

        #region Public

        public int RecordType => recordTypeField.Value;

        #endregion Public

        public virtual void Encode(TextWriter textWriter)
        {
            fieldFactory.Encode(textWriter);
        }

        #region Private

        private const int recordTypeSize = 1;

        /// <summary>
        /// Private to this class. Subclasses such as the output messages keep a separate factory
        /// and encode it after this one.
        /// </summary>
        private readonly FieldFactory fieldFactory = new FieldFactory(Ixtador61EncoderFactory.Instance);
        private Field<int> recordTypeField;

        #endregion Private

        private void CtorHelper(int recordType)
        {
            // Accepts values from 0 to int.MaxValue in a field one character wide.
            fieldFactory.Create(out recordTypeField, recordTypeSize, 0, int.MaxValue, recordType);
        }
    }
}
