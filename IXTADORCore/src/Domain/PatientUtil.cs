using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorCore.Domain
{
    /// <summary>
    /// The patient helpers that need only core types, for Patient itself. The suite's PatientUtil
    /// (ValbeLia.IxtadorSuiteCore.Domain.ModelEntities) derives from this class and adds reading a
    /// patient through the suite's object factory, so its callers reach these members by that name.
    /// </summary>
    public class PatientUtil
    {
        /// <summary>
        /// First and last name, as the main screen shows the open patient; a missing part is left
        /// out, and no patient gives an empty name.
        /// </summary>
        public static string GetFullName(IPatientDemographics patientDemographics)
        {
            if (patientDemographics == null)
            {
                return string.Empty;
            }

            var names = new[] { patientDemographics.FirstName?.ToString(), patientDemographics.LastName?.ToString() };
            return string.Join(" ", names.Where(name => !string.IsNullOrWhiteSpace(name)).Select(name => name.Trim()));
        }

        /// <summary>
        /// A new patient with the given demographics, or a blank new patient when there are none.
        /// </summary>
        public static Patient CreatePatient(IPatientDemographics patientDemographics)
        {
            return patientDemographics == null ? new Patient() : new Patient(patientDemographics);
        }
    }
}
