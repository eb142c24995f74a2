/*
 * Defines kinds of data a device can read and a device contract exposing enabled state, firmware
 * version, serial number, description and its read type, with change notification.
 */
using System;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.ModelProperties;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// SingleSession and Batch are single bits, and Both is their combination, 3.
    /// </summary>
    [Flags]
    public enum ReadDataType
    {
        None = 0,
        SingleSession = 1,
        Batch = 2,
        Both = SingleSession | Batch,
        Sent,
        Stored,
        Monaural,
        All,
        Tympanometry,
        AllegroTymp,
        TestsInFile,
        Other
    }

    public interface IDevice : INotifyPropertyChanged
    {
        #region PROPERTIES

        bool IsEnabled { get; }
        System.Version FirmwareVersion { get; }

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        ShortText SerialNumber { get; }

        /// <summary>
        /// Gets the device description.
        /// </summary>
        ShortText Description { get; }


        ReadDataType ReadDataType { get; }

        #endregion
    }
}
