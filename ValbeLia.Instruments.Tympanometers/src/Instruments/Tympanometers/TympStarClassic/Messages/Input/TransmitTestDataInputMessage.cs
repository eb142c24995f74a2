using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Input.Types;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Input
{
    /// <summary>
    /// Represents the command that commands the TympStar to transmit
    /// its test data. If the test time is longer than 10 seconds, this 
    /// message will need to be sent twice in order for the TympStar to
    /// send back the message.
    /// </summary>
    public class TransmitTestDataInputMessage : InputMessage
    {
        #region Private Fields

        /// <summary>
        /// Grouping of message fields.
        /// </summary>
        private readonly FieldFactory fieldFactory = new TympStarInputFieldFactory();

        /// <summary>
        /// Used to uniquely identify instances of the class upon deserialization
        /// </summary>
        public const int RecordTypeValue = 119;

        /// <summary>
        /// Inclusive range of the test number. 0 selects the most recent test.
        /// </summary>
        public const int MaximumTestNumberValue = 26;
        public const int MinimumTestNumberValue = 0;

        private Field<int> testNumberField;
        private Field<RecordFormat> recordFormatField;

        #endregion Private Fields

        #region Constructor(s)

        /// <summary>
        /// Initializes all the objects of this class
        /// </summary>
        public TransmitTestDataInputMessage()
            : base(RecordTypeValue, Request.Send)
        {
            // With no arguments, the message requests the last test as summary plus graphic data.
            CtorHelper(0, RecordFormat.SummaryAndGraphic);
        }

        /// <summary>
        /// Initializes all the objects of this class
        /// </summary>
        /// <param name="testNumber">Test number where the data originated. Pass 0
        /// to uploaded the last test</param>
        public TransmitTestDataInputMessage(int testNumber)
            : base(RecordTypeValue, Request.Send)
        {
            CtorHelper(testNumber, RecordFormat.SummaryAndGraphic);
        }

        /// <summary>
        /// Initializes all the objects of this class
        /// </summary>
        /// <param name="testNumber">Test number where the data originated. Pass 0
        /// to uploaded the last test</param>
        /// <param name="recordFormat">An enumerated type that defines what data
        /// the tympanometer and upload (e.g., Classic Summary and Graphical Data)</param>
        public TransmitTestDataInputMessage(int testNumber, RecordFormat recordFormat)
            : base(RecordTypeValue, Request.Send)
        {
            // A null format is rejected before any field is created.
            CtorHelper(testNumber, ArgumentUtil.VerifyMandatoryArgument(recordFormat, "recordFormat"));
        }

        /// <summary>
        /// Initializes all the objects of this class from the given <see cref="StreamReader"/>
        /// </summary>
        /// <param name="streamReader">A <see cref="StreamReader"/> that contains a serialized instance
        /// of a <see cref="TransmitTestDataInputMessage"/></param>
        public TransmitTestDataInputMessage(StreamReader streamReader) : base(streamReader)
        {
            if (!RecordTypeValue.Equals(RecordType))
            {
                throw new IncompatibleStreamContentException();
            }
            // These values are placeholders that Decode replaces with the test number and format
            // from the stream.
            CtorHelper(0, RecordFormat.SummaryAndGraphic);
            fieldFactory.Decode(streamReader);
        }

        private void CtorHelper(int testNumber, RecordFormat recordFormat)
        {
            // The test number is two characters wide and limited to 0 through 26.
            fieldFactory.Create(out testNumberField, 2, MinimumTestNumberValue, MaximumTestNumberValue, testNumber);
            // The format field follows the test number on the wire.
            fieldFactory.Create(out recordFormatField, false, ArgumentUtil.VerifyMandatoryArgument(recordFormat, "recordFormat"));
        }

        #endregion Constructor(s)

        #region Public Methods

        /// <summary>
        /// Test number where the data originated.
        /// Valid values: 0- 26
        /// </summary>
        public int TestNumber
        {
            get { return testNumberField.Value; }
        }


        /// <summary>
        /// Describes the data to be transmitted to the tympanometer.
        /// Valid values:  D4, D5, D6.
        /// </summary>
        public RecordFormat RecordFormat
        {
            get { return recordFormatField.Value; }
        }

        /// <summary>
        /// Serializes the instance into an instance of <see cref="TextWriter"/>
        /// </summary>
        /// <param name="textWriter">Stream into which the data will be serialized</param>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            // Wire order: record type, request, test number, record format.
            fieldFactory.Encode(textWriter);
        }

        #endregion Public Methods

        #region Method(s) Overridden from class System.Object

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as TransmitTestDataInputMessage;
            // All header fields and both request fields must match.
            return other != null && base.Equals(other) && fieldFactory.Equals(other.fieldFactory);
        }

        public override string ToString()
        {
            return base.ToString() + ", " + fieldFactory;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Method(s) Overridden from class System.Object
    }
}
