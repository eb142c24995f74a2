/*
 * Builds one diagnostic tympanometry record for each tympanogram group in the client's session,
 * along with the graph messages that follow it. CreateMessages makes one message for each group
 * whose Items is not null. The constructor reads the group and the session settings into header
 * fields, turns up to three curves into line records and queues their XY graphical messages,
 * ending with an EndOfSummaryMessage. GetMessagePart later writes the header fields at fixed
 * widths, appends each line record's text and finishes with the checksum tail from the base class.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using ValbeLia.IxtadorTympanometry.Domain;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
    using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
    using PressureRange = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.PressureRange;
    using TympStarProClient = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Client;

    public class TympDiagnosticMessage : TympStarMessageCommon
    {
        private readonly bool autoSequence;
        private readonly ProbeToneFrequency probeTone;
        private readonly double startPressure;

        private readonly bool baselineStatus;

        private readonly char gradientStatusLastTymp;

        /// <summary>
        /// Six-character ECV text; every curve that computes an immittance overwrites it, so the
        /// header carries the value of the last such curve.
        /// </summary>
        private readonly string ecvCi;

        private readonly int numberOfLines;
        private readonly int yAxisScale;

        /// <summary>
        /// Written as five characters, and a null value is written as "-----".
        /// </summary>
        private readonly double? cursorXValue;

        private readonly List<TympDiagnosticLine> lineData;

        private TympDiagnosticMessage(TympStarProClient client, TympanometryDataGroup group) :
            base(client, 8, 0, group.EarSide)
        {
            this.autoSequence = group.AutoSequence;
            this.probeTone = group.ProbeToneFrequency;
            // CreateMessages only skips groups whose Items is null, so an empty group gets the
            // default start pressure here and returns at the empty check further down.
            this.startPressure = group.Items.Select(i => i.StartPressure).FirstOrDefault();
            // The same compensated flag feeds the header's baseline status and every line record.
            var compensated = group.Compensated;
            this.baselineStatus = group.Compensated;
            var gradient = client.Session.TestDataSettings.TympanometryDataSettings.Gradient;
            // Off, TympWidth and Ratio give '0', '1' and '2'; any other Gradient value leaves the
            // char at '\0'.
            switch (gradient)
            {
                case Gradient.Off:
                    this.gradientStatusLastTymp = '0';
                    break;
                case Gradient.TympWidth:
                    this.gradientStatusLastTymp = '1';
                    break;
                case Gradient.Ratio:
                    this.gradientStatusLastTymp = '2';
                    break;
            }

            // This capped count only survives for an empty group, where the constructor returns
            // early with 0; otherwise it is replaced after the loop.
            this.numberOfLines = group.Items.Count();
            if (this.numberOfLines > 3)
            {
                this.numberOfLines = 3;
            }

            var yAxisScaling = group.DataScaling.YAxisScaling;
            // The index is written as one character, and FormatToLength keeps only the leftmost
            // character, so an index of 12 would be written as "1".
            this.yAxisScale = YAxisScale.GetScaleIndex(yAxisScaling.Max);

            var admittance = group.Admittance;
            this.lineData = new List<TympDiagnosticLine>();
            // Returning here means this constructor adds no graph messages and no
            // EndOfSummaryMessage for an empty group.
            if (group.Items == null || !group.Items.Any())
            {
                return;
            }

            var numLinesOfData = group.Items.Count();
            // The Normal pressure range gives '0', and any other range gives '1'.
            var ambientCalibration = group.PressureRange == PressureRange.Normal ? '0' : '1';
            // Only the first character of the invariant text is used: if the text were "50", '5'
            // maps to '1', while "200" gives '2' and then '2'; a first character not listed below
            // leaves the code as ' '.
            var sweepRate = group.SweepRate.ToString(CultureInfo.InvariantCulture)[0];
            char sweepRateCode = ' ';

            switch (sweepRate)
            {
                case '0':
                    sweepRateCode = '3';
                    break;
                case '1':
                    sweepRateCode = '0';
                    break;
                case '2':
                    sweepRateCode = '2';
                    break;
                case '5':
                    sweepRateCode = '1';
                    break;
            }

            double? gradientValue = null;
            // An admittance not listed in AdmittanceStatusMapper gives the AdmittanceStatus
            // default value.
            var admittanceStatus = AdmittanceStatusMapper
                .Where(tuple => Equals(tuple.Item1, admittance)).Select(tuple => tuple.Item2).FirstOrDefault();


            // At most three curves are read; items past the third are ignored even though
            // numLinesOfData counts them.
            for (var index = 0; index < 3 && index < group.Items.Count(); index++)
            {
                var line = group.Items[index];
                if (numLinesOfData <= index)
                {
                    break;
                }

                // The gradient is chosen per curve, so each record carries its own curve's
                // pressure or volume gradient.
                switch (gradient)
                {
                    case Gradient.Off:
                        gradientValue = null;
                        break;
                    case Gradient.TympWidth:

                        gradientValue = line.PressureGradient;
                        break;
                    case Gradient.Ratio:
                        gradientValue = line.VolumeGradient;
                        break;
                }

               
                double? peakPressure = null;
                double ecvImmittance = 0;
                // The ECV comes from the first converted point of the curve; line.Peaks only
                // decides which branch below is taken.
                var lastPoints = PointConverters.ConvertPoitsToList(line.Points);
                var peak = PointConverters.ToPeak(lastPoints.FirstOrDefault());
                var lastPeakinfo = line.Peaks.FirstOrDefault(x => x.Admittance == admittance);
                // A curve with a peak in the group's admittance gets a single record using that
                // status, numbered Count + 1, so records are numbered 1, 2, 3 in the order they
                // are added.
                if (lastPeakinfo != null)
                {
                    ecvImmittance = ImmittanceCalculator.GetImmittance(peak?.Compliance ?? 0, peak?.Phase ?? 0, admittanceStatus);
                    // For example, an immittance of 0.75 becomes 750 and then "   750"; text
                    // longer than six characters keeps only its leftmost six.
                    this.ecvCi = FormatToLength((int)(ecvImmittance * 1000), 6);
                    this.lineData.Add(
                        new TympDiagnosticLine(line, this.lineData.Count + 1, admittanceStatus, admittanceStatus, ecvImmittance, gradientValue, peakPressure, ambientCalibration, sweepRateCode, compensated));
                    // Count - 1 is the zero-based position of the record just added, which ties
                    // these graph messages to it.
                    this.XyGraphicalMessges.AddRange(
                        XyGraphicalMessage.BuildXyGraphicalMessages(group.Items.Where(w => w.Guid.Equals(line.Guid)), this.lineData.Count - 1, TestNumber, admittanceStatus));
                    continue;
                }

                // Without a first point, both the B and G records keep an ECV of 0, and ecvCi
                // keeps whatever an earlier curve set.
                if(peak != null)
                {
                    ecvImmittance = ImmittanceCalculator.GetImmittance(peak.Compliance, peak.Phase, AdmittanceStatus.B);
                    this.ecvCi = FormatToLength((int)(ecvImmittance * 1000), 6);
                }

                // The B and G lines take the next two sequence numbers after the lines already
                // added.
                this.lineData.Add(
                    new TympDiagnosticLine(line, this.lineData.Count + 1, AdmittanceStatus.Bg, AdmittanceStatus.B, ecvImmittance, gradientValue, peakPressure, ambientCalibration, sweepRateCode, compensated));

                // G is computed from the same point as B, just with the other component.
                if(peak != null)
                {
                    ecvImmittance = ImmittanceCalculator.GetImmittance(peak.Compliance, peak.Phase, AdmittanceStatus.G);
                }

                this.lineData.Add(
                    new TympDiagnosticLine(line, this.lineData.Count + 1, AdmittanceStatus.Bg, AdmittanceStatus.G, ecvImmittance, gradientValue, peakPressure, ambientCalibration, sweepRateCode, compensated));

                // The codes '1' and '2' match the B and G codes in AdmittanceMapper, and Count - 2
                // and Count - 1 point to the B and G records just added.
                this.XyGraphicalMessges.AddRange(
                    XyGraphicalMessage.BuildXyGraphicalMessages(group.Items.Where(w => w.Guid.Equals(line.Guid)), this.lineData.Count - 2, '1', AdmittanceStatus.B));
                this.XyGraphicalMessges.AddRange(
                    XyGraphicalMessage.BuildXyGraphicalMessages(group.Items.Where(w => w.Guid.Equals(line.Guid)), this.lineData.Count - 1, '2', AdmittanceStatus.G));
            }

            // The header line count matches the line records that write text, up to the three
            // that its one-character field allows; a curve without peaks writes none.
            this.numberOfLines = Math.Min(this.lineData.Count(line => line.GetMessagePart() != null), 3);

            // Added after every curve's graph messages, so it closes the list.
            this.XyGraphicalMessges.Add(new EndOfSummaryMessage());
        }

        /// <summary>
        /// Returns null when the session has no tympanometry data set, and an empty list when no
        /// group has Items.
        /// </summary>
        public static new IEnumerable<TympStarMessageCommon> CreateMessages(TympStarProClient client)
        {
            var tests = client.Session.TestDataSet.TympanometryDataSet;
            if (tests == null)
            {
                return null;
            }

            List<TympStarMessageCommon> messages = new List<TympStarMessageCommon>();
            foreach (var testDataGroup in tests)
            {
                if (testDataGroup.Items != null)
                {
                    var message = new TympDiagnosticMessage(client, testDataGroup);
                    messages.Add(message);
                }
            }

            return messages;
        }

        public override string GetMessagePart()
        {
            // The header fields follow the base part in a fixed order; the receiver relies on each
            // width.
            var message = base.GetMessagePart();
            message += (this.autoSequence ? '1' : '0').ToString();
            // The cast writes the enum's numeric value, not the code from GetProbeTone.
            message += FormatToLength((short)this.probeTone, 2);
            // The generic overload uses the default double text in the current culture, so -150.5
            // becomes "-150.5" and is cut to "-150".
            message += FormatToLength(this.startPressure, 4);

            message += (this.baselineStatus ? '1' : '0').ToString();
            message += this.gradientStatusLastTymp.ToString();
            message += this.ecvCi;
            message += FormatToLength(this.numberOfLines, 1);
            message += FormatToLength(this.yAxisScale, 1);
            message += FormatToLength(this.cursorXValue, 5, '-');

            // A record whose GetMessagePart returns null adds nothing to the concatenated string.
            if (this.lineData != null)
            {
                message = this.lineData.Aggregate(
                    message,
                    (current, lin) => current + lin.GetMessagePart());
            }

            return AddTail(message);
        }
    }
}
