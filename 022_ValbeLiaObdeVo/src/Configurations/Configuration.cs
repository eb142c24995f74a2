using System;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Framework.Property;

namespace ValbeLia.ObdeVo.Configurations
{
    /// <summary>
    /// base class for all configurations
    /// </summary>
    public class Configuration : NotifyPropertyChanged
    {
        /// <summary>
        /// Derived configurations raise this through RaiseConfigurationUpdated.
        /// </summary>
        public event Action ConfigurationUpdated;

        protected void RaiseConfigurationUpdated()
        {
            ConfigurationUpdated?.Invoke();
        }
    }
}
