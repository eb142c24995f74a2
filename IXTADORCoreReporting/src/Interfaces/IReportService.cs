/*
 * Declares viewing, saving and printing of a template as a report. Viewing and printing take
 * string callbacks, and ReportCompleted also carries a string.
 */
namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	using System;

	public interface IReportService
	{
		event Action<string> ReportCompleted;

		void ViewReport(ITemplate template, Action<string> onViewReportCompleted);

		void SaveReport(ITemplate template, string fileName);

		void PrintReport(ITemplate template, Action<string> onPrintCompleted);
	}
}
