/*
 * Reads tone test points and ambient-noise monitoring results out of automated audiometry XML.
 * Tone points are gathered from threshold, most-comfortable and uncomfortable level test elements.
 * Two helper extensions then classify a set of points as a high- or low-frequency pure-tone test
 * and map an element name plus ear to a measurement type. The noise reader walks "CustomData"
 * elements, keyed by their first attribute with a pipe- and colon-delimited payload in the second,
 * filling a single NoiseMonitoring object. The averages and alert steps read whatever Limits an
 * earlier NoiseLimits element set, so they only see limits that came before them in document
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    public static partial class AudData2Converter
    {
        /// <summary>
        /// Only elements whose local name is one of the three listed test kinds contribute; all
        /// others are skipped. Points keep input order, and an input with no matching element gives
        /// an empty list.
        /// </summary>
        static IEnumerable<AudTonePoint> FindAllAudTonePoints(IEnumerable<XElement> testElements)
        {
            var audTonePoints = new List<AudTonePoint>();

            foreach (var e in testElements)
            {
                if (e.Name.LocalName.EqualsOneOf("ToneThresholdAudiogram", "MostComfortableLevel", "UncomfortableLevel"))
                {
                    // The AudTonePoints child of each matching test is converted and appended, so
                    // points from all three test kinds end up in one flat list.
                    var newPoints = FindAutomatedAudiometryElement(e, "AudTonePoints")
                                    .ToAudTonePoints()
                                    .ToList();
                    audTonePoints.AddRange(newPoints);
                }
            }
            return audTonePoints;
        }


        /// <summary>
        /// The comparison is strictly greater than FrequencyUtil.F8000, so a point exactly at that
        /// frequency still counts as low frequency. An empty sequence also yields the low-frequency
        /// type.
        /// </summary>
        static TestType ExtractPureToneTestType(this IEnumerable<AudTonePoint> audTonePoints)
        {
            return audTonePoints.Any(p => p.StimulusFrequency > FrequencyUtil.F8000)
                                          ? TestType.PureToneHighFrequency
                                          : TestType.PureToneLowFrequency;
        }

        /// <summary>
        /// MostComfortableLevel and UncomfortableLevel map to their own types, and any other
        /// element name maps to HearingLevel. In each branch Ear.Both selects the bilateral
        /// variant. Name matching is exact and case-sensitive.
        /// </summary>
        static GaldaLin.GaldaLin.Domain.Model.MeasurementType ExtractMeasurementType(this System.Xml.Linq.XName elementName, Ear ear)
        {
            var result = GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevel;
            if (Equals(elementName.LocalName, "MostComfortableLevel"))
            {
                result = Equals(ear, Ear.Both)
                                        ? GaldaLin.GaldaLin.Domain.Model.MeasurementType.MostComfortableLevelBilateral
                                        : GaldaLin.GaldaLin.Domain.Model.MeasurementType.MostComfortableLevel;
            }
            else if (Equals(elementName.LocalName, "UncomfortableLevel"))
            {
                result = Equals(ear, Ear.Both)
                                        ? GaldaLin.GaldaLin.Domain.Model.MeasurementType.UncomfortableLevelBilateral
                                        : GaldaLin.GaldaLin.Domain.Model.MeasurementType.UncomfortableLevel;
            }
            else if (Equals(ear, Ear.Both))
            {
                result = GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevelBilateral;
            }
            return result;
        }

        /// <summary>
        /// Returns null only for a null element. Otherwise it always returns a NoiseMonitoring
        /// object, even when no CustomData elements exist. A later element with the same key
        /// overwrites earlier values, except ThresholdAlert entries, which accumulate.
        /// </summary>
        public static NoiseMonitoring FindAmtasNoiseMonitoring(XElement automatedAudiometryElement)
        {
            if (automatedAudiometryElement == null)
                return null;

            var elements = automatedAudiometryElement.GetAutomatedAudiometryElements("CustomData");
            NoiseMonitoring noiseMonitoring = new NoiseMonitoring();
            List<ThresholdAlert> thresholdAlerts = new List<ThresholdAlert>();

            foreach (var element in elements)
            {
                if (element != null)
                {
                    // The first attribute holds the key and the second attribute holds the
                    // payload, so each CustomData element needs both attributes.
                    var firstValue = element.FirstAttribute.Value;
                    // ignore these since they are user identification information and not appropriate to be read as noise limits
                    if (Equals(firstValue, CustomDataNodeName_Patient_Phone_Number)
                        || Equals(firstValue, CustomDataNodeName_Patient_Email)
                        || Equals(firstValue, CustomDataNodeName_qcs))
                    {
                        continue;
                    }
                    if (Equals(firstValue, "NoiseLimitType"))
                    {
                        var value = element.FirstAttribute.NextAttribute.Value;
                        // An empty payload skips the rest of this element through continue,
                        // leaving any earlier value for this key untouched.
                        if (string.IsNullOrEmpty(value))
                            continue;
                        // A string that GetNoiseLimitType does not recognise stores null as the
                        // limit type.
                        noiseMonitoring.LimitType = GetNoiseLimitType(value);
                    }

                    if (Equals(firstValue, "NoiseLimits"))
                    {
                        var value = element.FirstAttribute.NextAttribute.Value;
                        if (string.IsNullOrEmpty(value))
                            continue;
                        var limits = GetNoiseLimits(value).ToList();
                        noiseMonitoring.Limits = limits;
                    }

                    if (Equals(firstValue, "NoiseLevelAverages"))
                    {
                        var value = element.FirstAttribute.NextAttribute.Value;
                        if (string.IsNullOrEmpty(value))
                            continue;
                        var averageLevels = GetNoiseAverageLevels(value).ToList();
                        noiseMonitoring.AverageNoiseLevels = averageLevels;

                        // Averages and limits are paired by position rather than looked up by
                        // frequency. A limit is copied only when the i-th entries share a
                        // frequency, so both lists must use the same frequency order. Example:
                        // limits "500:20|1000:25" and averages "500:18|2000:30" give the first
                        // average a limit of 20, and the second keeps its default. The loop stops
                        // at the shorter list.
                        var limits = noiseMonitoring.Limits.ToList();
                        for (var i = 0; i < limits.Count && i < averageLevels.Count; i++)
                        {
                            if (Equals(averageLevels[i].Frequency, limits[i].Frequency))
                            {
                                var currentLevels = noiseMonitoring.AverageNoiseLevels.ToList();
                                currentLevels[i].Limit = limits[i].Limit;
                            }
                        }
                    }

                    if (Equals(firstValue, "NoiseLevelMax"))
                    {
                        var value = element.FirstAttribute.NextAttribute.Value;
                        if (string.IsNullOrEmpty(value))
                            continue;
                        // The payload holds pipe-separated key:value pairs. Pairs with fewer than
                        // two parts are skipped. A malformed number makes Convert throw, and that
                        // exception leaves this method.
                        var noiseLimitMaxValues = value.Split('|').ToList();
                        foreach (var noiseLimitMaxSplit in noiseLimitMaxValues)
                        {
                            var noiseLimitMaxValue = noiseLimitMaxSplit.Split(':').ToList();
                            if (noiseLimitMaxValue.Count < 2)
                                continue;
                            var key = noiseLimitMaxValue[0];

                            switch (key)
                            {
                                case "MaxLimit":
                                    // Doubles are parsed with the invariant culture, so "52.5"
                                    // reads the same on any machine locale.
                                    noiseMonitoring.MaxLimit = Convert.ToDouble(noiseLimitMaxValue[1], CultureInfo.InvariantCulture);
                                    break;
                                case "ExceededMaxCount":
                                    noiseMonitoring.MaxCount = Convert.ToInt32(noiseLimitMaxValue[1]);
                                    break;
                                case "ExceededMaxPercent":
                                    noiseMonitoring.MaxPercent = Convert.ToDouble(noiseLimitMaxValue[1], CultureInfo.InvariantCulture);
                                    break;
                                // The time itself contains colons, so the split parts after the
                                // key are rejoined. "TotalTestTime:01:15:30" gives four parts and
                                // "01:15:30". "TotalTestTime:01" gives "01::". Seconds are taken
                                // only when there are exactly four parts.
                                case "TotalTestTime":
                                    var hours = String.Empty;
                                    var minutes = String.Empty;
                                    var seconds = String.Empty;
                                    if (noiseLimitMaxValue.Count > 1)
                                    {
                                        hours = noiseLimitMaxValue[1];
                                    }
                                    if (noiseLimitMaxValue.Count > 2)
                                    {
                                        minutes = noiseLimitMaxValue[2];
                                    }
                                    if (noiseLimitMaxValue.Count == 4)
                                    {
                                        seconds = noiseLimitMaxValue[3];
                                    }
                                    noiseMonitoring.TotalTestTime = hours +":"+minutes +":"+ seconds;
                                    break;
                                case "TotalTestCount":
                                    noiseMonitoring.TotalTestCount = Convert.ToInt32(noiseLimitMaxValue[1]);
                                    break;
                                default:
                                    // Inside the foreach, this continue moves to the next pair, so
                                    // unknown keys are ignored.
                                    continue;
                            }
                        }
                    }
                    // These are named exceeded alerts incorrectly.
                    // There are 3 valid scenarios here - NoiseLimit alerts, NoiseLevel alerts and Threshold Alerts
                    //     'NoiseLimit' Alerts are an alert generated when an elarm goes above the set ANSI/OSHA/Custom limits for a frequency
                    //     'NoiseLevel' alerts are an alert sent when a period of noise for a test is above the decibel levels for that frequency
                    //     'Threshold' alerts are alert sent for a thrshold decibel level for a specific frequency not met
                    if (Equals(firstValue, "NoiseLevelAlerts"))
                    {
                        var value = element.FirstAttribute.NextAttribute.Value;
                        if (string.IsNullOrEmpty(value))
                            continue;
                        // Each entry is freq:count:percent. An entry without exactly three parts
                        // still adds a NoiseLimit with default fields. The alerts are then copied
                        // onto the limits with the same frequency. Alerts whose frequency has no
                        // limit are dropped. If several alerts share a frequency, the last one
                        // wins.
                        var exceededAlerts = new List<NoiseLimit>();
                        var alerts = value.Split('|').ToList();
                        foreach (var alertSplit in alerts)
                        {
                            var alert = alertSplit.Split(':').ToList();
                            var exceededAlert = new NoiseLimit();
                            if (alert.Count == 3)
                            {
                                // Frequency and count are integers. The percent is parsed with the
                                // invariant culture, so a dot decimal separator is expected.
                                exceededAlert.Frequency = Convert.ToInt32(alert[0]);
                                exceededAlert.AlertCount = Convert.ToInt32(alert[1]);
                                exceededAlert.AlertPercent = Convert.ToDouble(alert[2], CultureInfo.InvariantCulture);
                            }
                            exceededAlerts.Add(exceededAlert);
                        }

                        // Iterates the limits set by an earlier NoiseLimits element; the alert
                        // values are written onto those same limit entries.
                        foreach (var limit in noiseMonitoring.Limits)
                        {
                            var freq = limit.Frequency;
                            foreach (var exceededAlert in exceededAlerts)
                            {
                                if (Equals(exceededAlert.Frequency, freq))
                                {
                                    limit.AlertCount = exceededAlert.AlertCount;
                                    limit.AlertPercent = exceededAlert.AlertPercent;
                                }
                            }
                        }
                    }

                    // This key has no empty check. Only the exact uppercase values NONE and HIGH
                    // are recognised, and anything else, an empty string included, sets the alert
                    // to null.
                    if (Equals(firstValue, "DistractionAlert"))
                    {
                        var value = element.FirstAttribute.NextAttribute.Value;
                        switch (value)
                        {
                            case "NONE":
                                noiseMonitoring.DistractionAlert = DistractionAlert.None;
                                break;
                            case "HIGH":
                                noiseMonitoring.DistractionAlert = DistractionAlert.High;
                                break;
                            default:
                                noiseMonitoring.DistractionAlert = null;
                                break;
                        }
                    }

                    // Each ThresholdAlert element adds one alert to the list, so multiple alerts
                    // are kept rather than overwritten.
                    if (Equals(firstValue, "ThresholdAlert"))
                    {
                        var value = element.FirstAttribute.NextAttribute.Value;
                        if (string.IsNullOrEmpty(value))
                            continue;
                        ThresholdAlert thresholdAlert = GetThresholdAlert(value);
                        thresholdAlerts.Add(thresholdAlert);
                    }

                }
            }

            // Assigned after the loop, so the result carries an empty list when no threshold
            // alerts were found.
            noiseMonitoring.ThresholdAlerts = thresholdAlerts;
            return noiseMonitoring;
        }

        /// <summary>
        /// Matching is case-sensitive, so "ansi" or "osha" return null just like an unknown value.
        /// </summary>
        static NoiseLimitType GetNoiseLimitType(string value)
        {
            switch (value)
            {
                case "ANSI":
                    return NoiseLimitType.ANSI;
                case "Custom":
                    return NoiseLimitType.Custom;
                case "OSHA":
                    return NoiseLimitType.OSHA;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The format is "freq:limit|freq:limit". An entry without a colon gets only a frequency,
        /// and an entry with more than two parts keeps the default limit. An empty segment, such as
        /// one left by a trailing pipe, makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        static IEnumerable<NoiseLimit> GetNoiseLimits(string limitsValue)
        {
            List<NoiseLimit> limits = new List<NoiseLimit>();
            var limitsSplit = limitsValue.Split('|').ToList();
            foreach (var limitString in limitsSplit)
            {
                var limitValue = limitString.Split(':').ToList();
                var limit = new NoiseLimit();
                if (limitValue.Count > 0)
                {
                    limit.Frequency = Convert.ToInt32(limitValue[0]);
                }
                if (limitValue.Count == 2)
                {
                    limit.Limit = Convert.ToDouble(limitValue[1], CultureInfo.InvariantCulture);
                }
                limits.Add(limit);
            }
            return limits;
        }

        /// <summary>
        /// Uses the same "freq:value|freq:value" layout as the limits, storing the second part as
        /// the measured level. It treats missing parts and empty segments the same way.
        /// </summary>
        static IEnumerable<AverageNoiseLevel> GetNoiseAverageLevels(string levels)
        {
            List<AverageNoiseLevel> averageNoiseLevels = new List<AverageNoiseLevel>();
            var averageSplit = levels.Split('|').ToList();
            foreach (var level in averageSplit)
            {
                var averageValue = level.Split(':').ToList();
                var averageLevel = new AverageNoiseLevel();
                if (averageValue.Count > 0)
                {
                    averageLevel.Frequency = Convert.ToInt32(averageValue[0]);
                }
                if (averageValue.Count == 2)
                {
                    averageLevel.Measured = Convert.ToDouble(averageValue[1], CultureInfo.InvariantCulture);
                }
                averageNoiseLevels.Add(averageLevel);
            }
            return averageNoiseLevels;
        }

        /// <summary>
        /// Builds one alert from "Key:Value" pairs. For example,
        /// "ToneType:Air|Ear:Left|Freq:1000|Threshold:40|NoiseLevel:32.5" yields air conduction,
        /// left ear, 1000, 40 and 32.5. Pairs without exactly two parts and unknown keys are
        /// ignored, and a repeated key lets the last value win.
        /// </summary>
        static ThresholdAlert GetThresholdAlert(string thresholdAlert)
        {
            ThresholdAlert alert = new ThresholdAlert();
            List<string> alertsSplit = thresholdAlert.Split('|').ToList();
            foreach (var alertString in alertsSplit)
            {
                List<string> alertValue = alertString.Split(':').ToList();
                if (alertValue.Count == 2)
                {
                    var key = alertValue[0];
                    if (Equals(key, "ToneType"))
                    {
                        var value = alertValue[1];
                        // Tone type matching is case-sensitive, and any other value resets
                        // ToneType to null.
                        switch (value)
                        {
                            case "Air":
                                alert.ToneType = GaldaLin.Domain.Model.ConductionType.Air;
                                break;
                            case "Bone":
                                alert.ToneType = GaldaLin.Domain.Model.ConductionType.Bone;
                                break;
                            default:
                                alert.ToneType = null;
                                break;
                        }
                    }
                    if (Equals(key, "Ear"))
                    {
                        // The ear value is upper-cased first, so "left" and "Left" both match.
                        // Unrecognised values leave Ear at whatever it already held.
                        string ear = alertValue[1].ToUpper();
                        if (Equals(ear, "LEFT"))
                        {
                            alert.Ear = Ear.Left;
                        }
                        if (Equals(ear, "RIGHT"))
                        {
                            alert.Ear = Ear.Right;
                        }
                    }

                    if (Equals(key, "Freq"))
                    {
                        // Freq and Threshold are parsed as integers, so a decimal such as "40.5"
                        // throws.
                        alert.Frequency = Convert.ToInt32(alertValue[1]);
                    }
                    if (Equals(key, "Threshold"))
                    {
                        alert.Threshold = Convert.ToInt32(alertValue[1]);
                    }
                    if (Equals(key, "NoiseLevel"))
                    {
                        // The noise level is a double parsed with the invariant culture, so it
                        // expects a dot as the decimal separator.
                        alert.NoiseLevel = Convert.ToDouble(alertValue[1], CultureInfo.InvariantCulture);
                    }
                }
            }

            return alert;
        }
    }
}
