/*
 * Decides whether a patient matches an OAE screener test by converting the patient through two
 * configured field keys and comparing each result with the matching identifier stored on the test.
 * The public selector passes its arguments unchanged to the private check.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorSuiteCore.Converters;

namespace ValbeLia.IXTADORAssemblyAttributes.Source.Domain.OAE.Util
{
    public static class OAETestPatientSelectorUtil
    {
        public static bool PatientSelector(IPatientDemographics patient, IOAEScreenerTest test, string identifier1FieldKey, string identifier2FieldKey)
        {
            return PatientIdentifiersMatchTestPatientIdentifiers(patient, test, identifier1FieldKey, identifier2FieldKey);
        }

        private static bool PatientIdentifiersMatchTestPatientIdentifiers(IPatientDemographics patient, IOAEScreenerTest test, string identifier1FieldKey, string identifier2FieldKey)
        {
            // A null patient, or one whose Identifier is blank, never matches, even before the
            // field keys are used.
            if (patient == null || string.IsNullOrWhiteSpace(patient.Identifier))
            {
                return false;
            }

            if (test == null || test.PatientIdentifier1 == null)
            {
                return false;
            }

            // A missing second test identifier also yields false, so neither Equals call below
            // runs on null.
            if (test == null || test.PatientIdentifier2 == null)
            {
                return false;
            }

            var patientIdentifier1 = CortiIdentifierConverter.PatientToIdentifier(patient, identifier1FieldKey);
            var patientIdentifier2 = CortiIdentifierConverter.PatientToIdentifier(patient, identifier2FieldKey);

            // Both identifiers must be equal; a match on the first alone still returns false.
            return test.PatientIdentifier1.Equals(patientIdentifier1) && test.PatientIdentifier2.Equals(patientIdentifier2);
        }
    }
}
