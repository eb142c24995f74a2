/*
 * Assembles ETF intact tympanometry records from a stream of device messages. Each EtfOuputMessage
 * builds a record with its diagnostic lines and queues it in inProcess. Later XyGraphical messages
 * fill the lines of the first queued record with sweep points. An
 * EndOfSummaryAndXyDataOutputMessage then hands the whole queue to LastBuilt, which raises
 * BuildingCompleteEvent, and starts an empty queue. Graph and end messages are accepted only while
 * a record is queued, so they must arrive after an ETF message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic
{
    public class EtfTympanometryBuilder : IBuilder<EtfIntactTympanometry>
    {
        #region Member Variables
        /// <summary>
        /// Holds the list most recently delivered; it is replaced on each completion.
        /// </summary>
        private IEnumerable<EtfIntactTympanometry> lastbuilt;

        /// <summary>
        /// Records still waiting for graph data or the end message. On completion this list is
        /// swapped for a new one rather than cleared, so the delivered list keeps its contents.
        /// </summary>
        private List<EtfIntactTympanometry> inProcess = new List<EtfIntactTympanometry>();

        #endregion Member Variables

        #region Events

        public event Action<IEnumerable<EtfIntactTympanometry>> BuildingCompleteEvent;

        #endregion Events

        #region Properties

        public IEnumerable<EtfIntactTympanometry> LastBuilt
        {
            get => lastbuilt;
            // Stores the list before raising the event, so subscribers that read LastBuilt see the
            // same list they are passed.
            private set
            {
                lastbuilt = value;

                if (BuildingCompleteEvent != null)
                {
                    BuildingCompleteEvent(value);
                }
            }
        }

        #endregion Properties

        #region Public member functions

        /// <summary>
        /// Returns true when the message was consumed. Null, unrelated types, and graph or end
        /// messages arriving while nothing is queued return false.
        /// </summary>
        public bool Receive(IMessage message)
        {
            if (message == null) { return false; }

            if (message is EtfOuputMessage)
            {
                OnMessageReceived(message as EtfOuputMessage);
                return true;
            }
            
            if (message is EndOfSummaryAndXyDataOutputMessage && inProcess.Count > 0)
            {
                OnMessageReceived(message as EndOfSummaryAndXyDataOutputMessage);
                return true;
            }

            if (message is XyGraphical && inProcess.Count > 0)
            {
                OnMessageReceived(message as XyGraphical);
                return true;
            }

            return false;
        }

        #endregion Public member functions

        #region Event handling

        private void OnMessageReceived(EtfOuputMessage outputMessage)
        {
            var newEtfIntactTympanometry = new EtfIntactTympanometry(outputMessage.BaselineStatus)
            {
                Ear = outputMessage.Ear,
                ExaminerName = string.IsNullOrEmpty(outputMessage.TesterName) ? null : new IxtadorCore.Domain.ModelProperties.ShortText(outputMessage.TesterName),
                FacilityName = string.IsNullOrEmpty(outputMessage.FacilityName) ? null : new IxtadorCore.Domain.ModelProperties.ShortText(outputMessage.FacilityName),
                ProbeSerialNumber = outputMessage.ProbeSerialNumber,
                CreationDate = outputMessage.DateTime,
                BaselineStatus = outputMessage.BaselineStatus,
                CursorXValue = outputMessage.CursorXValue == null ? null : new Pressure((int)outputMessage.CursorXValue),
                EarCanalVolumeOrC1 = outputMessage.EarCanalVolumeOrC1,
                GradientStatus = outputMessage.GradientStatus,
                ProbeTone = outputMessage.ProbeTone,
                StartPressure = new Pressure(outputMessage.StartPressure),
                YAxisMinimum = outputMessage.YAxisScale.MinimumValue,
                YAxisMaximum = outputMessage.YAxisScale.MaximumValue,
                OrigYScaleRange = new ScaleRange(outputMessage.YAxisScale.MinimumValue, outputMessage.YAxisScale.MaximumValue),
                OriginatingDevice = TympanometerTypes.TympStar
            };

            // Computed after the initializer so it reads the probe tone and baseline status the
            // record has just been given.
            newEtfIntactTympanometry.EarCanalVolumeOrC1Label = Tympanometry.GetEarCanalVolumeOrC1Label(TympanometerTypes.TympStar, newEtfIntactTympanometry.ProbeTone, newEtfIntactTympanometry.BaselineStatus, newEtfIntactTympanometry.AdmittanceStatus);

            // Sweep direction and admittance status come from the first message line only and are
            // copied onto every diagnostic line. With no lines, both stay null and the record gets
            // no diagnostic lines.
            var firstOrDefault = outputMessage.Lines.FirstOrDefault();

            SweepDirection sweepDir = null;
            AdmittanceStatus admittanceStatus = null;
            if (firstOrDefault != null)
            {
                sweepDir = firstOrDefault.SweepDirection;
                admittanceStatus = firstOrDefault.AdmittanceStatusStatus;
            }

            foreach (var diagnosticLine in outputMessage.Lines.Select(messageLine => new DiagnosticLine
            {
                AdmittanceStatus = admittanceStatus,
                CursorY = messageLine.CursorYValue,
                PeakCompliance = messageLine.PeakCompliance,
                PeakPressure = messageLine.PeakPressure == null ? null : new Pressure((int)messageLine.PeakPressure),
                PressureRange = messageLine.PressureRange,
                PressureRate = messageLine.PressureRate,
                SweepDirection = sweepDir
            }))
            {
                newEtfIntactTympanometry.Add(diagnosticLine);
            }

            inProcess.Add(newEtfIntactTympanometry);
        }


        private void OnMessageReceived(XyGraphical xyGraphical)
        {
            // Points always go to the first queued record, even when several ETF messages are
            // waiting.
            var newEtfIntactTympanometry = inProcess.ElementAt(0);

            // With baseline on, the ear canal volume is subtracted from every compliance value.
            // For example, a volume of 1.2 and a raw Y of 1750 give 1.75 - 1.2 = 0.55.
            var complianceValueAdjustment = newEtfIntactTympanometry.BaselineStatus == OnOff.On ? newEtfIntactTympanometry.EarCanalVolumeOrC1 : 0;

            // A copy, so that RemoveRange below leaves the message's own pair list untouched.
            var pointsToProcess = new List<XyGraphical.XyGraphicalPair>(xyGraphical.XyPairs);

            // first trace
            var pointsForTrace = xyGraphical.Line1NumberOfDataPointsField;
            if (pointsForTrace > 0)
            {
                AddPoints(newEtfIntactTympanometry.Lines.ElementAt(0),
                    complianceValueAdjustment,
                    pointsToProcess.Take(pointsForTrace));

                // Eliminate the points that were added from the sweep list
                pointsToProcess.RemoveRange(0, pointsForTrace);
            }

            // second trace
            pointsForTrace = xyGraphical.Line2NumberOfDataPointsField;
            if (pointsForTrace > 0)
            {
                AddPoints(newEtfIntactTympanometry.Lines.ElementAt(1),
                    complianceValueAdjustment,
                    pointsToProcess.Take(pointsForTrace));

                // Eliminate the points that were added from the sweep list
                pointsToProcess.RemoveRange(0, pointsForTrace);
            }

            // third trace
            pointsForTrace = xyGraphical.Line3NumberOfDataPointsField;
            // No removal is needed here because no later trace reads the list.
            if (pointsForTrace > 0)
            {
                AddPoints(newEtfIntactTympanometry.Lines.ElementAt(2),
                    complianceValueAdjustment,
                    pointsToProcess.Take(pointsForTrace));
            }
        }


        private void OnMessageReceived(EndOfSummaryAndXyDataOutputMessage message)
        {
            // Completes every queued record at once, however many ETF messages were received.
            MessageCompletion();
        }


        private void MessageCompletion()
        {
            // Swapping in a fresh list keeps later messages from altering the list delivered to
            // subscribers.
            var builtList = inProcess;
            inProcess = new List<EtfIntactTympanometry>();
            LastBuilt = builtList;
        }


        #endregion Event handling

        #region Helper functions

        private static void AddPoints(DiagnosticLine diagnosticLine, double complianceValueAdjustment, IEnumerable<XyGraphical.XyGraphicalPair> points)
        {
            // Points whose Y equals 32767 are skipped. Every other Y is divided by 1000, reduced
            // by the adjustment, and rounded to 4 decimals. X is kept as it is.
            diagnosticLine.Add(points.Where(xyPair => xyPair.Y != 32767)
                .Select(xyPair => new XyPair(xyPair.X, Math.Round(xyPair.Y / 1000.0 - complianceValueAdjustment, 4)))
                .ToList());
        }

        #endregion Helper functions
    }
}
