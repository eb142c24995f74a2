namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	using System.Windows;

	/// <summary>
	/// Saving and clearing the changed flag are separate calls, so callers decide when IsChanged is
	/// reset after SaveChanges.
	/// </summary>
	public interface IReportComponentConfigurationViewModel
	{
		/// <summary>
		/// Gets the header for the Grid.
		/// </summary>
		string Header { get; }

		/// <summary>
		/// Saves any Value changed by the Controls.
		/// </summary>
		void SaveChanges();

		/// <summary>
		/// Determines whether there are any local values that have been changed.
		/// </summary>
		/// <returns>
		/// A boolean value indicating that values have been changed.
		/// </returns>
		bool IsChanged();

		/// <summary>
		/// Resets whether a configuration value has been changed.
		/// </summary>
		void ResetIsChanged();

		/// <summary>
		/// Gets a value indicating whether this instance has configuration items.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance has configuration items; otherwise, <c>false</c>.
		/// </value>
		bool HasConfigurationItems { get; }
	}
}
