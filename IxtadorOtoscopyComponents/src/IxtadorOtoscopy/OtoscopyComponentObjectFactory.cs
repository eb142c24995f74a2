using System.ComponentModel.Composition;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorOtoscopy.Model.Components;
using ValbeLia.IxtadorOtoscopy.Models.Components;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.IxtadorOtoscopy
{
    /// <summary>
    /// Exported as IObjectFactory so the reporting host adds it to the factory that reads saved
    /// templates: it rebuilds the otoscopy components and their configurations by their monikers.
    /// </summary>
    [Export(typeof(IObjectFactory))]
    public class OtoscopyComponentObjectFactory : ObjectFactory
    {
        public OtoscopyComponentObjectFactory()
        {
            Add(OtoscopyComponent.Moniker, objectSource => new OtoscopyComponent(objectSource));
            Add(OtoscopyGraphConfiguration.Moniker, objectSource => new OtoscopyGraphConfiguration(objectSource));
            Add(OtoscopyGraphOptions.Moniker, objectSource => new OtoscopyGraphOptions(objectSource));
            Add(OtoscopyTestInformationComponent.Moniker, objectSource => new OtoscopyTestInformationComponent(objectSource));
        }
    }
}
