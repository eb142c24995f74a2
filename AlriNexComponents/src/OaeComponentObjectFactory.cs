using System.ComponentModel.Composition;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.AlriNex.Models.Components
{
    /// <summary>
    /// Exported through MEF as an IObjectFactory, so the report manager's factory can rebuild the
    /// OAE blocks of a saved template. Their configuration types are registered by the report
    /// manager's own factory.
    /// </summary>
    [Export(typeof(IObjectFactory))]
    public class OaeComponentObjectFactory : ObjectFactory
    {
        public OaeComponentObjectFactory()
        {
            Add(OaeTestInformationComponent.Moniker, objectSource => new OaeTestInformationComponent(objectSource));
        }
    }
}
