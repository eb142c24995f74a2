/*
 * Tests SettingsHelper over a host ApplicationSettingsBase and, optionally, an adapter. User-local
 * values live in the host settings and raise LocalUserSettingsChanged with the sender and the
 * setting id. Application values are written to ApplicationSettings.xml in the base directory, so
 * a new helper reads them back. Changes raised on the adapter's DataChanged event are filtered
 * before DatabaseSettingsChanged fires.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Adapter.Listener;
using ZALNERO.Atlas.Interface;
using Xunit;

namespace ZALNERO.Atlas.Adapter.Tests
{
  public class SettingsHelperTests
  {
    // A host's user settings, as its Settings.settings would generate them.
    private class HostSettings : ApplicationSettingsBase
    {
      [UserScopedSetting]
      [DefaultSettingValue("")]
      public string Frequencies
      {
        get { return (string) this["Frequencies"]; }
        set { this["Frequencies"] = value; }
      }
    }

    /// <summary>
    /// A minimal adapter whose only job is to raise DataChanged when the test asks.
    /// </summary>
    private class Adapter : IAtlasAdapter
    {
      public event EventHandler<IHaveChanged> DataChanged;
      public Entities Entities { get { return null; } }
      public ConnectionError ConnectionError { get { return ConnectionError.NoError; } }

      public void Raise(IHaveChanged change)
      {
        // Called only after a helper has been built over this adapter.
        DataChanged(this, change);
      }
    }

    [Fact]
    public void UserLocalKeepsAValueOfAnotherTypeAndReportsTheChange()
    {
      var helper = new SettingsHelper(new HostSettings(), (IAdapterModel) null);
      var changes = new List<string>();
      helper.LocalUserSettingsChanged += (sender, id) => changes.Add(sender + ":" + id);

      // An int[] is stored under a setting declared as string. It is expected to read back as
      // int[] and to report "audiogram:Frequencies", that is, the sender then the id.
      helper.SetSetting("audiogram", "Frequencies", SettingScope.UserLocal, new[] { 250, 1000, 4000 });

      Assert.Equal(new[] { 250, 1000, 4000 }, helper.GetSetting<int[]>("Frequencies", SettingScope.UserLocal));
      Assert.Equal(new[] { "audiogram:Frequencies" }, changes);
    }

    [Fact]
    public void UserLocalRefusesAnotherTypeOnReadAndAnUnknownSetting()
    {
      var helper = new SettingsHelper(new HostSettings(), (IAdapterModel) null);
      helper.SetSetting(this, "Frequencies", SettingScope.UserLocal, new[] { 250 });

      // Reading the int[] as List<int> throws even though the values match, and writing the
      // undeclared "Volume" throws too.
      Assert.Throws<Exception>(() => helper.GetSetting<List<int>>("Frequencies", SettingScope.UserLocal));
      Assert.Throws<Exception>(() => helper.SetSetting(this, "Volume", SettingScope.UserLocal, 3));
      Assert.False(helper.Exists("Volume", SettingScope.UserLocal));
    }

    [Fact]
    public void ApplicationSettingsAreKeptForTheNextStart()
    {
      // The file is deleted in finally, so other runs start without a saved Port.
      var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationSettings.xml");
      try
      {
        new SettingsHelper(new HostSettings(), (IAdapterModel) null).SetSetting(this, "Port", SettingScope.Application, 4711);

        // A fresh helper still reads 4711, so the value came from the file and not from the first
        // helper's memory.
        var helper = new SettingsHelper(new HostSettings(), (IAdapterModel) null);
        Assert.Equal(4711, helper.GetSetting<int>("Port", SettingScope.Application));
        Assert.True(helper.Exists("Port", SettingScope.Application));
        Assert.False(helper.Exists("Host", SettingScope.Application));
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void OnlyGlobalSettingChangesOfTheDatabaseAreReported()
    {
      var adapter = new Adapter();
      var helper = new SettingsHelper(new HostSettings(), adapter, null);
      var changes = new List<string>();
      helper.DatabaseSettingsChanged += (sender, id) => changes.Add(id);

      // Only the change with PermissionObjectId 2048 is expected to be reported, with its
      // EventInfo as the id; the one with 16 is dropped.
      adapter.Raise(new Log { PermissionObjectId = 2048, EventInfo = "ReportLanguage" });
      adapter.Raise(new Log { PermissionObjectId = 16, EventInfo = "Patient" });

      Assert.Equal(new[] { "ReportLanguage" }, changes);
    }
  }
}
