/*
 * Exposes a current patient string and a selected session Guid, with methods to add or remove
 * listeners for changes to the current patient.
 */
using System;

namespace ValbeLia.IxtadorSuiteCore.ExportImport
{
    public interface INoah
    {
        string CurrentPatient { get; }
        void UpdateCurrentPatient(string patientState, Guid sessionGuid);
        Guid SelectedSession { get; }
        void AddCurrentPatientListener(IPropertyChangeListener propertyChangeListener);
        void RemoveCurrentPatientListener(IPropertyChangeListener propertyChangeListener);
    }
}
