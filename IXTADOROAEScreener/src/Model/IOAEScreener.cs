#region Using

using System;
using System.ComponentModel;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;

#endregion Using

namespace ValbeLia.IxtadorOAEScreener.Model
{
	/// <summary>
	/// IOAEScreener is the interface for device OAE.
	/// </summary>
	public interface IOAEScreener : IDevice, INotifyPropertyChanged
	{
		/// <summary>
		/// Occurs when [user confirmation is requested].
		/// </summary>
		event UserConfirmationRequestEventHandler UserConfirmationRequest;

		/// <summary>
		/// Occurs when [execution has ended].
		/// </summary>
		event RequestEndedEventHandler RequestEnded;

		/// <summary>
		/// Indicate the OaeScreener has communicated device before current time
		/// </summary>
		event Action IoActivityEvent;

		/// <summary>
		/// Gets the type of the OAE Screener.
		/// </summary>
		OAEScreenerType OAEScreenerType { get; }

		/// <summary>
		/// Set serial number for device.
		/// </summary>
		void SetSerialNumber(ShortText sn);
	}
}
