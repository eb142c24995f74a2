/*
 * Turns one tympanometry test into the fixed-width trace-line text of the tympanogram section,
 * marked 6.16.2 in the field comments. The constructor picks a peak by admittance, derives its
 * compliance, optionally subtracts ecv, and stores the rounded values and status characters.
 * GetMessagePart only concatenates them in a fixed order. When the data is null or has no peaks,
 * nothing is stored and GetMessagePart returns null.
 */
namespace ValbeLia.GalvoTor.Facades.TympStar
{
    using System;
    using System.Linq;
    using ValbeLia.IxtadorTympanometry.Domain.Model;
    using Instruments.Tympanometers.TympStarPro.Xml.One_One;

    /// <summary>
    /// Defines tympanogram data.
    /// </summary>
    public class TympDiagnosticLine
    {
        //--------------------------
        // Constants and fields
        //--------------------------
        private readonly string lineDataHeader;
        private readonly double? cursorYValue;
        private readonly char admittanceStatus;
        private readonly char pressureRangeStatus;
        private readonly char pressureRateStatus;
        private readonly double? peakComplianceData;
        private readonly double? peakPressureData;
        private readonly char sweepDirectionStatus;
        private readonly double? gradientData;

        //--------------------------
        // Constructors
        //--------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="TympDiagnosticLine"/> class.
        /// </summary>
        /// <param name="tympanometryData">The test data.</param>
        /// <param name="lineIndex">Index of the line.</param>
        /// <param name="admittance">The admittance.</param>    
        public TympDiagnosticLine(TympanometryData tympanometryData,
            int lineIndex, AdmittanceStatus admittance, AdmittanceStatus admittanceForComplianceCalculation, double ecv, double? gradient, double? cursorY, char pressureRange, char pressureRate, bool compenstated)
        {
            // The early return leaves the header null, which GetMessagePart uses as its signal to
            // return null.
            if (tympanometryData == null || tympanometryData.Peaks.Any() == false)
            {
                return;
            }

            this.lineDataHeader = $"L{lineIndex}";

            this.admittanceStatus = TympStarMessageBase.AdmittanceMapper.Where(tuple => Equals(tuple.Item1, admittance)).Select(tuple => tuple.Item2).FirstOrDefault();
            PointConverters.Peak peak;
            // Peaks are indexed by admittance moniker: "Y" reads index 0 and uses the compliance
            // as is, "B" reads index 1 scaled by the sine of the phase, and "G" reads index 2
            // scaled by the cosine. The B and G paths need at least three peaks.
            if (admittance.Moniker == "Y")
            {
                peak = PointConverters.ToPeak(tympanometryData.Peaks[0].Value);
            }
            else if (admittance.Moniker == "B")
            {
                peak = PointConverters.ToPeak(tympanometryData.Peaks[1].Value);
                // 0.017453292519943295 is π/180, so Phase is taken in degrees. For example,
                // compliance 0.8 at 30° gives 0.8 × 0.5 = 0.4.
                peak.Compliance = peak.Compliance * Math.Sin(peak.Phase * 0.017453292519943295);
            }
            else if (admittance.Moniker == "G")
            {
                peak = PointConverters.ToPeak(tympanometryData.Peaks[2].Value);
                peak.Compliance = peak.Compliance * Math.Cos(peak.Phase * 0.017453292519943295);
            }
            else
            {
                // Any other moniker falls back to admittanceForComplianceCalculation: B takes the
                // sine path, and anything else takes the cosine path.
                if (admittanceForComplianceCalculation.Equals(AdmittanceStatus.B))
                {
                    peak = PointConverters.ToPeak(tympanometryData.Peaks[1].Value);
                    peak.Compliance = peak.Compliance * Math.Sin(peak.Phase * 0.017453292519943295);
                }
                else
                {
                    peak = PointConverters.ToPeak(tympanometryData.Peaks[2].Value);
                    peak.Compliance = peak.Compliance * Math.Cos(peak.Phase * 0.017453292519943295);
                }
            }

            this.pressureRangeStatus = pressureRange;
            this.pressureRateStatus = pressureRate;

            // ecv is subtracted before scaling, so compliance 0.9 with an ecv of 0.3 is stored as
            // 600.
            if (compenstated)
            {
                peak.Compliance -= ecv;
            }
    
            // Compliance is stored ×1000 and rounded to a whole number; for example, 0.4567
            // becomes 456.7 and then 457.
            this.peakComplianceData = Math.Round(peak.Compliance * 1000);

            this.peakPressureData = peak.Pressure;

            // Writes '0' only for PositiveToNegative sweeps; every other direction writes '1'.
            this.sweepDirectionStatus = (tympanometryData.TestDirection == TestDirection.PositiveToNegative ? '0' : '1');
            this.gradientData = gradient;
        }

        //--------------------------
        // Methods
        //--------------------------
        /// <summary>
        /// Gets the message part.
        /// </summary>
        public string GetMessagePart()
        {
            // Null when the constructor had no usable peaks.
            if (lineDataHeader == null)
            {
                return null;
            }

            //6.16.2 Trace line data
            //------------------------

            //Headline
            var mess = lineDataHeader

                       //Cursor Y-value limit
                       + TympStarMessageBase.FormatToLength(this.cursorYValue.HasValue ? (this.cursorYValue * 1000) : (double?)null, 6, '-')

                       //Admittance Status
                       + this.admittanceStatus

                       //Pressure Range Status
                       + this.pressureRangeStatus

                       //Pressure Rate Status
                       + this.pressureRateStatus

                       //Peak Compliance
                       + TympStarMessageBase.FormatToLength(this.peakComplianceData, 6, '-')

                       //Peak Pressure
                       + TympStarMessageBase.FormatToLength(this.peakPressureData, 4, '-')

                       //Sweep Direction Status
                       + this.sweepDirectionStatus

                       //Middle Ear Compliance Gradient
                       + TympStarMessageBase.FormatToLength(this.gradientData, 3, '-');

            return mess;
        }
    }
}
