/*
 * Stands for the end-of-data record: the parameterless constructor sets the EndOfData type, and
 * the reading constructor checks the decoded type against EndOfData.
 */
using System.IO;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    public class EndOfSummaryAndXyDataOutputMessage : OutputMessage
    {
        public EndOfSummaryAndXyDataOutputMessage():base(RecordType.EndOfData)
        {
        }

        private static readonly IConstraint<RecordType> recordTypeConstraint = new MustEqual<RecordType>(RecordType.EndOfData);

        /// <summary>
        /// The base constructor decodes the record type from the stream; this record adds no fields
        /// of its own.
        /// </summary>
        public EndOfSummaryAndXyDataOutputMessage(StreamReader streamReader) : base(streamReader)
        {
            recordTypeConstraint.Verify(RecordType);
        }
    }
}
