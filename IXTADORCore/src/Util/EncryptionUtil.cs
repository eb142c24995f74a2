/*
 * Encrypts or decrypts a text file by streaming its characters through a file from
 * Path.GetTempFileName. The result then goes beside the source, into an output folder, or over the
 * source itself. Both directions follow the same path: check the source (and, for encryption, the
 * output folder), copy through a reader and writer, then choose the target by comparing extensions
 * and folders. The temp file is deleted in finally on every exit from the try. Check failures and
 * exceptions raised inside the try are logged and returned as false; on success the target path is
 * printed to the console.
 */
using System;
using System.IO;
using ValbeLia.IxtadorCore.Repositories;
using NLog;

namespace ValbeLia.IxtadorCore.Util
{
  public class EncryptionUtil
  {
    public static Logger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Passes an empty output folder, so the encrypted copy lands in the source's own folder.
    /// </summary>
    public static bool EncryptFile( string sourceFileName)
    {
      return EncryptFile(sourceFileName, String.Empty);
    }
    public static bool EncryptFile(string sourceFileName, string outputFolder)
    {
      // Without a caller-supplied extension, encrypted output gets the "ixtador" extension.
      return EncryptFile(sourceFileName, outputFolder, "ixtador");          
    }
    /// <summary>
    /// Returns false if the source is missing, has no directory part (a bare name such as "a.txt"),
    /// or outputFolder is named but missing. An empty outputFolder means the source's folder. An
    /// existing target is never overwritten.
    /// </summary>
    public static bool EncryptFile(string sourceFileName, string outputFolder, string newFileExtension)
    {      
      // GetDirectoryName gives an empty string for a bare name and null for a root such as "C:\".
      // Both are rejected below, so the later Path.Combine calls always get a real folder.
      var sourceFolder = Path.GetDirectoryName(sourceFileName);
      if ((!File.Exists(sourceFileName)) || (string.IsNullOrEmpty(sourceFolder)))
      {
        logger.Error("EncryptFile cannot find file: [" + sourceFileName + "]");
        return false;
      }

      if ((!string.IsNullOrEmpty(outputFolder)) && (!Directory.Exists(outputFolder)))
      {
        logger.Error("EncryptFile cannot find output folder: [" + outputFolder + "]");
        return false;
      }
      
      // GetTempFileName creates an empty file and returns its path. It runs before the try, so a
      // failure here is thrown to the caller instead of returning false.
      var tempFileName = Path.GetTempFileName();
      try
      {

        var factory = new CryptoTextReaderWriterFactory();

        // BEGIN Encrypt file
        {
          // Both using blocks close before any copy or replace, so the temp file is complete and
          // no longer open when it is moved or copied.
          using (var writer = factory.CreateTextWriter(tempFileName, false))
          {
            using (var reader = new StreamReader(sourceFileName))
            {
              var bufffer = new Char[100];
              int numRead;
              // Read returns 0 only at the end of the stream, and each write is bounded by
              // numRead. For example, 250 characters are written as 100, 100 and 50, and no stale
              // characters from the last chunk are written.
              while ((numRead = reader.Read(bufffer, 0, 100)) != 0)
              {
                writer.Write(bufffer, 0, numRead);
              }
            }
          }
        }
        // END Encrypt file

        var sourceExtension = Path.GetExtension(sourceFileName);
        // A different extension produces a separate file and leaves the source untouched. For
        // example, "C:\d\a.txt" with "ixtador" becomes "C:\d\a.ixtador".
        if ((!string.IsNullOrEmpty(newFileExtension))
            && (sourceExtension != newFileExtension))
        {
          var targetName = Path.ChangeExtension(Path.GetFileName(sourceFileName), newFileExtension);
          string fileBackupinFilePath;
          // Folders are compared as raw strings, so "C:\d" and "C:\d\" count as different, but
          // both combine to the same target.
          if ((string.IsNullOrEmpty(outputFolder)) || (sourceFolder == outputFolder))
            fileBackupinFilePath = Path.Combine(sourceFolder, targetName);
          else
            fileBackupinFilePath = Path.Combine(outputFolder, targetName);

          // Refuses to overwrite. Returning here still runs finally, so the temp file is removed.
          if (File.Exists(fileBackupinFilePath))
          {
            var msg = "File already exists: " + fileBackupinFilePath;                      
            Console.WriteLine(msg);
            logger.Warn(msg);           
            return false;
          }

          // File.Copy without the overwrite flag throws if the target appears after the check; the
          // catch turns that into false.
          File.Copy(tempFileName, fileBackupinFilePath);
          Console.WriteLine("Source file: " + sourceFileName + " encrypted to: " + fileBackupinFilePath);
        }
        else
        {
          string encryptedFileName;
          if ((string.IsNullOrEmpty(outputFolder)) || (sourceFolder == outputFolder))
          {
            encryptedFileName = sourceFileName;
            // File.Replace moves the temp file onto the source and keeps the old contents as, for
            // example, "a.ixtador.bak". The File.Delete in finally then finds no file, and
            // File.Delete tolerates that.
            File.Replace(tempFileName, sourceFileName, sourceFileName + ".bak");
          }
          else
          {
            encryptedFileName = Path.Combine(outputFolder, Path.GetFileName(sourceFileName));
            // The file keeps its name in the other folder. If that name already exists there, the
            // copy throws and the method returns false.
            File.Copy(tempFileName, encryptedFileName);
          }         

          Console.WriteLine("Source file: " + sourceFileName + " encrypted to: " + encryptedFileName);
        }
      }
      catch (Exception ex)
      {
        logger.Error(ex);
        return false;
      }
      finally
      {
        File.Delete(tempFileName);
      }

      return true;
    }

