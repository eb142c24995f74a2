namespace ValbeLia.IxtadorSuite.Util
{
    using System.Collections.Generic;
    using System.Linq;
    using ValbeLia.IxtadorCore.Domain.Model;

    public static class PatientSearchUtil
    {
        /// <summary>
        /// True when each search term is the start of a different field among first name, last
        /// name and identifier, ignoring case (the rule of the patient list search).
        /// </summary>
        public static bool MatchPredicate(IPatientDemographics patient, IEnumerable<string> searchTerms)
        {
            if (patient == null || searchTerms == null)
            {
                return false;
            }

            var fields = new List<string> { patient.FirstName, patient.LastName, patient.Identifier };
            var terms = searchTerms.ToList();
            var matchCount = 0;
            foreach (var searchTerm in terms)
            {
                var field = fields.FirstOrDefault(x => x != null && x.StartsWith(searchTerm, ignoreCase: true, culture: null));
                if (field != null)
                {
                    fields.Remove(field);
                    matchCount++;
                }
            }

            return matchCount >= terms.Count;
        }
    }
}
