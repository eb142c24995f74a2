/*
 * Registers the user-defined-fields report component type for MEF export as an
 * IReportComponentType and supplies its factories for new components, copies and a visual. The
 * static visual factory builds a UserDefinedFieldsComponentViewModel from the given data provider,
 * with no component configuration and a fresh UserDefinedFieldsConfiguration, and sets it as the
 * Content of a GeneralComponentView.
 */
using System;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using System.ComponentModel.Composition;
using ValbeLia.ElreBex.Views;
using ValbeLia.ElreBex.Model.Configuration;
using IReportComponent = ValbeLia.IxtadorCoreReporting.Interfaces.IReportComponent;

namespace ValbeLia.ElreBex.Source.ValbeLia.ElreBex.Model.Components
{
	[Export(typeof(IReportComponentType))]
	public class UserDefinedFieldsComponentType : ComponentType<UserDefinedFieldsComponentType>
	{
		#region [Features: Types]

		private static readonly Func<IDataProvider, FrameworkElement> componentVisualFactory;
		#endregion

		#region [Features: Lifecycle]

		static UserDefinedFieldsComponentType()
		{
			componentVisualFactory = provider =>
			{
				// The first argument is the component configuration passed on to the base view
				// model; here it is null, so the preview has no saved component behind it.
				var viewModel = new UserDefinedFieldsComponentViewModel(null, new UserDefinedFieldsConfiguration(), provider);

				return new GeneralComponentView() { Content = viewModel };
			};
		}

		/// <summary>
		/// The component class stands in another namespace than this type, so it is named here.
		/// </summary>
		protected override Func<IReportComponent> CreateComponentFactory()
		{
			return () => new global::ValbeLia.ElreBex.Model.Components.UserDefinedFieldsComponent();
		}

		protected override Func<IReportComponent, IReportComponent> CreateCopyFactory()
		{
			// The source component goes to the component's copy constructor, so what a copy keeps
			// is decided there and not here.
			return component => new global::ValbeLia.ElreBex.Model.Components.UserDefinedFieldsComponent(component);
		}
		#endregion
	}
}
