/*
 * Holds the settings for an otoscopy graph: an ear layout, an image type, a nested options object
 * and a header text. Each value lives in a Property made by one PropertyFactory, which sends
 * change notices to OnPropertyChangedEvent and also serializes and tracks changes. Every
 * constructor hands CtorHelper a value chooser: an Initializer with defaults, one copied from
 * another instance, or a deserializer over an object source. CtorHelper then replaces a null
 * layout or image type with a default and builds the UI configuration items. Dispose releases the
 * factory and each configuration item.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
    public class OtoscopyGraphConfiguration : NotifyPropertyChanged, IComponentConfiguration, IOtoscopyGraphConfiguration
    {
        public const string Moniker = "OtoscopyGraphConfiguration";
        private const string VersionValue = "1.0";

        /// <summary>
        /// Names are taken from lambdas so they match the property identifiers; CtorHelper passes
        /// them to CreateProperty as each property's name.
        /// </summary>
        public static readonly string OtoscopyGraphLayoutPropertyName = GetPropertyName(p => p.Layout);
        public static readonly string ImageTypePropertyName = GetPropertyName(p => p.ImageType);
        public static readonly string OtoscopyGraphOptionsPropertyName = GetPropertyName(p => p.OtoscopyGraphOptions);
        public static readonly string HeaderPropertyName = GetPropertyName(p => p.Header);

        private PropertyFactory<OtoscopyGraphConfiguration> propertyFactory;
        private Property<Ear> layoutProperty;
        private Property<IxtadorOtoscopy.Domain.Model.ImageType> imageTypeProperty;
        private Property<string> headerProperty;
        private Property<OtoscopyGraphOptions> otoscopyGraphOptionsProperty;

        public OtoscopyGraphConfiguration()
        {
            // Defaults are the right ear, Canal1 and a new options object.
            var setValuesUsingInitializer = new Initializer
            {
                Layout = Ear.Right,
                ImageType = IxtadorOtoscopy.Domain.Model.ImageType.Canal1,
                OtoscopyGraphOptions = new OtoscopyGraphOptions()
            };
            CtorHelper(new DelegateValueChooser<IOtoscopyGraphConfiguration>(setValuesUsingInitializer));
        }

        /// <summary>
        /// Layout and ImageType are assigned as they are, while the options get a new
        /// OtoscopyGraphOptions built from the other's; Header is not taken from other, because
        /// CtorHelper always sets it from resources.
        /// </summary>
        public OtoscopyGraphConfiguration(OtoscopyGraphConfiguration other)
        {
            var setValuesUsingInitializer = new Initializer
            {
                Layout = other.Layout,
                ImageType = other.ImageType,
                OtoscopyGraphOptions = new OtoscopyGraphOptions(other.OtoscopyGraphOptions)
            };
            CtorHelper(new DelegateValueChooser<IOtoscopyGraphConfiguration>(setValuesUsingInitializer));
        }

        public OtoscopyGraphConfiguration(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IOtoscopyGraphConfiguration>(objectSource));
        }

        /// <summary>
        /// Order matters: the getters read property values, so the null checks must follow
        /// CreateProperty, and SetupConfigurationItems reads OtoscopyGraphOptions, so it must come
        /// last.
        /// </summary>
        private void CtorHelper(IValueChooser<IOtoscopyGraphConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<OtoscopyGraphConfiguration>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(OtoscopyGraphLayoutPropertyName, out layoutProperty,
                initialValueChooser.Choose(p => p.Layout));
            propertyFactory.CreateProperty(ImageTypePropertyName, out imageTypeProperty,
                initialValueChooser.Choose(p => p.ImageType));
            // The nested options object goes through ChooseSerializable, while the two enumerated
            // values use Choose.
            propertyFactory.CreateProperty(OtoscopyGraphOptionsPropertyName, out otoscopyGraphOptionsProperty,
                initialValueChooser.ChooseSerializable(p => p.OtoscopyGraphOptions));
            // Header is never read from the chooser, so it always starts as the resource phrase.
            propertyFactory.CreateProperty(HeaderPropertyName, out headerProperty,
                Resources.OtoscopyImagePropertiesPhrase);

            // A null chosen value is replaced by the default through the public setter, which
            // writes to the property.
            if (Layout == null)
            {
                Layout = Ear.Right;
            }

            if (ImageType == null)
            {
                ImageType = IxtadorOtoscopy.Domain.Model.ImageType.Canal1;
            }

            SetupConfigurationItems();
        }

        private void SetupConfigurationItems()
        {
            var earMapper = new Mapper<Ear, string>(Ear.EarTuples);

            var imageTypeMapper = new Mapper<IxtadorOtoscopy.Domain.Model.ImageType, string>(
                IxtadorOtoscopy.Domain.Model.ImageType.ImageTuples);

            // The options item gets the OtoscopyGraphOptions instance current at this point, not a
            // lambda. Assigning a new OtoscopyGraphOptions later does not change the instance that
            // item holds.
            ConfigurationItems = new List<IConfigurationItem>
            {
                new EnumerationConfigurationItem<OtoscopyGraphConfiguration, Ear>(this, p => p.Layout,
                    Resources.EarPhrase,
                    Resources.LayoutToolTip, earMapper),

                new EnumerationConfigurationItem<OtoscopyGraphConfiguration, IxtadorOtoscopy.Domain.Model.ImageType>(this,
                    p => p.ImageType, Resources.ImagePhrase, Resources.ImageToolTip,
                    imageTypeMapper),

                new OptionsConfigurationItem<OtoscopyGraphConfiguration, OtoscopyGraphOptions>(this,
                    OtoscopyGraphOptions, Resources.OptionsPhrase, Resources.OtoscopyGraphOptionsToolTip)
            };
        }

        public List<IConfigurationItem> ConfigurationItems { get; set; }

        public string Header
        {
            get => headerProperty.Value;
            set => headerProperty.Value = value;
        }

        public Ear Layout
        {
            get => layoutProperty.Value;
            set => layoutProperty.Value = value;
        }

        public IxtadorOtoscopy.Domain.Model.ImageType ImageType
        {
            get => imageTypeProperty.Value;
            set => imageTypeProperty.Value = value;
        }

        public OtoscopyGraphOptions OtoscopyGraphOptions
        {
            get => otoscopyGraphOptionsProperty.Value;
            set
            {
                otoscopyGraphOptionsProperty.Value = value;
                // This raises the change notice explicitly, on top of any notice the property
                // sends through the factory callback.
                RaisePropertyChangedEvent(OtoscopyGraphOptionsPropertyName);
            }
        }

        /// <summary>
        /// Writes the moniker as the name, then the version, then every factory-made property.
        /// </summary>
        public virtual void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Change tracking covers only the properties made by the factory; ResetIsChanged clears
        /// it.
        /// </summary>
        public virtual bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public virtual void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        private static string GetPropertyName(Expression<Func<OtoscopyGraphConfiguration, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// ConfigurationItems must be non-null here; it has a public setter, so a null assigned
        /// later would make the ForEach throw.
        /// </summary>
        public virtual void Dispose()
        {
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => { item.Dispose(); });
            ConfigurationItems.Clear();
        }

        /// <summary>
        /// Implements the same interface the deserializer serves, so DelegateValueChooser can read
        /// defaults or copied values through the same selector lambdas.
        /// </summary>
        private class Initializer : IOtoscopyGraphConfiguration
        {
            public Ear Layout { get; set; }

            public IxtadorOtoscopy.Domain.Model.ImageType ImageType { get; set; }

            public OtoscopyGraphOptions OtoscopyGraphOptions { get; set; }
        }
    }
}
