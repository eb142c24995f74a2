using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input
{
    /// <summary>
    /// Sent to the tympanometer to either read or write the patients name
    /// </summary>
    public class PatientNameInputMessage : InputMessage
    {
        /// <summary>
        /// Used to uniquely identify instances of the class upon deserialization
        /// </summary>
        public const int RecordTypeValue = 102;

        /// <summary>
        /// The name lives in this class's own field factory, separate from the base header fields.
        /// </summary>
        private Field<string> patientNameField;

        /// <summary>
        /// Grouping of message fields.
        /// </summary>
        private readonly TympStarInputFieldFactory fieldFactory = new TympStarInputFieldFactory();

        /// <summary>
        /// Initializes all the objects of this class
        /// </summary>
        public PatientNameInputMessage(Request request)
            : base(RecordTypeValue, request)
        {
            CtorHelper();
        }

        /// <summary>
        /// Initializes all the objects of this class from the given <see cref="StreamReader"/>
        /// </summary>
        /// <param name="streamReader">A <see cref="StreamReader"/> that contains a serialized instance
        /// of a <see cref="PatientNameInputMessage"/></param>
        public PatientNameInputMessage(StreamReader streamReader)
            : base(streamReader)
        {
            // The record type is checked before the name field is created, so a wrong record fails
            // without touching the name.
            if (!RecordTypeValue.Equals(RecordType))
            {
                throw new IncompatibleStreamContentException();
            }
            CtorHelper();
            fieldFactory.Decode(streamReader);
        }

        private void CtorHelper()
        {
            // The patient name occupies a fixed width of 45 characters.
            fieldFactory.Create(out this.patientNameField, 45, null, null);
        }

        /// <summary>
        /// Name of the patient.
        /// </summary>
        public string PatientName
        {
            get { return this.patientNameField.Value; }
            set { this.patientNameField.Value = value; }
        }

        /// <summary>
        /// Serializes the instance into an instance of <see cref="TextWriter"/>
        /// </summary>
        /// <param name="textWriter">Stream into which the data will be serialized</param>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            // The name follows the record type and request, in that order.
            fieldFactory.Encode(textWriter);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as PatientNameInputMessage;
            return other != null && base.Equals(other) && this.fieldFactory.Equals(other.fieldFactory);
        }

        public override string ToString()
        {
            return base.ToString() + ", " + this.fieldFactory;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
