/*
 * Extends the dialog service with settable state: two saved flags, a session Guid, the test to set
 * and a newly selected patient.
 */
using System;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Services;

namespace ValbeLia.IxtadorSuite.Services
{
    public interface IAssignTestService : IDialogService
    {
        bool AssignmentSaved { get; set; }

        bool CurrentPatientSaved { get; set; }

		 Guid SessionGuid { get; set; }

        Test TestToSet { get; set; }

        Patient SelectedNewPatient { get; set; }
    }
}
