using System;
using System.Linq;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;

namespace ValbeLia.GalvoTor.Facades.TympStar
{
	internal class EtfIntactLine
	{
	    private readonly string lineDataHeader;
		private readonly double? cursorYValue;
		private readonly char admittanceStatus;
		private readonly char pressureRangeStatus;
		private readonly char pressureRateStatus;
		private readonly double? peakComplianceData;
		private readonly double? peakPressureData;
		private readonly char sweepDirectionStatus;
	    private readonly int lineIndex;

        public EtfIntactLine(EtfIntactData tympanometryData, int lineIndex, AdmittanceStatus admittance, 
            double ecv, double? cursorY, char pressureRange, char pressureRate, bool compenstated)
		{
			// Without data or peaks every field keeps its default, so lineDataHeader stays null
			// and GetMessagePart writes nothing for this line.
			if (tympanometryData == null || !tympanometryData.Peaks.Any())
						return;

		    this.lineIndex = lineIndex;
            lineDataHeader = $"L{lineIndex}";
			cursorYValue = cursorY;
            // Takes the status character paired with this admittance in AdmittanceMapper; with no
            // match it is the default char '\0'.
            admittanceStatus = TympStarMessageBase.AdmittanceMapper
		        		.Where(tuple => Equals(tuple.Item1, admittance))
		        		.Select(tuple => tuple.Item2)
		        		.FirstOrDefault();
			pressureRangeStatus = pressureRange;
			pressureRateStatus = pressureRate;

		    PointConverters.Peak peak = PointConverters.ToPeak(tympanometryData.Peaks[0].Value);

			// Compensated groups subtract ecv from the peak compliance before scaling, e.g. 1.25 -
			// 0.80 = 0.45.
			if(compenstated)
                peak.Compliance -= ecv;
            
			// Scales to thousandths and rounds: 0.4567 becomes 457.
			peakComplianceData = Math.Round(peak.Compliance*1000);
			peakPressureData = peak.Pressure;

            // Writes '0' for a negative-to-positive sweep and '1' for any other direction.
            sweepDirectionStatus = tympanometryData.TestDirection == TestDirection.NegativeToPositive ? '0' : '1';
		}

		public string GetMessagePart()
		{
			if(lineDataHeader == null)
                return null;

			// The cursor value is scaled by 1000 like the compliance, and a null cursor stays null
			// through the lifted multiplication. The line ends with the sweep direction and three
			// dashes.
			return lineDataHeader + TympStarMessageBase.FormatToLength(cursorYValue*1000, 6, '-') + 
				(lineIndex == 1 ? admittanceStatus : '-') + 
				(lineIndex == 1 ? pressureRangeStatus : '-') + 
				(lineIndex == 1 ? pressureRateStatus : '-') + 
				TympStarMessageBase.FormatToLength(peakComplianceData, 6, '-') + TympStarMessageBase.FormatToLength(peakPressureData, 4, '-') +
				sweepDirectionStatus + "---";
		}
	}
}
