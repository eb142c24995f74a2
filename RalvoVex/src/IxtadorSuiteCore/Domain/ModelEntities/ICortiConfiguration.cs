using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// The configuration object pertaining to Corti.
	/// </summary>
	public interface ICortiConfiguration : INotifyPropertyChanged, ISerializable, IDisposable
    {
        /// <summary>
        /// The two identifier field keys below have the same role as the keys
        /// OAETestPatientSelectorUtil uses to build patient identifiers for matching.
        /// </summary>
        Ear Layout { get; set; }

		/// <summary>
		/// Property that gets / sets the serial number
		/// </summary>
		ShortText SerialNumber { get; set; }

		/// <summary>
		/// Property that gets a collection of serial numbers
		/// </summary>
		IEnumerable<ShortText> SerialNumbers { get; }

		/// <summary>
		/// Property that gets / sets the port name
		/// </summary>
		string PortName { get; set; }

		/// <summary>
		/// Property that gets / sets the 1st FieldKey for Cross-Test Patient ID Conversion
		/// </summary>
		string Identifier1FieldKey { get; set; }

		/// <summary>
		/// Property that gets / sets the 2nd FieldKey for Cross-Test Patient ID Conversion
		/// </summary>
		string Identifier2FieldKey { get; set; }

		/// <summary>
		/// Controls whether erasing tests needs a confirmation step first.
		/// </summary>
		bool RequireConfirmationToEraseTests { get; set; }

		/// <summary>
		/// Method that saves the configuration.
		/// </summary>
		void Save();
    }
}
