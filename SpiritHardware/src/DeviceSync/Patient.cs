/*
 * Represents one patient as a directory whose name joins first name, last name, id and GUID with
 * underscores. Instances come from a parsed directory name or from given fields, and Save or
 * Delete creates or removes that directory. Sessions are the .xml files inside it, read once on
 * first use. Patients sort by last name, first name, birth date, then GUID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    internal class Patient : IPatient, IComparable<IPatient>, IComparable
    {
        private readonly IFileHandler fileHandler;
        private readonly string path;
        private List<IXmlSession> xmlSessions;
        public Guid UniqueId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Address { get; set; }

        public string Zip { get; set; }

        public DateTime BirthDate { get; set; }

        public string Telephone { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// Any file in the directory counts, not only .xml files.
        /// </summary>
        public bool HasData => fileHandler.GetFileNames(path).Length != 0;

        public bool HasIdentification => false;

        public IList<ICombinedSession> CombinedSessions => new ICombinedSession[] { };

        public void RemoveCombinedSessions(IEnumerable<ICombinedSession> combinedSessions)
        { }

        public IEnumerable<IXmlSession> XmlSessions
        {
            // The first read scans the directory and caches the result, so later file changes are
            // not seen by this instance.
            get { return xmlSessions ?? (xmlSessions = ReadXmlSessions().ToList()); }
        }

        public bool ChangesSaved => true;

        private Patient(IFileHandler fileHandler)
        {
            this.fileHandler = fileHandler;
            Address = "";
            Zip = "";
            // Neither public constructor sets a birth date, so it stays DateTime.MinValue and
            // CompareTo's birth-date step ties between such patients.
            BirthDate = new DateTime();
            Telephone = "";
        }

        private IEnumerable<IXmlSession> ReadXmlSessions()
        {
            var files = fileHandler.GetFileNames(path, "*.xml");
            foreach (var file in files)
            {
                IXmlSession s;
                try
                {
                    s = new XmlSession(path + @"\" + file, fileHandler);
                }
                catch (Exception)
                {
                    // A file whose XmlSession constructor throws is skipped instead of ending the
                    // scan.
                    continue;
                }
                yield return s;
            }
        }

        public Patient(string path, string[] ids, IFileHandler fileHandler)
            : this(fileHandler)
        {
            this.path = path;
            FirstName = ids[0];
            LastName = ids[1];
            Id = ids[2];
            // Throws if the fourth part is not GUID text.
            UniqueId = new Guid(ids[3]);
        }

        public Patient(string rootpath, Guid guid, string firstName, string lastName, string id, IFileHandler fileHandler)
            :this(fileHandler)
        {
            // No separator is added after rootpath. Guid.Empty leaves a trailing underscore, as in
            // "Ann_Lee_42_", which GetIdsFromPath reads back as Guid.Empty.
            path = rootpath +
                      String.Format("{0}_{1}_{2}_{3}", firstName, lastName, id, (guid)==Guid.Empty?String.Empty:(guid).ToString());
            UniqueId = guid;
            FirstName = firstName;
            LastName = lastName;
            Id = id;
        }

        public void LoadInfo()
        { }

        public int CompareTo(IPatient other)
        {
            int result = LastName.CompareTo(other.LastName);
            if (result != 0)
                return result;
            result = FirstName.CompareTo(other.FirstName);
            if (result != 0)
                return result;
            result = BirthDate.CompareTo(other.BirthDate);
            if (result != 0)
                return result;
            result = UniqueId.CompareTo(other.UniqueId);

            return result;
        }

        public int CompareTo(object obj)
        {
            var pat = obj as IPatient;
            // Null or a non-IPatient yields -1, placing this patient before it.
            if (pat == null)
                return -1;
            return CompareTo(pat);
        }

        public static string[] GetIdsFromPath(String path)
        {
            // Trace: "Ann_Lee_42" gives three parts, the array grows to four with a null slot, and
            // that slot becomes Guid.Empty text; "Ann_Lee" gives null.
            string[] ids = Path.GetFileName(path).Split('_');
            if (ids.Length < 3)
                return null;
            if (ids.Length == 3)
                Array.Resize(ref ids, 4);
            if (ids[3] == null || ids[3] == "")
                ids[3] = (Guid.Empty).ToString();
            return ids;
        }


        internal void Save()
        {
            fileHandler.CreateDirectory(path);
        }

        internal void Delete()
        {
            fileHandler.DeleteDirectory(path);
        }
    }
}
