// Stand-in for FTD2XX_NET.dll, the managed wrapper of the FTDI USB serial driver (not served), with
// only the members that the project's code calls. It reaches no driver: the device list stays empty
// and no device opens.
namespace FTD2XX_NET
{
    public class FTDI
    {
        public bool IsOpen => false;

        /// <summary>Fills the list with the FTDI devices found: none here, so every entry stays null.</summary>
        public void GetDeviceList(FT_DEVICE_INFO_NODE[] deviceList)
        {
        }

        /// <summary>No device with any serial number is attached, so nothing opens.</summary>
        public void OpenBySerialNumber(string serialNumber)
        {
        }

        /// <summary>The COM port of the open device: empty, as none is open.</summary>
        public void GetCOMPort(out string comPortName)
        {
            comPortName = string.Empty;
        }

        public void Close()
        {
        }

        public class FT_DEVICE_INFO_NODE
        {
            public string SerialNumber { get; set; }
        }
    }
}
