/*
 * A page-number report block built the same way as the line block. Every public constructor yields
 * a value chooser for one PageNumberConfiguration, and the private constructor keeps the chosen
 * object or a new default. Unlike the line block, it also hands out configuration view models over
 * that same object, so those view models and the component work on one configuration. Both kinds
 * of view model are tracked in lists and disposed together.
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
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    /// <summary>
    /// Page footer showing "page n" or "page n of m". Its configuration (the format) is what is
    /// saved and change-tracked.
    /// </summary>
    public class PageNumberComponent : Component, IPageNumberComponent
    {
        public const string Moniker = "PageNumberComponent";
        public const string VersionValue = "1.0";

        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<PageNumberComponent>(x => x.Configuration);
        private readonly PageNumberConfiguration configuration;
        private readonly List<PageNumberViewModel> componentViewModelList = new List<PageNumberViewModel>();
        private readonly List<ComponentConfigurationViewModel> componentConfigurationViewModelList = new List<ComponentConfigurationViewModel>();

        public PageNumberComponent()
            : this(new Initializer { Configuration = new PageNumberConfiguration() }.ToValueChooser())
        {
        }

        /// <summary>
        /// other must implement IPageNumberComponent, because the as-cast gives null otherwise and
        /// the next constructor reads other.Configuration.
        /// </summary>
        public PageNumberComponent(IReportComponent other)
            : this(other as IPageNumberComponent)
        {
        }

        /// <summary>
        /// A new configuration is built from other's, so the two blocks do not share one.
        /// </summary>
        public PageNumberComponent(IPageNumberComponent other)
            : this(new Initializer { Configuration = new PageNumberConfiguration(other.Configuration) }.ToValueChooser())
        {
        }

        public PageNumberComponent(IObjectSource objectSource)
            : this(objectSource.ToValueChooser<IPageNumberComponent>())
        {
        }

        private PageNumberComponent(IValueChooser<IPageNumberComponent> initialValueChooser)
            : base(ComponentType<PageNumberComponentType>.Instance)
        {
            // The null fallback keeps configuration non-null for the view models and the
            // change-tracking calls.
            configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, () => Configuration)(ConfigurationPropertyName)
                            ?? new PageNumberConfiguration();
        }

        public PageNumberConfiguration Configuration => configuration;

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // designMode is passed through, and the inherited componentConfiguration goes along
            // with the page format.
            var viewModel = new PageNumberViewModel(componentConfiguration, configuration, dataProvider, designMode);
            componentViewModelList.Add(viewModel);
            return viewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            // Each call makes a new configuration view model over the same configuration and keeps
            // it for Dispose.
            var viewModel = new ComponentConfigurationViewModel(configuration);
            componentConfigurationViewModelList.Add(viewModel);
            return viewModel;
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
            componentViewModelList.ForEach(vm => vm?.Dispose());
            componentViewModelList.Clear();
            // Configuration view models are disposed after the display ones, and both lists end
            // empty.
            componentConfigurationViewModelList.ForEach(vm => vm?.Dispose());
            componentConfigurationViewModelList.Clear();
        }

        /// <summary>
        /// Plain holder that lets a ready configuration go through the value-chooser path.
        /// </summary>
        private class Initializer : IPageNumberComponent
        {
            public PageNumberConfiguration Configuration { get; set; }
        }
    }
}
