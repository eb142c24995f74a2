/*
 * Exposes a disk-backed patient list and a data-transfer event. The second constructor also relays
 * another IDeviceSync's event, so subscribers hear both NotifyDataTransferEvent calls and the
 * inner source's transfers.
 */
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    public class DeviceSync : IDeviceSync
    {
        private readonly PatientList patientList;

        public DeviceSync(ZALNERO.Common.GeneralHardware.Auxiliary.IFileHandler fileHandler)
        {
            patientList = new PatientList(fileHandler);
        }

        public DeviceSync(ZALNERO.Common.GeneralHardware.Auxiliary.IFileHandler fileHandler, IDeviceSync deviceSync)
        {
            patientList = new PatientList(fileHandler);
            // Each transfer the inner source reports is raised again through this instance's own
            // event.
            deviceSync.DataTransferEvent += DeviceSyncOnDataTransferEvent;
        }

        private void DeviceSyncOnDataTransferEvent()
        {
            // With no subscribers the delegate is null, and invoking it would throw.
            if (DataTransferEvent != null)
            {
                DataTransferEvent();
            }
        }

        public IPatientList PatientList { get { return patientList; } }
        /// <summary>
        /// No combined protocols are kept here, so callers always get null.
        /// </summary>
        public ICombinedProtocolList CombinedProtocolList { get { return null; } }
        public event DataTransferDelegate DataTransferEvent;
        public void NotifyDataTransferEvent()
        {
            if (DataTransferEvent != null)
            {
                DataTransferEvent();
            }
        }
    }
}
