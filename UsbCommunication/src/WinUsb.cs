/*
 * Declares the winusb.dll entry points with the structures and constants they exchange, laid out
 * to match the native definitions byte for byte. WinUsb_Initialize turns an open device handle
 * into an interface handle, every other call works on that handle, and WinUsb_Free releases it.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace ZALNERO.Common.UsbCommunication
{
	/// <summary>
	/// The winusb.dll functions, structures and constants that the USB transport and the DFU loader use.
	/// Windows only.
	/// </summary>
	internal static class WinUsb
	{
		/// <summary>
		/// Policy types for WinUsb_SetPipePolicy: SHORT_PACKET_TERMINATE takes a one-byte value and
		/// PIPE_TRANSFER_TIMEOUT a four-byte value in milliseconds, which is why that function has
		/// a byte and a uint overload; valueLength must be 1 or 4 to match.
		/// </summary>
		public const uint SHORT_PACKET_TERMINATE = 0x01;
		public const uint PIPE_TRANSFER_TIMEOUT = 0x03;

		public enum UsbDescriptorTypes : byte
		{
			DeviceDescriptorType = 0x01,
			ConfigurationDescriptorType = 0x02,
			StringDescriptorType = 0x03,
			InterfaceDescriptorType = 0x04,
			EndpointDescriptorType = 0x05
		}

		/// <summary>
		/// Values 0 to 3 in this order match the native enum, so the order must not change.
		/// </summary>
		public enum USBD_PIPE_TYPE
		{
			UsbdPipeTypeControl,
			UsbdPipeTypeIsochronous,
			UsbdPipeTypeBulk,
			UsbdPipeTypeInterrupt
		}

		/// <summary>
		/// Marshal.SizeOf gives 18 bytes, the size of a standard device descriptor, so 18 is the
		/// bufferLength for the GetDescriptor overload that fills it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct USB_DEVICE_DESCRIPTOR
		{
			public byte bLength;
			public byte bDescriptorType;
			public ushort bcdUSB;
			public byte bDeviceClass;
			public byte bDeviceSubClass;
			public byte bDeviceProtocol;
			public byte bMaxPacketSize0;
			public ushort idVendor;
			public ushort idProduct;
			public ushort bcdDevice;
			public byte iManufacturer;
			public byte iProduct;
			public byte iSerialNumber;
			public byte bNumConfigurations;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct USB_INTERFACE_DESCRIPTOR
		{
			public byte bLength;
			public byte bDescriptorType;
			public byte bInterfaceNumber;
			public byte bAlternateSetting;
			public byte bNumEndpoints;
			public byte bInterfaceClass;
			public byte bInterfaceSubClass;
			public byte bInterfaceProtocol;
			public byte iInterface;
		}

		/// <summary>
		/// Default packing matches the native struct: PipeType takes four bytes, PipeId sits at
		/// offset 4, MaximumPacketSize at 6 and Interval at 8, 12 bytes in all.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct WINUSB_PIPE_INFORMATION
		{
			public USBD_PIPE_TYPE PipeType;
			public byte PipeId;
			public ushort MaximumPacketSize;
			public byte Interval;
		}

		/// <summary>
		/// Eight bytes with no padding, the USB setup packet; Length is the size of the data stage
		/// and should not exceed the buffer passed with it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct WINUSB_SETUP_PACKET
		{
			public byte RequestType;
			public byte Request;
			public ushort Value;
			public ushort Index;
			public ushort Length;
		}

		/// <summary>
		/// SetLastError lets Marshal.GetLastWin32Error give the cause after any of these calls
		/// returns false.
		/// </summary>
		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_Initialize(SafeFileHandle deviceHandle, ref IntPtr interfaceHandle);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_Free(IntPtr interfaceHandle);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_GetDescriptor(IntPtr interfaceHandle, byte descriptorType, byte index, ushort languageId,
			out USB_DEVICE_DESCRIPTOR buffer, uint bufferLength, out uint lengthTransferred);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_GetDescriptor(IntPtr interfaceHandle, byte descriptorType, byte index, ushort languageId,
			byte[] buffer, uint bufferLength, out uint lengthTransferred);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_ControlTransfer(IntPtr interfaceHandle, WINUSB_SETUP_PACKET setupPacket, byte[] buffer,
			uint bufferLength, ref uint lengthTransferred, IntPtr overlapped);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_QueryInterfaceSettings(IntPtr interfaceHandle, byte alternateInterfaceNumber,
			out USB_INTERFACE_DESCRIPTOR usbAltInterfaceDescriptor);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_QueryPipe(IntPtr interfaceHandle, byte alternateInterfaceNumber, byte pipeIndex,
			out WINUSB_PIPE_INFORMATION pipeInformation);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_SetPipePolicy(IntPtr interfaceHandle, byte pipeId, uint policyType, uint valueLength, ref byte value);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_SetPipePolicy(IntPtr interfaceHandle, byte pipeId, uint policyType, uint valueLength, ref uint value);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_WritePipe(IntPtr interfaceHandle, byte pipeId, byte[] buffer, uint bufferLength,
			out uint lengthTransferred, IntPtr overlapped);

		/// <summary>
		/// An IN pipe ID has bit 7 set, as in 0x81. With an overlapped read the native side fills
		/// the buffer after the call returns, so the array must stay pinned until
		/// WinUsb_GetOverlappedResult reports completion; default marshaling pins it only for the
		/// call itself.
		/// </summary>
		[DllImport("winusb.dll", SetLastError = true)]
		public static extern unsafe bool WinUsb_ReadPipe(IntPtr interfaceHandle, byte pipeId, byte[] buffer, uint bufferLength,
			IntPtr lengthTransferred, NativeOverlapped* overlapped);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern unsafe bool WinUsb_GetOverlappedResult(IntPtr interfaceHandle, NativeOverlapped* overlapped,
			out uint numberOfBytesTransferred, bool wait);

		[DllImport("winusb.dll", SetLastError = true)]
		public static extern bool WinUsb_AbortPipe(IntPtr interfaceHandle, byte pipeId);
	}
}
