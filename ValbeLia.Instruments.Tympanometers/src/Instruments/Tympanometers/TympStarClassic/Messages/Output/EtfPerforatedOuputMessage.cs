/*
 * Reads and writes one fixed-width record of perforated-eardrum results that follows a summary
 * header. The reading constructor copies an already decoded summary message, CtorHelper registers
 * eleven nullable integer fields on a per-instance field factory, and the factory then decodes
 * them from the reader in that creation order. Encode writes the header through the base class and
 * then the same fields in the same order, so reading and writing share one layout. ToString joins
 * the base text and the factory's text.
 */
using System.IO;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Legacy.Messages;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    /// <summary>
    /// Record with the results for a perforated eardrum; values are read-only and come only from
    /// decoding.
    /// </summary>
    public class EtfPerforatedOuputMessage : SummaryOutputMessage
    {
        /// <summary>
        /// Each instance owns its own factory, and the fields created on it drive Decode, Encode
        /// and ToString for this record alone.
        /// </summary>
        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();
        private Field<int?> timebaseField;
        private Field<int?> maximumPressureField;
        private Field<int?> openPressure1Field;
        private Field<int?> closePressure1Field;
        private Field<int?> openPressure2Field;
        private Field<int?> closePressure2Field;
        private Field<int?> openPressure3Field;
        private Field<int?> closePressure3Field;
        private Field<int?> yAxisScaleField;
        private Field<int?> cursorXValueField;
        private Field<int?> cursorYValueField;

        /// <summary>
        /// Derived records use this to build a record from its type; CtorHelper still runs so
        /// Encode has every field, but no value is read from a reader.
        /// </summary>
        protected EtfPerforatedOuputMessage(RecordType type)
            : base(type)
        {
            CtorHelper();
        }

        /// <summary>
        /// Copies the summary header, then reads this record's fields in the order created below.
        /// </summary>
        public EtfPerforatedOuputMessage(SummaryOutputMessage summaryOutputMessage, TextReader reader)
            : base(summaryOutputMessage)
        {
            // The fields must be created before Decode runs, because Decode reads into the fields
            // the factory holds; the reader must already sit just past the summary header.
            CtorHelper();
            fieldFactory.Decode(reader);
        }

        /// <summary>
        /// Creation order is the wire order; each pressure field is four characters wide.
        /// </summary>
        private void CtorHelper()
        {
            // Time base is limited to 30000 through 60000.
            fieldFactory.Create(out timebaseField, 5, 30000, 60000);
            // Pressure fields are four characters wide, so the lowest allowed value, -600, fills
            // all four characters including its sign.
            fieldFactory.Create(out maximumPressureField, 4, -600, 420);
            fieldFactory.Create(out openPressure1Field, 4, -600, 420);
            fieldFactory.Create(out closePressure1Field, 4, -600, 420);
            // This bound is 430 while the other pressure fields stop at 420.
            fieldFactory.Create(out openPressure2Field, 4, -600, 430);
            fieldFactory.Create(out closePressure2Field, 4, -600, 420);
            fieldFactory.Create(out openPressure3Field, 4, -600, 420);
            fieldFactory.Create(out closePressure3Field, 4, -600, 420);
            // One character holding only 0 or 1.
            fieldFactory.Create(out yAxisScaleField, 1, 0, 1);
            // The cursor X and Y fields share the range 0 to 60000 in five characters, so 60000
            // uses the full width.
            fieldFactory.Create(out cursorXValueField, 5, 0, 60000);
            fieldFactory.Create(out cursorYValueField, 5, 0, 60000);
        }

        public int? TimeBase
        {
            get
            {
                return timebaseField.Value;
            }
        }

        public int? MaximumPressure
        {
            get
            {
                return maximumPressureField.Value;
            }
        }

        public int? OpenPressure1
        {
            get
            {
                return openPressure1Field.Value;
            }
        }

        public int? ClosePressure1
        {
            get
            {
                return closePressure1Field.Value;
            }
        }

        public int? OpenPressure2
        {
            get
            {
                return openPressure2Field.Value;
            }
        }

        public int? ClosePressure2
        {
            get
            {
                return closePressure2Field.Value;
            }
        }

        public int? OpenPressure3
        {
            get
            {
                return openPressure3Field.Value;
            }
        }

        public int? ClosePressure3
        {
            get
            {
                return closePressure3Field.Value;
            }
        }

        public int? YAxisScale
        {
            get
            {
                return yAxisScaleField.Value;
            }
        }

        public int? CursorXValue
        {
            get
            {
                return cursorXValueField.Value;
            }
        }

        public int? CursorYValue
        {
            get
            {
                return cursorYValueField.Value;
            }
        }

        /// <summary>
        /// Header first, then this record's fields, matching the reading constructor.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            // The header goes first so that a reader which decodes a SummaryOutputMessage and then
            // passes it to the reading constructor sees the same order.
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }

        public override string ToString()
        {
            // The factory's text follows the header's text after a comma.
            return base.ToString() + ", " + fieldFactory;
        }
    }
}