    public static bool DecryptFile(string sourceFileName)
    {
      return DecryptFile(sourceFileName, String.Empty);
    }    
    /// <summary>
    /// With the extension empty, the rename branch is never taken, so the result keeps the source
    /// file name.
    /// </summary>
    public static bool DecryptFile(string sourceFileName, string outputFolder)
    {
      return DecryptFile(sourceFileName, outputFolder, String.Empty);
    }
    /// <summary>
    /// Default arguments are empty, so DecryptFile(source) decrypts in place and keeps a ".bak"
    /// copy. As in EncryptFile, an empty outputFolder means the source's folder.
    /// </summary>
    public static bool DecryptFile(string sourceFileName, string outputFolder, string newFileExtension)
    {
      var folder = Path.GetDirectoryName(sourceFileName);
      // The output folder is not checked here. A missing folder shows up later as an exception
      // from File.Copy, which is caught and returned as false.
      if ((!File.Exists(sourceFileName)) || (string.IsNullOrEmpty(folder)))
      {
        logger.Error("DecryptFile: cannot find file [" + sourceFileName + "]");
        return false;
      }
      
      var tempFileName = Path.GetTempFileName();
      try
      {
        
        // BEGIN Decrypt file
        {
          // The roles are swapped from encryption: the factory's reader supplies the source
          // content and a plain StreamWriter writes the temp file.
          using (var writer = new StreamWriter(tempFileName, false))
          {
            var factory = new CryptoTextReaderWriterFactory();
            using (var reader = factory.CreateTextReader(sourceFileName, false))
            {
              var bufffer = new Char[100];
              int numRead;
              while ((numRead = reader.Read(bufffer, 0, 100)) != 0)
              {
                writer.Write(bufffer, 0, numRead);
              }
            }
          }
        }
        // END Decrypt file

        var sourceExtension = Path.GetExtension(sourceFileName);
        // For example, "C:\d\a.ixtador" with "txt" becomes "C:\d\a.txt". An empty extension always
        // takes the else branch.
        if ((!string.IsNullOrEmpty(newFileExtension))
            && (sourceExtension != newFileExtension))
        {
          var targetName = Path.ChangeExtension(Path.GetFileName(sourceFileName), newFileExtension);
          string fileBackupinFilePath;
          if ((string.IsNullOrEmpty(outputFolder)) || (folder == outputFolder))
            fileBackupinFilePath = Path.Combine(folder, targetName);
          else
            fileBackupinFilePath = Path.Combine(outputFolder, targetName);

          if (File.Exists(fileBackupinFilePath))
          {
            var msg = "File already exists: " + fileBackupinFilePath;                      
            Console.WriteLine(msg);
            logger.Warn(msg);           
           
            return false;
          }

          File.Copy(tempFileName, fileBackupinFilePath);
          Console.WriteLine("Source file: " + tempFileName + " decrypted to: " + fileBackupinFilePath);
        }
        else
        {
          string decryptedFileName;
          if ((string.IsNullOrEmpty(outputFolder)) || (folder == outputFolder))
          {
            decryptedFileName = sourceFileName;
            // Decryption in place also keeps the previous (encrypted) contents as sourceFileName +
            // ".bak".
            File.Replace(tempFileName, sourceFileName, sourceFileName + ".bak");
          }
          else
          {
            decryptedFileName = Path.Combine(outputFolder, Path.GetFileName(sourceFileName));
            File.Copy(tempFileName, decryptedFileName);
          }

          Console.WriteLine("Source file: " + tempFileName + " decrypted to: " + decryptedFileName);
        }
      }
      catch (Exception ex)
      {
        logger.Error(ex);        
        return false;
      }
      finally
      {
        File.Delete(tempFileName);
      }

      return true;
    }
  }
}
