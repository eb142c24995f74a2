/*
 * Keeps unassigned Corti OAE screener tests in memory and on disk. Tests are keyed by a relative
 * path built from the instrument serial, patient identifier and creation day. That same key is the
 * battery's file location under the storage folder. Loading rebuilds the dictionary from the
 * files. Merging adds new tests in memory and reports the touched groups, and saving then writes
 * those groups back to disk. The same shared column list seeds both grid layouts, and each layout
 * gets its own action column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    /// <summary>
    /// The OAE tests transferred from a Corti screener and not yet assigned to a patient. Tests are
    /// grouped by screener, patient identifier and day; each group is a battery, kept encrypted in
    /// one file under the screener's folder of the batch data repository.
    /// </summary>
    public class CortiBatchDataManager : IBatchDataManager
    {
        private const string FileExtension = ".xml";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both grid layouts share these three columns, and the constructor adds one action column
        /// to each.
        /// </summary>
        private static readonly List<BatchDataGridViewColumn> BatchDataGridViewColumns = new List<BatchDataGridViewColumn>
        {
            new BatchDataGridViewColumn { Width = 150, BindingFieldName = "TestDate", TemplateName = "CortiCellTemplateTestDate", Header = Resources.TestDatePhrase },
            new BatchDataGridViewColumn { Width = 100, BindingFieldName = "PatientId", TemplateName = "CortiCellTemplatePatientId", Header = Resources.PatientIdPhrase },
            new BatchDataGridViewColumn { Width = 150, BindingFieldName = "InstrumentSerialNumber", TemplateName = "CortiCellTemplateInstrumentSerialNumber", Header = Resources.InstrumentSNPhrase },
        };

        private readonly string batchDataStoragePath;
        private readonly ITextReaderWriterFactory readerWriterFactory = new CryptoTextReaderWriterFactory();
        /// <summary>
        /// Each key is a path relative to batchDataStoragePath, such as SN1\P42 followed by the
        /// yyyy-MM-dd date and .xml. The same string names the battery's file.
        /// </summary>
        private readonly Dictionary<string, TestBattery<Test>> batchTestBatteries = new Dictionary<string, TestBattery<Test>>();

        private static CortiBatchDataManager instance;

        public CortiBatchDataManager(string batchDataStoragePath)
        {
            this.batchDataStoragePath = batchDataStoragePath;
            Directory.CreateDirectory(batchDataStoragePath);

            // Each collection is a copy of the shared list, so the button column added next goes
            // only into its own layout.
            AssignedColumns = new ObservableCollection<BatchDataGridViewColumn>(BatchDataGridViewColumns);
            UnassignedColumns = new ObservableCollection<BatchDataGridViewColumn>(BatchDataGridViewColumns);
            AssignedColumns.Add(new BatchDataGridViewColumn { Header = Resources.UnassignPhrase, Width = 100, TemplateName = "UnassignTestBatteryButtonTemplate" });
            UnassignedColumns.Add(new BatchDataGridViewColumn { Header = Resources.DeletePhrase, Width = 100, TemplateName = "DeleteTestBatteryButtonTemplate" });

            LoadBatchData();
        }

        /// <summary>
        /// Created on first access with the configured Corti path, which also creates the folder
        /// and loads the stored batteries.
        /// </summary>
        public static CortiBatchDataManager Instance => instance ??= new CortiBatchDataManager(ConfigurationUtil.CortiBatchDataPath);

        public event Action<Dictionary<string, TestBattery<Test>>> BatchTestBatteryAdded;

        /// <summary>
        /// Returns a copy, so callers cannot add or remove entries; the batteries themselves are
        /// shared.
        /// </summary>
        public Dictionary<string, TestBattery<Test>> BatchTestBatteries => new Dictionary<string, TestBattery<Test>>(batchTestBatteries);

        public bool HasBatchData => batchTestBatteries.Any();

        public ObservableCollection<BatchDataGridViewColumn> AssignedColumns { get; }

        public ObservableCollection<BatchDataGridViewColumn> UnassignedColumns { get; }

        /// <summary>
        /// Reads every stored battery again.
        /// </summary>
        public void LoadBatchData()
        {
            // Clearing first drops batteries whose files are gone, so the dictionary mirrors the
            // folder after the scan.
            batchTestBatteries.Clear();
            foreach (var file in Directory.GetFiles(batchDataStoragePath, "*" + FileExtension, SearchOption.AllDirectories))
            {
                try
                {
                    string xml;
                    using (var reader = readerWriterFactory.CreateTextReader(file))
                    {
                        xml = reader.ReadToEnd();
                    }

                    var tests = SerializableUtil.Deserialize<Test>(xml, SuiteObjectFactory.Instance);
                    // Empty files add no battery, so every stored battery holds at least one test
                    // and CreateBattery's First cannot fail. Tests that are not OAEScreenerTest
                    // are dropped.
                    if (tests != null && tests.Any())
                    {
                        batchTestBatteries[GetBatteryKey(file)] = CreateBattery(tests.OfType<OAEScreenerTest>());
                    }
                }
                catch (Exception exception)
                {
                    // A file that cannot be read or parsed is logged and skipped, so one bad file
                    // does not stop the others from loading.
                    Logger.Error(exception.Message + " Error encountered in " + file + ".");
                }
            }
        }

        /// <summary>
        /// Adds transferred tests to the batch data, each group joining a stored group of the same
        /// screener, patient and day.
        /// </summary>
        public void MergeBatchData(IEnumerable<ITest> tests)
        {
            var added = new Dictionary<string, TestBattery<Test>>();
            foreach (var group in GroupTests(tests))
            {
                // Union drops tests that compare equal, so transferring the same test twice does
                // not duplicate it in the group.
                var merged = batchTestBatteries.TryGetValue(group.Key, out var stored)
                    ? stored.OfType<OAEScreenerTest>().Union(group).ToList()
                    : group.ToList();
                batchTestBatteries[group.Key] = added[group.Key] = CreateBattery(merged);
            }

            // Subscribers receive only the groups touched by this call. The event fires even with
            // an empty dictionary, and nothing is written to disk until SaveBatchData runs.
            BatchTestBatteryAdded?.Invoke(added);
        }

        /// <summary>
        /// Writes the groups the tests belong to, so the batch data outlasts the program.
        /// </summary>
        public void SaveBatchData(IEnumerable<ITest> tests)
        {
            // Only the groups are taken from the tests. Each file is rewritten with the whole
            // stored battery, and a group not yet merged is skipped.
            foreach (var key in GroupTests(tests).Select(g => g.Key))
            {
                if (!batchTestBatteries.TryGetValue(key, out var battery))
                {
                    continue;
                }

                var path = Path.Combine(batchDataStoragePath, key);
                // Creates the serial-number folder the key names, in case this is the screener's
                // first battery.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var writer = readerWriterFactory.CreateTextWriter(path))
                {
                    writer.Write(SerializableUtil.Serialize(battery.ToList()));
                }
            }
        }

        /// <summary>
        /// testName must be a battery key (a relative path); the file and the dictionary entry are
        /// removed together.
        /// </summary>
        public void DeleteBatchData(string testName)
        {
            if (string.IsNullOrWhiteSpace(testName))
            {
                return;
            }

            var path = Path.Combine(batchDataStoragePath, testName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            batchTestBatteries.Remove(testName);
        }

        private static IEnumerable<IGrouping<string, OAEScreenerTest>> GroupTests(IEnumerable<ITest> tests)
        {
            // Tests from the same screener, patient and day share a key. A null serial or
            // identifier becomes "-".
            return tests.OfType<OAEScreenerTest>().GroupBy(t => Path.Combine(
                MakeValidFileName(t.InstrumentSerialNo),
                MakeValidFileName(t.PatientIdentifier1) + " " + t.CreationDate.ToString("yyyy-MM-dd") + FileExtension));
        }

        private string GetBatteryKey(string file)
        {
            // Removes the storage path and any leading separator, giving the same relative key
            // GroupTests builds, so loaded batteries merge with new transfers.
            return file.Substring(batchDataStoragePath.Length).TrimStart(Path.DirectorySeparatorChar);
        }

        private static TestBattery<Test> CreateBattery(IEnumerable<OAEScreenerTest> tests)
        {
            var testList = tests.ToList();
            // The battery's patient identifier is taken from its first test.
            var demographics = new PatientDemographics { Identifier = ShortText.CreateShortText(testList.First().PatientIdentifier1 ?? string.Empty) };
            return new TestBattery<Test>(testList, new ClinicalSessionInfo(), demographics);
        }

        private static string MakeValidFileName(string name)
        {
            var text = string.IsNullOrEmpty(name) ? "-" : name;
            // Each character not allowed in a file name becomes '_', so "A/1" becomes "A_1".
            return Path.GetInvalidFileNameChars().Aggregate(text, (current, c) => current.Replace(c, '_'));
        }
    }
}
