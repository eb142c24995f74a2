/*
 * Defines the ETF intact report component type that EtfIntactComponent hands to its base
 * constructor, exported through MEF as an IReportComponentType. The instance constructor names the
 * type, and the static constructor builds a factory that wraps a default view model in a view.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
	/// <summary>
	/// The EtfIntactComponentType
	/// </summary>
	[Export(typeof(IReportComponentType))]
	public class EtfIntactComponentType : ComponentType<EtfIntactComponentType>
	{
		/// <summary>
		/// The label and default header are the resource EtfNonPerfPhrase, not one named after the type.
		/// </summary>
		public EtfIntactComponentType()
		{
			// Label and DefaultHeader receive the same resource string through one chained
			// assignment.
			Label = DefaultHeader = Properties.Resources.EtfNonPerfPhrase;
		}

		private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory;

		#region Static Ctors and Such

		static EtfIntactComponentType()
		{
			// Each call builds a fresh default configuration, passing true as the design-mode
			// argument, unlike EtfPerforatedComponentType.
			componentVisualFactory = dataProvider =>
																{
																	var viewModel = new EtfIntactComponentViewModel(new EtfIntactConfiguration(), dataProvider,
																																									true);
																	return new TympanometryComponentView { Content = viewModel };
																};
		}

		#endregion
	}

}
