#region Using


#endregion Using

namespace ValbeLia.IxtadorOAEScreener.Model
{
	/// <summary>
	/// Error Codes for OAE device
	/// </summary>
	public enum ErrorCode : int
	{
		/// <summary>
		/// no error
		/// </summary>
		None = 0,
		/// <summary>
		/// OAE device is not connected
		/// </summary>
		DeviceNotPluggedIn = 1,
		/// <summary>
		/// serial port for OAE device was not found on ports
		/// </summary>
		SerialPortNotFound = 2,
		/// <summary>
		/// serial port connection for OAE device was lost
		/// </summary>
		SerialPortConnectionLost = 3,
		/// <summary>
		/// OAE device communication timed out
		/// </summary>
		DeviceConnectionTimedOut = 4,
		/// <summary>
		/// the device is not supported
		/// </summary>
		DeviceNotSupported = 5,
		/// <summary>
		/// the record version in database for this test is not supported.
		/// </summary>
		RecordVersionNotSupported = 6,
		/// <summary>
		/// an error occurred
		/// </summary>
		Error = 7,
	}
}
