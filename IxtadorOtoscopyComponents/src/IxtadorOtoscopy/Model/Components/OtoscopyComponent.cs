/*
 * Wraps one OtoscopyGraphConfiguration as a report component, whether it is newly made, copied or
 * loaded from storage. Every public constructor ends in the private one, which takes the
 * configuration from a value chooser and clears its change flag. Both view model factories are
 * handed that same field. IsChanged and Serialize read that field as well.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorOtoscopy.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.IxtadorOtoscopy.Model.Components
{
    /// <summary>
    /// Report component showing one otoscopy image: the ear and image type of its
    /// OtoscopyGraphConfiguration. It is stored under Moniker with VersionValue.
    /// </summary>
    public class OtoscopyComponent : Component, IOtoscopyComponent
    {
        public const string Moniker = "OtoscopyComponent";
        public const string VersionValue = "1.0";

        /// <summary>
        /// The Configuration property's name is used as the key both when writing and when reading,
        /// so the two keys always match.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<OtoscopyComponent>(x => x.Configuration);

        private readonly OtoscopyGraphConfiguration configuration;

        public OtoscopyComponent()
            : this(new DelegateValueChooser<IOtoscopyComponent>(new Initializer { Configuration = new OtoscopyGraphConfiguration() }))
        {
        }

        /// <summary>
        /// other must be an OtoscopyComponent, because a failed cast gives null and the next
        /// constructor then reads other.Configuration.
        /// </summary>
        public OtoscopyComponent(IReportComponent other)
            : this(other as OtoscopyComponent)
        {
        }

        /// <summary>
        /// Builds a new configuration from the other component's configuration instead of sharing
        /// that object.
        /// </summary>
        public OtoscopyComponent(OtoscopyComponent other)
            : this(new DelegateValueChooser<IOtoscopyComponent>(new Initializer { Configuration = new OtoscopyGraphConfiguration(other.Configuration) }))
        {
        }

        public OtoscopyComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IOtoscopyComponent>(objectSource))
        {
        }

        private OtoscopyComponent(IValueChooser<IOtoscopyComponent> initialValueChooser)
            : base(ComponentType<OtoscopyComponentType>.Instance)
        {
            // The chooser gives either the Initializer's value or the value stored under
            // ConfigurationPropertyName.
            configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration)).Invoke(ConfigurationPropertyName);
            // Resetting here makes a newly built or loaded component report no changes.
            configuration.ResetIsChanged();
        }

        public OtoscopyGraphConfiguration Configuration => configuration;

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            return new OtoscopyComponentViewModel(configuration, dataProvider);
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return new ComponentConfigurationViewModel(configuration);
        }

        public override void Serialize(ISerializer serializer)
        {
            // The name, version, base data and configuration are written in that order. Changing
            // the order or VersionValue changes the stored format.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        public override bool IsChanged()
        {
            // Change tracking covers only the configuration.
            return configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            configuration.ResetIsChanged();
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Holds the values that DelegateValueChooser reads for the default and copy constructors.
        /// </summary>
        private class Initializer : IOtoscopyComponent
        {
            public OtoscopyGraphConfiguration Configuration { get; set; }
        }
    }
}
