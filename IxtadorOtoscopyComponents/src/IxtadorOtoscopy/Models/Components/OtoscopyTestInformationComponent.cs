/*
 * Defines a report component that carries one TestInformationConfiguration and builds the otoscopy
 * test-information view models from it. Every public constructor ends in the private one through
 * an IValueChooser: a fixed default, a copy of another instance, or values read from a serialized
 * object source. The private constructor takes the configuration from that chooser and clears its
 * change flag, so a newly built component reports no changes. Serialize writes the moniker,
 * version, base data and then the configuration, and change tracking is handed entirely to the
 * configuration.
 */
using ValbeLia.IxtadorCore.Domain.Model;

using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.IxtadorOtoscopy.Models.Components
{
    public interface IOtoscopyTestInformationComponent
    {
        TestInformationConfiguration Configuration { get; }
    }

    public class OtoscopyTestInformationComponent : Component
    {
        public const string Moniker = "OtoscopyTestInformationComponent";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Computed once from the Configuration property; the same key is used for writing in
        /// Serialize and for reading in the private constructor.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<OtoscopyTestInformationComponent>(x => x.Configuration);

        private readonly TestInformationConfiguration configuration;
        public TestInformationConfiguration Configuration => configuration;


        /// <summary>
        /// The default configuration is built from three fixed flags and wrapped in an Initializer,
        /// so it goes through the same chooser path as a copy or a deserialization.
        /// </summary>
        public OtoscopyTestInformationComponent()
            : this(new DelegateValueChooser<IOtoscopyTestInformationComponent>(new Initializer { Configuration = new TestInformationConfiguration(false, false, true) }))
        {
        }

        /// <summary>
        /// Accepts any IReportComponent but forwards it through an as-cast to the typed copy
        /// constructor.
        /// </summary>
        public OtoscopyTestInformationComponent(IReportComponent other)
            : this(other as OtoscopyTestInformationComponent)
        {
        }

        /// <summary>
        /// Builds a new TestInformationConfiguration from the other one, so the two components hold
        /// separate configuration objects.
        /// </summary>
        public OtoscopyTestInformationComponent(OtoscopyTestInformationComponent other)
            : this(new DelegateValueChooser<IOtoscopyTestInformationComponent>(new Initializer { Configuration = new TestInformationConfiguration(other.Configuration) }))
        {
        }

        public OtoscopyTestInformationComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IOtoscopyTestInformationComponent>(objectSource))
        {
        }

        private OtoscopyTestInformationComponent(IValueChooser<IOtoscopyTestInformationComponent> initialValueChooser)
            : base(ComponentType<OtoscopyTestInformationComponentType>.Instance)
        {
            // The chooser receives a selector on the Initializer and the property's type, and the
            // returned delegate is invoked with the property name that Serialize writes under.
            configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration)).Invoke(ConfigurationPropertyName);
            // Clearing the flag here keeps construction from counting as an edit in IsChanged.
            configuration.ResetIsChanged();
        }

        /// <summary>
        /// The view model receives both the inherited componentConfiguration and this component's
        /// configuration; designMode and size are not passed on.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, System.Windows.Size? size = default(System.Windows.Size?))
        {
            return new ValbeLia.IxtadorOtoscopy.Views.OtoscopyTestInformationComponentViewModel(componentConfiguration, configuration, dataProvider);
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return new ComponentConfigurationViewModel(configuration);
        }

        /// <summary>
        /// Order is name, version, base fields, then the configuration under the key the
        /// constructor reads back.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        /// <summary>
        /// The component has no change state of its own, so IsChanged and ResetIsChanged delegate
        /// to the configuration.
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
        /// Plain holder handed to DelegateValueChooser, letting the default and copy constructors
        /// supply values in the same shape the deserializer reads.
        /// </summary>
        private class Initializer : IOtoscopyTestInformationComponent
        {
            public TestInformationConfiguration Configuration { get; set; }
        }
    }
}
