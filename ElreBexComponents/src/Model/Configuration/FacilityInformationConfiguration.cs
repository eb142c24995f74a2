namespace ValbeLia.ElreBex.Model.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using ValbeLia.IxtadorCore.Configurations;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Interfaces;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.ElreBex.Properties;

    /// <summary>
    /// This component class defines the configuration for the Facility Information
    /// </summary>
    public class FacilityInformationConfiguration : Configuration, IComponentConfiguration, IFacilityInformationConfiguration
    {
        /// <summary>
        /// Moniker
        /// </summary>
        public const string Moniker = "FacilityInformationConfiguration";

        /// <summary>
        /// Version value
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// This is resolved once, from the FacilityOptions property itself, so renaming that
        /// property also changes the name it is created under in the factory.
        /// </summary>
        private static readonly string FacilityOptionsPropertyName = GetPropertyName(p => p.FacilityOptions);

        private PropertyFactory<FacilityInformationConfiguration> propertyFactory;
        private Property<FacilityOptions> facilityOptionsProperty;   

        /// <summary>
        /// Initializes a new instance of the <see cref="FacilityInformationConfiguration"/> class. 
        /// </summary>
        public FacilityInformationConfiguration()
        {
            Initializer initialValues = new Initializer();
            initialValues.FacilityOptions = new FacilityOptions();

            CtorHelper(new DelegateValueChooser<IFacilityInformationConfiguration>(initialValues));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FacilityInformationConfiguration"/> class. 
        /// Copy constructor.
        /// </summary>
        /// <param name="other">The instance to copy.</param>
        public FacilityInformationConfiguration(FacilityInformationConfiguration other)
        {
            Initializer initialValues = new Initializer();
            // A new FacilityOptions is built from the source's options, so the copy and the source
            // never hold the same FacilityOptions instance.
            initialValues.FacilityOptions = new FacilityOptions(other.FacilityOptions);
            
            CtorHelper(new DelegateValueChooser<IFacilityInformationConfiguration>(initialValues));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FacilityInformationConfiguration"/> class. 
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        public FacilityInformationConfiguration(IObjectSource objectSource)
        {
            // Values come from storage here. Whatever is missing or null there is covered by the
            // null check in CtorHelper.
            CtorHelper(new DeserializerValueChooser<IFacilityInformationConfiguration>(objectSource));
        }

        private void CtorHelper(IValueChooser<IFacilityInformationConfiguration> initialValueChooser)
        {
            // The factory must exist before any property is created or read, including the
            // FacilityOptions getter used further down.
            this.propertyFactory = new PropertyFactory<FacilityInformationConfiguration>(OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(FacilityOptionsPropertyName, out this.facilityOptionsProperty, initialValueChooser.ChooseSerializable(p => p.FacilityOptions));

            // If the chosen value is null, an empty FacilityOptions is put in its place. After
            // construction FacilityOptions is therefore never null, and the options item below
            // always gets an object to edit.
            if (this.facilityOptionsProperty.Value == null)
            {
                this.facilityOptionsProperty.Value = new FacilityOptions();
            }

            this.Header = Resources.FacilityInformationPropertiesPhrase;

            // This must run after the null check, so the item receives the instance the property
            // actually holds.
            this.ConfigurationItems = new List<IConfigurationItem>()
            {
                new OrderedOptionsConfigurationItem<FacilityInformationConfiguration, FacilityOptions>(this, this.FacilityOptions, Resources.FacilityInformationOptionsPhrase,
                                                                                                       Resources.FacilityInformationOptionsToolTip)
            };
        }

        /// <summary>
        /// Gets the configuration items
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }

        /// <summary>
        /// Gets the Facility information settings dialog header
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Gets or Sets the Facility options which holds the Facility information
        /// </summary>
        public FacilityOptions FacilityOptions
        {            
            get { return this.facilityOptionsProperty.Value; }
            set { this.facilityOptionsProperty.Value = value; }
        }

        /// <summary>
        /// IComponentConfiguration.Serialize an object to serializer.
        /// </summary>
        /// <param name="serializer">Serializer to use.</param>
        public void Serialize(ISerializer serializer)
        {
            // The section name and version tag are written before the property values.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            this.propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Returns true if configuration changes were made since the last serialization.
        /// </summary>
        /// <returns>True if configuration changes were made. False otherwise.</returns>
        public bool IsChanged()
        {
            return this.propertyFactory.IsChanged();
        }

        /// <summary>
        /// Resets the IsChanged flag. After this call IsChanged will return false until 
        /// a configuration change is performed.
        /// </summary>
        public void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// IDisposable.Dispose.
        /// </summary>
        public void Dispose()
        {
            this.propertyFactory.Dispose();
            this.ConfigurationItems.ForEach(item => item.Dispose());
            this.ConfigurationItems.Clear();
        }

        private static string GetPropertyName(Expression<Func<FacilityInformationConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// This is a plain value holder that supplies the initial values for a fresh or copied
        /// instance through the same chooser interface used when loading.
        /// </summary>
        private class Initializer : IFacilityInformationConfiguration
        {
            public FacilityOptions FacilityOptions { get; set; }
        }
    }
}
