/*
 * A report component that holds one test-information configuration and builds its display and
 * settings view models from it. Every public constructor funnels into one private constructor
 * through a value chooser: a delegate chooser over an in-memory initializer for new or copied
 * components, or a deserializer chooser over a stored object source. Serialization writes the
 * configuration under the same property name the constructor reads it back with. Change tracking
 * lives entirely in the configuration.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.AlriNex.Views;
using IDataProvider = ValbeLia.IxtadorCore.Domain.Model.IDataProvider;

namespace ValbeLia.AlriNex.Models.Components
{
    public class OaeTestInformationComponent : Component
    {
        private readonly TestInformationConfiguration configuration;

        /// <summary>
        /// Computed once from the expression, so the key written by Serialize always matches the
        /// key the constructor reads.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<OaeTestInformationComponent>(x => x.Configuration);

        /// <summary>
        /// A new component starts from a configuration built with both flags false.
        /// </summary>
        public OaeTestInformationComponent() : this(new DelegateValueChooser<IOaeTestInformationComponent>(new Initializer() { Configuration = new TestInformationConfiguration(false, false) }))
        {
        }

        /// <summary>
        /// Only an OaeTestInformationComponent can be copied this way; any other component type
        /// reaches the copy constructor as null.
        /// </summary>
        public OaeTestInformationComponent(IReportComponent other) : this(other as OaeTestInformationComponent)
        {
        }

        /// <summary>
        /// Builds a new configuration from the other one, so the copy does not share the instance.
        /// </summary>
        public OaeTestInformationComponent(OaeTestInformationComponent other) : this(new DelegateValueChooser<IOaeTestInformationComponent>(new Initializer() { Configuration = new TestInformationConfiguration(other.Configuration) }))
        {
        }

        public OaeTestInformationComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IOaeTestInformationComponent>(objectSource))
        {
        }

        private OaeTestInformationComponent(IValueChooser<IOaeTestInformationComponent> initialValueChooser) : base(ComponentType<OaeTestInformationComponentType>.Instance)
        {
            // The selector serves the initializer path, while the property type and name serve the
            // deserializer path, so one call covers creating, copying and loading.
            configuration = initialValueChooser.ChooseSerializable(_ => _.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
            // A freshly built or loaded component must not report itself as changed.
            configuration.ResetIsChanged();
        }

        public TestInformationConfiguration Configuration => configuration;

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            return new OaeTestInformationComponentViewModel(componentConfiguration, configuration, dataProvider);
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return new ComponentConfigurationViewModel(configuration);
        }

        public override void Serialize(ISerializer serializer)
        {
            // Writes name, version, base data and then the configuration, in that order.
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
            base.Serialize(serializer);

            // Stored under ConfigurationPropertyName, the same key the constructor reads on load.
            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        /// <summary>
        /// Reports only the configuration's change state.
        /// </summary>
        public override bool IsChanged()
        {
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
        /// In-memory source for the delegate chooser, holding the configuration to start from.
        /// </summary>
        private class Initializer : IOaeTestInformationComponent
        {
            public TestInformationConfiguration Configuration { get; set; }
        }

        /// <summary>
        /// Moniker becomes the serializer name, and VersionValue is written ahead of the component
        /// data.
        /// </summary>
        public const string Moniker = "OaeTestInformationComponent";
        public const string VersionValue = "1.0";
    }
}
