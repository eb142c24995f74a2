// Stand-in for CommonInterfaceDefs.dll (not served): the interfaces that the second-generation
// instruments offer the PC (session transfer, remote print, files, secure communication, install
// packages, diagnostics), only the types and members that the project's code uses. A connected
// instrument answers these interfaces.
using System;
using System.IO;
using System.Xml.Serialization;

namespace CommonInterfaceDefs.SpiritII
{
    /// <summary>Where a report printed on the instrument goes.</summary>
    public enum RemotePrintOption
    {
        RemotePrint = 0,
        CloudPrint = 1,
        Both = 2
    }

    /// <summary>
    /// Results of a session transfer that the PC asked for. 0 is success; 1 is left out, as
    /// SpiritDeviceSource.PcRequestTransfer returns it itself for a missing instrument.
    /// </summary>
    public enum XPcRequestSessionTransferErrors
    {
        XSessionTransferPcOk = 0,
        XSessionTransferPcServerHardwareError = 2,
        XSessionTransferPcAlreadyProcessing = 3,
        XSessionTransferPcBusy = 4,
        XSessionTransferPcInvalidSessionGuid = 5
    }

    /// <summary>Results of a session transfer that the instrument asked for.</summary>
    public enum XPcSessionTransferErrors
    {
        XSessionTransferPcOk = 0,
        XSessionTransferPcAlreadyProcessing = 3
    }

    public interface IIxtadorDataTransfer
    {
        string GetSessionTransferDirectory();

        int PcRequestSessionTransfer(ref string sessionGuid);

        int PcSessionTransferResponse(int response, string sessionGuid);

        void PcTransferComplete(string sessionGuid);

        event Action<string> DeviceRequestSessionTransfer;
    }

    public interface IIxtadorRemotePrint
    {
        string GetRemotePrintDirectory();

        void PcRemotePrintResponseStatus(int status);

        int PcRemotePrintResponse(int response, string guid);

        void PcRemotePrintComplete(string guid);

        event Action<int> DeviceRequestRemotePrintStatus;

        event Action<string, string, int> DeviceRequestRemotePrint;
    }

    public interface IIxtadorFileHandler
    {
        int GetFileSize(string path);

        /// <summary>The chunk of the file from start on; empty once the file is read.</summary>
        byte[] GetFile(string path, int start);
    }

    public interface IIxtadorSecureCommunication
    {
        bool IsSecureCommEnabled { get; set; }

        byte[] EncryptedMessageKey { get; }

        byte[] EncryptedMessageIV { get; }

        void InitSecureCommunications(byte[] modulus, byte[] exponent);

        byte[] TestRsaEncryption(string value);

        string TestAesEncryption(string value);

        void SecureCommEnabled(bool enabled);

        byte[] GetEncryptedFile(string path);

        event Action<bool> SecureCommStateChange;
    }

    public interface IIxtadorPackageTransfer
    {
        int PcPackageBufferSize { get; }

        void PcPackageSettingsResponse(int status, string settingsXml);

        void PcPackageDownloadResponse(string guid);

        /// <summary>Sends one block: 0 is done, 1 to 999 asks for the block again, 1000 and up aborts.</summary>
        int PcSendFileData(string fileName, byte[] buffer, int count, long totalLength, uint blockCrc, uint fileCrc);

        void PcPackageTransferComplete(string guid, int result);

        event Action DevicePackageSettingsRequest;

        event Action<string, string> DevicePackageDownloadRequest;
    }

    public interface IDeviceDiagnosticExports
    {
        /// <summary>The instrument's diagnostics, a serialized <see cref="DeviceDiagnosticsResponse"/>.</summary>
        string GetDeviceDiagnostics();
    }

    /// <summary>The folders and files that the instrument offers for a diagnostics export.</summary>
    public class DeviceDiagnosticsResponse
    {
        public DiagnosticExport[] DiagnosticExports { get; set; }

        /// <summary>Reads the XML that GetDeviceDiagnostics gives; false, and null, if it is not one.</summary>
        public static bool Deserialize(string xml, out DeviceDiagnosticsResponse response)
        {
            response = null;
            if (string.IsNullOrEmpty(xml))
            {
                return false;
            }

            try
            {
                using (var reader = new StringReader(xml))
                {
                    response = (DeviceDiagnosticsResponse)new XmlSerializer(typeof(DeviceDiagnosticsResponse)).Deserialize(reader);
                }

                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }

    public class DiagnosticExport
    {
        public string[] ExportDirectories { get; set; }

        public string[] ExportFiles { get; set; }
    }
}

namespace CommonInterfaceDefs.SpiritII.Old
{
    public enum PcSessionTransferResponses
    {
        SessionTransferPcOk = 0,
        SessionTransferPcBusy = 1
    }

    public enum PcRequestSessionTransferErrors
    {
        PcSessionTransferPcOk = 0
    }

    public enum PcRemotePrintResponses
    {
        RemotePrintPcOk = 0
    }
}
