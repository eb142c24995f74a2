/*
 * Collects reflex threshold tympanometry records from TympStar output messages and publishes each
 * finished batch. Receive routes each message by type. Graph data and the end-of-data marker are
 * accepted only while the in-process list holds entries, and the reflex threshold message goes to
 * its own handler, whose result is returned. XY graph messages append scaled points to the first
 * two in-process records. The end marker moves the batch to LastBuilt, which raises
 * BuildingCompleteEvent.
 */
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output;
using ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympStar.Messages.Output.Types;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using IxtadorOutputMessage = ValbeLia.Instruments.Tympanometers.TympStarClassic.Messages.Output;

namespace ValbeLia.Instruments.Tympanometers.TympStarClassic
{
    public class ReflexThresholdTympanometryBuilder : IBuilder<ReflexThresholdTympanometry>
    {
        private readonly List<ReflexThresholdTympanometry> inProcess = new List<ReflexThresholdTympanometry>();
        private IEnumerable<ReflexThresholdTympanometry> lastbuilt;

        public event Action<IEnumerable<ReflexThresholdTympanometry>> BuildingCompleteEvent;

        public IEnumerable<ReflexThresholdTympanometry> LastBuilt
        {
            get
            {
                return lastbuilt;
            }
            private set
            {
                // The value is stored before the event fires, so subscribers see LastBuilt already
                // holding the batch they are passed; the null check skips the call when nobody has
                // subscribed.
                lastbuilt = value;
                if (BuildingCompleteEvent != null)
                {
                    BuildingCompleteEvent(value);
                }
            }
        }

        /// <summary>
        /// Returns true only when the message was consumed. Null, unrecognised messages, and graph
        /// or end messages that arrive with nothing in process all return false.
        /// </summary>
        public bool Receive(IMessage message)
        {
            if (message == null)
            {
                return false;
            }
            if (message is IxtadorOutputMessage.ReflexThresholdOutputMessage)
            {
                return OnMessageReceived(message as IxtadorOutputMessage.ReflexThresholdOutputMessage);
            }
            if ((message is IxtadorOutputMessage.EndOfSummaryAndXyDataOutputMessage) && (inProcess.Count > 0))
            {
                OnMessageReceived(message as IxtadorOutputMessage.EndOfSummaryAndXyDataOutputMessage);
            }
            else if ((message is IxtadorOutputMessage.XyGraphical) && (inProcess.Count > 0))
            {
                OnMessageReceived(message as IxtadorOutputMessage.XyGraphical);
            }
            else
            {
                return false;
            }
            return true;
        }

        private bool OnMessageReceived(IxtadorOutputMessage.ReflexThresholdOutputMessage outputMessage)
        {
            return false;
        }

        /// <summary>
        /// Add points to a ReflexThresholdTympanometry instance.
        /// </summary>
        /// <param name="reflexThresholdTympanometry"><see cref="ReflexThresholdTympanometry"/>The instance to add points to.</param>
        /// <param name="points">One line of points to be added.</param>
        private static void AddPoints(ReflexThresholdTympanometry reflexThresholdTympanometry,
            IEnumerable<IxtadorOutputMessage.XyGraphical.XyGraphicalPair> points)
        {
            // Raw coordinates are divided by 1000, so a pair (25000, 1500) becomes (25, 1.5).
            var diagnosticLinePoints =
                points.Select(xyPair => new XyPair(xyPair.X / 1000d, xyPair.Y / 1000d)).ToList();

            // Iterating over a ToList copy lets matching points be removed from the list without
            // invalidating the enumeration. Points with scaled X above 30, such as raw X 31000,
            // are dropped, while X exactly 30 is kept.
            foreach (var pointToRemove in diagnosticLinePoints.ToList().Where(point => point.X > 30d))
            {
                diagnosticLinePoints.Remove(pointToRemove);
            }

            reflexThresholdTympanometry.Add(diagnosticLinePoints);
        }

        private void OnMessageReceived(IxtadorOutputMessage.XyGraphical xyGraphical)
        {
            var remainingPoints =
                new List<IxtadorOutputMessage.XyGraphical.XyGraphicalPair>(xyGraphical.XyPairs);

            int length = xyGraphical.Line1NumberOfDataPointsField;
            if (length > 0)
            {
                // AddPoints materialises the Take result before RemoveRange runs, so removing the
                // prefix does not change points already added. For Line1 = 3 and Line2 = 2 with
                // five pairs, pairs 0 to 2 go to record 0 and pairs 3 and 4 go to record 1. The
                // length must not exceed the pairs left, or RemoveRange throws.
                AddPoints(inProcess.ElementAt(0),
                    remainingPoints.Take(length));
                remainingPoints.RemoveRange(0,
                    length);
            }
            length = xyGraphical.Line2NumberOfDataPointsField;
            if (length > 0)
            {
                AddPoints(inProcess.ElementAt(1),
                    remainingPoints.Take(length));
            }
        }

        private void OnMessageReceived(IxtadorOutputMessage.EndOfSummaryAndXyDataOutputMessage message)
        {
            MessageCompletion();
        }

        private void MessageCompletion()
        {
            // The cloned list is what gets published, since inProcess is cleared right after to
            // start the next batch.
            var lastbuild = ObjectUtil.Clone(inProcess);
            inProcess.Clear();
            LastBuilt = lastbuild;
        }
    }
}
