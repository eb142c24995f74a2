using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Configuration
{
	/// <summary>
	/// Interface for defining the <see cref="Option"/> for showing frequency labels in Speech Banana
	/// </summary>
	public interface IShowLabelsOptions
	{
		/// <summary>
		/// Shared by the ACT, BKB-SIN and QuickSIN configurations.
		/// </summary>
		Option ShowLabels { get; set; }
	}
}
