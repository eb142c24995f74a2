/*
 * Stands in for a device sync when nothing is connected. It serves as its own patient list, which
 * holds no patients, ignores writes and returns null for new patients and indexed reads. The
 * data-transfer event can still be raised through NotifyDataTransferEvent.
 */
using System.Collections.Generic;
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.Disconnected
{
    /// <summary>
    /// A disconnected implementation of IDeviceSync.
    /// </summary>
    internal class DisconnectedDeviceSync : IDeviceSync, IPatientList
    {
        public IPatientList PatientList => this;

        public ICombinedProtocolList CombinedProtocolList => null;

        public event DataTransferDelegate DataTransferEvent;

        public void NotifyDataTransferEvent()
        {
            if (DataTransferEvent != null)
            {
                DataTransferEvent();
            }
        }

        public void Load()
        {
            
        }

        public void Save()
        {
            
        }

        public IPatient NewPatient(System.Guid guid, string firstName, string lastName, string address, string zip,
            System.DateTime birthDate, string phone, string id)
        {
            return null;
        }

        public void RemovePatient(IPatient patient)
        {
            
        }

        public void Swap(int patient1Index, int patient2Index)
        {
            
        }

        public IPatient this[int index] => null;

        /// <summary>
        /// A plain stored flag that nothing here reads or sets.
        /// </summary>
        public bool ListChanged { get; set; }

        public void DeleteSessions()
        {
            
        }

        public void SaveClients(IEnumerable<IPatient> clients)
        {
            
        }

        public IEnumerable<IPatient> Clients
        {
            // The yield break gives an empty sequence rather than null, so callers can enumerate
            // it without a null check.
            get { yield break; }
        }
    }
}
