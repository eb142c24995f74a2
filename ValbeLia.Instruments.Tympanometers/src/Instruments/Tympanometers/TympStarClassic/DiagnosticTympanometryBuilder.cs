/*
 * Builds DiagnosticTympanometry records from a stream of TympStar messages and publishes each
 * finished batch. A TympDiagnosticOutputMessage creates a record and appends it to the inProcess
 * list. XyGraphical messages then fill in the curve points of the first pending record. The batch
 * closes on an EndOfSummaryAndXyDataOutputMessage, or on a diagnostic message whose RecordType is
 * Summary. Closing swaps inProcess for an empty list and stores the old list in LastBuilt, which
 * raises BuildingCompleteEvent; it then tries to write each record as XML and logs any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;
using NLog;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic
{
    public class DiagnosticTympanometryBuilder : IBuilder<DiagnosticTympanometry>
    {
        public event Action<IEnumerable<DiagnosticTympanometry>> BuildingCompleteEvent;

        private IEnumerable<DiagnosticTympanometry> lastbuilt;

        /// <summary>
        /// Only MessageCompletion sets this. The setter raises BuildingCompleteEvent synchronously
        /// on the calling thread with the same collection, and with no subscribers it just stores
        /// the value.
        /// </summary>
        public IEnumerable<DiagnosticTympanometry> LastBuilt
        {
            get
            {
                return this.lastbuilt;
            }
            private set
            {
                this.lastbuilt = value;
                if (this.BuildingCompleteEvent != null)
                {
                    this.BuildingCompleteEvent(value);
                }
            }
        }

        /// <summary>
        /// Returns true when the message was consumed and false for null or unrelated messages. The
        /// inProcess checks mean that XY or end messages arriving with no pending record are
        /// reported as not handled rather than failing.
        /// </summary>
        public bool Receive(IMessage message)
        {
            if (message == null)
            {
                return false;
            }

            if (message is TympDiagnosticOutputMessage)
            {
                OnMessageReceived(message as TympDiagnosticOutputMessage);
            }
            else if (message is EndOfSummaryAndXyDataOutputMessage && this.inProcess.Count > 0)
            {
                OnMessageReceived(message as EndOfSummaryAndXyDataOutputMessage);
            }
            else if (message is XyGraphical && this.inProcess.Count > 0)
            {
                OnMessageReceived(message as XyGraphical);
            }
            else
            {
                return false;
            }

            return true;
        }

        private void OnMessageReceived(TympDiagnosticOutputMessage outputMessage)
        {
            var diagnosticTymp = new DiagnosticTympanometry
            {
                Ear = outputMessage.Ear,
                ExaminerName = string.IsNullOrEmpty(outputMessage.TesterName) ? null : new ShortText(outputMessage.TesterName),
                FacilityName = string.IsNullOrEmpty(outputMessage.FacilityName) ? null : new ShortText(outputMessage.FacilityName),
                ProbeSerialNumber = outputMessage.ProbeSerialNumber,
                CreationDate = outputMessage.DateTime,
                AutoSequence = outputMessage.AutoSequence,
                BaselineStatus = outputMessage.BaselineStatus,
                OrigBaselineStatus = outputMessage.BaselineStatus,
                CursorXValue = outputMessage.CursorXValue.HasValue ? new Pressure(outputMessage.CursorXValue.Value) : null,
                EarCanalVolumeOrC1 = outputMessage.EarCanalVolumeOrC1,
                GradientStatus = outputMessage.GradientStatus,
                ProbeTone = outputMessage.ProbeTone,
                StartPressure = new Pressure(outputMessage.StartPressure),
                YAxisMinimum = outputMessage.YAxisScale.MinimumValue,
                YAxisMaximum = outputMessage.YAxisScale.MaximumValue,
                OrigYScaleRange = new ScaleRange(outputMessage.YAxisScale.MinimumValue, outputMessage.YAxisScale.MaximumValue),
                OriginatingDevice = TympanometerTypes.TympStar
            };

            // The label is set after the initializer because it reads ProbeTone and BaselineStatus
            // from the new record. AdmittanceStatus is whatever the record holds here, since the
            // initializer does not set it.
            diagnosticTymp.EarCanalVolumeOrC1Label = Tympanometry.GetEarCanalVolumeOrC1Label(TympanometerTypes.TympStar, diagnosticTymp.ProbeTone, diagnosticTymp.BaselineStatus, diagnosticTymp.AdmittanceStatus);

            var gradientStatus = diagnosticTymp.GradientStatus;
            // One DiagnosticLine is made per message line, in message order, and that order
            // matters because XyGraphical later addresses lines by position 0, 1 and 2. A null
            // Gradient stays null instead of becoming 0.
            foreach (var diagnosticLine in from messageLine in outputMessage.Lines
                                           select new DiagnosticLine
                                           {
                                               AdmittanceStatus = messageLine.AdmittanceStatusStatus,
                                               CursorY = messageLine.CursorYValue,
                                               Gradient = messageLine.Gradient != null? Convert.ToDouble(messageLine.Gradient): default(double?),
                                               PeakCompliance = messageLine.PeakCompliance,
                                               PeakPressure = messageLine.PeakPressure.HasValue ? new Pressure(messageLine.PeakPressure.Value) : null,
                                               PressureRange = messageLine.PressureRange,
                                               PressureRate = messageLine.PressureRate,
                                               SweepDirection = messageLine.SweepDirection
                                           })
            {
                diagnosticTymp.Add(diagnosticLine);
            }

            // The raw gradient is copied into the field that matches the record's GradientStatus:
            // VolumeGradient for RatioMl and PressureGradient for TympWithDaPa. For any other
            // status, or for a line without a gradient, neither field is set.
            foreach (var dl in diagnosticTymp.Lines)
            {
                if (Equals(gradientStatus, GradientStatus.RatioMl))
                {
                    if (dl.Gradient.HasValue)
                    {
                        dl.VolumeGradient = Convert.ToDouble(dl.Gradient);
                    }
                }

                if (Equals(gradientStatus, GradientStatus.TympWithDaPa))
                {
                    if (dl.Gradient.HasValue)
                    {
                        dl.PressureGradient = Convert.ToDouble(dl.Gradient);
                    }
                }
            }

            this.inProcess.Add(diagnosticTymp);
            // A Summary record ends the batch at once. Any XY or end message that follows finds
            // inProcess empty and is refused by Receive.
            if (outputMessage.RecordType == IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types.RecordType.Summary)
            {
                MessageCompletion();
            }
        }

        /// <summary>
        /// Drops pairs whose Y is 32767, divides Y by 1000, subtracts the adjustment and rounds to
        /// four places; X is kept as is. For example, Y = 1250 with an adjustment of 0.5 gives
        /// 0.75.
        /// </summary>
        private static void AddPoints(DiagnosticLine diagnosticLine, double complianceValueAdjustment, IEnumerable<XyGraphical.XyGraphicalPair> points)
        {
            diagnosticLine.Add((from xyPair in points
                                where xyPair.Y != 32767
                                select new XyPair(xyPair.X, Math.Round((xyPair.Y / 1000d) - complianceValueAdjustment, 4))).ToList());
        }

        private void OnMessageReceived(XyGraphical xyGraphical)
        {
            // Points always go to the first pending record, even if several diagnostic messages
            // arrived before completion. If that record has no lines, the message is ignored.
            var diagnosticTymp = this.inProcess.ElementAt(0);
            if (!diagnosticTymp.Lines.Any())
            {
                return;
            }

            // With baseline on, the record's EarCanalVolumeOrC1 value is subtracted from every
            // point; otherwise the adjustment is 0.
            var complianceValueAdjustment = diagnosticTymp.BaselineStatus == OnOff.On ? diagnosticTymp.EarCanalVolumeOrC1 : 0;

            // A copy is taken so the prefix belonging to each line can be removed without changing
            // the message's own collection.
            var xyPairs = new List<XyGraphical.XyGraphicalPair>(xyGraphical.XyPairs);

            var npoints = xyGraphical.Line1NumberOfDataPointsField;
            if (npoints > 0)
            {
                AddPoints(diagnosticTymp.Lines.ElementAt(0), complianceValueAdjustment, xyPairs.Take(npoints));
                xyPairs.RemoveRange(0, npoints);
            }

            npoints = xyGraphical.Line2NumberOfDataPointsField;
            if (npoints > 0)
            {
                AddPoints(diagnosticTymp.Lines.ElementAt(1), complianceValueAdjustment, xyPairs.Take(npoints));
                xyPairs.RemoveRange(0, npoints);
            }

            npoints = xyGraphical.Line3NumberOfDataPointsField;
            if (npoints > 0)
            {
                AddPoints(diagnosticTymp.Lines.ElementAt(2), complianceValueAdjustment, xyPairs.Take(npoints));
            }
        }

        private void OnMessageReceived(EndOfSummaryAndXyDataOutputMessage message)
        {
            this.MessageCompletion();
        }

        private void MessageCompletion()
        {
            // inProcess is replaced before LastBuilt is set, so event handlers get a list this
            // builder no longer adds to. Any message handled during the event starts a new batch.
            var lastBuilt = this.inProcess;
            this.inProcess = new List<DiagnosticTympanometry>();

            this.LastBuilt = lastBuilt;

            // The XML copies are written after the event has fired. Any exception here is logged
            // and not rethrown, so it never reaches the caller of Receive.
            try
            {
                var path = @"C:\ProgramData\ValbeLia\IXTADOR Suite\Logs";
                foreach( var dt in lastBuilt)
                {
                    var now = DateTime.Now;
                    var filename = string.Format("DiagnosticTympanometryReceived_{0:yyyyMMdd}_{1:HHmmss}.xml", now, now);
                    var filepath = System.IO.Path.Combine(path, filename);
                    using (var writer = new System.IO.FileStream(filepath, System.IO.FileMode.Open))
                    {
                        var serializer = new XmlSerializer(typeof(DiagnosticTympanometry));
                        serializer.Serialize(writer, dt);
                        writer.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.Error(ex);
            }
        }

        /// <summary>
        /// Holds records started but not yet published; Receive uses its count to decide whether XY
        /// and end messages are accepted.
        /// </summary>
        private List<DiagnosticTympanometry> inProcess = new List<DiagnosticTympanometry>();
        NLog.Logger logger = LogManager.GetCurrentClassLogger();

    }
}
