namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using ValbeLia.IxtadorCore;
	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorCore.Framework;
	using ValbeLia.IxtadorCore.Interfaces;
	using ValbeLia.IxtadorCoreReporting.Model;

	/// <summary>
	/// ComponentConfiguration is set-only, so its value cannot be read back through this interface.
	/// </summary>
	public interface IReportComponent : ICustomSerializable, IChanged, IDisposable, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the component type.
		/// </summary>
		/// <value>
		/// The component type.
		/// </value>
		IReportComponentType ReportComponentType { get; }

		/// <summary>
		/// Sets the component configuration.
		/// </summary>
		/// <value>
		/// The component configuration.
		/// </value>
		IReportComponentConfiguration ComponentConfiguration { set; }

		/// <summary>
		/// size is optional and is null when callers leave it out.
		/// </summary>
		IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null);

		IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel();

		/// <summary>
		/// This method saves the component to the xml.
		/// </summary>
		void Save();

		/// <summary>
		/// Deletes the component from the xml.
		/// </summary>
		void Delete();
	}
}
