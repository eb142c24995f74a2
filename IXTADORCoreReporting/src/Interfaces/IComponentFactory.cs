/*
 * Declares a factory that builds a report component's view model from the component, design mode,
 * data provider, width and height.
 */
namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	using System.Windows;
	using ValbeLia.IxtadorCore.Configurations;
	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorCore.Interfaces;
	using ValbeLia.IxtadorCoreReporting.Reports;

	public interface IComponentFactory
	{
		IReportComponentViewModel CreateReportComponentViewModel(IReportComponent reportComponent, bool designMode, IDataProvider dataProvider, double width, double height);
	}
}
