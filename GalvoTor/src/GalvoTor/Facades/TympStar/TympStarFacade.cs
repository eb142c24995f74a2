/*
 * Bridges a tympanometer on a virtual serial port to the device source's session data. Each
 * received line becomes a TympStarCommand, and SendReplay answers it. A patient query gets a
 * patient name message. A transmit-test request rebuilds the test list from the most recent
 * session. Each Ack sends the current test's queued graph chunks and then the next test's header,
 * and a Nack resends lastMessageSent. The handlers share testNumber, testsToSend,
 * graphicalMessages and lastMessageSent, and a MostRecentSession change rebuilds the list and
 * starts sending from test 1.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.IO.Ports;
	using System.Linq;
	using System.Xml;
	using System.Xml.Linq;
	using System.Xml.Serialization;

	using ValbeLia.Instruments.Common;
	using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;

	using NLog;

	public class TympStarFacade : IDisposable
	{
		#region Constants and Fields

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Dispose sets this to null, and all writes go through SendMessage(string), which then
		/// does nothing.
		/// </summary>
		private VirtualSerialPort dataPort;

		private readonly IDeviceSource deviceSource;

		/// <summary>
		/// Only the SendMessage(TympStarMessageBase) overload sets this; Nack resends it and Ack
		/// checks its type before advancing.
		/// </summary>
		private TympStarMessageBase lastMessageSent;

		/// <summary>
		/// A 1-based key into testsToSend naming the test being sent; Ack increments it and a
		/// transmit-test payload overwrites it.
		/// </summary>
		private int testNumber;

		/// <summary>
		/// Keys run 1, 2, 3 and on without gaps, in the order LoadTests adds the tests.
		/// </summary>
		private readonly Dictionary<int, TympStarMessageCommon> testsToSend = new Dictionary<int, TympStarMessageCommon>();

		/// <summary>
		/// Graph chunks of the current test that still wait for an Ack; SendNext refills the queue
		/// and Ack takes them from the front.
		/// </summary>
		private readonly List<TympStarMessageBase> graphicalMessages = new List<TympStarMessageBase>();

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TympStarFacade"/> class.
		/// </summary>
		public TympStarFacade(bool comPortManual, string comPort, IDeviceSource deviceSource)
		{
			this.deviceSource = deviceSource;

			this.deviceSource.PropertyChanged += this.OnDeviceSourcePropertyChangedEvent;

			this.dataPort = new VirtualSerialPort(comPortManual, comPort, 9600, Parity.Even, 7, StopBits.Two);
			this.dataPort.IncomingMessage += this.IncomingDataPortMessage;
		}

		#endregion

		#region Public Properties

		public string LastSerialPortName => this.dataPort?.LastSerialPortName;

		public bool IsPortOpen => this.dataPort?.IsPortOpen ?? false;

		#endregion

		#region Private Methods

		private void IncomingDataPortMessage(string message)
		{
			// An unrecognised record type leaves CommandType null, which passes every branch of
			// SendReplay and ends in the Nack reply.
			var command = new TympStarCommand(message);

			this.SendReplay(command);
		}

		private void SendReplay(TympStarCommand command)
		{
			// Resends the last recorded header or graph chunk without touching the queue or
			// testNumber.
			if (Equals(command.CommandType, TympStarCommandTypes.NackCommandType))
			{
				this.SendMessage(this.lastMessageSent);

				return;
			}

			if (Equals(command.CommandType, TympStarCommandTypes.TransmitTestCommandType))
			{
				if (command.Payload.HasValue)
				{
					this.testNumber = command.Payload.Value;

					// A payload of 0 or 1 asks for the list to be rebuilt from the most recent
					// session; a larger value only sets testNumber and sends nothing.
					if (this.testNumber > 1)
					{
						return;
					}

					this.RefreshMostRecentSession(this);
				}
				else
				{
					// Without a payload the current test is sent again from its header, which also
					// refills its graph queue.
					this.SendNext(this.testNumber);
				}

				return;
			}

			if (Equals(command.CommandType, TympStarCommandTypes.AckCommandType))
			{
				// Acks that follow a patient name message, or a raw string that was never
				// recorded, are ignored.
				if (!((this.lastMessageSent is TympStarMessageCommon) || (this.lastMessageSent is XyGraphicalMessage) || (this.lastMessageSent is EndOfSummaryMessage)))
				{
					return;
				}

				// Example: a test with three chunks takes four Acks, three to send the chunks and
				// a fourth that moves testNumber to 2 and sends that header.
				if (this.graphicalMessages.Count > 0)
				{
					this.SendMessage(this.graphicalMessages.First());
					this.graphicalMessages.RemoveAt(0);
				}
				else
				{
					// testNumber is incremented even when the key is missing, so Acks after the
					// last test send nothing.
					if (this.testsToSend.ContainsKey(++this.testNumber))
					{
						this.SendNext(this.testNumber);
					}
				}

				return;
			}

			if (Equals(command.CommandType, TympStarCommandTypes.QueryPatient))
			{
				var xmlSession = this.deviceSource.GetCurrentXmlSession();

				// An empty session still gets a reply, with blank name fields.
				if (string.IsNullOrEmpty(xmlSession))
				{
					this.SendMessage(new PatientNameMessage(string.Empty, string.Empty));

					return;
				}

				XElement sessionElement;
				using (var xmlReader = XmlReader.Create(new StringReader(xmlSession)))
				{
					var xFile = XDocument.Load(xmlReader);
					sessionElement = xFile.Root;
				}

				if (sessionElement == null)
				{
					return;
				}

				var serializer = new XmlSerializer(typeof(Client));
				var client = (Client)serializer.Deserialize(sessionElement.CreateReader());

				this.SendMessage(new PatientNameMessage(client));

				return;
			}

			// The raw "|1210\r\n" goes through the string overload, so lastMessageSent keeps
			// pointing at the previous message.
			this.SendMessage(TympStarCommandTypes.NackCommandType.FormatSerialString());
		}

		private void SendNext(int index)
		{
			// Index 0 comes from an empty testsToSend; it is clamped to 1 in both the argument and
			// testNumber.
			if (index < 1)
			{
				this.testNumber = index = 1;
			}

			// A missing test reports ErrorMessage(11, 0) and drops the whole list, so later Acks
			// find nothing to send.
			if (!this.testsToSend.ContainsKey(index))
			{
				this.SendMessage(new ErrorMessage(11, 0));
				this.testsToSend.Clear();
				return;
			}

			var message = this.testsToSend[index];

			// The queue is replaced before the header is sent, so the header's Ack delivers this
			// test's first chunk.
			this.graphicalMessages.Clear();
			this.graphicalMessages.AddRange(message.XyGraphicalMessges);

			this.SendMessage(message);
		}

		private void OnDeviceSourcePropertyChangedEvent(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != DeviceSource.MostRecentSessionPropertyName)
			{
				return;
			}

			// The old list is dropped even when no new session follows.
			this.testsToSend.Clear();

			var mostRecent = this.deviceSource.MostRecentSession;
			if (mostRecent == null)
			{
				return;
			}

			this.LoadTests(mostRecent);
			// FirstOrDefault yields key 0 when nothing loaded; SendNext then clamps it to 1 and,
			// finding no test, sends the error message.
			this.testNumber = this.testsToSend.FirstOrDefault().Key;
			this.SendNext(this.testNumber);
		}

		private void LoadTests(XElement session)
		{
			try
			{
				var serializer = new XmlSerializer(typeof(Client));
				var client = (Client)serializer.Deserialize(session.CreateReader());

				if (client == null || client.Session == null)
				{
					var info = $"Client or session null {session}";
					Logger.Info(info);
					return;
				}

				var testIndex = 1;

				// Restarts the shared counter so this session's tests are numbered from '1'.
				TympStarMessageCommon.ResetTestNumber();

				// Tests are appended in a fixed order: diagnostic, screener, ETF intact, ETF
				// perforated, reflex threshold, then reflex decay; a factory that returns null
				// adds nothing.
				var diag = TympDiagnosticMessage.CreateMessages(client);
				if (diag != null)
				{
					foreach (var tympStarMessageCommon in diag)
					{
						this.testsToSend.Add(testIndex++, tympStarMessageCommon);
					}
				}

				var scr = ScreenerMessage.CreateMessages(client);
				if (scr != null)
				{
					foreach (var tympStarMessageCommon in scr)
					{
						this.testsToSend.Add(testIndex++, tympStarMessageCommon);
					}
				}

				var etfIntact = EtfIntactMessage.CreateMessages(client);
				if (etfIntact != null)
				{
					foreach (var tympStarMessageCommon in etfIntact)
					{
						this.testsToSend.Add(testIndex++, tympStarMessageCommon);
					}
				}

				var etfPerf = EtfPerforatedMessge.CreateMessages(client);
				if (etfPerf != null)
				{
					foreach (var tympStarMessageCommon in etfPerf)
					{
						this.testsToSend.Add(testIndex++, tympStarMessageCommon);
					}
				}

				var reflexTherhold = ReflexThresholdMessage.CreateMessages(client);
				if (reflexTherhold != null)
				{
					foreach (var tympStarMessageCommon in reflexTherhold)
					{
						this.testsToSend.Add(testIndex++, tympStarMessageCommon);
					}
				}

				var reflexDecay = ReflexDecayMessage.CreateMessages(client);
				if (reflexDecay != null)
				{
					foreach (var tympStarMessageCommon in reflexDecay)
					{
						this.testsToSend.Add(testIndex++, tympStarMessageCommon);
					}
				}
			}
			catch (Exception e)
			{
				// Tests added before the exception stay in the list, and the caller still starts
				// sending them.
				Logger.Error(e);
			}
		}

		private void SendMessage(TympStarMessageBase message)
		{
			// Recorded before writing so that a Nack can resend this message and an Ack can check
			// its type.
			this.lastMessageSent = message;
			this.SendMessage(message.GetMessagePart());
		}

		private void SendMessage(string message)
		{
			this.dataPort?.WriteMessage(message);
		}

		/// <summary>
		/// This causes the Connector to request the DeviceSource refresh its content for the most recent session.
		/// Resulting in a session changed event.
		/// </summary>
		private void RefreshMostRecentSession(TympStarFacade facade)
		{
			facade.deviceSource?.RefreshMostRecentSession();
		}

		public void Dispose()
		{
			// A second call returns here, so the handlers are removed and the port is disposed
			// only once.
			if (this.dataPort == null)
			{
				return;
			}

			this.deviceSource.PropertyChanged -= this.OnDeviceSourcePropertyChangedEvent;
			this.dataPort.IncomingMessage -= this.IncomingDataPortMessage;

			this.dataPort.Dispose();
			this.dataPort = null;
		}

		#endregion
	}
}
