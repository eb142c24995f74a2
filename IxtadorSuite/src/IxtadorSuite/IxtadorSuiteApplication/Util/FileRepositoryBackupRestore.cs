using System;
using Ionic.Zip;

using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using Ixtador.Wpf.Services;
using NLog;


namespace ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Util
{
    /// <summary>
    /// Class containing methods to Backup IXTADOR Suite repository.
    /// </summary>
    public class FileRepositoryBackupRestore
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary> Backup IXTADOR Suite file repository. </summary>
        /// 
        /// <param name="folderName"> The folder to store the backup file. </param>
        ///
        /// <returns> Full path name of created backup file. </returns>
        public static string BackupRepository(string folderName)
        {
            //Create the zip file name based on date time stamp
            string zipFileName = string.Format("{0}\\IXTADOR Suite Repository {1:yyyyMMdd_HHmmss.ff}.zip", folderName, DateTime.Now);

            //Get IXTADOR repository folder
            string repositoryPath = ConfigurationUtil.IxtadorSuiteRepositoryPath;

            // Any failure, including a missing folder or a path that cannot be written, is shown
            // and logged, and an empty string is returned in place of a path.
            try
            {
                //Zip repository folder
                using (ZipFile zip = new ZipFile())
                {
                    // The whole repository folder goes into one zip file that is written only on
                    // Save.
                    zip.AddDirectory(repositoryPath);
                    zip.Save(zipFileName);
                }
            }
            catch (Exception x)
            {
                MessageBoxUtil.ShowWarning(x.Message);
                Logger.Error(x);
                return String.Empty;
            }
    
            return zipFileName;
        }

    }
}
