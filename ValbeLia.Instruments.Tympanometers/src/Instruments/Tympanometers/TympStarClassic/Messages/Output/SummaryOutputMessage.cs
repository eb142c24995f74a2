/*
 * Holds the summary record of TympStar output messages: patient, tester, facility, probe serial,
 * date, test type, test number and ear, each stored as a Field in a private
 * TympStarOutputFieldFactory. A message is built empty for a summary record type, decoded from a
 * reader after the base OutputMessage has consumed its part, or copied from another summary so
 * that a subclass can decode more fields from the same reader. Encoding writes the base message
 * and then these fields, and equality compares both levels.
 */
using System;
using System.IO;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Encoders;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output.Types;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output
{
    public class SummaryOutputMessage : OutputMessage
    {
        /// <summary>
        /// Accepts only Summary and SummaryWithXyData. It is checked in the typed and copy
        /// constructors but not in the reader constructor.
        /// </summary>
        private static readonly IConstraint<RecordType> RecordTypeConstraint =
            new MustEqualOneOf<RecordType>(RecordType.Summary,
                RecordType.SummaryWithXyData);

        private readonly TympStarOutputFieldFactory fieldFactory = new TympStarOutputFieldFactory();

        private Field<string> patientNameField;
        private Field<string> patientIdentifierField;
        private Field<string> testerNameField;
        private Field<string> facilityNameField;
        private Field<string> probeSerialNumberField;
        private Field<DateTime> dateTimeField;
        private Field<TestType> testTypeField;
        private Field<Ear> earField;
        private Field<int> testNumberField;

        private void CtorHelper()
        {
            fieldFactory.Create(out patientNameField, 45);
            fieldFactory.Create(out patientIdentifierField, 45);
            fieldFactory.Create(out testerNameField, 45);
            fieldFactory.Create(out facilityNameField, 45);
            fieldFactory.Create(out probeSerialNumberField, 9);
            fieldFactory.Create(out dateTimeField);
            fieldFactory.Create(out testTypeField);
            // The test number uses TestNumberEncoder instead of the default int handling.
            fieldFactory.Create(out testNumberField, TestNumberEncoder.Instance);
            fieldFactory.Create(out earField);
        }

        /// <summary>
        /// The type is verified before the base constructor receives it, so an unsupported type
        /// stops in ConstraintUtil.Verify.
        /// </summary>
        protected SummaryOutputMessage(RecordType type)
            : base(ConstraintUtil.Verify(RecordTypeConstraint, type))
        {
            CtorHelper();
        }

        public SummaryOutputMessage(TextReader reader)
            : base(reader)
        {
            CtorHelper();
            fieldFactory.Decode(reader);
        }

        /// <summary>
        /// Used by subclasses after the summary has been decoded. The base copies the record type,
        /// which is verified, and then each summary value is copied into fields that CtorHelper has
        /// just created. CtorHelper must run first, or the fields would still be null.
        /// </summary>
        protected SummaryOutputMessage(SummaryOutputMessage other)
            : base(other)
        {
            RecordTypeConstraint.Verify(RecordType);
            CtorHelper();

            patientNameField.Value = other.patientNameField.Value;
            patientIdentifierField.Value = other.patientIdentifierField.Value;
            testerNameField.Value = other.testerNameField.Value;
            facilityNameField.Value = other.facilityNameField.Value;
            probeSerialNumberField.Value = other.probeSerialNumberField.Value;
            dateTimeField.Value = other.dateTimeField.Value;
            testTypeField.Value = other.testTypeField.Value;
            testNumberField.Value = other.testNumberField.Value;
            earField.Value = other.earField.Value;
        }

        public string PatientName { get { return patientNameField.Value; } set { patientNameField.Value = value; } }

        public string PatientIdentifier { get { return patientIdentifierField.Value; } set { patientIdentifierField.Value = value; } }

        public string TesterName { get { return testerNameField.Value; } set { testerNameField.Value = value; } }

        public string FacilityName { get { return facilityNameField.Value; } set { facilityNameField.Value = value; } }

        public string ProbeSerialNumber { get { return probeSerialNumberField.Value; } set { probeSerialNumberField.Value = value; } }

        public DateTime DateTime { get { return dateTimeField.Value; } set { dateTimeField.Value = value; } }

        public TestType TestType { get { return testTypeField.Value; } set { testTypeField.Value = value; } }

        public int TestNumber { get { return testNumberField.Value; } set { testNumberField.Value = value; } }

        public Ear Ear { get { return earField.Value; } set { earField.Value = value; } }

        /// <summary>
        /// The base message's fields are written before the summary fields.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }

        /// <summary>
        /// A subclass instance passes the cast here, so it compares equal when its base and summary
        /// parts match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            var other = obj as SummaryOutputMessage;

            return other != null && 
                   base.Equals(obj) && 
                   fieldFactory.Equals(other.fieldFactory);
        }

        public override string ToString()
        {
            return base.ToString() + ", " + fieldFactory;
        }

        /// <summary>
        /// The hash comes from the base only, so the summary fields do not affect it.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
