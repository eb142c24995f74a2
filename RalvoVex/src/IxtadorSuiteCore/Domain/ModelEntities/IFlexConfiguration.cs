using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// Represents all of the configuration objects that are used in flex (for now just consists of past paired devices)
	/// </summary>
	public interface IFlexConfiguration : INotifyPropertyChanged, ISerializable, IDisposable
	{
		/// <summary>
		/// The addresses of devices that have been paired successfully via SPC
		/// </summary>
		IEnumerable<ShortText> PairedDeviceAddresses { get; set; }

		/// <summary>
		/// Saves the configuration
		/// </summary>
		void Save();

		/// <summary>
		/// Updates the paired device addresses. All devices that were
		/// previously saved are cleared and the new data is added.
		/// </summary>
		void UpdatePairedDeviceAddresses( IEnumerable<ShortText> pairedDeviceAddresses );

		/// <summary>
		/// Returns <c>True</c> if the saved configuration contains the supplied address, false otherwise
		/// </summary>
		bool ContainsPairedDeviceAddress( string pairedDeviceAddress );
	}
}
