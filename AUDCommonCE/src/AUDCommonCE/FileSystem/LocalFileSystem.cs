/*
 * Serves IFileSystem from the local disk. The root is the application's base directory,
 * directories and files come from System.IO, and file browsing is not offered, so BrowseForFile
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALNERO.Common.GeneralHardware.Auxiliary;

namespace AUDCommonCE.FileSystem
{
    public class LocalFileSystem : IFileSystem
    {
        public string RootPath
        {
            get
            {                
                string c = Path.DirectorySeparatorChar.ToString(); //example: a backslash (\) on Microsoft Windows-based operating systems
                // Appends a separator and then collapses a doubled one, so a base directory that
                // already ends in a separator still ends in exactly one.
                return string.Concat(AppDomain.CurrentDomain.BaseDirectory, c).Replace(string.Concat(c,c),c);
            }
        }

        public IEnumerable<string> GetDirectories(string path)
        {
            // Unlike GetFile, failures such as a missing directory throw here instead of returning
            // null.
            return Directory.GetDirectories(path);
        }

        public byte[] GetFile(string path)
        {
            byte[] result;
            
            // Any failure, such as a missing or locked file, yields null instead of an exception,
            // so callers must check for null.
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    result = new byte[fs.Length];
                    fs.Read(result, 0, (int)fs.Length);
                }
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

        public string BrowseForFile(string path)
        {
            return null;
        }
    }
}
