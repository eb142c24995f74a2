/*
 * Settable settings for an otoscopy graph: ear layout, image type and its display options.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorOtoscopy.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	public interface IOtoscopyGraphConfiguration
	{
		Ear Layout { get; set; }

		ImageType ImageType { get; set; }

		OtoscopyGraphOptions OtoscopyGraphOptions { get; set; }
	}
}
