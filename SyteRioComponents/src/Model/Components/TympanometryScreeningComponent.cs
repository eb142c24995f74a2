/*
 * Defines a tympanometry screening report component holding one ScreeningConfiguration. All public
 * constructors chain into a private one that obtains the configuration through a value chooser and
 * then creates the two tracking lists. Each view model and configuration view model it creates
 * wraps that shared configuration. Each is recorded in one of those lists so Dispose can release
 * it later. Serialize writes the configuration under a property name computed once from the
 * Configuration property, the same name the deserializing constructor reads.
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
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.SyteRio.Model.Components;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    /// <summary>
    /// The constructors below cover four cases: a default configuration, a copy from a generic
    /// IReportComponent, a copy from another screening component, and deserialization from an
    /// object source.
    /// </summary>
    public class TympanometryScreeningComponent : Component, ITympanometryScreeningComponent
    {
        #region Constructors

        /// <summary>
        /// Constructor specific to the component in the report document
        /// </summary>
        public TympanometryScreeningComponent()
            : this(new DelegateValueChooser<ITympanometryScreeningComponent>(new Initializer{Configuration = new ScreeningConfiguration()}))
        {
        }

        /// <summary>
        /// Copy constructor used by worksheet screening component
        /// </summary>
        public TympanometryScreeningComponent(IReportComponent other) 
            : this(other as TympanometryScreeningComponent)
        {
        }

        /// <summary>
        /// Copy constructor specific to the component in the report document
        /// </summary>
        public TympanometryScreeningComponent(TympanometryScreeningComponent other)
            : this(new DelegateValueChooser<ITympanometryScreeningComponent>(new Initializer{Configuration = 
                                                                                                  new ScreeningConfiguration(other.Configuration)
            }))
        {
        }

        /// <summary>
        /// Constructor used for deserialization
        /// </summary>
        public TympanometryScreeningComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<ITympanometryScreeningComponent>(objectSource))
        {
        }

        /// <summary>
        /// The default and copy constructors pass a DelegateValueChooser over an Initializer, with
        /// the copy building a new ScreeningConfiguration from the other's. The deserializing
        /// constructor passes a DeserializerValueChooser. The IReportComponent overload casts with
        /// as, so a non-screening component arrives as null and the copy constructor throws when
        /// reading its Configuration.
        /// </summary>
        private TympanometryScreeningComponent(IValueChooser<ITympanometryScreeningComponent> initialValueChooser)
            : base(ComponentType<TympanometryScreeningComponentType>.Instance)
        {
            // The chooser is given the Initializer selector and the configuration type, and its
            // result function is called with ConfigurationPropertyName.
            configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => this.Configuration))(ConfigurationPropertyName);
            // Both lists are created here in the shared constructor, so every construction path
            // has them ready before Dispose or the Create methods run.
            tympScreeningGraphComponentVMList = new List<TympanometryScreeningComponentViewModel>();
            tympScreeningComponentConfigurationVMList = new List<ComponentConfigurationViewModel>();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Used for both reading and writing, so the stored key always matches the property
        /// expression.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<TympanometryScreeningComponent>(x => x.Configuration);

        public ScreeningConfiguration Configuration
        {
            get { return this.configuration; }
        }

        


        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = default(Size?))
        {
            // The view model is built from the configuration and data provider alone; designMode
            // and size are not passed to it.
            var vm = new TympanometryScreeningComponentViewModel(this.configuration, dataProvider);
            // Kept so Dispose can release it; one entry is added per call.
            tympScreeningGraphComponentVMList.Add(vm);

            return vm;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            // Shares this component's configuration object and is tracked for disposal.
            var vm = new ComponentConfigurationViewModel(this.configuration);
            tympScreeningComponentConfigurationVMList.Add(vm);
            return vm;
        }

        public const string Moniker = "TympanometryScreeningComponent";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Writes the name, then version "1.0", then base data, then the configuration under
        /// ConfigurationPropertyName.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);
            serializer.WriteValue(ConfigurationPropertyName, this.configuration);
        }
        #endregion
        #region Data Members
        private readonly ScreeningConfiguration configuration;
        private List<TympanometryScreeningComponentViewModel> tympScreeningGraphComponentVMList;
        private List<ComponentConfigurationViewModel> tympScreeningComponentConfigurationVMList;
        #endregion

        public override bool IsChanged()
        {
            // Changed state comes solely from the configuration.
            return this.configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            this.configuration.ResetIsChanged();
        }

        /// <summary>
        /// Disposes each recorded view model, skipping nulls, then clears both lists so a later
        /// call finds nothing to dispose.
        /// </summary>
        public override void Dispose()
        {
            foreach( TympanometryScreeningComponentViewModel vm in tympScreeningGraphComponentVMList )
            {
                vm?.Dispose();
            }
            tympScreeningGraphComponentVMList.Clear();

            foreach ( ComponentConfigurationViewModel vm in tympScreeningComponentConfigurationVMList )
            {
                vm?.Dispose();
            }
            tympScreeningComponentConfigurationVMList.Clear();
        }
        /// <summary>
        /// Gives DelegateValueChooser an ITympanometryScreeningComponent whose only content is the
        /// configuration.
        /// </summary>
        private class Initializer : ITympanometryScreeningComponent
        {
            public ScreeningConfiguration Configuration { get; set; }
        }
    }
}
