// Client proxy of the Atlas data service (WCF Data Services): the entity sets that the adapter reads and writes.
using System;
using System.Data.Services.Client;
using System.Data.Services.Common;

namespace ZALNERO.Atlas.Adapter.DataService
{
  public partial class Entities : DataServiceContext
  {
    public Entities(Uri serviceRoot)
      : base(serviceRoot)
    {
      // A key the service does not hold comes back as none, not as its 404.
      IgnoreResourceNotFoundException = true;
    }

    public DataServiceQuery<GlobalSetting> GlobalSettings
    {
      get { return CreateQuery<GlobalSetting>("GlobalSettings"); }
    }
  }

  [DataServiceKey("Name")]
  public partial class GlobalSetting
  {
    public string Name { get; set; }
    public string Value { get; set; }
  }
}
