/*
 * Converts reflex and tympanometry-peak XML object graphs from older schema versions (One_Zero,
 * One_One, One_Two_One) to newer ones (One_One, One_Two_One, Two_Zero), building a new
 * target-version object for each source object, field by field. List converters walk an outer
 * sequence of arrays and hand each inner array to a group converter. That converter in turn sends
 * each group's Items to a per-measurement ReflexData converter and sends enum-like fields to small
 * per-field helpers; decay groups follow the same shape. Every collection converter treats a null
 * input as empty, keeps item order and returns a newly built array, never null. All methods are
 * private and static and share no state, so call order does not matter.
 */
namespace ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml
{
    using One_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
    using One_Two_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One;
    using One_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero;
    using Two_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This class converts xml objects to a newer or older version.  If used correctly, this will allow the client
    /// and instrument software to be kept up to date with new versions.  Versions in this class refer to the xml version,
    /// not the software version of the client (but can be related)
    /// </summary>
    public partial class ClientConverter
    {
        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="tympPeaksOneOne"></param>
        /// <returns></returns>
        private static One_Two_One.TympanometryPeak[] ConvertTympanometryPeaks(IEnumerable<One_One.TympanometryPeak> tympPeaksOneOne)
        {
            // Collects one converted peak for each source peak, in source order, so the output has
            // exactly as many entries as the input enumerates.
            List<One_Two_One.TympanometryPeak> returnedTympPeaksOneTwoOne = new List<One_Two_One.TympanometryPeak>();

            // A null source yields a zero-length array rather than null, so callers can index or
            // iterate the result without a null check.
            if (tympPeaksOneOne != null)
            {
                foreach (var tympPeakOneOne in tympPeaksOneOne)
                {
                    // Only Admittance needs a version-specific helper; Value is assigned directly,
                    // so its type must already be assignable between the two versions for this to
                    // compile.
                    returnedTympPeaksOneTwoOne.Add(new One_Two_One.TympanometryPeak()
                    {
                        Admittance = ConvertAdmittance(tympPeakOneOne.Admittance),
                        Value = tympPeakOneOne.Value
                    });
                }
            }

            // ToArray returns a new array even when the list is empty, so three source peaks give
            // a three-element array and a null source gives a zero-length one.
            return returnedTympPeaksOneTwoOne.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="tympPeaksOneOne"></param>
        /// <returns></returns>
        private static Two_Zero.TympanometryPeak[] ConvertTympanometryPeaksTwoZero(IEnumerable<One_One.TympanometryPeak> tympPeaksOneOne)
        {
            // Takes One_One input but targets Two_Zero. It needs a distinct name because
            // ConvertTympanometryPeaks already takes the same parameter type, and C# cannot
            // overload on return type alone.
            List<Two_Zero.TympanometryPeak> returnedTympPeaksTwoZero = new List<Two_Zero.TympanometryPeak>();

            if (tympPeaksOneOne != null)
            {
                foreach (var tympPeakOneOne in tympPeaksOneOne)
                {
                    // Uses the TwoZero admittance helper so the nested Admittance matches the
                    // Two_Zero peak type; the One_Two_One helper used above would produce the
                    // wrong type here.
                    returnedTympPeaksTwoZero.Add(new Two_Zero.TympanometryPeak()
                    {
                        Admittance = ConvertAdmittanceTwoZero(tympPeakOneOne.Admittance),
                        Value = tympPeakOneOne.Value
                    });
                }
            }

            // As with the other converters, an absent source becomes an empty array, never null.
            return returnedTympPeaksTwoZero.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="tympPeaksOneTwoOne"></param>
        /// <returns></returns>
        private static Two_Zero.TympanometryPeak[] ConvertTympanometryPeaksTwoZero(IEnumerable<One_Two_One.TympanometryPeak> tympPeaksOneTwoOne)
        {
            // Converts 1.2.1 peaks straight to 2.0 with the same per-item mapping as the One_One
            // overload; only the source element type differs, and overload resolution chooses
            // between the two.
            List<Two_Zero.TympanometryPeak> returnedTympPeaksTwoZero = new List<Two_Zero.TympanometryPeak>();

            if (tympPeaksOneTwoOne != null)
            {
                foreach (var tympPeakOneTwoOne in tympPeaksOneTwoOne)
                {
                    // Admittance again goes through the TwoZero helper, here with a One_Two_One
                    // source value, while Value passes through unchanged.
                    returnedTympPeaksTwoZero.Add(new Two_Zero.TympanometryPeak()
                    {
                        Admittance = ConvertAdmittanceTwoZero(tympPeakOneTwoOne.Admittance),
                        Value = tympPeakOneTwoOne.Value
                    });
                }
            }

            return returnedTympPeaksTwoZero.ToArray();
        }


        /// <summary>
        /// Convert the ReflexDataGroups.
        /// </summary>
        /// <param name="reflexDataGroupsOneZero"></param>
        /// <returns></returns>
        private static One_One.ReflexDataGroup[][] ConvertReflexDataGroupList(IEnumerable<One_Zero.ReflexDataGroup[]> reflexDataGroupsOneZero)
        {
            // Converts a jagged collection one inner array at a time, so the outer length and the
            // order of inner arrays are kept. The grouping of items inside each inner array is
            // kept as well.
            var returnedReflexDataGroupsOneOne = new List<One_One.ReflexDataGroup[]>();

            if (reflexDataGroupsOneZero != null)
            {
                foreach (var reflexDataGroupsArray in reflexDataGroupsOneZero)
                {
                    // An inner array that is null is still passed on; ConvertReflexDataGroups
                    // treats null as empty, so an input shaped like [[a,b], null, [c]] becomes
                    // [[a',b'], [], [c']] rather than dropping the middle slot.
                    returnedReflexDataGroupsOneOne.Add(ConvertReflexDataGroups(reflexDataGroupsArray));
                }
            }

            // The outer result is never null, and none of its inner arrays are null, because each
            // one comes from a converter that always returns an array.
            return returnedReflexDataGroupsOneOne.ToArray();
        }


        /// <summary>
        /// Convert the ReflexDataGroups.
        /// </summary>
        /// <param name="reflexDataGroupsOneTwoOne"></param>
        /// <returns></returns>
        private static Two_Zero.ReflexDataGroup[][] ConvertReflexDataGroupList(IEnumerable<One_Two_One.ReflexDataGroup[]> reflexDataGroupsOneTwoOne)
        {
            // Overload resolution on the element type picks the One_Two_One-to-Two_Zero group
            // converter for each inner array, so this overload moves 1.2.1 lists to 2.0 in one
            // step.
            var returnedReflexDataGroupsTwoZero = new List<Two_Zero.ReflexDataGroup[]>();

            if (reflexDataGroupsOneTwoOne != null)
            {
                foreach (var reflexDataGroupsArray in reflexDataGroupsOneTwoOne)
                {
                    // Each inner array keeps its position; a null inner array becomes an empty
                    // Two_Zero array, as in the One_Zero overload.
                    returnedReflexDataGroupsTwoZero.Add(ConvertReflexDataGroups(reflexDataGroupsArray));
                }
            }

            return returnedReflexDataGroupsTwoZero.ToArray();
        }


        /// <summary>
        /// Convert the ReflexDataGroups.
        /// </summary>
        /// <param name="reflexDataGroupsOneOne"></param>
        /// <returns></returns>
        private static One_Two_One.ReflexDataGroup[][] ConvertReflexDataGroupList(IEnumerable<One_One.ReflexDataGroup[]> reflexDataGroupsOneOne)
        {
            // Moves One_One lists up one version to One_Two_One; to reach Two_Zero from One_One,
            // use ConvertReflexDataGroupListTwoZero instead.
            var returnedReflexDataGroupsOneTwoOne = new List<One_Two_One.ReflexDataGroup[]>();

            if (reflexDataGroupsOneOne != null)
            {
                foreach (var reflexDataGroupsArray in reflexDataGroupsOneOne)
                {
                    returnedReflexDataGroupsOneTwoOne.Add(ConvertReflexDataGroups(reflexDataGroupsArray));
                }
            }

            return returnedReflexDataGroupsOneTwoOne.ToArray();
        }


        /// <summary>
        /// Convert the ReflexDataGroups.
        /// </summary>
        /// <param name="reflexDataGroupsOneOne"></param>
        /// <returns></returns>
        private static Two_Zero.ReflexDataGroup[][] ConvertReflexDataGroupListTwoZero(IEnumerable<One_One.ReflexDataGroup[]> reflexDataGroupsOneOne)
        {
            // Needs the TwoZero suffix because ConvertReflexDataGroupList already accepts the same
            // One_One parameter type and returns One_Two_One, and C# cannot tell overloads apart
            // by return type.
            var returnedReflexDataGroupsTwoZero = new List<Two_Zero.ReflexDataGroup[]>();

            if (reflexDataGroupsOneOne != null)
            {
                foreach (var reflexDataGroupsArray in reflexDataGroupsOneOne)
                {
                    // Must call the TwoZero-named group converter explicitly; the plain
                    // ConvertReflexDataGroups overload for One_One returns One_Two_One groups,
                    // which could not be added to this Two_Zero list.
                    returnedReflexDataGroupsTwoZero.Add(ConvertReflexDataGroupsTwoZero(reflexDataGroupsArray));
                }
            }

            return returnedReflexDataGroupsTwoZero.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="reflexDataGroupsOneZero"></param>
        /// <returns></returns>
        private static One_One.ReflexDataGroup[] ConvertReflexDataGroups(IEnumerable<One_Zero.ReflexDataGroup> reflexDataGroupsOneZero)
        {
            // Builds one One_One group for each One_Zero group, in source order; a null source
            // gives an empty array.
            List<One_One.ReflexDataGroup> returnedReflexDataGroupsOneOne = new List<One_One.ReflexDataGroup>();

            if (reflexDataGroupsOneZero != null)
            {
                foreach (var reflexDataGroupOneZero in reflexDataGroupsOneZero)
                {
                    // Fields fall into three kinds: enum-like values (ear side, probe tone,
                    // result, timing, type, stimulus, error code) go through per-field helpers,
                    // Items goes through the nested ReflexData converter, and scalars are assigned
                    // directly. Each Specified flag is copied next to its value, so the target
                    // keeps both halves of each pair.
                    returnedReflexDataGroupsOneOne.Add(new One_One.ReflexDataGroup()
                    {
                        AutoSequence = reflexDataGroupOneZero.AutoSequence,
                        EarSide = ConvertEarSide(reflexDataGroupOneZero.EarSide),
                        Guid = reflexDataGroupOneZero.Guid,
                        Items = ConvertReflexData(reflexDataGroupOneZero.Items),
                        ProbeToneFrequency = ConvertProbeToneFrequency(reflexDataGroupOneZero.ProbeToneFrequency),
                        ReflexResult = ConvertReflexResult(reflexDataGroupOneZero.ReflexResult),
                        ReflexTiming = ConvertReflexTiming(reflexDataGroupOneZero.ReflexTiming),
                        ReflexType = ConvertReflexType(reflexDataGroupOneZero.ReflexType),
                        StartIntensity = reflexDataGroupOneZero.StartIntensity,
                        StartIntensitySpecified = reflexDataGroupOneZero.StartIntensitySpecified,
                        Stimulus = ConvertStimulus(reflexDataGroupOneZero.Stimulus),
                        StimulusEar = ConvertStimulusEar(reflexDataGroupOneZero.StimulusEar),
                        StimulusType = ConvertStimulusType(reflexDataGroupOneZero.StimulusType),
                        StopIntensity = reflexDataGroupOneZero.StopIntensity,
                        StopIntensitySpecified = reflexDataGroupOneZero.StopIntensitySpecified,
                        TestErrorCode = ConvertTestErrorCode(reflexDataGroupOneZero.TestErrorCode),
                        TestId = reflexDataGroupOneZero.TestId,
                        TestTime = reflexDataGroupOneZero.TestTime,
                        Threshold = reflexDataGroupOneZero.Threshold,
                        ThresholdLevel = reflexDataGroupOneZero.ThresholdLevel,
                        ThresholdSeek = reflexDataGroupOneZero.ThresholdSeek
                    });
                }
            }

            // Returns a new array whose length equals the number of source groups.
            return returnedReflexDataGroupsOneOne.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="reflexDataGroupsOneOne"></param>
        /// <returns></returns>
        private static One_Two_One.ReflexDataGroup[] ConvertReflexDataGroups(IEnumerable<One_One.ReflexDataGroup> reflexDataGroupsOneOne)
        {
            // One_One-to-One_Two_One group step. The list converter for One_One input calls it on
            // each inner array.
            List<One_Two_One.ReflexDataGroup> returnedReflexDataGroupsOneTwoOne = new List<One_Two_One.ReflexDataGroup>();

            if (reflexDataGroupsOneOne != null)
            {
                foreach (var reflexDataGroupOneOne in reflexDataGroupsOneOne)
                {
                    // Same field layout as the One_Zero step; the helpers resolve by the One_One
                    // source types, and Items resolves to the One_One-to-One_Two_One ReflexData
                    // overload.
                    returnedReflexDataGroupsOneTwoOne.Add(new One_Two_One.ReflexDataGroup()
                    {
                        AutoSequence = reflexDataGroupOneOne.AutoSequence,
                        EarSide = ConvertEarSide(reflexDataGroupOneOne.EarSide),
                        Guid = reflexDataGroupOneOne.Guid,
                        Items = ConvertReflexData(reflexDataGroupOneOne.Items),
                        ProbeToneFrequency = ConvertProbeToneFrequency(reflexDataGroupOneOne.ProbeToneFrequency),
                        ReflexResult = ConvertReflexResult(reflexDataGroupOneOne.ReflexResult),
                        ReflexTiming = ConvertReflexTiming(reflexDataGroupOneOne.ReflexTiming),
                        ReflexType = ConvertReflexType(reflexDataGroupOneOne.ReflexType),
                        StartIntensity = reflexDataGroupOneOne.StartIntensity,
                        StartIntensitySpecified = reflexDataGroupOneOne.StartIntensitySpecified,
                        Stimulus = ConvertStimulus(reflexDataGroupOneOne.Stimulus),
                        StimulusEar = ConvertStimulusEar(reflexDataGroupOneOne.StimulusEar),
                        StimulusType = ConvertStimulusType(reflexDataGroupOneOne.StimulusType),
                        StopIntensity = reflexDataGroupOneOne.StopIntensity,
                        StopIntensitySpecified = reflexDataGroupOneOne.StopIntensitySpecified,
                        TestErrorCode = ConvertTestErrorCode(reflexDataGroupOneOne.TestErrorCode),
                        TestId = reflexDataGroupOneOne.TestId,
                        TestTime = reflexDataGroupOneOne.TestTime,
                        Threshold = reflexDataGroupOneOne.Threshold,
                        ThresholdLevel = reflexDataGroupOneOne.ThresholdLevel,
                        ThresholdSeek = reflexDataGroupOneOne.ThresholdSeek
                    });
                }
            }

            // A null or empty source produces a zero-length array.
            return returnedReflexDataGroupsOneTwoOne.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="reflexDataGroupsOneOne"></param>
        /// <returns></returns>
        private static Two_Zero.ReflexDataGroup[] ConvertReflexDataGroupsTwoZero(IEnumerable<One_One.ReflexDataGroup> reflexDataGroupsOneOne)
        {
            // Skips One_Two_One and goes from One_One straight to Two_Zero. It needs its own name
            // because ConvertReflexDataGroups already takes One_One input and returns One_Two_One.
            List<Two_Zero.ReflexDataGroup> returnedReflexDataGroupsTwoZero = new List<Two_Zero.ReflexDataGroup>();

            if (reflexDataGroupsOneOne != null)
            {
                foreach (var reflexDataGroupOneOne in reflexDataGroupsOneOne)
                {
                    // Every converted field here, Items included, uses a TwoZero-named helper,
                    // because the plain-named helpers for One_One input return One_Two_One types
                    // that would not fit the Two_Zero group.
                    returnedReflexDataGroupsTwoZero.Add(new Two_Zero.ReflexDataGroup()
                    {
                        AutoSequence = reflexDataGroupOneOne.AutoSequence,
                        EarSide = ConvertEarSideTwoZero(reflexDataGroupOneOne.EarSide),
                        Guid = reflexDataGroupOneOne.Guid,
                        Items = ConvertReflexDataTwoZero(reflexDataGroupOneOne.Items),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(reflexDataGroupOneOne.ProbeToneFrequency),
                        ReflexResult = ConvertReflexResultTwoZero(reflexDataGroupOneOne.ReflexResult),
                        ReflexTiming = ConvertReflexTimingTwoZero(reflexDataGroupOneOne.ReflexTiming),
                        ReflexType = ConvertReflexTypeTwoZero(reflexDataGroupOneOne.ReflexType),
                        StartIntensity = reflexDataGroupOneOne.StartIntensity,
                        StartIntensitySpecified = reflexDataGroupOneOne.StartIntensitySpecified,
                        Stimulus = ConvertStimulusTwoZero(reflexDataGroupOneOne.Stimulus),
                        StimulusEar = ConvertStimulusEarTwoZero(reflexDataGroupOneOne.StimulusEar),
                        StimulusType = ConvertStimulusTypeTwoZero(reflexDataGroupOneOne.StimulusType),
                        StopIntensity = reflexDataGroupOneOne.StopIntensity,
                        StopIntensitySpecified = reflexDataGroupOneOne.StopIntensitySpecified,
                        TestErrorCode = ConvertTestErrorCodeTwoZero(reflexDataGroupOneOne.TestErrorCode),
                        TestId = reflexDataGroupOneOne.TestId,
                        TestTime = reflexDataGroupOneOne.TestTime,
                        Threshold = reflexDataGroupOneOne.Threshold,
                        ThresholdLevel = reflexDataGroupOneOne.ThresholdLevel,
                        ThresholdSeek = reflexDataGroupOneOne.ThresholdSeek
                    });
                }
            }

            // Result is never null; its order follows the enumeration order of the source.
            return returnedReflexDataGroupsTwoZero.ToArray();
        }


        /// <summary>
        /// Convert the measurement type of the specified MeasurementTypeOneTwoOne to an enum defined in 2.0.
        /// </summary>
        /// <param name="measurementTypeOneTwoOne"></param>
        /// <returns></returns>
        private static Two_Zero.MeasurementType ConvertMeasurementName(One_Two_One.MeasurementType measurementTypeOneTwoOne)
        {
            // Receives the parsed value; TryParse always assigns the out parameter, and the branch
            // below replaces it when parsing fails.
            Two_Zero.MeasurementType returnedMeasurementTypeTwoZero;

            // Matches by member name, not numeric value: ToString gives the 1.2.1 name, which is
            // parsed as a 2.0 member of the same name, so values map correctly even if the
            // numbering differs between versions. The parse is case-sensitive, and a purely
            // numeric string, such as one from an undefined source value, parses successfully as
            // that number.
            if (Enum.TryParse(measurementTypeOneTwoOne.ToString(), out returnedMeasurementTypeTwoZero) == false)
            {
                // Any 1.2.1 name with no same-named 2.0 member falls back to None instead of
                // throwing.
                returnedMeasurementTypeTwoZero = Two_Zero.MeasurementType.None;
            }

            // The result is either the same-named 2.0 member, None, or, for an undefined numeric
            // source, the same raw number.
            return returnedMeasurementTypeTwoZero;
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="timeFromStimulusOneTwoOne"></param>
        /// <returns></returns>
        private static Two_Zero.TimeFromStimulus ConvertTimeFromStimulus(One_Two_One.TimeFromStimulus timeFromStimulusOneTwoOne)
        {
            // On is the starting value and also the fallback, so any source value other than On or
            // Off, such as an undefined numeric one, comes out as On.
            var returnedTimeFromStimulusTwoZero = Two_Zero.TimeFromStimulus.On;

            // Maps by explicit case rather than by name or number, so a renumbered member in
            // either version still maps correctly as long as these cases stay in place.
            switch (timeFromStimulusOneTwoOne)
            {
                // Each listed source member sets its same-named Two_Zero member; both cases break,
                // so only one assignment happens per call.
                case One_Two_One.TimeFromStimulus.On:
                    returnedTimeFromStimulusTwoZero = Two_Zero.TimeFromStimulus.On;
                    break;
                case One_Two_One.TimeFromStimulus.Off:
                    returnedTimeFromStimulusTwoZero = Two_Zero.TimeFromStimulus.Off;
                    break;
            }

            // Never throws for unknown input; the result is always On or Off.
            return returnedTimeFromStimulusTwoZero;
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="reflexDataGroupsOneTwoOne"></param>
        /// <returns></returns>
        private static Two_Zero.ReflexDataGroup[] ConvertReflexDataGroups(IEnumerable<One_Two_One.ReflexDataGroup> reflexDataGroupsOneTwoOne)
        {
            // One_Two_One-to-Two_Zero group step. The 1.2.1 list converter calls it on each inner
            // array.
            List<Two_Zero.ReflexDataGroup> returnedReflexDataGroupsTwoZero = new List<Two_Zero.ReflexDataGroup>();

            if (reflexDataGroupsOneTwoOne != null)
            {
                foreach (var reflexDataGroupOneTwoOne in reflexDataGroupsOneTwoOne)
                {
                    // Plain-named helpers here resolve to their One_Two_One-input overloads by
                    // argument type. Ear side, probe tone frequency and error code go through
                    // TwoZero-named helpers, and Items goes through the One_Two_One-to-Two_Zero
                    // ReflexData overload.
                    returnedReflexDataGroupsTwoZero.Add(new Two_Zero.ReflexDataGroup()
                    {
                        AutoSequence = reflexDataGroupOneTwoOne.AutoSequence,
                        EarSide = ConvertEarSideTwoZero(reflexDataGroupOneTwoOne.EarSide),
                        Guid = reflexDataGroupOneTwoOne.Guid,
                        Items = ConvertReflexData(reflexDataGroupOneTwoOne.Items),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(reflexDataGroupOneTwoOne.ProbeToneFrequency),
                        ReflexResult = ConvertReflexResult(reflexDataGroupOneTwoOne.ReflexResult),
                        ReflexTiming = ConvertReflexTiming(reflexDataGroupOneTwoOne.ReflexTiming),
                        ReflexType = ConvertReflexType(reflexDataGroupOneTwoOne.ReflexType),
                        StartIntensity = reflexDataGroupOneTwoOne.StartIntensity,
                        StartIntensitySpecified = reflexDataGroupOneTwoOne.StartIntensitySpecified,
                        Stimulus = ConvertStimulus(reflexDataGroupOneTwoOne.Stimulus),
                        StimulusEar = ConvertStimulusEar(reflexDataGroupOneTwoOne.StimulusEar),
                        StimulusType = ConvertStimulusType(reflexDataGroupOneTwoOne.StimulusType),
                        StopIntensity = reflexDataGroupOneTwoOne.StopIntensity,
                        StopIntensitySpecified = reflexDataGroupOneTwoOne.StopIntensitySpecified,
                        TestErrorCode = ConvertTestErrorCodeTwoZero(reflexDataGroupOneTwoOne.TestErrorCode),
                        TestId = reflexDataGroupOneTwoOne.TestId,
                        TestTime = reflexDataGroupOneTwoOne.TestTime,
                        Threshold = reflexDataGroupOneTwoOne.Threshold,
                        ThresholdLevel = reflexDataGroupOneTwoOne.ThresholdLevel,
                        ThresholdSeek = reflexDataGroupOneTwoOne.ThresholdSeek
                    });
                }
            }

            // A null source gives a zero-length Two_Zero array.
            return returnedReflexDataGroupsTwoZero.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="reflexDataOneZero"></param>
        /// <returns></returns>
        private static One_One.ReflexData[] ConvertReflexData(IEnumerable<One_Zero.ReflexData> reflexDataOneZero)
        {
            // Converts individual reflex measurements from One_Zero to One_One; the One_Zero group
            // converter calls it for each group's Items.
            var returnedReflexDatasOneOne = new List<One_One.ReflexData>();

            if (reflexDataOneZero != null)
            {
                foreach (var reflexDataOneZeroItem in reflexDataOneZero)
                {
                    // ReflexResult is assigned directly at this level, unlike the group-level
                    // field, which goes through ConvertReflexResult; Peak, Points, Pressure, times
                    // and intensity are assigned directly as well.
                    returnedReflexDatasOneOne.Add(new One_One.ReflexData()
                    {
                        EarSide = ConvertEarSide(reflexDataOneZeroItem.EarSide),
                        Guid = reflexDataOneZeroItem.Guid,
                        IntensityLevel = reflexDataOneZeroItem.IntensityLevel,
                        OffTime = reflexDataOneZeroItem.OffTime,
                        OnTime = reflexDataOneZeroItem.OnTime,
                        Peak = reflexDataOneZeroItem.Peak,
                        Points = reflexDataOneZeroItem.Points,
                        Pressure = reflexDataOneZeroItem.Pressure,
                        ProbeToneFrequency = ConvertProbeToneFrequency(reflexDataOneZeroItem.ProbeToneFrequency),
                        ReflexResult = reflexDataOneZeroItem.ReflexResult,
                        Stimulus = ConvertStimulus(reflexDataOneZeroItem.Stimulus),
                        StimulusEar = ConvertStimulusEar(reflexDataOneZeroItem.StimulusEar),
                        StimulusType = ConvertStimulusType(reflexDataOneZeroItem.StimulusType),
                        TestTime = reflexDataOneZeroItem.TestTime
                    });
                }
            }

            // One output per source measurement, in order; empty when the source is null.
            return returnedReflexDatasOneOne.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="reflexDataOneOne"></param>
        /// <returns></returns>
        private static One_Two_One.ReflexData[] ConvertReflexData(IEnumerable<One_One.ReflexData> reflexDataOneOne)
        {
            // One_One-to-One_Two_One measurement step. The One_One group converter uses it for
            // Items.
            var returnedReflexDatasOneTwoOne = new List<One_Two_One.ReflexData>();

            if (reflexDataOneOne != null)
            {
                foreach (var reflexDataOneOneItem in reflexDataOneOne)
                {
                    // Same field mapping as the One_Zero overload; only the helper overloads
                    // chosen for ear side, probe tone and stimulus fields change with the source
                    // type.
                    returnedReflexDatasOneTwoOne.Add(new One_Two_One.ReflexData()
                    {
                        EarSide = ConvertEarSide(reflexDataOneOneItem.EarSide),
                        Guid = reflexDataOneOneItem.Guid,
                        IntensityLevel = reflexDataOneOneItem.IntensityLevel,
                        OffTime = reflexDataOneOneItem.OffTime,
                        OnTime = reflexDataOneOneItem.OnTime,
                        Peak = reflexDataOneOneItem.Peak,
                        Points = reflexDataOneOneItem.Points,
                        Pressure = reflexDataOneOneItem.Pressure,
                        ProbeToneFrequency = ConvertProbeToneFrequency(reflexDataOneOneItem.ProbeToneFrequency),
                        ReflexResult = reflexDataOneOneItem.ReflexResult,
                        Stimulus = ConvertStimulus(reflexDataOneOneItem.Stimulus),
                        StimulusEar = ConvertStimulusEar(reflexDataOneOneItem.StimulusEar),
                        StimulusType = ConvertStimulusType(reflexDataOneOneItem.StimulusType),
                        TestTime = reflexDataOneOneItem.TestTime
                    });
                }
            }

            // Returns a new array, never null.
            return returnedReflexDatasOneTwoOne.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="reflexDatasOneTwoOne"></param>
        /// <returns></returns>
        private static Two_Zero.ReflexData[] ConvertReflexData(IEnumerable<One_Two_One.ReflexData> reflexDatasOneTwoOne)
        {
            // Converts 1.2.1 measurements to 2.0 and supplies Items for the
            // One_Two_One-to-Two_Zero group converter.
            var returnedReflexDatasTwoZero = new List<Two_Zero.ReflexData>();

            if (reflexDatasOneTwoOne != null)
            {
                foreach (var reflexDataOneOneItem in reflexDatasOneTwoOne)
                {
                    // Ear side and probe tone frequency use TwoZero-named helpers, while the
                    // stimulus fields use plain-named helpers that resolve by their One_Two_One
                    // argument types.
                    returnedReflexDatasTwoZero.Add(new Two_Zero.ReflexData()
                    {
                        EarSide = ConvertEarSideTwoZero(reflexDataOneOneItem.EarSide),
                        Guid = reflexDataOneOneItem.Guid,
                        IntensityLevel = reflexDataOneOneItem.IntensityLevel,
                        OffTime = reflexDataOneOneItem.OffTime,
                        OnTime = reflexDataOneOneItem.OnTime,
                        Peak = reflexDataOneOneItem.Peak,
                        Points = reflexDataOneOneItem.Points,
                        Pressure = reflexDataOneOneItem.Pressure,
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(reflexDataOneOneItem.ProbeToneFrequency),
                        ReflexResult = reflexDataOneOneItem.ReflexResult,
                        Stimulus = ConvertStimulus(reflexDataOneOneItem.Stimulus),
                        StimulusEar = ConvertStimulusEar(reflexDataOneOneItem.StimulusEar),
                        StimulusType = ConvertStimulusType(reflexDataOneOneItem.StimulusType),
                        TestTime = reflexDataOneOneItem.TestTime
                    });
                }
            }

            // Zero-length when the source is null.
            return returnedReflexDatasTwoZero.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="reflexDataOneTwoOne"></param>
        /// <returns></returns>
        private static Two_Zero.ReflexData[] ConvertReflexDataTwoZero(IEnumerable<One_Two_One.ReflexData> reflexDataOneTwoOne)
        {
            // Takes the same parameter type and builds the same Two_Zero fields as the
            // ConvertReflexData overload above, so a mapping change made to one should be made to
            // both for the two paths to agree.
            var returnedReflexDatasTwoZero = new List<Two_Zero.ReflexData>();

            if (reflexDataOneTwoOne != null)
            {
                foreach (var reflexDataOneOneItem in reflexDataOneTwoOne)
                {
                    // Same per-field choices as that overload: TwoZero helpers for ear side and
                    // probe tone frequency, plain-named helpers for the stimulus fields.
                    returnedReflexDatasTwoZero.Add(new Two_Zero.ReflexData()
                    {
                        EarSide = ConvertEarSideTwoZero(reflexDataOneOneItem.EarSide),
                        Guid = reflexDataOneOneItem.Guid,
                        IntensityLevel = reflexDataOneOneItem.IntensityLevel,
                        OffTime = reflexDataOneOneItem.OffTime,
                        OnTime = reflexDataOneOneItem.OnTime,
                        Peak = reflexDataOneOneItem.Peak,
                        Points = reflexDataOneOneItem.Points,
                        Pressure = reflexDataOneOneItem.Pressure,
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(reflexDataOneOneItem.ProbeToneFrequency),
                        ReflexResult = reflexDataOneOneItem.ReflexResult,
                        Stimulus = ConvertStimulus(reflexDataOneOneItem.Stimulus),
                        StimulusEar = ConvertStimulusEar(reflexDataOneOneItem.StimulusEar),
                        StimulusType = ConvertStimulusType(reflexDataOneOneItem.StimulusType),
                        TestTime = reflexDataOneOneItem.TestTime
                    });
                }
            }

            // Returns a new array whose length equals the number of source measurements.
            return returnedReflexDatasTwoZero.ToArray();
        }


        /// <summary>
        /// We've only made tweak changes from 1.0 to 1.2, so we're just copying each item.
        /// </summary>
        /// <param name="reflexDataOneOne"></param>
        /// <returns></returns>
        private static Two_Zero.ReflexData[] ConvertReflexDataTwoZero(IEnumerable<One_One.ReflexData> reflexDataOneOne)
        {
            // One_One-to-Two_Zero measurement step; ConvertReflexDataGroupsTwoZero uses it for
            // Items.
            var returnedReflexDatasTwoZero = new List<Two_Zero.ReflexData>();

            if (reflexDataOneOne != null)
            {
                foreach (var reflexDataOneOneItem in reflexDataOneOne)
                {
                    // All converted fields here use TwoZero-named helpers, stimulus fields
                    // included, because the plain helpers for One_One input return One_Two_One
                    // types.
                    returnedReflexDatasTwoZero.Add(new Two_Zero.ReflexData()
                    {
                        EarSide = ConvertEarSideTwoZero(reflexDataOneOneItem.EarSide),
                        Guid = reflexDataOneOneItem.Guid,
                        IntensityLevel = reflexDataOneOneItem.IntensityLevel,
                        OffTime = reflexDataOneOneItem.OffTime,
                        OnTime = reflexDataOneOneItem.OnTime,
                        Peak = reflexDataOneOneItem.Peak,
                        Points = reflexDataOneOneItem.Points,
                        Pressure = reflexDataOneOneItem.Pressure,
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(reflexDataOneOneItem.ProbeToneFrequency),
                        ReflexResult = reflexDataOneOneItem.ReflexResult,
                        Stimulus = ConvertStimulusTwoZero(reflexDataOneOneItem.Stimulus),
                        StimulusEar = ConvertStimulusEarTwoZero(reflexDataOneOneItem.StimulusEar),
                        StimulusType = ConvertStimulusTypeTwoZero(reflexDataOneOneItem.StimulusType),
                        TestTime = reflexDataOneOneItem.TestTime
                    });
                }
            }

            // Never null; order matches the source.
            return returnedReflexDatasTwoZero.ToArray();
        }


        /// <summary>
        /// Convert an array of ReflexDecayDataGroup objects from 1.0 to 1.1.
        /// </summary>
        /// <param name="reflexDecayDataGroupsOneZero"></param>
        /// <returns></returns>
        private static One_One.ReflexDecayDataGroup[] ConvertReflexDecayDataGroups(IEnumerable<One_Zero.ReflexDecayDataGroup> reflexDecayDataGroupsOneZero)
        {
            // Decay groups carry fewer fields than reflex groups; the same null-as-empty and
            // order-keeping rules apply.
            List<One_One.ReflexDecayDataGroup> returnedReflexDecayDataGroups = new List<One_One.ReflexDecayDataGroup>();

            if (reflexDecayDataGroupsOneZero != null)
            {
                foreach (var reflexDecayDataGroupOneZero in reflexDecayDataGroupsOneZero)
                {
                    // Items goes through ConvertReflexDecayData, which is chosen by the One_Zero
                    // item type. Guid, AutoSequence and TestTime are assigned directly.
                    returnedReflexDecayDataGroups.Add(new One_One.ReflexDecayDataGroup()
                    {
                        AutoSequence = reflexDecayDataGroupOneZero.AutoSequence,
                        EarSide = ConvertEarSide(reflexDecayDataGroupOneZero.EarSide),
                        Guid = reflexDecayDataGroupOneZero.Guid,
                        Items = ConvertReflexDecayData(reflexDecayDataGroupOneZero.Items),
                        ProbeToneFrequency = ConvertProbeToneFrequency(reflexDecayDataGroupOneZero.ProbeToneFrequency),
                        ReflexResult = ConvertReflexResult(reflexDecayDataGroupOneZero.ReflexResult),
                        TestErrorCode = ConvertTestErrorCode(reflexDecayDataGroupOneZero.TestErrorCode),
                        TestTime = reflexDecayDataGroupOneZero.TestTime
                    });
                }
            }

            // A null source gives a zero-length One_One array.
            return returnedReflexDecayDataGroups.ToArray();
        }


        /// <summary>
        /// Convert an array of ReflexDecayDataGroup objects from 1.1 to 1.2.
        /// </summary>
        /// <param name="reflexDecayDataGroupsOneOne"></param>
        /// <returns></returns>
        private static One_Two_One.ReflexDecayDataGroup[] ConvertReflexDecayDataGroups(IEnumerable<One_One.ReflexDecayDataGroup> reflexDecayDataGroupsOneOne)
        {
            // One_One-to-One_Two_One decay step; no Two_Zero decay converter appears in this file.
            List<One_Two_One.ReflexDecayDataGroup> returnedReflexDecayDataGroups = new List<One_Two_One.ReflexDecayDataGroup>();

            if (reflexDecayDataGroupsOneOne != null)
            {
                foreach (var reflexDecayDataGroupOneOne in reflexDecayDataGroupsOneOne)
                {
                    // Same field mapping as the One_Zero step, with helper overloads chosen by the
                    // One_One source types.
                    returnedReflexDecayDataGroups.Add(new One_Two_One.ReflexDecayDataGroup()
                    {
                        AutoSequence = reflexDecayDataGroupOneOne.AutoSequence,
                        EarSide = ConvertEarSide(reflexDecayDataGroupOneOne.EarSide),
                        Guid = reflexDecayDataGroupOneOne.Guid,
                        Items = ConvertReflexDecayData(reflexDecayDataGroupOneOne.Items),
                        ProbeToneFrequency = ConvertProbeToneFrequency(reflexDecayDataGroupOneOne.ProbeToneFrequency),
                        ReflexResult = ConvertReflexResult(reflexDecayDataGroupOneOne.ReflexResult),
                        TestErrorCode = ConvertTestErrorCode(reflexDecayDataGroupOneOne.TestErrorCode),
                        TestTime = reflexDecayDataGroupOneOne.TestTime
                    });
                }
            }

            // Returns a new array with one decay group for each source group.
            return returnedReflexDecayDataGroups.ToArray();
        }
    }
}
