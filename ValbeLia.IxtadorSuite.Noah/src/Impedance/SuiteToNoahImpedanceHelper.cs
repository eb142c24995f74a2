/*
 * Turns tympanometry measurements into fixed-size curve and value objects for export: compliance
 * curves from pressure sweeps, reflex curves from reflex and decay tests, and scaled integer
 * compliance values. Each curve builder copies or references the input points and chooses a peak
 * or other key points to keep. It then thins the rest with GetPointStepValue and writes the
 * survivors into a preallocated array, leaving unused slots null. Compliance values are stored as
 * invariant-culture integer strings scaled by 100, and GetCompliance reverses that scaling. The
 * helpers hold no shared mutable state; only the constant limits and the unit map are shared.
 */
#region Using Directives

using System;
using System.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;
using DecayTympanometry = ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DecayTympanometry;

#endregion

namespace ValbeLia.IxtadorSuite.Noah.Impedance
{
    using Util = ValbeLia.IxtadorTympanometry.Domain.Util;

    public static class SuiteToNoahImpedanceHelper
    {
        #region properties

        //Values taken from AMMGR
        public const int MaxTympanogramTests = 3;
        /// <summary>
        /// These limits size the output arrays; the curve builders stop writing once an array is
        /// full.
        /// </summary>
        public const int MaxReflexTests = 16;
        public const int MaxPressurePoints = 200;
        public const int MaxReflexPoints = 128;
        public const int MaxComplianceCurvePoints = 250;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps domain units to export units. Both Mmho and MlMmho map to MilliMho, so the reverse
        /// lookup is not one-to-one.
        /// </summary>
        private static readonly Tuple<Unit, Unit_Type>[] UnitTypeMap =
        {
            new Tuple<Unit, Unit_Type>(Unit.CubicCentimeter, Unit_Type.CubicCentimetrer),
            new Tuple<Unit, Unit_Type>(Unit.DaPa, Unit_Type.DekaPascal),
            new Tuple<Unit, Unit_Type>(Unit.Ml, Unit_Type.MilliLiter),
            new Tuple<Unit, Unit_Type>(Unit.MlMmho, Unit_Type.MilliMho),
            new Tuple<Unit, Unit_Type>(Unit.Mmho, Unit_Type.MilliMho)
        };

        #endregion

        #region static methods

