using ValbeLia.IxtadorCore.Domain.Model;
using System;
using System.ComponentModel;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Tympanometry
{
	/// <summary>
	/// Interface for the configuration of a multi-hz tympanogram
	/// </summary>
	public interface IMultiHzConfiguration : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Named Ear, not Layout, like IPatulousEtfConfiguration; instances are disposable and
		/// notify changes.
		/// </summary>
		Ear Ear { get; set; }

		MultiHzGraphOption MultiHzGraphOption { get; set; }

		ShowTableOption ShowTableOption { get; set; }		
	}
}
