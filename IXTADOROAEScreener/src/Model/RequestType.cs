#region Using

using System;

#endregion Using

namespace ValbeLia.IxtadorOAEScreener.Model
{
	/// <summary>
	/// Request Type codes
	/// </summary>
	public enum RequestType : int
	{
		/// <summary>
		/// no request
		/// </summary>
		None = 0,
		/// <summary>
		/// clear device
		/// </summary>
		ClearDevice = 1,
		/// <summary>
		/// transfer patients
		/// </summary>
		TransferPatients = 2,
		/// <summary>
		/// transfer tests
		/// </summary>
		TransferTests = 3,
		/// <summary>
		/// mark tests for deletion
		/// </summary>
		MarkTestsForDeletion = 4,
		/// <summary>
		/// determine firmware versions
		/// </summary>
		DetermineFirmwareVersions = 5,
		/// <summary>
		/// set the device date after a transfer
		/// </summary>
		SetDate = 6
	}
}
