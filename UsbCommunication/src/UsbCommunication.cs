using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Common.UsbCommunication
{
	/// <summary>
	/// The command and event transport to a USB instrument over WinUSB (Windows only). It finds the
	/// instruments of one product id by their device interface, opens the first bulk IN and OUT pipes
	/// and carries frames on them: a header of three int32 (command or event id, length of the
	/// parameters, length of the additional data) followed by the parameters and the data. The frame
	/// that comes back with the id of the command being sent is its answer; any other frame is an
	/// event for the receiver set for its id.
	/// </summary>
	public class UsbCommunication : IStandardCommunication
	{
		/// <summary>
		/// The device interface class that the instruments' WinUSB driver registers. The driver's own GUID is not
		/// in the tree: the INF that installs WinUSB for the instruments must name this one.
		/// </summary>
		public static readonly Guid InterfaceGuid = new Guid("c3f7bd38-124a-4130-9e89-3fb9ef6e7eac");

		private const int HeaderSize = 12;
		private const int NoCommand = -1;
		private const int ReadSize = 0x10000;

		private readonly int productId;
		private readonly object sendLock = new object();
		private readonly object closeLock = new object();
		private readonly Dictionary<int, EventReceiverDelegate> eventReceivers = new Dictionary<int, EventReceiverDelegate>();
		private readonly AutoResetEvent responseEvent = new AutoResetEvent(false);
		private readonly MemoryStream received = new MemoryStream();
		private SafeFileHandle fileHandle;
		private IntPtr winUsbHandle = SetupApi.INVALID_HANDLE_VALUE;
		private byte inPipe;
		private byte outPipe;
		private Thread readThread;
		private volatile bool closing;
		private volatile int pendingCommand = NoCommand;
		private Parameters response;

		public UsbCommunication(int pid)
		{
			productId = pid;
		}

		/// <summary>Waits for the answer to a command: true if it came in time.</summary>
		public Func<WaitHandle, bool> TimeoutHandler { get; set; } = waitHandle => waitHandle.WaitOne(5000);

		/// <summary>The slowest rate, in bytes per second, at which a write may go before it times out; 0 for no limit.</summary>
		public int SlowestTransferRate { get; set; }

		/// <summary>A write is at least this long; for instruments that take no uneven bulk transfers, a multiple of it.</summary>
		public int MinimalBulkSize { get; set; }

		public bool Connected => winUsbHandle != SetupApi.INVALID_HANDLE_VALUE;

		public long Serial { get; private set; }

		public event SurpriseRemovedDelegate SurpriseRemoved = delegate { };

		public IList<long> FindDevices()
		{
			return FindProductDevices().Select(device => device.Serial).ToList();
		}

		/// <summary>Connects to the instrument with the serial number, or to the first one found for 0.</summary>
		public bool Connect(long serial)
		{
			Disconnect();
			var device = FindProductDevices().FirstOrDefault(info => serial == 0 || info.Serial == serial);
			if (device == null)
			{
				return false;
			}

			fileHandle = SetupApi.CreateFile(device.Path, SetupApi.GENERIC_WRITE | SetupApi.GENERIC_READ, SetupApi.FILE_SHARE_READ | SetupApi.FILE_SHARE_WRITE, IntPtr.Zero,
				SetupApi.OPEN_EXISTING, SetupApi.FILE_ATTRIBUTE_NORMAL | SetupApi.FILE_FLAG_OVERLAPPED, 0);
			if (fileHandle.IsInvalid || !WinUsb.WinUsb_Initialize(fileHandle, ref winUsbHandle) || !OpenPipes())
			{
				Close();
				return false;
			}

			Serial = device.Serial;
			closing = false;
			received.SetLength(0);
			readThread = new Thread(ReadLoop) { IsBackground = true, Name = "UsbCommunication " + productId };
			readThread.Start();
			return true;
		}

		public void Disconnect()
		{
			if (!Connected)
			{
				return;
			}

			closing = true;
			WinUsb.WinUsb_AbortPipe(winUsbHandle, inPipe);
			if (readThread != null && readThread != Thread.CurrentThread)
			{
				readThread.Join();
			}
			Close();
		}

		public void SetEventReceiver(int id, EventReceiverDelegate eventReceiver)
		{
			lock (eventReceivers)
			{
				eventReceivers[id] = eventReceiver;
			}
		}

		/// <summary>Sends the command and waits for its answer, whose parameters replace the ones sent.</summary>
		public void SendCommand(int id, ref Parameters parameters, Stream additionalData, int additionalDataLength)
		{
			lock (sendLock)
			{
				if (!Connected)
				{
					throw new DeviceNotFoundException("No instrument is connected.");
				}

				var parameterBytes = parameters.ToArray();
				var dataOffset = HeaderSize + parameterBytes.Length;
				var frame = new byte[Math.Max(dataOffset + additionalDataLength, MinimalBulkSize)];
				if (!HardwareFeatures.GetSupportsUnevenBulk(productId) && MinimalBulkSize > 0 && frame.Length % MinimalBulkSize != 0)
				{
					Array.Resize(ref frame, frame.Length + MinimalBulkSize - frame.Length % MinimalBulkSize);
				}
				BitConverter.GetBytes(id).CopyTo(frame, 0);
				BitConverter.GetBytes(parameterBytes.Length).CopyTo(frame, 4);
				BitConverter.GetBytes(additionalDataLength).CopyTo(frame, 8);
				parameterBytes.CopyTo(frame, HeaderSize);
				for (var read = 0; read < additionalDataLength;)
				{
					var count = additionalData.Read(frame, dataOffset + read, additionalDataLength - read);
					if (count == 0)
					{
						throw new EndOfStreamException("The additional data is shorter than its length.");
					}
					read += count;
				}

				response = null;
				responseEvent.Reset();
				pendingCommand = id;
				try
				{
					Write(frame);
					if (!TimeoutHandler(responseEvent))
					{
						throw new TimeoutException(string.Format("The instrument did not answer command 0x{0:X4}.", id));
					}
					parameters = response;
				}
				finally
				{
					pendingCommand = NoCommand;
				}
			}
		}

		/// <summary>The device path and the parent's device instance id of every present device of the interface class.</summary>
		public static IEnumerable<Tuple<string, string>> FindAllDevices(Guid interfaceGuid)
		{
			var devices = new List<Tuple<string, string>>();
			var deviceInfoSet = SetupApi.SetupDiGetClassDevs(ref interfaceGuid, IntPtr.Zero, IntPtr.Zero, SetupApi.DIGCF_PRESENT | SetupApi.DIGCF_DEVICEINTERFACE);
			if (deviceInfoSet == SetupApi.INVALID_HANDLE_VALUE)
			{
				return devices;
			}

			try
			{
				var interfaceData = new SetupApi.SP_DEVICE_INTERFACE_DATA();
				interfaceData.cbSize = Marshal.SizeOf(interfaceData);
				for (uint index = 0; SetupApi.SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref interfaceGuid, index, ref interfaceData); index++)
				{
					// cbSize is the size of the fixed part: the DWORD and one character, aligned to 8 on 64-bit.
					var detail = new SetupApi.SP_DEVICE_INTERFACE_DETAIL_DATA { cbSize = IntPtr.Size == 8 ? 8 : 6 };
					var deviceInfo = new SetupApi.SP_DEVINFO_DATA();
					deviceInfo.cbSize = Marshal.SizeOf(deviceInfo);
					uint requiredSize;
					if (SetupApi.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref interfaceData, ref detail, (uint)Marshal.SizeOf(detail), out requiredSize, ref deviceInfo))
					{
						devices.Add(Tuple.Create(detail.DevicePath, GetParentId(deviceInfo.DevInst)));
					}
				}
			}
			finally
			{
				SetupApi.SetupDiDestroyDeviceInfoList(deviceInfoSet);
			}
			return devices;
		}

		/// <summary>Reads a USB string descriptor (US English).</summary>
		public static string ReadUsbString(IntPtr winUsbHandle, byte index)
		{
			var buffer = new byte[256];
			uint length;
			if (!WinUsb.WinUsb_GetDescriptor(winUsbHandle, (byte)WinUsb.UsbDescriptorTypes.StringDescriptorType, index, 0x0409, buffer, (uint)buffer.Length, out length) || length < 2)
			{
				throw new IOException("USB string descriptor: " + FormatWin32Error(Marshal.GetLastWin32Error()));
			}
			return Encoding.Unicode.GetString(buffer, 2, (int)Math.Min(length, buffer[0]) - 2);
		}

		public static string FormatWin32Error(int errorCode)
		{
			return string.Format("{0} (0x{1:X8})", new Win32Exception(errorCode).Message, errorCode);
		}

		private static string GetParentId(uint devInst)
		{
			uint parent;
			var buffer = new byte[2 * 200];
			if (SetupApi.CM_Get_Parent(out parent, devInst, 0) != 0 || SetupApi.CM_Get_Device_ID(parent, buffer, buffer.Length / 2, 0) != 0)
			{
				return null;
			}
			return Encoding.Unicode.GetString(buffer).TrimEnd('\0');
		}

		private List<DeviceInfo> FindProductDevices()
		{
			return FindAllDevices(InterfaceGuid)
				.Select(device =>
				{
					var info = new DeviceInfo(device.Item1);
					if (device.Item2 != null)
					{
						info.SetSerialFromParent(device.Item2);
					}
					return info;
				})
				.Where(info => info.Pid == productId)
				.ToList();
		}

		private bool OpenPipes()
		{
			WinUsb.USB_INTERFACE_DESCRIPTOR interfaceDescriptor;
			if (!WinUsb.WinUsb_QueryInterfaceSettings(winUsbHandle, 0, out interfaceDescriptor))
			{
				return false;
			}

			inPipe = outPipe = 0;
			for (byte i = 0; i < interfaceDescriptor.bNumEndpoints; i++)
			{
				WinUsb.WINUSB_PIPE_INFORMATION pipe;
				if (WinUsb.WinUsb_QueryPipe(winUsbHandle, 0, i, out pipe) && pipe.PipeType == WinUsb.USBD_PIPE_TYPE.UsbdPipeTypeBulk)
				{
					if ((pipe.PipeId & 0x80) != 0)
					{
						inPipe = inPipe == 0 ? pipe.PipeId : inPipe;
					}
					else
					{
						outPipe = outPipe == 0 ? pipe.PipeId : outPipe;
					}
				}
			}

			if (HardwareFeatures.GetShortPacketTerminate(productId))
			{
				byte on = 1;
				WinUsb.WinUsb_SetPipePolicy(winUsbHandle, outPipe, WinUsb.SHORT_PACKET_TERMINATE, 1, ref on);
			}
			return inPipe != 0 && outPipe != 0;
		}

		private void Write(byte[] frame)
		{
			if (SlowestTransferRate > 0)
			{
				var timeout = (uint)(1000 + frame.Length * 1000L / SlowestTransferRate);
				WinUsb.WinUsb_SetPipePolicy(winUsbHandle, outPipe, WinUsb.PIPE_TRANSFER_TIMEOUT, 4, ref timeout);
			}

			uint written;
			if (!WinUsb.WinUsb_WritePipe(winUsbHandle, outPipe, frame, (uint)frame.Length, out written, IntPtr.Zero))
			{
				throw new IOException("USB write: " + FormatWin32Error(Marshal.GetLastWin32Error()));
			}
		}

		private unsafe void ReadLoop()
		{
			try
			{
				using (var readBuffer = new ReadBuffer(new byte[ReadSize], inPipe))
				{
					while (!closing)
					{
						ReadBuffer.HandleOverlappedAPI(WinUsb.WinUsb_ReadPipe(winUsbHandle, readBuffer.PipeId, readBuffer.Buffer, (uint)readBuffer.Buffer.Length, IntPtr.Zero, readBuffer.NativeOverlapped));
						readBuffer.CompletedEvent.WaitOne();
						uint transferred;
						if (!WinUsb.WinUsb_GetOverlappedResult(winUsbHandle, readBuffer.NativeOverlapped, out transferred, true))
						{
							throw new IOException("USB read: " + FormatWin32Error(Marshal.GetLastWin32Error()));
						}
						readBuffer.ReadLength = transferred;
						Receive(readBuffer.Buffer, (int)readBuffer.ReadLength);
					}
				}
			}
			catch (Exception)
			{
				if (!closing)
				{
					Close();
					SurpriseRemoved();
				}
			}
		}

		/// <summary>Adds the bytes read to those kept and hands on every whole frame.</summary>
		private void Receive(byte[] data, int count)
		{
			received.Write(data, 0, count);
			var bytes = received.GetBuffer();
			var length = (int)received.Length;
			var offset = 0;
			while (length - offset >= HeaderSize)
			{
				var id = BitConverter.ToInt32(bytes, offset);
				var parameterLength = BitConverter.ToInt32(bytes, offset + 4);
				var dataLength = BitConverter.ToInt32(bytes, offset + 8);
				if (length - offset < HeaderSize + parameterLength + dataLength)
				{
					break;
				}

				var parameterBytes = new byte[parameterLength];
				Array.Copy(bytes, offset + HeaderSize, parameterBytes, 0, parameterLength);
				var parameters = new Parameters(parameterBytes);
				if (id == pendingCommand)
				{
					response = parameters;
					responseEvent.Set();
				}
				else
				{
					EventReceiverDelegate receiver;
					lock (eventReceivers)
					{
						eventReceivers.TryGetValue(id, out receiver);
					}
					receiver?.Invoke(id, parameters, new MemoryStream(bytes, offset + HeaderSize + parameterLength, dataLength, false), dataLength);
				}
				offset += HeaderSize + parameterLength + dataLength;
			}

			Buffer.BlockCopy(bytes, offset, bytes, 0, length - offset);
			received.SetLength(length - offset);
			received.Position = length - offset;
		}

		private void Close()
		{
			lock (closeLock)
			{
				if (winUsbHandle != SetupApi.INVALID_HANDLE_VALUE)
				{
					WinUsb.WinUsb_Free(winUsbHandle);
					winUsbHandle = SetupApi.INVALID_HANDLE_VALUE;
				}
				fileHandle?.Dispose();
				fileHandle = null;
			}
		}
	}
}
