/*
 * Picks the file system for a hardware object: a RemoteFileSystem when the hardware returns an
 * IFileHandler, otherwise a LocalFileSystem backed by the local disk.
 */
using ZALNERO.Common.GeneralHardware;

using AUDCommonCE.Enums;

namespace AUDCommonCE.FileSystem
{
    public static class FileSystemCreator
    {
        public static IFileSystem CreateFileSystem(IGeneralHardware hardware)
        {
            return !(hardware.GetInterface<ZALNERO.Common.GeneralHardware.Auxiliary.IFileHandler>() is ZALNERO.Common.GeneralHardware.Auxiliary.IFileHandler)
                ? (IFileSystem)new LocalFileSystem() : new RemoteFileSystem(hardware);
        }
    }
}
