/*
 * Parses comma-separated point strings from instrument data into small point types, reading every
 * number with the en-US culture so '.' is the decimal separator. Each To... method splits one
 * point on ',' and parses the fields in order. It returns null as soon as a field fails to parse.
 * ConvertPoitsToList splits a whole ';'-separated list into such point strings beforehand. The
 * nested classes are plain holders for the parsed values.
 */
using System;
using System.Globalization;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GalvoTor.Facades.TympStar
{
	public static class PointConverters
	{
		/// <summary>
		/// Uses a fixed culture so parsing does not depend on the machine's regional settings.
		/// </summary>
		private static readonly CultureInfo ci = new CultureInfo("en-US");

		/// <summary>
		/// Splits a ';'-separated list into point strings; one trailing ';' is dropped first so no
		/// empty last entry is produced. An empty input string gives a single empty entry.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<string> ConvertPoitsToList(string data)
		{
			var fixedData = data;
			if (fixedData.LastOrDefault() == ';')
			{
				fixedData = fixedData.Remove(data.Count() - 1);
			}

			return fixedData.Split(';').ToList();
		}

		public static ReflexTracePoint ToReflexPoint(string pointCsv)
		{
			// Needs four fields: fewer gives null.
			var parts = pointCsv.Trim(';').Split(',');
			var reflexPoint = new ReflexTracePoint();

			if (parts.Count() <= 3)
				return null;

			double d;
			if (!double.TryParse(parts[0], NumberStyles.Float, ci, out d))
				return null;
			// The cast binds before the division, so the value is truncated and then halved by
			// integer division: 7.9 becomes 7, then 3.
			var millisecond = new Millisecond((int) d/2);
			reflexPoint.Time = millisecond;

			if (!double.TryParse(parts[1], NumberStyles.Float, ci, out d))
				return null;
			reflexPoint.Impedance = d;

			if (!double.TryParse(parts[2], NumberStyles.Float, ci, out d))
				return null;
			reflexPoint.Phase = d;
			
			if (!double.TryParse(parts[3], NumberStyles.Float, ci, out d))
				return null;
			reflexPoint.StimulusLevel = d;
			
			return reflexPoint;
		}

		public class TympPoint
		{
			public double Pressure { get; set; }

			public double Immittance { get; }

			public double Phase { get; }

			public TympPoint(double pressure, double immittance, double phase)
			{
				Pressure = pressure;
				Immittance = immittance;
				Phase = phase;
			}
		}

		/// <summary>
		/// ReflexTracePoint is filled field by field by ToReflexPoint.
		/// </summary>
		public class ReflexTracePoint
		{
			public Millisecond Time { get; set; }

			public double Impedance { get; set; }

			public double Phase { get; set; }

			public double StimulusLevel { get; set; }
		}

		public class ReflexPoint
		{
			public Millisecond Time { get; set; }

			public double Impedance { get; set; }

			public double Phase { get; }
		}

		public class EtfPerforatedPoint
		{
			public double Time { get; set; }

			public double Pressure { get; set; }
		}

		public class Peak
		{
			public double Pressure { get; }

			/// <summary>
			/// Compliance is settable so a caller can adjust it after parsing, as EtfIntactLine
			/// does when it subtracts ecv.
			/// </summary>
			public double Compliance { get; set; }

			public double Phase { get; }

			public Peak(double pressure, double compliance, double phase)
			{
				Pressure = pressure;
				Compliance = compliance;
				Phase = phase;
			}
		}

		public class ThresholdPoint
		{
			public double Intensity { get; set; }

			public double Impedance { get; }

			public ThresholdPoint(double intensity, double impedance)
			{
				Intensity = intensity;
				Impedance = impedance;
			}
		}

		public static Peak ToPeak(string pointCsv)
		{
			// Trims ';' from both ends, then reads pressure, compliance and phase from the first
			// three fields and ignores any further fields.
			var parts = pointCsv.Trim(';').Split(',');

			double d;
			
			if (!double.TryParse(parts[0], NumberStyles.Float, ci, out d))
				return null;
			var pressure = d;

			if (!double.TryParse(parts[1], NumberStyles.Float, ci, out d))
				return null;
			var compliance = d;

			if (!double.TryParse(parts[2], NumberStyles.Float, ci, out d))
				return null;
			var phase = d;


			return new Peak(pressure, compliance, phase);
		}

		public static TympPoint ToTympPoint(string pointCsv)
		{
			// Unlike ToPeak, this method does not trim ';', so it expects a single bare point such
			// as one produced by ConvertPoitsToList.
			var parts = pointCsv.Split(',');
			double d;

			if (!double.TryParse(parts[0], NumberStyles.Float, ci, out d))
				return null;
			var pressure = d;

			if (!double.TryParse(parts[1], NumberStyles.Float, ci, out d))
				return null;
			var immittance = d;

			if (!double.TryParse(parts[2], NumberStyles.Float, ci, out d))
				return null;
			var phase = d;

			return new TympPoint(pressure, immittance, phase);
		}


		public static EtfPerforatedPoint ToEtfPerforatedPoint(string pointCsv)
		{
			var parts = pointCsv.Split(',');
			var etfPerforatedPoint = new EtfPerforatedPoint();
			double d;

			if (!double.TryParse(parts[0], NumberStyles.Float, ci, out d))
				return null;

			// Time is halved: "20,-150" gives Time 10 and Pressure -150.
			etfPerforatedPoint.Time = d / 2;
			if (!double.TryParse(parts[1], NumberStyles.Float, ci, out d))
				return null;
			etfPerforatedPoint.Pressure = d;

			return etfPerforatedPoint;
		}

		/// <summary>
		/// Parses and halves time in the same way as ToEtfPerforatedPoint, but returns an XyPair of
		/// time and pressure.
		/// </summary>
		public static XyPair ToEtfPerforatedXyPair(string pointCsv)
		{
			var parts = pointCsv.Split(',');
			double d;

			if (!double.TryParse(parts[0], NumberStyles.Float, ci, out d))
				return null;

			var time = d / 2;


			if (!double.TryParse(parts[1], NumberStyles.Float, ci, out d))
				return null;

			var p = d;

			return new XyPair(time, p);
		}
	}
}
