/*
 * Downloads a firmware image to every attached device whose path matches the configured VID/PID
 * list, using USB DFU class control requests over WinUSB. Devices are gathered from two interface
 * GUIDs. For each device, the image is sent as numbered blocks produced by Split(2048), and the
 * device is polled after each block until it reports the expected state. A zero-length block then
 * ends the download, and a detach request triggers the reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZALNERO.Common.CommonTools.CollectionTools;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Common.UsbCommunication
{
	public class DfuBooter
	{
		private static readonly Guid NxpDfuClassGuid = new Guid("378029ad-c65d-40e3-b5fe-a740129416e4");

		private readonly VidPidList vidPidList;

		public DfuBooter(params uint[] vidPidList)
		{
			this.vidPidList = new VidPidList(vidPidList);
		}

		public bool Detect()
		{
			return GetVidPidFilteredList().Any();
		}

		public void Boot(byte[] dfuFirmware)
		{
			foreach (var usb in GetVidPidFilteredList())
			{
				Microsoft.Win32.SafeHandles.SafeFileHandle handle = null;
				var usbDeviceHandle = SetupApi.INVALID_HANDLE_VALUE;
				try
				{
					handle = SetupApi.CreateFile(usb, SetupApi.GENERIC_WRITE | SetupApi.GENERIC_READ, SetupApi.FILE_SHARE_READ | SetupApi.FILE_SHARE_WRITE, IntPtr.Zero,
					SetupApi.OPEN_EXISTING, SetupApi.FILE_ATTRIBUTE_NORMAL | SetupApi.FILE_FLAG_OVERLAPPED, 0);
					if (!WinUsb.WinUsb_Initialize(handle, ref usbDeviceHandle))
					{
						// Devices that WinUSB cannot initialize are skipped. Any thrown exception
						// ends the whole loop, so later devices are not booted.
						continue;
					}

					var dataBlocks = dfuFirmware.Split(2048).Select(bytes => bytes.ToArray()).ToArray();
					for (ushort b = 0; b < dataBlocks.Length; b++)
					{
						// RequestType 0x21 with request 1 is a DFU download (class request, host
						// to device), with the block index carried in wValue.
						if (!SendDfuData(usbDeviceHandle, 0x21, 1, b, dataBlocks[b]))
						{
							throw new DeviceNotFoundException("No DFU device found or device is not working properly (error on send data).");
						}

						// State 5 is dfuDNLOAD-IDLE, so the next block is sent only after the
						// device has accepted the previous one.
						WaitForState(usbDeviceHandle, 5);
					}
					// send zero length to end data transmission
					if (!SendDfuData(usbDeviceHandle, 0x21, 1, (ushort)dataBlocks.Length, new byte[0]))
					{
						throw new DeviceNotFoundException("No DFU device found or device is not working properly (error on end of data).");
					}
					var resetCommand = new byte[6];
					// RequestType 0xA1 with request 3 is DFU GETSTATUS, which reads the 6-byte
					// status reply into resetCommand.
					if (!SendDfuData(usbDeviceHandle, 0xA1, 3, 0, resetCommand))
					{
						throw new DeviceNotFoundException("No DFU device found or device is not working properly (error on trigger reset).");
					}
					// trigger reset
					SendDfuData(usbDeviceHandle, 0x21, 0, 1000, new byte[0]);
				}
				finally
				{
					if (handle != null && !handle.IsInvalid)
					{
						handle.Dispose();
					}
					if (usbDeviceHandle != SetupApi.INVALID_HANDLE_VALUE)
					{
						WinUsb.WinUsb_Free(usbDeviceHandle);
					}
				}
			}
		}

		private IEnumerable<string> GetVidPidFilteredList()
		{
			// Both enumerations are filtered on the device path (Item1), and that path is also
			// what gets returned.
			return UsbCommunication.FindAllDevices(NxpDfuClassGuid)
				.Concat(UsbCommunication.FindAllDevices(UsbCommunication.InterfaceGuid))
				.Where(device => vidPidList.MatchesAny(device.Item1))
				.Select(device => device.Item1);
		}

		private static bool SendDfuData(IntPtr winUsbHandle, byte requestType, byte request, ushort value, byte[] data)
		{
			var dataLength = (ushort)data.Length;
			var setupPacket = new WinUsb.WINUSB_SETUP_PACKET
			{
				RequestType = requestType,
				Request = request,
				Value = value,
				Index = 0,
				Length = dataLength
			};

			uint resultLength = 0;
			return WinUsb.WinUsb_ControlTransfer(winUsbHandle, setupPacket, data, dataLength, ref resultLength, IntPtr.Zero);
		}

		private static void WaitForState(IntPtr usbDevice, byte state)
		{
			var available = false;
			// Polls at most 100 times with 1 ms sleeps. A failed transfer leaves the status
			// zeroed, which counts as ready only when state 0 is requested.
			for (var i = 0; i < 100 && !available; i++)
			{
				var responseStatus = new byte[6];
				SendDfuData(usbDevice, 0xA1, 3, 0, responseStatus);
				// In the DFU status reply, byte 0 is bStatus (0 means OK) and byte 4 is bState.
				available = responseStatus[0] == 0 && responseStatus[4] == state;
				Thread.Sleep(1);
			}
			if (!available)
			{
				throw new Exception("Device not going to idle mode");
			}
		}
	}
}
