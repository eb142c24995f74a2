// Stand-in for ValbeLia.BluetoothCommunication.dll, the library through which the suite finds
// Bluetooth devices and talks to the AMTAS Flex audiometer (wirelessly, or through the AMTAS
// program installed on this computer). There is no Bluetooth host here: no device is found, the
// AMTAS program is not installed, and a wireless transfer cannot reach its device.
namespace ValbeLia.BluetoothCommunication
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    /// <summary>
    /// A Bluetooth device found by a scan.
    /// </summary>
    public class BluetoothDevice
    {
        public BluetoothDevice(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Address { get; }

        public DateTime LastUsed { get; }

        public string Name { get; }
    }

    public static class BluetoothCommunicationUtil
    {
        /// <summary>
        /// The AMTAS program is not installed on this computer.
        /// </summary>
        public static bool IsIxtadorAmtasInstalledLocally => false;

        /// <summary>
        /// The folder where a local AMTAS program leaves its data: none without the program.
        /// </summary>
        public static string AmtasDataLocation => string.Empty;

        /// <summary>
        /// Scans for Bluetooth devices; there is no Bluetooth host, so none is found.
        /// </summary>
        public static Task<List<BluetoothDevice>> GetDevices()
        {
            return Task.FromResult(new List<BluetoothDevice>());
        }
    }

    /// <summary>
    /// The messages a Flex transfer reports through <see cref="WirelessAmtasFlex.MessageReceived"/>.
    /// </summary>
    public static class Message
    {
        public const string NoDataFound = "NoDataFound";
        public const string DataTransferDone = "DataTransferDone";
        public const string CommunicationError = "CommunicationError";
    }

    /// <summary>
    /// The AMTAS Flex reached through the AMTAS program on this computer.
    /// </summary>
    public class AmtasFlex
    {
        /// <summary>
        /// Asks the local AMTAS program for its tests; without the program there is nothing to ask.
        /// </summary>
        public void RequestTests()
        {
        }
    }

    /// <summary>
    /// The AMTAS Flex reached over Bluetooth. No device can be reached here.
    /// </summary>
    public class WirelessAmtasFlex
    {
        public event Action<string> MessageReceived;

        public string TransferredZipFilePath { get; private set; }

        public int TransferredSessions { get; private set; }

        public Task<bool> RequestDataTransfer(BluetoothDevice device)
        {
            throw new SocketException((int)SocketError.AddressNotAvailable);
        }

        public Task<bool> RequestMarkDataForDeletion()
        {
            throw new SocketException((int)SocketError.AddressNotAvailable);
        }

        public void CloseConnection()
        {
            TransferredZipFilePath = null;
            TransferredSessions = 0;
        }
    }
}
