/*
 * Builds one reflex decay record per data group in the session. The constructor looks up the time
 * and admittance scalings that match the group's probe tone and maps the settings' admittance to a
 * status. When the group has items, it also creates the single line and queues the graph messages,
 * closed by an EndOfSummaryMessage. GetMessagePart writes the header fields after the base part,
 * then each line's part.
 */
using System.Collections.Generic;
using System.Linq;

using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.GalvoTor.Facades.TympStar
{
    public class ReflexDecayMessage : TympStarMessageCommon
    {
        private readonly bool autoSequence;
        private readonly ProbeToneFrequency probeTone;
        private readonly double timebase;
        private readonly int numberOfLines;
        private readonly int yAxisScale;
        private readonly double? cursorXValue;
        private readonly List<ReflexDecayLine> lineData;

        private ReflexDecayMessage(Client client, ReflexDecayDataGroup group)
            : base(client, 8, 6, group.EarSide)
        {
            autoSequence = group.AutoSequence;
            probeTone = group.ProbeToneFrequency;

            // Falls back to a timebase of 15000 when no time scaling matches the probe tone.
            var timeScaling = client.Session.TestDataSettings.ReflexDecayDataSettings.TimeScalings.FirstOrDefault(
                x => x.ProbeToneFrequency == probeTone);
            timebase = timeScaling != null ? timeScaling.Scaling : 15000;
            numberOfLines = 1;

            var admittanceScaling = client.Session.TestDataSettings.ReflexDecayDataSettings.AdmittanceScalings
                .FirstOrDefault(x => x.ProbeToneFrequency == probeTone);
            // With no matching admittance scaling, 0.0 is passed to GetScaleIndex.
            var scaling = 0.0;
            if (admittanceScaling != null)
                scaling = admittanceScaling.Scaling;
            yAxisScale = YAxisScaleReflex.GetScaleIndex(scaling);

            lineData = new List<ReflexDecayLine>();

            // A group without items keeps an empty line list and adds no graph messages, so its
            // record carries only the header fields.
            if (group.Items == null || !group.Items.Any())
                return;

            var reflexSettings = client.Session.TestDataSettings.ReflexDecayDataSettings;

            // The status is the Item2 of the first mapper entry whose Item1 equals the settings'
            // admittance; with no match it is the default value of that type.
            var admittance = AdmittanceStatusMapper.Where(tuple => Equals(tuple.Item1, reflexSettings.Admittance)).Select(tuple => tuple.Item2).FirstOrDefault();
            lineData.Add(new ReflexDecayLine(group, 1, admittance));
            XyGraphicalMessges.AddRange(XyGraphicalMessage.BuildXyGraphicalMessages(group.Items, TestNumber, admittance));

            XyGraphicalMessges.Add(new EndOfSummaryMessage());
        }

        public static IEnumerable<TympStarMessageCommon> CreateMessages(Client client)
        {
            // Returns null when the session has no reflex decay data set; an empty set gives an
            // empty list.
            var dataGroup = client.Session.TestDataSet.ReflexDecayDataSet;
            if (dataGroup == null)
                return null;

            var messages = new List<TympStarMessageCommon>();
            foreach (var data in dataGroup)
            {
                var message = new ReflexDecayMessage(client, data);
                messages.Add(message);
            }

            return messages;
        }

        public override string GetMessagePart()
        {
            var part = base.GetMessagePart();

            // Auto sequence is written as '1' or '0', and the probe tone enum as its integer value
            // in a 2-wide field.
            part += (autoSequence ? '1' : '0');
            part += FormatToLength((int)probeTone, 2, ' ');
            part += FormatToLength(timebase, 5, ' ');
            part += FormatToLength(numberOfLines, 1, ' ');
            part += FormatToLength(yAxisScale, 1, ' ');
            part += FormatToLength(cursorXValue, 5, '-');

            // Line parts are appended in list order after the cursor field.
            if (lineData != null)
                part = lineData.Aggregate(part, (current, line) => current + line.GetMessagePart());

            return AddTail(part);
        }
    }
}
