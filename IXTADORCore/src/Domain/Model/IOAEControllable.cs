using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// Device control for OAE devices: patient transfer, clearing and firmware query.
    /// </summary>
    public interface IOAEControllable : IControllable
    {
        #region METHODS

        /// <summary>
        /// Copies a set of patient names to the device, ex. SHERLOCK / Eli Files II.
        /// </summary>
        /// <param name="patients">List of patients to transfer to the device.</param>
        void TransferPatients(List<IDisplayName> patients);

        /// <summary>
        /// Clears all data from the device, ex. SHERLOCK / Eli Files II / Audiostar.
        /// </summary>
        void ClearDevice();

        /// <summary>
        /// Gets all firmware versions for all present versions of the device.
        /// </summary>
        void GetFirmwareVersions();

        #endregion
    }
}
