// Stand-in for GeneralHardware.dll (not served): the patient and session store kept on an instrument,
// only the types and members that the project's code uses and implements (SpiritHardware's DeviceSync
// and its disconnected twin). XmlSession reads one session file through the instrument's file handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ZALNERO.Common.GeneralHardware.Auxiliary;

namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    public delegate void DataTransferDelegate();

    public interface IDeviceSync
    {
        IPatientList PatientList { get; }

        ICombinedProtocolList CombinedProtocolList { get; }

        void NotifyDataTransferEvent();

        event DataTransferDelegate DataTransferEvent;
    }

    public interface IPatientList
    {
        IEnumerable<IPatient> Clients { get; }

        bool ListChanged { get; set; }

        IPatient this[int index] { get; }

        void Load();

        void Save();

        IPatient NewPatient(Guid guid, string firstName, string lastName, string address, string zip, DateTime birthDate, string phone, string id);

        void RemovePatient(IPatient patient);

        void Swap(int patient1Index, int patient2Index);

        void DeleteSessions();

        void SaveClients(IEnumerable<IPatient> clients);
    }

    public interface IPatient
    {
        Guid UniqueId { get; }

        string FirstName { get; }

        string LastName { get; }

        DateTime BirthDate { get; }

        IEnumerable<IXmlSession> XmlSessions { get; }
    }

    public interface IXmlSession
    {
        XmlElement Session { get; }
    }

    public interface ICombinedSession
    {
    }

    public interface ICombinedProtocolList
    {
    }

    /// <summary>
    /// One session file of the instrument, read through its file handler; a file that is missing or
    /// holds no XML throws.
    /// </summary>
    public class XmlSession : IXmlSession
    {
        public XmlSession(string path, IFileHandler fileHandler)
        {
            var bytes = fileHandler.GetFile(path);
            if (bytes == null || bytes.Length == 0)
            {
                throw new FileNotFoundException("The session file is missing on the instrument.", path);
            }

            var document = new XmlDocument { XmlResolver = null };
            using (var stream = new MemoryStream(bytes))
            {
                document.Load(stream);
            }

            Session = document.DocumentElement;
        }

        public XmlElement Session { get; }
    }
}
