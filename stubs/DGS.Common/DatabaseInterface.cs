// Stand-in for the database interfaces of the OtoAccess host SDK (DGS.Common.dll): the host's
// patients, their sessions, each session's protocol settings and tests. Only the members the
// suite calls; IA.Database's stand-in implements them.
namespace DGS.Common.DatabaseInterface
{
    using System;
    using System.Collections.Generic;

    public enum Gender
    {
        Unknown,
        Male,
        Female,
    }

    public interface IRecord
    {
        /// <summary>
        /// Creates a new record that belongs to this one (a session of a patient, a test of a session).
        /// </summary>
        T GetInstance<T>();

        void Save(bool saveChildren);
    }

    public interface IDatabase
    {
        event Action PrepareSwitchPatient;

        event Action<int, int> PatientChanged;

        IPatient SelectedPatient { get; set; }

        ISession SelectedSession { get; }

        bool AllowSwitchPatient { get; set; }

        bool AllowSwitchPatientServiceSide { get; }

        bool IsConnected { get; }

        void Disconnect();

        bool ShowPatientSelector();

        T GetInstance<T>();

        IEnumerable<T> Find<T>(string filter);
    }

    public interface IPatient : IRecord
    {
        Guid UniqueId { get; }

        string SocialSecurityNumber { get; set; }

        string FirstName { get; set; }

        string Middlename { get; set; }

        string LastName { get; set; }

        Gender Gender { get; set; }

        DateTime BirthDate { get; set; }

        string Address { get; set; }

        string Address2 { get; set; }

        string City { get; set; }

        string State { get; set; }

        string ZipCode { get; set; }

        string Country { get; set; }

        string Phone { get; set; }

        string Email { get; set; }

        DateTime UpdateDate { get; set; }

        IEnumerable<ISession> Sessions { get; }

        void Delete();
    }

    public interface ISession : IRecord
    {
        string Name { get; set; }

        DateTime CreateDate { get; set; }

        Guid ApplicationId { get; set; }

        Guid ModuleId { get; set; }

        string Image { get; set; }

        string Report { get; set; }

        IProtocol Protocol { get; }

        IEnumerable<ITest> Tests { get; }
    }

    public interface IProtocol
    {
        byte[] Settings { get; set; }
    }

    public interface ITest
    {
        byte[] Data { get; set; }
    }
}
