/*
 * Defines a report component that holds one multi-frequency tympanometry graph configuration,
 * along with the component type that MEF exports for it. Every public constructor passes a value
 * chooser to one private constructor, which fills the configuration either from an Initializer or
 * from a serialized object source. The component hands that same configuration object to each view
 * model and configuration view model it creates. It records those view models and disposes them in
 * Dispose. Serialize stores the configuration under the same property name that the deserializing
 * constructor reads.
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
    /// Exported through MEF as an IReportComponentType; its static constructor installs a factory
    /// that turns a data provider into a TympanometryComponentView.
    /// </summary>
    [Export(typeof(IReportComponentType))]
    public class MultiHzComponentType : ComponentType<MultiHzComponentType>
    {
        static MultiHzComponentType()
        {
            ComponentVisualFactory = dataProvider =>
            {
                // The view model gets a new default configuration rather than any component's
                // settings, and default(Size), which is 0 by 0.
                var viewModel = new MultiHzComponentViewModel(new MultiHzTympanometryGraphConfiguration(), dataProvider, default(Size));
                return new TympanometryComponentView()
                {
                    Content = viewModel
                };
            };
        }
        
        private static readonly Func<IDataProvider, FrameworkElement> ComponentVisualFactory;
    }

    public class MultiHzComponent : Component, IMultiHzComponent
    {
        #region Constructors
        
        /// <summary>
        /// Constructor specific to the component in the report document
        /// </summary>
        public MultiHzComponent()
            : this(new DelegateValueChooser<IMultiHzComponent>(new Initializer{Configuration = 
                                                                                         new MultiHzTympanometryGraphConfiguration()}))
        {
        }

        /// <summary>
        /// Copy constructor used by worksheet screening component
        /// </summary>
        public MultiHzComponent(IReportComponent other)
            :this(other as MultiHzComponent)
        {
        }

        /// <summary>
        /// Copy constructor specific to the component in the report document
        /// </summary>
        public MultiHzComponent(MultiHzComponent other)
            :this(new DelegateValueChooser<IMultiHzComponent>(new Initializer
                  {
                    Configuration = 
                        new MultiHzTympanometryGraphConfiguration(other.Configuration)
                  }))
        {
        }

        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        public MultiHzComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IMultiHzComponent>(objectSource))
        {
        }

        /// <summary>
        /// All four public constructors end here. The default one supplies an Initializer holding a
        /// new configuration, and the copy constructors supply one holding a configuration built
        /// from the other component's. The deserializing one supplies a DeserializerValueChooser
        /// over the object source. The IReportComponent overload casts with as, so an argument of
        /// any other type reaches the copy constructor as null and reading its Configuration
        /// throws; callers must pass a MultiHzComponent.
        /// </summary>
        private MultiHzComponent(IValueChooser<IMultiHzComponent> valueChooser)
            : base(ComponentType<MultiHzComponentType>.Instance)
        {
            // ChooseSerializable gets the selector over the Initializer view and the
            // configuration's type, and its returned function is called with the property name, so
            // one statement serves both in-memory and stored construction.
            configuration = valueChooser.ChooseSerializable(p => p.Configuration, TypeUtil.GetType(()=> this.Configuration))
                                        (ConfigurationPropertyName);
        }
        #endregion
        #region Properties
        /// <summary>
        /// Computed once from the property expression, so the key read in the constructor and the
        /// key written in Serialize are always the same string.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<MultiHzComponent>(p => p.Configuration);


        public MultiHzTympanometryGraphConfiguration Configuration
        {
            get { return this.configuration; }
        }

        /// <summary>
        /// Gains one entry per CreateReportComponentViewModel call and is emptied only by Dispose.
        /// </summary>
        private List<MultiHzComponentViewModel> multiHzComponentVMList = new List<MultiHzComponentViewModel>();
        /// <summary>
        /// Gains one entry per CreateReportComponentConfigurationViewModel call and is emptied only
        /// by Dispose.
        /// </summary>
        private List<ComponentConfigurationViewModel> multiHzComponentConfigurationVMList = new List<ComponentConfigurationViewModel>();
        
        #endregion
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = default(Size?))
        {
            // A null size becomes default(Size), that is 0 by 0.
            var sizeParam = size ?? default(Size);
            // Every view model shares this component's configuration object rather than a copy.
            var vm = new MultiHzComponentViewModel(this.configuration, dataProvider, sizeParam);
            multiHzComponentVMList.Add(vm);
            return vm;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var vm = new ComponentConfigurationViewModel(this.configuration);
            multiHzComponentConfigurationVMList.Add(vm);
            return vm;
        }
        
        public const string Moniker = "MultiHzComponent";
        private const string VersionValue = "1.0";

        /// <summary>
        /// Writes in a fixed order: element name, version "1.0", base component data, then the
        /// configuration under ConfigurationPropertyName.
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
            // Change tracking lives entirely in the configuration; nothing else on the component
            // is checked.
            return configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            // The null-conditional call turns this into a no-op if no configuration was chosen.
            configuration?.ResetIsChanged();
        }

        public override void Dispose()
        {
            // Null entries are skipped, and clearing both lists afterwards means a second Dispose
            // call disposes nothing again.
            foreach( MultiHzComponentViewModel vm in multiHzComponentVMList )
            {
                vm?.Dispose();
            }
            multiHzComponentVMList.Clear();


            foreach ( ComponentConfigurationViewModel vm in multiHzComponentConfigurationVMList )
            {
                vm?.Dispose();
            }
            multiHzComponentConfigurationVMList.Clear();
            
        }
        #region Data Members
        private readonly MultiHzTympanometryGraphConfiguration configuration;
        #endregion

        /// <summary>
        /// Carries only a configuration, giving DelegateValueChooser an IMultiHzComponent to read
        /// during construction.
        /// </summary>
        private class Initializer : IMultiHzComponent
        {
            public MultiHzTympanometryGraphConfiguration Configuration { get; set; }
        }
    }
    
}
