/*
 * A query output message that carries a single patient name after the common header. The reading
 * constructor lets the base decode the header, checks that the record type is Query, and then
 * reads the name through its own factory. Encode writes in that same order.
 */
using System.IO;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    public class PatientNameOutputMessage : OutputMessage
    {
        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();
        private Field<string> patientNameField;
        /// <summary>
        /// Shared by all instances; it is the only record type accepted when reading.
        /// </summary>
        private static readonly IConstraint<RecordType> RecordTypeConstraint = new MustEqual<RecordType>(RecordType.Query);

        protected PatientNameOutputMessage()
            : base(RecordType.Query)
        {
            CtorHelper();
        }


        public PatientNameOutputMessage(StreamReader streamReader)
            : base(streamReader)
        {
            // Checked after the base has read the header and before the name is read.
            ConstraintUtil.Verify(RecordTypeConstraint, RecordType);
            CtorHelper();
            fieldFactory.Decode(streamReader);
        }

        private void CtorHelper()
        {
            fieldFactory.Create(out patientNameField, 45, null, null);
        }


        public string PatientName
        {
            get { return patientNameField.Value; }
            set { patientNameField.Value = value; }
        }

        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }


        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            var other = obj as PatientNameOutputMessage;
            if (other == null)
                return false;

            // Both the header and the name must match.
            return base.Equals(other) && fieldFactory.Equals(other.fieldFactory);
        }

        public override string ToString()
        {
            return base.ToString() + ", " + fieldFactory;
        }

        public override int GetHashCode()
        {
            // Hashing only the header stays consistent with Equals: equal messages must have equal
            // headers, so they get the same hash.
            return base.GetHashCode();
        }
    }
}
