using System.Collections.Generic;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.SyriTra.Model.Configuration
{
    /// <summary>
    /// Speech audiometry has no configurable values, so this configuration holds only a header and
    /// an item list that the constructors leave empty.
    /// </summary>
    public class SpeechAudiogramConfiguration : ValbeLia.IxtadorCore.Configurations.Configuration, ISpeechAudiogramConfiguration
    {
        /// <summary>
        /// Written as the serializer name and used to recognise this configuration in saved data.
        /// </summary>
        public const string Moniker = "SpeechAudiogramConfiguration";
        private const string VersionValue = "1.0";

        /// <summary>
        /// Constructor
        /// </summary>
        public SpeechAudiogramConfiguration()
        {
            ConfigurationItems = new List<IConfigurationItem>();
            Header = Properties.Resources.SpeechAudiogramProperteisPhrase;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SpeechAudiogramConfiguration(SpeechAudiogramConfiguration other)
        {
            ConfigurationItems = new List<IConfigurationItem>();
            Header = Properties.Resources.SpeechAudiogramProperteisPhrase;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SpeechAudiogramConfiguration(IObjectSource objectSource)
        {
            ConfigurationItems = new List<IConfigurationItem>();
            Header = Properties.Resources.SpeechAudiogramProperteisPhrase;
            
            // No values are provided in speech audiometry
        }

        /// <summary>
        /// ConfigurationItems Property
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        /// <summary>
        /// Header title property
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Serialize the object.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = SpeechAudiogramConfiguration.Moniker;
            // Only the name and version are written, because there are no items to follow them.
            SerializableUtil.WriteVersion(serializer, SpeechAudiogramConfiguration.VersionValue);

            // No items in serialize
        }

        /// <summary>
        /// Returns true if something has been changed
        /// </summary>
        public bool IsChanged()
        {
            // Always false because nothing here can change, and ResetIsChanged has nothing to
            // reset.
            return false;
        }

        /// <summary>
        /// Reset the changed flag.
        /// </summary>
        public void ResetIsChanged()
        {
        }

        /// <summary>
        /// Dispose current data
        /// </summary>
        public void Dispose()
        {
            // Each item is disposed before the list is cleared, so it is disposed only once. A
            // second Dispose finds an empty list and does nothing.
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        #region ISerializable Members

        /// <summary>
        /// Creats a configreation from a text
        /// </summary>
        static public SpeechAudiogramConfiguration CreateConfiguration(string data)
        {
            return new SpeechAudiogramConfiguration();
        }
        #endregion
    }
}
