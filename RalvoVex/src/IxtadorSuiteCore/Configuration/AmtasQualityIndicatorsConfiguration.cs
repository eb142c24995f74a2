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
    /// Amtas quality indicator options configuration.
    /// </summary>
    public class AmtasQualityIndicatorsConfiguration : NotifyPropertyChanged, IComponentConfiguration, IAmtasQualityIndicatorsConfiguration
    {
        #region Constructors and Initializer class

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AmtasQualityIndicatorsConfiguration()
        {
            // A fresh options object supplies the defaults. The Initializer only carries values,
            // so all three constructors can share CtorHelper.
            var initializer = new Initializer { AmtasQualityIndicatorOptions = new AmtasQualityIndicatorOptions() };

            this.CtorHelper(new DelegateValueChooser<IAmtasQualityIndicatorsConfiguration>(initializer));
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">Object to copy.</param>
        public AmtasQualityIndicatorsConfiguration(IAmtasQualityIndicatorsConfiguration other)
        {
            // A null other throws here, before the factory or any property exists.
            var initializer = new Initializer { AmtasQualityIndicatorOptions = new AmtasQualityIndicatorOptions(other.AmtasQualityIndicatorOptions) };

            this.CtorHelper(new DelegateValueChooser<IAmtasQualityIndicatorsConfiguration>(initializer));
        }

        /// <summary>
        /// Serializing constructor.
        /// </summary>
        /// <param name="objectSource">Source of data for deserialization.</param>
        public AmtasQualityIndicatorsConfiguration(IObjectSource objectSource)
        {
            // The version is read and checked before any property is created. Unsupported data
            // therefore throws without leaving a partly built object.
            var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));

            this.CtorHelper(valueChooser);

            // Completion runs only after CtorHelper has created the property and the dialog items,
            // so it sees a fully built object.
            valueChooser.OnCompletion(this);
        }

        /// <summary>
        /// Construct helper.
        /// </summary>
        /// <param name="initialValueChooser">Initial values.</param>
        private void CtorHelper(IValueChooser<IAmtasQualityIndicatorsConfiguration> initialValueChooser)
        {
            // The factory must exist before CreateProperty is called. Changes to its properties
            // are raised through OnPropertyChangedEvent.
            this.propertyFactory = new PropertyFactory<AmtasQualityIndicatorsConfiguration>(this.OnPropertyChangedEvent);
            this.propertyFactory.CreateProperty(
                AmtasQualityIndicatorOptionsPropertyName, 
                out this.amtasQualityIndicatorOptionsProperty, 
                initialValueChooser.ChooseSerializable(x => x.AmtasQualityIndicatorOptions));

            // If the chooser yields null, defaults are put in its place. The getter and the dialog
            // item below then never see null.
            if (this.amtasQualityIndicatorOptionsProperty.Value == null)
            {
                this.amtasQualityIndicatorOptionsProperty.Value = new AmtasQualityIndicatorOptions();
            }

            this.Header = Resources.AmtasQualityIndicatorOptionsPhrase;

            // The dialog item is given the options object held at this point. This must follow the
            // null check, or the item would be built around null.
            this.ConfigurationItems = new List<IConfigurationItem>
                                      {
                                          new OrderedOptionsConfigurationItem<AmtasQualityIndicatorsConfiguration, AmtasQualityIndicatorOptions>(
                                              this,
                                              this.AmtasQualityIndicatorOptions,
                                              Resources.AmtasQualityIndicatorOptionsPhrase,
                                              Resources.AmtasQualityIndicatorOptionsToolTip)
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
        /// Amtas quality indicator options.
        /// </summary>
        public AmtasQualityIndicatorOptions AmtasQualityIndicatorOptions
        {
            get
            {
                return this.amtasQualityIndicatorOptionsProperty.Value;
            }

            set
            {
                this.amtasQualityIndicatorOptionsProperty.Value = value;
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
            // Order is name, then version, then properties. CreateValueChooser reads the version
            // back before it touches any property.
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            this.propertyFactory.Serialize(serializer);
        }

        #endregion

        #region IChanged

        /// <summary>
        /// Indicates if the object has changed.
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
        private static string GetPropertyName(Expression<Func<AmtasQualityIndicatorsConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Creates a deserialization value chooser.
        /// </summary>
        /// <param name="objectSource">Value source for deserialization.</param>
        /// <returns>Deserialization value chooser.</returns>
        private static DeserializerValueChooser<AmtasQualityIndicatorsConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            // This is an exact string match, so only the current VersionValue is accepted and any
            // other value, older or newer, throws. Changing VersionValue makes data saved under
            // the previous value unreadable unless this check is widened.
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<AmtasQualityIndicatorsConfiguration>(objectSource);
            }

            // The message phrase speaks of newer data, but any mismatch reaches this line.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, "Amtas Quality Indicators Configuration");
        }

        #endregion

        #region Non-public types

        /// <summary>
        /// Initializer class used to pass initial values into constructor helper.
        /// </summary>
        private class Initializer : IAmtasQualityIndicatorsConfiguration
        {
            #region IAmtasQualityIndicatorsConfiguration implementation

            /// <summary>
            /// Amtas quality indicator options.
            /// </summary>
            public AmtasQualityIndicatorOptions AmtasQualityIndicatorOptions { get; set; }

            #endregion
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            // The factory is disposed first, then each dialog item.
            this.propertyFactory.Dispose();

            this.ConfigurationItems.ForEach(item => item.Dispose());
            // Clearing leaves the list empty, so a repeated call finds no item to dispose a second
            // time.
            this.ConfigurationItems.Clear();
        }

        #endregion

        #region Public constants

        /// <summary>
        /// Serializable moniker for amtas quality indicator configurations.
        /// </summary>
        public const string Moniker = "AmtasQualityIndicatorsConfiguration";

        /// <summary>
        /// Property name for the amtas quality indicator options property.
        /// </summary>
        public static readonly string AmtasQualityIndicatorOptionsPropertyName = GetPropertyName(x => x.AmtasQualityIndicatorOptions);

        #endregion

        #region Non-public constants

        /// <summary>
        /// Current version of the serialized data.
        /// </summary>
        private const string VersionValue = "1.0";

        #endregion

        #region Non-public fields

        /// <summary>
        /// Factory for creating normal and default-tracking properties.
        /// </summary>
        private PropertyFactory<AmtasQualityIndicatorsConfiguration> propertyFactory;

        /// <summary>
        /// Amtas quality indicator options backing-store property.
        /// </summary>
        private Property<AmtasQualityIndicatorOptions> amtasQualityIndicatorOptionsProperty;

        #endregion
    }
}
