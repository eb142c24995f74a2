using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using DGS.Common.DatabaseInterface;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using IA.Database.AtlasDatabase;
using Ixtador.Wpf.Services;
using NLog;
using SuiteDataConverter;
using Gender = ValbeLia.IxtadorCore.Domain.Model.Gender;
using IPatient = DGS.Common.DatabaseInterface.IPatient;
using ISession = DGS.Common.DatabaseInterface.ISession;
using ITest = DGS.Common.DatabaseInterface.ITest;

namespace ValbeLia.IxtadorSuite.Source.Automation.OtoAccess
{
    /// <summary>
    /// Implements the <@ref ValbeLia.IxtadorCore.Repositories.IPatientRepository`1">IPatientRepository</@ref>
    /// and is used by the platform to access Patient and Session data in the IXTADOR Suite environment.
    /// This AtlasRepository class manages the patient and session storage for Atlas, providing a simple interface
    /// for access (See <@ref AtlasAccess.AtlasRepository>AtlasAccess.AtlasRepository</@ref>).
    /// </summary>
    /// <remarks>
    /// When implementing a repository for your own use, you should consider how you will manage your patients and sessions.
    /// The platform managed all the communication with the user for selecting, adding, and locking the patient and sessions.
    /// For OtoAccess, patient and sessions are managed by the host program.
    /// </remarks>
    public class OtoAccessRepository : IPatientRepository<Patient>
    {
        private readonly IDatabase commonDb;
        private readonly Encoding otoaccessEncoding;
        private const string IxtadorSuiteSession = "IXTADOR Suite Session";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly Guid IxtadorApplicationId = Guid.Parse("4C801BF3-7918-4637-9863-FDBE8654140F");
        private static readonly Guid IxtadorModuleId = Guid.Parse("9CC34CC0-2B0E-41FE-AC04-5170DE123601");
        
