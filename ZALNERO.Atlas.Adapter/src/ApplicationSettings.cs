/*
 * Reads and writes a flat list of string id/value pairs with XmlSerializer; callers Load, look up
 * or add entries, and Save the whole list back to the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ZALNERO.Atlas.Adapter
{
  /// <summary>
  /// Settings of the application scope: id/value pairs kept in ApplicationSettings.xml beside the program.
  /// </summary>
  public class ApplicationSettings
  {
    private static readonly string FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationSettings.xml");

    [XmlElement("Setting")]
    public List<Setting> Settings { get; set; } = new List<Setting>();

    public static ApplicationSettings Load()
    {
      if (!File.Exists(FileName))
      {
        return new ApplicationSettings();
      }
      using (var stream = File.OpenRead(FileName))
      {
        return (ApplicationSettings) new XmlSerializer(typeof(ApplicationSettings)).Deserialize(stream);
      }
    }

    public bool Contains(string id)
    {
      return Settings.Any(s => s.Id == id);
    }

    public object this[string id]
    {
      // First throws InvalidOperationException for an unknown id, so check Contains first; with
      // duplicate ids the earliest entry wins, and Add does not prevent duplicates.
      get { return Settings.First(s => s.Id == id).Value; }
      // A value that is not a string throws InvalidCastException; null is stored as null.
      set { Settings.First(s => s.Id == id).Value = (string) value; }
    }

    public void Add(Setting setting)
    {
      Settings.Add(setting);
    }

    public void Save()
    {
      using (var stream = File.Create(FileName))
      {
        new XmlSerializer(typeof(ApplicationSettings)).Serialize(stream, this);
      }
    }
  }

  public class Setting
  {
    /// <summary>
    /// XmlSerializer needs this parameterless constructor.
    /// </summary>
    public Setting()
    {
    }

    public Setting(string id, string value)
    {
      Id = id;
      Value = value;
    }

    [XmlAttribute]
    public string Id { get; set; }

    [XmlAttribute]
    public string Value { get; set; }
  }
}
