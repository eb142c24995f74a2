/*
 * Declares rendering of a custom document to a string, with an optional path.
 */
namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	public interface ICustomReportTool
	{
		string Render(ICustomDocument document, string path = null);
	}
}
