/*
 * Keeps an in-memory cache of batch tests read from .APX files in one configured folder, and lets
 * the UI list and delete them. LoadBatchData clears the cache and rescans the folder.
 * TympStarProConverter turns each file into a TestBattery, which is stored under its file name and
 * grouped under the folder's last path segment. BatchTestBatteries loads on first use when the
 * cache is empty and flattens the groups into one dictionary. DeleteBatchData removes both the
 * file and its cache entry, and the constructor also builds the two column lists a batch grid
 * binds to.
 */
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
  public class AllegroBatchDataManager : IBatchDataManager
  {
    private const string DateTimeFormat = "MM-dd-yyyy HH-mm-ss";
    private readonly string batchDataStoragePath;
    public const string Moniker = "AllegroBatchData";
    /// <summary>
    /// Outer key is the last segment of the storage folder path and inner key is the .APX file
    /// name; LoadDeviceStoredBatchData fills it and RemoveTestFromStoredBatchTests prunes it,
    /// dropping an outer entry once its inner dictionary is empty.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, TestBattery<Test>>> storedBatchTests;

    private readonly IFileNameDialogService openFileDialogService;
    /// <summary>
    /// CanProcessFile matches this case-sensitively in exactly two spellings, as written and in
    /// lower case.
    /// </summary>
    private static string fileExtension = ".APX";
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private ObservableCollection<BatchDataGridViewColumn> assignedColumns;
    private ObservableCollection<BatchDataGridViewColumn> unassignedColumns;

    /// <summary>
    /// Static definitions shared by every list; SetupColumns puts these same instances into both
    /// the assigned and unassigned lists, so changing a property on one column object shows in both
    /// lists.
    /// </summary>
    private static readonly List<BatchDataGridViewColumn> BatchDataGridViewColumns = new List<BatchDataGridViewColumn>
    {
      new BatchDataGridViewColumn
      {
        Width = 155,
        BindingFieldName = "TestDate",
        TemplateName = "AmtasCellTemplateTestDate",
        Header = Resources.TestDatePhrase
      },
      new BatchDataGridViewColumn
      {
        Width = 80,
        BindingFieldName = "PatientId",
        TemplateName = "AmtasCellTemplatePatientId",
        Header = Resources.PatientIdPhrase
      },
      new BatchDataGridViewColumn
      {
        Width = 155,
        BindingFieldName = "InstrumentSerialNumber",
        TemplateName = "AllegroCellTemplateInstrumentSerialNumber",
        Header = Resources.InstrumentSNPhrase
      },
      new BatchDataGridViewColumn
      {
        Width = 80,
        BindingFieldName = "TestGeneralAttribute1",
        TemplateName = "AllegroCellTemplateGeneralAttribute1",
        Header = Resources.TympDotPhrase
      },
      new BatchDataGridViewColumn
      {
        Width = 80,
        BindingFieldName = "TestGeneralAttribute2",
        TemplateName = "AllegroCellTemplateGeneralAttribute2",
        Header = Resources.ReflexPhrase
      }
    };

    /// <summary>
    /// Runs once, before the type is first used, so every caller of Instance gets the same manager;
    /// the Configuration singleton must be readable at that point.
    /// </summary>
    static AllegroBatchDataManager()
    {
      Instance = new AllegroBatchDataManager(IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.TympanometryConfiguration);
    }

    private AllegroBatchDataManager(ITympanometryConfiguration config)
    {
      batchDataStoragePath = ConfigurationUtil.AllegroBatchDataPath;
      // Creates the folder if it is absent and does nothing if it already exists, so scans and
      // deletes find it in place.
      Directory.CreateDirectory(batchDataStoragePath);

      var openFileDialog = new OpenFileDialogService();
      openFileDialog.Filter = "APX Files (.APX)|*.APX";
      this.openFileDialogService = openFileDialog;

      this.unassignedColumns = new ObservableCollection<BatchDataGridViewColumn>();
      this.assignedColumns = new ObservableCollection<BatchDataGridViewColumn>();
      this.storedBatchTests = new Dictionary<string, Dictionary<string, TestBattery<Test>>>();

      // A failure while building the columns is only logged so construction still completes; the
      // lists may then be empty or only partly filled.
      try
      {
        this.SetupColumns();
      }
      catch (Exception ex)
      {
        Logger.Error(ex.Message);
      }
    }

    /// <summary>
    /// The internal setter lets code in this assembly replace the singleton.
    /// </summary>
    public static AllegroBatchDataManager Instance { get; internal set; }

    /// <summary>
    /// True only when at least one group holds at least one battery; reading it never loads, so it
    /// stays false until LoadBatchData or BatchTestBatteries has run.
    /// </summary>
    public bool HasBatchData => this.storedBatchTests.Values.Any(v => v.Any());

    public ObservableCollection<BatchDataGridViewColumn> UnassignedColumns
    {
      get => this.unassignedColumns;
      set => this.unassignedColumns = value;
    }

    public ObservableCollection<BatchDataGridViewColumn> AssignedColumns
    {
      get => this.assignedColumns;
      set => this.assignedColumns = value;
    }

    public Dictionary<string, TestBattery<Test>> BatchTestBatteries
    {
      get
      {
        var testBatteries = new Dictionary<string, TestBattery<Test>>();
        // Loads only when nothing is cached; if the folder yields no batteries the cache stays
        // empty, and every later read rescans the folder.
        if (!this.storedBatchTests.Any())
          this.LoadBatchData();
        foreach (var kvp in this.storedBatchTests)
        {
          if (kvp.Value == null || !kvp.Value.Any())
            continue;
          foreach (var testBatteryKvp in kvp.Value)
          {
            // On a file name found in more than one group the first one seen wins; the returned
            // dictionary is new but holds the same TestBattery objects as the cache.
            if (!testBatteries.ContainsKey(testBatteryKvp.Key))
            {
              testBatteries.Add(testBatteryKvp.Key, testBatteryKvp.Value);
            }
          }
        }
        return testBatteries;
      }
    }

    public void LoadBatchData()
    {
      if (string.IsNullOrEmpty(this.batchDataStoragePath) || !Directory.Exists(this.batchDataStoragePath))
        return;

      // Cleared before reloading so batteries whose files disappeared from the folder do not
      // linger.
      this.storedBatchTests.Clear();
      this.LoadDeviceStoredBatchData(this.batchDataStoragePath);
    }

    private void LoadDeviceStoredBatchData(string path)
    {
      // For a path ending in ...\Batch the group key is Batch; a path ending in a separator yields
      // an empty last segment and nothing is loaded.
      var deviceSerialNumber = path.Split(Path.DirectorySeparatorChar).Last();
      if (string.IsNullOrEmpty(deviceSerialNumber))
        return;

      var batteriesAndTests = new Dictionary<string, TestBattery<Test>>();
      var filesToProcess = GetFilesToProcess(path);
      if (!filesToProcess.Any())
        return;

      foreach (var filePath in filesToProcess)
      {
        var fileName = Path.GetFileName(filePath);
        if (string.IsNullOrEmpty(fileName)) continue;

        // Files the converter returns null for are skipped; Add cannot collide because one
        // directory listing holds each file name once.
        var battery = this.BuildFromBytes(fileName);
        if (battery == null) continue;
        batteriesAndTests.Add(fileName, battery);
      }

      // An empty result stores no group at all, which keeps HasBatchData false.
      if (batteriesAndTests.Count > 0)
      {
        this.storedBatchTests[deviceSerialNumber] = batteriesAndTests;
      }
    }

    /// <summary>
    /// Reads from the configured batch folder rather than from any path argument, so the bare file
    /// name must locate the file there.
    /// </summary>
    public TestBattery<Test> BuildFromBytes(string fileName)
    {
      return TympStarProConverter.FindTestsFromApx(ConfigurationUtil.AllegroBatchDataPath, fileName);
    }

    public void DeleteBatchData(string testName)
    {
      // testName is the file name used as the cache key; blank or whitespace input returns without
      // touching disk or cache.
      if (string.IsNullOrWhiteSpace(testName)) return;

      // The file goes first, then the cache entry; a file that is already gone is skipped and the
      // cache is still pruned, but if File.Delete throws the cache entry stays.
      this.DeleteBatchDataFile(testName);
      this.RemoveTestFromStoredBatchTests(testName);
    }

    private void DeleteBatchDataFile(string testName)
    {
      var filePath = GetDeviceBatchTestFilePath(testName);
      if (File.Exists(filePath))
      {
        File.Delete(filePath);
      }
    }

    private void RemoveTestFromStoredBatchTests(string testName)
    {
      // When no group holds the name, FirstOrDefault gives a default pair whose null key becomes
      // an empty string; no group is ever stored under that key, so TryGetValue fails,
      // batchTestDic stays null and nothing changes.
      var deviceSerialNumber = string.Empty;
      // The key is the folder entry whose batteries include the given file name.
      var subPath = this.storedBatchTests.FirstOrDefault(kvp => kvp.Value != null && kvp.Value.ContainsKey(testName)).Key ?? string.Empty;
      Dictionary<string, TestBattery<Test>> batchTestDic;
      if (this.storedBatchTests.TryGetValue(subPath, out batchTestDic))
      {
        if (batchTestDic.ContainsKey(testName))
        {
          deviceSerialNumber = subPath;
        }
      }

      if (batchTestDic != null)
      {
        batchTestDic.Remove(testName);
        // A group left empty is removed so HasBatchData and BatchTestBatteries no longer see it.
        if (batchTestDic.Count > 0)
        {
          this.storedBatchTests[deviceSerialNumber] = batchTestDic;
        }
        else
        {
          this.storedBatchTests.Remove(deviceSerialNumber);
        }
      }
    }

    private static List<string> GetFilesToProcess(string path)
    {
      var filesToProcess = new List<string>();
      var files = Directory.GetFiles(path).ToList();
      foreach (var file in files)
      {
        if (CanProcessFile(file))
          filesToProcess.Add(file);
      }

      return filesToProcess;
    }

    private static bool CanProcessFile(string file)
    {
      // For example a.APX and a.apx pass, while a.Apx does not.
      if (file.EndsWith(fileExtension) || file.EndsWith(fileExtension.ToLower()))
        return true;
      return false;
    }

    private void SetupColumns()
    {
      this.AssignedColumns = new ObservableCollection<BatchDataGridViewColumn>();
      this.UnassignedColumns = new ObservableCollection<BatchDataGridViewColumn>();

      // Each list ends with six columns: the five shared definitions plus one button column,
      // unassign for the assigned list and delete for the unassigned list.
      foreach (var column in BatchDataGridViewColumns)
      {
        AssignedColumns.Add(column);
        UnassignedColumns.Add(column);
      }

      AssignedColumns.Add(new BatchDataGridViewColumn { Header = Resources.UnassignPhrase, Width = 100, TemplateName = "UnassignTestBatteryButtonTemplate" });
      UnassignedColumns.Add(new BatchDataGridViewColumn { Header = Resources.DeletePhrase, Width = 100, TemplateName = "DeleteTestBatteryButtonTemplate" });
    }

    private string GetDeviceBatchTestFilePath(string fileName)
    {
      // Files are looked up directly in the storage folder, matching GetFiles, which lists only
      // its top-level files.
      return Path.Combine(batchDataStoragePath, fileName);
    }

    public event Action<Dictionary<string, TestBattery<Test>>> BatchTestBatteryAdded;
    public event Action<List<ITest>> BatchTestsAdded;
  }
}
