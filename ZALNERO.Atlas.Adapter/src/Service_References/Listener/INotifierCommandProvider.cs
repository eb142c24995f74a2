// ReSharper disable CheckNamespace
namespace ZALNERO.Atlas.Adapter.Service_References.Listener
// ReSharper restore CheckNamespace 
{
  /// <summary>
  /// The SQL that a NotifyListener runs: the query that registers the change notification, the query
  /// that is reported when the registration fails, and the query that reads the changed row.
  /// </summary>
  public interface INotifierCommandProvider
  {
    string GetNewRegistrationCommand { get; }
    string GetCommand { get; }
    string GetChangedRecordCommand { get; }
  }
}
