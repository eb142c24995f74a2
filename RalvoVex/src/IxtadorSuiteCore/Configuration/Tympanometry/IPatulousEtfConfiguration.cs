using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry
{
	/// <summary>
	/// Interface for the configuration of a PatulousEtfGraphView
	/// </summary>
	public interface IPatulousEtfConfiguration : INotifyPropertyChanged
	{
		/// <summary>
		/// Notifies changes but, unlike IMultiHzConfiguration, is not IDisposable.
		/// </summary>
		Ear Ear { get; set; }

		ProbeTone ProbeTone { get; set; }

        GraphLayout GraphLayout { get; set; }
	}
}
