using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types;
using ValbeLia.Instruments.Legacy.Messages;
using System;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input
{
    /// <summary>
    /// Represents a generic input message that sent to a TympStar
    /// </summary>
    public abstract class InputMessage : IInputMessage
    {
        #region Private Fields

        private Field<int> recordTypeField;
        private Field<Request> requestField;
        
        /// <summary>
        /// Grouping of message fields.
        /// </summary>
        private readonly TympStarInputFieldFactory fieldFactory = new TympStarInputFieldFactory();

        #endregion Private Fields

        #region Constructor(s)

        /// <summary>
        /// Record type is created before request, which puts the three-character record type first
        /// on the wire for every input message.
        /// </summary>
        private void CtoHelper(int recordType, Request request)
        {
            fieldFactory.Create(out recordTypeField, 3, 0, int.MaxValue, recordType);
            // A null request is rejected here, in both the building and the decoding paths.
            fieldFactory.Create(out requestField, false, ArgumentUtil.VerifyMandatoryArgument(request, "request"));
        }

        /// <summary>
        /// Creates an instance of the class for an input message to a TympStar.
        /// </summary>
        /// <param name="recordType">Record type of outgoing tympanometry message</param>
        /// <param name="request">Type of request for the tympanometer (read, send, or write)</param>
        protected InputMessage(int recordType, Request request)
        {
            CtoHelper(recordType, ArgumentUtil.VerifyMandatoryArgument(request, "request"));
        }

        /// <summary>
        /// Creates an instance of the class by deserializing the given <see cref="StreamReader"/>
        /// </summary>
        /// <param name="streamReader">A <see cref="StreamReader"/> that contains a serialized instance
        /// of a <see cref="InputMessage"/></param>
        protected InputMessage(TextReader streamReader)
        {
            // The values 0 and the default request are placeholders that Decode then overwrites
            // with the record type and request from the stream.
            CtoHelper(0, Enumeration<Request>.DefaultValue);
                
            fieldFactory.Decode(streamReader);
        }

        #endregion Constructor(s)

        #region Public Properties

        /// <summary>
        /// Type of request that is being sent to the tympanometer (i.e., read, write, or send).
        /// </summary>
        public Request Request
        {
            get { return requestField.Value; }
            set { requestField.Value = value; }
        }

        /// <summary>
        /// Multi-purpose record type field that provides one or more pieces of data, such as
        /// tympanometry data or patient data.
        /// Valid values:
        ///   - 099: Status
        ///  - 102: Patient Name
        ///  - 105: Operator Name
        ///  - 107: Patient ID
        ///  - 111: Tympanometry data
        /// </summary>
        public int RecordType { get { return recordTypeField.Value; } }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Serializes the instance into an instance of <see cref="TextWriter"/>
        /// </summary>
        /// <param name="textWriter">Stream into which the data will be serialized</param>
        public virtual void Encode(TextWriter textWriter)
        {
            // Derived classes call this before writing their own fields, so the header always
            // leads.
            fieldFactory.Encode(textWriter);
        }

        /// <summary>
        /// Deserializes the instance from an instance of <see cref="StreamReader"/>
        /// </summary>
        /// <param name="streamReader">Stream from which the data is to be deserialized</param>
        public void Decode(StreamReader streamReader)
        {
            // Purposely left blank
        }

        #endregion Public Methods

        #region Method(s) Overridden from class System.Object

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as InputMessage;
            // Compares only the header fields. Derived classes add their own fields to the check.
            return other != null && fieldFactory.Equals(other.fieldFactory);
        }

        public override int GetHashCode()
        {
            return fieldFactory.GetHashCode();
        }

        public override string ToString()
        {
            return fieldFactory.ToString();
        }

        #endregion Method(s) Overridden from class System.Object
    }
}
