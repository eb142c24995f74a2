/*
 * Reads, writes and checks named settings in four scopes. These are local user settings in a
 * SettingsBase, global settings in the database reached through the adapter's Entities,
 * application settings from ApplicationSettings, and a user-global scope that only raises an event
 * when set. A switch on SettingScope sends each call to that scope's getter or existence check.
 * Values are written and parsed with the invariant culture, so they read back the same under any
 * locale. A successful write raises the changed event for its scope, and the three-argument
 * constructor also relays database change notifications as DatabaseSettingsChanged.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Adapter
{
  #region SettingsHelper

  public class SettingsHelper : ISettingsHelper
  {
    /// <summary>
    /// Backing store for the UserLocal scope; its Properties decide which ids exist and which type
    /// each one has.
    /// </summary>
    private readonly SettingsBase settings;
    /// <summary>
    /// Loaded once in the constructor; Application writes update this copy and save it, and
    /// Application reads come from it.
    /// </summary>
    private readonly ApplicationSettings appSettings;
    /// <summary>
    /// Only one of model and adapter is set, depending on the constructor used; Adapter prefers
    /// adapter and otherwise reads model.Adapter.
    /// </summary>
    private readonly IAdapterModel model;
    private readonly IAtlasAdapter adapter;

    public event DatabseSettingsChangedDelegate DatabaseSettingsChanged;
    public event LocalUserSettingsChangedDelegate LocalUserSettingsChanged;
    public event GlobalUserSettingsChangedDelegate GlobalUserSettingsChanged;

    /// <summary>
    /// Optional; when it is null, database writes are not logged.
    /// </summary>
    private readonly IDbLog dbLog;

    #region Constructors

    /// <summary>
    /// With this constructor adapter stays null, so every database call goes through model.Adapter,
    /// read afresh each time.
    /// </summary>
    public SettingsHelper(SettingsBase settings, IAdapterModel model)
    {
      this.settings = settings;
      this.model = model;
      appSettings = ApplicationSettings.Load();
    }

    public SettingsHelper(SettingsBase settings, IAtlasAdapter atlasAdapter)
    {
      this.settings = settings;
      adapter = atlasAdapter;
      appSettings = ApplicationSettings.Load();
    }

    /// <summary>
    /// Only this constructor subscribes to DataChanged, so external database changes are relayed
    /// only when a dbLog is supplied.
    /// </summary>
    public SettingsHelper(SettingsBase settings, IAtlasAdapter adapter, IDbLog dbLog)
      : this(settings, adapter)
    {
      this.dbLog = dbLog;
      Adapter.DataChanged += Adapter_DataChanged;
    }

    #endregion

    #region Event Handlers

    private void Adapter_DataChanged(object sender, IHaveChanged data)
    {
      // Relays only entries whose PermissionObjectId is 2048, passing EventInfo as the setting id;
      // null data and other entries are ignored.
      if ((data != null) && (data.PermissionObjectId == 2048) && (DatabaseSettingsChanged != null))
      {
        DatabaseSettingsChanged(sender, data.EventInfo);
      }
    }

    #endregion

    #region Public Properties

    public IAtlasAdapter Adapter
    {
      get { return adapter ?? model.Adapter; }
    }

    #endregion

    #region ISettingsHelper Members

    /// <summary>
    /// Static, so it reloads ApplicationSettings on every call. A stored SelectedCulture such as
    /// "de-DE" sets the language, while date and number formats stay those of the current culture.
    /// Without that entry it returns CurrentUICulture.
    /// </summary>
    public static CultureInfo Culture
    {
      get
      {
        var appSettings = ApplicationSettings.Load();
        return appSettings.Contains("SelectedCulture")
                 ? new CultureInfo((string) appSettings["SelectedCulture"])
                   {
                     DateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat,
                     NumberFormat = CultureInfo.CurrentCulture.NumberFormat
                   }
                 : CultureInfo.CurrentUICulture;
      }
    }


    /// <summary>
    /// Writes setting into the given scope, then raises that scope's event with setter as sender
    /// and id as the name. An unknown id throws in UserLocal and Database, while Application adds a
    /// new entry.
    /// </summary>
    public void SetSetting(object setter, string id, SettingScope scope, object setting)
    {
      switch (scope)
      {
        case SettingScope.UserLocal:

          if (settings.Properties.Cast<SettingsProperty>().Where(x => x.Name == id).FirstOrDefault() is SettingsProperty prop)
          {
            // When the runtime type matches exactly, the value is stored as it is. A null setting
            // throws NullReferenceException at GetType.
            if (prop.PropertyType == setting.GetType())
            {
              settings[prop.Name] = setting; // Type is right, just assign it.
              settings.Save();      // expensive but correct - choose performance if set is often}
            }
            else if (prop.PropertyType == typeof(string))
            {
              // A string-typed property can hold any serializable object, stored as the
              // type-tagged Base64 text that GetSettingUserLocal reads back with
              // DeserializeFromString.
              settings[prop.Name] = SerializeToString(setting); // convert it to string first...	    
              settings.Save();
            }
            else
            {
              throw new Exception(string.Format("Setting: {0} could not be updated. Expected type {1}, found {2}", id, prop.PropertyType, setting.GetType()));
            }

            // Raised only after a successful save; a type mismatch throws before this point.
            if (LocalUserSettingsChanged != null)
            {
              LocalUserSettingsChanged(setter, id);
            }
          }
          else
          {
            throw new Exception(string.Format("Setting: {0} could not be updated. Setting does not exist.", id));
          }
          break;

        case SettingScope.Database:

          // lets find if this Setting is defined within the Database...
          var dbSetting = Adapter.Entities.GlobalSettings.Where(gs => gs.Name == id).FirstOrDefault();

          // A missing row throws rather than being created.
          if (dbSetting != null)
          {

            // Since I can't seem to determine the proper SQL type, just convert to string via IConvertable
            try
            {
              // Stored as invariant text, so 1.5 becomes "1.5" under any locale and
              // GetSettingDatabase parses it back with the same culture.
              dbSetting.Value = System.Convert.ToString(setting, CultureInfo.InvariantCulture);
              // UpdateObject marks the entity modified so SaveChanges sends it; logging and the
              // event follow only after a successful save.
              Adapter.Entities.UpdateObject(dbSetting);
              Adapter.Entities.SaveChanges();
              if (dbLog != null)
              {
                dbLog.Info(Crud.Update, PermissionObject.GlobalSetting, id);
              }
              if (DatabaseSettingsChanged != null)
              {
                DatabaseSettingsChanged(setter, id);
              }
            }
            catch (NotSupportedException)
            {
              // A NotSupportedException from converting or saving is rethrown naming the value's
              // type; other exceptions pass through unchanged.
              throw new NotSupportedException(string.Format("Failed to convert object of type: {0}", setting.GetType()));
            }
          }
          else
          {
            throw new Exception(string.Format("Setting: {0} could not be set. Setting does not exist.", id));
          }
          break;

        // Nothing is stored in this scope; only GlobalUserSettingsChanged is raised.
        case SettingScope.UserGlobal:

          if (GlobalUserSettingsChanged != null)
          {
            if (scope == SettingScope.UserGlobal)
            {
              GlobalUserSettingsChanged(setter, id);
            }
          }
          break;

        // Contains chooses between overwriting and adding, and either way the whole set is saved.
        case SettingScope.Application:
          if (appSettings.Contains(id))
          {
            appSettings[id] = System.Convert.ToString(setting, CultureInfo.InvariantCulture);
          }
          else
          {
            appSettings.Add(new Setting(id, System.Convert.ToString(setting, CultureInfo.InvariantCulture)));
          }
          appSettings.Save();
          break;
        default:
          throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Sends the read to the scope's getter; the UserGlobal getter always throws
    /// NotImplementedException.
    /// </summary>
    public T GetSetting<T>(string id, SettingScope scope)
    {
      switch (scope)
      {
        case SettingScope.Application:
          return GetSettingApplication<T>(id);

        case SettingScope.Database:
          return GetSettingDatabase<T>(id);

        case SettingScope.UserGlobal:
          return GetSettingUserGlobal<T>(id);

        case SettingScope.UserLocal:
          return GetSettingUserLocal<T>(id);

        default:
          throw new NotImplementedException();
      }
    }

    /// <summary>
    /// Same dispatch as GetSetting; UserGlobal always throws NotImplementedException.
    /// </summary>
    public bool Exists(string id, SettingScope scope)
    {
      switch (scope)
      {
        case SettingScope.Application:
          return ExistsApplication(id);

        case SettingScope.Database:
          return ExistsDatabase(id);

        case SettingScope.UserGlobal:
          return ExistsUserGlobal(id);

        case SettingScope.UserLocal:
          return ExistsUserLocal(id);

        default:
          throw new NotImplementedException();
      }
    }

    #endregion

    #region Functionals

    #region Getters

    private T GetSettingApplication<T>(string id)
    {
      // The stored text is parsed with the invariant culture, so "42" read as int gives 42.
      return Convert<T>(appSettings[id]);
    }

    private T GetSettingDatabase<T>(string id)
    {
      T val;
      // Without Entities, or with any connection error, default(T) is returned instead of
      // throwing, so callers cannot tell this apart from a stored default.
      if ((Adapter.Entities != null) && (Adapter.ConnectionError == ConnectionError.NoError))
      {
        var setting = Adapter.Entities.GlobalSettings.Where(setting1 => setting1.Name == id).FirstOrDefault();
        if (setting == null)
        {
          throw new Exception(string.Format("Setting: {0} could not be read. Setting does not exist.", id));
        }
        // Detaching stops the context from tracking the entity that was read, so the read leaves
        // no tracked changes behind.
        Adapter.Entities.Detach(setting);
        try
        {
          // Any conversion failure becomes an InvalidCastException naming T.
          val = Convert<T>(setting.Value);
        }
        catch
        {
          throw new InvalidCastException(string.Format("Failed to convert string to object of type {0}", typeof(T)));
        }
      }
      else
      {
        return default(T);
      }
      return val;
    }

    private T GetSettingUserGlobal<T>(string id)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Mirrors SetSetting. When the property type equals T the value is converted directly, a
    /// string-typed property is deserialized from the tagged Base64 form, and anything else throws.
    /// For T string the first branch applies, so plain strings are never deserialized.
    /// </summary>
    private T GetSettingUserLocal<T>(string id)
    {
      if (settings.Properties.Cast<SettingsProperty>().Where(x => x.Name == id).FirstOrDefault() is SettingsProperty prop)
      {
        if (prop.PropertyType == typeof(T))
        {
          return Convert<T>(settings[id]);
        }
        if (prop.PropertyType == typeof(string))
        {
          return DeserializeFromString<T>(settings[id] as string);
        }
        throw new Exception(string.Format("Setting: {0} could not be read. Expected type {1}, found {2}", id, prop.PropertyType, typeof(T)));
      }
      throw new Exception(string.Format("Setting: {0} could not be read. Setting does not exist.", id));
    }

    #endregion

    #region Exists

    private bool ExistsApplication(string id)
    {
      return appSettings.Contains(id);
    }

    private bool ExistsDatabase(string id)
    {
      // Queries Entities directly, without the Entities or ConnectionError checks that
      // GetSettingDatabase makes.
      return Adapter.Entities.GlobalSettings.Where(setting => setting.Name == id).FirstOrDefault() != null;
    }

    private bool ExistsUserGlobal(string id)
    {
      throw new NotImplementedException();
    }

    private bool ExistsUserLocal(string id)
    {
      // Existence is tested by reading the indexer; any exception, such as one for an unknown
      // property name, gives false.
      try
      {
        var val = settings[id];
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    #endregion

    #endregion

    #region UtilityMethods

    /// <summary>
    /// Serialize any object to string
    /// </summary>
    /// <param name="o">Serializable object</param>
    /// <returns>String</returns>
    /// <remarks>Use binary serialization so internal object info Is preserved.
    /// Binary serialized object is then Base64 encoded to a unicode string.
    /// That string is prepended with assembly qualified type name.
    /// </remarks>
    static string SerializeToString(object o)
    {
      // Prepend with object type info
      var ret = o.GetType().AssemblyQualifiedName + ";";
      using (var stream = new MemoryStream())
      {
        var formatter = new BinaryFormatter();
        formatter.Serialize(stream, o);
        // The result is the assembly-qualified type name, a semicolon, then the Base64 of the
        // binary stream; DeserializeFromString splits at that first semicolon.
        return ret + System.Convert.ToBase64String(stream.ToArray());
      }
    }

    /// <summary>
    /// Deserialize object from string    
    /// </summary>
    /// <typeparam name="T">Will check the type of serialized object is equal to T</typeparam>
    /// <param name="s">Serialized object</param>
    /// <returns>Deserialized object</returns>
    static T DeserializeFromString<T>(string s)
    {
      // Split the string and construct the expected type
      // type name is at index 0, object in serialized binary format is at index 1
      var splits = s.Split(new[] { ';' }, 2);
      // Limiting the split to two parts keeps everything after the first semicolon as the payload.
      // A null s throws NullReferenceException at Split, before this check.
      if (splits.Count() < 2)
      {
        throw new Exception("Deserialization failed. Unexpected format.");
      }

      // An assembly-qualified name lets Type.GetType find types outside the calling assembly; null
      // means the type could not be resolved.
      var type = Type.GetType(splits[0]);
      if (type == null)
      {
        throw new Exception(string.Format("Deserialization failed. Unknown type:{0}", splits[0]));
      }

      // check the type returned is same as we expected
      // can be on a different assembly...
      if (type != typeof(T))
      {
        // Only an exact match passes, so a derived type stored under a base-typed T is rejected.
        throw new Exception(string.Format("Deserialization failed. Expected type {0}, found {1}", typeof(T), type));
      }

      using (var stream = new MemoryStream(System.Convert.FromBase64String(splits[1])))
      {
        var formatter = new BinaryFormatter();
        return (T) formatter.Deserialize(stream);
      }
    }

    /// <summary>
    /// Convert from object to T using culture neutral framework provided mechanism
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="input">objectToBeConverted</param>
    /// <returns>Converted result, type of T</returns>
    static T Convert<T>(object input)
    {
      // ChangeType needs input to implement IConvertible or already be a T. For example "3.5" with
      // T double gives 3.5, and null input throws when T is a value type.
      return (T) System.Convert.ChangeType(input, typeof(T), CultureInfo.InvariantCulture);
    }

    #endregion
  }
  #endregion
}
