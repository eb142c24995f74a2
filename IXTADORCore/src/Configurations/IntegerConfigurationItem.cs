using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Configurations
{
    /// <summary>
    /// The base for all Integer configuration items intended for a <see cref="ConfigurationProperty"/>.
    /// </summary>
    public abstract class IntegerConfigurationItem : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the integer value.
        /// </summary>
        /// <value>The integer value.</value>
        public IntegerValue IntegerValue { get; set; }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>The min value.</value>
        public int MinValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>The max value.</value>
        public int MaxValue { get; set; }

        #region IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Dispose()
        {
        }

        #endregion
    }
}
