/*
 * Declares one layout step that takes the previous LayoutResult, a maximum size and a data
 * provider, and returns a new result.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	public interface IDynamicLayoutProvider
	{
		LayoutResult Layout(LayoutResult lastResult, Size maximumSize, IDataProvider dataProvider);
	}
}
