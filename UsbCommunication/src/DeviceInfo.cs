/*
 * Parses a USB device interface path into a product ID and a numeric serial. When the path's
 * instance segment contains '&', the serial is read from the device's string descriptor over
 * WinUSB. ReadSerial turns any serial text into a number. SetSerialFromParent can later replace
 * the serial when a backslash-separated instance ID names the same product.
 */
using System;
using System.Globalization;
using System.Linq;

namespace ZALNERO.Common.UsbCommunication
{
	internal class DeviceInfo
	{
		public DeviceInfo(string path)
		{
			Path = path;

			// Expects at least three '#'-separated segments: the product ID is in the second and
			// the instance segment in the third. Fewer segments throw IndexOutOfRangeException.
			string[] split = path.Split('#');

			var pidIndex = split[1].IndexOf("pid_", StringComparison.OrdinalIgnoreCase);

			// Takes the four hex digits after "pid_"; for example "vid_1234&pid_00a5" gives 0x00A5
			// = 165.
			Pid = Convert.ToInt32(split[1].Substring(pidIndex + 4, 4), 16);

			Serial = ReadSerialActive(path, split[2]);
		}

		public void SetSerialFromParent(string path)
		{
			string[] split = path.Split('\\');
			// The match against the second '\\'-separated field is case-sensitive, with Pid
			// written as four uppercase hex digits; on a mismatch Serial stays unchanged.
			string entry = "VID_0EEA&PID_" + Pid.ToString("X4");

			if (split[1] == entry)
			{
				Serial = ReadSerial(split[2]);
			}
		}

		public int Pid { get; }

		public string Path { get; }

		public long Serial { get; private set; }

		internal static long ReadSerial(string serialString)
		{
			if (serialString.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
			{
				serialString = serialString.Substring(2);
				// The mask keeps the low 52 bits; for example "0x1A" gives 26.
				return long.Parse(serialString, NumberStyles.HexNumber) & 0x000FFFFFFFFFFFFF;
			}

			//Some distortions occur that affect the serialnumber from here and there
			//Remove any characters that are non-numerical
			//However we first mask the unicode value with an ASCII value if then is needed
			if (serialString.FirstOrDefault() > 255)
			{
				serialString = new string(serialString.Select(c => (char)((byte)c)).ToArray());
			}
			var numeric = serialString.Where(value => value >= '0' && value <= '9')
				.Aggregate("", (current, c) => current + c);

			// Text with no digits, such as "ABC", yields 1, while "AB12-34" yields 1234. More
			// digits than a ulong can hold throw OverflowException.
			if (string.IsNullOrEmpty(numeric))
			{
				return 1;
			}

			return (long)ulong.Parse(numeric) & 0x000FFFFFFFFFFFFF;
		}

		private static long ReadSerialActive(string path, string serialString)
		{
			// A segment without '&' is parsed directly. Otherwise the device is opened and its
			// serial string descriptor is read, and any failure falls back to parsing the segment.
			if (!serialString.Contains('&'))
			{
				return ReadSerial(serialString);
			}

			Microsoft.Win32.SafeHandles.SafeFileHandle handle = null;
			var usbDeviceHandle = SetupApi.INVALID_HANDLE_VALUE;
			try
			{
				handle = SetupApi.CreateFile(path, SetupApi.GENERIC_WRITE | SetupApi.GENERIC_READ, SetupApi.FILE_SHARE_READ | SetupApi.FILE_SHARE_WRITE, IntPtr.Zero,
					SetupApi.OPEN_EXISTING, SetupApi.FILE_ATTRIBUTE_NORMAL | SetupApi.FILE_FLAG_OVERLAPPED, 0);

				if (!WinUsb.WinUsb_Initialize(handle, ref usbDeviceHandle))
				{
					return ReadSerial(serialString);
				}

				WinUsb.USB_DEVICE_DESCRIPTOR deviceDescriptor = new WinUsb.USB_DEVICE_DESCRIPTOR();
				uint lengthDescriptor = (UInt32)System.Runtime.InteropServices.Marshal.SizeOf(deviceDescriptor);

				bool success = WinUsb.WinUsb_GetDescriptor(usbDeviceHandle, (byte)WinUsb.UsbDescriptorTypes.DeviceDescriptorType, 0, 0, out deviceDescriptor, lengthDescriptor, out lengthDescriptor);

				if (!success)
				{
					return ReadSerial(serialString);
				}

				return	ReadSerial(UsbCommunication.ReadUsbString(usbDeviceHandle, deviceDescriptor.iSerialNumber));
			}

			catch (Exception)
			{
				return ReadSerial(serialString);
			}
			finally
			{
				// Runs on every exit, including the early fallback returns. The WinUSB handle is
				// freed only if WinUsb_Initialize replaced the sentinel value.
				if(handle != null) handle.Dispose();
				if (usbDeviceHandle != SetupApi.INVALID_HANDLE_VALUE)
				{
					WinUsb.WinUsb_Free(usbDeviceHandle);
				}
			}
		}
	}
}
