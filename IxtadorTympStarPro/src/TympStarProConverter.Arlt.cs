/*
 * Builds tympanometry records for acoustic reflex latency from a client session's reflex latency
 * data set, producing one ArltTympanometry per item in every data group. For each group it first
 * picks the time scaling, admittance scaling and inversion entry whose probe tone frequency
 * matches the group, and turns them into axis limits and a timebase. Each item then gets session
 * and device details, its latency point series, an optional trace at the peak, and the measured
 * and calculated latency results of one chosen measurement. The whole set is returned as a list,
 * or null when the session has no reflex latency data.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {
        /// <summary>
        /// Returns null rather than an empty list when the data set is absent, so callers must
        /// check for null; a present but empty data set yields an empty list.
        /// </summary>
        public static IEnumerable<ArltTympanometry> FindArltFromRoadRunner(Client client)
        {
            // The null-conditional chain makes this true when the client, its session, the test
            // data set or the reflex latency data set is null.
            if (client?.Session?.TestDataSet?.ReflexLatencyDataSet == null)
            {
                return null;
            }

            // Unpack the session information from the roadrunner reflex latency data set.
            var dataSet = client.Session.TestDataSet.ReflexLatencyDataSet;
            var dataSettings = client.Session.TestDataSettings.ReflexLatencyDataSettings;
            var timeScalings = dataSettings.TimeScalings;
            var admittanceScalings = dataSettings.AdmittanceScalings;
            var admittance = dataSettings.Admittance;
            var contralateralEarSide = GetContralateralEarSide(client.Session.TestDataSettings.TestDataContralateralEarSide);
            var arltTympanometries = new List<ArltTympanometry>();
            foreach (var dataGroup in dataSet)
            {
                // match the scaling to the frequency
                var scaling = timeScalings.FirstOrDefault(x => object.Equals(x.ProbeToneFrequency, dataGroup.ProbeToneFrequency));
                // The timebase comes from a positive matching time scaling, converted to int, so a
                // scaling of 1500 gives 1500; a missing, zero or negative scaling falls back to
                // 1000.
                var xMax = scaling != null && scaling.Scaling > 0 ? System.Convert.ToInt32(scaling.Scaling) : 1000;
                // match the admittance Scaling to the frequency
                var admittanceScaling = admittanceScalings.FirstOrDefault(x => object.Equals(x.ProbeToneFrequency, dataGroup.ProbeToneFrequency));
                // match the inversion value to the frequency
                var inversion = dataGroup.Inversions != null ? dataGroup.Inversions.FirstOrDefault(iv => iv.ProbeFrequency.Equals(dataGroup.ProbeToneFrequency)) : null;

                YAxisScaleReflex yScale = null;

                // Try to match the yaxis scaling to the scale found in the xml
                if (admittanceScaling != null)
                {
                    // A scaling of exactly zero matches neither branch, so yScale stays null and
                    // the default is used below.
                    if (admittanceScaling.Scaling > 0)
                    { // positive scaling, use the positive maximum value as the lookup
                        // A positive scaling such as 2 is matched against each value's
                        // MaximumValue, and the first equal one is chosen.
                        yScale = YAxisScaleReflex.Values.FirstOrDefault(y => object.Equals(y.MaximumValue, admittanceScaling.Scaling));
                    }

                    if (admittanceScaling.Scaling < 0)
                    {  // negative scaling, use the negative minimum value as the lookup
                        // A negative scaling such as -2 is matched against MinimumValue instead,
                        // since a negative value names the lower end of the axis.
                        yScale = YAxisScaleReflex.Values.FirstOrDefault(y => object.Equals(y.MinimumValue, admittanceScaling.Scaling));
                    }
                }

                // If we've still failed to find a reasonable scale, use the default
                if (yScale == null)
                {
                    // Reached when there is no admittance scaling for this frequency, it is zero,
                    // or no YAxisScaleReflex value has the same limit.
                    yScale = YAxisScaleReflex.DefaultValue;
                }

                // One Millisecond instance is shared by both CursorXValue and Timebase, so the
                // cursor starts at the right edge of the time axis.
                var timebaseMilliseconds = new Millisecond(xMax);

                foreach (var item in dataGroup.Items)
                {
                    var peakPoint = ToXyPair(item.Peak);
                    // A selected measurement wins; otherwise the first one is used, and the result
                    // is null only when the item has no measurements.
                    var activeMeasurement = item.Measurements.FirstOrDefault(m => m.Selected);
                    // There may not be an active measurement yet.
                    activeMeasurement = activeMeasurement ?? item.Measurements.FirstOrDefault();

                    // The x-axis maximum below falls back to 15000 with no matching scaling,
                    // unlike the 1000 used for the timebase, and it keeps a non-positive scaling
                    // as it is.
                    var arltTympanometry = new ArltTympanometry
                    {
                        CreationDate = dataGroup.TestTime,
                        Ear = GetEar(dataGroup.EarSide),
                        ProbeTone = GetProbeTone(dataGroup.ProbeToneFrequency),
                        Activator = GetStimulus(item.Stimulus),
                        StimulusEarStatus = GetStimulusEarStatus(item.StimulusEar, StimulusType.Steady), // there is no steady/tone burst info in RR
                        OnDuration = new Millisecond(item.OnTime),
                        InstrumentDescription = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.DeviceName),
                        InstrumentSerialNumber = new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.DeviceInfo.Serial),
                        OriginatingDevice = TympanometerTypes.TympStarPro,
                        ProbeSerialNumber = client.Session.ProbeSerialNumber,
                        ExaminerName = (string)new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Examiner),
                        Reliability = (string)new IxtadorCore.Domain.ModelProperties.ShortText(client.Session.Reliability),
                        Pressure = new Pressure((int)item.Pressure),
                        YAxisMinimum = yScale.MinimumValue,
                        YAxisMaximum = yScale.MaximumValue,
                        XAxisMaximum = scaling != null ? scaling.Scaling : 15000,
                        CursorXValue = timebaseMilliseconds,
                        Timebase = timebaseMilliseconds,
                        AdmittanceStatus = GetAdmittanceStatus(admittance),
                        NumberAveraged = item.NumberOfAverages,
                        PrestimulusTime = new Millisecond(item.PreStimulusTime),
                        MeasurementType = activeMeasurement != null && activeMeasurement.Name == MeasurementType.Norris
                            ? LatencyMeasurementType.Norris
                            : LatencyMeasurementType.TympStar,
                        Inverted = inversion != null && inversion.Inverted,
                        PeakPoint = peakPoint,
                        ContralateralEarSide = contralateralEarSide
                    };
                    // Add the latency point data series
                    var latencyPoints = ToLatencyPoint(item.Points).ToList();
                    // The points are materialized into a list so the same series can be searched
                    // again for every measured point's immittance value further down.
                    arltTympanometry.Add(latencyPoints);
                    // A trace is added only when the peak converts to a point and the intensity
                    // level is a real number, since it pairs that level with the peak's Y value.
                    if (peakPoint != null && !double.IsNaN(item.IntensityLevel))
                    {
                        // Build up the trace from the peak coordinates
                        arltTympanometry.Add(new Trace(new Decibel(item.IntensityLevel), peakPoint.Y));
                    }

                    // Only the active measurement is used.
                    if (activeMeasurement != null && activeMeasurement.Name != MeasurementType.None)
                    {
                        foreach (var mp in activeMeasurement.MeasuredPoints)
                        {
                            var latencyLabel = GetLatencyLabel(mp.Label);
                            var time = mp.Time;
                            var timeAbsolute = mp.AbsoluteTime;
                            var responseLevel = mp.PointType;
                            var args = mp.Arguments.ToList();
                            // Deviation stays empty and the stimulus event stays None unless
                            // matching arguments appear; if a key repeats, the last one processed
                            // sets the value.
                            var deviation = string.Empty;
                            List<LatencyArgument> latencyArguments = new List<LatencyArgument>();
                            var stimulusEvent = StimulusEvent.None;
                            // add the arguments from the measurement
                            foreach (var arg in args)
                            {
                                var argKey = arg.Key;
                                var argValue = arg.Value;
                                var latencyArg = new LatencyArgument
                                {
                                    Key = argKey,
                                    Value = argValue
                                };
                                // Every argument is kept in the result, whatever its key, so keys
                                // beyond ResponseSide and PercentOfMax are passed through
                                // unchanged.
                                latencyArguments.Add(latencyArg);
                                // The on/off state of the response
                                if (Equals(argKey, "ResponseSide"))
                                {
                                    if (Equals(argValue, "On"))
                                    {
                                        stimulusEvent = StimulusEvent.On;
                                    }
                                    if (Equals(argValue, "Off"))
                                    {
                                        stimulusEvent = StimulusEvent.Off;
                                    }
                                }
                                // The deviation from the amplitude, measured as a percent
                                if (Equals(argKey, "PercentOfMax"))
                                {
                                    deviation = argValue;
                                }
                            }

                            // Find the immittance value for this latency point
                            double yValue = double.NaN;
                            // The string "-1" marks a missing absolute time, leaving yValue as
                            // NaN; any other value is parsed as an int, and a non-numeric string
                            // makes Convert.ToInt32 throw.
                            if (!Equals(timeAbsolute, "-1"))
                            {
                                int timeAbs = System.Convert.ToInt32(timeAbsolute);
                                // The Y value is looked up in this item's own point series at the
                                // parsed absolute time.
                                yValue = ImmittanceCalculator.GetYValueForTSPro(latencyPoints, timeAbs);
                            }

                            // Add the latency point measurement
                            LatencyResult result;
                            // With a time present, the result carries the relative time, a cursor
                            // at the absolute time and the looked-up Y value.
                            if (!Equals(time, "-1"))
                            {
                                int timeInt = System.Convert.ToInt32(time);
                                var cursorTime = new Millisecond(System.Convert.ToInt32(timeAbsolute));
                                result = new LatencyResult(latencyLabel, timeInt, stimulusEvent, deviation, latencyArguments, cursorTime, yValue);
                                result.PointType = responseLevel;
                            }
                            else
                            {
                                // Without a time, the shorter constructor is used, so the result
                                // has only its label, stimulus event, deviation and arguments.
                                result = new LatencyResult(latencyLabel, stimulusEvent, deviation, latencyArguments);
                                result.PointType = responseLevel;
                            }
                            // Add the measured point result
                            arltTympanometry.Add(result);
                        }
                        // Add any calculated values for this measurement.
                        foreach (var calculatedValue in activeMeasurement.CalculatedValues)
                        {
                            // Both point labels start as None, so a calculated value missing
                            // FirstPoint or SecondPoint arguments uses None's LinguaFranca text in
                            // its expression.
                            var latencyFirstPoint = LatencyLabel.None;
                            var latencySecondPoint = LatencyLabel.None;
                            var op = string.Empty;
                            var calculatedLatencyResult = (CalculatedLatencyResult) null;
                            var calculatedArgs = new List<LatencyArgument>();
                            var latencyLabel = GetLatencyLabel(calculatedValue.Label);
                            // The value is parsed before the "-1" check below, so "-1" itself
                            // parses to -1 without harm, but a non-numeric value throws here.
                            var latency = System.Convert.ToInt32(calculatedValue.Value);
                            var argsCalc = calculatedValue.Arguments.ToList();
                            foreach (var argument in argsCalc)
                            {
                                var argKey = argument.Key;
                                var argValue = argument.Value;
                                var calcArg =  new LatencyArgument
                                {
                                    Key = argKey,
                                    Value = argValue
                                };
                                // As with measured points, every argument is copied through,
                                // whatever its key.
                                calculatedArgs.Add(calcArg);
                                if (Equals(argKey, "FirstPoint"))
                                {
                                    latencyFirstPoint = GetLatencyLabel(argValue);
                                }
                                if (Equals(argKey, "SecondPoint"))
                                {
                                    latencySecondPoint = GetLatencyLabel(argValue);
                                }
                                // Only Difference and Sum map to an operator sign; any other
                                // Operator value, or none at all, leaves the operator empty.
                                if (Equals(argKey, "Operator"))
                                {
                                    if (Equals(argValue, "Difference"))
                                    {
                                        op = "-";
                                    }
                                    if (Equals(argValue, "Sum"))
                                    {
                                        op = "+";
                                    }
                                }
                            }

                            // Create the calculated result
                            if (!Equals(calculatedValue.Value, "-1"))
                            {
                                calculatedLatencyResult = new CalculatedLatencyResult
                                (
                                    latencyLabel,
                                    latency,
                                    $"{latencySecondPoint.LinguaFranca}{op}{latencyFirstPoint.LinguaFranca}",
                                    calculatedArgs
                                );
                            }
                            else
                            {
                                // A value of "-1" means nothing was calculated, so only the label
                                // and arguments are kept.
                                calculatedLatencyResult = new CalculatedLatencyResult
                                (
                                    latencyLabel,
                                    calculatedArgs
                                );
                            }
                            // Add the calculated latency point measurement
                            if (calculatedLatencyResult != null)
                            {
                                arltTympanometry.Add(calculatedLatencyResult);
                            }
                        }
                    }
                    // Each item is added to the output even when it has no measurement, so the
                    // output has one record per item across all groups.
                    arltTympanometries.Add(arltTympanometry);
                }
            }
            // Groups and items appear in the list in the order they appear in the data set.
            return arltTympanometries;
        }
    }
}
