/*
 * Base for output messages; it keeps the record type and sequence number as header fields in a
 * private TympStarOutputFieldFactory. A message is built empty from a record type, decoded from a
 * reader, or copied from another message's header values. Subclasses keep their own factory, call
 * the base Encode first and then append their own fields. Equality, hashing and ToString here
 * cover the header only.
 */
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    /// <summary>
    /// Base class for all Output Messages:
    /// </summary>
    public abstract class OutputMessage : IOutputMessage
    {
        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();
        private Field<RecordType> recordTypeField;
        private Field<int> sequenceNumberField;

        private void CtorHelper(RecordType recordType = null)
        {
            // Without a record type, the enumeration default is used; the reading constructor
            // relies on it until Decode fills the field.
            fieldFactory.Create(out recordTypeField, true, recordType ?? Enumeration<RecordType>.DefaultValue);
            fieldFactory.Create(out sequenceNumberField, 2, 0, int.MaxValue, int.MinValue);
        }

        protected OutputMessage(RecordType recordType)
        {
            CtorHelper(recordType);
        }

        protected OutputMessage(TextReader reader)
        {
            CtorHelper();
            fieldFactory.Decode(reader);
        }

        /// <summary>
        /// Copies the two header values from another message instead of reading anything. The new
        /// factory means the copy shares no field objects with the source.
        /// </summary>
        protected OutputMessage(OutputMessage other)
        {
            CtorHelper(other.recordTypeField.Value);
            sequenceNumberField.Value = other.sequenceNumberField.Value;
        }


        public RecordType RecordType
        {
            get
            {
                return recordTypeField.Value;
            }
            // Private, so the record type cannot be changed from outside once it is constructed or
            // decoded.
            private set
            {
                recordTypeField.Value = value;
            }
        }

        public int SequenceNumber
        {
            get { return sequenceNumberField.Value; }
            set { sequenceNumberField.Value = value; }
        }

        /// <summary>
        /// Writes comma separated string message, to access its content dirrectly, call ToString()
        /// </summary>
        /// <param name="textWriter">For writing encoded message.</param>
        public virtual void Encode(TextWriter textWriter)
        {
            fieldFactory.Encode(textWriter);
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            var other = obj as OutputMessage;
            if (other == null)
                return false;

            // Compares header fields only; subclasses add their own comparison on top of this.
            return fieldFactory.Equals(other.fieldFactory);
        }

        public override string ToString()
        {
            return fieldFactory.ToString();
        }

        /// <summary>
        /// Hash of the header values, so equal messages share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return fieldFactory.GetHashCode();
        }
    }
}
