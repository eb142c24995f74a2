/*
 * Patient repository that exposes only the single current patient supplied by the INoah source, as
 * read-only data. Each lookup deserializes noah.CurrentPatient again, marks the patient
 * non-editable, flags every session as from Noah, and records the patient's EntityId. Save and
 * IsSaved compare against that recorded id, so a patient must be read through this class before it
 * can be written back. Nearly all capability flags are false, and delete, cleanup, current-patient
 * setting and selection do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.ExportImport;


namespace ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Automation
{
    public class NoahRepository : IPatientRepository<Patient>
    {
        private readonly INoah noah;
        /// <summary>
        /// Stays Guid.Empty until a patient has been read, so Save ignores any patient passed in
        /// before that.
        /// </summary>
        private Guid lastSeenPatientEntityGuid = Guid.Empty;

        public NoahRepository(INoah noah)
        {
            this.noah = ArgumentUtil.VerifyMandatoryArgument(noah, "noah");
        }

        public List<IPatientDemographics> PatientDemographics
        {
            // When no current patient exists, the list still holds one entry, and that entry is
            // null.
            get { return new List<IPatientDemographics> { (IPatientDemographics)GetCurrentPatient() }; }
        }

        public bool CanDeleteExecute { get { return false; } }

        public bool CanSaveNewPatient { get { return false; } }

        public bool CanMutatePatient { get { return false; } }

        public bool CanAddNewPatientSession
        {
            get
            {
                var today = DateTime.Today.Date;
                var patient = this.GetCurrentPatient();

                // If there is no pre-existing patient, then we're unlocked
                if (patient == null)
                {
                    return true;
                }

                // A new session is allowed only when no session was created on today's date. For
                // example, a session created at 09:00 today blocks a new one, while a session from
                // yesterday does not.
                return patient.FindSession<Session>(session => session.CreationDate.Date == today) == null;
            }
        }

        public bool CanLockPatientSession { get { return false; } }

        public bool CanSetCurrentPatient { get { return false; } }

        public bool CanSearchPatients { get { return false; } }

        public bool CanSelectPatient { get { return false; } }

        public Patient Find(IPatientDemographics patient)
        {
            return Find(patient.Identifier);
        }

        /// <summary>
        /// The id is ignored: whatever patient the source currently holds is returned.
        /// </summary>
        public Patient Find(string patientId)
        {
            return GetCurrentPatient();
        }

        private Patient GetCurrentPatient()
        {
            var patient = PatientUtil.Deserialize(noah.CurrentPatient);
            
            if (patient != null)
            {
                patient.IsEditable = false;
                // Recording the id here lets Save and IsSaved recognise a patient that came from
                // this source.
                lastSeenPatientEntityGuid = patient.EntityId;

                // Mark all sessions as "from noah" - input is not enabled
                foreach (var session in patient.Sessions)
                {
                    session.IsSessionFromNoah = true;
                }
            }

            return patient;
        }
      
        public bool Save(Patient patientToSaveOrUpdate, bool userChanged = false)
        {
            // If the tool is not saving the patient we do with noah sent
            if (patientToSaveOrUpdate == null || !lastSeenPatientEntityGuid.Equals(patientToSaveOrUpdate.EntityId))
            {
                return true;
            }

            // Only the first changed, unlocked session is identified to the source. Other changed
            // sessions reach it only inside the serialized patient.
            var sesionToUpdate = patientToSaveOrUpdate.Sessions.FirstOrDefault(a => a.IsChanged() && !a.IsLocked);

            if (sesionToUpdate == null)
            {
                return true;
            }

            // The whole patient is serialized and sent along with the id of the session being
            // updated.
            noah.UpdateCurrentPatient(SerializableUtil.Serialize(patientToSaveOrUpdate), sesionToUpdate.EntityId);

            return true;
        }

        public void Delete(IPatientDemographics patientId)
        {
        }

        public bool IsSaved(Patient patientToTest)
        {
            return patientToTest != null && patientToTest.EntityId == lastSeenPatientEntityGuid;
        }

        public bool IsChangedByAnother(Patient patientToTest)
        {
            return false;
        }

        public void Cleanup()
        {
        }

    
        public void SetCurrentPatient(IPatientDemographics patient)
        {
        }

        public Patient SelectPatient()
        {
            return null;
        }
    }
}
