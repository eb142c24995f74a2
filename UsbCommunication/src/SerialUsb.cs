/*
 * Drives a device's line-based command protocol over a COM port, found by matching hardware IDs
 * against a VID/PID list. Init locates and opens the port, confirms the device is present and
 * switches it to batch mode, and every later call needs that port open. Commands are written as
 * "=" + text + CR and acknowledged by a success line; error-prefixed lines and read timeouts count
 * as failures. Transfer sends one checksummed data burst and programs it, advancing the caller's
 * address and offset, while Read parses hex dump lines back into bytes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using ZALNERO.Common.CommonTools.CollectionTools;
using ZALNERO.Common.Logic.Tools;

namespace ZALNERO.Common.UsbCommunication
{
	public class SerialUsb : IDisposable
	{
		private static readonly Guid SerialClassGuid = new Guid("4d36e978-e325-11ce-bfc1-08002be10318");
		public const int PacketSize = 0x8000;

		private const uint BufferSize = 2048;

		private readonly VidPidList vidPidList;
		public SerialUsb(params uint[] vidPidList)
		{
			this.vidPidList = new VidPidList(vidPidList);
			AutoDispose.Add(this);
		}

		public bool Initialized
		{
			get { return (serialPort != null) && serialPort.IsOpen; }
		}

		private SerialPort serialPort;

		public void Init(bool waitForConnection)
		{
			if(serialPort != null)
			{
				serialPort.Dispose();
				serialPort = null;
			}

			// ConnectSerialPort sleeps 100 ms when no port is found, so waiting allows roughly 5 s
			// of retries instead of 0.2 s.
			var connectRetries = waitForConnection ? 50 : 2;

			for (var i = 0; ((i < connectRetries) && (serialPort == null)); i++)
			{
				serialPort = ConnectSerialPort();
			}

			if (serialPort == null)
			{
				return;
			}

			var deviceDetected = false;

			for (var i = 0; i < 5; i++)
			{
				deviceDetected = Detect();
				if (Detect())
				{
					break;
				}

				Thread.Sleep(100);
			}

			if (!deviceDetected)
			{
				return;
			}

			Thread.Sleep(100);

			// Batch mode gets up to five attempts. If none is acknowledged the port is closed, so
			// Initialized reports false.
			for(var i = 0; i < 5; i++)
			{
				Write("batchmode 1", 0);

				if (WaitForOk())
				{
					return;
				}
			}

			if (serialPort != null)
			{
				serialPort.Close();
			}
		}

		public void DeleteFlash(uint address)
		{
			Write(string.Format("eraseFlash {0:x8}", address), 500);
		}

		public void DeleteSector(uint address)
		{
			Write(string.Format("eraseSector {0:x8}", address), 500);
		}

		public void Transfer(byte[] data, ref uint address, ref uint offset, byte programPageParameter)
		{
			// Sends at most PacketSize bytes per call. For 40000 bytes at offset 0, the first call
			// sends 32768 and the second 7232, so callers repeat until offset reaches data.Length.
			var lengthToSend = Math.Min((uint)PacketSize, (uint)data.Length - offset);

			// Begin checksum calculation
			// We need to checksum all blocks of 4 byte and add up like we've got a 32 bit int architecture
			uint checksum = 0;
			int i;
			// Sums 32-bit words in BitConverter byte order, wrapping on overflow. A trailing 1–3
			// bytes are padded to a full word with 0xFF.
			for (i = 0; i + 4 <= lengthToSend; i += 4)
			{
				checksum += BitConverter.ToUInt32(data, (int)(offset + i));
			}

			// We need to checksum the remaining bytes - 16 bit or 8 bit left
			uint remainder = lengthToSend % 4;
			if (remainder != 0)
			{
				var remainingData = new byte[4];
				remainingData.Populate((byte)0xff);
				Array.Copy(data, data.Length - remainder, remainingData, 0, remainder);
				checksum += BitConverter.ToUInt32(remainingData, 0);
			}
			// End of checksum Calculation

			Write(string.Format("dataSet {0:x8} FF", lengthToSend / 4), 100);
			// This header carries the byte count and checksum. The raw bytes then follow without
			// command framing and get their own acknowledgement.
			Write(string.Format("databurst {0:x8} 0 {1:x8}", lengthToSend, checksum), 100);

			serialPort.Write(data, (int)offset, (int)lengthToSend);
			WaitForOk(100);

			Write(string.Format("programPage {0:x8} {1:x}", address, programPageParameter), 200);

			address += lengthToSend;
			offset += lengthToSend;
		}

		/// <summary>
		/// Frames a command as "=" + text + CR. A positive timeout then requires a success reply or
		/// throws TimeoutException.
		/// </summary>
		private void Write(string text, int timeOut)
		{
			serialPort.Write("=" + text + "\r");
			if (timeOut <= 0)
			{
				return;
			}

			WaitForOk(timeOut);
		}

		public void Dispose()
		{
			if (serialPort != null)
			{
				serialPort.Dispose();
			}
		}

		public bool Detect()
		{
			return !string.IsNullOrEmpty(GetPortName());
		}

		private string GetPortName()
		{
			var serialClassGuid = SerialClassGuid;
			var hdevClassInfo = SetupApi.SetupDiGetClassDevs(ref serialClassGuid, IntPtr.Zero,
				IntPtr.Zero, 2);

			if (hdevClassInfo == SetupApi.INVALID_HANDLE_VALUE)
			{
				return null;
			}

			var deviceInterfaceData = new SetupApi.SP_DEVICE_INTERFACE_DATA();
			deviceInterfaceData.cbSize = Marshal.SizeOf(deviceInterfaceData);
			var devInfoData = new SetupApi.SP_DEVINFO_DATA();
			devInfoData.cbSize = Marshal.SizeOf(devInfoData);

			uint index = 0;
			while (true)
			{
				// Enumeration ends with null once the index passes the last device, and every exit
				// destroys the device info list.
				if (!SetupApi.SetupDiEnumDeviceInfo(hdevClassInfo, index, ref devInfoData))
				{
					SetupApi.SetupDiDestroyDeviceInfoList(hdevClassInfo);
					return null;
				}

				var hardwareId = GetProperty(hdevClassInfo, devInfoData, SetupApi.SPDRP.HARDWAREID);
				if (hardwareId == null)
				{
					SetupApi.SetupDiDestroyDeviceInfoList(hdevClassInfo);
					return null;
				}

				// Hardware IDs arrive as a NUL-separated multi-string, so each ID is tested
				// separately; the first matching device wins.
				if (hardwareId.Split(new char[1]).Any(MatchesVidPidList))
				{
					break;
				}

				index++;
			}

			var name = GetProperty(hdevClassInfo, devInfoData, SetupApi.SPDRP.FRIENDLYNAME);
			SetupApi.SetupDiDestroyDeviceInfoList(hdevClassInfo);

			if (name == null)
			{
				return null;
			}
			// Takes the last parenthesised part of the friendly name; for example "USB Serial
			// Device (COM5)" gives "COM5".
			return name.Split(new [] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
		}

		private static string GetProperty(IntPtr hdevClassInfo, SetupApi.SP_DEVINFO_DATA deviceInfoData, SetupApi.SPDRP property)
		{
			uint propertyRegDataType;
			var propertyBuffer = new byte[BufferSize];
			uint requiredSize;
			if (!SetupApi.SetupDiGetDeviceRegistryProperty(hdevClassInfo, ref deviceInfoData,
				property, out propertyRegDataType,
				propertyBuffer, BufferSize, out requiredSize))
			{
				return null;
			}
			// Only the string types REG_SZ (1) and REG_MULTI_SZ (7) are decoded, as UTF-16 with
			// trailing NULs trimmed.
			if ((propertyRegDataType == 1) || (propertyRegDataType == 7))
			{
				return Encoding.Unicode.GetString(propertyBuffer).TrimEnd(new char[1]);
			}
			return null;
		}

		private bool MatchesVidPidList(string id)
		{
			return vidPidList.MatchesAny(id);
		}

		private void WaitForOk(int timeout)
		{
			// Each attempt can block for the 100 ms read timeout, so a timeout of 500 gives six
			// attempts.
			for (var i = 0; i <= timeout; i += 100)
			{
				if (WaitForOk())
				{
					return;
				}
			}
			throw new TimeoutException("Timeout waiting for OK on serial");
		}

		private bool WaitForOk()
		{
			try
			{
				string text;
				do
				{
					// Lines that are neither success nor error are skipped. A read timeout escapes
					// to the catch and returns false.
					text = serialPort.ReadLine();
					if (text == "LPC_OK")
					{
						return true;
					}
				} while (!text.StartsWith("LPC_Error"));

				Trace.WriteLine("Communication error: " + text);
				return false;
			}
			catch (TimeoutException)
			{
			}
			return false;
		}

		private SerialPort ConnectSerialPort()
		{
			var portName = GetPortName();
			if (portName == null)
			{
				Thread.Sleep(100);
				return null;
			}

			// The 100 ms ReadTimeout bounds each ReadLine, and the timeout-based waits in this
			// class are built on that step.
			var newSerialPort = new SerialPort(portName)
			{
				ReadTimeout = 100,
				NewLine = "\n"
			};

			newSerialPort.Open();

			return newSerialPort;
		}

		public byte[] Read(uint address, int length)
		{
			Write(string.Format("memdisplay {0:x8} {1:x8}", address, address + length), timeOut: 0);

			// Each hex token after the first on a line is written as a 4-byte uint. The 16 spare
			// bytes absorb a final partial word, and more output than the buffer holds throws from
			// the fixed-size MemoryStream.
			var rxBuffer = new byte[length + 16];
			using (var output = new BinaryWriter(new MemoryStream(rxBuffer)))
			{
				while (true)
				{
					var line = serialPort.ReadLine();
					if (line == "LPC_OK")
					{
						break;
					}

					if (line.StartsWith("LPC_Error"))
					{
						Trace.WriteLine("Communication error: " + line);
						return null;
					}

					foreach (var byteStr in line.Split(' ').Skip(1))
					{
						output.Write(uint.Parse(byteStr, NumberStyles.HexNumber));
					}
				}
			}
			Array.Resize(ref rxBuffer, length);
			return rxBuffer;
		}

		public void Reset()
		{
			Write("resetCore", 100);
			serialPort.Close();
		}
	}
}
