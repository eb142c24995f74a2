namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	using System;
	using System.Windows;
	using IxtadorCore.Domain.Model;
	using IxtadorCore.Interfaces;
	using IxtadorCore.Services;
	using Services;

	/// <summary>
	/// One entry point for printing, saving and managing templates; deleteTemplateAfterPrint is
	/// false unless a caller passes true.
	/// </summary>
	public interface IReportManagerPlugin
	{
		event Action<string> ReportCompleted;

		/// <summary>
		/// Service accessors are get-only, so the plugin decides which instances callers receive.
		/// </summary>
		IViewService ViewService { get; }

		ITemplateService TemplateService { get; }

		ITemplateManager TemplateManager { get; }

		/// <summary>
		/// Initializes the specified report plugin.
		/// </summary>
		void Initialize(IReportingConfiguration reportingConfig, ITemplateSettings settings, ITemplateConfigurationDefaults defaults, IDataProvider desginTimeDataProvider, IDataProvider dataProvider);

		/// <summary>
		/// Prints the report.
		/// </summary>
		/// <param name="templateInfo">The template to print.</param>
		/// <param name="deleteTemplateAfterPrint">if set to <c>true</c> [delete template after print].</param>
		void PrintReport(ITemplateInfo templateInfo, bool deleteTemplateAfterPrint = false);

		/// <summary>
		/// Prints the default (first) report
		/// </summary>
		void PrintDefaultReport();

		/// <summary>
		/// Saves the current report.
		/// </summary>
		/// <param name="templateInfo">The template to be used to save the report.</param>
		/// <param name="fileName">Name of the file.</param>
		void SaveReport(ITemplateInfo templateInfo, string fileName);

		/// <summary>
		/// Manages the templates from the Primary View
		/// </summary>
		void ManageTemplatesFromPrimaryView(Window owner);
	}
}
