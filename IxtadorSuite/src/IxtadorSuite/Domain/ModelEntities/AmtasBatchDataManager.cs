/*
 * Keeps audiometry batch results in a local storage folder that holds one subfolder per device,
 * and exposes them to a batch data grid. LoadBatchData rebuilds an in-memory map, keyed first by
 * device folder name and then by "device\file.xml", by parsing every XML file as plain text or,
 * failing that, as encrypted text. BatchTestBatteries flattens that map and loads it on first use.
 * Importing a zipped transfer file checks that the archive holds only XML files, extracts it into
 * storage and then reloads everything. Deleting a battery removes both its file and its map entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Ionic.Zip;
using NLog;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    public class AmtasBatchDataManager : IBatchDataManager
    {
        /// <summary>
        /// Root folder for batch data, taken from ConfigurationUtil.FlexBatchDataPath and created
        /// by the constructor; every device subfolder, imported zip and battery file path is built
        /// under it.
        /// </summary>
        private readonly string batchDataStoragePath;
        /// <summary>
        /// Outer key is a device folder name; inner key is "deviceName\fileName.xml", the same
        /// string that DeleteBatchData receives as its testName.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, TestBattery<Test>>> storedBatchTests;
        private readonly IFileNameDialogService openFileDialogService;
        private const string XmlFileExtension = ".xml";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared column definitions; SetupColumns adds these same instances to both
        /// AssignedColumns and UnassignedColumns, so a change to one object shows in both
        /// collections.
        /// </summary>
        private static readonly List<BatchDataGridViewColumn> BatchDataGridViewColumns = new List<BatchDataGridViewColumn>
                                                                      {
                                                                          new BatchDataGridViewColumn
                                                                              {
                                                                                  Width = 150,
                                                                                  BindingFieldName = "TestDate",
                                                                                  TemplateName = "AmtasCellTemplateTestDate",
                                                                                  Header = Properties.Resources.TestDatePhrase
                                                                              },
                                                                          new BatchDataGridViewColumn
                                                                              {
                                                                                  Width = 80,
                                                                                  BindingFieldName = "PatientLastName",
                                                                                  TemplateName = "AmtasCellTemplatePatientLastName",
                                                                                  Header = Properties.Resources.LastNamePhrase
                                                                              },
                                                                          new BatchDataGridViewColumn
                                                                              {
                                                                                  Width = 80,
                                                                                  BindingFieldName = "PatientFirstName",
                                                                                  TemplateName = "AmtasCellTemplatePatientFirstName",
                                                                                  Header = Properties.Resources.FirstNamePhrase
                                                                              },
                                                                          new BatchDataGridViewColumn
                                                                              {
                                                                                  Width = 80,
                                                                                  BindingFieldName = "BirthDate",
                                                                                  TemplateName = "AmtasCellTemplatePatientBirthdate",
                                                                                  Header = Properties.Resources.BirthDateLabelPhrase
                                                                              },
                                                                          new BatchDataGridViewColumn
                                                                              {
                                                                                  Width = 80,
                                                                                  BindingFieldName = "PatientId",
                                                                                  TemplateName = "AmtasCellTemplatePatientId",
                                                                                  Header = Properties.Resources.PatientIdPhrase
                                                                              },
                                                                          new BatchDataGridViewColumn
                                                                              {
                                                                                  Width = 80,
                                                                                  BindingFieldName = "PatientGender",
                                                                                  TemplateName = "AmtasCellTemplatePatientGender",
                                                                                  Header = IxtadorSuiteCore.Properties.Resources.SexPhrase
                                                                              }
                                                                      };

        /// <summary>
        /// Builds the single instance when the type is first touched, so the storage folder is
        /// created and the columns are set up before any member is used. The audiometry
        /// configuration argument is passed but the constructor does not read it.
        /// </summary>
        static AmtasBatchDataManager()
        {
            Instance = new AmtasBatchDataManager(Configuration.Instance.AudiometryConfiguration);
        }

        private AmtasBatchDataManager(IAudiometryConfiguration audiometryConfiguration)
        {
            batchDataStoragePath = ConfigurationUtil.FlexBatchDataPath;
            // Directory.CreateDirectory does nothing if the folder already exists, so repeated
            // starts are harmless.
            Directory.CreateDirectory(batchDataStoragePath);

            openFileDialogService = new OpenFileDialogService { Filter = "IXTADOR Files (.IXTADOR)|*.IXTADOR" };
            storedBatchTests = new Dictionary<string, Dictionary<string, TestBattery<Test>>>();
            SetupColumns();
        }

        /// <summary>
        /// The setter is internal, so code in the same assembly can swap the instance after the
        /// static constructor has set it.
        /// </summary>
        public static AmtasBatchDataManager Instance {get;internal set; }

        public bool HasBatchData
        {
            // Reflects only what is already loaded; unlike BatchTestBatteries, it never triggers
            // LoadBatchData, so it reads false until something loads the data.
            get { return storedBatchTests.Any(); }
        }

        public ObservableCollection<BatchDataGridViewColumn> AssignedColumns { get; private set; }

        public ObservableCollection<BatchDataGridViewColumn> UnassignedColumns { get; private set; }

        public event Action<Dictionary<string, TestBattery<Test>>> BatchTestBatteryAdded;

        public Dictionary<string, TestBattery<Test>> BatchTestBatteries
        {
            get
            {
                var batchTestBatteries                = new Dictionary<string, TestBattery<Test>>();
                // Loads lazily when the map is empty, which means a storage folder with no
                // batteries is rescanned on every read.
                if (!storedBatchTests.Any())
                {
                    LoadBatchData();
                }

                foreach (var batteries in storedBatchTests)
                {
                    if (batteries.Value != null && batteries.Value.Any())
                    {
                        foreach (var test in batteries.Value)
                        {
                            // On a duplicate key the first battery found wins; since keys carry
                            // their device prefix, duplicates cannot arise across different
                            // devices.
                            if (!batchTestBatteries.ContainsKey(test.Key))
                            {
                                batchTestBatteries.Add(test.Key, test.Value);
                            }
                        }
                    }
                }
                return batchTestBatteries;
            }
        }

        public void LoadBatchData()
        {
            if (string.IsNullOrEmpty(batchDataStoragePath) || !Directory.Exists(batchDataStoragePath))
            {
                return;
            }

            // The map is cleared before rescanning, so devices whose files were deleted on disk
            // drop out. A device folder with no usable files adds no entry at all.
            storedBatchTests.Clear();
            foreach (var deviceDir in Directory.GetDirectories(batchDataStoragePath))
            {
                LoadDeviceStoredBatchData(deviceDir);
            }
        }

        public void DeleteBatchData(string testName)
        {
            if (string.IsNullOrWhiteSpace(testName))
            {
                return;
            }

            // The file is deleted before the map entry is removed; testName is relative to the
            // storage root, e.g. "DevA\s1.xml" resolves to "<root>\DevA\s1.xml".
            DeleteBatchDataFile(testName);
            RemoveTestFromStoredBatchTests(testName);
        }

        private void DeleteBatchDataFile(string testName)
        {
            var path = GetDeviceBatchTestFilePath(testName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private void RemoveTestFromStoredBatchTests(string testName)
        {
            var deviceKey = string.Empty;
            // Takes the device part of the key, e.g. "DevA\s1.xml" gives "DevA", which matches the
            // outer dictionary key that LoadDeviceStoredBatchData creates.
            var tempDevicePath = testName.Split(Path.DirectorySeparatorChar).First();

            Dictionary<string, TestBattery<Test>> batteries;
            if (storedBatchTests.TryGetValue(tempDevicePath, out batteries)
                && batteries.ContainsKey(testName))
            {
                deviceKey = tempDevicePath;
            }

            // TryGetValue leaves batteries null when the device is unknown, so an unknown testName
            // leaves the map untouched. When the last battery of a device is removed, the device
            // entry is dropped too, which keeps HasBatchData accurate.
            if (batteries != null)
            {
                batteries.Remove(testName);
                if (batteries.Count > 0)
                {
                    storedBatchTests[deviceKey] = batteries;
                }
                else
                {
                    storedBatchTests.Remove(deviceKey);
                }
            }
        }

        private void LoadDeviceStoredBatchData(string path)
        {
            // The last path segment is the device folder name, e.g. "<root>\DevA" gives "DevA".
            var deviceKey = path.Split(Path.DirectorySeparatorChar).Last();
            if (string.IsNullOrEmpty(deviceKey))
            {
                return;
            }

            var storedTests = new Dictionary<string, TestBattery<Test>>();
            var filesToProcess = GetFilesToProcess(path);
            // Only files whose extension is ".xml" (in any letter case) are considered here.
            if (!filesToProcess.Any())
            {
                return;
            }

            foreach (var file in filesToProcess)
            {
                var fileName = Path.GetFileName(file);
                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }

                var doc = LoadDocumentFromTextReaderWriterFactory(file, new PlainTextReaderWriterFactory());
                if (doc == null)
                {
                    continue;
                }

                var audiometries = new List<Audiometry>(AudData2Converter.FindAudiometries(doc.Root));
                if (!audiometries.Any())
                {
                    // A readable XML file that holds no audiometry is deleted from disk, and its
                    // folder is removed as well if that leaves it empty.
                    DeleteNonIxtadorAmtasDataFile(file);
                    continue;
                }

                foreach (var audiometry in audiometries)
                {
                    // Every loaded audiometry is tagged with the same instrument description,
                    // whatever the file contains.
                    audiometry.InstrumentDescription = ShortText.Convert(Properties.Resources.FlexPhrase);
                }

                var sessionInfo = AudData2Converter.FindSessionInfo(doc.Root);
                var demographics = AudData2Converter.FindPatientDemographics(doc.Root);
                var sessionId = AudData2Converter.FindSessionGuid(doc.Root);

                // Builds the composite key, e.g. device "DevA" and file "s1.xml" give
                // "DevA\s1.xml".
                var batteryKey = deviceKey + Path.DirectorySeparatorChar + fileName;
                var battery = new TestBattery<Test>(audiometries, sessionInfo, demographics, sessionId);

                storedTests.Add(batteryKey, battery);
            }

            // The device entry is replaced as a whole, and only when at least one battery parsed.
            if (storedTests.Count > 0)
            {
                storedBatchTests[deviceKey] = storedTests;
            }
        }

        #region Load Default Values
        /// <summary>
        /// Tries the given factory first. Only XmlException and CryptographicException are caught
        /// and logged; any other exception goes to the caller. A failed plain-text read is retried
        /// once with the crypto factory, and that retry does not recurse again because its factory
        /// is not PlainTextReaderWriterFactory. Returns null when both attempts fail, and the
        /// caller then skips the file.
        /// </summary>
        private static XDocument LoadDocumentFromTextReaderWriterFactory(string file, ITextReaderWriterFactory readerWriterFactory)
        {
            XDocument document = null;

            TextReader reader = null;
            try
            {
                reader = readerWriterFactory.CreateTextReader(file, false);
                document = XDocument.Load(reader);
            }
            catch (System.Xml.XmlException exception)
            {
                Logger.Error(exception.Message + " Error encountered in " + file + ".");
            }
            catch (System.Security.Cryptography.CryptographicException exception)
            {
                Logger.Error(exception.Message + " Error encountered in " + file + ".");
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            if (document == null && readerWriterFactory is PlainTextReaderWriterFactory)
            {
                document = LoadDocumentFromTextReaderWriterFactory(file, new CryptoTextReaderWriterFactory());
            }

            return document;
        }

        private static List<string> GetFilesToProcess(string path)
        {
            var filePaths = new List<string>();
            foreach (var filePath in Directory.GetFiles(path).ToList())
            {
                if (CanProcessFile(filePath))
                {
                    filePaths.Add(filePath);
                }
            }

            return filePaths;
        }

        private static bool CanProcessFile(string file)
        {
            var fileInfo = new FileInfo(file);
            // Extensions are lowercased before the comparison, so "A.XML" passes. A file with no
            // extension yields an empty string and is rejected.
            return fileInfo.Extension.ToLowerInvariant().Equals(XmlFileExtension);
        }

        #endregion

        #region LoadZippedFiles
        /// <summary>
        /// Wraps the import so that any exception, including zip or file-system errors, is logged
        /// and reported as false rather than thrown.
        /// </summary>
        public bool LoadBatchTransferFileTests()
        {
            try
            {
                return LoadZippedBatchFileTests();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }

        }

        /// <summary>
        /// Returns false when the dialog is cancelled or the archive fails validation. Otherwise it
        /// copies the archive into storage, extracts it, deletes the copy and reloads all batch
        /// data.
        /// </summary>
        private bool LoadZippedBatchFileTests()
        {
            if ((openFileDialogService == null) || (!openFileDialogService.ShowDialog()))
            {
                return false;
            }

            var fileName = openFileDialogService.FileName;
            // The archive is placed directly under the storage root using only its file name, e.g.
            // "C:\in\DevA 01.IXTADOR" becomes "<root>\DevA 01.IXTADOR".
            var destinationBatchFile = batchDataStoragePath + Path.DirectorySeparatorChar + fileName.Split(Path.DirectorySeparatorChar).Last();
            PublishUnzipAttempt(fileName.Split(Path.DirectorySeparatorChar).Last());

            if (!ContainsBatchData(fileName))
            {
                return false;
            }

            // If a file with that name already sits in storage, the source is not moved, and the
            // existing storage file is the one extracted and then deleted.
            if (!File.Exists(destinationBatchFile))
            {
                File.Move(fileName, destinationBatchFile);
            }
            using (var zip = ZipFile.Read(destinationBatchFile))
            {
                // The folder is named after the first space-separated token of the file name, e.g.
                // "DevA 01.IXTADOR" extracts into "<root>\DevA", so several transfers from one
                // device share a folder. DoNotOverwrite keeps any files already there.
                var extractToLocation = batchDataStoragePath + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(fileName).Split(' ').First();
                zip.Encryption = EncryptionAlgorithm.PkzipWeak;
                zip.Password = ZipUtil.AmtasZipPassword;
                zip.ExtractAll(extractToLocation, ExtractExistingFileAction.DoNotOverwrite);
                Logger.Info("Imported " + fileName +  " to " + extractToLocation);
            }
            // Removes the moved archive; the source file was moved rather than copied, so no copy
            // remains at its original location.
            File.Delete(destinationBatchFile);

            // Reloading rebuilds the whole map, so new batteries appear through
            // BatchTestBatteries.
            LoadBatchData();

            return true;
        }

        /// <summary>
        /// Extracts the archive next to the source file into a folder named after it, e.g.
        /// "C:\in\DevA 01.IXTADOR" gives "C:\in\DevA 01". It rejects the archive if that folder
        /// does not exist after extraction or holds any non-XML file, and it removes the trial
        /// folder in both the reject and accept cases.
        /// </summary>
        private bool ContainsBatchData(string sourceFileName)
        {
            using (var zip = ZipFile.Read(sourceFileName))
            {
                var extractToLocation = Path.GetDirectoryName(sourceFileName) + Path.DirectorySeparatorChar+ Path.GetFileNameWithoutExtension(sourceFileName);
                zip.Encryption = EncryptionAlgorithm.PkzipWeak;
                zip.Password = ZipUtil.AmtasZipPassword;
                zip.ExtractAll(extractToLocation, ExtractExistingFileAction.DoNotOverwrite);
                // An archive with no entries creates no folder, so it is rejected here.
                if (!Directory.Exists(extractToLocation))
                {
                    PublishImportRejectedError(sourceFileName);
                    return false;
                }
                var files = Directory.GetFiles(extractToLocation).ToList();
                foreach (var filePath in files)
                {
                    // One non-XML file rejects the whole archive. Subfolders are not inspected,
                    // and CleanUnzippedDirectory deletes only top-level files before removing the
                    // folder.
                    if (!CanProcessFile(filePath))
                    {
                        PublishImportRejectedError(sourceFileName);
                        CleanUnzippedDirectory(extractToLocation);
                        return false;
                    }
                }
                CleanUnzippedDirectory(extractToLocation);
            }

            return true;
        }

        private void PublishImportRejectedError(string sourceFileName)
        {
            Logger.Info(sourceFileName + " : " + Properties.Resources.BatchTransferImportWasRejectedError);
        }

        private static void PublishUnzipAttempt(string sourceFileName)
        {
            Logger.Info("Attempting to unzip " + sourceFileName);
        }

        private void CleanUnzippedDirectory(string extractedFilesDir)
        {
            var filesToDelete = Directory.GetFiles(extractedFilesDir).ToList();
            foreach (var file in filesToDelete)
            {
                File.Delete(file);
            }
            Directory.Delete(extractedFilesDir);
        }

        /// <summary>
        /// Handles a readable XML file without audiometry by deleting the file and then its folder
        /// if that folder is now empty. A blank path is ignored.
        /// </summary>
        private static void DeleteNonIxtadorAmtasDataFile(string file)
        {
            if (string.IsNullOrWhiteSpace(file))
            {
                return;
            }

            DeleteRejectedFile(file);
            DeleteEmptyDirectory(file);
        }

        private static void DeleteRejectedFile(string file)
        {
            if (!File.Exists(file))
            {
                return;
            }

            var fileInfo = new FileInfo(file);
            var message = string.Format(Properties.Resources.SingleFileImportWasRejectedError, fileInfo.Name);
            Logger.Info(message ?? "");

            try
            {
                File.Delete(file);
            }
            catch (IOException ex)
            {
                Logger.Error(ex);
            }
        }

        private static void DeleteEmptyDirectory(string file)
        {
            var fileInfo = new FileInfo(file);
            var directoryName = fileInfo.DirectoryName ?? string.Empty;
            // Deletion is skipped when the name is empty, ends with "Local", or the folder still
            // contains files, so only an emptied device folder is removed.
            if (DirectoryIsValidForDeletion(directoryName))
            {
                return;
            }

            try
            {
                Directory.Delete(directoryName);
            }
            catch (IOException ex)
            {
                Logger.Error(ex);
            }
        }

        private static bool DirectoryIsValidForDeletion(string directoryName)
        {
            // Returns true for the cases where the folder must be kept; DeleteEmptyDirectory
            // returns early when this is true.
            return string.IsNullOrEmpty(directoryName) || directoryName.EndsWith("Local") || Directory.GetFiles(directoryName).Any();
        }

        #endregion

        /// <summary>
        /// Both collections start with the six shared data columns; AssignedColumns adds an
        /// unassign button column and UnassignedColumns adds a delete button column.
        /// </summary>
        private void SetupColumns()
        {
            AssignedColumns = new ObservableCollection<BatchDataGridViewColumn>();
            UnassignedColumns = new ObservableCollection<BatchDataGridViewColumn>();

            foreach (var column in BatchDataGridViewColumns)
            {
                AssignedColumns.Add(column);
                UnassignedColumns.Add(column);
            }

            AssignedColumns.Add(new BatchDataGridViewColumn
            {
                Header = Properties.Resources.UnassignPhrase,
                Width = 100,
                TemplateName = "UnassignTestBatteryButtonTemplate"
            });

            UnassignedColumns.Add(new BatchDataGridViewColumn
            {
                Header = Properties.Resources.DeletePhrase,
                Width = 100,
                TemplateName = "DeleteTestBatteryButtonTemplate"
            });
        }

        /// <summary>
        /// Resolves a "device\file.xml" key against the storage root to get a full file path.
        /// </summary>
        private string GetDeviceBatchTestFilePath(string fileName)
        {
            return Path.Combine(batchDataStoragePath, fileName);
        }
    }
}
