using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    /// <summary>
    /// Configuration object for ambient table options.  These options control the interface for the
    /// ambient noise feature.
    /// </summary>
    public class AmbientTableOptions : OptionsBase, IAmbientTableOptions
    {
        #region Constructors and Initializer class

        /// <summary>
        /// Initializes a new instance of the AmbientTableOptions class.
        /// </summary>
        public AmbientTableOptions() : this(new DelegateValueChooser<IAmbientTableOptions>(new Initializer
           { 
               ShowAverageNoiseLevel = new Option(true, ShowAverageNoiseLevelPropertyName),
               ShowLimits = new Option(true, ShowLimitsPropertyName),
               ShowMaxNoiseLevel = new Option(true, ShowMaxNoiseLevelPropertyName),
               ShowDistractionAlert = new Option(true, ShowDistractionAlertPropertyName),
           }))
        {
        }

        /// <summary>
        /// Initializes a new instance of the AmbientTableOptions class.
        /// </summary>
        /// <param name="other">AmbientTableOptions to make a copy from.</param>
        public AmbientTableOptions(AmbientTableOptions other) : this(new DelegateValueChooser<IAmbientTableOptions>(new Initializer
            { 
                ShowAverageNoiseLevel = new Option(other.ShowAverageNoiseLevel),
                ShowLimits = new Option(other.ShowLimits),
                ShowMaxNoiseLevel = new Option(other.ShowMaxNoiseLevel),
                ShowDistractionAlert = new Option(other.ShowDistractionAlert),
            }))
        {
        }

        /// <summary>
        /// Initializes a new instance of the AmbientTableOptions class.
        /// </summary>
        /// <param name="objectSource">ObjectSource to deserialize data from.</param>
        public AmbientTableOptions(IObjectSource objectSource) : this(new DeserializerValueChooser<IAmbientTableOptions>(objectSource))
        {
        }

        /// <summary>
        /// Constructor helper.
        /// </summary>
        /// <param name="initialValueChooser">Chooser providing initial values for object data.</param>
        private AmbientTableOptions(IValueChooser<IAmbientTableOptions> initialValueChooser)
        {
            // Unlike the configuration classes, no change callback is passed to this factory.
            this.propertyFactory = new PropertyFactory<Option>();
            // All four properties must be created before CtorHelper runs, because it reads and
            // writes each one's Value.
            this.propertyFactory.CreateProperty(ShowAverageNoiseLevelPropertyName, out this.showAverageNoiseLevelProperty, initialValueChooser.ChooseSerializable(x => x.ShowAverageNoiseLevel, TypeUtil.GetType(() => this.ShowAverageNoiseLevel)));
            this.propertyFactory.CreateProperty(ShowLimitsPropertyName, out this.showLimitsProperty, initialValueChooser.ChooseSerializable(x => x.ShowLimits, TypeUtil.GetType(() => this.ShowLimits)));
            this.propertyFactory.CreateProperty(ShowMaxNoiseLevelPropertyName, out this.showMaxNoiseLevelProperty, initialValueChooser.ChooseSerializable(x => x.ShowMaxNoiseLevel, TypeUtil.GetType(() => this.ShowMaxNoiseLevel)));
            this.propertyFactory.CreateProperty(ShowDistractionAlertPropertyName, out this.showDistractionAlertProperty, initialValueChooser.ChooseSerializable(x => x.ShowDistractionAlert, TypeUtil.GetType(() => this.ShowDistractionAlert)));

            // Missing options must be filled in before labels are set. SetOptionLabels
            // dereferences every Value and would throw on null.
            this.CtorHelper();

            // Built after CtorHelper, so the list holds the filled-in Option objects, in the order
            // Options yields them. An Option later assigned through a setter replaces the property
            // value but not the entry held here.
            this.options = new List<Option>
                {
                    this.ShowAverageNoiseLevel,
                    this.ShowLimits,
                    this.ShowMaxNoiseLevel,
                    this.ShowDistractionAlert,
                };
        }

        /// <summary>
        /// Constructor helper.
        /// </summary>
        private void CtorHelper()
        {
            // If we didnt serialize some options, need to create them 
            this.CheckMissingOptions();

            // Fill in labels
            this.SetOptionLabels();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the average noise level is displayed in the ambient table.
        /// </summary>
        public Option ShowAverageNoiseLevel
        {
            get
            {
                return this.showAverageNoiseLevelProperty.Value;
            }

            set
            {
                this.showAverageNoiseLevelProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the limits are displayed in the ambient table.
        /// </summary>
        public Option ShowLimits
        {
            get
            {
                return this.showLimitsProperty.Value;
            }

            set
            {
                this.showLimitsProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the maximum noise level is displayed in the ambient table.
        /// </summary>
        public Option ShowMaxNoiseLevel
        {
            get
            {
                return this.showMaxNoiseLevelProperty.Value;
            }

            set
            {
                this.showMaxNoiseLevelProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the distraction alert is displayed in the ambient table.
        /// </summary>
        public Option ShowDistractionAlert
        {
            get
            {
                return this.showDistractionAlertProperty.Value;
            }

            set
            {
                this.showDistractionAlertProperty.Value = value;
            }
        }

        /// <summary>
        /// List of options.
        /// </summary>
        public override IEnumerable<Option> Options
        {
            get
            {
                // Yields the list built in the constructor. After Dispose it is empty.
                return this.options;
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
            // Same layout as the configuration classes: name, then version, then the four options.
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
        private static string GetPropertyName(Expression<Func<AmbientTableOptions, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        #endregion

        #region Non-public methods

        /// <summary>
        /// Sets the option labels from resources.  Override if more work has to be done.
        /// Otherwise, this method will get called in the constructor.
        /// </summary>
        protected override void SetOptionLabels()
        {
            // Runs on every construction path, including copy and deserialization. Labels
            // therefore always come from the current resources and overwrite any label the copied
            // or loaded Option carried. Each Value is non-null only because CheckMissingOptions
            // ran first.
            this.showAverageNoiseLevelProperty.Value.Label = Resources.ShowAverageNoiseLevelsPhrase;
            this.showLimitsProperty.Value.Label = Resources.ShowLimitsPhrase;
            this.showMaxNoiseLevelProperty.Value.Label = Resources.ShowMaxNoiseLevelPhrase;
            this.showDistractionAlertProperty.Value.Label = Resources.ShowDistractionAlertPhrase;
        }

        /// <summary>
        /// Option tooltips are not set for the ambient table options.
        /// </summary>
        protected override void SetOptionTooltips()
        {
        }

        /// <summary>
        /// Checks for missing fields.
        /// </summary>
        protected override void CheckMissingOptions()
        {
            // Any option the source did not provide is created shown (true), the same default the
            // parameterless constructor uses. Data lacking one of the four entries therefore
            // displays that column or alert.
            if (this.showAverageNoiseLevelProperty.Value == null)
            {
                // The option is named with its property name, as in the default constructor.
                this.showAverageNoiseLevelProperty.Value = new Option(true, ShowAverageNoiseLevelPropertyName);
            }

            if (this.showLimitsProperty.Value == null)
            {
                this.showLimitsProperty.Value = new Option(true, ShowLimitsPropertyName);
            }

            if (this.showMaxNoiseLevelProperty.Value == null)
            {
                this.showMaxNoiseLevelProperty.Value = new Option(true, ShowMaxNoiseLevelPropertyName);
            }

            if (this.showDistractionAlertProperty.Value == null)
            {
                this.showDistractionAlertProperty.Value = new Option(true, ShowDistractionAlertPropertyName);
            }
        }
        #endregion

        #region Non-public types

        /// <summary>
        /// Initializer class used to pass initial values into constructor helper.
        /// </summary>
        private class Initializer : IAmbientTableOptions
        {
            #region IAmbientTableOptions implementation

            /// <summary>
            /// Gets the avearage noise level visible option.
            /// </summary>
            public Option ShowAverageNoiseLevel { get; set; }

            /// <summary>
            /// Gets the limits visible option.
            /// </summary>
            public Option ShowLimits { get; set; }

            /// <summary>
            /// Gets the max noise level visible option.
            /// </summary>
            public Option ShowMaxNoiseLevel { get; set; }

            /// <summary>
            /// Gets the distraction alert visible option.
            /// </summary>
            public Option ShowDistractionAlert { get; set; }
            #endregion
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Release internal buffers.
        /// </summary>
        public override void Dispose()
        {
            // The base class is disposed first, then the factory.
            base.Dispose();

            this.propertyFactory.Dispose();

            // Clearing leaves Options empty once the object is disposed.
            this.options.Clear();
        }
        #endregion

        #region Public constants

        /// <summary>
        /// Valid moniker.
        /// </summary>
        public const string Moniker = "AmbientTableOptions";

        /// <summary>
        /// Property name for show average noise level property.
        /// </summary>
        public static readonly string ShowAverageNoiseLevelPropertyName = GetPropertyName(x => x.ShowAverageNoiseLevel);

        /// <summary>
        /// Property name for the show limits property.
        /// </summary>
        public static readonly string ShowLimitsPropertyName = GetPropertyName(x => x.ShowLimits);

        /// <summary>
        /// Property name for the show max noise level property.
        /// </summary>
        public static readonly string ShowMaxNoiseLevelPropertyName = GetPropertyName(x => x.ShowMaxNoiseLevel);

        /// <summary>
        /// Property name for the show distraction alert property.
        /// </summary>
        public static readonly string ShowDistractionAlertPropertyName = GetPropertyName(x => x.ShowDistractionAlert);
        #endregion

        #region Non-public constants

        /// <summary>
        /// Version value.
        /// </summary>
        private const string VersionValue = "1.0";
        #endregion

        #region Non-public fields

        /// <summary>
        /// Property factory for legacy and untracked properties.
        /// </summary>
        private readonly PropertyFactory<Option> propertyFactory;

        /// <summary>
        /// Backing store property for the avearage noise level visibility option.
        /// </summary>
        private readonly Property<Option> showAverageNoiseLevelProperty;

        /// <summary>
        /// Backing store property for the limits visibility option.
        /// </summary>
        private readonly Property<Option> showLimitsProperty;

        /// <summary>
        /// Backing store property for the max noise level visibility option.
        /// </summary>
        private readonly Property<Option> showMaxNoiseLevelProperty;

        /// <summary>
        /// Backing store property for the distraction alert visibility option.
        /// </summary>
        private readonly Property<Option> showDistractionAlertProperty;

        /// <summary>
        /// List of options.
        /// </summary>
        private readonly List<Option> options;
        #endregion
    }
}
