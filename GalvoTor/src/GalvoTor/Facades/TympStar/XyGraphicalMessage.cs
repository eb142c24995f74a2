/*
 * Turns measured curves into graph records of record type 2, which follow a test header. Each
 * BuildXyGraphicalMessages overload turns one kind of trace into X/Y pairs, with pressure or time
 * on X and immittance times 1000 on Y. BuildMessage then splits each curve into records of at most
 * 29 points. GetMessagePart writes the test character, a count field for curve slot 0, 1 or 2, and
 * the points as hex, and it adds a terminator when a chunk is short.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text;

	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorTympanometry.Domain;
	using ValbeLia.IxtadorTympanometry.Domain.Model;
	using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
	using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;

	public class XyGraphicalMessage : TympStarMessageBase
	{
		#region Constants and Fields

		/// <summary>
		/// Written right after the base part; it comes from the testIndex argument.
		/// </summary>
		private readonly char testNumber;
		private readonly IEnumerable<XyPair> curve;
		/// <summary>
		/// Chooses which of the three count fields carries the point count; any other value leaves
		/// all three at 0.
		/// </summary>
		private readonly int lineIndex;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="XyGraphicalMessage"/> class. 
		/// </summary>
		private XyGraphicalMessage(IEnumerable<XyPair> points, int lineIndex, char testIndex)
			: base(2)
		{
			this.testNumber = testIndex;
			this.lineIndex = lineIndex;
			if (points == null)
			{
				return;
			}

			this.curve = points;
		}

		#endregion

		#region Public Methods

		public static IEnumerable<XyGraphicalMessage> BuildXyGraphicalMessages(
			IEnumerable
				<TympanometryData> lines,
			int lineIndex,
			char testIndex,
			AdmittanceStatus admittance)
		{
			var result = new List<XyGraphicalMessage>();

			// Curves take consecutive slots starting at lineIndex; lineIndex 1 with two lines
			// gives slots 1 and 2.
			var nextLineIndex = lineIndex;
			foreach (var line in lines)
			{
				// Create an list of one dimensional strings
				var pointStrings = PointConverters.ConvertPoitsToList(line.Points);
				var points = new List<XyPair>();
				// Points that fail to convert are skipped, and each Y is the computed immittance
				// times 1000, so 0.5 becomes 500.
				foreach (PointConverters.TympPoint imp in pointStrings.Select(PointConverters.ToTympPoint).Where(imp => imp != null))
				{
					var immittance = ImmittanceCalculator.GetImmittance(imp.Immittance, imp.Phase, admittance);
					var xyPoint = new XyPair(imp.Pressure, immittance * 1000.0);
					points.Add(xyPoint);
				}

				var messages = BuildMessage(points, nextLineIndex++, testIndex);
				if (messages != null)
				{
					result.AddRange(messages);
				}
			}

			return result;
		}

		public static IEnumerable<XyGraphicalMessage> BuildXyGraphicalMessages(IEnumerable<EtfIntactData> lines, char testIndex, AdmittanceStatus admittance)
		{
			var result = new List<XyGraphicalMessage>();

			// Slots here always start at 0.
			var nextLineIndex = 0;
			foreach (var line in lines)
			{
				// Create an list of one dimensional strings
				var pointStrings = PointConverters.ConvertPoitsToList(line.Points);
				var points = new List<XyPair>();
				foreach (PointConverters.TympPoint imp in pointStrings.Select(PointConverters.ToTympPoint).Where(imp => imp != null))
				{
					var immittance = ImmittanceCalculator.GetImmittance(imp.Immittance, imp.Phase, admittance);
					var xyPoint = new XyPair(imp.Pressure, immittance * 1000.0);
					points.Add(xyPoint);
				}

				var messages = BuildMessage(points, nextLineIndex++, testIndex);
				if (messages != null)
				{
					result.AddRange(messages);
				}
			}

			return result;
		}

		public static IEnumerable<XyGraphicalMessage> BuildXyGraphicalMessages(string points, char testIndex)
		{
			var result = new List<XyGraphicalMessage>();
			var pointStrings = PointConverters.ConvertPoitsToList(points);
			var xyPairs = new List<XyPair>();
			// Perforated data is a single curve that is already in X/Y form, so no immittance
			// conversion is done.
			foreach (var xyPoint in pointStrings.Select(PointConverters.ToEtfPerforatedXyPair).Where(xyPoint => xyPoint != null))
			{
				xyPairs.Add(xyPoint);
			}

			var messages = BuildMessage(xyPairs, 0, testIndex);

			if (messages != null)
			{
				result.AddRange(messages);
			}

			return result;
		}

		public static IEnumerable<XyGraphicalMessage> BuildXyGraphicalMessages(IEnumerable<ReflexData> lines, char testIndex, AdmittanceStatus admittance)
		{
			var result = new List<XyGraphicalMessage>();
			foreach (var line in lines)
			{
				// Create an list of one dimensional strings
				var pointStrings = PointConverters.ConvertPoitsToList(line.Points);
				var points = new List<XyPair>();

				foreach (PointConverters.ReflexTracePoint imp in pointStrings.Select(PointConverters.ToReflexPoint).Where(imp => imp != null))
				{
					var immittance = ImmittanceCalculator.GetImmittance(imp.Impedance, imp.Phase, admittance);
					var xyPoint = new XyPair(imp.Time.Value, immittance * 1000.0);
					points.Add(xyPoint);
				}

				// Each reflex curve ends with the pair (32767, 0), which counts as a point; 29
				// measured points plus this one give chunks of 29 and 1.
				points.Add(new XyPair(32767.0, 0.0));

				// Every reflex curve uses slot 0.
				var messages = BuildMessage(points, 0, testIndex);
				if (messages != null)
				{
					result.AddRange(messages);
				}
			}

			return result;
		}

		public static IEnumerable<XyGraphicalMessage> BuildXyGraphicalMessages(IEnumerable<ReflexDecayData> lines, char testIndex, AdmittanceStatus admittance)
		{
			var result = new List<XyGraphicalMessage>();

			var i = 0;
			foreach (var line in lines)
			{
				// Create an list of one dimensional strings
				var pointStrings = PointConverters.ConvertPoitsToList(line.Points);
				var points = new List<XyPair>();

				foreach (PointConverters.TympPoint imp in pointStrings.Select(PointConverters.ToTympPoint).Where(imp => imp != null))
				{
					var immittance = ImmittanceCalculator.GetImmittance(imp.Immittance, imp.Phase, admittance);
					var xyPoint = new XyPair(imp.Pressure, immittance * 1000.0);
					points.Add(xyPoint);
				}

				// Decay curves take slots 0, 1 and 2 in order; a fourth line would leave all its
				// count fields at 0.
				var messages = BuildMessage(points, i++, testIndex);
				if (messages != null)
				{
					result.AddRange(messages);
				}
			}

			return result;
		}

		private static IEnumerable<XyGraphicalMessage> BuildMessage(IEnumerable<XyPair> points, int index, char testIndex)
		{
			// An empty curve gives null rather than an empty list, and the public builders skip
			// it.
			if (points == null || !points.Any())
			{
				return null;
			}

			var result = new List<XyGraphicalMessage>();

			var count = points.Count();
			var i = 0;
			while (count > 0)
			{
				// Example: 70 points give chunks of 29, 29 and 12, all with the same slot and test
				// character.
				var takeCount = count > 29 ? 29 : count;

				// Skip and Take are lazy, so each chunk is read from points again every time it is
				// enumerated.
				var chunk = points.Skip(i).Take(takeCount);
				result.Add(new XyGraphicalMessage(chunk, index, testIndex));

				i += takeCount;
				count -= takeCount;
			}

			return result;
		}

		public override string GetMessagePart()
		{
			var result = base.GetMessagePart();

			result += this.testNumber;
			var countString = this.curve.Count().ToString(CultureInfo.InvariantCulture);
			// Only the field for this chunk's slot holds the count; 12 points in slot 1 give
			// fields 0, 12 and 0.
			result += FormatToLength(this.lineIndex == 0 ? countString : "0", 3, ' ');
			result += FormatToLength(this.lineIndex == 1 ? countString : "0", 3, ' ');
			result += FormatToLength(this.lineIndex == 2 ? countString : "0", 3, ' ');

			var builder = new StringBuilder(result);

			var i = 0;
			foreach (var pt in this.curve)
			{
				// X and Y are truncated toward zero to short before hex encoding, so 500.7 becomes
				// 500.
				builder.Append(ConvertToHexString((short)pt.X, 4));
				builder.Append(ConvertToHexString((short)pt.Y, 4));

				// The counter would stop after 30 points, but chunks from BuildMessage hold at
				// most 29.
				if (++i > 29)
				{
					break;
				}
			}

			// A chunk shorter than 29 points ends with the text 32767; a 12-point chunk gets it,
			// while the two full chunks of a 70-point curve do not.
			if (i < 29)
			{
				builder.Append(32767.ToString());
			}

			result = builder.ToString();
			result = AddTail(result);

			return result;
		}

		#endregion
	}
}