        /// <summary>
        /// Builds a compliance curve from a diagnostic line of pressure/compliance pairs. It keeps
        /// the first, last and peak points, plus every stepValue-th point, so the curve fits in
        /// MaxComplianceCurvePoints. Each kept pressure is shifted by the device's sweep offset. On
        /// any exception the error is logged and the partly filled curve is returned.
        /// </summary>
        public static ComplianceCurve_Type CreateComplianceCurve(DiagnosticLine line, bool adjustForBaseline,
            TympanometerTypes deviceType, bool isOffsetFromFirstPoint = true)
        {
            // Counts the slots written so far, and is also the index of the next free slot in
            // CompliancePoint.
            var curvPoints = 0;
            var curveData = new ComplianceCurve_Type();

            // Slots past the last written point stay null.
            curveData.CompliancePoint = new CompliancePoint_Type[MaxComplianceCurvePoints];

            try
            {
                // max value 247
                int stepValue = Math.Max(GetPointStepValue(line.XyPairs.Count(), 247), 1);

                var copiedXyPairList = new List<XyPair>();
                var originalXyPairList = new List<XyPair>();

                // Copies the pairs into new XyPair objects so the baseline subtraction below
                // cannot change the caller's line.
                foreach (var xyPair in line.XyPairs.ToList())
                {
                    var newXyPair = new XyPair { X = xyPair.X, Y = xyPair.Y };
                    originalXyPairList.Add(newXyPair);
                }

                var tempXyPaList = line.XyPairs.ToList();

                // An empty input gives a peak value of 0 at index 0, and no points are written.
                double maxValue = tempXyPaList.Count > 0 ? tempXyPaList[0].Y : 0;
                int maxIndex = 0;

                bool isPeakValueFound = false;

                if (line.PeakCompliance != null)
                {
                    for (int tempMaxIndex = 0; tempMaxIndex < tempXyPaList.Count; tempMaxIndex++)
                    {
                        // Compares both values rounded to two decimals, so a reported peak of
                        // 0.456 matches a stored 0.46 (0.4560 rounds the same). The first match
                        // wins.
                        if (object.Equals(Math.Round(tempXyPaList[tempMaxIndex].Y, 2),
                                Math.Round(line.PeakCompliance.Value, 2)))
                        {
                            maxValue = tempXyPaList[tempMaxIndex].Y;
                            maxIndex = tempMaxIndex;
                            isPeakValueFound = true;
                            break;
                        }
                    }
                }

                // Find the max manually; it's not the first point
                if (line.PeakCompliance == null || !isPeakValueFound)
                {
                    // Scans from index 1 for a value strictly greater than the first point's
                    // value. Ties keep the earlier index, and if nothing exceeds the first point
                    // the peak stays at index 0.
                    for (int tempMaxIndex = 1; tempMaxIndex < tempXyPaList.Count; tempMaxIndex++)
                    {
                        if (tempXyPaList[tempMaxIndex].Y > maxValue)
                        {
                            maxValue = tempXyPaList[tempMaxIndex].Y;
                            maxIndex = tempMaxIndex;
                        }
                    }
                }

                for (int curveIndex = 0; curveIndex < line.XyPairs.Count(); curveIndex++)
                {
                    // Index 0 is always kept, so the baseline step below can rely on the first
                    // kept point being the original first point.
                    if (curveIndex == 0 || curveIndex == line.XyPairs.Count() - 1 || curveIndex == maxIndex)
                    {
                        // Always save first, last, and peak values
                        copiedXyPairList.Add(new XyPair(originalXyPairList[curveIndex]));
                    }
                    else if (curveIndex % stepValue == 0) // Round to nice multiples
                    {
                        copiedXyPairList.Add(new XyPair(originalXyPairList[curveIndex]));
                    }
                }

                // Shifts every kept point so the curve starts at zero. For example, Y values 0.30,
                // 0.80, 0.35 become 0.00, 0.50, 0.05.
                if (adjustForBaseline && copiedXyPairList.Any())
                {
                    double first = copiedXyPairList.First().Y;

                    foreach (XyPair temp in copiedXyPairList)
                    {
                        temp.Y = temp.Y - first;
                    }
                }

                foreach (var xyPair in copiedXyPairList)
                {
                    var pressureToAdd = xyPair.X;
                    // The offset depends only on device type, pressure rate and sweep direction,
                    // so it is the same for every point in the curve.
                    var offsetValue = Util.GetTympPressureOffset(deviceType, line.PressureRate, line.SweepDirection);

                    pressureToAdd += offsetValue;

                    // Pressure is formatted with the invariant culture, so the decimal separator
                    // does not follow the machine's locale. Compliance is stored ×100 by
                    // CreateComplianceValue.
                    var curvePoint = new CompliancePoint_Type
                    {
                        Pressure = pressureToAdd.ToString(CultureInfo.InvariantCulture),
                        Compliance = CreateComplianceValue(xyPair.Y)
                    };

                    // The unit is assigned only inside the loop, so a curve with no points is
                    // returned without a ComplianceUnit.
                    curveData.ComplianceUnit = new ComplianceUnit_Type
                    {
                        ArgumentUnit1 = Unit_Type.MilliMho,
                        ArgumentUnit2 = Unit_Type.MilliMho
                    };

                    curveData.CompliancePoint[curvPoints++] = curvePoint;

                    // Stops once all slots are filled, so a kept-point count above the array size
                    // cannot write out of range.
                    if (curvPoints >= MaxComplianceCurvePoints)
                    {
                        break;
                    }
                }


            }
            catch (Exception e)
            {
                // Swallows the failure. Callers get whatever points were written before the
                // exception.
                Logger.Error(e);
            }

            return curveData;
        }

