using System;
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
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
	/// <summary>
	/// This class is the Foundation for ETF Intact Report.
	/// </summary>
	public class EtfIntactComponent : Component, IEtfIntactComponent
	{
		#region Constant Strings

		/// <summary>
		/// Serialized Tag for the ETF Intact.
		/// </summary>
		public const string Moniker = "EtfIntactComponent";
		/// <summary>
		/// Version for serialization.
		/// </summary>
		public const string VersionValue = "1.0";
		/// <summary>
		/// Serialized name of the Configuration Constant.
		/// </summary>
		private static readonly string ConfigurationPropertyName =
				TypeUtil.GetPropertyName<EtfIntactComponent>(x => x.Configuration);
		#endregion
		/// <summary>
		/// The configuration is the only persisted state. The two lists below only track view
		/// models for disposal.
		/// </summary>
		private readonly EtfIntactConfiguration configuration;

		/// <summary>
		/// The list of EtfIntactComponentViewModel.
		/// </summary>
		private List<EtfIntactComponentViewModel> etfIntactComponentVMList;
		/// <summary>
		/// The list of ReportComponentConfigurationViewModel.
		/// </summary>
		private List<ComponentConfigurationViewModel> etfComponentConfigurationVMList;

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfIntactComponent"/> class.
		/// </summary>
		public EtfIntactComponent() :
				this(new DelegateValueChooser<IEtfIntactComponent>(new Initializer { Configuration = new EtfIntactConfiguration() }))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfIntactComponent"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		public EtfIntactComponent(IReportComponent other) :
				this(other as EtfIntactComponent)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfIntactComponent"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		public EtfIntactComponent(EtfIntactComponent other) :
				this(new DelegateValueChooser<IEtfIntactComponent>(new Initializer { Configuration = new EtfIntactConfiguration(other.Configuration) }))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfIntactComponent"/> class.
		/// </summary>
		/// <param name="objectSource">The object source.</param>
		public EtfIntactComponent(IObjectSource objectSource) :
				this(new DeserializerValueChooser<IEtfIntactComponent>(objectSource))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfIntactComponent"/> class.
		/// </summary>
		/// <param name="initialValueChooser">The initial value chooser.</param>
		private EtfIntactComponent(IValueChooser<IEtfIntactComponent> initialValueChooser) :
				base(ComponentType<EtfIntactComponentType>.Instance)
		{
			// New, copied and deserialized instances all pass through here. The value chooser
			// decides whether the configuration comes from an Initializer or from saved data.
			configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

			// The lists start empty, so Dispose is valid even if no view model was ever created.
			etfIntactComponentVMList = new List<EtfIntactComponentViewModel>();
			etfComponentConfigurationVMList = new List<ComponentConfigurationViewModel>();
		}

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		/// <value>
		/// The configuration.
		/// </value>
		public EtfIntactConfiguration Configuration
		{
			get { return configuration; }
		}

		/// <summary>
		/// Creates the report component view model.
		/// </summary>
		/// <param name="designMode">if set to <c>true</c> [design mode].</param>
		/// <param name="dataProvider">The data provider.</param>
		/// <param name="size">The size.</param>
		/// <returns></returns>
		public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider,
																																						 Size? size = null)
		{
			// Create View Model
			EtfIntactComponentViewModel viewModel = new EtfIntactComponentViewModel(configuration, dataProvider, designMode);

			// Every view model created is kept so Dispose can release it. The list grows with each
			// call until Dispose.
			etfIntactComponentVMList.Add(viewModel);

			return viewModel;
		}

		/// <summary>
		/// Creates the configuration view model.
		/// </summary>
		/// <returns></returns>
		public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
		{
			// The configuration view model edits the live configuration. It is tracked so Dispose
			// can release it.
			ComponentConfigurationViewModel viewModel = new ComponentConfigurationViewModel(configuration);
			etfComponentConfigurationVMList.Add(viewModel);

			return viewModel;
		}

		/// <summary>
		/// Serializes the specified serializer.
		/// </summary>
		/// <param name="serializer">The serializer.</param>
		public override void Serialize(ISerializer serializer)
		{
			// The tag name and version identify this component in saved reports. Changing either
			// changes what existing saved data is matched against.
			serializer.Name = Moniker;
			serializer.WriteVersion(VersionValue);

			base.Serialize(serializer);
			// The key is derived from the Configuration property name, and the deserializing
			// constructor reads it back under that key. Renaming the property changes the saved
			// format.
			serializer.WriteValue(ConfigurationPropertyName, configuration);
		}

		/// <summary>
		/// Determines whether this instance is changed.
		/// </summary>
		/// <returns></returns>
		public override bool IsChanged()
		{
			// Change state comes only from the configuration, not from the tracked view models.
			return configuration.IsChanged();
		}

		/// <summary>
		/// Resets the is changed.
		/// </summary>
		public override void ResetIsChanged()
		{
			configuration.ResetIsChanged();
		}

		/// <summary>
		/// Disposes of instance objects.
		/// </summary>
		public override void Dispose()
		{
			// Disposing this component also disposes every view model it handed out. Callers must
			// not use those view models afterwards.
			foreach(EtfIntactComponentViewModel etfIntactComponentVM in etfIntactComponentVMList)
			{
				etfIntactComponentVM.Dispose();
			}
			// Clearing after disposal means a second Dispose call does not dispose the same view
			// models again.
			etfIntactComponentVMList.Clear();
			foreach(ComponentConfigurationViewModel etfComponentConfigurationVM in etfComponentConfigurationVMList)
			{
				etfComponentConfigurationVM.Dispose();
			}
			// This clear serves the same purpose for configuration view models, so repeated
			// Dispose calls stay harmless.
			etfComponentConfigurationVMList.Clear();
		}

		/// <summary>
		/// This type carries a ready configuration to the value chooser through the component
		/// interface. It lets the default and copy constructors share the deserializing path.
		/// </summary>
		private class Initializer : IEtfIntactComponent
		{
			/// <summary>
			/// Gets the configuration.
			/// </summary>
			/// <value>
			/// The configuration.
			/// </value>
			public EtfIntactConfiguration Configuration { get; set; }
		}
	}
}
