/*
 * Restores the suite's configuration repository from a zip archive named on the command line, then
 * relaunches the suite. On startup it sets up logging, logs the version and arguments, and shuts
 * down if no backup path was given. Otherwise it shows a tool window and checks that every archive
 * entry resolves inside the repository folder before extracting anything, overwriting existing
 * files. It then starts the suite executable whether or not the restore succeeded. Any exception
 * during startup is logged and ends the application.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

using ValbeLia.IxtadorCore.Logging;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain;

using Ixtador.Wpf.Services;

using Ionic.Zip;

using NLog;

namespace ValbeLia.IxtadorSuite.IxtadorSuiteRestoreToolApplication
{
    public partial class IxtadorSuiteRestoreToolApp : Application
    {
        /// <summary>
        /// Name of the command-line option that carries the backup archive path, looked up through
        /// CommandLineUtil.FindOption.
        /// </summary>
        private const string BackupFileMoniker = "BackupFile";
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private IxtadorSuiteRestoreToolWindow mainWindow;

        /// <summary>
        /// WPF windows must be created on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            IxtadorSuiteRestoreToolApp app = new IxtadorSuiteRestoreToolApp();

            app.InitializeComponent();
            // Blocks until Shutdown is called.
            app.Run();
        }

        private void OnAppStartup(object sender, StartupEventArgs e)
        {
            ConfigureLogging();
            logger.Info("Ixtador Suite Restore Tool started");

            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            logger.Info($"IXTADORSuiteRestoreTool Version {fvi.FileVersion}");

            try
            {
                foreach (string arg in Environment.GetCommandLineArgs())
                {
                    logger.Info(arg);
                }

                // Stops when the option is absent or has an empty value.
                if (!CommandLineUtil.FindOption(BackupFileMoniker, out string backupFilePath) || string.IsNullOrEmpty(backupFilePath))
                {
                    string message = $"File '{backupFilePath}' not found or is invalid. Cannot continue";
                    logger.Error(message);
                    // Waits 2.5 seconds before shutting down.
                    Thread.Sleep(2500);
                    Shutdown();
                    return;
                }

                this.mainWindow = new IxtadorSuiteRestoreToolWindow
                {
                    WindowStyle = WindowStyle.ToolWindow
                };

                this.mainWindow.Show();
                // Restore runs synchronously on this thread after the window is shown and a 2.5
                // second pause.
                Thread.Sleep(2500);

                bool restoreSuccessful = RestoreConfiguration(backupFilePath);
                string message2 = restoreSuccessful ? "Restore complete" : "Restore failed";
                logger.Info(message2);
                Thread.Sleep(2500);

                // The suite is relaunched even when the restore failed.
                StartSuite();
                Shutdown();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                Shutdown();
            }
        }

        private static void ConfigureLogging()
        {
            string loggingPath = Path.Combine(
                Environment.GetFolderPath(
                    Environment.SpecialFolder.CommonApplicationData), 
                    "ValbeLia",
                    "IXTADOR Suite", 
                    "Logs");

            LogService.ConfigureLogging(loggingPath, "IxtadorSuiteRestoreToolLog.txt");
        }

        private bool RestoreConfiguration(string zippedFileName)
        {
            string repositoryPath = ConfigurationUtil.IxtadorSuiteRepositoryPath;

            try
            {
                string output = $"Restoring Ixtador Suite repository";
                logger.Info(output);
                using (ZipFile zip = ZipFile.Read(zippedFileName))
                {
                    // An empty repository path falls back to the current directory, resolved to an
                    // absolute path for the containment checks.
                    string baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(repositoryPath) ? "." : repositoryPath);

                    // Every entry is validated before extraction, so a single entry that escapes
                    // the folder aborts the restore with nothing written.
                    foreach (ZipEntry entry in zip)
                    {
                        if (!IsInsideFolder(baseFullPath, entry.FileName))
                        {
                            throw new InvalidDataException($"Archive entry '{entry.FileName}' lies outside the repository folder");
                        }
                    }

                    zip.ExtractAll(repositoryPath, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch (Exception ex)
            {
                // The user sees the exception message, and false makes the caller log "Restore
                // failed".
                MessageBoxUtil.ShowWarning(ex.Message, null, "");
                logger.Error(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves the entry against the base folder and compares the results. For example, with
        /// base C:\Repo, "a/b.xml" becomes C:\Repo\a\b.xml and passes, while "../x.xml" becomes
        /// C:\x.xml and fails.
        /// </summary>
        private static bool IsInsideFolder(string baseFullPath, string entryName)
        {
            // Trailing separators are trimmed from both paths so that "C:\Repo\" and "C:\Repo"
            // compare equal.
            string trimmedBase = baseFullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string targetPath = Path.GetFullPath(Path.Combine(baseFullPath, entryName))
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // The separator appended to the base stops a sibling such as C:\RepoOld from passing a
            // plain prefix test against C:\Repo.
            return string.Equals(targetPath, trimmedBase, StringComparison.OrdinalIgnoreCase)
                || targetPath.StartsWith(trimmedBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }


        private void StartSuite()
        {
            ProcessStartInfo processInfo = new ProcessStartInfo();

            // IXTADORSuite.exe is expected in the same folder as this executable.
            processInfo.FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "IXTADORSuite.exe");
            // The executable is launched through the shell.
            processInfo.UseShellExecute = true;

            logger.Info("Restarting Suite");
            Process.Start(processInfo);
            Shutdown();
        }
    }
}
