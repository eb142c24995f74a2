using System;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    /// The base for all configuration items intended for a <see cref="ConfigurationProperty"/>.
    /// </summary>
    public abstract class ConfigurationItem : IConfigurationItem
    {
        /// <summary>
        /// The format takes the property name as {0}. The field is public and mutable, so it can be
        /// changed globally.
        /// </summary>
        public static string ErrorMessageFormatString = "Failed to find property info for configuration property '{0}'.";

        /// <summary>
        ///   Gets or sets the type of the item.
        /// </summary>
        /// <value>The type of the item.</value>
        public Type ItemType { get; set; }

        /// <summary>
        ///   Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        public string Label { get; set; }

        /// <summary>
        ///   Gets or sets the tool tip.
        /// </summary>
        /// <value>The tool tip.</value>
        public string ToolTip { get; set; }

        #region IDisposable

        public abstract void Dispose();

        #endregion
    }
}
