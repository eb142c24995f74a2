/*
 * Collects the service's log files into a zip archive, optionally adding diagnostic files read
 * from each enabled connected device, and either saves it where the user chooses or attaches it to
 * a new mail message. The Save and Email commands both write the local logs first with
 * WriteZipFile. If the checkbox is set, FilesFromDeviceTask then appends one nested zip per
 * device, so the outer file must exist before device files are added. The work runs on a
 * thread-pool task, while AreButtonsEnabled and IsProgressBarVisible are toggled for the view and
 * reset in finally blocks. Device file names come either from a fixed folder scan or from the
 * device's diagnostics export list.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CommonInterfaceDefs.SpiritII;
using ValbeLia.GalvoTor.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using Ionic.Zip;
using NLog;
using CultureResources = ValbeLia.Properties.Resources;

namespace ValbeLia.GalvoTor.GUI
{
    /// <summary>
    /// Support for creating logs zip files and emailing them.
    /// </summary>
    public class LogFilesViewModel : ViewModel
    {
        /// <summary>
        /// Set only by the list-taking constructor; the parameterless constructor leaves it null.
        /// </summary>
        private readonly List<SpiritDeviceSource> spiritDevices;
        private bool          isProgressBarVisible;
        /// <summary>
        /// Starts true so the buttons are usable before any save or email runs.
        /// </summary>
        private bool areButtonsEnabled = true;

        /// <summary>
        /// Handler for a view requesting that the view model be closed.
        /// </summary>
        public event Action Close;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public static readonly RoutedUICommand OkCommand = new RoutedUICommand(CultureResources.OkPhrase, "Ok",                 typeof(LogFilesViewModel));
        public static readonly RoutedUICommand EmailLogsCommand = new RoutedUICommand(CultureResources.EmailLogsPhrase, "Email", typeof(LogFilesViewModel));
        public static readonly RoutedUICommand SaveLogsCommand = new RoutedUICommand(CultureResources.SaveLogsPhrase, "Save",  typeof(LogFilesViewModel));

        /// <summary>
        /// Builds the shared window icon once per type, from the resource icon.
        /// </summary>
        static LogFilesViewModel()
        {
            var icon = CultureResources.IXTADOR_Icon_Satellite;
            var iconStream = new MemoryStream();
            // The stream is left open and rewound here; BitmapFrame reads from it, so it is not
            // disposed.
            icon.Save(iconStream);
            iconStream.Position = 0;
            WindowIcon = BitmapFrame.Create(iconStream);
        }

        /// <summary>
        /// Leaves the device list unset and registers no command handlers of its own.
        /// </summary>
        public LogFilesViewModel()
        { }

        /// <summary>
        /// Sets up the <see cref="LogFilesViewModel"/> for support for email and saving log files.
        /// </summary>
        public LogFilesViewModel(List<SpiritDeviceSource> spiritDevices)
        {
            // Only the reference is stored, so changes to a device's IsEnabled made later are seen
            // when files are gathered.
            this.spiritDevices = spiritDevices;

            RegisterClassCommandBinding(typeof(LogFilesViewModel), OkCommand,         OkExecuted);
            RegisterClassCommandBinding(typeof(LogFilesViewModel), EmailLogsCommand,  EmailLogsExecuted);
            RegisterClassCommandBinding(typeof(LogFilesViewModel), SaveLogsCommand,   SaveLogsExecuted);
        }

        public static BitmapFrame WindowIcon { get; }

        public bool IsProgressBarVisible
        {
            get => this.isProgressBarVisible;
            set
            {
                // Equal values return early so the view gets no redundant change notification.
                if (value == this.isProgressBarVisible)
                {
                    return;
                }

                this.isProgressBarVisible = value;

                this.OnPropertyChanged(nameof(this.IsProgressBarVisible));
            }
        }

        /// <summary>
        /// Plain auto-property without change notification; it is read once per run, after the log
        /// zip is written, to decide whether device files are added.
        /// </summary>
        public bool IsIncludeDeviceFilesChecked { get; set; }

        public bool AreButtonsEnabled
        {
            get => this.areButtonsEnabled;
            set
            {
                if (value == this.areButtonsEnabled)
                {
                    return;
                }

                this.areButtonsEnabled = value;

                this.OnPropertyChanged(nameof(this.AreButtonsEnabled));
            }
        }

        /// <summary>
        /// True for SpiritII, SpiritII2P and MBLite instruments; these take the fixed-folder scan
        /// in GetSpirit1FileNames instead of the diagnostics export list.
        /// </summary>
        private static bool IsSpirit1Device(SpiritDeviceSource spiritDevice)
        {
            return spiritDevice.Instrument.Equals(CommonTools.InstrumentType.SpiritII) ||
                   spiritDevice.Instrument.Equals(CommonTools.InstrumentType.SpiritII2P) ||
                   spiritDevice.Instrument.Equals(CommonTools.InstrumentType.MBLite);
        }

        /// <summary>
        /// Signals the main view to close.
        /// </summary>
        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close?.Invoke();
        }

        /// <summary>
        /// Writes out the log files to the File System
        /// </summary>
        private void SaveLogsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            logger.Info("SaveLogsCommandExecute");

            // Suggests a file in the user's Documents folder (SpecialFolder.Personal), with zip as
            // the default extension.
            var fileDialog = new System.Windows.Forms.SaveFileDialog
                             {
                                 RestoreDirectory = true,
                                 FileName         = "Instrument Interface Service Logs",
                                 DefaultExt       = "zip",
                                 InitialDirectory =
                                     Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                             };

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The name is copied before the task starts, because the dialog is disposed right
                // after Task.Run returns, while the task may still be running.
                var savedFileName = fileDialog.FileName;

                Task.Run(() =>
                         {
                             try
                             {
                                 // Service logs live under the common application data folder;
                                 // only top-level entries whose names start with
                                 // InstrumentServiceLog are taken.
                                 string logDirectory = Path.Combine(
                                     Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                     @"ValbeLia\GalvoTor\Logs");

                                 var instrumentServiceLogs =
                                     Directory.EnumerateFileSystemEntries(logDirectory, "InstrumentServiceLog*.*",
                                                                          SearchOption.TopDirectoryOnly);

                                 // The buttons are disabled only after the log directory is
                                 // enumerated; an error before this point still reaches finally,
                                 // which leaves them enabled.
                                 this.AreButtonsEnabled = false;
                                 this.IsProgressBarVisible = true;

                                 // Writes or overwrites the chosen file first; FilesFromDeviceTask
                                 // then opens that same file and adds the device entries to it.
                                 WriteZipFile(savedFileName, instrumentServiceLogs);

                                 if (this.IsIncludeDeviceFilesChecked)
                                 {
                                     FilesFromDeviceTask(savedFileName);
                                 }
                             }
                             catch (Exception exception)
                             {
                                 // A failure such as a missing log directory or an unwritable
                                 // target is logged and shown in a message box from the worker
                                 // thread; errors while reading a single device are caught per
                                 // device inside FilesFromDeviceTask.
                                 logger.Error(exception);
                                 System.Windows.Forms.MessageBox.Show(exception.Message, CultureResources.ErrorTitle, System.Windows.Forms.MessageBoxButtons.OK,
                                                                      System.Windows.Forms.MessageBoxIcon.Error);
                             }
                             finally
                             {
                                 this.IsProgressBarVisible = false;
                                 this.AreButtonsEnabled = true;
                             }
                         });
            }

            fileDialog.Dispose();
        }

        private void FilesFromDeviceTask(string zipFileName)
        {
            var filesToGet = new List<string>();

            foreach (var spiritDevice in this.spiritDevices)
            {
                try
                {
                    // Disabled devices are skipped without changing their control mode.
                    if (!spiritDevice.IsEnabled)
                    {
                        continue;
                    }

                    var diagnostics = spiritDevice.DeviceDiagnosticExports;
                    var fileHandler = spiritDevice.DeviceFileHandler;

                    // The device is put in override mode before files are read and set back to
                    // normal afterwards, also when anything in between throws.
                    var controlMode = spiritDevice.Device.GetInterface<IPcControlMode>();
                    controlMode.PcControlMode = PcControlMode.Override;

                    try
                    {
                        // SpiritII-family devices use a fixed set of folders; other devices list
                        // their files through the diagnostics export response.
                        filesToGet.AddRange(IsSpirit1Device(spiritDevice) ? GetSpirit1FileNames(fileHandler) :
                                                GetExportFileNames(diagnostics, fileHandler));

                        // Files that fail to download are left out rather than aborting the whole
                        // device.
                        var deviceFiles = GetDeviceFiles(fileHandler, filesToGet);

                        AddToZipFile(deviceFiles, spiritDevice, zipFileName);
                    }
                    finally
                    {
                        controlMode.PcControlMode = PcControlMode.Normal;
                    }
                }
                catch (Exception e)
                {
                    // A failure on one device is logged at debug level and the loop moves on, so
                    // the other devices still get into the archive.
                    logger.Debug(e);
                }
            }
        }

        /// <summary>
        /// Packs one device's files into an in-memory zip and adds it to the existing archive as a
        /// single entry, named with the device's product name plus ".zip". zipFileName must already
        /// hold a zip, which WriteZipFile creates.
        /// </summary>
        private static void AddToZipFile(Dictionary<string, byte[]> deviceFiles,
                                         SpiritDeviceSource          spiritDevice, string zipFileName)
        {
            var zippedFiles = new MemoryStream();

            using (var zip = new ZipFile())
            {
                foreach (var pair in deviceFiles)
                {
                    zip.AddEntry(pair.Key, pair.Value);
                }

                zip.Save(zippedFiles);
            }

            var name = spiritDevice.Device.ProductName + ".zip";

            // Rewinds the in-memory archive so the outer zip reads it from the start when saving.
            zippedFiles.Position = 0;

            using (var zip = ZipFile.Read(zipFileName))
            {
                zip.AddEntry(name, zippedFiles);

                // Save rewrites the existing archive in place with the new entry; zippedFiles must
                // stay open until this call, so it is disposed only after the using block.
                zip.Save();
            }

            zippedFiles.Dispose();
        }

        /// <summary>
        /// Write files to email and open in default mail tool.
        /// </summary>
        private void EmailLogsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            logger.Info("EmailLogsCommandExecute");

            string logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                               @"ValbeLia\GalvoTor\Logs");

            var instrumentServiceLogs =
                Directory.EnumerateFileSystemEntries(logDirectory, "InstrumentServiceLog*.*",
                                                     SearchOption.TopDirectoryOnly);

            // Fixed name in the temp folder, so each run replaces the archive from the previous
            // one.
            string zipFile = Path.Combine(Path.GetTempPath(), "Instrument Interface Service Logs.zip");
            
            Task.Run(() =>
                     {
                         // Unlike the save path, the controls are disabled before any file work,
                         // so they stay off for the whole zip step.
                         this.AreButtonsEnabled = false;
                         this.IsProgressBarVisible = true;

                         try
                         {
                             WriteZipFile(zipFile, instrumentServiceLogs);

                             if (this.IsIncludeDeviceFilesChecked)
                             {
                                 FilesFromDeviceTask(zipFile);
                             }
                         }
                         catch (Exception exception)
                         {
                             logger.Error(exception);
                             System.Windows.Forms.MessageBox.Show(exception.Message, CultureResources.ErrorTitle, System.Windows.Forms.MessageBoxButtons.OK,
                                                                  System.Windows.Forms.MessageBoxIcon.Error);
                             // After a failure no mail is composed; finally still re-enables the
                             // controls before the task ends.
                             return;
                         }
                         finally
                         {
                             this.IsProgressBarVisible = false;
                             this.AreButtonsEnabled = true;
                         }

                         // Put this on a new thread so the mail app can return to main view
                         Task.Run(() =>
                                  {
                                      // Reached only on success, after finally has re-enabled the
                                      // controls; the message opens with the archive attached and
                                      // the recipient filled in.
                                      var message = new MapiMailMessage("Instrument Interface Service Logs", string.Empty);
                                      message.Recipients.Add("service@instrument-support.example");
                                      message.Files.Add(zipFile);
                                      message.ShowDialog();
                                  });
                     });
        }

        /// <summary>
        /// AddFile with an empty directory path puts every log at the root of the archive, so only
        /// file names are kept; Save creates or overwrites the target file.
        /// </summary>
        private static void WriteZipFile(string zipFilename, IEnumerable<string> logFiles)
        {
            using (var zip = new ZipFile())
            {
                foreach (var fileToZip in logFiles)
                {
                    zip.AddFile(fileToZip, string.Empty);
                }

                zip.Save(zipFilename);
            }
        }

        private static IEnumerable<string> GetFileNames(IFileHandler fh, string path)
        {
            // A null path yields null rather than an empty list.
            if (null == path)
            {
                return null;
            }

            logger.Info("GetFileNames");

            var fileNames = new List<string>();

            foreach ( var name in fh.GetFileNames(path))
            {
                // Joins with a backslash, e.g. path "\Logs" and name "a.txt" give "\Logs\a.txt".
                fileNames.Add(path + "\\" + name);
            }
            
            return fileNames;
        }

        private static Dictionary<string, byte[]> GetDeviceFiles(IFileHandler        fh,
                                                                 IEnumerable<string> filesToGet)
        {
            logger.Info("GetDeviceFiles method");

            // Keys are the device paths, which AddToZipFile uses unchanged as entry names.
            var logFiles = new Dictionary<string, byte[]>();

            foreach (var file in filesToGet)
            {
                try
                {
                    // A file that fails to download, or a repeated name (Dictionary.Add throws on
                    // a duplicate key), is logged as a warning and skipped, so one bad file does
                    // not lose the rest.
                    logFiles.Add(file, fh.GetFile(file));
                }
                catch (Exception e)
                {
                    logger.Warn($"Unable to retrieve file from device {file}. Error message: {e.Message}\\r\\n{e}");
                }
            }

            return logFiles;
        }

        private static IEnumerable<string> GetExportFileNames(IDeviceDiagnosticExports de, IFileHandler fh)
        {
            logger.Info("GetExportFileNames");

            var filesToSave = new List<string>();

            // Asks the device for its diagnostics description and deserializes it; each export
            // then contributes the full contents of its directories plus its individually listed
            // files.
            var exports = de.GetDeviceDiagnostics();
            DeviceDiagnosticsResponse.Deserialize(exports, out var diagnostics);

            foreach (var file in diagnostics.DiagnosticExports)
            {
                foreach (var directory in file.ExportDirectories)
                {
                    filesToSave.AddRange(GetFileNames(fh, directory));
                    logger.Info(@"ExportDirectories added : " + directory);
                }

                foreach (var f in file.ExportFiles)
                {
                    // Listed files are added as given without checking that they exist; a missing
                    // one is dropped later in GetDeviceFiles.
                    filesToSave.Add(f);
                    logger.Info(@"ExportFiles added : " + f);
                }
            }

            return filesToSave;
        }

        private static IEnumerable<string> GetSpirit1FileNames(IFileHandler fh)
        {
            logger.Info("GetSpirit1FileNames");

            // This session file is excluded from the archive.
            const string privateDataFileName = "SessionPrivateData.xml";

            var userFolder = fh.GetFolderPath(DirectoryLocation.UserDir);
            var allFiles = fh.GetFileNames(userFolder)
                             .Select(fileName => Path.Combine(userFolder, fileName)).ToList();

            var calFolder = fh.GetFolderPath(DirectoryLocation.CalDir);
            var files = fh.GetFileNames(calFolder);
            allFiles.AddRange(files
                             .Select(fileName => Path.Combine(calFolder, fileName)).ToList());

            // Fixed storage-card folders, joined with Path.Combine, e.g. "\Storage Card\log" and
            // "a.txt" give "\Storage Card\log\a.txt".
            const string logFolder = @"\Storage Card\log";
            files = fh.GetFileNames(logFolder);
            allFiles.AddRange(files.Select(fileName => Path.Combine(logFolder, fileName)).ToList());

            const string sessionFolder = @"\Storage Card\SessionList";
            var privateDataList = new List<string>{privateDataFileName};

            var sessionFiles = fh.GetFileNames(sessionFolder);
            IEnumerable<string> selected = sessionFiles;
            // Except runs only when the file is present, and it also collapses any repeated names
            // in the list.
            if (sessionFiles.Contains(privateDataFileName))
            {
                selected = sessionFiles.Except(privateDataList);
            }
            allFiles.AddRange(selected.Select(fileName => Path.Combine(sessionFolder, fileName)).ToList());

            return allFiles;
        }
    }
}
