/*
 * Keeps an in-memory list of patients whose directories sit under the Log folder from the file
 * handler. Clients reloads that list from the directory names whenever ListChanged is set, which
 * is true at construction and after a removal. Adding and deleting act on disk at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    internal class PatientList : IPatientList
    {
        private readonly IFileHandler fileHandler;
        private readonly string path;
        private readonly List<IPatient> clients = new List<IPatient>();

        public PatientList(IFileHandler fileHandler)
        {
            this.fileHandler = fileHandler;
            path = fileHandler.GetFolderPath(DirectoryLocation.Log);
            ListChanged = true;
        }

        public void Load()
        {
            clients.Clear();
            // Clearing first means a reload drops patients whose directories no longer exist.
            clients.AddRange(ReadClients());
            ListChanged = false;
        }

        public void Save()
        { }

        public IPatient NewPatient(Guid guid, string firstName, string lastName, string address, string zip, DateTime birthDate,
                                     string phone, string id)
        {
            // Address, zip, birth date and phone are not passed on. ListChanged is left alone, so
            // the new patient stays in memory without a reload.
            var clt = new Patient(path, guid, firstName, lastName, id, fileHandler);
            clients.Add(clt);
            clt.Save();
            return clt;
        }

        public void RemovePatient(IPatient patient)
        {
            clients.Remove(patient);
            // Expects a Patient. Setting ListChanged makes the next Clients read rebuild the list
            // from disk.
            var clt = patient as Patient;
            clt.Delete();
            ListChanged = true;
        }

        public void Swap(int patient1Index, int patient2Index)
        {
            throw new NotSupportedException();
        }

        public IPatient this[int index]
        {
            // Reads the cached list without the ListChanged check, so it reflects the last load
            // and throws for an out-of-range index.
            get { return clients[index]; }
        }

        public bool ListChanged { get; set; }

        public void DeleteSessions()
        {
            foreach(IPatient p in clients)
            {
                var clt = (Patient)p;
                clt.Delete();
            }
            // ListChanged is not set, so the list stays empty until the next Load.
            clients.Clear();
        }

        public void SaveClients(IEnumerable<IPatient> clients)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<IPatient> Clients
        {
            get {
                if (ListChanged)
                {
                    Load();
                }
                return clients;
            }
        }

        private IEnumerable<IPatient> ReadClients()
        {
            var paths = fileHandler.GetDirectoryNames(path).ToList();

            foreach (var p in paths)
            {
                // Directory names with fewer than three underscore parts are skipped.
                var ids = Patient.GetIdsFromPath(path + p);
                if (ids == null)
                {
                    continue;
                }
                yield return new Patient(path + p, ids, fileHandler);
            }
        }
    }
}
