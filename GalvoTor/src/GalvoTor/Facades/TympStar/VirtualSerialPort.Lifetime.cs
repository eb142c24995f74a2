namespace ValbeLia.GalvoTor.Facades.TympStar
{
	using System;
	using System.IO.Ports;

	/// <summary>
	/// Creating and releasing the virtual port.
	/// </summary>
	public partial class VirtualSerialPort
	{
		/// <summary>
		/// Creates the port at once. Where no port can be created (no free name, or no virtual
		/// port driver on the machine), IsPortOpen stays false and nothing is received.
		/// </summary>
		public VirtualSerialPort(bool manuallySetSerialPort, string serialPortName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
		{
			this.manuallySetSerialPort = manuallySetSerialPort;
			this.LastSerialPortName = serialPortName;
			this.baudRate = baudRate;
			this.parity = (int)parity;
			this.dataBits = dataBits;
			this.stopBits = (int)stopBits;
			this.messageHeader = "|";

			try
			{
				this.virtualSerialPort = this.CreateSerialPort();
			}
			catch (Exception exception)
			{
				Logger.Error(exception, "The virtual serial port could not be created.");
			}

			if (this.virtualSerialPort != null)
			{
				this.virtualSerialPort.OnRxChar += this.VsPortOnRxChar;
			}
		}

		public void Dispose()
		{
			if (this.virtualSerialPort == null)
			{
				return;
			}

			this.virtualSerialPort.OnRxChar -= this.VsPortOnRxChar;
			this.virtualSerialPort.DeletePort();
			this.virtualSerialPort = null;
			this.IsPortOpen = false;
		}
	}
}
