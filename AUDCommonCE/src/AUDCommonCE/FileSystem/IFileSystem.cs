/*
 * File access shared by LocalFileSystem and RemoteFileSystem; FileSystemCreator chooses between
 * them.
 */
using System.Collections.Generic;

namespace AUDCommonCE.FileSystem
{
    public interface IFileSystem
    {
        string RootPath { get; }

        System.Collections.Generic.IEnumerable<string> GetDirectories(string path);

        byte[] GetFile(string path);

        string BrowseForFile(string path);
    }
}
