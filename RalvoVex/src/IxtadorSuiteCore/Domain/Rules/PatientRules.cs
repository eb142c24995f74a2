/*
 * Checks a patient against a repository and returns a list of rule violations, where an empty list
 * means the patient passed. The only check in effect is that the patient has a non-blank
 * identifier that no stored demographic record already uses. The public overloads create the list,
 * and a private helper appends to it.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Domain.Rules
{
    public static class PatientRules
    {
        /// <summary>
        /// forceCheckUniqueId makes the duplicate search run even for a patient the repository
        /// reports as already saved.
        /// </summary>
        public static List<Violation> Verify(Patient patient, IPatientRepository<Patient> patientRepository, bool forceCheckUniqueId = false)
        {
            var violations = new List<Violation>();

            VerifyUniqueIdentifier(patient, patientRepository, violations, forceCheckUniqueId);

            return violations;
        }

        public static List<Violation> Verify(Patient patient)
        {
            return new List<Violation>();
        }

        private static void VerifyUniqueIdentifier(Patient patient, IPatientRepository<Patient> patientRepository, ICollection<Violation> violations, bool forceCheckUniqueId)
        {
            // With no repository, even a missing identifier goes unreported.
            if (patientRepository == null)
            {
                return;
            }

            // A null patient, a null identifier or whitespace-only text such as "  " all reduce to
            // null or empty and stop here with the missing-ID violation.
            if (string.IsNullOrEmpty(patient?.Identifier?.ToString().Trim()))
            {
                violations.Add(new Violation(Resources.MissingPatientIdPhrase));
                return;
            }

            if (!patientRepository.IsSaved(patient) | forceCheckUniqueId)
            {
                var patientIdentifier = patient.Identifier.ToString().Trim();
                // Stored identifiers are compared untrimmed against the trimmed candidate, and a
                // null entry yields null, which never matches.
                var result = patientRepository.PatientDemographics.Find(x => x?.Identifier.ToString() == patientIdentifier);
                if (result != null)
                {
                    violations.Add(new Violation(string.Format(Resources.PatientIdentifierMustBeUnique, result.Identifier)));
                }
            }
        }
    }
}
