/*
 * Replaces each plain reflex-threshold test in a session with a reflex-growth test built from it.
 * The point list is cut into segments at separator pairs, and each segment's X values are made
 * relative to its first point. For older data both coordinates are also divided by 1000. Each
 * trace then becomes its own threshold reflex carrying the matching segment. Convert stores the
 * version flag in shared static state before the work runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	internal class ThresholdConverter
	{
		/// <summary>
		/// Read by CreateGrowthsFromThresholds and set only by Convert, so it holds the flag from
		/// the most recent Convert call.
		/// </summary>
		private static bool Version12OrEarlier;

		public static void Convert(SuiteSession session, bool isVersion12OrEarlier)
		{
			if (session == null)
			{
				return;
			}

			Version12OrEarlier = isVersion12OrEarlier;

			ConvertThresholdsToGrowths(session);
		}


		private static void ConvertThresholdsToGrowths(SuiteSession session)
		{

			// The filter leaves out growth tests, which derive from the threshold type, so the
			// growths added here are not converted again.
			foreach (var threshold in session.FindTests<ReflexThresholdTympanometry>(x => !(x is ReflexGrowthTympanometry)))
			{
				var growth = CreateGrowthsFromThresholds(threshold);
				if (growth != null)
				{
					// The swap happens only when a growth was built; otherwise the original
					// threshold stays in the session.
					session.Remove(threshold);
					session.Add(growth);
				}
			}
		}

		/// <summary>
		/// This will create a ReflexGrowthTypanometry object from the original threshold object
		/// </summary>
		private static ReflexGrowthTympanometry CreateGrowthsFromThresholds(ReflexThresholdTympanometry originalThreshold)
		{
			if (originalThreshold == null || originalThreshold is ReflexGrowthTympanometry)
			{
				return null;
			}

			var growth = new ReflexGrowthTympanometry
			{
				// set Tympanometry props
				Ear = originalThreshold.Ear,
				ProbeSerialNumber = originalThreshold.ProbeSerialNumber,
				ProbeTone = originalThreshold.ProbeTone,
				OriginatingDevice = originalThreshold.OriginatingDevice,

				// set ReflexTympanometry props
				AutoSequence = originalThreshold.AutoSequence,
				Timebase = originalThreshold.Timebase,
				YAxisMinimum = originalThreshold.YAxisMinimum,
				YAxisMaximum = originalThreshold.YAxisMaximum,
				CursorXValue = originalThreshold.CursorXValue,

				// set test props
				ExaminerName = originalThreshold.ExaminerName,
				FacilityName = originalThreshold.FacilityName,
				CreationDate = originalThreshold.CreationDate,

				// set ReflexThreshholdTympanometry props
				StimulusEarStatus = originalThreshold.StimulusEarStatus,
				Activator = originalThreshold.Activator,
				ClickRate = originalThreshold.ClickRate,
				Pressure = originalThreshold.Pressure,
				StartHearingLevel = originalThreshold.StartHearingLevel,
				StopHearingLevel = originalThreshold.StopHearingLevel
			};

			var splitXyPairs = new List<List<XyPair>>();
			var currentXyPairItem = new List<XyPair>();
			var firstX = 0d;

			foreach (var xyPair in originalThreshold.XyPairs)
			{
				// Both coordinates must be 32767. A marker with no pending points still adds an
				// empty segment, which keeps later segments aligned with their trace index.
				if (xyPair.X.Equals(32767) && xyPair.Y.Equals(32767))
				{
					// This is the only marker that is reliable.
					splitXyPairs.Add(new List<XyPair>(currentXyPairItem));
					currentXyPairItem.Clear();
					continue;
				}

				if (currentXyPairItem.Count == 0)
				{
					firstX = xyPair.X;
				}

				// Example: (100, 5), (150, 7), marker, (400, 2) gives segments [(0, 5), (50, 7)]
				// and [(0, 2)]. With the version flag set, they become [(0, 0.005), (0.05, 0.007)]
				// and [(0, 0.002)].
				var newXyPair = new XyPair(xyPair.X - firstX, xyPair.Y);
				if (Version12OrEarlier)
				{
					currentXyPairItem.Add(new XyPair(newXyPair.X / 1000.0, newXyPair.Y / 1000.0));
				}
				else
				{
					currentXyPairItem.Add(new XyPair(newXyPair.X, newXyPair.Y));
				}
			}

			// Points after the last marker form a final segment; without this step they would be
			// dropped.
			if (currentXyPairItem.Any())
			{
				splitXyPairs.Add(new List<XyPair>(currentXyPairItem));
			}

			// iterate through the traces and break the xyvalues into blocks
			// for the growth which denote a reflex
			for (var i = 0; i < originalThreshold.Traces.Count(); i++)
			{
				var trace = originalThreshold.Traces.ElementAt(i);
				var reflex = new ReflexThresholdTympanometry
				{
					Ear = originalThreshold.Ear,
					ProbeSerialNumber = originalThreshold.ProbeSerialNumber,
					ProbeTone = originalThreshold.ProbeTone,
					OriginatingDevice = originalThreshold.OriginatingDevice,
					AutoSequence = originalThreshold.AutoSequence,
					Timebase = originalThreshold.Timebase,
					YAxisMinimum = originalThreshold.YAxisMinimum,
					YAxisMaximum = originalThreshold.YAxisMaximum,
					CursorXValue = originalThreshold.CursorXValue,
					ExaminerName = originalThreshold.ExaminerName,
					FacilityName = originalThreshold.FacilityName,
					CreationDate = originalThreshold.CreationDate,
					StimulusEarStatus = originalThreshold.StimulusEarStatus,
					Activator = originalThreshold.Activator,
					ClickRate = originalThreshold.ClickRate,
					Pressure = originalThreshold.Pressure,
					StartHearingLevel = originalThreshold.StartHearingLevel,
					StopHearingLevel = originalThreshold.StopHearingLevel,
					IntensityUnit = originalThreshold.IntensityUnit,
					Timing = originalThreshold.Timing
				};

				// Traces beyond the number of segments get a reflex that holds only the trace.
				if (splitXyPairs.Count > i)
				{
					reflex.Add(splitXyPairs[i]);
				}

				reflex.Add(trace);
				// The trace at the original TraceMark index is marked, and its reflex's own mark
				// index is 0 because it holds only one trace.
				if (i == originalThreshold.TraceMark)
				{
					reflex.TraceMark = 0;
					reflex.TraceType = originalThreshold.TraceType;
					reflex.Marked = true;
				}

				growth.AddReflex(reflex);
			}

			return growth;
		}
	}
}
