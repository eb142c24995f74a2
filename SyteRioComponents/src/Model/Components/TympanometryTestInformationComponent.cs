using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Domain.Model;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    public class TympanometryTestInformationComponent : Component
    {
        public const string Moniker = "TympanometryTestInformationComponent";
        public const string VersionValue = "1.0";

        private readonly TestInformationConfiguration configuration;

        /// <summary>
        /// This is the key for the configuration in saved reports; it follows the property name, so
        /// renaming Configuration changes the stored key.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<TympanometryTestInformationComponent>((x => x.Configuration));

        /// <summary>
        /// New components start from TestInformationConfiguration(false, true), the same settings
        /// the type's MEF preview factory uses.
        /// </summary>
        public TympanometryTestInformationComponent() : this(new DelegateValueChooser<ITympanometryTestInformationComponent>(new Initializer { Configuration = new TestInformationConfiguration(false, true) }))
        {
        }

        /// <summary>
        /// other must be a TympanometryTestInformationComponent; otherwise the cast gives null and
        /// the copy constructor fails on other.Configuration.
        /// </summary>
        public TympanometryTestInformationComponent(IReportComponent other) : this(other as TympanometryTestInformationComponent)
        {
        }

        public TympanometryTestInformationComponent(TympanometryTestInformationComponent other) : this(new DelegateValueChooser<ITympanometryTestInformationComponent>(new Initializer { Configuration = new TestInformationConfiguration(other.Configuration) }))
        {
        }

        public TympanometryTestInformationComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<ITympanometryTestInformationComponent>(objectSource))
        {
        }

        /// <summary>
        /// The default, copy and deserialization paths all end here; the component type comes from
        /// the shared TympanometryTestInformationComponentType instance.
        /// </summary>
        private TympanometryTestInformationComponent(IValueChooser<ITympanometryTestInformationComponent> initialValueChooser) : base(ComponentType<TympanometryTestInformationComponentType>.Instance)
        {
            configuration = initialValueChooser.ChooseSerializable(x => x.Configuration,
                TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
        }

        /// <summary>
        /// Gets the tympanometry test information configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public TestInformationConfiguration Configuration
        {
            get { return configuration; }
        }

        /// <summary>
        /// Creates the view model corresponding to this component that will be displayed in the report designer.
        /// </summary>
        /// <returns>The view model corresponding to this component.</returns>
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // Passes componentConfiguration as well as this block's own configuration.
            return new TympanometryTestInformationComponentViewModel(componentConfiguration, configuration, dataProvider);
        }

        /// <summary>
        /// Creates the component configuration view model.
        /// </summary>
        /// <returns>The component configuration view model.</returns>
        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return new ComponentConfigurationViewModel(configuration);
        }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            // Writes the name, then the version, then the base data, then the configuration, the
            // same sequence the other components here use.
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        /// <summary>
        /// Determines whether the value of this object instance is different from its default value.
        /// </summary>
        /// <returns><c>true</c> if the value of this object instance is different
        /// from its default value; <c>false</c> otherwise.</returns>
        public override bool IsChanged()
        {
            // Only configuration counts as changed; base component state is not considered here.
            return configuration.IsChanged();
        }

        /// <summary>
        /// Resets the IsChanged flag.
        /// </summary>
        public override void ResetIsChanged()
        {
            configuration.ResetIsChanged();
        }

        /// <summary>
        /// This component keeps no view models, so there is nothing to release, unlike
        /// TympanometryGraphComponent.
        /// </summary>
        public override void Dispose()
        {
        }

        private class Initializer : ITympanometryTestInformationComponent
        {
            public TestInformationConfiguration Configuration { get; set; }
        }
    }
}
