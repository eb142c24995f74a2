/*
 * Event arguments that ask the user to confirm an operation. They carry the request kind and the
 * callbacks to run on cancel or on continue. The device-clear variant adds a test count, and the
 * transfer variant adds the tests involved.
 */
using System;
using System.Collections.Generic;

namespace ValbeLia.IxtadorOAEScreener.Model
{
	public abstract class UserConfirmationRequestEventArgs : EventArgs
	{
		public RequestType Request { get; set; }

		public Action CancelAction { get; set; }

		public Action ContinueAction { get; set; }
	}

	public class ClearDeviceConfirmationRequestEventArgs : UserConfirmationRequestEventArgs
	{
		public int TestCount;
	}

	public class TransferTestsConfirmationEventArgs : UserConfirmationRequestEventArgs
	{
		public TransferTestsConfirmationEventArgs() : base()
		{
			// The request kind is fixed at construction here, while the clear-device variant
			// leaves Request for the caller to set.
			Request = RequestType.TransferTests;
		}

		public List<IOAEScreenerTest> TransferredTests { get; set; }
	}
}
