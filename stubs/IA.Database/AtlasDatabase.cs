// Stand-in for IA.Database.dll, the OtoAccess host's database. There is no host here: the
// database is not connected, it starts with no patients and nothing selected, its patient
// selector shows nothing, and the host never lets the service side switch the patient. Records
// that the suite creates and saves are kept in memory for the life of the process.
namespace IA.Database.AtlasDatabase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DGS.Common.DatabaseInterface;

    /// <summary>
    /// Keeps patients in an in-memory list and builds records on request; Instance stays null until
    /// Create runs. The database's GetInstance makes only patients, a patient's makes sessions and
    /// a session's makes tests, and any other type throws NotSupportedException. Patient.Save
    /// stores the patient once, Session.Save adds the session to its patient once, and a test joins
    /// its session when it is made. Find ignores its filter and returns every stored record of the
    /// type.
    /// </summary>
    public class AtlasDatabase : IDatabase
    {
        private readonly List<IPatient> patients = new List<IPatient>();

        private AtlasDatabase()
        {
        }

        public static IDatabase Instance { get; private set; }

        public event Action PrepareSwitchPatient;

        public event Action<int, int> PatientChanged;

        public IPatient SelectedPatient { get; set; }

        public ISession SelectedSession => null;

        public bool AllowSwitchPatient { get; set; }

        public bool AllowSwitchPatientServiceSide => false;

        public bool IsConnected => false;

        public static void Create(string applicationId)
        {
            Instance = new AtlasDatabase();
        }

        public void Disconnect()
        {
        }

        public bool ShowPatientSelector() => false;

        public T GetInstance<T>() => Record.Create<T>(this, null);

        public IEnumerable<T> Find<T>(string filter) => patients.OfType<T>().ToList();

        internal void Store(IPatient patient)
        {
            if (!patients.Contains(patient))
            {
                patients.Add(patient);
            }
        }

        internal void Remove(IPatient patient)
        {
            patients.Remove(patient);
            if (SelectedPatient == patient)
            {
                SelectedPatient = null;
            }
        }

        private abstract class Record : IRecord
        {
            protected Record(AtlasDatabase database)
            {
                Database = database;
            }

            protected AtlasDatabase Database { get; }

            public static T Create<T>(AtlasDatabase database, Record owner)
            {
                object record = null;
                if (typeof(T) == typeof(IPatient))
                    record = new Patient(database);
                else if (typeof(T) == typeof(ISession) && owner is Patient patient)
                    record = new Session(database, patient);
                else if (typeof(T) == typeof(ITest) && owner is Session session)
                    record = new Test(session);
                if (record == null)
                    throw new NotSupportedException(typeof(T).Name);
                return (T)record;
            }

            public T GetInstance<T>() => Create<T>(Database, this);

            public abstract void Save(bool saveChildren);
        }

        private class Patient : Record, IPatient
        {
            public Patient(AtlasDatabase database) : base(database)
            {
            }

            public List<ISession> SessionList { get; } = new List<ISession>();

            public Guid UniqueId { get; } = Guid.NewGuid();

            public string SocialSecurityNumber { get; set; }

            public string FirstName { get; set; }

            public string Middlename { get; set; }

            public string LastName { get; set; }

            public Gender Gender { get; set; }

            public DateTime BirthDate { get; set; }

            public string Address { get; set; }

            public string Address2 { get; set; }

            public string City { get; set; }

            public string State { get; set; }

            public string ZipCode { get; set; }

            public string Country { get; set; }

            public string Phone { get; set; }

            public string Email { get; set; }

            public DateTime UpdateDate { get; set; }

            public IEnumerable<ISession> Sessions => SessionList;

            public override void Save(bool saveChildren) => Database.Store(this);

            public void Delete() => Database.Remove(this);
        }

        private class Session : Record, ISession, IProtocol
        {
            private readonly Patient patient;

            public Session(AtlasDatabase database, Patient patient) : base(database)
            {
                this.patient = patient;
            }

            public List<ITest> TestList { get; } = new List<ITest>();

            public string Name { get; set; }

            public DateTime CreateDate { get; set; }

            public Guid ApplicationId { get; set; }

            public Guid ModuleId { get; set; }

            public string Image { get; set; }

            public string Report { get; set; }

            public byte[] Settings { get; set; }

            public IProtocol Protocol => this;

            public IEnumerable<ITest> Tests => TestList;

            public override void Save(bool saveChildren)
            {
                if (!patient.SessionList.Contains(this))
                    patient.SessionList.Add(this);
            }
        }

        private class Test : ITest
        {
            public Test(Session session)
            {
                session.TestList.Add(this);
            }

            public byte[] Data { get; set; }
        }
    }
}
