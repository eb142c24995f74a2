/*
 * Registers an audiogram table report component type for composition. It also defines the
 * component that holds an AudiogramTableConfiguration, creates view models over it and splits its
 * fine-resolution data points into page-sized layouts. All public constructors end in one private
 * constructor that takes the configuration from a value chooser, so new, copied and deserialized
 * components are set up the same way. Serialize writes the configuration under the same property
 * name that constructor reads. Layout can be called again with its previous result, resuming at
 * the index kept in LayoutInfo until LayoutComplete is true. View models created here are kept in
 * lists and disposed together in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel.Composition;

using ValbeLia.SyriTra.Views;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Converters;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;

namespace ValbeLia.SyriTra.Model.Components
{
    #region AudiogramTableComponentType

    /// <summary>
    /// Exported as an IReportComponentType so a composition container can discover the audiogram
    /// table type.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class AudiogramTableComponentType : ComponentType<AudiogramTableComponentType>
    {
        /// <summary>
        /// Builds a view around a fresh view model over a default configuration and the given data
        /// provider, independent of any component instance's settings.
        /// </summary>
        private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory = (IDataProvider dataProvider) =>
                                                                                               {
                                                                                                   var viewModel = new AudiogramTableComponentViewModel(new AudiogramTableConfiguration(), dataProvider);
                                                                                                   return new AudiometryComponentView
                                                                                                          {
                                                                                                              Content = viewModel
                                                                                                          };
                                                                                               };
    }

    #endregion

    public class AudiogramTableComponent : Component, IDynamicLayout, IDynamicLayoutProvider
    {
        public class AudiogramTableLayoutInfo
        {
            /// <summary>
            /// Index into the fine-resolution list where the next Layout call starts; 0 when there
            /// is no earlier result.
            /// </summary>
            public int Item { get; set; }

            public AudiogramTableComponentViewModel ViewModel { get; set; }
        }

        /// <summary>
        /// Supplies a ready configuration to DelegateValueChooser for the constructors that do not
        /// deserialize.
        /// </summary>
        private class Initializer : IAudiogramTableComponent
        {
            public AudiogramTableConfiguration Configuration { get; set; }
        }

        public const string Moniker = "AudiogramTableComponent";
        public const string VersionValue = "1.0";

        private readonly List<AudiogramTableComponentViewModel> componentViewModelList;
        private readonly List<ComponentConfigurationViewModel> configurationViewModelList;

        public AudiogramTableComponent() : this(new DelegateValueChooser<IAudiogramTableComponent>(new Initializer { Configuration = new AudiogramTableConfiguration() }))
        {
        }

        /// <summary>
        /// The argument must be an AudiogramTableComponent: as yields null for any other type, and
        /// the copy constructor then reads other.Configuration.
        /// </summary>
        public AudiogramTableComponent(IReportComponent other) : this(other as AudiogramTableComponent)
        {
        }

        /// <summary>
        /// The copy gets its own AudiogramTableConfiguration built from other's, so the two
        /// components never hold the same instance.
        /// </summary>
        public AudiogramTableComponent(AudiogramTableComponent other) : this(new DelegateValueChooser<IAudiogramTableComponent>(new Initializer
                                                                                           {
                                                                                               Configuration = new AudiogramTableConfiguration(other.Configuration)
                                                                                           }))
        {
        }

        /// <summary>
        /// Restores the configuration from a source written in the form Serialize produces.
        /// </summary>
        public AudiogramTableComponent(IObjectSource objectSource) : this(new DeserializerValueChooser<IAudiogramTableComponent>(objectSource))
        {
        }

        private AudiogramTableComponent(IValueChooser<IAudiogramTableComponent> initialValueChooser)
         : base(ComponentType<AudiogramTableComponentType>.Instance)
        {
            // The selector x => x.Configuration serves choosers built on an Initializer; the
            // property type and name identify the stored value for the deserializing chooser.
            Configuration = initialValueChooser.ChooseSerializable<AudiogramTableConfiguration>(x => x.Configuration, TypeUtil.GetType(() => this.Configuration))(
                ConfigurationPropertyName);

            // Both lists start empty and record every view model this instance hands out, so
            // Dispose can release them.
            componentViewModelList = new List<AudiogramTableComponentViewModel>();
            configurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        /// <summary>
        /// Static, so it is resolved before any instance constructor uses it, and serialization and
        /// deserialization share the same key.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<AudiogramTableComponent>(x => x.Configuration);

        public AudiogramTableConfiguration Configuration { get; }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var viewModel = new AudiogramTableComponentViewModel(Configuration, dataProvider);
            // Each call adds another tracked view model that shares this component's Configuration
            // object.
            componentViewModelList.Add(viewModel);

            return viewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var viewModel = new ComponentConfigurationViewModel(Configuration);
            configurationViewModelList.Add(viewModel);

            return viewModel;
        }

        public override void Serialize(ISerializer serializer)
        {
            // Name and version come first, then the base-class data, then the configuration under
            // the key the deserializing constructor reads.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, Configuration);
        }

        public void Layout(Size data, bool displayHeader, bool useOverflowLayout)
        {
        }

        public LayoutResult Layout(LayoutResult lastResult, Size maximumSize, IDataProvider dataProvider)
        {
            // Resumes at the item stored by the previous call, or at 0 when lastResult is null or
            // carries another kind of layout info.
            var startingIndex = (lastResult?.LayoutInfo as AudiogramTableLayoutInfo)?.Item ?? 0;
            var availableWidth = maximumSize.Width;
            var grid = new Grid();
            var column = 0;

            // The whole list is fetched on every call; each table receives all of it, and the
            // converter's StartingItem selects where it begins.
            var fineResolutionList = AudiogramTableComponentViewModel.GetFineResolutionDataPoints(dataProvider, Configuration);
            var fineResolutionListCount = fineResolutionList.Count;

            // Each table uses 200 units of width. For a width of 650 the loop runs at 650, 450 and
            // 250 and stops at 50, so at most three columns. Width shrinks on every pass even if a
            // table shows nothing, so the loop always ends.
            while (startingIndex < fineResolutionListCount && 200 < availableWidth)
            {
                var fineResolutionTableViewModel = new FineResolutionTableViewModel(Configuration.Layout, 0) { IsReport = true, FineResolutionList = fineResolutionList };
                var fineResolutionTable = new FineResolutionTable { DataContext = fineResolutionTableViewModel };
                FineResolutionListConverter converter;
                try {
                    // The converter taken from the table's resources reports how many items were
                    // shown; StartingItem tells it where this table begins.
                    converter = (FineResolutionListConverter) fineResolutionTable.FindResource("FineResolutionListConverter");
                    converter.StartingItem = startingIndex;
                } catch(Exception) {
                    // If the resource lookup throws, a new converter is used so DisplayedItems can
                    // still be read below.
                    converter = new FineResolutionListConverter();
                }

                // Lays the table out at width 102 and the full page height before DisplayedItems
                // is read.
                fineResolutionTable.Measure(new Size(102, maximumSize.Height));
                fineResolutionTable.Arrange(new Rect(0, 0, 102, maximumSize.Height));
                fineResolutionTable.UpdateLayout();

                grid.ColumnDefinitions.Add(new ColumnDefinition());
                // Each table goes into its own new column, left to right in creation order.
                fineResolutionTable.SetValue(Grid.ColumnProperty, column++);
                grid.Children.Add(fineResolutionTable);

                // Example: with 25 items and tables showing 10, 10 and 5, the index goes 0, 10,
                // 20, 25 and LayoutComplete becomes true.
                startingIndex += converter.DisplayedItems;
                availableWidth -= 200;
            }

            // The assembled grid is laid out at the full maximum size before it is returned.
            grid.Measure(maximumSize);
            grid.Arrange(new Rect(maximumSize));
            grid.UpdateLayout();

            // LayoutInfo always holds the next index, so a later call given this result continues
            // where this page ended.
            return new LayoutResult
                   {
                       Layout = grid,
                       LayoutComplete = startingIndex >= fineResolutionListCount,
                       LayoutInfo = new AudiogramTableLayoutInfo { Item = startingIndex }
                   };
        }

        public override bool IsChanged()
        {
            // Change tracking lives entirely in the configuration.
            return Configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            Configuration.ResetIsChanged();
        }

        public override void Dispose()
        {
            // Disposes the view models from both factory methods; clearing the lists afterwards
            // leaves nothing for a second Dispose to dispose.
            foreach (var component in componentViewModelList)
            {
                component?.Dispose();
            }
            componentViewModelList.Clear();

            foreach (var component in configurationViewModelList)
            {
                component?.Dispose();
            }
            configurationViewModelList.Clear();
        }
    }
}
