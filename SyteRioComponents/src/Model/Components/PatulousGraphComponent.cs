/*
 * Supplies a report component for the patulous graph, holding one PatulousEtfConfiguration, along
 * with its MEF-exported component type. The type's static factory and the component's view-model
 * method both fall back to a fixed 400 by 180 size, which the type exposes as Width and Height.
 * They also pass a design-time flag to the view model. Construction funnels through a private
 * constructor that takes the configuration from an Initializer or from a serialized source. Unlike
 * the tracking components, this one keeps no reference to the view models it returns, and its
 * Dispose is empty.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    /// <summary>
    /// Exported through MEF as an IReportComponentType; the static constructor sets a factory
    /// turning a data provider into a PatulousGraphComponentView.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class PatulousGraphComponentType : ComponentType<PatulousGraphComponentType>
    {
        static PatulousGraphComponentType()
        {
            ComponentVisualFactory = dataProvider =>
                                     {
                                         // The design-time flag is read from the data provider,
                                         // and the size comes from the static Width and Height,
                                         // 400 by 180.
                                         var viewModel
                                             = new PatulousGraphComponentViewModel(new PatulousEtfConfiguration(),
                                                                                   dataProvider,
                                                                                   new Size(Width, Height), dataProvider.IsDesignTime);
                                         return new PatulousGraphComponentView
                                                {
                                                    Content = viewModel
                                                };
                                     };
        }

        /// <summary>
        /// Default graph height, also used by PatulousGraphComponent when no size is passed.
        /// </summary>
        public static readonly int Height = 180;
        /// <summary>
        /// Default graph width, paired with Height to form the 400 by 180 fallback size.
        /// </summary>
        public static readonly int Width = 400;
        private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory;
    }

    public class PatulousGraphComponent : Component, IPatulousGraphComponent
    {
        #region Constructors
        
        /// <summary>
        /// Constructor specific to the component in the report document
        /// </summary>
        public PatulousGraphComponent()
            : this(new DelegateValueChooser<IPatulousGraphComponent>(new Initializer{Configuration = 
                                                                                         new PatulousEtfConfiguration()}))
        {
        }

        /// <summary>
        /// Copy constructor used by worksheet screening component
        /// </summary>
        public PatulousGraphComponent(IReportComponent other)
            :this(other as PatulousGraphComponent)
        {
        }

        /// <summary>
        /// Copy constructor specific to the component in the report document
        /// </summary>
        public PatulousGraphComponent(PatulousGraphComponent other)
            :this(new DelegateValueChooser<IPatulousGraphComponent>(new Initializer
                  {
                    Configuration = 
                        new PatulousEtfConfiguration(other.Configuration)
                  }))
        {
        }

        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        public PatulousGraphComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IPatulousGraphComponent>(objectSource))
        {
        }

        /// <summary>
        /// Every public constructor chains here. The default constructor supplies a new
        /// PatulousEtfConfiguration through an Initializer, the copy constructor a configuration
        /// built from the other's, and the deserializing constructor a DeserializerValueChooser.
        /// The IReportComponent overload uses as, so a component of any other type becomes null and
        /// reading its Configuration in the copy constructor throws.
        /// </summary>
        private PatulousGraphComponent(IValueChooser<IPatulousGraphComponent> valueChooser)
            : base(ComponentType<PatulousGraphComponentType>.Instance)
        {
            // The function returned by ChooseSerializable is applied to ConfigurationPropertyName,
            // the same key that Serialize writes.
            this.configuration = valueChooser.ChooseSerializable(p => p.Configuration, TypeUtil.GetType(()=> this.Configuration))
                                             (ConfigurationPropertyName);
        }
        #endregion
        #region Properties
        /// <summary>
        /// One name shared by reading and writing, derived from the Configuration property
        /// expression.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<PatulousGraphComponent>(p => p.Configuration);


        public PatulousEtfConfiguration Configuration
        {
            get { return this.configuration; }
        }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = default(Size?))
        {
            // With no size, the view model gets 400 by 180 from the component type; a supplied
            // size replaces both dimensions.
            var sizeParam = size ?? new Size(PatulousGraphComponentType.Width, PatulousGraphComponentType.Height);
            // The view model is returned without being stored, so the caller owns its lifetime.
            return new PatulousGraphComponentViewModel(this.configuration, dataProvider, sizeParam, designMode);
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            // Also returned untracked; it works on this component's own configuration object.
            return new ComponentConfigurationViewModel(this.configuration);
        }
        
        public const string Moniker = "PatulousGraphComponent";
        private const string VersionValue = "1.0";
        /// <summary>
        /// Writes the name, version "1.0", base component data and then the configuration, in that
        /// order.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }

        public override bool IsChanged()
        {
            return configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            // Unlike IsChanged, which only reads, this call clears the configuration's flag; both
            // need a non-null configuration.
            configuration.ResetIsChanged();
        }

        /// <summary>
        /// Empty because no view models are kept.
        /// </summary>
        public override void Dispose()
        {
        }

        #endregion
        #region Data Members
        private readonly PatulousEtfConfiguration configuration;
        #endregion

        /// <summary>
        /// Exists only so DelegateValueChooser has an IPatulousGraphComponent carrying the
        /// configuration.
        /// </summary>
        private class Initializer : IPatulousGraphComponent
        {
            public PatulousEtfConfiguration Configuration { get; set; }
        }
    }
}
