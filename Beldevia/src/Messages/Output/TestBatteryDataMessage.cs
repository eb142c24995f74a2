/*
 * Builds a record of type 6 that holds a test battery for each ear. It writes the base message
 * content first, then the left ear battery, then the right.
 */
namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output
{
	using System.IO;

	using ValbeLia.GaldaLin.Domain;
	using ValbeLia.GaldaLin.Domain.Model;
	using ValbeLia.IxtadorCore.Domain.Communication;
	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorCore.Framework.Constraints;
	using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output.Encoders;
	using ValbeLia.Instruments.Legacy.Messages;
	using ValbeLia.Instruments.Legacy.Messages.Encoders;
	using ValbeLia.Instruments.Legacy.Messages.Output;

	public partial class TestBatteryDataMessage : Message
	{
		#region Constants

		/// <summary>
		/// Passed to the base message constructor as this record's type number.
		/// </summary>
		private const int RecordTypeValue = 6;

		#endregion

		#region Fields (2)

		/// <summary>
		/// Both batteries are created with the message and exposed only through getters, so callers
		/// fill them in place.
		/// </summary>
		private readonly TestBattery leftEarTestBattery = new TestBattery();

		private readonly TestBattery rightEarTestBattery = new TestBattery();


		#endregion

		#region Constructors (1)

		public TestBatteryDataMessage() : base(RecordTypeValue)
		{
		}

		#endregion

		#region Properties (2)

		public TestBattery LeftEarTestBattery
		{
			get
			{
				return this.leftEarTestBattery;
			}
		}

		public TestBattery RightEarTestBattery
		{
			get
			{
				return this.rightEarTestBattery;
			}
		}

		#endregion

		#region Methods (1)

		// Public Methods (1) 

		public override void Encode(TextWriter textWriter)
		{
			// The base part is written first, and left comes before right. Swapping the two ear
			// calls would put each ear's data in the other's position in the output.
			base.Encode(textWriter);
			this.leftEarTestBattery.Encode(textWriter);
			this.rightEarTestBattery.Encode(textWriter);
		}

		#endregion
	}
}
