/*
 * Configuration of a table with nothing to set: each constructor gives the same state, an empty
 * item list and the header from the resources, Serialize writes only the moniker and version, and
 * change tracking always reports no change.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.SyriTra.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    /// <summary>
    /// Configuration of the AMCLASS table. The table has no configurable values, so this
    /// configuration holds only a header and an empty item list.
    /// </summary>
    public class AmclassTableConfiguration : NotifyPropertyChanged, IComponentConfiguration
    {
        public const string Moniker = "AmclassTableConfiguration";
        private const string VersionValue = "1.0";

        public AmclassTableConfiguration()
        {
            ConfigurationItems = new List<IConfigurationItem>();
            Header = Resources.AmclassTablePhrase;
        }

        /// <summary>
        /// Neither argument is read; with no stored values, a copy and a deserialized instance both
        /// equal a new default one.
        /// </summary>
        public AmclassTableConfiguration(AmclassTableConfiguration other) : this()
        {
        }

        public AmclassTableConfiguration(IObjectSource objectSource) : this()
        {
        }

        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        public string Header { get; private set; }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public bool IsChanged()
        {
            return false;
        }

        public void ResetIsChanged()
        {
        }

        /// <summary>
        /// Disposes each item before clearing, so the list is empty after Dispose.
        /// </summary>
        public void Dispose()
        {
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }
    }
}
