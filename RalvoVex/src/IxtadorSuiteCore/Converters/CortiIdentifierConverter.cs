using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuiteCore.Converters
{
    /// <summary>
    /// The identifier a patient has on a Corti screener for one configured field (FieldNames key):
    /// the field's text, trimmed and cut to the 15 characters a Corti name record holds. An unknown
    /// key or an empty field gives an empty identifier.
    /// </summary>
    public static class CortiIdentifierConverter
    {
        public const int IdentifierLength = 15;

        public static string PatientToIdentifier(IPatientDemographics patient, string fieldKey)
        {
            if (patient == null)
            {
                return string.Empty;
            }

            string text = null;
            if (fieldKey == FieldNames.PatientId.Key)
            {
                text = patient.Identifier?.ToString();
            }
            else if (fieldKey == FieldNames.FirstName.Key)
            {
                text = patient.FirstName?.ToString();
            }
            else if (fieldKey == FieldNames.LastName.Key)
            {
                text = patient.LastName?.ToString();
            }

            text = (text ?? string.Empty).Trim();
            return text.Length > IdentifierLength ? text.Substring(0, IdentifierLength).Trim() : text;
        }
    }
}