        /// <summary>
        /// Same algorithm as the DiagnosticLine overload, but the pairs, peak, pressure rate and
        /// sweep direction are passed in separately.
        /// </summary>
        public static ComplianceCurve_Type CreateComplianceCurve(ObservableCollection<XyPair> xyPairs,
            double? peakCompliance, PressureRate pressureRate, SweepDirection sweepDirection, bool adjustForBaseline,
            TympanometerTypes deviceType, ProbeTone probeTone)
        {
            var curvPoints = 0;
            var curveData = new ComplianceCurve_Type();

            curveData.CompliancePoint = new CompliancePoint_Type[MaxComplianceCurvePoints];

            try
            {
                // max value 247
                int stepValue = Math.Max(GetPointStepValue(xyPairs.Count(), 247), 1);

                var copiedXyPairList = new List<XyPair>();
                var originalXyPairList = new List<XyPair>();

                // Deep copy, so the baseline subtraction leaves the caller's collection unchanged.
                foreach (var xyPair in xyPairs.ToList())
                {
                    var newXyPair = new XyPair { X = xyPair.X, Y = xyPair.Y };
                    originalXyPairList.Add(newXyPair);
                }

                var tempXyPaList = xyPairs.ToList();

                double maxValue = tempXyPaList.Count > 0 ? tempXyPaList[0].Y : 0;
                int maxIndex = 0;

                bool isPeakValueFound = false;

                if (peakCompliance != null)
                {
                    for (int tempMaxIndex = 0; tempMaxIndex < tempXyPaList.Count; tempMaxIndex++)
                    {
                        // Matches on values rounded to two decimals. If there is no match, the
                        // strict-maximum scan below runs instead.
                        if (object.Equals(Math.Round(tempXyPaList[tempMaxIndex].Y, 2),
                                Math.Round(peakCompliance.Value, 2)))
                        {
                            maxValue = tempXyPaList[tempMaxIndex].Y;
                            maxIndex = tempMaxIndex;
                            isPeakValueFound = true;
                            break;
                        }
                    }
                }

                // Find the max manually; it's not the first point
                if (peakCompliance == null || !isPeakValueFound)
                {
                    for (int tempMaxIndex = 1; tempMaxIndex < tempXyPaList.Count; tempMaxIndex++)
                    {
                        if (tempXyPaList[tempMaxIndex].Y > maxValue)
                        {
                            maxValue = tempXyPaList[tempMaxIndex].Y;
                            maxIndex = tempMaxIndex;
                        }
                    }
                }

                for (int curveIndex = 0; curveIndex < xyPairs.Count(); curveIndex++)
                {
                    if (curveIndex == 0 || curveIndex == xyPairs.Count() - 1 || curveIndex == maxIndex)
                    {
                        // Always save first, last, and peak values
                        copiedXyPairList.Add(new XyPair(originalXyPairList[curveIndex]));
                    }
                    else if (curveIndex % stepValue == 0) // Round to nice multiples
                    {
                        copiedXyPairList.Add(new XyPair(originalXyPairList[curveIndex]));
                    }
                }

                if (adjustForBaseline && copiedXyPairList.Any())
                {
                    // Takes the baseline from the input's first pair. This has the same value as
                    // the first kept point, because index 0 is always kept.
                    double first = xyPairs.First().Y;

                    foreach (XyPair temp in copiedXyPairList)
                    {
                        temp.Y = temp.Y - first;
                    }
                }

                foreach (var xyPair in copiedXyPairList)
                {
                    var pressureToAdd = xyPair.X;
                    var offsetValue = Util.GetTympPressureOffset(deviceType, pressureRate, sweepDirection);

                    pressureToAdd += offsetValue;

                    var curvePoint = new CompliancePoint_Type
                    {
                        Pressure = pressureToAdd.ToString(CultureInfo.InvariantCulture),
                        Compliance = CreateComplianceValue(xyPair.Y)
                    };

                    // As in the other overload, ComplianceUnit stays unset when no point is
                    // written.
                    curveData.ComplianceUnit = new ComplianceUnit_Type
                    {
                        ArgumentUnit1 = Unit_Type.MilliMho,
                        ArgumentUnit2 = Unit_Type.MilliMho
                    };

                    curveData.CompliancePoint[curvPoints++] = curvePoint;

                    if (curvPoints >= MaxComplianceCurvePoints)
                    {
                        break;
                    }
                }


            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return curveData;
        }

        /// <summary>
        /// Returns the first mapped export unit. An unmapped unit yields default(Unit_Type), the
        /// enum's zero value.
        /// </summary>
        public static Unit_Type ToUnitType(Unit ixtadorUnit)
        {
            return UnitTypeMap.Where(tuple => object.Equals(tuple.Item1, ixtadorUnit)).Select(tuple => tuple.Item2)
                .FirstOrDefault();
        }

        /// <summary>
        /// Builds a reflex curve for a decay test. Beyond the first and last points, it reserves
        /// slots for the point whose Y equals the selected amplitude and its neighbours, and for
        /// the point whose X equals the fifty-percent decay time and its neighbours. The remaining
        /// MaxReflexPoints budget is spread over the other points. Time values are divided by 1000.
        /// </summary>
        public static ReflexCurve_Type CreateReflexDecayCurve(ValbeLia.IxtadorTympanometry.Domain.ModelEntities.DecayTympanometry test)
        {
            var curveData = new ReflexCurve_Type
            {
                ReflexPoint = new ReflexPoint_Type[MaxReflexPoints],
                ComplianceUnit = new ComplianceUnit_Type
                {
                    ArgumentUnit1 = Unit_Type.MilliMho,
                    ArgumentUnit2 = Unit_Type.MilliMho
                }
            };

            List<XyPair> sampledXyPairs = new List<XyPair>();

            // Holds the same XyPair objects as the test, not copies. Nothing here modifies them.
            List<XyPair> originalXyPairList = new List<XyPair>(test.XyPairs);

            var tempXyPaList = test.XyPairs.ToList();

            double initialOriginalErecYValue = 0;

            bool addedIpsilateralAmplitude = false;

            // Counts reserved points. It is subtracted from MaxReflexPoints so the regular samples
            // plus the reserved points aim to fit the array.
            int desiredPointCount = 2; // all curves will have at least first and last sampled points.

            // Unset indices stay 0, which coincides with the always-kept first point and so adds
            // nothing extra.
            int ipsilateralIndex = 0, ipsilateralPreviousIndex = 0, ipsilateralFiftyPercentIndex = 0, ipsilateralFiftyPercentPreviousIndex = 0;
            int contralateralIndex = 0, contralateralFiftyPercentIndex = 0;

            if (tempXyPaList.Count > 0 && tempXyPaList[0] != null)
            {
                initialOriginalErecYValue = tempXyPaList[0].Y;
            }

            if (test.SelectedAmplitude != null)
            {
                for (int ipsilateralSearchIndex = 0; ipsilateralSearchIndex < tempXyPaList.Count; ipsilateralSearchIndex++)
                {
                    // Exact double equality, with no rounding, unlike the two-decimal match in
                    // CreateComplianceCurve. If no Y equals the selected amplitude, no amplitude
                    // points are reserved.
                    if (object.Equals(tempXyPaList[ipsilateralSearchIndex].Y, test.SelectedAmplitude.Value))
                    {
                        var pointZeroY = tempXyPaList[ipsilateralSearchIndex].Y;
                        ipsilateralIndex = ipsilateralSearchIndex;

                        addedIpsilateralAmplitude = true;
                        desiredPointCount++;

                        break;
                    }
                }
            }

            if (addedIpsilateralAmplitude)
            {
                // The neighbour after the amplitude point is reserved only if it exists.
                if (ipsilateralIndex + 1 < tempXyPaList.Count)
                {
                    contralateralIndex = ipsilateralIndex + 1;
                    desiredPointCount++;
                }

                if (ipsilateralIndex - 1 >= 0)
                {
                    ipsilateralPreviousIndex = ipsilateralIndex - 1;
                    desiredPointCount++;
                }
            }

            if (test.FiftyPercentDecayTime != null)
            {
                // Searches from index 1 for an X exactly equal to the fifty-percent decay time.
                // The first match decides the reserved indices and ends the search.
                for (int decayAmplitudeRecover = 1; decayAmplitudeRecover < tempXyPaList.Count; decayAmplitudeRecover++)
                {
                    if (tempXyPaList[decayAmplitudeRecover].X.Equals(test.FiftyPercentDecayTime.Value))
                    {
                        ipsilateralFiftyPercentIndex = decayAmplitudeRecover;
                        desiredPointCount++;

                        if (ipsilateralFiftyPercentIndex - 1 < (tempXyPaList.Count))
                        {
                            ipsilateralFiftyPercentPreviousIndex = decayAmplitudeRecover - 1;
                            desiredPointCount++;
                        }

                        if (ipsilateralFiftyPercentIndex + 1 < 0)
                        {
                            break;
                        }

                        // May point one past the last index when the match is the final pair. The
                        // index is only compared, never dereferenced, so no extra point is kept
                        // then.
                        contralateralFiftyPercentIndex = decayAmplitudeRecover + 1;
                        desiredPointCount++;
                        break;
                    }
                }
            }

            double sum = test.XyPairs.Sum(xy => xy.Y);

            // For example, with 300 pairs and 8 reserved points, the step is ceil(300/120) = 3.
            int stepValue = GetPointStepValue(test.XyPairs.Count(), (MaxReflexPoints - desiredPointCount));

            // A step of 1 means everything already fits, so the original list is used as is.
            if (stepValue > 1)
            {
                for (int tempMaxIndex = 0; tempMaxIndex < test.XyPairs.Count(); tempMaxIndex++)
                {
                    if (tempMaxIndex == 0 || tempMaxIndex == test.XyPairs.Count() - 1 ||
                        tempMaxIndex == ipsilateralIndex ||
                        tempMaxIndex == contralateralIndex ||
                        tempMaxIndex == ipsilateralPreviousIndex ||
                        tempMaxIndex == ipsilateralFiftyPercentIndex ||
                        tempMaxIndex == ipsilateralFiftyPercentPreviousIndex ||
                        tempMaxIndex == contralateralFiftyPercentIndex)
                    {
                        // Always save first, last, 50%, <internal requested points>, and peak values
                        sampledXyPairs.Add(originalXyPairList[tempMaxIndex]);
                    }
                    else if (tempMaxIndex % stepValue == 0) // Round to nice multiples
                    {
                        sampledXyPairs.Add(originalXyPairList[tempMaxIndex]);
                    }
                }
            }
            else
            {
                // Shares the list instance with originalXyPairList; the TakeWhile below still
                // limits output to MaxReflexPoints.
                sampledXyPairs = originalXyPairList;
            }


            int pointIndex = 0;


            // The predicate reads pointIndex before each element and the body increments it, so
            // enumeration stops after MaxReflexPoints writes.
            foreach (var trace in sampledXyPairs.TakeWhile(trace => pointIndex < MaxReflexPoints))
            {
                // Time is X/1000 as a decimal, so an X of 250 becomes 0.25. Compliance is stored
                // ×100.
                curveData.ReflexPoint[pointIndex++] = new ReflexPoint_Type
                {
                    Compliance = CreateComplianceValue(trace.Y),
                    Time = Convert.ToDecimal(trace.X / 1000.0)
                };
            }

            // An empty input still produces one point at time 0 with no compliance value, so the
            // curve is never pointless.
            if (pointIndex == 0)
            {
                curveData.ReflexPoint[pointIndex] = new ReflexPoint_Type
                {
                    Time = Convert.ToDecimal(0)
                };
            }



            return curveData;
        }

        /// <summary>
        /// Builds a reflex curve, keeping the first, last and peak points plus every stepValue-th
        /// point for about 125 regular samples. The peak is the point whose Y exactly equals the
        /// selected amplitude, or else the largest value after the first.
        /// </summary>
        public static ReflexCurve_Type CreateReflexCurve(ReflexTympanometry test)
        {
            var curveData = new ReflexCurve_Type
            {
                ReflexPoint = new ReflexPoint_Type[MaxReflexPoints],
                ComplianceUnit = new ComplianceUnit_Type
                {
                    ArgumentUnit1 = Unit_Type.MilliMho,
                    ArgumentUnit2 = Unit_Type.MilliMho
                }
            };

            var sampledXyPairs = new List<XyPair>();

            // For example, 400 pairs give ceil(400/125) = 4, so indices 0, 4, 8, … are kept, plus
            // the last and peak indices.
            int stepValue = GetPointStepValue(test.XyPairs.Count(), 125);

            var originalXyPairList = new List<XyPair>(test.XyPairs);

            var tempXyPaList = test.XyPairs.ToList();

            double maxValue = tempXyPaList.Count > 0 ? tempXyPaList[0].Y : 0;
            int maxIndex = 0;

            bool isPeakValueFound = false;

            if (test.SelectedAmplitude != null)
            {
                for (int tempMaxIndex = 0; tempMaxIndex < tempXyPaList.Count; tempMaxIndex++)
                {
                    if (object.Equals(tempXyPaList[tempMaxIndex].Y, test.SelectedAmplitude.Value))
                    {
                        maxValue = tempXyPaList[tempMaxIndex].Y;
                        maxIndex = tempMaxIndex;
                        isPeakValueFound = true;
                        break;
                    }
                }
            }

            // Find the max manually; it's not the first point
            if (test.SelectedAmplitude == null || !isPeakValueFound)
            {
                // The fallback keeps index 0 unless a later value is strictly larger.
                for (int tempMaxIndex = 1; tempMaxIndex < tempXyPaList.Count; tempMaxIndex++)
                {
                    if (tempXyPaList[tempMaxIndex].Y > maxValue)
                    {
                        maxValue = tempXyPaList[tempMaxIndex].Y;
                        maxIndex = tempMaxIndex;
                    }
                }
            }

            if (stepValue > 1)
            {
                for (int tempMaxIndex = 0; tempMaxIndex < test.XyPairs.Count(); tempMaxIndex++)
                {
                    if (tempMaxIndex == 0 || tempMaxIndex == test.XyPairs.Count() - 1 || tempMaxIndex == maxIndex)
                    {
                        // Always save first, last, and peak values
                        sampledXyPairs.Add(originalXyPairList[tempMaxIndex]);
                    }
                    else if (tempMaxIndex % stepValue == 0) // Round to nice multiples
                    {
                        sampledXyPairs.Add(originalXyPairList[tempMaxIndex]);
                    }
                }
            }
            else
            {
                sampledXyPairs = originalXyPairList;
            }
            

            int pointIndex = 0;

            foreach (var trace in sampledXyPairs.TakeWhile(trace => pointIndex < MaxReflexPoints))
            {
                // Time is divided by 1000 only when the test is the DecayTympanometry type
                // imported via the alias. Other tests keep X unchanged, so 250 stays 250.
                curveData.ReflexPoint[pointIndex++] = new ReflexPoint_Type
                {
                    Compliance = CreateComplianceValue(trace.Y),
                    Time = test is DecayTympanometry
                        ? Convert.ToDecimal(trace.X / 1000.0)
                        : Convert.ToDecimal(trace.X)
                };
            }

            // Same placeholder as the decay curve: one zero-time point when nothing was written.
            if (pointIndex == 0)
            {
                curveData.ReflexPoint[pointIndex] = new ReflexPoint_Type
                {
                    Time = Convert.ToDecimal(0)
                };
            }

            return curveData;
        }

        /// <summary>
        /// A curve with one zero-time point and no compliance, in cubic-centimetre units rather
        /// than the MilliMho used by the measured curves.
        /// </summary>
        public static ReflexCurve_Type CreateEmptyReflexCurve()
        {
            var curveData = new ReflexCurve_Type();

            curveData.ReflexPoint = new ReflexPoint_Type[MaxReflexPoints];
            curveData.ComplianceUnit = new ComplianceUnit_Type()
            {
                ArgumentUnit1 = Unit_Type.CubicCentimetrer,
                ArgumentUnit2 = Unit_Type.CubicCentimetrer
            };
            curveData.ReflexPoint[0] = new ReflexPoint_Type
            {
                Time = Convert.ToDecimal(0)
            };

            return curveData;
        }

        /// <summary>
        /// Scales the value by the unit's factor before rounding. For example, 1.234 in MilliLiter
        /// gives round(123.4) = 123, 1.234 in Degree gives 12, and in DekaPascal gives 1. Phase is
        /// truncated toward zero, so 12.9 becomes "12".
        /// </summary>
        public static Compliance_Type CreateCompliance(double value, Unit_Type unit, double phase = 0)
        {
            // Despite its name, the result is a multiplier here.
            int sizeTable = ComplianceUnitEnumToDivider(unit);

            Compliance_Type complianceType = new Compliance_Type()
            {
                ComplianceValue = new ComplianceValue_Type()
                {
                    ArgumentCompliance1 = ((int)Math.Round(value * sizeTable)).ToString(CultureInfo.InvariantCulture),
                    ArgumentCompliance2 = ((int)phase).ToString(CultureInfo.InvariantCulture)
                },
                ComplianceUnit = new ComplianceUnit_Type()
                {
                    ArgumentUnit1 = unit,
                    ArgumentUnit2 = unit
                }
            };


            return complianceType;
        }

        public static ComplianceValue_Type CreateComplianceValue(double compliance, double phase = 0)
        {
            // Always scales by 100 regardless of unit. For example, 0.456 becomes "46" and -0.125
            // becomes "-12", since Math.Round uses banker's rounding by default.
            return new ComplianceValue_Type
            {
                ArgumentCompliance1 = ((int)Math.Round(compliance * 100)).ToString(CultureInfo.InvariantCulture),
                ArgumentCompliance2 = ((int)phase).ToString(CultureInfo.InvariantCulture)
            };
        }

        public static ComplianceValue_Type CreateGradientValue(double gradient, ValbeLia.IxtadorTympanometry.Domain.Model.GradientStatus gradientStatus, double phase = 0)
        {
            var gradientToAdd = gradient;
            // Only RatioMl gradients are scaled by 100. Any other status is rounded as given, so
            // 0.37 becomes "0" in that case.
            if (gradientStatus != null && gradientStatus.Equals(ValbeLia.IxtadorTympanometry.Domain.Model.GradientStatus.RatioMl))
            {
                gradientToAdd = (gradient * 100);
            }

            return new ComplianceValue_Type
            {
                ArgumentCompliance1 = ((int)Math.Round(gradientToAdd)).ToString(CultureInfo.InvariantCulture),
                ArgumentCompliance2 = ((int)phase).ToString(CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Inverse of CreateComplianceValue. "46" gives 0.46. A null value or null argument gives
        /// null, while a non-integer string gives 0.0, not null.
        /// </summary>
        public static double? GetCompliance(ComplianceValue_Type value)
        {
            if (value == null ||
                value.ArgumentCompliance1 == null ||
                value.ArgumentCompliance2 == null)
            {
                return null;
            }

            int iTempCompliance;

            if (ParseUtil.TryParseInt32(value.ArgumentCompliance1, out iTempCompliance))
            {
                // Divides by 100.0 so the result keeps its fractional part.
                return (iTempCompliance / 100.0);
            }

            return 0.00;
        }

        /// <summary>
        /// Returns ceil(numberOfPoints / maxNumberOfPoints) when the count exceeds the maximum, and
        /// 1 otherwise. Keeping every step-th index yields at most maxNumberOfPoints regular
        /// samples. For example, (247, 247) gives 1, and (248, 247) gives 2.
        /// </summary>
        public static int GetPointStepValue(int numberOfPoints, int maxNumberOfPoints)
        {
            int stepValue = 1; // pick each point
            if (numberOfPoints > maxNumberOfPoints)
            {
                stepValue =
                    Convert.ToInt32(Math.Ceiling((numberOfPoints / (double)maxNumberOfPoints)));

                // Only a negative maximum can produce a ratio below 1 here; the step is then
                // clamped back to 1.
                if (stepValue < 1)
                {
                    stepValue = 1; // pick each point
                }
            }

            return stepValue;
        }

        /// <summary>
        /// Returns the factor CreateCompliance multiplies by: 100 for volume, admittance and
        /// unlisted units, 10 for degrees, and 1 for dekapascals.
        /// </summary>
        public static int ComplianceUnitEnumToDivider(Unit_Type type)
        {
            int sizeTable;

            switch (type)
            {
                case Unit_Type.CubicCentimetrer:
                case Unit_Type.MilliLiter:
                case Unit_Type.MilliMho:
                    sizeTable = 100;
                    break;

                case Unit_Type.Degree:
                    sizeTable = 10;
                    break;

                case Unit_Type.DekaPascal:
                    sizeTable = 1;
                    break;

                default:
                    sizeTable = 100;
                    break;
            }

            return sizeTable;
        }

        #endregion
    }
}
