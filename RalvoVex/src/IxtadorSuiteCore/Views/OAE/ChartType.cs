using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE
{
	/// <summary>
	/// The type of charts available to display the OAE
	/// </summary>
	public class ChartType : Enumeration<ChartType>
	{
		public ChartType(string moniker, string linguaFranca)
			: base(moniker, linguaFranca)
		{
		}

		/// <summary>
		/// Bar chart
		/// </summary>
		public static ChartType BarChart =
			new ChartType("BarChart", Properties.Resources.BarChartPhrase);

		/// <summary>
		/// Value graph
		/// </summary>
		public static ChartType ValueGraph =
			new ChartType("ValueGraph", Properties.Resources.ValueGraphPhrase);

		/// <summary>
		/// None is left out of Values, so it is not among the listed chart types.
		/// </summary>
		public static ChartType None =
			new ChartType("None", "None");

		/// <summary>
		/// All the OAE Chart Types
		/// </summary>
		public static System.Collections.Generic.List<ChartType> Values =
			new System.Collections.Generic.List<ChartType>() { ValueGraph, BarChart };

	}
}
