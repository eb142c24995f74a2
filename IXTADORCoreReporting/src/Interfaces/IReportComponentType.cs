/*
 * Describes one kind of report component. It gives the category, default size and header, and
 * flags for what it requires or uses: configuration, text configuration, labels, header, dynamic
 * layout and overflow layout. It also creates, copies and visually renders components, and
 * implements IComparable so types can be sorted.
 */
namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	using System;
	using System.Windows;
	using ValbeLia.IxtadorCore.Domain.Model;

	public interface IReportComponentType : IComparable
	{
		IReportComponentCategory Category { get; }

		double DefaultHeight { get; }
		double DefaultWidth { get; }
		string DefaultHeader { get; }
		bool RequiresConfiguration { get; }
		bool RequiresTextConfiguration { get; }
		bool RequiresLabels { get; }
		bool RequiresHeader { get; }
		bool RequiresDynamicLayout { get; }
		bool UseDynamicLayout { get; }
		bool RequiresOverflowLayout { get; }
		bool UseOverflowLayout { get; }

		IReportComponent CreateReportComponent();

		IReportComponent CopyReportComponent(IReportComponent reportComponent);

		FrameworkElement CreateReportComponentVisual(IDataProvider dataProvider);

		string Name { get; }

		string Label { get; }
	}
}
