using System.IO;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    /// <summary>
    /// Error report record carrying an error code and a sub-code.
    /// </summary>
    public class ErrorOutputMessage : OutputMessage
    {
        /// <summary>
        /// This constructor passes Error as the record type, as the reading constructor requires.
        /// </summary>
        protected ErrorOutputMessage() : base(RecordType.Error)
        {
            CtorHelper();
        }

        public ErrorOutputMessage(StreamReader streamReader) : base(streamReader)
        {
            // The type is checked before the error fields are created and read, so a wrong record
            // type fails without reading them.
            RecordTypeConstraint.Verify(RecordType);
            CtorHelper();
            fieldFactory.Decode(streamReader);
        }

        private void CtorHelper()
        {
            // The code is three characters wide and the sub-code four, and they are read in this
            // order.
            fieldFactory.Create(out errorCodeField, 3, int.MinValue, int.MaxValue);
            fieldFactory.Create(out errorSubCodeField, 4, int.MinValue, int.MaxValue);
        }

        private static readonly IConstraint<RecordType> RecordTypeConstraint =
            new MustEqual<RecordType>(RecordType.Error);

        /// <summary>
        ///     Configuration of Rapid Middle Ear Analyzer TO328 is not compatible with requested analysis test.
        ///     Cannot produce requested tympanogram with the current hardware configuration. For example, you cannot run
        ///     a 1000 Hz acoustic reflex test without 1000 Hz microphone, 1000 Hz receiver, and 1000 Hz
        ///     contralateral receiver
        /// </summary>
        public const int InvalidQueryForSpecificTestErrorCode = 11;

        private Field<int> errorCodeField;

        public int ErrorCode
        {
            get => errorCodeField.Value;
            set => errorCodeField.Value = value;
        }

        private Field<int> errorSubCodeField;

        public int ErrorSubCode
        {
            get => errorSubCodeField.Value;
            set => errorSubCodeField.Value = value;
        }

        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (!(obj is ErrorOutputMessage s))
                return false;
            // Equality requires both the base record to be equal and the same error code and
            // sub-code.
            return base.Equals(s) && fieldFactory.Equals(s.fieldFactory);
        }

        public override string ToString() => base.ToString()+", "+fieldFactory?.ToString();

        /// <summary>
        /// The hash uses only the base record, so equal messages still produce the same hash.
        /// </summary>
        public override int GetHashCode() => base.GetHashCode();
    }
}
