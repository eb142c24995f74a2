/*
 * Builds the common header of a TympStar test record: fixed-width patient, tester, facility, probe
 * and date fields, then the test type, a rolling test number and the ear. The test number comes
 * from a static counter that every instance shares, so ResetTestNumber must run before one
 * session's messages are built. XyGraphicalMessges holds the test's graph chunks, which the facade
 * sends one per Ack after the header.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
	using System.Collections.Generic;
	using System.Globalization;

	using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;

	/// <summary>
	/// Implements a basic TympStar message header.
	/// </summary>
	public class TympStarMessageCommon : TympStarMessageBase
	{
		#region Constants and Fields

		/// <summary>
		/// Shared by all instances; it holds the last test number handed out.
		/// </summary>
		private static char lastTestNumber = '0';

		private readonly string patientName;

		private readonly string patientId;

		private readonly string testerName;

		private readonly string facilityName;

		private readonly string probeSerialNumber;

		private readonly string dateTime;

		private readonly List<TympStarMessageBase> xyGraphicalMessges;

		/// <summary>
		/// The constructor always overwrites these three initial values.
		/// </summary>
		private readonly string testType = "00";

		protected readonly char TestNumber = '1';

		private readonly char earUnderTest = 'R';

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TympStarMessageCommon"/> class.
		/// </summary>
		protected TympStarMessageCommon(Client client, short recordType, int testType, EarSide ear)
			: base(recordType)
		{
			this.xyGraphicalMessges = new List<TympStarMessageBase>();

			this.patientName = FormatPadRight(string.Format("{0} {1}", client.FirstName.Trim(), client.LastName.Trim()), 45);
			this.patientId = FormatPadRight(client.Id.Trim(), 45);

			this.testerName = FormatPadRight(client.Session.Examiner.Trim(), 45);
			this.facilityName = FormatPadRight(string.Empty, 45);

			this.probeSerialNumber = FormatToLength(client.Session.ProbeSerialNumber.Trim(), 9, ' ');

			// Always 19 characters: two-digit month and day, a four-digit year, a 12-hour clock
			// and an invariant AM or PM.
			this.dateTime = client.Session.Created.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);

			this.testType = FormatToLength(testType, 2, ' ');
			this.TestNumber = UpdateTestNumber();
			this.earUnderTest = ear == EarSide.Right ? 'R' : 'L';
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets XyGraphicalMessges.
		/// </summary>
		public List<TympStarMessageBase> XyGraphicalMessges
		{
			get { return this.xyGraphicalMessges; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// same as base class.
		/// </summary>
		public override string GetMessagePart()
		{
			// Field order here is the record layout; changing the width of any field shifts every
			// field after it.
			return base.GetMessagePart()
					   + this.patientName
					   + this.patientId
					   + this.testerName
					   + this.facilityName
					   + this.probeSerialNumber
					   + this.dateTime
					   + this.testType
					   + this.TestNumber
					   + this.earUnderTest;
		}

		public static void ResetTestNumber()
		{
			lastTestNumber = '0';
		}

		#endregion

		#region Methods

		/// <summary>
		/// Hands out '1' to '9', then 'A' to 'Q', then wraps to '1'; after a reset the 26th call
		/// returns 'Q' and the 27th returns '1'.
		/// </summary>
		private static char UpdateTestNumber()
		{
			if (lastTestNumber < '9')
			{
				return ++lastTestNumber;
			}

			if (lastTestNumber == '9')
			{
				return lastTestNumber = 'A';
			}

			if (lastTestNumber < 'Q')
			{
				return ++lastTestNumber;
			}

			return lastTestNumber = '1';
		}

		#endregion
	}
}
