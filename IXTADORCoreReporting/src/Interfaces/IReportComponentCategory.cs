/*
 * Declares a named component category with a settable display order.
 */
namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	public interface IReportComponentCategory
	{
		string Name { get; }

		int DisplayOrder { get; set; }
	}
}
