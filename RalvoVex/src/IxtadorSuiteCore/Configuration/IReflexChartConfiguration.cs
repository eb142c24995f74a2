using ValbeLia.IxtadorSuiteCore.Views.Reflex;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Represents the configuration for Acoustic Reflex charts (that is, the charts
	/// with the excursions to the right and the table information to the left)
	/// </summary>
	public interface IReflexChartConfiguration: ITympanometryBaseConfiguration
	{
		/// <summary>
		/// These scales match IReflexConfiguration and IArltConfiguration, which declare the same
		/// two members.
		/// </summary>
		ReflexMlScale MlScale { get; set; }
		ReflexTimeBaseScale TimeBase { get; set; }
	}
}
