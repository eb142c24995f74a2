/*
 * Turns TympStar screening output into ScreeningTympanometry records and publishes them in
 * batches. A screening message builds a record with its header values, its diagnostic lines and
 * two reflex entries, then appends it to the in-process list. A summary record is published at
 * once. Otherwise the record waits for XY graph messages, which add points to its lines, and for
 * the end-of-data marker, which publishes the batch. Publishing assigns LastBuilt, which raises
 * BuildingCompleteEvent, and swaps in a fresh list.
 */
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using IxtadorOutputMessage = ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic
{
    public class ScreeningTympanometryBuilder : IBuilder<ScreeningTympanometry>
    {
        /// <summary>
        /// Not readonly because MessageCompletion replaces the list rather than clearing it.
        /// </summary>
        private List<ScreeningTympanometry> inProcess = new List<ScreeningTympanometry>();
        private IEnumerable<ScreeningTympanometry> lastbuilt;

        public event Action<IEnumerable<ScreeningTympanometry>> BuildingCompleteEvent;

        public IEnumerable<ScreeningTympanometry> LastBuilt
        {
            get
            {
                return lastbuilt;
            }
            private set
            {
                // Subscribers are called synchronously, on the thread that completed the batch,
                // after the new value is stored.
                lastbuilt = value;
                if (BuildingCompleteEvent != null)
                {
                    BuildingCompleteEvent(value);
                }
            }
        }

        /// <summary>
        /// Screening messages are accepted whenever they arrive. Graph and end messages count as
        /// handled only while a record is waiting, and anything else, including null, returns
        /// false.
        /// </summary>
        public bool Receive(IMessage message)
        {
            if (message == null)
            {
                return false;
            }
            if (message is IxtadorOutputMessage.ScreeningTympOutputMessage)
            {
                OnMessageReceived(message as IxtadorOutputMessage.ScreeningTympOutputMessage);
            }
            else if (message is IxtadorOutputMessage.EndOfSummaryAndXyDataOutputMessage && inProcess.Count > 0)
            {
                OnMessageReceived(message as IxtadorOutputMessage.EndOfSummaryAndXyDataOutputMessage);
            }
            else if (message is IxtadorOutputMessage.XyGraphical && inProcess.Count > 0)
            {
                OnMessageReceived(message as IxtadorOutputMessage.XyGraphical);
            }
            else
            {
                return false;
            }
            return true;
        }

        private void OnMessageReceived(IxtadorOutputMessage.ScreeningTympOutputMessage outputMessage)
        {
            // Empty or null tester and facility names become null instead of ShortText. Baseline
            // status and the Y scale are each stored twice, once in the Orig properties and once
            // in the working properties. A missing cursor X leaves CursorXValue null.
            var screeningTympanometry = new ScreeningTympanometry
            {
                Ear = outputMessage.Ear,
                ExaminerName =
                    String.IsNullOrEmpty(outputMessage.TesterName)
                        ? null
                        : new ShortText(outputMessage.TesterName),
                FacilityName =
                    String.IsNullOrEmpty(outputMessage.FacilityName) ? null : new ShortText(outputMessage.FacilityName),
                ProbeSerialNumber = outputMessage.ProbeSerialNumber,
                CreationDate = outputMessage.DateTime,
                BaselineStatus = outputMessage.BaselineStatus,
                OrigBaselineStatus = outputMessage.BaselineStatus,
                CursorXValue = outputMessage.CursorXValue == null ? (Pressure)null : new Pressure(outputMessage.CursorXValue.Value),
                EarCanalVolumeOrC1 = outputMessage.EarCanalVolumeOrC1,
                GradientStatus = outputMessage.GradientStatus,
                ProbeTone = outputMessage.ProbeTone,
                StartPressure = new Pressure(outputMessage.StartPressure),
                YAxisMinimum = outputMessage.YAxisScale.MinimumValue,
                YAxisMaximum = outputMessage.YAxisScale.MaximumValue,
                OrigYScaleRange = new ScaleRange(outputMessage.YAxisScale.MinimumValue, outputMessage.YAxisScale.MaximumValue),
                StimulusEarStatus = outputMessage.StimulusEarStatus,
                OriginatingDevice = TympanometerTypes.TympStar
            };

            // Each message line becomes a DiagnosticLine in message order, which is the order that
            // later XY graph data addresses by index 0, 1 and 2.
            foreach (var line in
                outputMessage.Lines.Select(
                    messageLine =>
                        new DiagnosticLine
                        {
                            AdmittanceStatus = messageLine.AdmittanceStatusStatus,
                            CursorY = messageLine.CursorYValue,
                            Gradient = messageLine.Gradient == null ? (double?)null : messageLine.Gradient.GetValueOrDefault(),
                            PeakCompliance = messageLine.PeakCompliance,
                            PeakPressure = messageLine.PeakPressure == null ? (Pressure)null : new Pressure(messageLine.PeakPressure.GetValueOrDefault()),
                            PressureRange = messageLine.PressureRange,
                            PressureRate = messageLine.PressureRate,
                            SweepDirection = messageLine.SweepDirection
                        }))
            {
                screeningTympanometry.Add(line);
            }

            // The single Gradient value is copied into VolumeGradient for RatioMl and into
            // PressureGradient for TympWithDaPa, with null becoming 0. Under any other status
            // neither is set.
            var gradientStatus = outputMessage.GradientStatus;
            foreach (var line in screeningTympanometry.Lines)
            {
                if (Equals(gradientStatus, GradientStatus.RatioMl))
                {
                    line.VolumeGradient = line.Gradient == null ? 0 : Convert.ToDouble(line.Gradient);
                }
                if (Equals(gradientStatus, GradientStatus.TympWithDaPa))
                {
                    line.PressureGradient = line.Gradient == null ? 0 : Convert.ToDouble(line.Gradient);
                }
            }

            // Both reflex slots are added whatever their values, each tagged with the message's
            // stimulus ear status.
            screeningTympanometry.Add(new ScreenerReflexData
            {
                StimulusEarStatus = outputMessage.StimulusEarStatus,
                ReflexFrequency = outputMessage.Reflex1Stimulus,
                ReflexResult = outputMessage.Reflex1Result
            });

            screeningTympanometry.Add(new ScreenerReflexData
            {
                StimulusEarStatus = outputMessage.StimulusEarStatus,
                ReflexFrequency = outputMessage.Reflex2Stimulus,
                ReflexResult = outputMessage.Reflex2Result
            });

            inProcess.Add(screeningTympanometry);

            // A summary record is published immediately rather than waiting for an end marker.
            if (outputMessage.RecordType == RecordType.Summary)
            {
                MessageCompletion();
            }
        }

        /// <summary>
        /// Pairs whose raw Y equals 32767 are skipped. X stays unscaled, while Y is divided by
        /// 1000, reduced by the adjustment and rounded to four places: Y 1850 with an adjustment of
        /// 0.5 gives 1.35. The ToList runs before the caller trims its list.
        /// </summary>
        private static void AddPoints(DiagnosticLine diagnosticLine,
            double complianceValueAdjustment,
            IEnumerable<IxtadorOutputMessage.XyGraphical.XyGraphicalPair> points)
        {
            diagnosticLine.Add(
                points.Where(xyPair => xyPair.Y != 32767).Select(
                    xyPair =>
                        new XyPair((double)xyPair.X, Math.Round(xyPair.Y / 1000d - complianceValueAdjustment, 4))).ToList());
        }

        private void OnMessageReceived(IxtadorOutputMessage.XyGraphical xyGraphical)
        {

            // Only the first waiting record receives points, even if several are in process.
            var currentTympanometry = inProcess.ElementAt(0);
            // With the baseline on, the ear canal volume is subtracted from every Y value;
            // otherwise nothing is subtracted.
            var baselineCompValue = currentTympanometry.BaselineStatus == OnOff.On ? currentTympanometry.EarCanalVolumeOrC1 : 0f;
            var remainingPoints = new List<IxtadorOutputMessage.XyGraphical.XyGraphicalPair>(xyGraphical.XyPairs);

            int length = xyGraphical.Line1NumberOfDataPointsField;
            if (length > 0)
            {
                AddPoints(currentTympanometry.Lines.ElementAt(0),
                    baselineCompValue,
                    remainingPoints.Take(length));
                remainingPoints.RemoveRange(0, length);
            }
            length = xyGraphical.Line2NumberOfDataPointsField;
            if (length > 0)
            {
                AddPoints(currentTympanometry.Lines.ElementAt(1),
                    baselineCompValue,
                    remainingPoints.Take(length));
                remainingPoints.RemoveRange(0, length);
            }
            length = xyGraphical.Line3NumberOfDataPointsField;
            if (length > 0)
            {
                AddPoints(currentTympanometry.Lines.ElementAt(2),
                    baselineCompValue,
                    remainingPoints.Take(length));
            }
        }

        private void OnMessageReceived(IxtadorOutputMessage.EndOfSummaryAndXyDataOutputMessage message)
        {
            MessageCompletion();
        }

        private void MessageCompletion()
        {
            // Handing off the existing list and creating a new one keeps the published batch from
            // changing when later messages arrive.
            var lastbuild = inProcess;
            inProcess = new List<ScreeningTympanometry>();
            LastBuilt = lastbuild;
        }
    }
}
