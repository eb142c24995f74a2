/*
 * Base for configuration classes: subclasses call RaiseConfigurationUpdated to fire the
 * parameterless ConfigurationUpdated event, which is skipped when no handler is subscribed.
 */
using System;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    /// base class for all configurations
    /// </summary>
    public class Configuration : NotifyPropertyChanged
    {
        public event Action ConfigurationUpdated;

        protected void RaiseConfigurationUpdated()
        {
            ConfigurationUpdated?.Invoke();
        }
    }
}
