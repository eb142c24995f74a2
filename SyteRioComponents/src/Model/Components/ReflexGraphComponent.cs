/*
 * Reflex graph report component whose only state is a ReflexGraphConfiguration, which it turns
 * into view models, serialized data and change tracking. Each public constructor picks where the
 * configuration comes from: a new default, another component's configuration, or a stored object
 * source. It wraps that choice in a value chooser and hands it to the private constructor. The
 * private constructor pulls the configuration out under ConfigurationPropertyName. Serialize
 * writes it back under that same key.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    public class ReflexGraphComponent : Component, IReflexGraphComponent
    {
        public const string Moniker = "ReflexGraphComponent";
        public const string VersionValue = "1.0";

        private readonly ReflexGraphConfiguration configuration;

        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<ReflexGraphComponent>((p => p.Configuration));

        public ReflexGraphComponent() : this(new DelegateValueChooser<IReflexGraphComponent>(new Initializer { Configuration = new ReflexGraphConfiguration() }))
        {
        }

        /// <summary>
        /// The cast gives null for any component that is not a ReflexGraphComponent, and the copy
        /// constructor reads other.Configuration, so callers must pass this type.
        /// </summary>
        public ReflexGraphComponent(IReportComponent other) : this(other as ReflexGraphComponent)
        {
        }

        /// <summary>
        /// Builds a new ReflexGraphConfiguration from the source's configuration rather than
        /// sharing the source's instance.
        /// </summary>
        public ReflexGraphComponent(ReflexGraphComponent other) : this(new DelegateValueChooser<IReflexGraphComponent>(new Initializer { Configuration = new ReflexGraphConfiguration(other.Configuration) }))
        {
        }

        public ReflexGraphComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IReflexGraphComponent>(objectSource))
        {
        }

        private ReflexGraphComponent(IValueChooser<IReflexGraphComponent> initialValueChooser)
            : base(ComponentType<ReflexGraphComponentType>.Instance)
        {
            configuration = initialValueChooser.ChooseSerializable(m => m.Configuration,
                    TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);
        }

        public ReflexGraphConfiguration Configuration
        {
            get { return configuration; }
        }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider,
            Size? size = null)
        {
            // Without an explicit size, falls back to the type's default, so a null size gives
            // Size(400, 180).
            return new ReflexGraphComponentViewModel(
                configuration, dataProvider,
                size ?? new Size(ReflexGraphComponentType.Width, ReflexGraphComponentType.Height),
                designMode);
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return new ComponentConfigurationViewModel(configuration);
        }

        public override void Serialize(ISerializer serializer)
        {
            // Name, version and base data are written before the configuration, which goes under
            // ConfigurationPropertyName, the key the private constructor reads back.
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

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
        /// Minimal carrier of a ready configuration that DelegateValueChooser reads in place of a
        /// serialized source.
        /// </summary>
        private class Initializer : IReflexGraphComponent
        {
            public ReflexGraphConfiguration Configuration { get; set; }
        }
    }
}
