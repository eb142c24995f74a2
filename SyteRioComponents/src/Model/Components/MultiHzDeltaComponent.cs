/*
 * Provides a report component for the multi-frequency delta graph, together with the MEF-exported
 * component type that can build a default visual for it. Construction always goes through a
 * private constructor that takes a value chooser. That chooser yields either a supplied
 * configuration or one read from a serialized object source. The resulting configuration object is
 * shared with every view model and configuration view model the component makes. Those view models
 * are kept in two lists until Dispose releases them. Serialization and change tracking both run
 * through the configuration, keyed by a property name computed once from the Configuration
 * property.
 */
using System;
using System.Collections.Generic;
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
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    /// <summary>
    /// Registered with MEF as an IReportComponentType; the static constructor assigns a factory
    /// mapping a data provider to a TympanometryComponentView holding a delta view model.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class MultiHzDeltaComponentType : ComponentType<MultiHzDeltaComponentType>
    {
        static MultiHzDeltaComponentType()
        {
            ComponentVisualFactory = dataProvider =>
            {
                // Uses a fresh default MultiHzDeltaGraphConfiguration and a 0 by 0 size from
                // default(Size).
                var viewModel = new MultiHzDeltaComponentViewModel(new MultiHzDeltaGraphConfiguration(), dataProvider, default(Size));
                return new TympanometryComponentView()
                {
                    Content = viewModel
                };
            };
        }
        
        private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory;
    }

    public class MultiHzDeltaComponent : Component, IMultiHzDeltaComponent
    {
        #region Constructors
        
        /// <summary>
        /// Constructor specific to the component in the report document
        /// </summary>
        public MultiHzDeltaComponent()
            : this(new DelegateValueChooser<IMultiHzDeltaComponent>(new Initializer{Configuration = 
                                                                                         new MultiHzDeltaGraphConfiguration()}))
        {
        }

        /// <summary>
        /// Copy constructor used by worksheet screening component
        /// </summary>
        public MultiHzDeltaComponent(IReportComponent other)
            :this(other as MultiHzDeltaComponent)
        {
        }

        /// <summary>
        /// Copy constructor specific to the component in the report document
        /// </summary>
        public MultiHzDeltaComponent(MultiHzDeltaComponent other)
            :this(new DelegateValueChooser<IMultiHzDeltaComponent>(new Initializer
                  {
                    Configuration = 
                        new MultiHzDeltaGraphConfiguration(other.Configuration)
                  }))
        {
        }

        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        public MultiHzDeltaComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IMultiHzDeltaComponent>(objectSource))
        {
        }

        /// <summary>
        /// Shared end point of the four public constructors. The default and copy constructors wrap
        /// an Initializer in a DelegateValueChooser; the copy receives a configuration built from
        /// the source's through the configuration's copy constructor. The deserializing constructor
        /// wraps the object source in a DeserializerValueChooser. The IReportComponent overload
        /// relies on an as cast, so anything other than a MultiHzDeltaComponent arrives as null and
        /// the chained constructor throws when it reads other.Configuration.
        /// </summary>
        private MultiHzDeltaComponent(IValueChooser<IMultiHzDeltaComponent> valueChooser)
            : base(ComponentType<MultiHzDeltaComponentType>.Instance)
        {
            // The chooser receives the Initializer selector and the configuration type, and the
            // function it returns is then invoked with the stored property name.
            configuration = valueChooser.ChooseSerializable(p => p.Configuration, TypeUtil.GetType(()=> this.Configuration))
                                        (ConfigurationPropertyName);
        }
        #endregion
        #region Properties
        /// <summary>
        /// Built from the lambda once per type, this name is used both to read the configuration in
        /// the constructor and to write it in Serialize, keeping the two keys identical.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<MultiHzDeltaComponent>(p => p.Configuration);


        public MultiHzDeltaGraphConfiguration Configuration
        {
            get { return this.configuration; }
        }

        /// <summary>
        /// Records every view model from CreateReportComponentViewModel so Dispose can release it;
        /// it only shrinks when Dispose clears it.
        /// </summary>
        private List<MultiHzDeltaComponentViewModel> multiHzDeltaComponentVMList = new List<MultiHzDeltaComponentViewModel>();
        /// <summary>
        /// Records every configuration view model handed out, for disposal in Dispose.
        /// </summary>
        private List<ComponentConfigurationViewModel> multiHzDeltaConfigurationVMList = new List<ComponentConfigurationViewModel>();
        
        #endregion
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = default(Size?))
        {
            // When no size is given, the view model receives default(Size), a 0 by 0 size.
            var sizeParam = size ?? default(Size);
            // A new view model per call, all reading the same configuration instance owned by this
            // component.
            var vm = new MultiHzDeltaComponentViewModel(this.configuration, dataProvider, sizeParam);
            multiHzDeltaComponentVMList.Add(vm);
            return vm;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var vm = new ComponentConfigurationViewModel(this.configuration);
            multiHzDeltaConfigurationVMList.Add(vm);
            return vm;
        }
        
        public const string Moniker = "MultiHzDeltaComponent";
        private const string VersionValue = "1.0";

        /// <summary>
        /// Order matters for the stored form: name first, then version "1.0", then base data, then
        /// the configuration under ConfigurationPropertyName.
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
            // The component reports as changed exactly when its configuration does.
            return this.configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            // Does nothing when the configuration is null.
            this.configuration?.ResetIsChanged();
        }

        public override void Dispose()
        {
            // Disposes every recorded view model, skipping null entries, and then clears the list
            // so repeated calls do not dispose them twice.
            foreach( MultiHzDeltaComponentViewModel vm in multiHzDeltaComponentVMList )
            {
                vm?.Dispose();
            }
            multiHzDeltaComponentVMList.Clear();


            foreach ( ComponentConfigurationViewModel vm in multiHzDeltaConfigurationVMList )
            {
                vm?.Dispose();
            }
            multiHzDeltaConfigurationVMList.Clear();
            
        }
        #region Data Members
        private readonly MultiHzDeltaGraphConfiguration configuration;
        #endregion

        /// <summary>
        /// Private holder implementing IMultiHzDeltaComponent so DelegateValueChooser can read a
        /// configuration from it at construction time.
        /// </summary>
        private class Initializer : IMultiHzDeltaComponent
        {
            public MultiHzDeltaGraphConfiguration Configuration { get; set; }
        }
    }
    
}
