/*
 * Serves IFileSystem through the hardware's IFileHandler, which is fetched once in the
 * constructor. The hardware itself is kept so that each file read can check the connection first.
 */
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;

namespace AUDCommonCE.FileSystem
{
    public class RemoteFileSystem : IFileSystem
    {
        private readonly IFileHandler m_FileHandler;
        private readonly IGeneralHardware m_Hardware;

        public RemoteFileSystem(IGeneralHardware hardware)
        {
            // Expected to be non-null, which FileSystemCreator ensures by building this class only
            // when the handler exists.
            m_FileHandler = hardware.GetInterface<IFileHandler>();
            m_Hardware = hardware;
        }

        public string RootPath
        {
            get { return m_FileHandler.GetFolderPath(DirectoryLocation.ApplicationFolderPath); }
        }

        public System.Collections.Generic.IEnumerable<string> GetDirectories(string path)
        {
            return m_FileHandler.GetDirectoryNames(path);
        }

        public byte[] GetFile(string path)
        {
            // Returns null while the hardware is disconnected, the same signal LocalFileSystem
            // gives on a failed read.
            return m_Hardware.Connected ? m_FileHandler.GetFile(path) : null;
        }

        public string BrowseForFile(string path)
        {
             // The path argument is not passed on, and without a remote file browser the result is
             // null.
             return m_FileHandler.UsesRemoteFileBrowser ? m_FileHandler.BrowseForFilename((string)null, null) : null;
        }
    }
}
