/*
 * Turns the first marked entry of the session's EtfPerforatedDataSet into one text record.
 * CreateMessages picks the entry. The constructor copies the duration, the maximum pressure and up
 * to three open and three closed pressures into fields, then queues the graph messages followed by
 * an EndOfSummaryMessage. GetMessagePart later writes those fields in a fixed order after the base
 * part.
 */
using System.Collections.Generic;
using System.Linq;

using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;

namespace ValbeLia.GalvoTor.Facades.TympStar
{
    public class EtfPerforatedMessge : TympStarMessageCommon
    {
        private readonly int timebase;
        private readonly int maximumPressure;
        private readonly double? openPressure1;
        private readonly double? closePressure1;
        private readonly double? openPressure2;
        private readonly double? closePressure2;
        private readonly double? openPressure3;
        private readonly double? closePressure3;
        private readonly char yAxisScale;
        private readonly double? cursorXValue;
        private readonly double? cursorYValue;

        private EtfPerforatedMessge(Client client, EtfPerforatedData data)
            : base(client, 8, 5, data.EarSide)
        {
            // Duration is multiplied by 1000 before it is written into a 5-wide field; a Duration
            // of 20 gives 20000, which uses all five digits.
            timebase = data.Duration * 1000;
            maximumPressure = data.MaxPressure;
            // Only the first three converted open points are used, one per slot. With two points
            // openPressure3 stays null, and a point whose conversion yields null also leaves its
            // slot null.
            var openPoints = PointConverters.ConvertPoitsToList(data.OpenPoints).ToList();
            if (openPoints.Any())
            {
                var openPoint = PointConverters.ToEtfPerforatedPoint(openPoints[0]);
                openPressure1 = openPoint?.Pressure;
            }
            if (openPoints.Count > 1)
            {
                var openPoint = PointConverters.ToEtfPerforatedPoint(openPoints[1]);
                openPressure2 = openPoint?.Pressure;
            }
            if (openPoints.Count > 2)
            {
                var openPoint = PointConverters.ToEtfPerforatedPoint(openPoints[2]);
                openPressure3 = openPoint?.Pressure;
            }

            // Closed points fill closePressure1 to closePressure3 by the same rule as the open
            // points.
            var closedPoints = PointConverters.ConvertPoitsToList(data.ClosedPoints).ToList();
            if (closedPoints.Any())
            {
                var closedPoint = PointConverters.ToEtfPerforatedPoint(closedPoints[0]);
                closePressure1 = closedPoint?.Pressure;
            }
            if (closedPoints.Count > 1)
            {
                var closedPoint = PointConverters.ToEtfPerforatedPoint(closedPoints[1]);
                closePressure2 = closedPoint?.Pressure;
            }
            if (closedPoints.Count > 2)
            {
                var closedPoint = PointConverters.ToEtfPerforatedPoint(closedPoints[2]);
                closePressure3 = closedPoint?.Pressure;
            }

            // The flag depends only on the sign of MaxPressure: 400 gives '1', 0 gives '1', and
            // -600 gives '0'.
            yAxisScale = data.MaxPressure >= 0 ? '1' : '0';

            // The graph messages for all measured points are queued first, so the
            // EndOfSummaryMessage added next follows the last of them.
            XyGraphicalMessges.AddRange(XyGraphicalMessage.BuildXyGraphicalMessages(data.Points, TestNumber));

            XyGraphicalMessges.Add(new EndOfSummaryMessage());
        }

        public static IEnumerable<TympStarMessageCommon> CreateMessages(Client client)
        {
            // Returns null, not an empty list, when there is no data set or when no entry is
            // marked, so callers must handle null.
            if (client.Session.TestDataSet.EtfPerforatedDataSet == null)
                return null;

            // Only the first marked entry is sent, so the returned list holds exactly one message.
            var data = client.Session.TestDataSet.EtfPerforatedDataSet.FirstOrDefault(x => x.Marked);
            if (data == null)
                return null;

            var messages = new List<TympStarMessageCommon>();
            var message = new EtfPerforatedMessge(client, data);
            messages.Add(message);

            return messages;
        }

        public override string GetMessagePart()
        {
            var part = base.GetMessagePart();

            // Fields follow the base part in this fixed order. The nullable pressures are passed
            // '-' as the fill argument, and the numeric header fields a space.
            part += FormatToLength(timebase, 5, ' ');
            part += FormatToLength(maximumPressure, 4, ' ');
            part += FormatToLength(openPressure1, 4, '-');
            part += FormatToLength(closePressure1, 4, '-');
            part += FormatToLength(openPressure2, 4, '-');
            part += FormatToLength(closePressure2, 4, '-');
            part += FormatToLength(openPressure3, 4, '-');
            part += FormatToLength(closePressure3, 4, '-');
            // The scale flag is a single character written as is, between the closed pressures and
            // the cursor fields.
            part += yAxisScale;
            part += FormatToLength(cursorXValue, 5, '-');
            part += FormatToLength(cursorYValue, 6, '-');

            return AddTail(part);
        }
    }
}
