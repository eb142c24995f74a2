/*
 * Declares the shared source of reporting settings and services. These include the report and
 * reporting configurations, design-time and live data providers, template defaults, file name and
 * template dialogs, the template manager and the report object factory. It also creates the drag
 * visual for a component type. Several getters expose values of the same types that Initialize
 * receives: the reporting configuration, both data providers, the defaults, the template dialog
 * service and the object factory.
 */
namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	using ValbeLia.IxtadorCore.Configurations;
	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorCore.Framework;
	using ValbeLia.IxtadorCore.Services;
	using ValbeLia.IxtadorCoreReporting.Services;
	using ValbeLia.IxtadorCore.Interfaces;
	using System.Windows;

	public interface IReportingFactory
	{
		/// <summary>
		/// Configuration is the only settable property; every other member here is read-only.
		/// </summary>
		IReportConfiguration Configuration { get; set; }

		IReportingConfiguration ReportingConfiguration { get; }
			
		IDataProvider DesignTimeDataProvider { get; }

		IDataProvider DataProvider { get; }

		ITemplateConfigurationDefaults TemplateConfigurationDefaults { get; }

		IFileNameDialogService FileNameDialogService { get; }

		ITemplateDialogService TemplateDialogService { get; }

		ITemplateManager TemplateManager { get; }

		IObjectFactory ReportObjects { get; }

		FrameworkElement CreateComponentDragVisual(IReportComponentType componentType);

		/// <summary>
		/// Initializes the specified report configuration.
		/// </summary>
		/// <param name="reportingConfig">The reporting configuration.</param>
		/// <param name="designTimeProvider">The design time provider.</param>
		/// <param name="dataProvider">The data provider.</param>
		/// <param name="defaults">The defaults.</param>
		/// <param name="dialogService">The dialog service.</param>
		void Initialize(IReportingConfiguration reportingConfig, IDataProvider designTimeProvider, IDataProvider dataProvider, ITemplateConfigurationDefaults defaults, ITemplateDialogService dialogService, IObjectFactory reportObjects, IComponentFactory componnetObjects);
	}
}
