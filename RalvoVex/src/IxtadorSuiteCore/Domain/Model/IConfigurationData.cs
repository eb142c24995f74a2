using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.Model
{
	/// <summary>
	/// Represents the data that appears in the configuration grid.
	/// </summary>
	public interface IConfigurationData : IEntity
	{
		string Name { get; set; }

		/// <summary>
		/// Holds the entry's text in RTF form.
		/// </summary>
		string RtfText { get; set; }
	}
}
