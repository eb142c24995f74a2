/*
 * Turns tympanometer reflex output messages into reflex growth results. Each
 * ReflexThresholdOutputMessage line becomes a threshold record held in a pending list. XyGraphical
 * messages then attach scaled XY points to the first two pending records. A Summary record or an
 * EndOfSummaryAndXyDataOutputMessage completes the batch: the pending records are grouped by ear,
 * probe tone, stimulus ear and activator, and their XY data are split into separate growth
 * reflexes. The results are stored in LastBuilt, which raises BuildingCompleteEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic
{  
    public class ReflexGrowthBuilder : IBuilder<ReflexGrowthTympanometry>
    {
	/// <summary>
	/// Backing field for LastBuilt; it stays null until the first batch completes.
	/// </summary>
	private IEnumerable<ReflexGrowthTympanometry> lastbuilt;

	/// <summary>
	/// Event that is triggered when an object build is complete.
	/// </summary>
	public event Action<IEnumerable<ReflexGrowthTympanometry>> BuildingCompleteEvent;

	/// <summary>
	/// Assigning this property through its private setter is how each completed batch gets
	/// published.
	/// </summary>
	public IEnumerable<ReflexGrowthTympanometry> LastBuilt 
        { 
            get 
	    { 
	        return lastbuilt;
	    }
	    private set 
	    {
	        lastbuilt = value;
		// The event fires on every assignment, including when the result list is empty.
		if (BuildingCompleteEvent != null) 
		{
		    BuildingCompleteEvent(value);
		}
	    }
	}

	/// <summary>
	/// Returns true when the message was consumed. End-of-data and XY messages are only taken while
	/// records are pending; with an empty pending list they are refused like unknown messages.
	/// </summary>
	public bool Receive(IMessage message)
        {
	    if (message == null)
	    {
	        return false;
	    }
	    if (message is ReflexThresholdOutputMessage)
	    {
	        return OnMessageReceived(message as ReflexThresholdOutputMessage);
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
	    {
	        return false;
            }
	    return true;
        }

	/// <summary>
	/// Builds one threshold record per message line, combining header fields shared by all lines
	/// with the line's own settings and its intensity/amplitude traces.
	/// </summary>
	private bool OnMessageReceived(ReflexThresholdOutputMessage outputMessage)
	{
	    foreach (ReflexThresholdOutputMessage.LinePart line in outputMessage.Lines)
            {
                ReflexThresholdTympanometry reflexThresholdTympanometry = new ReflexThresholdTympanometry
                {
                    Ear = outputMessage.Ear,
                    ExaminerName = string.IsNullOrEmpty(outputMessage.TesterName) ? null : new ShortText(outputMessage.TesterName),
                    FacilityName = string.IsNullOrEmpty(outputMessage.FacilityName) ? null : new ShortText(outputMessage.FacilityName),
                    ProbeSerialNumber = outputMessage.ProbeSerialNumber,
                    CreationDate = outputMessage.DateTime,
                    AutoSequence = outputMessage.AutoSequence,
                    ProbeTone = outputMessage.ProbeTone,
                    Timebase = new Millisecond(outputMessage.Timebase),
                    YAxisMinimum = outputMessage.YAxisScale.MinimumValue,
                    YAxisMaximum = outputMessage.YAxisScale.MaximumValue,
                    CursorXValue = outputMessage.CursorXValue != null ? new Millisecond((int)outputMessage.CursorXValue) : null,
                    CursorY = line.CursorYValue,
                    AdmittanceStatus = line.AdmittanceStatusStatus,
                    StimulusEarStatus = line.StimulusEarStatus,
                    Timing = line.Timing,
                    OnDuration = line.OnDuration != null ? new Millisecond((int)line.OnDuration) : null,
                    OffDuration = line.OffDuration != null ? new Millisecond((int)line.OffDuration) : null,
                    ThresholdSeek = line.ThresholdSeek,
                    MinimumChange = line.MinimumChange,
                    StartHearingLevel = line.StartHearingLevel != null ? new Decibel((int)line.StartHearingLevel) : null,
                    StopHearingLevel = line.StopHearingLevel != null ? new Decibel((int)line.StopHearingLevel) : null,
                    Activator = line.ActivatorStimulus,
                    ClickRate = (double)line.ClickRate,
                    Pressure = new Pressure(line.Pressure),
                    IntensityUnit = line.IntensityUnit,
                    TraceMark = line.TraceMark,
                    TraceType = line.TraceType,
                    OriginatingDevice = TympanometerTypes.TympStar

                };
		// Each trace pairs a stimulus intensity in decibels with its measured amplitude, in the
		// order the message lists them.
		foreach (ReflexThresholdOutputMessage.TracePart tracePart in line.Traces)
		{
		    reflexThresholdTympanometry.Add(
		        new IxtadorTympanometry.Domain.Model.Trace(new Decibel(tracePart.Intensity), tracePart.Amplitude));
		}
		// Pending records keep the message's line order, and XyGraphical later addresses them by
		// position 0 and 1.
		inProcess.Add(reflexThresholdTympanometry);


            }

            // A Summary record completes the batch at once. Any other record type leaves the
            // records pending for XY data and an end message.
            if (outputMessage.RecordType == IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types.RecordType.Summary)
            {
                MessageCompletion();
            }

            return true;
	}

        /// <summary>
        /// Divides both coordinates by 1000, so a raw pair (1250, 32767) becomes (1.25, 32.767),
        /// which is the scale the end-of-reflex check in MessageCompletion compares against.
        /// </summary>
        static void AddPoints(ReflexThresholdTympanometry reflexThresholdTympanometry,
	    IEnumerable<XyGraphical.XyGraphicalPair> points)
	{
	    var scaledPoints = points.Select (
		xyPair => new XyPair(xyPair.X / 1000.0, xyPair.Y / 1000.0)).ToList();
	    reflexThresholdTympanometry.Add(scaledPoints);
	}

        /// <summary>
        /// The XY block holds the points of up to two lines back to back: the first count1 pairs
        /// belong to pending record 0 and the next count2 pairs to pending record 1.
        /// </summary>
        private void OnMessageReceived(XyGraphical xyGraphical)
        {
	    // Working on a new list lets RemoveRange trim it without changing the message's own
	    // collection.
	    var xyPairs = new List<XyGraphical.XyGraphicalPair>(xyGraphical.XyPairs);
	    int count1 = xyGraphical.Line1NumberOfDataPointsField;
            if (count1 > 0)
            {
                AddPoints(inProcess.ElementAt(0), xyPairs.Take(count1));
                xyPairs.RemoveRange(0, count1);
            }
	    int count2 = xyGraphical.Line2NumberOfDataPointsField;
            if (count2 > 0)
            {
                AddPoints(inProcess.ElementAt(1), xyPairs.Take(count2));
            }
        }

        private void OnMessageReceived(EndOfSummaryAndXyDataOutputMessage message)
        {
            MessageCompletion();
        }

        private void MessageCompletion()
        {
            // The pending list is cleared right away so the next message sequence starts empty.
            // The grouping below works on the list returned by Clone.
            List<ReflexThresholdTympanometry> done = inProcess.Clone();
            inProcess.Clear();
	    var resultsList = new List<ReflexGrowthTympanometry>();
	    foreach (ReflexThresholdTympanometry threshold in done)
	    {
	        // Only the first threshold for each combination of ear, probe tone, stimulus ear and
	        // activator produces a result. Because results with no reflexes are never added, a
	        // later threshold with the same key can still produce one.
	        if (!resultsList.Any (x => x.Ear.Equals(threshold.Ear) &&
	            x.ProbeTone.Equals(threshold.ProbeTone) &&
		    x.StimulusEarStatus.Equals(threshold.StimulusEarStatus) &&
		    x.Activator.Equals(threshold.Activator)))
		{
		    ReflexGrowthTympanometry resultReflexThreshold = new ReflexGrowthTympanometry
		    {
		        Ear = threshold.Ear,
			ExaminerName = threshold.ExaminerName,
                        FacilityName = threshold.FacilityName,
                        ProbeSerialNumber = threshold.ProbeSerialNumber,
                        CreationDate = threshold.CreationDate,
                        AutoSequence = threshold.AutoSequence,
                        ProbeTone = threshold.ProbeTone,
                        Timebase = threshold.Timebase,
                        YAxisMinimum = threshold.YAxisMinimum,
                        YAxisMaximum = threshold.YAxisMaximum,
                        AdmittanceStatus = threshold.AdmittanceStatus,
                        StimulusEarStatus = threshold.StimulusEarStatus,
                        OnDuration = threshold.OnDuration,
                        OffDuration = threshold.OffDuration,
                        Activator = threshold.Activator,
                        ClickRate = threshold.ClickRate,
                        Pressure = threshold.Pressure,
                        IntensityUnit = threshold.IntensityUnit,
                        ThresholdSeek = threshold.ThresholdSeek,
                        TraceMark = threshold.TraceMark,
                        TraceType = threshold.TraceType
			};
		    // Collects the data pairs of the reflex currently being read, up to the next end
		    // marker.
		    List<XyPair> xyPairs = new List<XyPair>();
		    int traceIndex = 0;
		    // -32767 marks that no baseline has been taken yet for the current reflex.
		    double firstVolumeValue = -32767.0;
		    foreach (XyPair xyPair in threshold.XyPairs)
		    {
		        // differentiates 'end of reflex' pairs from data pairs. Reflex spec data values are always less than 32.767 mmho
		        if (Math.Abs(xyPair.X - 32.767) > 0.01)
			{
			    // The first data pair after a reset sets the baseline. Every pair is then made
			    // relative to it, so X values 1.20, 1.25 and 1.31 become 0, 0.05 and 0.11.
			    if (Math.Abs(firstVolumeValue - -32767.0) < 1.0)
			    {
			        // get initial baseline (on or off)
				firstVolumeValue = xyPair.X;
			    }
                            xyPair.X = xyPair.X - firstVolumeValue;
			    xyPairs.Add(xyPair);
			}
			else
			{
			    // An end marker (X within 0.01 of 32.767) closes the current reflex as a Growth
			    // record carrying the threshold's settings and the pairs gathered so far. Pairs
			    // after the last marker never form a reflex.
			    ReflexThresholdTympanometry newReflexThreshold = new ReflexThresholdTympanometry
			    {
			        Ear = threshold.Ear,
				ExaminerName = threshold.ExaminerName,
				FacilityName = threshold.FacilityName,
				ProbeSerialNumber = threshold.ProbeSerialNumber,
				CreationDate = threshold.CreationDate,
				AutoSequence = threshold.AutoSequence,
				ProbeTone = threshold.ProbeTone,
				Timebase = threshold.Timebase,
				YAxisMinimum = threshold.YAxisMinimum,
				YAxisMaximum = threshold.YAxisMaximum,
				CursorXValue = threshold.CursorXValue,
				CursorY = threshold.CursorY,
				AdmittanceStatus = threshold.AdmittanceStatus,
				StimulusEarStatus = threshold.StimulusEarStatus,
				Timing = threshold.Timing,
				OnDuration = threshold.OnDuration,
				OffDuration = threshold.OffDuration,
				ThresholdSeek = threshold.ThresholdSeek,
				MinimumChange = threshold.MinimumChange,
				StartHearingLevel = threshold.StartHearingLevel,
				StopHearingLevel = threshold.StopHearingLevel,
				Activator = threshold.Activator,
				ClickRate = threshold.ClickRate,
				Pressure = threshold.Pressure,
				IntensityUnit = threshold.IntensityUnit,
				ReflexType = ReflexTypes.Growth
                            };
			    // Clears any XY pairs and traces on the new record so it holds only this reflex's
			    // data.
			    newReflexThreshold.ClearXyPairs();
			    newReflexThreshold.ClearTraces();
			    newReflexThreshold.Add(xyPairs);
                            List<IxtadorTympanometry.Domain.Model.Trace> traces = threshold.Traces.ToList();
                            // The n-th reflex takes the threshold's n-th trace. The index only
                            // advances when a trace exists, so reflexes beyond the trace count get
                            // no trace.
                            if (traces.Count > traceIndex)
			    {
                                // ok if it gets added > 1 time
			        newReflexThreshold.Add(traces[traceIndex]);
				// When the trace position equals the threshold's TraceMark, the mark moves onto
				// this reflex as index 0. Marked is true only for the Asterisk and AsteriskTs
				// trace types.
				if (traceIndex == threshold.TraceMark)
				{
				    newReflexThreshold.TraceMark = 0;
				    newReflexThreshold.TraceType = threshold.TraceType;
				    // note, I know "Marked" seems redundant, but setting TraceMark might get us out of sync with TraceType
				    newReflexThreshold.Marked = threshold.TraceType != null && threshold.TraceType.EqualsOneOf(TraceType.Asterisk, TraceType.AsteriskTs);
				}
				++traceIndex;
			    }
			    // The baseline and the pair buffer are reset after adding, so the next reflex
			    // measures from its own first point.
			    resultReflexThreshold.AddReflex(newReflexThreshold);
			    // reset first volume value for the next reflex detection
			    firstVolumeValue = -32767.0;
			    xyPairs.Clear();
                        }
		    }
		    // only add if there is data
		    if (resultReflexThreshold.Reflexes.Any())
		    {
		        // Results are collected in the order their first threshold appeared in the pending
		        // list.
		        resultsList.Add(resultReflexThreshold);
		    }
		}
	    }
            // Publishes the batch and raises BuildingCompleteEvent, even when no group produced a
            // reflex.
            LastBuilt = resultsList;
        }
	/// <summary>
	/// Holds the threshold records of the current message sequence until completion clears them;
	/// shared by all three message handlers.
	/// </summary>
	private readonly List<ReflexThresholdTympanometry> inProcess = new List<ReflexThresholdTympanometry>();
    }
}