        public OtoAccessRepository()
        {
            AtlasDatabase.Create("4C801BF3-7918-4637-9863-FDBE8654140F");
            commonDb = AtlasDatabase.Instance;
            commonDb.PrepareSwitchPatient += OnPrepareSwitchPatient;
            commonDb.PatientChanged += OnPatientChanged;
            otoaccessEncoding = Encoding.UTF8;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~OtoAccessRepository()
        {
            if (commonDb == null) return;
            commonDb.PrepareSwitchPatient -= OnPrepareSwitchPatient;
            commonDb.PatientChanged -= OnPatientChanged;
        }

        /// <summary>
        /// Returns the demographics of all patients from the database.
        /// OtoAccess manages its own search/select/filter mechanism, so only the currently selected
        /// patient is returned.
        /// </summary>
        /// <value>List of IPatientDemographics</value>
        public List<IPatientDemographics> PatientDemographics => new List<IPatientDemographics> { GetCurrentPatient() };

        /// <summary>
        /// The selected patient can be deleted from the OtoAccess database.
        /// </summary>
        /// <value>True</value>
        public bool CanDeleteExecute => true;

        /// <summary>
        /// IXTADOR Suite does not provide any mechanism for saving new patients.
        /// </summary>
        /// <value>False</value>
        public bool CanSaveNewPatient => false;

        /// <summary>
        /// IXTADOR Suite Repository implementation is able to mutate patients in its collection.
        /// </summary>
        /// <value>True</value>
        public bool CanMutatePatient => true;

        /// <summary>
        /// IXTADOR Suite Repository is able to add new sessions to its patients.
        /// </summary>
        /// <value>True</value>
        public bool CanAddNewPatientSession => true;
        
        /// <summary>
        /// IXTADOR Suite Repository is able to lock the active patient's sessions.
        /// </summary>
        /// <value>True</value>
        public bool CanLockPatientSession => true;

        /// <summary>
        /// IXTADOR Suite Repository is able to set the patient set in its patient collection.
        /// Since this repository is a collection of one patient, the current patient is changed.
        /// </summary>
        /// <value>True</value>
        public bool CanSetCurrentPatient => true;

        /// <summary>
        /// OtoAccess manages its own patient database, and provides its own mechanism for search/select/filter.
        /// </summary>
        /// <value>False</value>
        public bool CanSearchPatients => false;

        /// <summary>
        /// OtoAccess manages its own patient database, and provides its own mechanism for search/select/filter.
        /// </summary>
        /// <value>True</value>
        public bool CanSelectPatient => true;

        /// <summary>
        /// Finds a <@ref ValbeLia.IxtadorCore.Model.Patient">Patient</@ref> for a given set of patient demographics.
        /// </summary>
        /// <param name="patientDemographics">The demographics of a patient to find.</param>
        /// <returns>Either a patient who matches the patientDemographics, or null if no patient matches.</returns>
        public Patient Find(IPatientDemographics patientDemographics)
        {
            return Find(patientDemographics.Identifier.ToString());
        }

        /// <summary>
        /// Gets a <@ref ValbeLia.IxtadorCore.Model.Patient">Patient</@ref> given the patients ID.
        /// In OtoAccess this is the selected patient.
        /// </summary>
        /// <param name="patientId">The ID of the patient to locate.</param>
        /// <returns>Either a patient with the patientID, or null if there is no matching patient.</returns>
        public Patient Find(string patientId)
        {
            return GetCurrentPatient();
        }

        private Patient GetCurrentPatient()
        {
            if (commonDb.SelectedPatient == null)
            {
                return null;
            }

            var domainPatient = ConvertDbPatient(commonDb.SelectedPatient);

            if (domainPatient == null)
            {
                return null;
            }

            // The patient is shown read-only and marked unchanged, because demographics are owned
            // by the host and loading must not count as an edit.
            domainPatient.IsEditable = false;
            domainPatient.ResetIsChanged();
            return domainPatient;
        }

        /// <summary>
        /// Converts OtoAccess Patient to Suite Patient.
        /// </summary>
        /// <param name="dbPatient">The OtoAccess patient to convert.</param>
        /// <returns>Suite conversion of the patient from OtoAccess.</returns>
        private Patient ConvertDbPatient(IPatient dbPatient)
        {
            if (dbPatient == null)
                throw new ArgumentNullException("dbPatient");

            var retVal = new Patient
                             {
                                 Identifier = new ShortText(dbPatient.SocialSecurityNumber.ToString(CultureInfo.CurrentCulture)),
                                 FirstName = new ShortText(dbPatient.FirstName),
                                 MiddleName = new ShortText(dbPatient.Middlename),
                                 LastName = new ShortText(dbPatient.LastName),
                                 Gender = ConvertToSuiteGender(dbPatient.Gender),
                                 Birthdate = dbPatient.BirthDate,
                                 Address1 = dbPatient.Address,
                                 Address2 = dbPatient.Address2,
                                 City = dbPatient.City,
                                 State = dbPatient.State,
                                 ZipCode = dbPatient.ZipCode,
                                 Country = dbPatient.Country,
                                 PhoneNumber = dbPatient.Phone,
                                 Email = dbPatient.Email
                             };

            // The suite patient takes the host UniqueId as its EntityId; IsSaved,
            // SetCurrentPatient and GetPatientToSaveOrUpdate all match on this.
            retVal.SetEntityId(dbPatient.UniqueId);

            // Only sessions written by this module are converted; sessions of other modules in the
            // host are ignored.
            foreach (var session in dbPatient.Sessions.Where(x => x.ModuleId.Equals(IxtadorModuleId)))
            {
                retVal.Add(ConvertDbSession(session));
            }
            
            return retVal;
        }

        /// <summary>
        /// Converts OtoAccess Session to Suite Session.
        /// </summary>
        /// <param name="dbSession">The OtoAccess session to convert.</param>
        /// <returns>Suite conversion of the session from OtoAccess.</returns>
        private SuiteSession ConvertDbSession(ISession dbSession)
        {
            if (dbSession == null)
                throw new ArgumentNullException("dbSession");

            // A missing or unreadable protocol falls back to an empty session, so stored tests
            // still load into a fresh session.
            var ixtadorSession = GetSessionFromProtocol(dbSession.Protocol) ?? new SuiteSession();

            // A locked session rejects changes, so it is unlocked while the stored tests are
            // merged and relocked at the end, keeping its original lock state.
            var isLocked = ixtadorSession.IsLocked;
            if (isLocked)
                ixtadorSession.Unlock();

            foreach (var test in dbSession.Tests)
            {
                var dbTests = ConvertDbTests(test);

                // Audiometry tests are added only when no test with the same EntityId is already
                // in the session, so tests restored from the protocol are not doubled.
                var audometryTests = dbTests.Where(x => x is SoundAudiometry).ToList();
                ixtadorSession.Add(audometryTests.Where(x => ixtadorSession.Tests.All(y => y.EntityId != x.EntityId)), true);

                var oaeScreenerTests = dbTests.Where(x => x is OAEScreenerTest).ToList();
                ixtadorSession.Add(oaeScreenerTests, true);
                
                // Tests already placed as audiometry or OAE screener are removed so the remaining
                // tests are added once, through the plain Add overload.
                dbTests.RemoveAll(audometryTests.Contains);
                dbTests.RemoveAll(oaeScreenerTests.Contains);
                ixtadorSession.Add(dbTests);
            }

            // This runs after all tests are merged, because it only acts when the session holds an
            // audiometry test.
            AddSessionSpiritIiAudData(ixtadorSession);
            if (isLocked)
                ixtadorSession.Lock();

            return ixtadorSession;
        }

        /// <summary>
        /// For automation IXTADOR session data, add Otostar session data if not already added.
        /// </summary>
        /// <param name="session"></param>
        private void AddSessionSpiritIiAudData(SuiteSession session)
        {
            //Only for tests that contain audiometry
            if (!session.Tests.Any(t => t is Audiometry))
                return;

            //Do we already has an otostar session in session spirit II data?
            if (session.SpiritIIAudData.DeviceAudSession != null)
                return;

            // The device session is built from the serialized suite session; a null result leaves
            // the session without device data rather than failing the load.
            var audSession = new SuiteXmlConverter().ConvertSuiteSession(session.GetSerializedValue());
            if (audSession == null)
                return;
                    
            session.SpiritIIAudData.DeviceAudSession = audSession;
            session.SpiritIIAudData.WasAutoGenerated = true;
        }

        /// <summary>
        /// Converts serialized sessions from OtoAccess to Suite Sessions.
        /// </summary>
        /// <param name="protocol">The Atlas protocol with the session setting.</param>
        /// <returns>Suite conversion of the serialized session from OtoAccess.</returns>
        private SuiteSession GetSessionFromProtocol(IProtocol protocol)
        {
            SuiteSession retVal = null;
            try
            {
                // A null protocol, null settings or empty settings yields null, and the caller
                // then creates a new session.
                if (protocol?.Settings?.Length > 0)
                {
                    retVal =
                        new SuiteSession(
                            new ObjectSource(
                                new XmlDeserializer(
                                    XDocument.Load(new StringReader(otoaccessEncoding.GetString(protocol.Settings)))
                                        .Root),
                                SuiteObjectFactory.Instance));
                }
            }
            catch (Exception x)
            {
                Logger.Error(x);
                return null;
            }

            return retVal;
        }

        /// <summary>
        /// Converts serialized tests from OtoAccess to Suite Tests.
        /// </summary>
        /// <param name="dbTest">The Atlas test to convert.</param>
        /// <returns>Suite conversion of the serialized tests from OtoAccess.</returns>
        private List<Test> ConvertDbTests(ITest dbTest)
        {
            // Empty or missing test data gives an empty list, never null, so callers can filter
            // and remove without null checks.
            var data = dbTest.Data;
            if (data == null || data.Length == 0)
                return new List<Test>();

            var tests = SerializableUtil.Deserialize<Test>(otoaccessEncoding.GetString(data), SuiteObjectFactory.Instance);

            if (tests == null)
                return new List<Test>();

            return new List<Test>(tests);
        }

        /// <summary>
        /// Saves a patient or updates the patients changes to the underlying data storage.
        /// </summary>
        /// <param name="patientToSaveOrUpdate">The patient to save or update.</param>
        /// <param name="userChanged"><c>true</c> if the user changed the patient, otherwise, <c>false</c> for system initiated.</param>
        /// <returns><c>true</c> when the save was successful, or <c>false</c> if it failed.</returns>
        public bool Save(Patient patientToSaveOrUpdate, bool userChanged = false)
        {
            // A null patient counts as a successful save with nothing to write.
            if (patientToSaveOrUpdate == null)
                return true;

            // The host patient is resolved first because changed sessions are attached to it.
            var dbPatient = GetPatientToSaveOrUpdate(patientToSaveOrUpdate);
            foreach (var patientSession in SelectChangedSessions(patientToSaveOrUpdate))
            {
                try
                {
                    // The first session that fails stops the loop and returns false, so sessions
                    // after it are not saved and the patient record is not saved.
                    GetSessionToSaveOrUpdate(dbPatient, patientSession).Save(true);
                }
                catch (Exception x)
                {
                    Logger.Error(x);
                    MessageBox.Show(x.Message);
                    return false;
                }
            }
            // The patient is saved after its sessions so the new or updated sessions are stored
            // with it.
            dbPatient.Save(true);

            return true;
        }

        /// <summary>
        /// Selects a list of <@ref ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.SuiteSession">SuiteSession</@ref>
        /// from a collection of patient sessions that are listed as changed.
        /// </summary>
        /// <param name="patientToSaveOrUpdate">The <@ref ValbeLia.IxtadorCore.Domain.ModelEntities.Patient">Patient</@ref> to save or update.</param>
        /// <returns>List of <@ref ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.SuiteSession">SuiteSession</@ref> changed sessions.</returns>
        private static IEnumerable<SuiteSession> SelectChangedSessions(IxtadorCore.Domain.Model.IPatient patientToSaveOrUpdate)
        {
            return patientToSaveOrUpdate.Sessions.Where(patientSession => patientSession.IsChanged()).Select(patientSession => patientSession as SuiteSession);
        }

        /// <summary>
        /// Validate the patient record to save or update; if the select path with OtoAccess changed the patient record.
        /// </summary>
        /// <param name="patientToSaveOrUpdate">The patient to save or update.</param>
        /// <returns>The database representation of the patient to save or update.</returns>
        private IPatient GetPatientToSaveOrUpdate(Patient patientToSaveOrUpdate)
        {
            if (patientToSaveOrUpdate == null)
            {
                throw new ArgumentNullException("patientToSaveOrUpdate");
            }

            IPatient retVal;
            // If no patient is selected, or the selected one has another id, a new host patient is
            // created from the suite demographics.
            if (commonDb.SelectedPatient == null || commonDb.SelectedPatient.UniqueId != patientToSaveOrUpdate.EntityId)
            {
                retVal = AssignOtoAccessPatientDemographicProperties(patientToSaveOrUpdate, commonDb.GetInstance<IPatient>());
                retVal.Save(true);
            }
            else if (IsChangedByAnother(patientToSaveOrUpdate))
            {
                retVal = AssignOtoAccessPatientDemographicProperties(patientToSaveOrUpdate, commonDb.SelectedPatient);
                retVal.Save(true);
            }
            else
            {
                retVal = commonDb.SelectedPatient;
            }
            return retVal;
        }

        /// <summary>
        /// Assigns the demographic properties of the patient to save or update with the OtoAccess patient.
        /// </summary>
        /// <param name="patientToSaveOrUpdate">The Suite patient to save or update.</param>
        /// <param name="dbPatient">The OtoAccess representation of the patient to save or update.</param>
        /// <returns>The patient with demographic properties containing the same values as the supplied patient demographic properties.</returns>
        private IPatient AssignOtoAccessPatientDemographicProperties(IPatientDemographics patientToSaveOrUpdate, IPatient dbPatient)
        {
            dbPatient.SocialSecurityNumber = (string)patientToSaveOrUpdate.Identifier;
            dbPatient.FirstName = (string)patientToSaveOrUpdate.FirstName;
            dbPatient.Middlename = (string)patientToSaveOrUpdate.MiddleName;
            dbPatient.LastName = (string)patientToSaveOrUpdate.LastName;
            dbPatient.Gender = ConvertToOtoAccessGender(patientToSaveOrUpdate.Gender);
            dbPatient.BirthDate = patientToSaveOrUpdate.Birthdate;
            dbPatient.Address = patientToSaveOrUpdate.Address1;
            dbPatient.Address2 = patientToSaveOrUpdate.Address2;
            dbPatient.City = patientToSaveOrUpdate.City;
            dbPatient.State = patientToSaveOrUpdate.State;
            dbPatient.ZipCode = patientToSaveOrUpdate.ZipCode;
            dbPatient.Email = patientToSaveOrUpdate.Email;
            dbPatient.Phone = patientToSaveOrUpdate.PhoneNumber;
            // UpdateDate records each write; Country is not copied back.
            dbPatient.UpdateDate = DateTime.Now;

            return dbPatient;
        }
        
        /// <summary>
        /// Used by OtoAccess to get the currently set session and any tests created with in it.
        /// </summary>
        /// <returns>The currently set session and a list of tests.</returns>
        public IxtadorCore.Domain.ModelEntities.Session GetSelectedSession()
        {
            if (commonDb.SelectedSession == null)
                return null;

            if (commonDb.SelectedSession.ModuleId != IxtadorModuleId)
                return null;
              
            return ConvertDbSession(commonDb.SelectedSession);
        }

        /// <summary>
        /// Gets a valid OtoAccess session to save or update, based on the supplied Suite patient and session.
        /// </summary>
        /// <param name="dbPatient">The OtoAccess patient for the session, which may or may not already exist.</param>
        /// <param name="ixtadorSession">The Suite session to save or update.</param>
        /// <returns>A valid OtoAccess session conversion of the Suite session to save or update.</returns>
        private ISession GetSessionToSaveOrUpdate(IPatient dbPatient, SuiteSession ixtadorSession)
        {
            // A stored session is matched on its creation time down to the second, ignoring
            // milliseconds; with no match a new session is created, so a changed creation time
            // saves a new session.
            var dbSession = dbPatient.Sessions
                .Where(patientSession => patientSession.CreateDate.Day == ixtadorSession.CreationDate.Day)
                .Where(patientSession => patientSession.CreateDate.Month == ixtadorSession.CreationDate.Month)
                .Where(patientSession => patientSession.CreateDate.Year == ixtadorSession.CreationDate.Year)
                .Where(patientSession => patientSession.CreateDate.Hour == ixtadorSession.CreationDate.Hour)
                .Where(patientSession => patientSession.CreateDate.Minute == ixtadorSession.CreationDate.Minute)
                .Where(patientSession => patientSession.CreateDate.Second == ixtadorSession.CreationDate.Second)
                .FirstOrDefault() ?? dbPatient.GetInstance<ISession>();

            dbSession.Name = IxtadorSuiteSession;
            dbSession.CreateDate = ixtadorSession.CreationDate;
            dbSession.ApplicationId = IxtadorApplicationId;
            dbSession.ModuleId = IxtadorModuleId;
            dbSession.Image = ixtadorSession.ImageString;
            // Image and Report both take the same image string.
            dbSession.Report = ixtadorSession.ImageString;
            var serializer = new XmlSerializer("SuiteSession");
            ixtadorSession.SerializeForOtoAccess(serializer);
            // The session settings are stored as UTF-8 bytes of the XML, and
            // GetSessionFromProtocol reads them back with the same encoding.
            dbSession.Protocol.Settings = otoaccessEncoding.GetBytes(serializer.XElement.ToString());

            UpdateTestToSaveOrUpdate(ixtadorSession, dbSession);

            return dbSession;
        }

        /// <summary>
        /// Updates an OtoAccess session element with a valid Suite session element.
        /// </summary>
        /// <param name="ixtadorSession">The Suite session element.</param>
        /// <param name="dbSession">An OtoAccess session element.</param>
        private void UpdateTestToSaveOrUpdate(SuiteSession ixtadorSession, ISession dbSession)
        {
            // All suite tests are serialized into the first stored test, which is created when the
            // session has none.
            var dbTest = dbSession.Tests.Any() ? dbSession.Tests.First() : dbSession.GetInstance<ITest>();

            var data = SerializableUtil.Serialize(ixtadorSession.Tests);
            dbTest.Data = otoaccessEncoding.GetBytes(data);
        }

        /// <summary>
        /// Deletes a patient from the repository, and all associated sessions.
        /// </summary>
        /// <param name="patientId">The demographics of the patient to delete.</param>
        /// <remarks>Because this repository is a collection of one patient, the selected OtoAccess patient is deleted.</remarks>
        public void Delete(IPatientDemographics patientId)
        {
            commonDb.SelectedPatient?.Delete();
        }

        /// <summary>
        /// Tests the supplied patient to see if it matches the selected patient.
        /// In this case, since the repository is a collection of one patient, it tests the
        /// current patient to see if it has the same ID. If it has the same ID, it says it
        /// is saved, no the changes don't need to be saved.
        /// </summary>
        /// <param name="patientToTest">The patient to test.</param>
        /// <returns>True if the patient has the same ID as the current patient.</returns>
        public bool IsSaved(Patient patientToTest)
        {
            return patientToTest != null && commonDb.SelectedPatient != null && patientToTest.EntityId.Equals(commonDb.SelectedPatient.UniqueId);
        }

        /// <summary>
        /// OtoAccess may make a change to patient information that would cause the contexts of patient to need
        /// to be examined and updated vs what is in the repository or thought to the the same.
        /// </summary>
        /// <param name="patientToTest">The patient to test for changes since it was last loaded/checked.</param>
        /// <returns>True if one or more patient properties has change since last load/check.</returns>
        public bool IsChangedByAnother(Patient patientToTest)
        {
            // This returns the negation of SelectedPatientPropertyChanged, which returns true when
            // every compared field matches.
            return !SelectedPatientPropertyChanged(patientToTest, commonDb.SelectedPatient);
        }

        /// <summary>
        /// Compares the current selected patient to the fida patient to determine if there are differences.
        /// </summary>
        /// <param name="patientToTest">The selected patient.</param>
        /// <param name="dbPatient">The OtoAccess patient.</param>
        /// <returns>True if one or more properties has changed since last check.</returns>
        private bool SelectedPatientPropertyChanged(IPatientDemographics patientToTest, IPatient dbPatient)
        {
            // A null host field, or a BirthDate of DateTime.MinValue, counts as a match, so blank
            // host fields never count as a difference. The identifier and gender are always
            // compared.
            if (dbPatient.SocialSecurityNumber.Equals((string)patientToTest.Identifier)
                && (dbPatient.FirstName == null || dbPatient.FirstName.Equals(patientToTest.FirstName.ToString()))
                && (dbPatient.Middlename == null || dbPatient.Middlename.Equals(patientToTest.MiddleName.ToString()))
                && (dbPatient.LastName == null || dbPatient.LastName.Equals(patientToTest.LastName.ToString()))
                && (dbPatient.BirthDate.Equals(DateTime.MinValue) || dbPatient.BirthDate.Equals(patientToTest.Birthdate))
                && IsPatientGenderEqual(patientToTest.Gender, dbPatient.Gender)
                && (dbPatient.Address == null || dbPatient.Address.Equals(patientToTest.Address1))
                && (dbPatient.Address2 == null || dbPatient.Address2.Equals(patientToTest.Address2))
                && (dbPatient.City == null || dbPatient.City.Equals(patientToTest.City))
                && (dbPatient.State == null || dbPatient.State.Equals(patientToTest.State))
                && (dbPatient.ZipCode == null || dbPatient.ZipCode.Equals(patientToTest.ZipCode))
                && (dbPatient.Country == null || dbPatient.Country.Equals(patientToTest.Country))
                && (dbPatient.Email == null || dbPatient.Email.Equals(patientToTest.Email))
                && (dbPatient.Phone == null || dbPatient.Phone.Equals(patientToTest.PhoneNumber)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests to see if the supplied IXTADOR Suite gender is equal to the supplied OtoAccess patient gender.
        /// </summary>
        /// <param name="gender">The Suite patient gender.</param>
        /// <param name="selectedPatientGender">The OtoAccess patient gender.</param>
        /// <returns><c>true</c> if the Suite gender is equal to the OtoAccess gender; otherwise, <c>false</c> if not equal.</returns>
        private bool IsPatientGenderEqual(Gender gender, DGS.Common.DatabaseInterface.Gender selectedPatientGender)
        {
            return ConvertToOtoAccessGender(gender) == selectedPatientGender;
        }

        /// <summary>
        /// Converts the IXTADOR Suite gender to an OtoAccess gender.
        /// </summary>
        /// <param name="gender">The IXTADOR Suite gender.</param>
        /// <returns>The OtoAccess gender.</returns>
        private DGS.Common.DatabaseInterface.Gender ConvertToOtoAccessGender(Gender gender)
        {
            // Any suite gender other than Female or Male maps to Unknown, and the reverse mapping
            // does the same, so the two round-trip only for these three values.
            if (gender.Equals(Gender.Female))
                return DGS.Common.DatabaseInterface.Gender.Female;
            if (gender.Equals(Gender.Male))
                return DGS.Common.DatabaseInterface.Gender.Male;
            return DGS.Common.DatabaseInterface.Gender.Unknown;
        }

        /// <summary>
        /// Converts the OtoAccess gender to a IXTADOR Suite Gender.
        /// </summary>
        /// <param name="gender">The OtoAccess Gender.</param>
        /// <returns>The IXTADOR Suite Gender.</returns>
        private Gender ConvertToSuiteGender(DGS.Common.DatabaseInterface.Gender gender)
        {
            if (gender.Equals(DGS.Common.DatabaseInterface.Gender.Female))
                return Gender.Female;
            if (gender.Equals(DGS.Common.DatabaseInterface.Gender.Male))
                return Gender.Male;
            return Gender.Unknown;
        }

        /// <summary>
        /// Used by the platform to allow the entry to clean up any allocated resources.
        /// </summary>
        /// <remarks>
        /// Disconnects from the OtoAccess database if it is still connected.
        /// </remarks>
        public void Cleanup()
        {
            if (commonDb != null && commonDb.IsConnected)
                commonDb.Disconnect();
        }

        /// <summary>
        /// Sets the current patient by selecting the matching OtoAccess patient.
        /// </summary>
        /// <param name="patient">The patient to use.</param>
        /// <remarks>The selection only changes when exactly one matching patient exists and OtoAccess allows the switch.</remarks>
        public void SetCurrentPatient(IPatientDemographics patient)
        {
            if (commonDb == null || patient == null)
                return;

            // All host patients are searched with an empty filter and matched on UniqueId; more
            // than one match is logged and the selection is left unchanged.
            var dbPatient = commonDb.Find<IPatient>(string.Empty).Where(x => Equals(x.UniqueId, patient.EntityId)).ToList();
            if (dbPatient.Count > 1)
            {
                Logger.Error($"Found {dbPatient.Count} records matching patient EntityId {patient.EntityId}.");
                return;
            }

            var iPatient = dbPatient.FirstOrDefault();
            if (iPatient == null) return;
            // No switch is requested when the patient is already selected, and none is made unless
            // the host allows it.
            if (commonDb.SelectedPatient != null && Equals(commonDb.SelectedPatient.UniqueId, iPatient.UniqueId)) return;
            if (commonDb.AllowSwitchPatientServiceSide)
                commonDb.SelectedPatient = iPatient;
        }

        /// <summary>
        /// Used by the platform to set and select among repository's set of patients.
        /// </summary>
        /// <remarks>Because this repository is a collection of one patient, the method simply fires an event to query the user for a choice.</remarks>
        public Patient SelectPatient()
        {
            bool result;
            // The lock on the database instance keeps two selector calls from running at once.
            lock (commonDb)
            {
                result = FireSingleSwitchPatientEvent();
            }

            return result ? GetCurrentPatient() : null;
        }

        private bool FireSingleSwitchPatientEvent()
        {
            // The switch handler is detached while the selector is open, so this user-started
            // switch does not ask for confirmation, and it is reattached afterwards.
            commonDb.PrepareSwitchPatient -= OnPrepareSwitchPatient;
            commonDb.AllowSwitchPatient = true;
            var retVal = commonDb.ShowPatientSelector();
            commonDb.PrepareSwitchPatient += OnPrepareSwitchPatient;

            return retVal;
        }

        /// <summary>
        /// Occurs when Atlas tries to switch the selected patient.
        /// </summary>
        private void OnPrepareSwitchPatient()
        {
            var okToSwitch = MessageBoxUtil.ShowQuestion(string.Format(IxtadorSuiteCore.Properties.Resources.SwitchPatientPhrase, IxtadorSuiteCore.Properties.Resources.OtoAccessPhrase)) == MessageBoxResult.Yes;

            // If yes and user cancels saving then don't ask to save again
            MainOffice.Instance.IfUnsavedWorkAskBeforeDoing(() =>
            {
                okToSwitch = false;
            });

            // The host reads this flag to decide whether the switch goes ahead.
            commonDb.AllowSwitchPatient = okToSwitch;
        }

        private void OnPatientChanged(int arg1, int arg2)
        {
            // Find always returns the selected patient whatever id is passed; the id here only
            // mirrors that call.
            var patient = Find(commonDb.SelectedPatient?.UniqueId.ToString());
            Session session = null;
            // The last session is opened, and its last test is preselected when it has tests.
            if (patient != null && patient.Sessions.Count() != 0)
                session = patient.Sessions.Last();

            if (session != null && session.Tests.Any())
                MainOffice.Instance.SetPatientAndSessionAndTest(patient, session.EntityId,
                    session.Tests.Last().EntityId); //without a test the test panel remains grayed thus to change to a new session a test is preselected
            // A session without tests is still opened, with an empty test id, and the method
            // returns before the patient is set again.
            if (session != null && !session.Tests.Any())
            {
                MainOffice.Instance.SetPatientAndSessionAndTest(patient, session.EntityId, Guid.Empty);
                return;
            }

            // With no session, only the patient is set; a null patient clears it.
            MainOffice.Instance.Patient = patient;
        }
    }
}
