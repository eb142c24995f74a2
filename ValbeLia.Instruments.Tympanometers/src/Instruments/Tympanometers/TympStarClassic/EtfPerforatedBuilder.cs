/*
 * Builds EtfPerforatedTympanometry records from TympStar messages and publishes each finished
 * batch. An EtfPerforatedOuputMessage creates a record and appends it to the pending list, and
 * XyGraphical messages add points to the first pending record. An
 * EndOfSummaryAndXyDataOutputMessage swaps the list out and stores it in LastBuilt, which raises
 * BuildingCompleteEvent. XY and end messages are refused while nothing is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic
{
    public class EtfPerforatedBuilder : IBuilder<EtfPerforatedTympanometry>
    {
        public event Action<IEnumerable<EtfPerforatedTympanometry>> BuildingCompleteEvent;

        private IEnumerable<EtfPerforatedTympanometry> lastbuilt;

        public IEnumerable<EtfPerforatedTympanometry> LastBuilt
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
        /// Returns true only for messages it consumed. Null, unrelated types, and XY or end
        /// messages with no pending record all give false, so the caller can offer them elsewhere.
        /// </summary>
        public bool Receive(IMessage message)
        {
            if (message == null)
            {
                return false;
            }

            if (message is EtfPerforatedOuputMessage)
            {
                OnMessageReceived(message as EtfPerforatedOuputMessage);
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

        private void OnMessageReceived(EtfPerforatedOuputMessage outputMessage)
        {
            // The message carries only a flag for the y-axis. A value of 0 selects -600 to 0, and
            // any other value selects 0 to 400; these fixed ranges supply YAxisMinimum and
            // YAxisMaximum.
            var yAxisScaleRange = outputMessage.YAxisScale == 0
                                       ? new ScaleRange(-600, 0)
                                       : new ScaleRange(0, 400);
            // Each optional measurement is wrapped in its unit type only when present, so an
            // absent value stays null rather than becoming zero. Cursor X is wrapped as
            // milliseconds and cursor Y as a pressure.
            var etfPerforatedTymp = new EtfPerforatedTympanometry
            {
                Ear = outputMessage.Ear,
                ExaminerName = string.IsNullOrEmpty(outputMessage.TesterName) ? null : new ShortText(outputMessage.TesterName),
                FacilityName = string.IsNullOrEmpty(outputMessage.FacilityName) ? null : new ShortText(outputMessage.FacilityName),
                ProbeSerialNumber = outputMessage.ProbeSerialNumber,
                CreationDate = outputMessage.DateTime,
                Timebase = outputMessage.TimeBase.HasValue ? new Millisecond(outputMessage.TimeBase.Value) : null,
                MaximumPressure = outputMessage.MaximumPressure.HasValue ? new Pressure(outputMessage.MaximumPressure.Value) : null,
                OpenPressure1 = outputMessage.OpenPressure1.HasValue ? new Pressure(outputMessage.OpenPressure1.Value) : null,
                ClosePressure1 = outputMessage.ClosePressure1.HasValue ? new Pressure(outputMessage.ClosePressure1.Value) : null,
                OpenPressure2 = outputMessage.OpenPressure2.HasValue ? new Pressure(outputMessage.OpenPressure2.Value) : null,
                ClosePressure2 = outputMessage.ClosePressure2.HasValue ? new Pressure(outputMessage.ClosePressure2.Value) : null,
                OpenPressure3 = outputMessage.OpenPressure3.HasValue ? new Pressure(outputMessage.OpenPressure3.Value) : null,
                ClosePressure3 = outputMessage.ClosePressure3.HasValue ? new Pressure(outputMessage.ClosePressure3.Value) : null,
                YAxisMinimum = yAxisScaleRange.Minimum,
                YAxisMaximum = yAxisScaleRange.Maximum,
                CursorXValue = outputMessage.CursorXValue.HasValue ? new Millisecond(outputMessage.CursorXValue.Value) : null,
                CursorYValue = outputMessage.CursorYValue.HasValue ? new Pressure(outputMessage.CursorYValue.Value) : null,
                OriginatingDevice = TympanometerTypes.TympStar
            };
            // Nothing is published here; the record stays pending until an end message arrives,
            // however many records are added first.
            this.inProcess.Add(etfPerforatedTymp);
        }

        /// <summary>
        /// Drops pairs whose Y is 32767, keeps Y unchanged, and scales X by 2/1000, rounded to four
        /// places. For example, X = 1500 becomes 3.0.
        /// </summary>
        private static void AddPoints(EtfPerforatedTympanometry etfPerforatedTympanometry, IEnumerable<XyGraphical.XyGraphicalPair> points)
        {
            etfPerforatedTympanometry.Add((from xyPair in points
                                           where xyPair.Y != 32767
                                           select new XyPair(Math.Round((xyPair.X * 2) / 1000d, 4), xyPair.Y)).ToList());
        }

        /// <summary>
        /// Only the Line1 count is read, and those points go to the first pending record. A count
        /// of zero or less leaves every record unchanged.
        /// </summary>
        private void OnMessageReceived(XyGraphical xyGraphical)
        {
            var npoints = xyGraphical.Line1NumberOfDataPointsField;
            if (npoints <= 0)
            {
                return;
            }

            var xyPairs = new List<XyGraphical.XyGraphicalPair>(xyGraphical.XyPairs);

            AddPoints(this.inProcess.ElementAt(0), xyPairs.Take(npoints));
            xyPairs.RemoveRange(0, npoints);
        }

        private void OnMessageReceived(EndOfSummaryAndXyDataOutputMessage message)
        {
            this.MessageCompletion();
        }

        /// <summary>
        /// The pending list is replaced before LastBuilt is set, so event handlers receive a list
        /// this builder no longer adds to. Any message handled during the event begins a new batch.
        /// </summary>
        private void MessageCompletion()
        {
            var lastBuilt = this.inProcess;
            this.inProcess = new List<EtfPerforatedTympanometry>();

            this.LastBuilt = lastBuilt;
        }

        /// <summary>
        /// Holds records awaiting the end message; its count decides in Receive whether XY and end
        /// messages are accepted.
        /// </summary>
        private List<EtfPerforatedTympanometry> inProcess = new List<EtfPerforatedTympanometry>();
    }
}
