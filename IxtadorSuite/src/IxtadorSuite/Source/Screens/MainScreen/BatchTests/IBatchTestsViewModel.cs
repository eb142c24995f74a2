/*
 * Disposable batch-tests view model contract. AssignmentSaved is read-only, while the
 * patient-saved flag, session Guid, test and new patient can be set.
 */
using System;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests
{
    public interface IBatchTestsViewModel : IDisposable
    {
        bool AssignmentSaved { get; }
        bool CurrentPatientSaved { get; set; }
        Guid CurrentSessionGuid { get; set; }
        Test TestToSet { get; set; }
        Patient SelectedNewPatient { get; set; }
    }
}
