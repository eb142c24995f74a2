/*
 * Base for configuration models that adds a ConfigurationUpdated event, raised only when a handler
 * is attached.
 */
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class Configuration : NotifyPropertyChanged
    {
        public event System.Action ConfigurationUpdated;

        protected void RaiseConfigurationUpdated()
        {
            if (ConfigurationUpdated != null)
            {
                ConfigurationUpdated();
            }
        }
    }
}
