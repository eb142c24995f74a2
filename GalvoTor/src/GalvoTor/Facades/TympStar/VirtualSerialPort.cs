/*
 * Wraps a virtual serial port created through COM. CreateSerialPort picks a free COM name, creates
 * the port or attaches to it, and applies the stored line settings. WriteMessage sends text out,
 * and VsPortOnRxChar joins received text into one message and raises IncomingMessage.
 * LastSerialPortName and IsPortOpen record the result of the last port creation.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
	using System;
	using System.Collections.Generic;
	using System.IO.Ports;
	using System.Linq;
	using System.Runtime.InteropServices;

	using NLog;

	using VSPortLib;

	public partial class VirtualSerialPort : IDisposable
	{
		#region Constants and Fields

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly bool manuallySetSerialPort;

		private VSPortAx virtualSerialPort;

		private string messageHeader;

		private int baudRate;

		private int parity;

		private int dataBits;

		private int stopBits;

		#endregion

		#region Public Events

		public event IncomingMessageHandler IncomingMessage;

		#endregion

		#region Public Delegates

		public delegate void IncomingMessageHandler(string message);

		#endregion

		#region Public Properties

		/// <summary>
		/// Tried first on the next creation, or as the only choice when the port is set manually.
		/// </summary>
		public string LastSerialPortName { get; private set; }

		public bool IsPortOpen { get; private set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Writes nothing when no port exists, for example after creation failed.
		/// </summary>
		public void WriteMessage(string message)
		{
			if (this.virtualSerialPort == null)
			{
				return;
			}

			this.virtualSerialPort.WriteStr(message);
			Logger.Info("Wrote string to virtual port" + Environment.NewLine + message);
		}

		#endregion

		#region Methods

		private void VsPortOnRxChar(int byteCount)
		{
			string message = this.virtualSerialPort.ReadStr();
			// Line breaks become spaces and are then trimmed away, so a trailing CR LF is removed.
			message = message.Replace('\n', ' ');
			message = message.Replace('\r', ' ');
			message = message.Trim();

			int failCount = 0;
			// Up to five more reads are appended while the text lacks the header or is shorter
			// than 5 characters; text that is empty, or longer than 5 yet still invalid, is
			// dropped with no event.
			while (!this.IsValidMessage(message))
			{
				if (message == string.Empty || message.Length > 5 || ++failCount > 5)
				{
					return;
				}

				message += this.virtualSerialPort.ReadStr();
			}

			this.IncomingMessage?.Invoke(message);
		}

		private bool IsValidMessage(string message)
		{
			if (!message.StartsWith(this.messageHeader))
			{
				return false;
			}

			// The command parser reads the record type from characters 1 to 3.
			if (message.Length < 5)
			{
				return false;
			}

			return true;
		}

		private static IEnumerable<string> FindAvailableSerialPortNames()
		{
			var r = new List<string>();
			var ls = SerialPort.GetPortNames();
			// Tries COM4 to COM98, skips names that already exist and keeps the first ten free
			// ones; with COM4 and COM5 present it returns COM6 to COM15.
			for (var i = 4; i < 99; i++)
			{
				var p = $"COM{i}";
				if (ls.Contains(p))
				{
					continue;
				}

				r.Add(p);
				if (r.Count >= 10)
				{
					break;
				}
			}

			return r;
		}

		private VSPortAx CreateSerialPort()
		{
			var result = (VSPortAx)
				Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("E0947E75-CDA3-445F-A577-14A3D40EFCAB")));

			result.ResetBus();

			var serialPortNames = new List<string>(FindAvailableSerialPortNames());

			// A manual setting allows only the last name; otherwise the last name moves to the
			// front when it is still free.
			if (this.manuallySetSerialPort)
			{
				serialPortNames.Clear();
				serialPortNames.Add(this.LastSerialPortName);
			}
			else
			{
				if (serialPortNames.Contains(this.LastSerialPortName))
				{
					serialPortNames.Remove(this.LastSerialPortName);
					serialPortNames.Insert(0, this.LastSerialPortName);
				}
			}

			if (!result.IsCreated)
			{
				foreach (string s in serialPortNames)
				{
					// The first name that can be created or attached wins; a null last name in
					// manual mode matches nothing.
					if (s != null && (result.CreatePort(s) || result.Attach(s)))
					{
						this.LastSerialPortName = s;
						break;
					}
				}

				// Failure returns null and leaves IsPortOpen false, and WriteMessage then does
				// nothing.
				if (!result.IsCreated)
				{
					this.IsPortOpen = false;
					Logger.Error("Unable to find a suitable name for a serial port." + this.LastSerialPortName + ".");
					return null;
				}
			}

			// Selected virtual serial port parameters
			this.IsPortOpen = true;
			Logger.Info("Created data port " + this.LastSerialPortName + ".");
			result.Baudrate = this.baudRate; // BaudRate
			result.Parity = this.parity; // Parity
			result.Databits = this.dataBits; // Number of data bits
			result.StopBits = this.stopBits; // Number of stop bits

			// Virtual serial port logic configuration
			result.ControlHandShake = 26;
			result.FlowReplace = 128;

			return result;
		}

		#endregion
	}
}
