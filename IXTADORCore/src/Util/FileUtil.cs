/*
 * Keeps a per-application folder under the system temp path and builds temp paths in it. It also
 * offers helpers that wait for a file to appear or be released, and one that clears the read-only
 * flag. The folder path is computed on first use and cached in a static field. On that first use,
 * leftovers in the folder are deleted before it is recreated; if creating it fails, the system
 * temp path is used instead. The name helpers only return paths and do not create the files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NLog;

namespace ValbeLia.IxtadorCore.Util
{
  public class FileUtil
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// For a process started as "Tool.exe", this gives "Tool".
    /// </summary>
    private static readonly string TempDirectoryName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
    private static string tempDirectoryPath = null;

    public static string GetTempDirectoryPath()
    {
      if (tempDirectoryPath == null)
      {
        tempDirectoryPath = Path.Combine(Path.GetTempPath(), TempDirectoryName);
        // Must come after the path is assigned, because CleanupTemporaryFiles returns at once
        // while the path is null.
        CleanupTemporaryFiles();

        try
        {
          Directory.CreateDirectory(tempDirectoryPath);
        }
        catch (Exception ex)
        {
          tempDirectoryPath = Path.GetTempPath();
          Logger.Info("Failed to create temporary directory (defaulting to system temporary directory '" + tempDirectoryPath + "'), exception message = '" + ex.Message + "'.");
        }
      }

      return tempDirectoryPath;
    }

    public static void CleanupTemporaryFiles()
    {
      // After a fallback the cached path equals the system temp path, so that shared folder is
      // never deleted.
      if (tempDirectoryPath == null || tempDirectoryPath == Path.GetTempPath())
        return;

      var path = tempDirectoryPath;

      try
      {
        if (Directory.Exists(path))
        {
          foreach (var file in Directory.GetFiles(path))
          {
            // A read-only file would make the recursive Delete fail, so the flag is cleared first;
            // only files directly in the folder are handled. Any failure is only logged.
            File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
          }

          Thread.Sleep(150); // ms
          Directory.Delete(path, true);
        }
      }
      catch (Exception ex)
      {
        Logger.Warn(string.Format("Failed to delete temporary directory {0} \nException message = {1}.", path, ex));
      }
    }

    public static string CreateUniqueFileName(string extension)
    {
      // The "N" format gives 32 hex digits with no hyphens.
      var path = Path.Combine(GetTempDirectoryPath(), Guid.NewGuid().ToString("N"));

      // ChangeExtension accepts "pdf" or ".pdf"; both produce a name ending in ".pdf".
      if (!string.IsNullOrEmpty(extension))
        path = Path.ChangeExtension(path, extension);


      return path;
    }

    public static string CreateUniqueFileName()
    {
      // Goes through the null-name path, so this returns a GUID name with no extension.
      return CreateNamedUniqueFileName(null);
    }


    public static string CreateNamedUniqueFileName(string fileName, string extension)
    {
      if (string.IsNullOrEmpty(fileName))
        return CreateUniqueFileName(extension);

      var guid = Guid.NewGuid().ToString("N");
      var dirPath = Path.Combine(GetTempDirectoryPath(), guid);
      // Each named file gets its own new GUID subfolder, so callers may reuse a name without
      // collisions. For example, "report.txt" with "pdf" gives "<temp>\<guid>\report.pdf".
      Directory.CreateDirectory(dirPath);
      string path = Path.Combine(dirPath, fileName);
      if (!string.IsNullOrEmpty(extension))
        path = Path.ChangeExtension(path, extension);


      return path;
    }

    public static string CreateNamedUniqueFileName(string fileName)
    {
      return CreateNamedUniqueFileName(fileName, null);
    }

    /// <summary>
    /// A missing file counts as unlocked. Any IOException on opening for read, such as a sharing
    /// violation, counts as locked; other exceptions propagate.
    /// </summary>
    public static bool IsFileLocked(string filePath)
    {
      if (!File.Exists(filePath))
      {
        return false;
      }

      FileStream fileStream = null;

      try
      {
        fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read);
        return false;
      }
      catch (IOException)
      {
        return true;
      }
      finally
      {
        if (fileStream != null)
          fileStream.Close();
        // This pause runs on every call, including the early results, so each check takes at least
        // 250 ms.
        Thread.Sleep(250);
      }
    }

    public static bool WaitForFileAvailable(string filePath, int waitTime, bool outputDebugToConsole = false)
    {
      var sw = new Stopwatch();
      sw.Start();
      if (outputDebugToConsole) { Debug.WriteLine(String.Format("WaitForFileAvailable: {0}", filePath)); };
      // Each pass costs at least 300 ms (250 in IsFileLocked plus 50 here), so the wait can pass
      // waitTime. A missing file ends the loop at once.
      while (IsFileLocked(filePath) && sw.ElapsedMilliseconds < waitTime)
      {
        if (outputDebugToConsole) { Debug.WriteLine(String.Format("WaitForFileAvailable ms: {0}", sw.ElapsedMilliseconds)); };
        System.Threading.Thread.Sleep(50);
      }
      sw.Stop();      
      if (outputDebugToConsole) { Debug.WriteLine(String.Format("Total ms: {0}", sw.ElapsedMilliseconds)); };
      // Only elapsed time decides the result. With waitTime 1000, a file found free by a check
      // that ends at 1100 ms still gives false.
      return sw.ElapsedMilliseconds <= waitTime;
    }

    public static bool WaitForFileExists(string filePath, int waitTime, bool outputDebugToConsole = false)
    {
      var sw = new Stopwatch();
      sw.Start();
      if (outputDebugToConsole) { Debug.WriteLine(String.Format("WaitForFileExists: {0}", filePath)); }
      // Polls every 50 ms. The result follows the same elapsed-time rule as WaitForFileAvailable.
      while ((!File.Exists(filePath)) && sw.ElapsedMilliseconds < waitTime)
      {
        if (outputDebugToConsole) { Debug.WriteLine(String.Format("WaitForFileExists ms: {0}", sw.ElapsedMilliseconds)); }
        System.Threading.Thread.Sleep(50);
      }
      sw.Stop();
      if (outputDebugToConsole) { Debug.WriteLine(String.Format("Total ms: {0}", sw.ElapsedMilliseconds)); };
      return sw.ElapsedMilliseconds <= waitTime;
    }

    public static bool ClearReadOnly(string filePath)
    {
      if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
      {
        Logger.Warn("File not found [" + filePath + "]");
        return false;
      }

      // If attribute not set then just return
      var attributes = File.GetAttributes(filePath);
      // A file that is already writable counts as success.
      if ((attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
        return true;

      // Remove attribute and set it 
      try
      {
        File.SetAttributes(filePath, attributes & ~FileAttributes.ReadOnly);
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
        return false;
      }

      return true;
    }
  }
}
