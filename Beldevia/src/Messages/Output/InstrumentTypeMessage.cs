/*
 * Output message with record type 7 that carries a two-character instrument type and a
 * five-character software revision. Encode writes the base record-type field first, then the
 * fields held in this class's own factory.
 */
using System.IO;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Encoders;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output
{
    public class InstrumentTypeMessage : Message
    {
        public static readonly string SoftwareRevision = "3.10";

        #region Public

        public InstrumentTypeMessage() : base(recordType)
        {
            this.fieldFactory.Create(out instrumentTypeField, 2, "04");
            this.fieldFactory.Create(out softwareRevisionField, 5, SoftwareRevision);
        }

        #endregion Public

        public override void Encode(TextWriter textWriter)
        {
            // The record type has to come before the instrument fields, so swapping these two
            // calls would change the output layout.
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }

        #region Private

        private const int recordType = 7;

        private readonly Field<string> instrumentTypeField;
        private readonly Field<string> softwareRevisionField;
        private readonly Ixtador61OutputFieldFactory fieldFactory = new Ixtador61OutputFieldFactory();

        #endregion Private
    }
}
