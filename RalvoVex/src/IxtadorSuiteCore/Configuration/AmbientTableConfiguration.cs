using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    /// <summary>
    /// Configuration object for ambient table options.
    /// </summary>
    public class AmbientTableConfiguration : NotifyPropertyChanged, IComponentConfiguration, IAmbientTableConfiguration
    {
        #region Constructors and Initializer class

        /// <summary>
        /// Initializes a new instance of the AmbientTableConfiguration class.
        /// </summary>
        public AmbientTableConfiguration()
        {
            var initializer = new Initializer { AmbientTableOptions = new AmbientTableOptions() };

            this.CtorHelper(new DelegateValueChooser<IAmbientTableConfiguration>(initializer));
        }

        /// <summary>
        /// Initializes a new instance of the AmbientTableConfiguration class.
        /// </summary>
        /// <param name="other">Configuration to make a copy from.</param>
        public AmbientTableConfiguration(AmbientTableConfiguration other)
        {
            // A new AmbientTableOptions is built from the source's options, and its copy
            // constructor creates new Option objects. Toggling an option in the copy therefore
            // leaves the source unchanged. A null other throws here.
            var initializer = new Initializer { AmbientTableOptions = new AmbientTableOptions(other.AmbientTableOptions) };

            this.CtorHelper(new DelegateValueChooser<IAmbientTableConfiguration>(initializer));
        }

        /// <summary>
        /// Initializes a new instance of the AmbientTableConfiguration class.
        /// </summary>
        /// <param name="objectSource">ObjectSource to deserialize data from.</param>
        public AmbientTableConfiguration(IObjectSource objectSource)
        {
            // The version is checked before any property exists, so unsupported data throws before
            // the object is half built.
            var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));

            this.CtorHelper(valueChooser);

            // Completion runs only after CtorHelper has created the property and the dialog item.
            valueChooser.OnCompletion(this);
        }

        /// <summary>
        /// Constructor helper.
        /// </summary>
        /// <param name="initialValueChooser">Chooser providing initial values for object data.</param>
        private void CtorHelper(IValueChooser<IAmbientTableConfiguration> initialValueChooser)
        {
            // The factory must exist before CreateProperty is called. Its changes are raised
            // through OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<AmbientTableConfiguration>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(AmbientTableOptionsPropertyName, out this.ambientTableOptionsProperty, initialValueChooser.ChooseSerializable(x => x.AmbientTableOptions));
            // If the chooser yields null, defaults are put in its place. The getter and the dialog
            // item then never see null.
            if (this.ambientTableOptionsProperty.Value == null)
            {
                this.ambientTableOptionsProperty.Value = new AmbientTableOptions();
            }

            this.Header = Resources.AmbientTablePropertiesPhrase;
            // The item is given the options object held after the null check. Moving this above
            // the check could hand it null.
            this.ConfigurationItems = new List<IConfigurationItem>
                                      {
                                          new OptionsConfigurationItem<AmbientTableConfiguration, AmbientTableOptions>(this, this.AmbientTableOptions, Resources.AmbientOptionsPhrase, Resources.AmbientOptionsToolTip)
                                      };
        }
        #endregion

        #region Properties

        /// <summary>
        /// List of configuration items used to by IXTADOR Suite to build settings dialogs.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        /// <summary>
        /// Header text.
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Gets or sets the ambient table options.
        /// </summary>
        public AmbientTableOptions AmbientTableOptions
        {
            get
            {
                return this.ambientTableOptionsProperty.Value;
            }

            set
            {
                this.ambientTableOptionsProperty.Value = value;
            }
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Serialize property values to the serializer.
        /// </summary>
        /// <param name="serializer">Serializer being written to.</param>
        public void Serialize(ISerializer serializer)
        {
            // Order is name, then version, then properties. The deserializing constructor reads
            // the version before any property.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            this.propertyFactory.Serialize(serializer);
        }

        #endregion

        #region IChanged

        /// <summary>
        /// Indicates if the object has changed from its initial value.
        /// </summary>
        /// <returns><code>true</code> if the object has changed; otherwise, <code>false</code></returns>
        public bool IsChanged()
        {
            return this.propertyFactory.IsChanged();
        }

        /// <summary>
        /// Resets the value of the IsChanged flag to false.
        /// </summary>
        public void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
        }
        #endregion

        #region Non-public static methods

        /// <summary>
        /// Helper for getting propter names.
        /// </summary>
        /// <param name="propertyExpression">Lambda expression that refers to a property.</param>
        /// <returns>Name of the property.</returns>
        private static string GetPropertyName(Expression<Func<AmbientTableConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Creates a deserialization value chooser.
        /// </summary>
        /// <param name="objectSource">Value source for deserialization.</param>
        /// <returns>Desialization value chooser.</returns>
        private static DeserializerValueChooser<AmbientTableConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            // Only an exact match of the current VersionValue is accepted. Any other value, older
            // or newer, throws through the throw expression, so raising VersionValue makes earlier
            // saved data unreadable.
            return SerializableUtil.ReadVersion(objectSource) == VersionValue 
                ? new DeserializerValueChooser<AmbientTableConfiguration>(objectSource) 
                : throw new FrameworkException(SerializableUtil.NewerDataPhrase, "Ambient Table Configuration"); 
        }
        #endregion

        #region Non-public types

        /// <summary>
        /// Initializer class used to pass initial values into constructor helper.
        /// </summary>
        private class Initializer : IAmbientTableConfiguration
        {
            /// <summary>
            /// Gets or sets the ambient table options.
            /// </summary>
            public AmbientTableOptions AmbientTableOptions { get; set; }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Release internal buffers.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory.Dispose();

            // Items are disposed after the factory. Clearing means a repeated call disposes no
            // item twice.
            this.ConfigurationItems.ForEach(item => item.Dispose());
            this.ConfigurationItems.Clear();
        }
        #endregion

        #region Public constants

        /// <summary>
        /// Valid moniker.
        /// </summary>
        public const string Moniker = "AmbientTableConfiguration";

        /// <summary>
        /// Property name for the ambient table options property.
        /// </summary>
        public static readonly string AmbientTableOptionsPropertyName = GetPropertyName(x => x.AmbientTableOptions);
        #endregion

        #region Non-public constants

        /// <summary>
        /// Version value.
        /// </summary>
        private const string VersionValue = "1.0";
        #endregion

        #region Non-public fields

        /// <summary>
        /// Factory for creating normal and default-trackinging properties.
        /// </summary>
        private PropertyFactory<AmbientTableConfiguration> propertyFactory;

        /// <summary>
        /// Property for the ambient table options.
        /// </summary>
        private Property<AmbientTableOptions> ambientTableOptionsProperty;
        #endregion
    }
}
