using System;
using System.ComponentModel;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Reflex
{
	/// <summary>
	/// Handles common reflex family of graphs configuration values
	/// </summary>
	public interface IReflexFamilyGraphConfiguration : ITympanometryBaseConfiguration, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Implementers also notify property changes and are disposable, so owners must call
		/// Dispose.
		/// </summary>
		StimulusEarOption StimulusEarOption { get; set; }

		ReflexGraphStimulusOptions ReflexGraphStimulusOptions { get; set; }

		GraphLayout GraphLayout { get; set; }
	}
}
