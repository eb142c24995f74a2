/*
 * Migrates saved tympanometer test data between the versioned XML schema classes in steps: 1.0 to
 * 1.1, 1.1 to 1.2.1, and 1.1 or 1.2.1 to 2.0. Each step builds new target objects field by field
 * rather than casting. The test data set and settings methods split the work by section and pass
 * each part to a converter overloaded on its source type, so the argument's declared namespace
 * picks which step runs. Single objects that are null come back null, while null collections come
 * back as empty arrays. In the inline switches, a probe tone frequency outside the four known
 * values stops the conversion with an exception, whereas an unknown contralateral ear side falls
 * back to probe.
 */
using One_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero;
using One_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using One_Two_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One;
using Two_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml
{
    /// <summary>
    /// Class that converts between xml classes.  TestDataSets
    /// change a lot between titrations, and this converter handles to transition.
    /// </summary>
    public partial class ClientConverter
    {
        /// <summary>
        /// Converts 1.2.1 test settings to the 2.0 shape, section by section. A null input returns
        /// null, so a file saved without settings stays without them. The screener, patulous and
        /// latency sections stay null where the input has none, as in a file lifted from 1.0 or 1.1;
        /// every other section is read straight from the input, so each one must be present there.
        /// </summary>
        private static Two_Zero.TestDataSettings ConvertTestDataSettingsTwoZero(One_Two_One.TestDataSettings testDataSettingsOneTwoOne)
        {
            // The null check comes before any section is touched, so callers need no check of
            // their own.
            if (testDataSettingsOneTwoOne == null)
            {
                return null;
            }

            // The ear side is mapped member by member rather than cast, because the two enums are
            // separate types whose numeric values are not relied on.
            Two_Zero.TestDataContralateralEarSide contralateralEarSide;
            switch (testDataSettingsOneTwoOne.TestDataContralateralEarSide)
            {
                case One_Two_One.TestDataContralateralEarSide.Probe:
                    contralateralEarSide = Two_Zero.TestDataContralateralEarSide.Probe;
                    break;
                case One_Two_One.TestDataContralateralEarSide.Stimulus:
                    contralateralEarSide = Two_Zero.TestDataContralateralEarSide.Stimulus;
                    break;
                // Any value other than the two named members, such as an integer cast into the
                // enum, is read as Probe instead of throwing, unlike the probe tone switches
                // further down.
                default:
                    contralateralEarSide = Two_Zero.TestDataContralateralEarSide.Probe;
                    break;
            }

            // The screener section is kept only when both it and its tympanometry settings exist,
            // and the ?. makes a missing outer section yield null rather than an exception. The
            // tympanometry, reflex and reflex decay sections are dereferenced directly and throw
            // NullReferenceException if absent. ClickRate, PreStimulusTime and MeasurementProtocol
            // are copied unchanged, and scaling arrays go through converters that turn a null
            // array into an empty one.
            var converted = new Two_Zero.TestDataSettings
            {
                TestDataContralateralEarSide = contralateralEarSide,
                ScreenerDataSettings = testDataSettingsOneTwoOne.ScreenerDataSettings?.TympanometryDataSettings == null ? null : new Two_Zero.ScreenerDataSettings { TympanometryDataSettings = new Two_Zero.ScreenerDataSettingsTympanometryDataSettings { Gradient = ConvertGradientTwoZero(testDataSettingsOneTwoOne.ScreenerDataSettings.TympanometryDataSettings.Gradient) } },
                TympanometryDataSettings = new Two_Zero.TympanometryDataSettings { Gradient = ConvertGradientTwoZero(testDataSettingsOneTwoOne.TympanometryDataSettings.Gradient) },
                ReflexDataSettings = new Two_Zero.ReflexDataSettings
                {
                    ClickRate = testDataSettingsOneTwoOne.ReflexDataSettings.ClickRate,
                    Admittance = ConvertAdmittanceTwoZero(testDataSettingsOneTwoOne.ReflexDataSettings.Admittance),
                    AdmittanceScalings = ConvertAdmittanceScalingsTwoZero(testDataSettingsOneTwoOne.ReflexDataSettings.AdmittanceScalings),
                    TimeScalings = ConvertTimeScalingsTwoZero(testDataSettingsOneTwoOne.ReflexDataSettings.TimeScalings)
                },
                ReflexDecayDataSettings = new Two_Zero.ReflexDecayDataSettings
                {
                    Admittance = ConvertAdmittanceTwoZero(testDataSettingsOneTwoOne.ReflexDecayDataSettings.Admittance),
                    AdmittanceScalings = ConvertAdmittanceScalingsTwoZero(testDataSettingsOneTwoOne.ReflexDecayDataSettings.AdmittanceScalings),
                    ClickRate = testDataSettingsOneTwoOne.ReflexDecayDataSettings.ClickRate,
                    TimeScalings = ConvertTimeScalingsTwoZero(testDataSettingsOneTwoOne.ReflexDecayDataSettings.TimeScalings)
                },
                EtfPatulousDataSettings = testDataSettingsOneTwoOne.EtfPatulousDataSettings == null ? null : new Two_Zero.EtfPatulousDataSettings
                {
                    PreStimulusTime = testDataSettingsOneTwoOne.EtfPatulousDataSettings.PreStimulusTime,
                    TimeScalings = ConvertTimeScalingsTwoZero(testDataSettingsOneTwoOne.EtfPatulousDataSettings.TimeScalings),
                    AdmittanceScalings = ConvertAdmittanceScalingsTwoZero(testDataSettingsOneTwoOne.EtfPatulousDataSettings.AdmittanceScalings)
                },
                ReflexLatencyDataSettings = testDataSettingsOneTwoOne.ReflexLatencyDataSettings == null ? null : new Two_Zero.ReflexLatencyDataSettings()
                {
                    PreStimulusTime = testDataSettingsOneTwoOne.ReflexLatencyDataSettings.PreStimulusTime,
                    TimeScalings = ConvertTimeScalingsTwoZero(testDataSettingsOneTwoOne.ReflexLatencyDataSettings.TimeScalings),
                    AdmittanceScalings = ConvertAdmittanceScalingsTwoZero(testDataSettingsOneTwoOne.ReflexLatencyDataSettings.AdmittanceScalings),
                    Admittance = ConvertAdmittanceTwoZero(testDataSettingsOneTwoOne.ReflexLatencyDataSettings.Admittance),
                    ClickRate = testDataSettingsOneTwoOne.ReflexLatencyDataSettings.ClickRate,
                    MeasurementProtocol = testDataSettingsOneTwoOne.ReflexLatencyDataSettings.MeasurementProtocol,
                }
            };
            return converted;
        }

        /// <summary>
        /// Lifts a 1.0 test data set to 1.1 by converting each of its five sections through the
        /// overload for its 1.0 type, and a null set gives null. No section is added, because the
        /// 1.1 set is filled with the same five sections.
        /// </summary>
        private static One_One.TestDataSet ConvertTestDataSet(One_Zero.TestDataSet testDataSetOneZero)
        {
            if (testDataSetOneZero == null)
            {
                return null;
            }

            return new One_One.TestDataSet
            {
                TympanometryDataSet = ConvertTympanometryDataGroup(testDataSetOneZero.TympanometryDataSet),
                ReflexDataSet = ConvertReflexDataGroups(testDataSetOneZero.ReflexDataSet),
                ReflexDecayDataSet = ConvertReflexDecayDataGroups(testDataSetOneZero.ReflexDecayDataSet),
                EtfIntactDataSet = ConvertEtfIntactDataGroups(testDataSetOneZero.EtfIntactDataSet),
                EtfPerforatedDataSet = ConvertEtfPerforatedData(testDataSetOneZero.EtfPerforatedDataSet),
            };
        }

        /// <summary>
        /// The same shape one step later, from 1.1 to 1.2.1. This method and the one above share a
        /// name and differ only in parameter type, so the declared type of the argument decides
        /// which step runs, and a 1.0 set never reaches this one.
        /// </summary>
        private static One_Two_One.TestDataSet ConvertTestDataSet(One_One.TestDataSet testDataSetOneOne)
        {
            if (testDataSetOneOne == null)
            {
                return null;
            }
            return new One_Two_One.TestDataSet
            {
                TympanometryDataSet = ConvertTympanometryDataGroup(testDataSetOneOne.TympanometryDataSet),
                ReflexDataSet = ConvertReflexDataGroups(testDataSetOneOne.ReflexDataSet),
                ReflexDecayDataSet = ConvertReflexDecayDataGroups(testDataSetOneOne.ReflexDecayDataSet),
                EtfIntactDataSet = ConvertEtfIntactDataGroups(testDataSetOneOne.EtfIntactDataSet),
                EtfPerforatedDataSet = ConvertEtfPerforatedData(testDataSetOneOne.EtfPerforatedDataSet),
            };
        }

        /// <summary>
        /// Jumps a 1.1 set straight to 2.0 using the TwoZero-suffixed helpers. Only the five
        /// sections that 1.1 carries are filled. The patulous and multi-frequency sets are not
        /// assigned, so they keep whatever the new 2.0 object starts with.
        /// </summary>
        private static Two_Zero.TestDataSet ConvertTestDataSetTwoZero(One_One.TestDataSet testDataSetOneOne)
        {
            if (testDataSetOneOne == null)
            {
                return null;
            }
            return new Two_Zero.TestDataSet
            {
                TympanometryDataSet = ConvertTympanometryDataGroupTwoZero(testDataSetOneOne.TympanometryDataSet),
                ReflexDataSet = ConvertReflexDataGroupsTwoZero(testDataSetOneOne.ReflexDataSet),
                ReflexDecayDataSet = ConvertReflexDecayDataGroupsTwoZero(testDataSetOneOne.ReflexDecayDataSet),
                EtfIntactDataSet = ConvertEtfIntactDataGroupsTwoZero(testDataSetOneOne.EtfIntactDataSet),
                EtfPerforatedDataSet = ConvertEtfPerforatedDataTwoZero(testDataSetOneOne.EtfPerforatedDataSet),
            };
        }

        /// <summary>
        /// Converts a 1.2.1 set to 2.0. The helpers here use the unsuffixed names and are resolved
        /// by the 1.2.1 argument types. Two more sections are carried over than from 1.1: patulous
        /// and multi-frequency data.
        /// </summary>
        private static Two_Zero.TestDataSet ConvertTestDataSetTwoZero(One_Two_One.TestDataSet testDataSetOneTwoOne)
        {
            if (testDataSetOneTwoOne == null)
            {
                return null;
            }
            return new Two_Zero.TestDataSet
            {
                TympanometryDataSet = ConvertTympanometryDataGroup(testDataSetOneTwoOne.TympanometryDataSet),
                ReflexDataSet = ConvertReflexDataGroups(testDataSetOneTwoOne.ReflexDataSet),
                ReflexDecayDataSet = ConvertReflexDecayDataGroups(testDataSetOneTwoOne.ReflexDecayDataSet),
                EtfIntactDataSet = ConvertEtfIntactDataGroups(testDataSetOneTwoOne.EtfIntactDataSet),
                EtfPerforatedDataSet = ConvertEtfPerforatedData(testDataSetOneTwoOne.EtfPerforatedDataSet),
                EtfPatulousDataSet = ConvertEtfPatulousDataGroups(testDataSetOneTwoOne.EtfPatulousDataSet),
                MultiHzDataSet =  ConvertMultiHzDataGroups(testDataSetOneTwoOne.MultiHzDataSet)
            };
        }

        /// <summary>
        /// Builds one 1.1 screener record for each 1.0 record, in input order. A null sequence
        /// returns an empty array, not null, so callers can iterate the result without a check.
        /// Guid, Marked and TestTime are copied as they are, and enums and nested data go through
        /// the overloads for the 1.0 types.
        /// </summary>
        private static One_One.ScreenerData[] ConvertScreenerData(IEnumerable<One_Zero.ScreenerData> screenerDataOneZero)
        {
            // Records are collected in a list because the length of the incoming sequence is not
            // known up front, then copied to the array the return type needs.
            var screenerData = new List<One_One.ScreenerData>();
            if (screenerDataOneZero != null)
            {
                foreach (var screenerOneZero in screenerDataOneZero)
                {
                    screenerData.Add(new One_One.ScreenerData
                    {
                        EarSide = ConvertEarSide(screenerOneZero.EarSide),
                        Guid = screenerOneZero.Guid,
                        Marked = screenerOneZero.Marked,
                        ProbeToneFrequency = ConvertProbeToneFrequency(screenerOneZero.ProbeToneFrequency),
                        ReflexDataSets = ConvertReflexDataGroupList(screenerOneZero.ReflexDataSets),
                        TestErrorCode = ConvertTestErrorCode(screenerOneZero.TestErrorCode),
                        TestTime = screenerOneZero.TestTime,
                        TympanometryDataSet = ConvertTympanometryDataGroup(screenerOneZero.TympanometryDataSet)
                    });
                }
            }
            return screenerData.ToArray();
        }

        /// <summary>
        /// The 1.1 to 1.2.1 step of the same copy, differing only in source and target types.
        /// Adding or renaming a screener field usually means changing each of the four screener
        /// methods here.
        /// </summary>
        private static One_Two_One.ScreenerData[] ConvertScreenerData(IEnumerable<One_One.ScreenerData> screenerDataOneOne)
        {
            var screenerData = new List<One_Two_One.ScreenerData>();
            if (screenerDataOneOne != null)
            {
                foreach (var screenerOneOne in screenerDataOneOne)
                {
                    screenerData.Add(new One_Two_One.ScreenerData
                    {
                        EarSide = ConvertEarSide(screenerOneOne.EarSide),
                        Guid = screenerOneOne.Guid,
                        Marked = screenerOneOne.Marked,
                        ProbeToneFrequency = ConvertProbeToneFrequency(screenerOneOne.ProbeToneFrequency),
                        ReflexDataSets = ConvertReflexDataGroupList(screenerOneOne.ReflexDataSets),
                        TestErrorCode = ConvertTestErrorCode(screenerOneOne.TestErrorCode),
                        TestTime = screenerOneOne.TestTime,
                        TympanometryDataSet = ConvertTympanometryDataGroup(screenerOneOne.TympanometryDataSet)
                    });
                }
            }
            return screenerData.ToArray();
        }

        /// <summary>
        /// Converts 1.1 records straight to 2.0, using the TwoZero-suffixed helper for every
        /// converted field.
        /// </summary>
        private static Two_Zero.ScreenerData[] ConvertScreenerDataTwoZero(IEnumerable<One_One.ScreenerData> screenerDatasOneOne)
        {
            var screenerData = new List<Two_Zero.ScreenerData>();
            if (screenerDatasOneOne != null)
            {
                foreach (var screenerOneOne in screenerDatasOneOne)
                {
                    screenerData.Add(new Two_Zero.ScreenerData
                    {
                        EarSide = ConvertEarSideTwoZero(screenerOneOne.EarSide),
                        Guid = screenerOneOne.Guid,
                        Marked = screenerOneOne.Marked,
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(screenerOneOne.ProbeToneFrequency),
                        ReflexDataSets = ConvertReflexDataGroupListTwoZero(screenerOneOne.ReflexDataSets),
                        TestErrorCode = ConvertTestErrorCodeTwoZero(screenerOneOne.TestErrorCode),
                        TestTime = screenerOneOne.TestTime,
                        TympanometryDataSet = ConvertTympanometryDataGroupTwoZero(screenerOneOne.TympanometryDataSet)
                    });
                }
            }
            return screenerData.ToArray();
        }

        /// <summary>
        /// Converts 1.2.1 records to 2.0. Ear side, probe tone frequency and error code use
        /// TwoZero-suffixed helpers, while reflex and tympanometry data use the unsuffixed names.
        /// All of them are chosen by the 1.2.1 argument types.
        /// </summary>
        private static Two_Zero.ScreenerData[] ConvertScreenerDataTwoZero(IEnumerable<One_Two_One.ScreenerData> screenerDatasOneTwoOne)
        {
            var screenerData = new List<Two_Zero.ScreenerData>();
            if (screenerDatasOneTwoOne != null)
            {
                foreach (var screenerOneTwoOne in screenerDatasOneTwoOne)
                {
                    screenerData.Add(new Two_Zero.ScreenerData
                    {
                        EarSide = ConvertEarSideTwoZero(screenerOneTwoOne.EarSide),
                        Guid = screenerOneTwoOne.Guid,
                        Marked = screenerOneTwoOne.Marked,
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(screenerOneTwoOne.ProbeToneFrequency),
                        ReflexDataSets = ConvertReflexDataGroupList(screenerOneTwoOne.ReflexDataSets),
                        TestErrorCode = ConvertTestErrorCodeTwoZero(screenerOneTwoOne.TestErrorCode),
                        TestTime = screenerOneTwoOne.TestTime,
                        TympanometryDataSet = ConvertTympanometryDataGroup(screenerOneTwoOne.TympanometryDataSet)
                    });
                }
            }
            return screenerData.ToArray();
        }

        /// <summary>
        /// Converts 1.0 admittance scalings to 1.1, one output entry per input entry and in the
        /// same order. The frequency goes through the ConvertProbeToneFrequency overload, and
        /// Scaling is copied unchanged. A null input gives an empty array.
        /// </summary>
        private static One_One.AdmittanceScaling[] ConvertAdmittanceScalings(IEnumerable<One_Zero.AdmittanceScaling> admittanceScalingsOneZero)
        {
            var admittanceScalings = new List<One_One.AdmittanceScaling>();
            if (admittanceScalingsOneZero != null)
            {
                foreach (var admittanceOneZero in admittanceScalingsOneZero)
                {
                    admittanceScalings.Add(new One_One.AdmittanceScaling
                    {
                        ProbeToneFrequency = ConvertProbeToneFrequency(admittanceOneZero.ProbeToneFrequency),
                        Scaling = admittanceOneZero.Scaling
                    });
                }
            }
            return admittanceScalings.ToArray();
        }

        /// <summary>
        /// Maps each 1.1 scaling to 2.0 with an inline switch rather than a shared helper. For
        /// example, an entry with Item678Hz and a Scaling value s becomes a 2.0 entry with
        /// Item678Hz and the same s.
        /// </summary>
        private static Two_Zero.AdmittanceScaling[] ConvertAdmittanceScalingsTwoZero(IEnumerable<One_One.AdmittanceScaling> admittanceScalingsOneOne)
        {
            var admittanceScalings = new List<Two_Zero.AdmittanceScaling>();
            if (admittanceScalingsOneOne != null)
            {
                foreach (var admittanceOneOne in admittanceScalingsOneOne)
                {
                    Two_Zero.ProbeToneFrequency probeToneFrequency;
                    switch (admittanceOneOne.ProbeToneFrequency)
                    {
                        case One_One.ProbeToneFrequency.Item226Hz:
                            probeToneFrequency = Two_Zero.ProbeToneFrequency.Item226Hz;
                            break;
                        case One_One.ProbeToneFrequency.Item678Hz:
                            probeToneFrequency = Two_Zero.ProbeToneFrequency.Item678Hz;
                            break;
                        case One_One.ProbeToneFrequency.Item1000Hz:
                            probeToneFrequency = Two_Zero.ProbeToneFrequency.Item1000Hz;
                            break;
                        case One_One.ProbeToneFrequency.Item0Hz:
                            probeToneFrequency = Two_Zero.ProbeToneFrequency.Item0Hz;
                            break;
                        default:
                            // Only the four named frequencies are accepted. Any other value, such
                            // as an integer cast into the enum, throws and abandons the whole
                            // array, since nothing built so far is returned; the exception also
                            // ends any caller such as the settings conversion.
                            throw new ArgumentOutOfRangeException();
                    }
                    
                    admittanceScalings.Add(new Two_Zero.AdmittanceScaling
                    {
                        ProbeToneFrequency = probeToneFrequency,
                        Scaling = admittanceOneOne.Scaling
                    });
                }
            }
            return admittanceScalings.ToArray();
        }

        /// <summary>
        /// The same four-way mapping for 1.2.1 input. As with every scaling converter here, a
        /// section with no scalings comes out as an empty array rather than null.
        /// </summary>
        private static Two_Zero.AdmittanceScaling[] ConvertAdmittanceScalingsTwoZero(IEnumerable<One_Two_One.AdmittanceScaling> admittanceScalingsOneTwoOne)
        {
            var admittanceScalings = new List<Two_Zero.AdmittanceScaling>();
            if (admittanceScalingsOneTwoOne != null)
            {
                foreach (var admittanceOneTwoOne in admittanceScalingsOneTwoOne)
                {
                    Two_Zero.ProbeToneFrequency probeToneFrequency;
                    switch (admittanceOneTwoOne.ProbeToneFrequency)
                    {
                        case One_Two_One.ProbeToneFrequency.Item226Hz:
                            probeToneFrequency = Two_Zero.ProbeToneFrequency.Item226Hz;
                            break;
                        case One_Two_One.ProbeToneFrequency.Item678Hz:
                            probeToneFrequency = Two_Zero.ProbeToneFrequency.Item678Hz;
                            break;
                        case One_Two_One.ProbeToneFrequency.Item1000Hz:
                            probeToneFrequency = Two_Zero.ProbeToneFrequency.Item1000Hz;
                            break;
                        case One_Two_One.ProbeToneFrequency.Item0Hz:
                            probeToneFrequency = Two_Zero.ProbeToneFrequency.Item0Hz;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    admittanceScalings.Add(new Two_Zero.AdmittanceScaling
                    {
                        ProbeToneFrequency = probeToneFrequency,
                        Scaling = admittanceOneTwoOne.Scaling
                    });
                }
            }
            return admittanceScalings.ToArray();
        }

        /// <summary>
        /// The 1.1 to 1.2.1 version of the mapping. All three switches have to be kept in step if a
        /// frequency is added to any schema, or the new value will throw in whichever switch was
        /// missed.
        /// </summary>
        private static One_Two_One.AdmittanceScaling[] ConvertAdmittanceScalings(IEnumerable<One_One.AdmittanceScaling> admittanceScalingsOneOne)
        {
            var admittanceScalings = new List<One_Two_One.AdmittanceScaling>();
            if (admittanceScalingsOneOne != null)
            {
                foreach (var admittanceOneOne in admittanceScalingsOneOne)
                {
                    One_Two_One.ProbeToneFrequency probeToneFrequency;
                    switch (admittanceOneOne.ProbeToneFrequency)
                    {
                        case One_One.ProbeToneFrequency.Item226Hz:
                            probeToneFrequency = One_Two_One.ProbeToneFrequency.Item226Hz;
                            break;
                        case One_One.ProbeToneFrequency.Item678Hz:
                            probeToneFrequency = One_Two_One.ProbeToneFrequency.Item678Hz;
                            break;
                        case One_One.ProbeToneFrequency.Item1000Hz:
                            probeToneFrequency = One_Two_One.ProbeToneFrequency.Item1000Hz;
                            break;
                        case One_One.ProbeToneFrequency.Item0Hz:
                            probeToneFrequency = One_Two_One.ProbeToneFrequency.Item0Hz;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    admittanceScalings.Add(new One_Two_One.AdmittanceScaling
                    {
                        ProbeToneFrequency = probeToneFrequency,
                        Scaling = admittanceOneOne.Scaling
                    });
                }
            }
            return admittanceScalings.ToArray();
        }

        /// <summary>
        /// Copies 1.0 time scalings to 1.1 in input order. The frequency goes through
        /// ConvertProbeToneFrequency, the Scaling value is kept as it is, and a null input gives an
        /// empty array.
        /// </summary>
        private static One_One.TimeScaling[] ConvertTimeScalings(IEnumerable<One_Zero.TimeScaling> timeScalingsOneZero)
        {
            var timeScalings = new List<One_One.TimeScaling>();
            if (timeScalingsOneZero != null)
            {
                foreach (var timeScalingOneZero in timeScalingsOneZero)
                {
                    timeScalings.Add(new One_One.TimeScaling
                    {
                        ProbeToneFrequency = ConvertProbeToneFrequency(timeScalingOneZero.ProbeToneFrequency),
                        Scaling = timeScalingOneZero.Scaling
                    });
                }
            }
            return timeScalings.ToArray();
        }

        /// <summary>
        /// Converts 1.1 time scalings to 1.2.1 in the same pattern, with the
        /// ConvertProbeToneFrequency overload chosen by the 1.1 enum type. Unlike the admittance
        /// scalings, no inline switch is used here, so how an unknown frequency is handled depends
        /// on that helper.
        /// </summary>
        private static One_Two_One.TimeScaling[] ConvertTimeScalings(IEnumerable<One_One.TimeScaling> timeScalingsOneOne)
        {
            var timeScalings = new List<One_Two_One.TimeScaling>();
            if (timeScalingsOneOne != null)
            {
                foreach (var timeScalingOneOne in timeScalingsOneOne)
                {
                    timeScalings.Add(new One_Two_One.TimeScaling
                    {
                        ProbeToneFrequency = ConvertProbeToneFrequency(timeScalingOneOne.ProbeToneFrequency),
                        Scaling = timeScalingOneOne.Scaling
                    });
                }
            }
            return timeScalings.ToArray();
        }
    }
}
