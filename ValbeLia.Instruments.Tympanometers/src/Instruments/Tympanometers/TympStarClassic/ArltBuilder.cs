/*
 * Assembles ArltTympanometry results from a sequence of instrument output messages. Receive routes
 * each message by its type. An ArltOutputMessage creates one pending result per line, and
 * XyGraphical data attaches curve points to the first two pending results. An
 * EndOfSummaryAndXyDataOutputMessage publishes the pending batch. Point and completion messages
 * are accepted only while results are pending, so an ArltOutputMessage has to arrive first;
 * publishing resets the pending list and raises BuildingCompleteEvent with the finished batch.
 */
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic
{
	public class ArltBuilder : IBuilder<ArltTympanometry>
	{
		/// <summary>
		/// Results built from ArltOutputMessage lines, waiting for points and completion. They are
		/// kept in line order, which the XyGraphical handler relies on when it picks entries by
		/// index 0 and 1.
		/// </summary>
		private List<ArltTympanometry> inProcess = new List<ArltTympanometry>();
		private IEnumerable<ArltTympanometry> lastbuilt;

		public event Action<IEnumerable<ArltTympanometry>> BuildingCompleteEvent;

		public IEnumerable<ArltTympanometry> LastBuilt
		{
			get => lastbuilt;
			// Every assignment also raises BuildingCompleteEvent, so setting this property is how
			// a batch gets announced.
			private set
			{
				lastbuilt = value;
				BuildingCompleteEvent?.Invoke(value);
			}
		}

		/// <summary>
		/// Returns true when the message was consumed. It returns false for null, for unrecognised
		/// types, and for point or completion messages that arrive while nothing is pending.
		/// </summary>
		public bool Receive(IMessage message)
		{
			if (message == null)
				return false;

			if (message is ArltOutputMessage)
			{
				OnMessageReceived(message as ArltOutputMessage);
			}
			else if (message is EndOfSummaryAndXyDataOutputMessage && inProcess.Count > 0)
			{
				OnMessageReceived(message as EndOfSummaryAndXyDataOutputMessage);
			}
			else if (message is XyGraphical && inProcess.Count > 0)
			{
				OnMessageReceived(message as XyGraphical);
			}
			else
				return false;

			return true;
		}

		private void OnMessageReceived(ArltOutputMessage outputMessage)
		{
			foreach (ArltOutputMessage.LinePart line in outputMessage.Lines)
			{
				//Build Arlt object from this Line
				var addingObject = new ArltTympanometry()
				{
					Ear = outputMessage.Ear,
					ExaminerName = string.IsNullOrEmpty(outputMessage.TesterName) ? null : new ShortText(outputMessage.TesterName),
					FacilityName = string.IsNullOrEmpty(outputMessage.FacilityName) ? null : new ShortText(outputMessage.FacilityName),
					ProbeSerialNumber = outputMessage.ProbeSerialNumber,
					CreationDate = outputMessage.DateTime,
					ProbeTone = outputMessage.ProbeTone,
					Timebase = new Millisecond(outputMessage.Timebase),
					YAxisMinimum = outputMessage.YAxisScale != null ? outputMessage.YAxisScale.MinimumValue : Enumeration<YAxisScaleReflex>.DefaultValue.MinimumValue,
					YAxisMaximum = outputMessage.YAxisScale != null ? outputMessage.YAxisScale.MaximumValue : Enumeration<YAxisScaleReflex>.DefaultValue.MaximumValue,
					CursorXValue = outputMessage.CursorXValue == null ? new Millisecond(0) : new Millisecond((int)outputMessage.CursorXValue),
					CursorY = line.CursorYValue,
					AdmittanceStatus = line.AdmittanceStatusStatus,
					StimulusEarStatus = line.StimulusEarStatus,
					OnDuration = line.OnDuration == null ? new Millisecond(0) : new Millisecond((int)line.OnDuration),
					Activator = line.ActivatorStimulus,
					Pressure = new Pressure(line.Pressure),
					IntensityUnit = line.IntensityUnit,
					NumberAveraged = line.NumberAveraged,

					//ArltMachine specific
					MeasurementType = LatencyMeasurementType.TympStar,
					PrestimulusTime = new Millisecond(0),
				};

				// A missing time becomes int.MinValue, the marker AddPoints checks so that it
				// skips results without a time.
				int on10 = line.OnTime10 == null ? int.MinValue : (int)line.OnTime10;
				int on90 = line.OnTime90 == null ? int.MinValue : (int)line.OnTime90;

				var latencyP1 = new LatencyResult(LatencyLabel.P1, on10, StimulusEvent.On, "10", null, new Millisecond(on10));
				var latencyP2 = new LatencyResult(LatencyLabel.P2, on90, StimulusEvent.On, "90", null, new Millisecond(on90));
				addingObject.Add(latencyP1);
				addingObject.Add(latencyP2);
				// Rise is computed only when both onset latencies are valid; otherwise it holds
				// int.MinValue with an empty label.
				bool hasRise = latencyP1.IsValid && latencyP2.IsValid;

				addingObject.Add(new CalculatedLatencyResult(
					LatencyLabel.Rise,
					hasRise ? latencyP2.Time - latencyP1.Time : int.MinValue,
					hasRise ? $"{LatencyLabel.P2.LinguaFranca}-{LatencyLabel.P1.LinguaFranca}" : string.Empty));

				int onDuration = line.OnDuration == null ? 0 : (int)line.OnDuration;
				int off90 = line.OffTime90 == null ? int.MinValue : (int)line.OffTime90;
				int off10 = line.OffTime10 == null ? int.MinValue : (int)line.OffTime10;

				// Offset times count from stimulus offset, so positive values have the on-duration
				// added for the plotted time. For example, off90 = 30 with onDuration = 200 gives
				// 230. Zero, negative and missing values pass through unchanged.
				var latencyP3 = new LatencyResult(LatencyLabel.P3, off90, StimulusEvent.Off, "90", null, new Millisecond(off90 > 0 ? off90 + onDuration : off90));
				var latencyP4 = new LatencyResult(LatencyLabel.P4, off10, StimulusEvent.Off, "10", null, new Millisecond(off10 > 0 ? off10 + onDuration : off10));
				addingObject.Add(latencyP3);
				addingObject.Add(latencyP4);
				// The same flag is reused here for the fall (P4 minus P3) check.
				hasRise = latencyP3.IsValid && latencyP4.IsValid;

				addingObject.Add(new CalculatedLatencyResult(
					LatencyLabel.Fall,
					hasRise ? latencyP4.Time - latencyP3.Time : int.MinValue,
					hasRise ? $"{LatencyLabel.P4.LinguaFranca}-{LatencyLabel.P3.LinguaFranca}" : string.Empty));

				foreach (ArltOutputMessage.TracePart trace in line.Traces)
				{
					addingObject.Add(new Trace(new Decibel(trace.Intensity), trace.Amplitude));
				}

				// The peak point takes the first trace's amplitude at X = 0, or null when the line
				// has no traces.
				addingObject.PeakPoint = addingObject.Traces.Any() ? new XyPair(0, addingObject.Traces.First().Amplitude) : null;

				inProcess.Add(addingObject);
			}
		}

		private static void AddPoints(ArltTympanometry arltTympanometry, IEnumerable<XyGraphical.XyGraphicalPair> points)
		{
			// Y values of 32767 are dropped. X is doubled and Y is divided by 1000, rounded to
			// four places, so (10, 1234) becomes (20, 1.234).
			arltTympanometry.Add(points.Where(xyPair => xyPair.Y != 32767)
				.Select(xyPair => new XyPair(xyPair.X * 2, Math.Round(xyPair.Y / 1000d, 4))).ToList());

			// Points whose X truncates to 0 are excluded, and the first remaining X becomes the
			// offset for placing the latency markers.
			var pairs = arltTympanometry.XyPairs.Where(p => (int)p.X != 0).ToList();
			var firstPair = pairs.FirstOrDefault();

			if (firstPair == null)
			{
				return;
			}
			int firstX = (int)firstPair.X;

			foreach (var arltResult in arltTympanometry.LatencyResults)
			{
				if (arltResult.Time != Int32.MinValue)
				{
					// Onset latencies sit at firstX + Time, and offset latencies at firstX +
					// OnDuration + Time. For example, firstX 40, OnDuration 200 and Time 30 give
					// 270 for an offset result.
					arltResult.XValue = Equals(arltResult.TimeFrom, StimulusEvent.On) ? new Millisecond(firstX + arltResult.Time) : new Millisecond(firstX + arltTympanometry.OnDuration.Value + arltResult.Time);
					arltResult.YValue = ImmittanceCalculator.GetYValueForTSClassic(pairs, arltResult.XValue.Value);
				}
			}
		}

		private void OnMessageReceived(XyGraphical xyGraphical)
		{
			List<XyGraphical.XyGraphicalPair> pairs = new List<XyGraphical.XyGraphicalPair>(xyGraphical.XyPairs);

			// FIRST LINE
			int numberOfPointsLine1 = xyGraphical.Line1NumberOfDataPointsField;

			if (numberOfPointsLine1 > 0)
			{
				// Take is deferred, but AddPoints materialises it with ToList, so the points are
				// read before RemoveRange shifts the list.
				AddPoints(inProcess.ElementAt(0), pairs.Take(numberOfPointsLine1));
				pairs.RemoveRange(0, numberOfPointsLine1);
			}

			// SECOND LINE
			int numberOfPointsLine2 = xyGraphical.Line2NumberOfDataPointsField;

			if (numberOfPointsLine2 > 0)
			{
				AddPoints(inProcess.ElementAt(1), pairs.Take(numberOfPointsLine2));
			}
		}

		private void OnMessageReceived(EndOfSummaryAndXyDataOutputMessage message)
		{
			MessageCompletion();
		}

		/// <summary>
		/// A fresh list is swapped in before LastBuilt is assigned, so subscribers receive the
		/// completed batch while later messages start a new one.
		/// </summary>
		private void MessageCompletion()
		{
			var arltMachinesBuilt = inProcess;
			inProcess = new List<ArltTympanometry>();
			LastBuilt = arltMachinesBuilt;
		}
	}
}
