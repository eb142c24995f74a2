// Stand-in for GeneralHardware.dll (not served): the auxiliary functions of an instrument (its file
// system, control mode, clock and keyboard), only the types and members that the project's code
// uses. A connected instrument answers these interfaces.
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    /// <summary>Folders of the instrument's file system; IFileHandler.GetFolderPath gives their paths.</summary>
    public enum DirectoryLocation
    {
        ApplicationFolderPath,
        System,
        Log,
        Managed,
        UserDir,
        CalDir
    }

    public enum PcControlMode
    {
        PcControlled,
        UserControlled,
        Disabled,
        PcLevelControlled,
        Both,
        Normal,
        Override,
        Faberman
    }

    /// <summary>A key of the instrument's keyboard, by its key code.</summary>
    public enum Key
    {
    }

    public interface IFileHandler
    {
        bool UsesRemoteFileBrowser { get; }

        string GetFolderPath(DirectoryLocation location);

        IEnumerable<string> GetDirectoryNames(string path);

        string[] GetFileNames(string path);

        string[] GetFileNames(string path, string searchPattern);

        byte[] GetFile(string path);

        void SetFile(string path, byte[] data);

        void CreateDirectory(string path);

        void DeleteDirectory(string path);

        string BrowseForFilename(string path, string filter);
    }

    public interface IPcControlMode
    {
        PcControlMode PcControlMode { get; set; }
    }

    public interface IRealTimeClock
    {
        DateTime DateTime { get; set; }
    }

    public interface IImageFilesTransfer
    {
        bool CanTransferPrintLogo { get; }

        IFileHandler FileHandler { get; set; }

        void TransferPrintLogo(Stream imageStream);

        bool CanTransferSymbols { get; }

        void TransferSymbols(Stream symbolStream);
    }

    public interface IAudiometerKeyboard
    {
        event Action<Key> KeyDown;

        event Action<Key> KeyUp;
    }
}
