/*
 * Stores patients as separate XML files in a Repository folder, with a Directory.xml index that
 * maps each patient's identifier and entity id to its file. Every lookup goes through the index,
 * which is loaded into memory once and written back to disk after each add, update or removal of
 * an entry, before the patient file itself is written or deleted. Saving first checks that no
 * other entity uses the identifier, then adds or refreshes the index entry, serializes the
 * patient, checks it against the bundled schema and writes the file through the injected
 * reader/writer factory. Loading reads the file named by the index entry, checks it against the
 * schema version its root declares, and rebuilds the patient through the object factory. On both
 * paths a schema failure is only logged as a warning and does not stop the load or save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using SuiteDataConverter;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;
using EvnoVik;
using XmlSerializer = ValbeLia.IxtadorCore.Xml.XmlSerializer;

namespace ValbeLia.IxtadorSuiteCore.Repositories
{
    /// <summary>
    /// Each patient file is named by a fresh GUID when its index entry is created, so the file name
    /// stays the same for the life of that entry, even when the identifier or the demographics
    /// change.
    /// </summary>
    public class FileSystemPatientRepository : IPatientRepository<Patient>
    {
        /// <summary>
        /// repositoryPath is only the parent folder: patient files and Directory.xml live in its
        /// Repository subfolder, which is created here if missing so that later writes have
        /// somewhere to go. Only the index path is worked out here; the index itself is read lazily
        /// on the first lookup.
        /// </summary>
        public FileSystemPatientRepository(string repositoryPath, ITextReaderWriterFactory textReaderWriterFactory, IObjectFactory objectFactory)
        {
            // repositoryPath is checked but not stored; only the combined folder path below is
            // kept.
            ArgumentUtil.VerifyMandatoryArgument(repositoryPath, "repositoryPath");
            this.textReaderWriterFactory = ArgumentUtil.VerifyMandatoryArgument(textReaderWriterFactory, "textReaderWriterFactory");
            this.objectFactory = ArgumentUtil.VerifyMandatoryArgument(objectFactory, "objectFactory");

            this.repositoryDirectoryName = Path.Combine(repositoryPath, RepositoryDirectoryName);
            if (!Directory.Exists(repositoryDirectoryName))
            {
                Logger.Info("Filesystem patient directory '" + repositoryDirectoryName + "' does not exist; creating a new one.");
                Directory.CreateDirectory(repositoryDirectoryName);
            }

            this.repositoryDirectoryFullPath = Path.Combine(repositoryDirectoryName, DirectoryName);
        }



        #region Public Properties

        /// <summary>
        /// Rebuilt from the index on every get, so each access returns a new list, and changes made
        /// to that list do not reach the repository.
        /// </summary>
        public List<IPatientDemographics> PatientDemographics { get { return FetchAll(); } }

        public bool CanDeleteExecute { get { return true; } }
        public bool CanSaveNewPatient { get { return true; } }
        public bool CanMutatePatient { get { return true; } }
        public bool CanAddNewPatientSession { get { return true; } }
        public bool CanLockPatientSession { get { return true; } }
        public bool CanSetCurrentPatient { get { return true; } }
        public bool CanSearchPatients { get { return true; } }
        public bool CanSelectPatient { get { return true; } }

        #endregion

        /// <summary>
        /// Looks the patient up by its Identifier, not by its EntityId, through the string
        /// overload.
        /// </summary>
        public Patient Find(IPatientDemographics patient)
        {
            return Find(patient.Identifier);
        }

        /// <summary>
        /// Returns null instead of throwing when the id is null, has no index entry, or the file
        /// has no Patient root, and also when reading or deserializing fails; failures are logged
        /// with the file path.
        /// </summary>
        public Patient Find(string patientId)
        {
            if (patientId == null)
            {
                return null;
            }

            PatientDirectoryEntry entry = FindPatientDirectoryEntry(patientId);
            if (entry == null)
                return null;

            try
            {
                using (TextReader reader = textReaderWriterFactory.CreateTextReader(entry.FullPath, false))
                using (XmlReader xmlReader = XmlReader.Create(reader))
                {
                    // The whole file is parsed before validation, so malformed XML ends in the
                    // outer catch and the caller gets null.
                    XDocument doc = XDocument.Load(xmlReader);
                    XElement patientElement = doc.Element("Patient");

                    // Schema problems only produce a warning; a file that fails validation is
                    // still deserialized and returned.
                    try
                    {
                        ValidateSuitePatientXml(doc);
                    }
                    catch (Exception exception)
                    {
                        string errMessage = "[IXTADORSuite Patient Repository LOAD] XML Validation Error" + Environment.NewLine +
                                   exception.Message;
                        Logger.Warn(errMessage);

                    }

                    if (patientElement == null)
                        return null;

                    // The Patient is rebuilt from the Patient element through an XmlDeserializer,
                    // wrapped in an ObjectSource together with the injected object factory.
                    return new Patient(new ObjectSource(new XmlDeserializer(patientElement), objectFactory));
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
                Logger.Warn("Failed to load patient id '" + patientId + "' from '" + entry.FullPath + "'");
                return null;
            }
        }

        private static void AddShelbyAudSessionsToPatient(XElement patientElement, IPatient patient)
        {
            List<Session> patientSessions = patient?.Sessions?.ToList();
            if (patient?.Sessions == null || patientSessions?.Count == 0) return;

            var converter = new SuiteXmlConverter();
            var allElementsInSpiritSessionsElement = new List<XElement>();

            foreach (XElement element in patientElement.Elements())
            {
                if (Equals(element.Name.ToString(), SessionsElementName))
                {
                    foreach (var ele in element.Elements().ToList())
                    {
                        if (Equals(ele.Name.ToString(), SuiteSessionElementName))
                        {
                            allElementsInSpiritSessionsElement.Add(ele);
                        }
                    }
                }
            }

            if (allElementsInSpiritSessionsElement.Count == 0) return;


            foreach (var patientSession in patient.Sessions)
            {
                foreach (var audSessionElt in  allElementsInSpiritSessionsElement)
                {
                    var entityId = audSessionElt?.Attribute(EntityIdElementName)?.Value;
                    var audSessionValue = audSessionElt?.Element(SpiritIIAudDataElementName)
                        ?.Attribute(AudSessionValueAttributeName)?.Value;

                    if (Equals(patientSession.EntityId.ToString(), entityId))
                    {
                        if (!string.IsNullOrEmpty(audSessionValue) && !string.IsNullOrWhiteSpace(audSessionValue))
                            break;

                        AudSession convertedAudSession = converter.ConvertSuiteSession(audSessionElt);
                        if (patientSession.SpiritIIAudData == null)
                            patientSession.SpiritIIAudData = new SpiritIIAudData();
                        patientSession.SpiritIIAudData.DeviceAudSession = convertedAudSession;
                        patientSession.SpiritIIAudData.AudSessionValue =
                            convertedAudSession?.Serialize(Encoding.UTF8) ?? string.Empty;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the schema by the root's SuitePatientSchemaVersion attribute. Files without the
        /// attribute are checked against the IXTADORSuitePatient_10 resource; files with any value
        /// at all are checked against IXTADORSuitePatient_11. A document without a Patient root is
        /// logged as an error and checked against the _10 schema.
        /// </summary>
        private void ValidateSuitePatientXml(XDocument xDocument)
        {
            XmlSchema schema;
            var schemaSet = new XmlSchemaSet();
            if (xDocument?.Element("Patient") != null)
            {
                if (xDocument.Element("Patient")?.Attribute("SuitePatientSchemaVersion")?.Value == null)
                {
                    schema = XmlSchema.Read(new StringReader(Properties.Resources.IXTADORSuitePatient_10),
                        ValidationCallBack);
                    schemaSet.Add(schema);
                }
                else
                {
                    schema = XmlSchema.Read(new StringReader(Properties.Resources.IXTADORSuitePatient_11),
                        ValidationCallBack);
                    schemaSet.Add(schema);
                }
            }
            else
            {
                Logger.Error("Error with Patient file: No patient object in the patient file");
                schema = XmlSchema.Read(new StringReader(Properties.Resources.IXTADORSuitePatient_10),
                    ValidationCallBack);
                schemaSet.Add(schema);
            }

            // Validate calls OnValidationErrors for each error or warning, and that handler
            // throws, so validation stops at the first problem and the caller receives it as an
            // exception.
            xDocument?.Validate(schemaSet, OnValidationErrors);
        }

        /// <summary>
        /// Save always checks against the _11 schema, whatever version the patient file was loaded
        /// with.
        /// </summary>
        private void ValidateSuitePatientXmlOnSave(XDocument xDocument)
        {
            XmlSchema schema;
            var schemaSet = new XmlSchemaSet();

            schema = XmlSchema.Read(new StringReader(Properties.Resources.IXTADORSuitePatient_11),
                ValidationCallBack);
            schemaSet.Add(schema);

            xDocument?.Validate(schemaSet, OnValidationErrors);
        }

        /// <summary>
        /// Turns every validation event, warnings included, into an exception carrying the event's
        /// exception text plus a line break, so the first event ends validation.
        /// </summary>
        private void OnValidationErrors(object sender, ValidationEventArgs validationEventArgs)
        {
            throw new Exception($"{validationEventArgs.Exception}{Environment.NewLine}");
        }

        /// <summary>
        /// Passed to XmlSchema.Read. Because a handler is supplied, problems in the embedded schema
        /// text are reported here instead of being thrown, and this handler ignores them.
        /// </summary>
        private void ValidationCallBack(object sender, ValidationEventArgs validationEventArgs)
        {

        }

        /// <summary>
        /// Returns true for null without doing anything. Returns false when the serialized patient
        /// lacks child elements, an Identifier or an EntityId, and true once the file is written. A
        /// missing or already-used identifier, or a serialization or write failure, throws
        /// FrameworkException. userChanged decides whether a changed identifier on a known entity
        /// edits that entry or starts a new patient.
        /// </summary>
        public bool Save(Patient patient, bool userChanged = false)
        {
            if (patient == null)
                return true;

            // Runs before any index change, so a rejected identifier leaves Directory.xml
            // untouched.
            VerifyUniquePatientId(patient);

            // Looked up by EntityId, so the entry is found even when the identifier has been
            // edited since the last save.
            PatientDirectoryEntry entry = FindPatientDirectoryEntry(patient);
            if (entry == null)
            {
                entry = AddPatientToDirectory(patient);
            }
            else if (!patient.Identifier.Equals(entry.Identifier) && !userChanged)
            {
                // It's a completely new patient
                patient.ResetEntityId();
                // Example: a patient saved as A and then given identifier B with userChanged false
                // gets a fresh EntityId and a second entry with its own file, while the entry and
                // file for A stay as they were. With userChanged true, the same entry is updated
                // and its file is written again.
                entry = AddPatientToDirectory(patient);
            }
            else
            {
                // Refreshes the entry's demographics from the patient and replaces its index
                // element, keeping the same file path.
                entry.UpdateDemographics(patient);
                UpdateDirectoryEntry(entry);
            }

            try
            {
                // The patient file is opened only after the record has been checked.
                {
                    // The root element is named Patient to match what Find looks for when loading.
                    var xmlSerializer = new XmlSerializer("Patient");
                    patient.Serialize(xmlSerializer);

                    try
                    {
                        #region Save: Validate Patient object 
                        bool hasElements = xmlSerializer.XElement.HasElements;
                        bool isEmpty = xmlSerializer.XElement.IsEmpty;
                        string patientIdentifier = xmlSerializer.XElement.Attribute("Identifier")?.Value;
                        string entityId = xmlSerializer.XElement.Attribute(EntityIdElementName)?.Value;

                        // Returns before any file is opened; the index entry added or updated
                        // above stays in place when this returns false.
                        if (!hasElements || isEmpty || string.IsNullOrEmpty(patientIdentifier) || string.IsNullOrEmpty(entityId))
                        {
                            return false;
                        }
                        var patientXml = new XDocument(xmlSerializer.XElement);
                        // Validation runs on a new document wrapping the serialized element; a
                        // schema failure is only logged below, and the file is written anyway.
                        ValidateSuitePatientXmlOnSave(patientXml);

                        #endregion
                    }
                    catch (Exception exception)
                    {
                        string errMessage = "[IXTADORSuite Patient Repository SAVE] XML Validation Error" + Environment.NewLine +
                                            exception.Message;
                        Logger.Warn(errMessage);
                    }

                    // The serialized XML goes to the file named by the index entry, a path that
                    // stays the same across saves of the same entity.
                    using (TextWriter writer = textReaderWriterFactory.CreateTextWriter(entry.FullPath, false))
                    {
                        xmlSerializer.Save(writer);
                    }
                    Logger.Info(string.Format("Patient saved ({0})", patient.EntityId));
                    
                }
            }
            catch (Exception exception)
            {
                Logger.Warn(string.Format("Failed to save patient with identifier '{0}' into file '{1}' because {2}.",
                                     patient.Identifier, entry.FullPath, exception.Message));
                // Any serialization or write failure is logged with its message and rethrown as a
                // FrameworkException naming the identifier; the original exception is not passed
                // along.
                throw new FrameworkException(Properties.Resources.FailedToSavePatient, patient.Identifier);
            }

            return true;
        }

        /// <summary>
        /// Only checks the index by EntityId; it does not check whether the patient file exists.
        /// </summary>
        public bool IsSaved(Patient patient)
        {
            if (patient == null)
                return false;

            PatientDirectoryEntry entry = FindPatientDirectoryEntry(patient);
            return entry != null;
        }

        public bool IsChangedByAnother(Patient patientToTest)
        {
            // no network file system:  this is not a tenable operation (not yet anyway)
            return false;
        }

        /// <summary>
        /// Finds the entry by EntityId and throws FrameworkException when there is none. The index
        /// entry is removed and written out before the file is deleted, so a failed delete is only
        /// logged and leaves a file that no entry points to.
        /// </summary>
        public void Delete(IPatientDemographics patientDemographics)
        {
            if (patientDemographics == null)
                return;

            PatientDirectoryEntry entry = FindPatientDirectoryEntry(patientDemographics.EntityId);

            if (entry == null)
            {
                Logger.Warn(string.Format("Failed to find directory entry for patient with identifier '{0}'", patientDemographics.Identifier));
                throw new FrameworkException(Properties.Resources.FailedToDeletePatient, patientDemographics.Identifier);
            }

            DeleteDiretoryEntry(entry);

            try
            {
                // File.Delete does not throw when the file is already gone, so only I/O or
                // permission errors reach the catch.
                File.Delete(entry.FullPath);
                Logger.Info(string.Format("Patient deleted ({0})", patientDemographics.EntityId));
            }
            catch (Exception exception)
            {
                Logger.Warn(exception, "Failed to delete patient information file '" + entry.FullPath + "'");
            }
        }

        #region Private Methods

        /// <summary>
        /// Throws when the identifier is null or blank after trimming, or when another entity
        /// already uses it in the index. Example: entity E1 is saved as A. Saving entity E2 with
        /// identifier A then throws PatientIdentifierMustBeUnique, while saving E1 again as A
        /// passes.
        /// </summary>
        private void VerifyUniquePatientId(Patient patient)
        {
            if (patient == null)
                return;

            if (patient.Identifier == null || string.IsNullOrEmpty(patient.Identifier.ToString().Trim()))
            {
                throw new FrameworkException(Properties.Resources.MissingPatientIdPhrase);
            }

            PatientDirectoryEntry entry = FindPatientDirectoryEntry(patient.Identifier);

            if (entry == null || entry.EntityId == patient.EntityId)
                return;

            throw new FrameworkException(Properties.Resources.PatientIdentifierMustBeUnique, entry.Identifier);
        }

        /// <summary>
        /// Every child of the PatientRepository root becomes one PatientDemographics, kept in index
        /// order.
        /// </summary>
        private List<IPatientDemographics> FetchAll()
        {
            return GetRepositoryDirectory().Elements(ElementName).Elements().
                Select(element => PatientDemographicsXml.Convert<PatientDemographics>(element)).Cast<IPatientDemographics>().ToList();
        }

        /// <summary>
        /// Builds an index holding just an empty PatientRepository root; nothing is written to disk
        /// here.
        /// </summary>
        private XDocument CreateRepositoryDirectory()
        {
            var doc = new XDocument();
            doc.Add(new XElement(ElementName));
            return doc;
        }

        /// <summary>
        /// Does nothing until the index has been loaded or created and cached; otherwise the whole
        /// cached document is written to Directory.xml.
        /// </summary>
        private void WriteRepositoryDirectory()
        {
            if (repositoryDirectory == null)
                return;

            using (TextWriter writer = textReaderWriterFactory.CreateTextWriter(repositoryDirectoryFullPath, false))
            {
                repositoryDirectory.Save(writer);
            }
        }

        /// <summary>
        /// The index is loaded once and then cached for the life of this repository. Changes made
        /// to Directory.xml from outside are not seen after that. A missing file gives an empty
        /// PatientRepository document, which stays in memory until the next write. An unreadable
        /// file gives an empty document that is not kept, so Directory.xml is read again later.
        /// </summary>
        private XDocument GetRepositoryDirectory()
        {
            if (repositoryDirectory == null)
            {
                try
                {
                    if (File.Exists(repositoryDirectoryFullPath))
                    {
                        using (TextReader reader = textReaderWriterFactory.CreateTextReader(repositoryDirectoryFullPath, false))
                        {
                            repositoryDirectory = XDocument.Load(reader);
                        }
                    }
                }
                catch (Exception)
                {
                    Logger.Warn("Failed to open filesystem patient repository '" + repositoryDirectoryFullPath + "'; creating a new one.");
                    return CreateRepositoryDirectory();
                }
            }

            
            return repositoryDirectory = repositoryDirectory ?? CreateRepositoryDirectory();
        }

        /// <summary>
        /// Matches the identifier attribute exactly, case included; when several entries share an
        /// identifier, the first in document order wins.
        /// </summary>
        private PatientDirectoryEntry FindPatientDirectoryEntry(string patientId)
        {
            if (patientId == null)
                return null;

            return GetRepositoryDirectory().Elements(ElementName).Elements().Where(element => (string)element.Attribute(PatientDemographicsXml.ID_MONIKER) == patientId).Select(element => PatientDirectoryEntry.Convert(repositoryDirectoryName, element)).FirstOrDefault();
        }

        /// <summary>
        /// Compares the attribute text with Guid.ToString(), which gives the lowercase hyphenated
        /// form; an id stored in any other form would not match.
        /// </summary>
        private PatientDirectoryEntry FindPatientDirectoryEntry(Guid patientEntityId)
        {
            string entityIdString = patientEntityId.ToString();
            return GetRepositoryDirectory().Elements(ElementName).Elements().Where(element => (string)element.Attribute(PatientDemographicsXml.ENTITY_ID_MONIKER) == entityIdString).Select(element => PatientDirectoryEntry.Convert(repositoryDirectoryName, element)).FirstOrDefault();
        }

        private PatientDirectoryEntry FindPatientDirectoryEntry(Patient patient)
        {
            return patient == null ? null : FindPatientDirectoryEntry(patient.EntityId);
        }

        /// <summary>
        /// Returns the existing entry when the EntityId is already indexed, so repeated calls add
        /// no duplicates. Otherwise a new entry with a fresh file name is appended and the index is
        /// written at once.
        /// </summary>
        private PatientDirectoryEntry AddPatientToDirectory(Patient patient)
        {
            if (patient == null)
                return null;

            PatientDirectoryEntry entry = FindPatientDirectoryEntry(patient);
            if (entry != null)
                return entry;

            entry = new PatientDirectoryEntry(repositoryDirectoryName, patient);
            // Elements().First() is the document's root, the PatientRepository element that every
            // index has.
            GetRepositoryDirectory().Elements().First().Add(entry.Convert());

            WriteRepositoryDirectory();

            return entry;
        }

        /// <summary>
        /// Removes the first element with the entry's EntityId and appends the new one, so an
        /// updated patient moves to the end of the index. First() throws InvalidOperationException
        /// when nothing matches; Save only calls this with an entry it has just found.
        /// </summary>
        private void UpdateDirectoryEntry(PatientDirectoryEntry directoryEntry)
        {
            if (directoryEntry == null)
                return;

            string targetEntityId = directoryEntry.EntityId.ToString();

            XDocument document = GetRepositoryDirectory();
            document.Elements(ElementName).Elements().Where(x => (string)x.Attribute(PatientDemographicsXml.ENTITY_ID_MONIKER) == targetEntityId).First().Remove();
            document.Elements(ElementName).First().Add(directoryEntry.Convert());

            WriteRepositoryDirectory();
        }

        /// <summary>
        /// Uses the same EntityId matching as the update and throws InvalidOperationException when
        /// no element matches; the index is written straight after the removal.
        /// </summary>
        private void DeleteDiretoryEntry(PatientDirectoryEntry directoryEntry)
        {
            if (directoryEntry == null)
                return;

            string targetEntityId = directoryEntry.EntityId.ToString();

            GetRepositoryDirectory().Elements(ElementName).Elements().Where(x => (string)x.Attribute(PatientDemographicsXml.ENTITY_ID_MONIKER) == targetEntityId).First().Remove();

            WriteRepositoryDirectory();
        }

        #endregion

        #region PatientDirectoryEntry class

        /// <summary>
        /// Holds the demographics of one index element plus the full path of the patient file it
        /// names. Only the file name is stored in the index; the folder is added back when the
        /// entry is read.
        /// </summary>
        private class PatientDirectoryEntry : PatientDemographics
        {
            public PatientDirectoryEntry(string repositoryPath, Patient patient)
                : this(repositoryPath, CreateUniqueFileName(), patient)
            {
            }

            /// <summary>
            /// The patient's demographics are copied through the base constructor.
            /// </summary>
            public PatientDirectoryEntry(string repositoryPath, string fileName, Patient patient)
                : base(patient)
            {
                this.fullPath = Path.Combine(repositoryPath, fileName);
            }

            /// <summary>
            /// Used when reading from the index; the demographics are filled in afterwards by
            /// PatientDemographicsXml.Convert.
            /// </summary>
            public PatientDirectoryEntry(string repositoryPath, string fileName)
            {
                this.fullPath = Path.Combine(repositoryPath, fileName);
            }

            public string FullPath { get { return fullPath; } }

            /// <summary>
            /// Writes the demographics as attributes of a Patient element and adds RepositoryId
            /// holding just the file name, without the folder.
            /// </summary>
            public XElement Convert()
            {
                var element = PatientDemographicsXml.Convert(
                    new XElement(ElementMoniker), this);
                
                element.SetAttributeValue(RepositoryIdMoniker, Path.GetFileName(fullPath));

                return element;
            }

            /// <summary>
            /// Reverses Convert: RepositoryId gives the file name, which is joined to
            /// repositoryPath. A missing RepositoryId makes id null, and Path.Combine throws
            /// ArgumentNullException for a null part.
            /// </summary>
            public static PatientDirectoryEntry Convert(string repositoryPath, XElement element)
            {
                var id = element?.Attribute(RepositoryIdMoniker)?.Value;
                return PatientDemographicsXml.Convert(new PatientDirectoryEntry(repositoryPath, id), element);
            }

            /// <summary>
            /// Uses upper-case GUID text plus .xml, so each new entry gets its own file name
            /// without checking the folder.
            /// </summary>
            private static string CreateUniqueFileName()
            {
                return Guid.NewGuid().ToString().ToUpper() + ".xml";
            }
            private const string ElementMoniker = "Patient";
            private const string RepositoryIdMoniker = "RepositoryId";

            private readonly string fullPath;
       }
        #endregion

        #region Private fields

        private readonly IObjectFactory objectFactory;
        /// <summary>
        /// Full path of Directory.xml inside the Repository folder.
        /// </summary>
        private readonly string repositoryDirectoryFullPath;
        /// <summary>
        /// The Repository folder, which holds Directory.xml and every patient file.
        /// </summary>
        private readonly string repositoryDirectoryName;
        private readonly ITextReaderWriterFactory textReaderWriterFactory;
        /// <summary>
        /// Cached index document; null until the first read, then kept for the life of the
        /// repository.
        /// </summary>
        private XDocument repositoryDirectory;

        #endregion
        
        #region Private Constants

        private const string DirectoryName = "Directory.xml";
        private const string RepositoryDirectoryName = "Repository";
        private const string ElementName = "PatientRepository";// This is for the Directory.xml document element. It is not the patient document element name

        private const string SessionsElementName = "Sessions";
        private const string SuiteSessionElementName = "SuiteSession";
        private const string EntityIdElementName = "EntityId";
        private const string SpiritIIAudDataElementName = "SpiritIIAudData";


        private const string AudSessionValueAttributeName = "AudSessionValue";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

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
