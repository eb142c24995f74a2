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
    /// <summary>
    /// Constructs a decaytympanometry from a list of IMessages.
    /// </summary>
    public class ReflexDecayTympanometryBuilder : IBuilder<DecayTympanometry>
    {
        #region Member Variables

        /// <summary>
        /// the List of decaytympanometries to be built.
        /// </summary>
        private readonly List<DecayTympanometry> inProcess = new List<DecayTympanometry>();

        /// <summary>
        /// decaytympanometries that have already been built.
        /// </summary>
        private IEnumerable<DecayTympanometry> lastbuilt;

        #endregion Member Variables

        #region Events

        /// <summary>
        /// Raised with each finished batch once it is stored in LastBuilt.
        /// </summary>
        public event Action<IEnumerable<DecayTympanometry>> BuildingCompleteEvent;

        #endregion Events

        #region Properties

        public IEnumerable<DecayTympanometry> LastBuilt
        {
            get => lastbuilt;
            private set
            {
                lastbuilt = value;

                // Fire the event last built and make sure to check for null
                if (BuildingCompleteEvent != null)
                {
                    BuildingCompleteEvent(value);
                }
            }
        }

        #endregion Properties

        #region Public member functions

        /// <summary>
        /// Adds messages to the builder.
        /// </summary>
        /// <param name="message">The message to add.</param>
        /// <returns>True if the message was of the type needed by this builder.</returns>
        public bool Receive(IMessage message)
        {
            if (message == null) { return false; }

            // A decay message is always accepted and adds one record per line, whether or not
            // earlier records are still waiting.
            if (message is ReflexDecayOutputMessage)
            {
                OnMessageReceived(message as ReflexDecayOutputMessage);
                return true;
            }
            
            // End-of-data and point messages are only taken when records are waiting; otherwise
            // they are declined.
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

        /// <summary>
        /// Event handling for receiving a ReflexDecayOutputMessage.
        /// </summary>
        /// <param name="outputMessage">The output message.</param>
        private void OnMessageReceived(ReflexDecayOutputMessage outputMessage)
        {
            // Message-level fields such as ear, timebase and cursor X are copied onto every
            // record; per-line fields differ.
            foreach (var i in outputMessage.Lines)
            {
                // Construct a decaytympanometry and store the needed fields.

                var decay = new DecayTympanometry
                {
                    Ear = outputMessage.Ear,
                    ExaminerName = string.IsNullOrEmpty(outputMessage.TesterName) ? null : new IxtadorCore.Domain.ModelProperties.ShortText(outputMessage.TesterName),
                    FacilityName = string.IsNullOrEmpty(outputMessage.FacilityName) ? null : new IxtadorCore.Domain.ModelProperties.ShortText(outputMessage.FacilityName),
                    ProbeSerialNumber = outputMessage.ProbeSerialNumber,
                    AutoSequence = outputMessage.AutoSequence,
                    CreationDate = outputMessage.DateTime,
                    ProbeTone = outputMessage.ProbeTone,
                    Timebase = new Millisecond(outputMessage.Timebase),
                    YAxisMinimum = outputMessage.YAxisScale.MinimumValue,
                    YAxisMaximum = outputMessage.YAxisScale.MaximumValue,
                    CursorXValue = outputMessage.CursorXValue == null ? null : new Millisecond((int)outputMessage.CursorXValue),
                    CursorY = i.CursorYValue,
                    AdmittanceStatus = i.AdmittanceStatusStatus,
                    StimulusEarStatus = i.StimulusEarStatus,
                    OnDuration = i.OnDuration == null ? null : new Millisecond((int)i.OnDuration),
                    FiftyPercentDecayTime = i.FiftyPercentDecayTimeField == null ? null : new Millisecond((int)i.FiftyPercentDecayTimeField),
                    Activator = i.ActivatorStimulus,
                    ClickRate = i.ClickRate,
                    Pressure = new Pressure(i.Pressure),
                    IntensityUnit = i.IntensityUnit,
                    OriginatingDevice = TympanometerTypes.TympStar
                };

                // Each stimulus trace keeps its intensity in decibels together with its amplitude.
                foreach (var trace in i.Traces)
                {
                    decay.Add(new Trace(new Decibel(trace.Intensity), trace.Amplitude));
                }

                // Store the decaytympanometry in the inprocess list and if it's a summary message, the decaytympanometries are complete.

                inProcess.Add(decay);
            }

            // A summary record finishes the batch at once, without waiting for point data or an
            // end-of-data message.
            if (outputMessage.RecordType == RecordType.Summary)
            {
                MessageCompletion();
            }
        }

        private static void AddPoints(DecayTympanometry decayTympanometry, IEnumerable<XyGraphical.XyGraphicalPair> points)
        {
            // X is doubled and Y goes from thousandths to units, e.g. the pair (10, 1500) becomes
            // (20, 1.5). Y equal to 32767 is dropped as invalid.
            decayTympanometry.Add(points.Where(xyPair => xyPair.Y != 32767)
                .Select(xyPair => new XyPair(xyPair.X * 2, Math.Round(xyPair.Y / 1000.0, 4)))
                .ToList());
        }


        /// <summary>
        /// The first count belongs to the first waiting record and the second count to the second;
        /// a positive count with no matching record throws.
        /// </summary>
        private void OnMessageReceived(XyGraphical xyGraphical)
        {
            var pointsToProcess = new List<XyGraphical.XyGraphicalPair>(xyGraphical.XyPairs);

            // first trace
            var pointsForTrace = xyGraphical.Line1NumberOfDataPointsField;
            if (pointsForTrace > 0)
            {
                // After these points are added, the same number is removed from the front so the
                // second record's points begin at index 0.
                AddPoints(inProcess.ElementAt(0), pointsToProcess.Take(pointsForTrace));

                // Eliminate the points that were added from the sweep list
                pointsToProcess.RemoveRange(0, pointsForTrace);
            }

            // second trace
            pointsForTrace = xyGraphical.Line2NumberOfDataPointsField;
            if (pointsForTrace > 0)
            {
                // The points are not removed afterwards, because nothing reads the list after the
                // last record.
                AddPoints(inProcess.ElementAt(1), pointsToProcess.Take(pointsForTrace));
            }
        }

        /// <summary>
        /// The event handling for receiving an EndOfSummaryAndXyDataOutputMessage.
        /// </summary>
        /// <param name="message">The output message.</param>
        private void OnMessageReceived(EndOfSummaryAndXyDataOutputMessage message)
        {
            // Delivers everything waiting, including records that got no point data.
            MessageCompletion();
        }

        #endregion Event handling

        #region Helper functions

        /// <summary>
        /// Delivers the decaytympanometries built so far and starts a new list.
        /// </summary>
        private void MessageCompletion()
        {
            // Clone so as not to pass a referece that we could later get into trouble on...

            var builtList = ObjectUtil.Clone(inProcess);

            // The list is cleared after the copy, so the copy given to listeners keeps its
            // contents and later messages do not change it.
            inProcess.Clear();

            // Listeners run last, after the working list is already empty.
            LastBuilt = builtList;
        }

        #endregion Helper functions
    }
}
