/*
 * Stores and finds patients of type TType. Capability flags report which operations are available,
 * Find looks up a patient from demographics or from an id, and Save, Delete, IsSaved and
 * IsChangedByAnother handle persistence. There are also operations for the current patient,
 * patient selection and cleanup. The interface does not specify whether callers are expected to
 * check a capability flag before calling the matching operation.
 */
using System;
using System.Collections.Generic;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorCore.Repositories
{
    public interface IPatientRepository<TType>
    {
        List<IPatientDemographics> PatientDemographics { get; }

        /// <summary>
        /// Read-only flags, one for each of delete, save, mutate, set-current, search, select,
        /// add-session and lock-session.
        /// </summary>
        bool CanDeleteExecute { get; }
        bool CanSaveNewPatient { get; }
        bool CanMutatePatient { get; }
        bool CanSetCurrentPatient { get; }
        bool CanSearchPatients { get; }
        bool CanSelectPatient { get; }
        bool CanAddNewPatientSession { get; }
        bool CanLockPatientSession { get; }

        /// <summary>
        /// Two lookups: one uses the demographics record and the other uses only the patient id
        /// string.
        /// </summary>
        TType Find(IPatientDemographics patient);
        TType Find(String patientId);

        /// <summary>
        /// The userChanged parameter defaults to false, so callers that leave it out pass false;
        /// the result is a bool.
        /// </summary>
        bool Save(TType patientToSaveOrUpdate, bool userChanged = false);
        void Delete(IPatientDemographics patientId);

        bool IsSaved(TType patientToTest);
        bool IsChangedByAnother(TType patientToTest);

        /// <summary>
        /// A separate cleanup step that takes no arguments.
        /// </summary>
        void Cleanup();

        void SetCurrentPatient(IPatientDemographics patient);

        Patient SelectPatient();
    }
}
