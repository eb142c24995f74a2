/*
 * A horizontal-rule report block whose whole state is one LineConfiguration object. Every public
 * constructor turns its source into a value chooser for the private constructor: a fresh
 * configuration, a copy of another line's configuration, or saved data. The private constructor
 * falls back to a default configuration when none is chosen. View models receive that same
 * configuration object rather than a copy, so the saved and tracked state is whatever that shared
 * object holds.
 */
using System.Collections.Generic;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Properties;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    /// <summary>
    /// Horizontal rule. Its configuration (colour, thickness, dash and gap) is what is saved and
    /// change-tracked.
    /// </summary>
    public class LineComponent : Component, ILineComponent
    {
        public const string Moniker = "LineComponent";
        public const string VersionValue = "1.0";

        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<LineComponent>(x => x.Configuration);
        private readonly LineConfiguration configuration;
        private readonly List<LineViewModel> componentViewModelList = new List<LineViewModel>();

        public LineComponent()
            : this(new Initializer { Configuration = new LineConfiguration() }.ToValueChooser())
        {
        }

        /// <summary>
        /// other must implement ILineComponent, because the as-cast gives null otherwise and the
        /// next constructor reads other.Configuration.
        /// </summary>
        public LineComponent(IReportComponent other)
            : this(other as ILineComponent)
        {
        }

        /// <summary>
        /// The configuration is built anew from other's, so the two lines do not share one
        /// configuration object.
        /// </summary>
        public LineComponent(ILineComponent other)
            : this(new Initializer { Configuration = new LineConfiguration(other.Configuration) }.ToValueChooser())
        {
        }

        public LineComponent(IObjectSource objectSource)
            : this(objectSource.ToValueChooser<ILineComponent>())
        {
        }

        private LineComponent(IValueChooser<ILineComponent> initialValueChooser)
            : base(ComponentType<LineComponentType>.Instance)
        {
            // The null fallback keeps configuration non-null, so IsChanged, ResetIsChanged and the
            // view models never receive null.
            configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, () => Configuration)(ConfigurationPropertyName)
                            ?? new LineConfiguration();
        }

        public LineConfiguration Configuration => configuration;

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var viewModel = new LineViewModel(configuration, dataProvider);
            componentViewModelList.Add(viewModel);
            return viewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return new NullReportComponentConfigurationViewModel(Resources.LinePropertiesPhrase);
        }

        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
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
            // Disposes every view model handed out and empties the list, so a second call does
            // nothing.
            componentViewModelList.ForEach(vm => vm?.Dispose());
            componentViewModelList.Clear();
        }

        /// <summary>
        /// Plain holder that lets a ready configuration go through the same value-chooser path as
        /// saved data.
        /// </summary>
        private class Initializer : ILineComponent
        {
            public LineConfiguration Configuration { get; set; }
        }
    }
}
