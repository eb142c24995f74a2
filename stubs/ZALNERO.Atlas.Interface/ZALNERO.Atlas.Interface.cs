// Stand-in for the Atlas interface library (ZALNERO.Atlas.Interface, not in this repository): the contracts
// between the Atlas database, its data service and their clients that the Atlas adapter (ZALNERO.Atlas.Adapter) uses.
// It holds no implementation: the Atlas host hands in the objects behind these interfaces.
using System;

namespace ZALNERO.Atlas.Interface
{
    /// <summary>A remoted object whose lease never runs out.</summary>
    public class EternalMarshalByRefObject : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>A change that the Atlas database reports.</summary>
    public interface IHaveChanged
    {
        int PermissionObjectId { get; }

        string EventInfo { get; }
    }

    public enum SettingScope
    {
        UserLocal,
        Database,
        UserGlobal,
        Application
    }

    public delegate void DatabseSettingsChangedDelegate(object sender, string settingId);

    public delegate void LocalUserSettingsChangedDelegate(object sender, string settingId);

    public delegate void GlobalUserSettingsChangedDelegate(object sender, string settingId);

    public interface ISettingsHelper
    {
        event DatabseSettingsChangedDelegate DatabaseSettingsChanged;

        event LocalUserSettingsChangedDelegate LocalUserSettingsChanged;

        event GlobalUserSettingsChangedDelegate GlobalUserSettingsChanged;

        void SetSetting(object setter, string id, SettingScope scope, object setting);

        T GetSetting<T>(string id, SettingScope scope);

        bool Exists(string id, SettingScope scope);
    }

    public enum Crud
    {
        Update
    }

    public enum PermissionObject
    {
        GlobalSetting = 2048
    }

    public enum ConnectionError
    {
        NoError
    }

    /// <summary>The Atlas database's audit log.</summary>
    public interface IDbLog
    {
        void Info(Crud crud, PermissionObject permissionObject, string objectId);
    }
}
