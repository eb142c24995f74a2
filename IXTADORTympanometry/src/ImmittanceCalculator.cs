/*
 * Converts tympanometry readings stored as a magnitude (Y) plus a phase in degrees into admittance
 * components: B is magnitude times the sine of the phase, G is magnitude times the cosine, and any
 * other status keeps the magnitude. The public GetImmittance overloads dispatch on
 * AdmittanceStatus to private Y, B and G helpers. Each helper reads the first peak of its
 * component and, when baseline is On, subtracts an offset taken from either the first or the last
 * curve point, as chosen by IsC1CalculateFromFirstPoint. ConfigureTspLineAdmittance and
 * ConvertDataPoints apply the same conversion point by point, and FindYValue reads Y at an integer
 * pressure.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ValbeLia.IxtadorTympanometry.Domain
{
    public class ImmittanceCalculator
    {
        #region Private members
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Methods
        /// <summary>
        /// Calculates the immittance for a certain admittance status
        /// </summary>
        public static double GetImmittance(double immittance, double phase, AdmittanceStatus admittanceStatus)
        {
            // Any status other than B or G, including Y and Bg, returns the magnitude unchanged;
            // for example, magnitude 2 at phase 30 under B gives 2 × sin(30°) = 1.0.
            double value = immittance;
            if (Equals(admittanceStatus, AdmittanceStatus.B))
            {
                value = CalculateB(immittance, phase);
            }
            else if (Equals(admittanceStatus, AdmittanceStatus.G))
            {
                value = CalculateG(immittance, phase);
            }
            return value;
        }

        /// <summary>
        /// Gets the Immittance from a diagnostic line currently under view for a specified admittance status
        /// </summary>
        public static double GetImmittance(DiagnosticLine line, global::ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus admittance,
            OnOff baselineStatus, ProbeTone probeTone, BaselineConfiguration baselineConfig)
        {
            // An empty curve returns 0 here, before any helper calls First() on the points.
            if (!line.XyPairs.Any())
                return 0D;

            if (Equals(admittance, AdmittanceStatus.Y))
            {
                return GetYImmitance(line, baselineStatus, probeTone, baselineConfig);
            }
            else if (Equals(admittance, AdmittanceStatus.B))
            {
                return GetBImmitance(line, baselineStatus, probeTone, baselineConfig);
            }
            else if (Equals(admittance, AdmittanceStatus.G))
            {
                return GetGImmitance(line, baselineStatus, probeTone, baselineConfig);
            }
            // Statuses other than Y, B and G, such as Bg, give 0.
            return 0D;
        }

        /// <summary>
        /// Gets Immittance from XyPairs Data GiVEN Admittance Status
        /// </summary>
        public static double GetImmittance(ObservableCollection<XyPair> xyPairs, ObservableCollection<TympanometryPeak> peaks,
            AdmittanceStatus admittance, OnOff baselineStatus, ProbeTone probeTone, BaselineConfiguration baselineConfig)
        {
            // Null and empty collections both return 0, so the helpers below can call First()
            // without checking.
            if (xyPairs == null)
            {
                return 0D;
            }
            if (xyPairs.Count == 0)
            {
                return 0D;
            }
            if (Equals(admittance, AdmittanceStatus.Y))
            {
                return GetYImmitance(xyPairs, peaks, baselineStatus, probeTone, baselineConfig);
            }
            else if (Equals(admittance, AdmittanceStatus.B))
            {
                return GetBImmitance(xyPairs, peaks, baselineStatus, probeTone, baselineConfig);
            }
            else if (Equals(admittance, AdmittanceStatus.G))
            {
                return GetGImmitance(xyPairs, peaks, baselineStatus, probeTone, baselineConfig);
            }
            return 0D;
        }

        /// <summary>
        /// Configure a diagnostic line with Admittance settings, from Impedance/Phase data
        /// </summary>
        public static DiagnosticLine ConfigureTspLineAdmittance(DiagnosticLine line, global::ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus admittance,
            OnOff baseLineStatus, Ear ear, bool isOffsetCalculateFromFirstPoint)
        {
            List<XyPair> xyPairs = line.XyPairs.ToList();
            // Bg passes this check, but the scalar conversion changes only B and G, so Bg points
            // keep their raw magnitudes.
            if (!xyPairs.Any() ||
                !ObjectUtil.EqualsOneOf(admittance, AdmittanceStatus.Y, AdmittanceStatus.B, AdmittanceStatus.G, AdmittanceStatus.Bg))
            {
                // An unusable input yields null rather than an empty line.
                return null;
            }

            // get the baseline offset p1- (match tympBase at lower pressure 
            XyPair pairOffset = xyPairs.First();
            if (!isOffsetCalculateFromFirstPoint)
            {
                pairOffset = xyPairs.Last();
            }
            double baselineOffset = 0;
            if (Equals(baseLineStatus, OnOff.On))
            {
                // The offset is the absolute converted value of the chosen end point. If the first
                // point's B is 0.3, every point drops by 0.3 and that point becomes 0; if it is
                // -0.3, that point becomes -0.6.
                baselineOffset = Math.Abs(GetImmittance(pairOffset.Y, pairOffset.Phase, admittance));
            }

            // compute corrected immittance
            ObservableCollection<XyPair> pairs = new ObservableCollection<XyPair>();
            foreach (XyPair xyPair in xyPairs)
            {
                double immittance = GetImmittance(xyPair.Y, xyPair.Phase, admittance) - baselineOffset;
                // The new pairs carry only X and the converted Y; Phase is left unset.
                pairs.Add(new XyPair { X = xyPair.X, Y = immittance });
            }

            // A new line is built, and the input line is not modified.
            DiagnosticLine convertedLine = new DiagnosticLine();
            convertedLine.Add(pairs);
            return convertedLine;
        }

        /// <summary>
        /// Gets the Offset Point that is used for shifting the rest points to zero 
        /// </summary>
        public static XyPair GetOffsetPoint(DiagnosticLine line, ProbeTone probeTone,
            BaselineConfiguration baselineConfig)
        {
            return GetOffsetPoint(new ObservableCollection<XyPair>(line.XyPairs), probeTone, baselineConfig);
        }

        public static XyPair GetOffsetPoint(ObservableCollection<XyPair> xyPairs, ProbeTone probeTone,
            BaselineConfiguration baselineConfig)
        {
            // This call accepts an empty collection because IsC1CalculateFromFirstPoint checks
            // Count itself. The helpers in this class only reach here with a non-null config and
            // probe tone.
            bool isFromFirstPoint = IsC1CalculateFromFirstPoint(xyPairs, baselineConfig, probeTone);
            // Empty input gives null. The helpers are only called with non-empty points by the
            // public overloads.
            if (!xyPairs.Any())
            {
                return null;
            }

            if (!isFromFirstPoint)
            {
                return xyPairs.Last();
            }

            return xyPairs.First();
        }

        /// <summary>
        /// if p=negative(tail) and first pressure >0 ,from LAST point ,
        /// or if p=positive(tail) and first pressure &lt;0                ,from LAST point ,
        /// or (if header baseline are auto) &amp; (first is 1000Hz) and first pressure >0, from LAST point,
        /// and even if none of the above exist (default),its from FIRST point.
        /// </summary>
        /// <returns>If "false", it is taken from the last point, if "true" - from the first point</returns>
        public static bool IsC1CalculateFromFirstPoint(ObservableCollection<XyPair> xyPairs,
            BaselineConfiguration baselineConfig,
            ProbeTone probeTone)
        {
            // The first point is the default, and only the three branches below can switch to the
            // last point.
            bool isFromFirstPoint = true;

            // baselineConfig must not be null, because Equals is called on it.
            if (baselineConfig.Equals(global::ValbeLia.IxtadorTympanometry.Domain.Model.BaselineConfiguration.NegativeTail))
            {
                // Only the sign of the first point's X matters. A first X of exactly 0 never
                // switches; for example, NegativeTail with a first X of 200 uses the last point.
                if (xyPairs.ToList().Count > 0 && xyPairs.ToList()[0].X > 0)
                {
                    isFromFirstPoint = false;
                }
            }
            else if (baselineConfig.Equals(global::ValbeLia.IxtadorTympanometry.Domain.Model.BaselineConfiguration.PositiveTail))
            {
                if (xyPairs.ToList().Count > 0 && xyPairs.ToList()[0].X < 0)
                {
                    isFromFirstPoint = false;
                }
            }
            else if (baselineConfig.Equals(global::ValbeLia.IxtadorTympanometry.Domain.Model.BaselineConfiguration.Auto) &&
                probeTone.Equals(global::ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone.Hz1000))
            {
                if (xyPairs.ToList().Count > 0 && xyPairs.ToList()[0].X > 0)
                {
                    isFromFirstPoint = false;
                }
            }
            return isFromFirstPoint;
        }

        private static double GetYImmitance(DiagnosticLine line, OnOff baselineStatus, ProbeTone probeTone,
            BaselineConfiguration baselineConfig)
        {
            return GetYImmitance(new ObservableCollection<XyPair>(line.XyPairs),
                line.Peaks, baselineStatus, probeTone, baselineConfig);
        }

        private static double GetYImmitance(ObservableCollection<XyPair> xyPairs, IEnumerable<TympanometryPeak> peaks,
            OnOff baselineStatus, ProbeTone probeTone, BaselineConfiguration baselineConfig)
        {
            // When config or tone is null, the first point supplies the offset.
            double offsetForYIm = xyPairs.First().Y;
            if (
                baselineConfig != null && probeTone != null)
            {
                XyPair offsetPoint = GetOffsetPoint(xyPairs, probeTone, baselineConfig);
                offsetForYIm = offsetPoint.Y;
            }

            // The Y peak's Impedance is used as is, with no phase conversion.
            TympanometryPeak peakYIm = peaks.FirstOrDefault(x => x.Admittance.Equals(AdmittanceStatus.Y));

            // With no Y peak, the result is just minus the offset when baseline is On.
            double immittance = peakYIm != null ? peakYIm.Impedance : 0;

            // Worked example: peak 1.2 with an offset point whose Y is -0.2 and baseline On gives
            // 1.2 − 0.2 = 1.0.
            double offset = Equals(baselineStatus, OnOff.On) ? Math.Abs(offsetForYIm) : 0D;

            return immittance - offset;
        }

        private static double GetBImmitance(DiagnosticLine line, OnOff baselineStatus, ProbeTone probeTone,
            BaselineConfiguration baselineConfig)
        {
            return GetBImmitance(new ObservableCollection<XyPair>(line.XyPairs), line.Peaks, baselineStatus, probeTone,
                baselineConfig);
        }

        private static double GetBImmitance(ObservableCollection<XyPair> xyPairs, IEnumerable<TympanometryPeak> peaks,
            OnOff baselineStatus, ProbeTone probeTone, BaselineConfiguration baselineConfig)
        {
            TympanometryPeak peakB = peaks.FirstOrDefault(x => x.Admittance.Equals(AdmittanceStatus.B));

            // A missing B peak returns 0 with no offset subtracted, unlike the Y path.
            if (peakB == null)
                return 0;

            double immittance = CalculateB(peakB.Impedance, peakB.Phase);

            double impedance = xyPairs.First().Y;
            double phase = xyPairs.First().Phase;
            if (
                baselineConfig != null && probeTone != null)
            {
                XyPair offsetPoint = GetOffsetPoint(xyPairs, probeTone, baselineConfig);

                impedance = offsetPoint.Y;
                phase = offsetPoint.Phase;
            }

            // The offset converts the end point by its own phase. Peak 1.0 at 90° gives B 1.0, and
            // an end point of 0.4 at 30° gives an offset of 0.2, so the result is 0.8.
            double offset = Equals(baselineStatus, OnOff.On) ? Math.Abs(CalculateB(impedance, phase)) : 0D;

            return immittance - offset;
        }

        private static double GetGImmitance(DiagnosticLine line, OnOff baselineStatus, ProbeTone probeTone,
            BaselineConfiguration baselineConfig)
        {
            return GetGImmitance(new ObservableCollection<XyPair>(line.XyPairs), line.Peaks, baselineStatus, probeTone,
                baselineConfig);
        }

        private static double GetGImmitance(ObservableCollection<XyPair> xyPairs, IEnumerable<TympanometryPeak> peaks,
            OnOff baselineStatus, ProbeTone probeTone, BaselineConfiguration baselineConfig)
        {
            TympanometryPeak peakG = peaks.FirstOrDefault(x => x.Admittance.Equals(AdmittanceStatus.G));
            // A missing G peak returns 0 without subtracting any offset.
            if (peakG == null)
                return 0;

            double immittance = CalculateG(peakG.Impedance, peakG.Phase);

            double impedance = xyPairs.First().Y;
            double phase = xyPairs.First().Phase;

            if (baselineConfig != null && probeTone != null)
            {
                XyPair offsetPoint = GetOffsetPoint(xyPairs, probeTone, baselineConfig);

                impedance = offsetPoint.Y;
                phase = offsetPoint.Phase;
            }
            // This mirrors the B path with cosine. An end point of 0.4 at 60° gives an offset of
            // 0.2.
            double offset = Equals(baselineStatus, OnOff.On) ? Math.Abs(CalculateG(impedance, phase)) : 0D;

            return immittance - offset;
        }

        private static double CalculateB(double imp, double phase)
        {
            // The phase is in degrees and is converted to radians before the sine.
            return imp * Math.Sin(phase * (Math.PI / 180.0));
        }

        private static double CalculateG(double imp, double phase)
        {
            // The phase is converted from degrees to radians before the cosine.
            return imp * Math.Cos(phase *(Math.PI / 180.0));
        }

        public static List<XyPair> ConvertDataPoints(IEnumerable<XyPair> yImmitancePoints, AdmittanceStatus admittance)
        {
            // Phase is kept on each result, and no baseline offset is applied, unlike
            // ConfigureTspLineAdmittance.
            return yImmitancePoints
                .Select(point => new XyPair(point.X, GetImmittance(point.Y, point.Phase, admittance), point.Phase)).ToList();
        }

        public static double GetYValueForTSClassic(IEnumerable<XyPair> dataPoints, int x)
        {
            // This variant rejects x ≤ 0 with NaN.
            return x <= 0 ? double.NaN : FindYValue(dataPoints, x);
        }

        public static double GetYValueForTSPro(IEnumerable<XyPair> dataPoints, int x)
        {
            // This variant accepts x = 0 and rejects only negative x.
            return x < 0 ? double.NaN : FindYValue(dataPoints, x);
        }

        private static double FindYValue(IEnumerable<XyPair> dataPoints, int x)
        {
            List<XyPair> lstDataPoints = dataPoints.ToList();
            // X is truncated toward zero, so both 10.4 and 10.9 match 10, and the later point in
            // list order wins.
            XyPair pair = lstDataPoints.FindAll(p => ((int)p.X) == x).LastOrDefault();
            if (pair != null)
            {
                return pair.Y;
            }
            // Interpolation uses the last point below x and the first point above it, in list
            // order. With (8, 1.0) and (12, 2.0), x = 10 gives 1.0 + 1.0 × 2 / 4 = 1.5.
            XyPair tempLastPair = lstDataPoints.LastOrDefault(pair1 => pair1.X < x);
            XyPair tempFirstPair = lstDataPoints.FirstOrDefault(pair1 => pair1.X > x);
            if (tempLastPair != null && tempFirstPair != null)
            {
                return ((tempFirstPair.Y - tempLastPair.Y) * (x - tempLastPair.X) / (tempFirstPair.X - tempLastPair.X)) + tempLastPair.Y;
            }
            // NaN means x lies outside the data on at least one side.
            return double.NaN;
        }
        #endregion
    }
}
