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
	/// This class is the Foundation for ETF Perforated Report.</summary>
	public class EtfPerforatedComponent : Component, IEtfPerforatedComponent
	{
		#region Constant Strings

		/// <summary>
		/// Serialized Tag for the ETF Perforated.
		/// </summary>
		public const string Moniker = "EtfPerforatedComponent";
		/// <summary>
		/// Version for serialization.
		/// </summary>
		public const string VersionValue = "1.0";
		/// <summary>
		/// Serialized name of the Configuration Constant.
		/// </summary>
		private static readonly string ConfigurationPropertyName =
				TypeUtil.GetPropertyName<EtfPerforatedComponent>(x => x.Configuration);
		#endregion

		/// <summary>
		/// The configuration is the only persisted state. The two lists below only track view
		/// models for disposal.
		/// </summary>
		private readonly EtfPerforatedConfiguration configuration;

		/// <summary>
		/// The list of EtfPerforatedComponentViewModel.
		/// </summary>
		private List<EtfPerforatedComponentViewModel> etfPerfComponentVMList;
		/// <summary>
		/// The list of ReportComponentConfigurationViewModel.
		/// </summary>
		private List<ComponentConfigurationViewModel> etfPerfComponentConfigurationVMList;

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfPerforatedComponent"/> class.
		/// </summary>
		public EtfPerforatedComponent() :
				this(new DelegateValueChooser<IEtfPerforatedComponent>(new Initializer { Configuration = new EtfPerforatedConfiguration() }))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfPerforatedComponent"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		public EtfPerforatedComponent(IReportComponent other) :
				this(other as EtfPerforatedComponent)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfPerforatedComponent"/> class.
		/// </summary>
		/// <param name="other">The other.</param>
		public EtfPerforatedComponent(EtfPerforatedComponent other) :
				this(new DelegateValueChooser<IEtfPerforatedComponent>(new Initializer { Configuration = new EtfPerforatedConfiguration(other.Configuration) }))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfPerforatedComponent"/> class.
		/// </summary>
		/// <param name="objectSource">The object source.</param>
		public EtfPerforatedComponent(IObjectSource objectSource) :
				this(new DeserializerValueChooser<IEtfPerforatedComponent>(objectSource))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EtfPerforatedComponent"/> class.
		/// </summary>
		/// <param name="initialValueChooser">The initial value chooser.</param>
		private EtfPerforatedComponent(IValueChooser<IEtfPerforatedComponent> initialValueChooser) :
				base(ComponentType<EtfPerforatedComponentType>.Instance)
		{
			// New, copied and deserialized instances all pass through here. The value chooser
			// decides whether the configuration comes from an Initializer or from saved data.
			configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration))(ConfigurationPropertyName);

			// The lists start empty, so Dispose is valid even if no view model was ever created.
			etfPerfComponentVMList = new List<EtfPerforatedComponentViewModel>();
			etfPerfComponentConfigurationVMList = new List<ComponentConfigurationViewModel>();
		}

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		/// <value>
		/// The configuration.
		/// </value>
		public EtfPerforatedConfiguration Configuration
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
			EtfPerforatedComponentViewModel viewModel = new EtfPerforatedComponentViewModel(configuration, dataProvider, designMode);

			// Every view model created is kept so Dispose can release it. The list grows with each
			// call until Dispose.
			etfPerfComponentVMList.Add(viewModel);

			return viewModel;
		}

		/// <summary>
		/// Creates the configuration view model.
		/// </summary>
		/// <returns></returns>
		public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
		{
			ComponentConfigurationViewModel viewModel = new ComponentConfigurationViewModel(configuration);
			// The configuration view model edits the live configuration. It is tracked so Dispose
			// can release it.
			etfPerfComponentConfigurationVMList.Add(viewModel);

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
			// Disposing this component also disposes every view model it handed out. Null entries
			// are skipped.
			foreach(EtfPerforatedComponentViewModel etfPerfComponentVM in etfPerfComponentVMList)
			{
				etfPerfComponentVM?.Dispose();
			}
			// Clearing after disposal means a second Dispose call does not dispose the same view
			// models again.
			etfPerfComponentVMList.Clear();
			foreach(ComponentConfigurationViewModel etfPerfComponentConfigurationVM in etfPerfComponentConfigurationVMList)
			{
				etfPerfComponentConfigurationVM?.Dispose();
			}
			// This clear serves the same purpose for configuration view models, so repeated
			// Dispose calls stay harmless.
			etfPerfComponentConfigurationVMList.Clear();
		}

		/// <summary>
		/// This type carries a ready configuration to the value chooser through the component
		/// interface. It lets the default and copy constructors share the deserializing path.
		/// </summary>
		private class Initializer : IEtfPerforatedComponent
		{
			/// <summary>
			/// Gets the configuration.
			/// </summary>
			/// <value>
			/// The configuration.
			/// </value>
			public EtfPerforatedConfiguration Configuration { get; set; }
		}
	}
}
