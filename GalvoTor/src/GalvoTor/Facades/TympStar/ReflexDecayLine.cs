/*
 * Formats the single reflex decay line of a TympStar message as fixed-width text. The constructor
 * takes the group's first ReflexDecayData and copies its stimulus, timing, pressure and intensity
 * settings. It turns the item's peak into an amplitude by parsing it with
 * PointConverters.ToReflexPoint and passing the impedance and phase to ImmittanceCalculator.
 * GetMessagePart returns null when the constructor returned early. Otherwise it joins the fields,
 * with '-' fillers for the slots this line leaves empty.
 */
using System.Linq;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using Stimulus = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Stimulus;
using StimulusEar = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar;

namespace ValbeLia.GalvoTor.Facades.TympStar
{
	class ReflexDecayLine
    {
        private readonly string lineDataHeader;
        private readonly double? cursorYValue;
        private readonly char admittanceStatus;
        private readonly StimulusEar stimeulusEarStatus;
        private readonly int onTime;
        private readonly Stimulus activatorStimulus;

        private readonly int clickRate;
        private readonly double pressure;
        private readonly string numberOfTraces;
        private readonly char intensityUnit;

        private readonly double trace1Intensity;
        private readonly double trace1Amplitude;

        private readonly double decay50Time;

	    public ReflexDecayLine(ReflexDecayDataGroup reflexGroup, int lineIndex, AdmittanceStatus admittance)
	    {
			// A null group, or a group without items, leaves lineDataHeader null, so the line
			// writes nothing.
			if(reflexGroup == null)
                return;

            // NOTE: Given that the TS interface shows only one decay graph anyway, and that reflexGroup.Items.Length is 1 with the data we 
            // have on hand, just implement based on the logic of using exactly one ReflexDecayData and set the default number of traces to "1".
            ReflexDecayData firstReflexDecayData = reflexGroup.Items.FirstOrDefault();
            if (firstReflexDecayData == null)
                return;

            lineDataHeader = $"L{lineIndex}";
            
            // Takes the status character paired with the admittance in AdmittanceMapper, or '\0'
            // when none matches.
            admittanceStatus = TympStarMessageBase.AdmittanceMapper
                .Where(tuple => Equals(tuple.Item1, admittance))
                .Select(tuple => tuple.Item2)
                .FirstOrDefault();
            stimeulusEarStatus = firstReflexDecayData.StimulusEar;
            onTime = firstReflexDecayData.OnTime;
            activatorStimulus = firstReflexDecayData.Stimulus;
            clickRate = reflexGroup.ClickRate;
            pressure = firstReflexDecayData.Pressure;

            numberOfTraces = "1";
            // An external stimulus reports intensity unit '2'; every other stimulus reports '0'.
            intensityUnit = activatorStimulus.EqualsOneOf(Stimulus.External) ? '2' : '0';

            PointConverters.ReflexTracePoint trace1Point = PointConverters.ToReflexPoint(firstReflexDecayData.Peak);
            // Requires the peak string to parse into four numeric fields, because the parsed point
            // is used directly. Its impedance and phase are combined for the requested admittance.
            double trace1ReflexPointImmittance = ImmittanceCalculator.GetImmittance(trace1Point.Impedance, trace1Point.Phase, admittance);

            trace1Intensity = firstReflexDecayData.IntensityLevel;
            // The amplitude stays in the unit ImmittanceCalculator returns; GetMessagePart scales
            // it by 1000, so 0.5 becomes 500 before formatting.
            trace1Amplitude = trace1ReflexPointImmittance;
		}

        public string GetMessagePart()
        {
            if(lineDataHeader == null)
                return null;

            // After the header come cursor Y in 6 characters, admittance status, stimulus-ear
            // status and a '-', then on-time in 5, seven filler dashes, activator stimulus code in
            // 2, click rate in 3 and two dashes. Next are pressure in 4, trace count, intensity
            // unit, intensity in 3 and amplitude in 6. A negative decay time writes "NA" padded
            // left to 5 characters, and fifteen dashes close the line.
            return lineDataHeader + TympStarMessageBase.FormatToLength(cursorYValue, 6, '-') +
                   admittanceStatus + TympStarMessageBase.GetStimulusEarStatus(stimeulusEarStatus) + "-" +
                   TympStarMessageBase.FormatToLength(onTime, 5, ' ') + "-----" + "--" + TympStarMessageBase.FormatToLength(TympStarMessageBase.GetActivatorStimulus(activatorStimulus), 2, ' ') +
                   TympStarMessageBase.FormatToLength(clickRate, 3, ' ') + "--" + TympStarMessageBase.FormatToLength(pressure, 4, ' ') + numberOfTraces + intensityUnit +
                   TympStarMessageBase.FormatToLength(trace1Intensity, 3, ' ') + TympStarMessageBase.FormatToLength(trace1Amplitude * 1000, 6, ' ') +
                   (decay50Time < 0 ? TympStarMessageBase.FormatPadLeft("NA", 5) : TympStarMessageBase.FormatToLength(decay50Time, 5, ' ')) +
                   "-----" + "-----" + "-----";
        }
	}
}
