/*
 * Builds the acoustic reflex message text, marked as section 8 in the field comments, from the
 * session's reflex data groups. CreateMessages makes one ReflexThresholdMessage per group. Its
 * constructor reads probe-tone scaling from the session settings, builds a single ThresholdLine
 * from the group, then queues XY graphical messages followed by an end-of-summary message.
 * ThresholdLine clamps the group settings into fixed ranges and turns each item's peak points into
 * TracePoint pairs of formatted intensity and amplitude. GetMessagePart concatenates the header
 * fields and the line's fixed-width fields in a set order and finishes with AddTail.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorTympanometry.Domain;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
    using ZALNERO.Common.CommonTools.CollectionTools;
    using Instruments.Tympanometers.TympStarPro.Xml.One_One;
    using Stimulus = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Stimulus;
    using StimulusEar = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar;

    /// <summary>
    /// One trace line of the reflex message. Every value is captured and formatted in the
    /// constructor, and GetMessagePart only concatenates them, so a line whose constructor returned
    /// early keeps a null header and yields null.
    /// </summary>
    internal class ThresholdLine
    {
        //--------------------------
        // Constants and fields
        //--------------------------
        private readonly string lineDataHeader;
        private readonly double? cursorYValue;
        private readonly char admittanceStatus;
        private readonly StimulusEar stimulusEarStatus;
        private readonly ReflexTiming timing;
        private readonly int onTime;
        private readonly int offtime;

        private const string EmptyField = "--";
        private readonly bool thresholdSeek;
        private readonly double? minimumChange;
        private readonly double? startdBHL;
        private readonly double? stopdBHL;
        private readonly Stimulus activatorStimulus;
        private readonly double clickRate;
        private readonly double pressure;
        private readonly int numberOfTraces;
        private readonly char intensityUnit;

        /// <summary>
        /// Holds the formatted peak points of every item read, in item order, so one item can
        /// contribute several points.
        /// </summary>
        private readonly List<TracePoint> tracePoints = new List<TracePoint>();
        private readonly string markedTrace;
        private readonly string traceType;

        //--------------------------
        // Constructors
        //--------------------------
        /// <summary>
        /// Creates the threshold line.
        /// </summary>
        /// <param name="reflexGroup">he test data.</param>
        /// <param name="lineIndex">Index of the line.</param>
        /// <param name="admittance">The admittance.</param>
        public ThresholdLine(ReflexDataGroup reflexGroup, int lineIndex, AdmittanceStatus admittance)
        {
            // Both early returns leave every field at its default, including a null header, which
            // makes GetMessagePart return null for this line.
            if (reflexGroup == null)
            {
                return;
            }

            // Ear, on/off times, stimulus and pressure are read only from the first item; the
            // values of later items are not used for these fields.
            var firstItem = reflexGroup.Items.FirstOrDefault();

            if (firstItem == null)
            {
                return;
            }

            this.lineDataHeader = $"L{lineIndex}";
            // Takes the status character paired with the given admittance; with no match,
            // FirstOrDefault leaves it as the default char '\0'.
            this.admittanceStatus = TympStarMessageBase.AdmittanceMapper.Where(tuple => Equals(tuple.Item1, admittance))
                .Select(tuple => tuple.Item2).FirstOrDefault();
            this.stimulusEarStatus = firstItem.StimulusEar;
            this.timing = reflexGroup.ReflexTiming;
            this.onTime = firstItem.OnTime;
            this.offtime = firstItem.OffTime;

            this.thresholdSeek = reflexGroup.ThresholdSeek;
            this.minimumChange = reflexGroup.ThresholdLevel;
            // ThresholdLevel is nullable, so null compares false against both bounds and stays
            // null. A value of 0.01 is raised to 0.02.
            if (this.minimumChange < 0.02)
            {
                this.minimumChange = 0.02;
            }

            if (this.minimumChange > 0.09)
            {
                this.minimumChange = 0.08;
            }

            // Clamped to 35–120: a start of 30 becomes 35 and 125 becomes 120, while null passes
            // through unchanged.
            this.startdBHL = reflexGroup.StartIntensity;
            if (this.startdBHL < 35)
            {
                this.startdBHL = 35;
            }

            if (this.startdBHL > 120)
            {
                this.startdBHL = 120;
            }

            // The stop intensity has a lower ceiling than the start, 110 instead of 120, so a
            // start of 115 with a stop of 118 leaves start 115 and stop 110.
            this.stopdBHL = reflexGroup.StopIntensity;
            if (this.stopdBHL < 35)
            {
                this.stopdBHL = 35;
            }

            if (this.stopdBHL > 110)
            {
                this.stopdBHL = 110;
            }

            this.activatorStimulus = firstItem.Stimulus;
            // Click rate is held between 50 and 300, so 40 becomes 50 and 400 becomes 300.
            this.clickRate = reflexGroup.ClickRate;
            if (this.clickRate < 50.0)
            {
                this.clickRate = 50.0;
            }

            if (this.clickRate > 300.0)
            {
                this.clickRate = 300.0;
            }

            this.pressure = firstItem.Pressure;
            // An external activator is flagged with intensity unit '2'; every other stimulus gets
            // '0'.
            this.intensityUnit = this.activatorStimulus.EqualsOneOf(Stimulus.External) ? '2' : '0';

            var index = 0;

            // Each item is one trace at its own intensity level. Every peak point of it becomes a
            // TracePoint that pairs that intensity with the immittance computed for the requested
            // admittance.
            foreach (var reflexData in reflexGroup.Items)
            {
                var peakPoints = PointConverters.ConvertPoitsToList(reflexData.Peak);

                var intensity = reflexData.IntensityLevel;
                // Points that ToReflexPoint turns into null are dropped rather than written.
                foreach (var point in peakPoints.Select(PointConverters.ToReflexPoint).Where(p => p != null))
                {
                    this.tracePoints.Add(new TracePoint(intensity, ImmittanceCalculator.GetImmittance(point.Impedance, point.Phase, admittance)));
                }

                // Stops after the seventh item, so numberOfTraces is the item count capped at 7: a
                // group of 10 items yields 7 traces, and only their points are kept.
                if (++index >= 7)
                {
                    break;
                }
            }

            this.numberOfTraces = index;

            // The marked trace is the position of the item whose Guid equals the group's
            // Threshold, formatted to two characters.
            var thresholdToFind = reflexGroup.Threshold;
            var markedTraceIndex = reflexGroup.Items.IndexOf(f => f.Guid == thresholdToFind);
            this.markedTrace = TympStarMessageBase.FormatToLength(markedTraceIndex, 2, ' ');

            string tracePosition;
            // No reflex (NR) and a reflex (Yes) map to different codes depending on threshold seek: without seek 0/1,
            // with seek 1/3. Any other result is written as "--".
            switch (reflexGroup.ReflexResult)
            {
                case ReflexResult.DNT:
                    tracePosition = EmptyField;
                    break;
                case ReflexResult.NR:
                    tracePosition = this.thresholdSeek ? "1" : "0";
                    break;
                case ReflexResult.Yes:
                    tracePosition = this.thresholdSeek ? "3" : "1";
                    break;
                default:
                    tracePosition = EmptyField;
                    break;
            }

            // For example, a Yes result with threshold seek on gives "3", which is then formatted
            // to two characters.
            this.traceType = TympStarMessageBase.FormatToLength(tracePosition, 2, ' ');
        }

        /// <summary>
        /// Gets the message part.
        /// </summary>
        public string GetMessagePart()
        {
            // Null for a line built without a group or without items.
            if (this.lineDataHeader == null)
            {
                return null;
            }

            //6.17.2 Trace line data
            //------------------------
            //Headline
            var mess = this.lineDataHeader
                        //Cursor Y-value limit
                        + TympStarMessageBase.FormatToLength((int?)this.cursorYValue, 6, '-') + this.admittanceStatus
                        //Stimulus Ear Status
                        + TympStarMessageBase.GetStimulusEarStatus(this.stimulusEarStatus)
            //Stimulus Timing Status
                        + (this.timing == ReflexTiming.Manual ? '0' : '1')
                        //Stimulus On time
                        + TympStarMessageBase.FormatToLength(this.onTime, 5, ' ')
                        //Stimulus Off time
                        + TympStarMessageBase.FormatToLength(this.offtime, 5, ' ')
                        //Automatic Acoustic Reflex Adjust
                        + EmptyField
            //Threshold Seek Status
                        + (this.thresholdSeek ? '1' : '0')
                        //Minimum Change for Threshold Seek
                        + TympStarMessageBase.FormatToLength(
                            this.minimumChange.HasValue ? this.minimumChange * 1000 : (double?)null, 3, '-')
                        //Start Intensity
                        + TympStarMessageBase.FormatToLength(this.startdBHL, 3, '-')
                        //Stop Intensity
                        + TympStarMessageBase.FormatToLength(this.stopdBHL, 3, '-')
                        //Canal Volume
                        + EmptyField
            + TympStarMessageBase.FormatToLength(TympStarMessageBase.GetActivatorStimulus(this.activatorStimulus), 2, ' ')
                        + TympStarMessageBase.FormatToLength(this.clickRate, 3, ' ')
                        + EmptyField //Test Tone Interference
                        + TympStarMessageBase.FormatToLength(this.pressure, 4, ' ')
            + TympStarMessageBase.FormatToLength(this.numberOfTraces, 1, ' ')
                        //The unit of intensity
                        + this.intensityUnit;

            // Trace points follow the fixed header in the order they were collected, each as a
            // three-character intensity then a six-character amplitude, with no separator.
            foreach (TracePoint point in this.tracePoints)
            {
                mess += point.Intensity;
                mess += point.Amplitude;
            }

            // The closing fields are a two-dash placeholder, the marked trace index and the trace
            // type, followed by one more two-dash field.
            mess += EmptyField
            + this.markedTrace 
                        //Trace Type
                        + this.traceType;

            mess += "--";

            return mess;
        }
    }

    /// <summary>
    /// One acoustic reflex message per reflex data group. The 8 and 2 passed to the base match the
    /// section and header numbers noted in GetMessagePart.
    /// </summary>
    public class ReflexThresholdMessage : TympStarMessageCommon
    {
        private readonly bool autoSequence;
        private readonly ProbeToneFrequency probeTone;
        private readonly double timebase;
        private readonly int numberOfLines;

        private readonly int yAxisScale;
        private readonly double? cursorXValue;
        private readonly List<ThresholdLine> lineData;

        private ReflexThresholdMessage(Client client, ReflexDataGroup group)
            : base(client, 8, 2, group.EarSide)
        {
            this.autoSequence = group.AutoSequence;
            this.probeTone = group.ProbeToneFrequency;
            // Time scaling is looked up in the reflex settings by probe tone; when no entry
            // matches, the timebase falls back to 15000.
            var settings = client.Session.TestDataSettings.ReflexDataSettings;

            //6.17.2 Trace line data
            //------------------------
            var scaling =
                settings.TimeScalings.FirstOrDefault(
                    x => x.ProbeToneFrequency == this.probeTone);
            this.timebase = scaling?.Scaling ?? 15000.0;
            // Always one line, even when the group has no items and lineData stays empty.
            this.numberOfLines = 1;
            // Y-axis scaling comes from the reflex decay settings for the same probe tone. With no
            // match, the scale index is computed from 0.
            var reflexScalings = client.Session.TestDataSettings.ReflexDecayDataSettings.AdmittanceScalings.
                FirstOrDefault(x => x.ProbeToneFrequency == this.probeTone);
            double reflexScaling = 0;

            if (reflexScalings != null)
            {
                reflexScaling = reflexScalings.Scaling;
            }

            this.yAxisScale = YAxisScaleReflex.GetScaleIndex(reflexScaling);
            this.lineData = new List<ThresholdLine>();

            // A missing or empty item list skips the line and every XY graphical message, so such
            // a message carries only the header fields.
            if (group.Items == null || group.Items.Any() == false)
            {
                return;
            }

            // The settings admittance is mapped to an AdmittanceStatus, which drives both the
            // immittance values in the line and the XY messages; with no match, the default is
            // used.
            var admittance = TympStarMessageBase.AdmittanceStatusMapper
                .Where(tuple => Equals(tuple.Item1, settings.Admittance)).Select(tuple => tuple.Item2).FirstOrDefault();

            this.lineData.Add(new ThresholdLine(group, 1, admittance));

            var items = XyGraphicalMessage.BuildXyGraphicalMessages(group.Items, TestNumber, admittance);

            // The end-of-summary message is added after all XY messages, so it is last in the
            // queue.
            XyGraphicalMessges.AddRange(items);
            XyGraphicalMessges.Add(new EndOfSummaryMessage());
        }

        /// <summary>
        /// Creates the messages.
        /// </summary>
        /// <param name="client">The client.</param>
        public static IEnumerable<TympStarMessageCommon> CreateMessages(Client client)
        {
            // Returns null rather than an empty sequence when the session has no reflex data set.
            // Otherwise it builds one message per group, eagerly, into a list.
            var reflexData = client.Session.TestDataSet.ReflexDataSet;

            if (reflexData == null)
            {
                return null;
            }

            var commonQue = new List<TympStarMessageCommon>();

            foreach (var dataG in reflexData)
            {
                var message = new ReflexThresholdMessage(client, dataG);
                commonQue.Add(message);
            }

            return commonQue;
        }

        /// <summary>
        /// Gets the message part.
        /// </summary>
        public override string GetMessagePart()
        {
            //6.17 Acoustic reflexes (8)
            //---------------------------
            var mess = base.GetMessagePart();

            //6.17.1 Acoustic reflexes Header (2)
            //------------------------------------
            mess += (this.autoSequence ? '1' : '0').ToString();
            // Header fields are appended in a fixed order and width: sequence flag, probe tone as
            // its enum number in two characters, timebase in five, line count and y scale in one
            // each.
            mess += TympStarMessageBase.FormatToLength((int) this.probeTone, 2, ' ');
            mess += TympStarMessageBase.FormatToLength(this.timebase, 5, ' ');
            mess += TympStarMessageBase.FormatToLength(this.numberOfLines, 1, ' ');
            mess += TympStarMessageBase.FormatToLength(this.yAxisScale, 1, ' ');
            mess += TympStarMessageBase.FormatToLength(this.cursorXValue, 5, '-');
            if (this.lineData != null)
            {
                // Appends each line's part in turn. A null part from an empty line adds nothing,
                // because C# string concatenation treats null as empty.
                mess = this.lineData.Aggregate(mess, (current, line) => current + line.GetMessagePart());
            }

            // AddTail is applied once, after every field and line is in place.
            return TympStarMessageBase.AddTail(mess);
        }
    }

    /// <summary>
    /// Holds one reflex sample already formatted: intensity truncated to an integer, and amplitude
    /// scaled by 1000 and truncated.
    /// </summary>
    public class TracePoint
    {
        internal string Intensity { get; private set; }

        internal string Amplitude { get; private set; }

        internal TracePoint(double intensity, double amplitude)
        {
            this.Intensity = TympStarMessageBase.FormatToLength((int)intensity, 3, ' ');
            // For example, intensity 95.7 gives 95 in three characters and amplitude 0.25 gives
            // 250 in six. Casting to int truncates toward zero, so an amplitude of -0.0009 becomes
            // 0.
            this.Amplitude = TympStarMessageBase.FormatToLength((int)(amplitude * 1000), 6, ' ');

        }
    }
}
