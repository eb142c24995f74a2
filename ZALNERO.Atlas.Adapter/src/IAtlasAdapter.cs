using System;
using ZALNERO.Atlas.Adapter.DataService;
using ZALNERO.Atlas.Interface;

namespace ZALNERO.Atlas.Adapter
{
  /// <summary>
  /// The connection to the Atlas data service that the host hands to SettingsHelper: its entity context,
  /// whether it is connected, and the changes that the database reports.
  /// </summary>
  public interface IAtlasAdapter
  {
    event EventHandler<IHaveChanged> DataChanged;
    Entities Entities { get; }
    ConnectionError ConnectionError { get; }
  }

  /// <summary>A host model that holds the Atlas adapter.</summary>
  public interface IAdapterModel
  {
    IAtlasAdapter Adapter { get; }
  }
}
