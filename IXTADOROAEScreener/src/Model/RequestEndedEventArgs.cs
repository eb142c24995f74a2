/*
 * Carries the outcome of a finished request: which request ended, its error code and any
 * exception, set by the constructors and changeable afterwards.
 */
using System;

namespace ValbeLia.IxtadorOAEScreener.Model
{
	public class RequestEndedEventArgs : EventArgs
	{
		#region Construction & Destruction
		public RequestEndedEventArgs(RequestType request)
		{
			RequestType = request;
			ErrorCode = ErrorCode.None;
		}

		/// <summary>
		/// ex defaults to null, so a code can be reported with no exception behind it.
		/// </summary>
		public RequestEndedEventArgs(RequestType request, ErrorCode errorCode, Exception ex = null)
		{
			RequestType = request;
			ErrorCode = errorCode;
			Exception = ex;
		}

		/// <summary>
		/// An exception passed without an explicit code reports ErrorCode.Error. The
		/// single-argument constructor reports ErrorCode.None.
		/// </summary>
		public RequestEndedEventArgs(RequestType request, Exception ex) : this(request, ErrorCode.Error, ex) { }
		#endregion

		#region Properties
		/// <summary>
		/// Public setters let these values change after construction.
		/// </summary>
		public ErrorCode ErrorCode { get; set; }

		public Exception Exception { get; set; }

		public RequestType RequestType { get; set; }
		#endregion
	}
}
