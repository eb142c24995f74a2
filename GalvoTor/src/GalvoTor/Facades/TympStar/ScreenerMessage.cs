/*
 * Builds one screener record per entry in the session's screener data set, combining a
 * tympanometry summary with up to two reflex results. The constructor reads only the first
 * tympanometry group: it takes header values from that group's first item, creates a
 * TympDiagnosticLine for each of at most three curves, and queues the graph messages closed by an
 * EndOfSummaryMessage. It then reduces the first entry of each of the first two non-empty reflex
 * data sets to result, frequency and type characters. GetMessagePart writes the header, the line
 * parts and the six reflex characters, in that order, after the base part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using PressureRange = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.PressureRange;
using StimulusEar = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar;

namespace ValbeLia.GalvoTor.Facades.TympStar
{
    public class ScreenerMessage : TympStarMessageCommon
    {
        private readonly ProbeToneFrequency probeTone;
        private readonly double startPressure;
        private readonly bool baselineStatus;
        private readonly char gradientStatus;
        private readonly string ecvCi;
        private readonly int numberOfLines;
        private readonly int yAxisScale;
        private readonly double? cursorXValue;
        private readonly List<TympDiagnosticLine> lineData;
        private readonly char reflexType;
        private readonly char reflexFrequency1;
        private readonly char reflexFrequency2;
        private readonly char autoStart;
        private readonly char reflexData1;
        private readonly char reflexData2;

        private ScreenerMessage(Client client, ScreenerData screenerData)
            : base(client, 8, 1, screenerData.EarSide)
        {
            // First throws on an empty sequence, so every screener entry needs at least one
            // tympanometry group, and that group at least one item.
            var firstDataGroup = screenerData.TympanometryDataSet.First();
            var firstData = firstDataGroup.Items.First();

            probeTone = screenerData.ProbeToneFrequency;
            startPressure = firstData.StartPressure;
            baselineStatus = firstDataGroup.Compensated;
            // This gradient setting also decides, for each curve below, whether the pressure
            // gradient, the volume gradient or nothing is passed to its line.
            var gradient = client.Session.TestDataSettings.TympanometryDataSettings.Gradient;
            switch (gradient)
            {
                case Gradient.Off: gradientStatus = '0'; break;
                case Gradient.TympWidth: gradientStatus = '1'; break;
                case Gradient.Ratio: gradientStatus = '2'; break;
            }
            var firstItem = firstDataGroup.Items.FirstOrDefault();
            var ecv = firstItem == null ? 0 : firstItem.Volume;
            // ECV is multiplied by 1000 and truncated: a volume of 1.25 gives 1250, written in a
            // 6-wide field.
            ecvCi = FormatToLength((int)(ecv * 1000), 6, ' ');
            // Caps the count at three, the number of curves the loop below handles; the count is
            // computed again once the lines are built.
            numberOfLines = Math.Min(firstDataGroup.Items.Count(), 3);
            var YAxisScaling = firstDataGroup.DataScaling.YAxisScaling;
            // The scale index comes from the maximum of the group's Y axis scaling.
            yAxisScale = YAxisScale.GetScaleIndex(YAxisScaling.Max);
            lineData = new List<TympDiagnosticLine>();

            // Any pressure range other than Normal is coded '1'.
            var highlowContext = firstDataGroup.PressureRange == PressureRange.Normal ? '0' : '1';
            // Only the first character of the invariant sweep rate text is used. A first character
            // of '5' gives factor '1', '2' gives '2', '1' gives '0' and '0' gives '3', and any
            // other leaves a space. So a rate written as 50 and one written as 5 map alike.
            var sweepRate = firstDataGroup.SweepRate.ToString(CultureInfo.InvariantCulture)[0];
            var sweepFactor = ' ';
            switch (sweepRate)
            {
                case '0':
                    sweepFactor = '3';
                    break;
                case '1':
                    sweepFactor = '0';
                    break;
                case '2':
                    sweepFactor = '2';
                    break;
                case '5':
                    sweepFactor = '1';
                    break;
            }

            if (firstItem != null && firstDataGroup.Items.Any())
            {
                var maxCount = firstDataGroup.Items.Count();
                var admittance = firstDataGroup.Admittance;
                // The status comes from the first mapper entry whose Item1 equals the group's
                // admittance, or is the default when none matches. It is passed for both status
                // arguments of every line.
                var admittanceStatus = AdmittanceStatusMapper.Where(tuple => Equals(tuple.Item1, admittance)).Select(tuple => tuple.Item2).FirstOrDefault();

                for (int i = 0; i < 3; i++)
				{
                    // Stops early when the group has fewer than three curves.
                    if (maxCount <= i)
                        break;

                    var data = firstDataGroup.Items[i];
                    double? gradientResult = null;
                    switch (gradient)
                    {
                        case Gradient.Off:
                            gradientResult = null;
                            break;
                        case Gradient.TympWidth:
                            gradientResult = data.PressureGradient;
                            break;
                        case Gradient.Ratio:
                            gradientResult = data.VolumeGradient;
                            break;
                    }
                    // Compliance comes from the first peak measured at the group's admittance;
                    // with no such peak it stays null.
                    var peakValue = data.Peaks.FirstOrDefault(x => x.Admittance == admittance);
                    double? compliance = null;
                    if (peakValue != null)
                    {
                        var peak = PointConverters.ToPeak(peakValue.Value);
                        compliance = peak.Compliance;
                    }
                    // Line numbers passed to each line start at 1.
                    lineData.Add(new TympDiagnosticLine(data, i+1 , admittanceStatus, admittanceStatus, ecv, gradientResult, compliance, highlowContext, sweepFactor, true));
                }

                // The header counts only the lines that write text; a curve without peaks writes none.
                numberOfLines = lineData.Count(line => line.GetMessagePart() != null);

                if (firstDataGroup.Items != null)
                {
                    // The graph messages cover every item of the group, not only the three lines,
                    // and the EndOfSummaryMessage is added after them.
                    XyGraphicalMessges.AddRange(XyGraphicalMessage.BuildXyGraphicalMessages(firstDataGroup.Items, 0, TestNumber, admittanceStatus));
                    XyGraphicalMessges.Add(new EndOfSummaryMessage());
                }
            }

			// Without reflex data sets the constructor stops here, and the six reflex characters
			// keep their default value.
			if (!screenerData.ReflexDataSets.Any())
				return;

			autoStart = '0';
			// Both ears start as None, so when no reflex is found the ear comparison below treats
			// them as equal.
			var stimulusEar1 = StimulusEar.None;
			var stimulusEar2 = StimulusEar.None;
			// Null and empty reflex data sets are dropped before the first and second are chosen.
			var reflexDataSets = screenerData.ReflexDataSets.ToList().FindAll(x => x != null && x.Any());
			// Both results start as the code GetReflexResult gives for DNT and are replaced only
			// when a matching reflex group is found.
			reflexData1 = GetReflexResult(ReflexResult.DNT);
			reflexData2 = GetReflexResult(ReflexResult.DNT);
			if (reflexDataSets.Count > 0)
			{
				var reflex1 = reflexDataSets[0].FirstOrDefault();
				ReflexDataGroup reflex2 = null;
				if (reflexDataSets.Count > 1)
				{
					reflex2 = reflexDataSets[1].FirstOrDefault();
				}

				// The second reflex is read only when a first one exists; with no second reflex,
				// the second frequency is '-'.
				if (reflex1 != null)
				{
					stimulusEar1 = reflex1.StimulusEar;
					reflexData1 = GetReflexResult(reflex1.ReflexResult);
					reflexFrequency1 = GetScreenerActivatorStimulus(reflex1.Stimulus);

					if (reflex2 != null)
					{
						stimulusEar2 = reflex2.StimulusEar;
						reflexData2 = GetReflexResult(reflex2.ReflexResult);
						reflexFrequency2 = GetScreenerActivatorStimulus(reflex2.Stimulus);
					}
					else
					{
						reflexFrequency2 = '-';
					}
				}
			}
			
			// When the two ears match, or the second result is the DNT code, the type comes from
			// the first ear: Ipsi gives '1', Contra gives '2', and anything else gives '0' with
			// the second frequency set to '-'. For example, a first reflex Ipsi and a second
			// Contra with result Yes have different ears and a tested second result, so they take
			// the else branch.
			if (stimulusEar1 == stimulusEar2 || reflexData2 == GetReflexResult(ReflexResult.DNT))
			{
				switch (stimulusEar1)
				{
					case StimulusEar.Ipsi:
						reflexType = '1';
						break;
					case StimulusEar.Contra:
						reflexType = '2';
						break;
					default:
						reflexType = '0';
						reflexFrequency2 = '-';
						break;
				}
			}
			else
			{
				// Differing ears with a tested second result are reported as type '3', with the
				// second frequency written as '-'.
				reflexType = '3';
				reflexFrequency2 = '-';
			}
        }

        /// <summary>
        /// Maps a reflex result to its code character: '2' for no reflex, '3' for present, '4'
        /// (not tested) for an error, and '-' for anything else.
        /// </summary>
        private char GetReflexResult(ReflexResult reflexResult)
        {
            switch (reflexResult)
            {
                case ReflexResult.NR:
                    return '2';
                case ReflexResult.Yes:
                    return '3';
                case ReflexResult.Error:
                    return '4';
            }

            return '-';
        }

        public static IEnumerable<TympStarMessageCommon> CreateMessages(Client client)
        {
            // Returns null when the session has no screener data set; otherwise there is one
            // message per entry, in set order.
            var screenerTestDataSet = client.Session.ScreenerTestDataSet;
            if (screenerTestDataSet == null)
                return null;

            var messages = new List<TympStarMessageCommon>();
            foreach (var data in screenerTestDataSet)
            {
                var message = new ScreenerMessage(client, data);
                messages.Add(message);
            }

            return messages;
        }

        public override string GetMessagePart()
        {
            var part = base.GetMessagePart();

            // The probe tone is written as its integer value in a 2-wide field, and the start
            // pressure in a 4-wide field.
            part += FormatToLength((int)probeTone, 2, ' ');
            part += FormatToLength(startPressure, 4, ' ');
            // Baseline compensation is written as '1' or '0', followed by the gradient character
            // and the ECV text built in the constructor.
            part += (baselineStatus ? '1' : '0');
            part += gradientStatus;
            part += ecvCi;
            part += FormatToLength(numberOfLines, 1, ' ');
            part += FormatToLength(yAxisScale, 1, ' ');
            part += FormatToLength(cursorXValue, 5, '-');

            // Line parts are appended in list order, and the six reflex characters follow them.
            if (lineData != null)
                part = lineData.Aggregate(part, (current, line) => current + line.GetMessagePart());

            part += reflexType;
            part += reflexFrequency1;
            part += reflexFrequency2;
            part += autoStart;
            part += reflexData1;
            part += reflexData2;

            return AddTail(part);
        }
    }
}
