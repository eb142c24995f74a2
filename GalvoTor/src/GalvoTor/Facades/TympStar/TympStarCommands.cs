namespace ValbeLia.GalvoTor.Facades.TympStar
{
	using System;
	using System.Linq;

	using ValbeLia.IxtadorCore.Framework;

	using NLog;

	/// <summary>
	/// Holds a limited set of tympStarCommands.
	/// </summary>
	internal sealed class TympStarCommandTypes : Enumeration<TympStarCommandTypes>
	{
		#region Constants and Fields

		public static readonly TympStarCommandTypes Unkown = new TympStarCommandTypes("Unknown", "");

		public static readonly TympStarCommandTypes QueryPatient = new TympStarCommandTypes("QueryPatient", "102");

		public static readonly TympStarCommandTypes AckCommandType = new TympStarCommandTypes("Ack", "120");

		public static readonly TympStarCommandTypes NackCommandType = new TympStarCommandTypes("Nack", "121");

		public static readonly TympStarCommandTypes TransmitTestCommandType = new TympStarCommandTypes("SendTest", "119");

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes static members of the <see cref="TympStarCommandTypes"/> class. 
		/// </summary>
		static TympStarCommandTypes()
		{
			DefaultValue = Unkown;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TympStarCommandTypes"/> class. 
		/// </summary>
		private TympStarCommandTypes(string moniker, string serialString)
			: base(moniker, serialString)
		{
		}

		#endregion

		#region Public Methods

		public string FormatSerialString()
		{
			// A command goes out as '|', its 3-digit code, '0' and CRLF. Example: Nack gives
			// "|1210\r\n".
			return string.Format("|{0}0\r\n", this.LinguaFranca);
		}

		#endregion
	}

	internal class TympStarCommand
	{
		#region Constants and Fields

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TympStarCommand"/> class. 
		/// </summary>
		public TympStarCommand(string message)
		{
			try
			{
				// The characters after the leading '|' are the 3-digit code. A message too short
				// for Substring throws; the exception is logged and CommandType stays null.
				var recordType = message.Substring(1, 3);

				this.CommandType = TympStarCommandTypes.Values.FirstOrDefault(x => x.LinguaFranca == recordType);
				if (this.CommandType == null)
				{
					return;
				}

				if (!Equals(this.CommandType, TympStarCommandTypes.TransmitTestCommandType))
				{
					return;
				}

				int tryPayload;
				// Only SendTest carries a payload: two digits at offset 5, taken as the requested
				// test number. If they do not parse, Payload stays null.
				if (int.TryParse(message.Substring(5, 2), out tryPayload))
				{
					this.Payload = tryPayload;
				}
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets CommandType.
		/// </summary>
		public TympStarCommandTypes CommandType { get; }

		/// <summary>
		/// Gets Payload.
		/// </summary>
		public int? Payload { get; }

		#endregion
	}
}
