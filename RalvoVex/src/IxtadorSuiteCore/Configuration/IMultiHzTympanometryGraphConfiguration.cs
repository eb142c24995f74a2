using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for displaying multi-frequency tympanometry graphs
	/// </summary>
	public interface IMultiHzTympanometryGraphConfiguration : ITympanometryGraphConfiguration
	{
		/// <summary>
		/// These redeclare members of ITympanometryGraphConfiguration; an implicit implementation
		/// serves both, explicit ones can differ.
		/// </summary>
		Ear Layout { get; set; }

		MultiHzSubTestType SubTestType { get; set; }

		TympanometryGraphOptions TympanometryGraphOptions { get; set; }
	}
}
