/*
 * Report component for facility information whose only state is a
 * FacilityInformationConfiguration. Each public constructor funnels into the private one, which
 * takes the configuration from a value chooser: either an Initializer holding a new or copied
 * configuration, or a deserializer over an object source. The configuration goes to each view
 * model the component creates and is serialized under the same property name the constructor
 * reads. It also decides IsChanged. Unlike the date/time component, this one keeps no record of
 * the view models it creates.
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
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;
using Component = ValbeLia.IxtadorCoreReporting.Model.Component;

namespace ValbeLia.ElreBex.Model.Components
{
    public class FacilityInformationComponent : Component
    {
        /// <summary>
        /// Written as the serializer's name in Serialize.
        /// </summary>
        public const string Moniker = "FacilityInformationComponent";

        public const string VersionValue = "1.0";

        /// <summary>
        /// Key used both when the constructor reads the configuration and when Serialize writes it.
        /// </summary>
        private static readonly string ConfigurationPropertyName =
            TypeUtil.GetPropertyName<FacilityInformationComponent>(x => x.Configuration);

        private readonly FacilityInformationConfiguration configuration;

        #region Constructors

        public FacilityInformationComponent()
            : this(new DelegateValueChooser<IFacilityInformationComponent>(
                new Initializer { Configuration = new FacilityInformationConfiguration() }))
        {
        }

        /// <summary>
        /// other must be a FacilityInformationComponent itself; otherwise null reaches the copy
        /// constructor, which reads other.Configuration.
        /// </summary>
        public FacilityInformationComponent(IReportComponent other)
            : this(other as FacilityInformationComponent)
        {
        }

        /// <summary>
        /// Builds a new configuration object from the other component's configuration rather than
        /// reusing that instance.
        /// </summary>
        public FacilityInformationComponent(FacilityInformationComponent other)
            : this(new DelegateValueChooser<IFacilityInformationComponent>(new Initializer
                { Configuration = new FacilityInformationConfiguration(other.Configuration) }))
        {
        }

        public FacilityInformationComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IFacilityInformationComponent>(objectSource))
        {
        }

        /// <summary>
        /// The base receives the single FacilityInformationComponentType instance.
        /// </summary>
        private FacilityInformationComponent(IValueChooser<IFacilityInformationComponent> initialValueChooser)
            : base(ComponentType<FacilityInformationComponentType>.Instance)
        {
            // ChooseSerializable returns a function, which is then called with
            // ConfigurationPropertyName to produce the configuration.
            this.configuration = initialValueChooser
                    .ChooseSerializable(
                        x => x.Configuration,
                        TypeUtil.GetType(() => this.Configuration))
                (ConfigurationPropertyName);
        }

        #endregion Constructors

        #region Properties

        public FacilityInformationConfiguration Configuration { get { return this.configuration; } }

        #endregion Properties

        #region Methods

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode,
            IDataProvider dataProvider, Size? size = null)
        {
            // Each call returns a new view model, which is not stored.
            return new FacilityInformationViewModel(this.componentConfiguration, this.configuration, dataProvider);
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return new ComponentConfigurationViewModel(this.configuration);
        }

        /// <summary>
        /// Writes the name, then the version, then the base data, then the configuration.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }

        /// <summary>
        /// Only the configuration's change flag counts toward the component's changed state.
        /// </summary>
        public override bool IsChanged()
        {
            return this.configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            this.configuration.ResetIsChanged();
        }

        /// <summary>
        /// Nothing is released here, since this component holds no references to the view models it
        /// creates.
        /// </summary>
        public override void Dispose() { }

        #endregion Methods

        /// <summary>
        /// Minimal IFacilityInformationComponent that hands a chosen configuration to
        /// DelegateValueChooser.
        /// </summary>
        private class Initializer : IFacilityInformationComponent
        {
            public FacilityInformationConfiguration Configuration { get; set; }
        }
    }
}
