// Stand-in for Ixtador.Spirit.ClinicInformation.dll (not served): the interfaces through which an
// instrument gives the PC its identity, its patient and sessions, its notifications and its remote
// audiometry, only the types and members that the project's code uses. A connected instrument
// answers these interfaces (feature licences included): without one nothing answers.
using System;
using System.Collections.Generic;

namespace Ixtador.Spirit.ClinicInformation.Interface
{
    public interface IInstrument
    {
        string SerialNumber { get; }
    }

    public interface IVersionInfo
    {
        Version FirmwareVersion { get; }
    }

    public interface INotify
    {
        void NotifyDateUpdated(DateTime dateTime);

        event Action SessionTransfer;

        event Action PatientListRequested;
    }

    public interface ISessionList
    {
        string ArchivedSession { get; }
    }

    /// <summary>The patient currently on the instrument, with its sessions as XML text.</summary>
    public interface IPatient
    {
        IEnumerable<string> XmlSessions { get; }

        void ClearSession();
    }

    public interface IPatientList
    {
        void SavePatientList(string patientListXml);
    }

    public interface IIxtadorRemoteAudiometry
    {
        Guid SessionID { get; }

        bool CheckFeatureLicense(string feature);

        /// <summary>A value of the current session by slot (1 patient data, 2 to 4 the ext A, B and C levels).</summary>
        string GetSessionData(int slot);

        void UpdateSessionData(string data);

        int UpdateRemoteAudData(string data);

        void ClearSession();

        string GetCommandSchema();

        string GetDataSchema();

        /// <summary>The calibration level of a CD's wave files; negative for an unknown CD.</summary>
        double GetCdCalibrationLevel(string cd);

        void WriteLog(string message);
    }
}
