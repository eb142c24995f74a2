/*
 * Converts stored reflex decay, ETF intact, ETF patulous and MultiHz test records from older XML
 * schema versions toward the TwoZero schema. It either steps one version at a time along OneZero,
 * OneOne, OneTwoOne, TwoZero, or goes straight from OneOne to TwoZero. Each array converter walks
 * its source in order and builds a fresh target object per element. It copies plain values as they
 * are and hands enums and nested records to helper overloads that C# picks by the source type.
 * Group converters call the matching item converters, so a group and its items reach the same
 * version in one call. Every method is static and keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using OldPath = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using NewPath = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
using OneOne = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using OneTwoOne = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One;
using OneZero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero;
using TwoZero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;

namespace ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml
{
    /// <summary>
    /// Translates nested objects from older versions.
    /// </summary>
    public partial class ClientConverter
    {
        /// <summary>
        /// Converts OneTwoOne reflex decay groups to TwoZero. ReflexResult goes through
        /// ConvertReflexResult here, while the OneOne overload uses ConvertReflexResultTwoZero,
        /// because the source enum types differ.
        /// </summary>
        private static NewPath.ReflexDecayDataGroup[] ConvertReflexDecayDataGroups(IEnumerable<OneTwoOne.ReflexDecayDataGroup> reflexDecayDataGroupsOneTwoOne)
        {
            // Collecting into a List keeps source order, so the Nth group out matches the Nth
            // group in; the array is made only at the end, after every element has converted.
            var result = new List<NewPath.ReflexDecayDataGroup>();
            // A null input gives an empty array, not null; every converter in this class follows
            // the same rule, so callers can index the result without a check.
            if (reflexDecayDataGroupsOneTwoOne != null)
            {
                // The source is walked once. An exception from any helper leaves the loop, the
                // local list is dropped, and the caller gets the exception rather than a partly
                // filled array.
                foreach (var reflexDecayDataGroup in reflexDecayDataGroupsOneTwoOne)
                {
                    // Items here are OneTwoOne data, so overload resolution sends them to the
                    // ConvertReflexDecayDataTwoZero taking OneTwoOne items. AutoSequence, Guid and
                    // TestTime are assigned as they are, so their types must agree in both
                    // schemas.
                    result.Add(new NewPath.ReflexDecayDataGroup
                    {
                        AutoSequence = reflexDecayDataGroup.AutoSequence,
                        EarSide = ConvertEarSideTwoZero(reflexDecayDataGroup.EarSide),
                        Guid = reflexDecayDataGroup.Guid,
                        Items = ConvertReflexDecayDataTwoZero(reflexDecayDataGroup.Items),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(reflexDecayDataGroup.ProbeToneFrequency),
                        ReflexResult = ConvertReflexResult(reflexDecayDataGroup.ReflexResult),
                        TestErrorCode = ConvertTestErrorCodeTwoZero(reflexDecayDataGroup.TestErrorCode),
                        TestTime = reflexDecayDataGroup.TestTime
                    });
                }
            }
            // An empty source also ends here with a zero-length array, so after conversion an
            // empty input and a missing input look the same.
            return result.ToArray();
        }

        /// <summary>
        /// Converts OneOne groups straight to TwoZero, skipping OneTwoOne; its items go through the
        /// OneOne-to-TwoZero item overload.
        /// </summary>
        private static NewPath.ReflexDecayDataGroup[] ConvertReflexDecayDataGroupsTwoZero(IEnumerable<OldPath.ReflexDecayDataGroup> reflexDecayDataGroupsOneOne)
        {
            var result = new List<NewPath.ReflexDecayDataGroup>();
            // Same null rule as the OneTwoOne overload above; apart from the input type, the loop
            // body differs only in which ReflexResult helper is called.
            if (reflexDecayDataGroupsOneOne != null)
            {
                foreach (var reflexDecayDataGroup in reflexDecayDataGroupsOneOne)
                {
                    // Items here are OneOne data, so the call resolves to the OneOne-to-TwoZero
                    // item overload, not the OneTwoOne one reached under the same name from the
                    // other group converter.
                    result.Add(new NewPath.ReflexDecayDataGroup
                    {
                        AutoSequence = reflexDecayDataGroup.AutoSequence,
                        EarSide = ConvertEarSideTwoZero(reflexDecayDataGroup.EarSide),
                        Guid = reflexDecayDataGroup.Guid,
                        Items = ConvertReflexDecayDataTwoZero(reflexDecayDataGroup.Items),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(reflexDecayDataGroup.ProbeToneFrequency),
                        ReflexResult = ConvertReflexResultTwoZero(reflexDecayDataGroup.ReflexResult),
                        TestErrorCode = ConvertTestErrorCodeTwoZero(reflexDecayDataGroup.TestErrorCode),
                        TestTime = reflexDecayDataGroup.TestTime
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// First step of the chain OneZero, OneOne, OneTwoOne, TwoZero. OldPath and OneOne alias
        /// the same namespace, so constructing OldPath.ReflexDecayData yields the declared OneOne
        /// return type.
        /// </summary>
        private static OneOne.ReflexDecayData[] ConvertReflexDecayData(IEnumerable<OneZero.ReflexDecayData> reflexDecayDataOneZero)
        {
            var result = new List<OneOne.ReflexDecayData>();
            if (reflexDecayDataOneZero != null)
            {
                foreach (var data in reflexDecayDataOneZero)
                {
                    // Decay, IntensityLevel, OnTime, OffTime, Peak, Points, Pressure, Guid and
                    // TestTime are copied without conversion, so their types must match in OneZero
                    // and OneOne. Only EarSide, ProbeToneFrequency, Stimulus and StimulusEar go
                    // through helpers picked by their OneZero types.
                    result.Add(new OldPath.ReflexDecayData
                    {
                        Decay = data.Decay,
                        EarSide = ConvertEarSide(data.EarSide),
                        Guid = data.Guid,
                        IntensityLevel = data.IntensityLevel,
                        OffTime = data.OffTime,
                        OnTime = data.OnTime,
                        Peak = data.Peak,
                        Points = data.Points,
                        Pressure = data.Pressure,
                        ProbeToneFrequency = ConvertProbeToneFrequency(data.ProbeToneFrequency),
                        ReflexResult = data.ReflexResult,
                        Stimulus = ConvertStimulus(data.Stimulus),
                        StimulusEar = ConvertStimulusEar(data.StimulusEar),
                        TestTime = data.TestTime
                    });
                }
            }
            // One output item per input item, in input order; the caller can chain this result
            // straight into the OneOne overload below.
            return result.ToArray();
        }

        /// <summary>
        /// Same field set as the OneZero overload; C# overload resolution picks this one by the
        /// OneOne element type.
        /// </summary>
        private static OneTwoOne.ReflexDecayData[] ConvertReflexDecayData(IEnumerable<OneOne.ReflexDecayData> reflexDecayDataOneOne)
        {
            // Output is one step above the input, so feeding it the result of the OneZero overload
            // carries items from OneZero to OneTwoOne in two calls.
            var result = new List<OneTwoOne.ReflexDecayData>();
            if (reflexDecayDataOneOne != null)
            {
                foreach (var data in reflexDecayDataOneOne)
                {
                    // Item-level ReflexResult is assigned as is, while group-level ReflexResult
                    // goes through a helper. The item member type must therefore be the same in
                    // OneOne and OneTwoOne even where the group ones differ.
                    result.Add(new OneTwoOne.ReflexDecayData
                    {
                        Decay = data.Decay,
                        EarSide = ConvertEarSide(data.EarSide),
                        Guid = data.Guid,
                        IntensityLevel = data.IntensityLevel,
                        OffTime = data.OffTime,
                        OnTime = data.OnTime,
                        Peak = data.Peak,
                        Points = data.Points,
                        Pressure = data.Pressure,
                        ProbeToneFrequency = ConvertProbeToneFrequency(data.ProbeToneFrequency),
                        ReflexResult = data.ReflexResult,
                        Stimulus = ConvertStimulus(data.Stimulus),
                        StimulusEar = ConvertStimulusEar(data.StimulusEar),
                        TestTime = data.TestTime
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Direct OneOne-to-TwoZero path. It uses the TwoZero variants for Stimulus and
        /// StimulusEar, while the OneTwoOne overload below calls the unsuffixed ones, so each
        /// helper overload must return the TwoZero type for its source.
        /// </summary>
        private static NewPath.ReflexDecayData[] ConvertReflexDecayDataTwoZero(IEnumerable<OldPath.ReflexDecayData> reflexDecayDataOneOne)
        {
            // ConvertReflexDecayDataGroupsTwoZero relies on this overload for its Items, so
            // changing its input type breaks that group path.
            var result = new List<NewPath.ReflexDecayData>();
            if (reflexDecayDataOneOne != null)
            {
                foreach (var data in reflexDecayDataOneOne)
                {
                    // Only the members listed here are set; any other member of the TwoZero item
                    // type keeps its default value. Every helper called is the TwoZero-suffixed
                    // form and must accept OneOne values.
                    result.Add(new NewPath.ReflexDecayData
                    {
                        Decay = data.Decay,
                        EarSide = ConvertEarSideTwoZero(data.EarSide),
                        Guid = data.Guid,
                        IntensityLevel = data.IntensityLevel,
                        OffTime = data.OffTime,
                        OnTime = data.OnTime,
                        Peak = data.Peak,
                        Points = data.Points,
                        Pressure = data.Pressure,
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(data.ProbeToneFrequency),
                        ReflexResult = data.ReflexResult,
                        Stimulus = ConvertStimulusTwoZero(data.Stimulus),
                        StimulusEar = ConvertStimulusEarTwoZero(data.StimulusEar),
                        TestTime = data.TestTime
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The unsuffixed ConvertStimulus and ConvertStimulusEar must have overloads taking
        /// OneTwoOne and returning TwoZero types for this to compile.
        /// </summary>
        private static NewPath.ReflexDecayData[] ConvertReflexDecayDataTwoZero(IEnumerable<OneTwoOne.ReflexDecayData> reflexDecayDataOneTwoOne)
        {
            // Reached from ConvertReflexDecayDataGroups, which passes OneTwoOne items. Its output
            // must match the OneOne overload above, because both feed the same TwoZero group type.
            var result = new List<NewPath.ReflexDecayData>();
            if (reflexDecayDataOneTwoOne != null)
            {
                foreach (var data in reflexDecayDataOneTwoOne)
                {
                    // Decay, Peak, Points, Pressure, IntensityLevel and the on and off times are
                    // copied as they are, just as in the OneOne overload. The two item converters
                    // therefore differ only in which helpers they call.
                    result.Add(new NewPath.ReflexDecayData
                    {
                        Decay = data.Decay,
                        EarSide = ConvertEarSideTwoZero(data.EarSide),
                        Guid = data.Guid,
                        IntensityLevel = data.IntensityLevel,
                        OffTime = data.OffTime,
                        OnTime = data.OnTime,
                        Peak = data.Peak,
                        Points = data.Points,
                        Pressure = data.Pressure,
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(data.ProbeToneFrequency),
                        ReflexResult = data.ReflexResult,
                        Stimulus = ConvertStimulus(data.Stimulus),
                        StimulusEar = ConvertStimulusEar(data.StimulusEar),
                        TestTime = data.TestTime
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// OneZero to OneOne ETF intact groups. CurrentTympData and SweepRate are copied as is, so
        /// their types must match across the two versions.
        /// </summary>
        private static OneOne.EtfIntactDataGroup[] ConvertEtfIntactDataGroups(IEnumerable<OneZero.EtfIntactDataGroup> etfIntactDataGroupsOneZero)
        {
            var result = new List<OneOne.EtfIntactDataGroup>();
            if (etfIntactDataGroupsOneZero != null)
            {
                foreach (var dataGroup in etfIntactDataGroupsOneZero)
                {
                    // Items is converted with ConvertEtfIntactData, whose overload for OneZero
                    // items must yield OneOne items to fit this group. Admittance, DataScaling,
                    // PressureRange, TestErrorCode and TestType go through unsuffixed helpers
                    // chosen by their OneZero types. Compensated, Marked and AutoSequence are
                    // assigned as they are.
                    result.Add(new OldPath.EtfIntactDataGroup
                    {
                        Admittance = ConvertAdmittance(dataGroup.Admittance),
                        AutoSequence = dataGroup.AutoSequence,
                        Compensated = dataGroup.Compensated,
                        CurrentTympData = dataGroup.CurrentTympData,
                        DataScaling = ConvertDataScaling(dataGroup.DataScaling),
                        EarSide = ConvertEarSide(dataGroup.EarSide),
                        Guid = dataGroup.Guid,
                        Items = ConvertEtfIntactData(dataGroup.Items),
                        Marked = dataGroup.Marked,
                        PressureRange = ConvertPressureRange(dataGroup.PressureRange),
                        ProbeToneFrequency = ConvertProbeToneFrequency(dataGroup.ProbeToneFrequency),
                        SweepRate = dataGroup.SweepRate,
                        TestErrorCode = ConvertTestErrorCode(dataGroup.TestErrorCode),
                        TestTime = dataGroup.TestTime,
                        TestType = ConvertTestType(dataGroup.TestType)
                    });
                }
            }
            // The result is OneOne and can be passed straight to the next overload to reach
            // OneTwoOne.
            return result.ToArray();
        }

        /// <summary>
        /// OneOne to OneTwoOne; every enum goes through the unsuffixed overloads that are chosen by
        /// the source type.
        /// </summary>
        private static OneTwoOne.EtfIntactDataGroup[] ConvertEtfIntactDataGroups(IEnumerable<OneOne.EtfIntactDataGroup> etfIntactDataGroupsOneOne)
        {
            var result = new List<OneTwoOne.EtfIntactDataGroup>();
            if (etfIntactDataGroupsOneOne != null)
            {
                foreach (var dataGroup in etfIntactDataGroupsOneOne)
                {
                    // The member list matches the OneZero overload exactly, so a group passed
                    // through both overloads keeps every listed value. Any OneTwoOne member not
                    // set here keeps its default.
                    result.Add(new OneTwoOne.EtfIntactDataGroup
                    {
                        Admittance = ConvertAdmittance(dataGroup.Admittance),
                        AutoSequence = dataGroup.AutoSequence,
                        Compensated = dataGroup.Compensated,
                        CurrentTympData = dataGroup.CurrentTympData,
                        DataScaling = ConvertDataScaling(dataGroup.DataScaling),
                        EarSide = ConvertEarSide(dataGroup.EarSide),
                        Guid = dataGroup.Guid,
                        Items = ConvertEtfIntactData(dataGroup.Items),
                        Marked = dataGroup.Marked,
                        PressureRange = ConvertPressureRange(dataGroup.PressureRange),
                        ProbeToneFrequency = ConvertProbeToneFrequency(dataGroup.ProbeToneFrequency),
                        SweepRate = dataGroup.SweepRate,
                        TestErrorCode = ConvertTestErrorCode(dataGroup.TestErrorCode),
                        TestTime = dataGroup.TestTime,
                        TestType = ConvertTestType(dataGroup.TestType)
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// OneTwoOne to TwoZero. Items uses the unsuffixed ConvertEtfIntactData, which therefore
        /// needs an overload taking OneTwoOne items and returning TwoZero items.
        /// </summary>
        private static NewPath.EtfIntactDataGroup[] ConvertEtfIntactDataGroups(IEnumerable<OneTwoOne.EtfIntactDataGroup> etfIntactDataGroupsOneTwoOne)
        {
            // Last step of the stepped chain: every helper except the Items one switches to its
            // TwoZero-suffixed name.
            var result = new List<NewPath.EtfIntactDataGroup>();
            if (etfIntactDataGroupsOneTwoOne != null)
            {
                foreach (var dataGroup in etfIntactDataGroupsOneTwoOne)
                {
                    // CurrentTympData, SweepRate, Compensated and Marked are still copied as they
                    // are, as in the earlier steps, so these types must agree across all four
                    // schema versions for the chain to compile.
                    result.Add(new NewPath.EtfIntactDataGroup
                    {
                        Admittance = ConvertAdmittanceTwoZero(dataGroup.Admittance),
                        AutoSequence = dataGroup.AutoSequence,
                        Compensated = dataGroup.Compensated,
                        CurrentTympData = dataGroup.CurrentTympData,
                        DataScaling = ConvertDataScalingTwoZero(dataGroup.DataScaling),
                        EarSide = ConvertEarSideTwoZero(dataGroup.EarSide),
                        Guid = dataGroup.Guid,
                        Items = ConvertEtfIntactData(dataGroup.Items),
                        Marked = dataGroup.Marked,
                        PressureRange = ConvertPressureRangeTwoZero(dataGroup.PressureRange),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(dataGroup.ProbeToneFrequency),
                        SweepRate = dataGroup.SweepRate,
                        TestErrorCode = ConvertTestErrorCodeTwoZero(dataGroup.TestErrorCode),
                        TestTime = dataGroup.TestTime,
                        TestType = ConvertTestTypeTwoZero(dataGroup.TestType)
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Direct OneOne to TwoZero path, used when the OneTwoOne step is skipped.
        /// </summary>
        private static NewPath.EtfIntactDataGroup[] ConvertEtfIntactDataGroupsTwoZero(IEnumerable<OldPath.EtfIntactDataGroup> etfIntactDataGroupsOneOne)
        {
            var result = new List<NewPath.EtfIntactDataGroup>();
            if (etfIntactDataGroupsOneOne != null)
            {
                foreach (var dataGroup in etfIntactDataGroupsOneOne)
                {
                    // Only Items differs from the OneTwoOne overload. It calls
                    // ConvertEtfIntactDataTwoZero because the unsuffixed ConvertEtfIntactData,
                    // given OneOne items, resolves to the step that yields OneTwoOne items, which
                    // would not fit this TwoZero group.
                    result.Add(new NewPath.EtfIntactDataGroup
                    {
                        Admittance = ConvertAdmittanceTwoZero(dataGroup.Admittance),
                        AutoSequence = dataGroup.AutoSequence,
                        Compensated = dataGroup.Compensated,
                        CurrentTympData = dataGroup.CurrentTympData,
                        DataScaling = ConvertDataScalingTwoZero(dataGroup.DataScaling),
                        EarSide = ConvertEarSideTwoZero(dataGroup.EarSide),
                        Guid = dataGroup.Guid,
                        Items = ConvertEtfIntactDataTwoZero(dataGroup.Items),
                        Marked = dataGroup.Marked,
                        PressureRange = ConvertPressureRangeTwoZero(dataGroup.PressureRange),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(dataGroup.ProbeToneFrequency),
                        SweepRate = dataGroup.SweepRate,
                        TestErrorCode = ConvertTestErrorCodeTwoZero(dataGroup.TestErrorCode),
                        TestTime = dataGroup.TestTime,
                        TestType = ConvertTestTypeTwoZero(dataGroup.TestType)
                    });
                }
            }
            // Output matches the stepped path in shape, so callers can take either route to reach
            // a TwoZero ETF intact array.
            return result.ToArray();
        }

        /// <summary>
        /// Patulous groups exist only from OneTwoOne on, so there is just this one conversion, into
        /// TwoZero.
        /// </summary>
        private static NewPath.EtfPatulousDataGroup[] ConvertEtfPatulousDataGroups(IEnumerable<OneTwoOne.EtfPatulousDataGroup> etfPatulousDataGroupsOneTwoOne)
        {
            var result = new List<NewPath.EtfPatulousDataGroup>();
            if (etfPatulousDataGroupsOneTwoOne != null)
            {
                foreach (var dataGroup in etfPatulousDataGroupsOneTwoOne)
                {
                    // ClickRate and AutoSequence are assigned as they are. ReflexResult uses the
                    // unsuffixed ConvertReflexResult with a OneTwoOne value, the same helper the
                    // OneTwoOne reflex decay groups use, so it must return the TwoZero type here
                    // too.
                    result.Add(new NewPath.EtfPatulousDataGroup
                    {
                        EarSide = ConvertEarSideTwoZero(dataGroup.EarSide),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(dataGroup.ProbeToneFrequency),
                        TestErrorCode = ConvertTestErrorCodeTwoZero(dataGroup.TestErrorCode),
                        ClickRate = dataGroup.ClickRate,
                        ReflexResult = ConvertReflexResult(dataGroup.ReflexResult),
                        AutoSequence = dataGroup.AutoSequence,
                        Items = ConvertEtfPatulousDataTwoZero(dataGroup.Items),
                        Guid = dataGroup.Guid,
                        TestTime = dataGroup.TestTime
                    });
                }
            }
            // Empty or null input gives a zero-length array, like the other group converters.
            return result.ToArray();
        }

        /// <summary>
        /// PreStimulusTime and TestConditionType are patulous-only fields; Stimulus and StimulusEar
        /// use the unsuffixed overloads taking OneTwoOne values.
        /// </summary>
        private static NewPath.EtfPatulousData[] ConvertEtfPatulousDataTwoZero(IEnumerable<OneTwoOne.EtfPatulousData> etfPatulousDataOneTwoOne)
        {
            var result = new List<NewPath.EtfPatulousData>();
            if (etfPatulousDataOneTwoOne != null)
            {
                foreach (var data in etfPatulousDataOneTwoOne)
                {
                    // Pressure, Peak, Points, Decay, IntensityLevel, the timing members and
                    // PreStimulusTime are copied without conversion, so each must have the same
                    // type in OneTwoOne and TwoZero. TestConditionType goes through the unsuffixed
                    // helper, which must map a OneTwoOne value to the TwoZero type.
                    result.Add(new NewPath.EtfPatulousData
                    {
                        EarSide = ConvertEarSideTwoZero(data.EarSide),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(data.ProbeToneFrequency),
                        Guid = data.Guid,
                        Stimulus = ConvertStimulus(data.Stimulus),
                        StimulusEar = ConvertStimulusEar(data.StimulusEar),
                        IntensityLevel = data.IntensityLevel,
                        Pressure = data.Pressure,
                        OffTime = data.OffTime,
                        OnTime = data.OnTime,
                        Peak = data.Peak,
                        Points = data.Points,
                        PreStimulusTime = data.PreStimulusTime,
                        Decay = data.Decay,
                        TestConditionType = ConvertTestConditionType(data.TestConditionType),
                        TestTime = data.TestTime
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Converts OneTwoOne MultiHz groups to TwoZero. Frequencies is assigned by reference, so
        /// the new group shares the source array. A null input gives an empty array, but any
        /// element whose live, standard, delta or resonance data is null throws.
        /// </summary>
        private static NewPath.MultiHzDataGroup[] ConvertMultiHzDataGroups(IEnumerable<OneTwoOne.MultiHzDataGroup> multiHzDataGroupOneTwoOne)
        {
            var result = new List<NewPath.MultiHzDataGroup>();
            if (multiHzDataGroupOneTwoOne != null)
            {
                foreach (var dataGroup in multiHzDataGroupOneTwoOne)
                {
                    // Initializer members are evaluated top to bottom. A missing live record
                    // therefore throws before the raw, standard, delta, resonance and saved data
                    // are read, and the exception leaves the loop without returning any array.
                    // StartPressure and SweepRate are assigned as they are.
                    var newDataGroup = new NewPath.MultiHzDataGroup
                    {
                        Guid = dataGroup.Guid,
                        TestTime = dataGroup.TestTime,
                        EarSide = ConvertEarSideTwoZero(dataGroup.EarSide),
                        TestErrorCode = ConvertTestErrorCodeTwoZero(dataGroup.TestErrorCode),
                        IsComplete = dataGroup.IsComplete,
                        StartPressure = dataGroup.StartPressure,
                        PressureRange = ConvertPressureRangeTwoZero(dataGroup.PressureRange),
                        SweepRate = dataGroup.SweepRate,
                        Frequencies = dataGroup.Frequencies,
                        MultiHzLiveTympData = ConvertMultiHzLiveTympData(dataGroup.MultiHzLiveTympData),
                        MultiHzRawTympDatas = ConvertMultiHzRawTympDatas(dataGroup.MultiHzRawTympDatas),
                        MultiHzStandardTympData = ConvertMulitHzStandardTympData(dataGroup.MultiHzStandardTympData),
                        MultiHzDeltaData = ConvertMultiHzDelta(dataGroup.MultiHzDeltaData),
                        MultiHzResonanceTympData = ConvertMultiHzResonanceData(dataGroup.MultiHzResonanceTympData),
                        MultiHzSavedTympDatas = ConvertMultiHzSavedTympDatas(dataGroup.MultiHzSavedTympDatas)
                    };

                    // ClientAge is set only for Infant and Adult; any other source value leaves
                    // the new group's ClientAge at whatever the TwoZero type defaults to, so
                    // adding an age value to either schema needs a branch here.
                    if (dataGroup.ClientAge == OneTwoOne.ClientAge.Infant)
                    {
                        newDataGroup.ClientAge = TwoZero.ClientAge.Infant;
                    }
                    else if (dataGroup.ClientAge == OneTwoOne.ClientAge.Adult)
                    {
                        newDataGroup.ClientAge = TwoZero.ClientAge.Adult;
                    }

                    // Every source group yields one output group in source order, including groups
                    // whose ClientAge matched neither branch above.
                    result.Add(newDataGroup);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Unlike the array converters, this one has no null check: a group with no live tymp data,
        /// or live data with no MultiHzTympanometryData, throws NullReferenceException and stops
        /// the whole MultiHz conversion.
        /// </summary>
        private static NewPath.MultiHzLiveTympData ConvertMultiHzLiveTympData(OneTwoOne.MultiHzLiveTympData multiHzLiveTympData)
        {
            // The wrapper is created first and gets its record only once that record is fully
            // built. ProbeToneFrequency is copied as is here, not through
            // ConvertProbeToneFrequencyTwoZero as in the reflex and ETF converters, so on MultiHz
            // records its type must be the same in both schemas. TestType is always set to
            // MultiHz, whatever the source held.
            var liveTymp = new TwoZero.MultiHzLiveTympData();
            // Guid, TestTime and PressureGradient are copied here, as in the raw-data converter
            // below.
            var tympanometryData = new TwoZero.MultiHzTympanometryData
            {
                Guid = multiHzLiveTympData.MultiHzTympanometryData.Guid,
                TestTime = multiHzLiveTympData.MultiHzTympanometryData.TestTime,
                PressureGradient = multiHzLiveTympData.MultiHzTympanometryData.PressureGradient,
                EarSide = ConvertEarSideTwoZero(multiHzLiveTympData.MultiHzTympanometryData.EarSide),
                ProbeToneFrequency = multiHzLiveTympData.MultiHzTympanometryData.ProbeToneFrequency,
                TestType = TwoZero.TestType.MultiHz,
                Volume = multiHzLiveTympData.MultiHzTympanometryData.Volume,
                VolumeGradient = multiHzLiveTympData.MultiHzTympanometryData.VolumeGradient,
                TestDirection = ConvertTestDirectionTwoZero(multiHzLiveTympData.MultiHzTympanometryData.TestDirection),
                StartPressure = multiHzLiveTympData.MultiHzTympanometryData.StartPressure,
                Peaks = ConvertTympanometryPeaksTwoZero(multiHzLiveTympData.MultiHzTympanometryData.Peaks),
                Points = multiHzLiveTympData.MultiHzTympanometryData.Points
            };
            // The wrapper carries only this one record; any other member of the TwoZero wrapper
            // keeps its default.
            liveTymp.MultiHzTympanometryData = tympanometryData;
            // Built under the TwoZero alias and returned as NewPath.MultiHzLiveTympData; both
            // aliases name one namespace, so no cast is needed.
            return liveTymp;
        }

        /// <summary>
        /// An absent raw array gives an empty array, not null, but each element must carry a
        /// MultiHzTympanometryData or the loop throws.
        /// </summary>
        private static NewPath.MultiHzRawTympData[] ConvertMultiHzRawTympDatas(OneTwoOne.MultiHzRawTympData[] rawDatasOneTwoOne)
        {
            var result = new List<NewPath.MultiHzRawTympData>();
            if (rawDatasOneTwoOne != null)
            {
                // Each element is read through its MultiHzTympanometryData member, so a null
                // element throws at the first read, just as a null record inside it would.
                foreach (var data in rawDatasOneTwoOne)
                {
                    var newRawData = new NewPath.MultiHzRawTympData();
                    // This is the same mapping as the live converter, member for member, including
                    // the fixed MultiHz TestType and the unconverted ProbeToneFrequency. Live and
                    // raw records from one group therefore come out alike. Peaks is the only
                    // nested value converted through a helper.
                    var tympanometryData = new TwoZero.MultiHzTympanometryData
                    {
                        Guid = data.MultiHzTympanometryData.Guid,
                        TestTime = data.MultiHzTympanometryData.TestTime,
                        EarSide = ConvertEarSideTwoZero(data.MultiHzTympanometryData.EarSide),
                        ProbeToneFrequency = data.MultiHzTympanometryData.ProbeToneFrequency,
                        TestType = TwoZero.TestType.MultiHz,
                        Volume = data.MultiHzTympanometryData.Volume,
                        VolumeGradient = data.MultiHzTympanometryData.VolumeGradient,
                        PressureGradient = data.MultiHzTympanometryData.PressureGradient,
                        TestDirection = ConvertTestDirectionTwoZero(data.MultiHzTympanometryData.TestDirection),
                        StartPressure = data.MultiHzTympanometryData.StartPressure,
                        Peaks = ConvertTympanometryPeaksTwoZero(data.MultiHzTympanometryData.Peaks),
                        Points = data.MultiHzTympanometryData.Points
                    };
                    // Each raw entry gets its own new wrapper and record, so no two output entries
                    // share an object created here.
                    newRawData.MultiHzTympanometryData = tympanometryData;
                    result.Add(newRawData);
                }
            }
            // Output length always equals input length; an empty or null input gives a zero-length
            // array.
            return result.ToArray();
        }

        /// <summary>
        /// No null check: a group whose MultiHzStandardTympData is missing throws before the group
        /// is added.
        /// </summary>
        private static NewPath.MultiHzStandardTympData ConvertMulitHzStandardTympData(OneTwoOne.MultiHzStandardTympData multiHzStandardTymp)
        {
            // Only Admittance, Compensated and DataScaling are set; Admittance and DataScaling go
            // through the TwoZero helpers chosen by their OneTwoOne types, and Compensated is
            // copied as is.
            return new TwoZero.MultiHzStandardTympData
            {
                Admittance = ConvertAdmittanceTwoZero(multiHzStandardTymp.Admittance),
                Compensated = multiHzStandardTymp.Compensated,
                DataScaling = ConvertDataScalingTwoZero(multiHzStandardTymp.DataScaling)
            };
        }

        /// <summary>
        /// Throws on a null delta; only Admittance is carried over.
        /// </summary>
        private static NewPath.MultiHzDeltaData ConvertMultiHzDelta(OneTwoOne.MultiHzDeltaData delta)
        {
            // Built under the TwoZero alias and returned as the NewPath type, which names the same
            // namespace.
            return new TwoZero.MultiHzDeltaData
            {
                Admittance = ConvertAdmittanceTwoZero(delta.Admittance)
            };
        }

        /// <summary>
        /// Throws on null resonance data. Frequency is copied directly, so its type must match in
        /// both schemas.
        /// </summary>
        private static NewPath.MultiHzResonanceTympData ConvertMultiHzResonanceData(OneTwoOne.MultiHzResonanceTympData resonance)
        {
            // Same three members as the standard record plus Frequency, so resonance and saved
            // records share one mapping.
            return new TwoZero.MultiHzResonanceTympData
            {
                Admittance = ConvertAdmittanceTwoZero(resonance.Admittance),
                Compensated = resonance.Compensated,
                DataScaling = ConvertDataScalingTwoZero(resonance.DataScaling),
                Frequency = resonance.Frequency
            };
        }

        /// <summary>
        /// Null input gives an empty array, so the TwoZero group never holds a null
        /// MultiHzSavedTympDatas from this path.
        /// </summary>
        private static NewPath.MultiHzSavedTympData[] ConvertMultiHzSavedTympDatas(IEnumerable<OneTwoOne.MultiHzSavedTympData> savedTympDatas)
        {
            var result = new List<NewPath.MultiHzSavedTympData>();
            if (savedTympDatas != null)
            {
                foreach (var data in savedTympDatas)
                {
                    // Each saved entry maps the same way as the resonance record: Admittance and
                    // DataScaling through TwoZero helpers, Compensated and Frequency as they are.
                    // So Frequency's type must match in both schemas.
                    var converted = new TwoZero.MultiHzSavedTympData
                    {
                        Admittance = ConvertAdmittanceTwoZero(data.Admittance),
                        Compensated = data.Compensated,
                        DataScaling = ConvertDataScalingTwoZero(data.DataScaling),
                        Frequency = data.Frequency
                    };

                    // Saved entries keep their order, so an index into the source collection names
                    // the same entry in the result.
                    result.Add(converted);
                }
            }

            return result.ToArray();
        }
    }
}
