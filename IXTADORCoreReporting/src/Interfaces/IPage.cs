namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	using System;
	using System.Collections.ObjectModel;
	using ValbeLia.IxtadorCoreReporting.Model;

	/// <summary>
	/// TemplateComponents can be replaced whole, not only edited in place.
	/// </summary>
	public interface IPage : IDisposable
	{
		/// <summary>
		/// Gets or sets the template components.
		/// </summary>
		/// <value>
		/// The template components.
		/// </value>
		ObservableCollection<TemplateComponent> TemplateComponents { get; set; }
	}
}
