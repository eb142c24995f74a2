/*
 * Pairs a read buffer and pipe ID with an auto-reset event and a packed NativeOverlapped for
 * asynchronous WinUSB reads. Dispose unpacks and frees the overlapped, which also releases the pin
 * on the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZALNERO.Common.UsbCommunication
{
	internal class ReadBuffer : IDisposable
	{
		public byte[] Buffer { get; private set; }
		public byte PipeId { get; private set; }
		public uint ReadLength { get; set; }

		public EventWaitHandle CompletedEvent { get; private set; }
		public unsafe NativeOverlapped* NativeOverlapped { get; private set; }

		public unsafe ReadBuffer(byte[] buffer, byte pipeId)
		{
			Buffer = buffer;
			PipeId = pipeId;
			CompletedEvent = new AutoResetEvent(false);

			var overlapped = new System.Threading.Overlapped();
			// Setting this handle makes completion of the overlapped I/O signal CompletedEvent.
			overlapped.EventHandleIntPtr = CompletedEvent.SafeWaitHandle.DangerousGetHandle();

			// Pack pins buffer until Free is called, so the native read can write into it while
			// the managed code continues.
			NativeOverlapped = overlapped.Pack(null, buffer);
		}

		public static void HandleOverlappedAPI(bool success)
		{
			if (!success)
			{
				int code = Marshal.GetLastWin32Error();
				//WinUsb returns ERROR_IO_PENDING because the request
				//is being handled asynchronously
				//(means that the request has been queued for processing,
				//but hasn't been processed yet).

				if (code != 997)//ERROR_IO_PENDING
				{
					throw new Exception("Unknown error: " + UsbCommunication.FormatWin32Error(code));
				}
			}
			else {
				throw new Exception("Error 23");
			}
		}

		unsafe private void FreeOverlapped()
		{
			// The null check makes repeated Dispose calls harmless.
			if (NativeOverlapped != null)
			{
				Overlapped.Unpack(NativeOverlapped);
				Overlapped.Free(NativeOverlapped);
				NativeOverlapped = null;
			}
		}

		public void Dispose()
		{
			FreeOverlapped();
		}

	}
}
