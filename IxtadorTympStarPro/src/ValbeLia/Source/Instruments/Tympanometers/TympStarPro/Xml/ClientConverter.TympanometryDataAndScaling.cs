/*
 * Upgrades stored tympanometry results and their chart scaling from older XML schema versions to
 * newer ones, one version step at a time: One_Zero to One_One, One_One to One_Two_One, and One_One
 * or One_Two_One to Two_Zero. Each converter builds a new object of the target version, copies
 * plain values such as flags, numbers, Guid and TestTime as they are, and hands enum-like or
 * nested values to the matching Convert helper for that same target version. Data groups pass
 * their scaling down through data scaling, then axis scaling, then label and tick positions. Their
 * measurement items pass to the data converters, which in turn convert peaks. Collection
 * converters turn a null input into an empty array, while single-object converters turn null into
 * null, so absent elements stay absent after an upgrade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml;
using One_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero;
using One_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using One_Two_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One;
using Two_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;

namespace ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml
{
    /// <summary>
    /// Class for migrating through the Xml Schema history
    /// to provide backwards compatability of routines that use
    /// Xml.
    /// </summary>
    public partial class ClientConverter
    {
        /// <summary>
        /// Converts to the Xml schema two-zero format.
        /// </summary>
        /// <param name="timeScalingsOneOne">The time scalings.</param>
        /// <returns>Schema two-zero time scalings</returns>
        private static Two_Zero.TimeScaling[] ConvertTimeScalingsTwoZero(
            IEnumerable<One_One.TimeScaling> timeScalingsOneOne)
        {
            // Builds the Two_Zero list from a One_One source. A null source is not an error: it
            // skips the loop and returns an empty array rather than null.
            var result = new List<Two_Zero.TimeScaling>();
            if (timeScalingsOneOne != null)
            {
                // Each entry keeps its Scaling value unchanged. Only the probe tone frequency
                // needs translating, because it is a type of the target schema version.
                foreach (var t in timeScalingsOneOne)
                {
                    result.Add(new Two_Zero.TimeScaling()
                               {
                                   ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(t.ProbeToneFrequency),
                                   Scaling = t.Scaling
                               });
                }
            }

            // An empty source and a null source both end here with a zero-length array, so callers
            // always get an array back.
            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml schema two-zero format from one-two-one.
        /// </summary>
        /// <param name="timeScalingsOneTwoOne">The time scalings.</param>
        /// <returns>Schema two-zero time scalings</returns>
        private static Two_Zero.TimeScaling[] ConvertTimeScalingsTwoZero(
            IEnumerable<One_Two_One.TimeScaling> timeScalingsOneTwoOne)
        {
            // Same as the One_One overload, but it is chosen by the compiler when the source is
            // typed as One_Two_One, which lets both older versions reach Two_Zero directly.
            var result = new List<Two_Zero.TimeScaling>();
            if (timeScalingsOneTwoOne != null)
            {
                foreach (var t in timeScalingsOneTwoOne)
                {
                    // The TwoZero probe tone helper is called here too, so it has to accept the
                    // One_Two_One frequency type as well as the One_One one.
                    result.Add(new Two_Zero.TimeScaling()
                               {
                                   ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(t.ProbeToneFrequency),
                                   Scaling = t.Scaling
                               });
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml One_One format from One_Zero.
        /// </summary>
        /// <param name="tympDataOneZero">The tympanometry data group.</param>
        /// <returns>Schema one-one tympanometry data group</returns>
        private static One_One.TympanometryDataGroup[] ConvertTympanometryDataGroup(
            IEnumerable<One_Zero.TympanometryDataGroup> tympDataOneZero)
        {
            // Walks one step, One_Zero to One_One. Its output is the input type of the next step,
            // so chaining calls of this name walks a record up through the versions.
            var result = new List<One_One.TympanometryDataGroup>();
            if (tympDataOneZero != null)
            {
                foreach(var t in tympDataOneZero)
                {
                    // Every property is either copied directly (Marked, SweepRate, AutoSequence,
                    // CurrentTympData, Compensated, Guid, TestTime) or sent to a Convert overload
                    // for the One_One target. A property added to the schema has to be added here,
                    // or it is lost in the upgrade.
                    var group = new One_One.TympanometryDataGroup
                    {
                        EarSide = ConvertEarSide(t.EarSide),
                        ProbeToneFrequency = ConvertProbeToneFrequency(t.ProbeToneFrequency),
                        Marked = t.Marked,
                        TestErrorCode = ConvertTestErrorCode(t.TestErrorCode),
                        TestType = ConvertTestType(t.TestType),
                        SweepRate = t.SweepRate,
                        PressureRange = ConvertPressureRange(t.PressureRange),
                        AutoSequence = t.AutoSequence,
                        CurrentTympData = t.CurrentTympData,
                        Compensated = t.Compensated,
                        Admittance = ConvertAdmittance(t.Admittance),
                        DataScaling = ConvertDataScaling(t.DataScaling),
                        Items = ConvertTympanometryData(t.Items),
                        Guid = t.Guid,
                        TestTime = t.TestTime
                    };
                    // Groups are appended in source order. For example, a left-ear group followed
                    // by a right-ear group stay in that order in the returned array.
                    result.Add(group);
                }
            }

            // A null group collection becomes an empty array, but a group whose own DataScaling is
            // null keeps a null DataScaling in its output.
            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml One_Two_One format from One_One.
        /// </summary>
        /// <param name="tympDataOneOne">The tympanometry data group.</param>
        /// <returns>Schema one-two-one tympanometry data group</returns>
        private static One_Two_One.TympanometryDataGroup[] ConvertTympanometryDataGroup(
            IEnumerable<One_One.TympanometryDataGroup> tympDataOneOne)
        {
            // The One_One to One_Two_One overload. It has the same name as the previous method and
            // differs only in parameter type, so the source version alone picks the step.
            var result = new List<One_Two_One.TympanometryDataGroup>();
            if (tympDataOneOne != null)
            {
                foreach (var t in tympDataOneOne)
                {
                    // Same property mapping as the One_Zero step. Admittance, DataScaling and
                    // Items each recurse into the overloads that produce One_Two_One types, so the
                    // whole nested tree moves up one version together.
                    var group = new One_Two_One.TympanometryDataGroup
                    {
                        EarSide = ConvertEarSide(t.EarSide),
                        ProbeToneFrequency = ConvertProbeToneFrequency(t.ProbeToneFrequency),
                        Marked = t.Marked,
                        TestErrorCode = ConvertTestErrorCode(t.TestErrorCode),
                        TestType = ConvertTestType(t.TestType),
                        SweepRate = t.SweepRate,
                        PressureRange = ConvertPressureRange(t.PressureRange),
                        AutoSequence = t.AutoSequence,
                        CurrentTympData = t.CurrentTympData,
                        Compensated = t.Compensated,
                        Admittance = ConvertAdmittance(t.Admittance),
                        DataScaling = ConvertDataScaling(t.DataScaling),
                        Items = ConvertTympanometryData(t.Items),
                        Guid = t.Guid,
                        TestTime = t.TestTime
                    };
                    result.Add(group);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml Two_Zero format from One_One.
        /// </summary>
        /// <param name="tympDataOneOne">The tympanometry data group.</param>
        /// <returns>Schema two-zero tympanometry data group</returns>
        private static Two_Zero.TympanometryDataGroup[] ConvertTympanometryDataGroupTwoZero(
            IEnumerable<One_One.TympanometryDataGroup> tympDataOneOne)
        {
            // Needs the TwoZero suffix because ConvertTympanometryDataGroup already takes a
            // One_One source and returns One_Two_One. C# cannot overload on return type alone, so
            // this jump straight from One_One to Two_Zero gets its own name.
            var result = new List<Two_Zero.TympanometryDataGroup>();
            if (tympDataOneOne != null)
            {
                foreach (var t in tympDataOneOne)
                {
                    // All nested conversions here use the TwoZero helpers. Calling an unsuffixed
                    // helper would yield One_Two_One types that do not fit the Two_Zero
                    // properties.
                    var group = new Two_Zero.TympanometryDataGroup
                    {
                        EarSide = ConvertEarSideTwoZero(t.EarSide),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(t.ProbeToneFrequency),
                        Marked = t.Marked,
                        TestErrorCode = ConvertTestErrorCodeTwoZero(t.TestErrorCode),
                        TestType = ConvertTestTypeTwoZero(t.TestType),
                        SweepRate = t.SweepRate,
                        PressureRange = ConvertPressureRangeTwoZero(t.PressureRange),
                        AutoSequence = t.AutoSequence,
                        CurrentTympData = t.CurrentTympData,
                        Compensated = t.Compensated,
                        Admittance = ConvertAdmittanceTwoZero(t.Admittance),
                        DataScaling = ConvertDataScalingTwoZero(t.DataScaling),
                        Items = ConvertTympanometryDataTwoZero(t.Items),
                        Guid = t.Guid,
                        TestTime = t.TestTime
                    };
                    // For example, a One_One group holding two data items and a null DataScaling
                    // becomes a Two_Zero group with a two-element Items array and a null
                    // DataScaling.
                    result.Add(group);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml Two_Zero format from One_Two_One.
        /// </summary>
        /// <param name="tympDataOneTwoOne">The tympanometry data group.</param>
        /// <returns>Schema two-zero tympanometry data group</returns>
        private static Two_Zero.TympanometryDataGroup[] ConvertTympanometryDataGroup(
            IEnumerable<One_Two_One.TympanometryDataGroup> tympDataOneTwoOne)
        {
            // The One_Two_One to Two_Zero step. It can keep the plain name because no other
            // overload takes One_Two_One groups.
            var result = new List<Two_Zero.TympanometryDataGroup>();
            if (tympDataOneTwoOne != null)
            {
                foreach (var t in tympDataOneTwoOne)
                {
                    // The body matches the One_One to Two_Zero mapping property for property. A
                    // change to one of these two methods usually needs the same change in the
                    // other.
                    var group = new Two_Zero.TympanometryDataGroup
                    {
                        EarSide = ConvertEarSideTwoZero(t.EarSide),
                        ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(t.ProbeToneFrequency),
                        Marked = t.Marked,
                        TestErrorCode = ConvertTestErrorCodeTwoZero(t.TestErrorCode),
                        TestType = ConvertTestTypeTwoZero(t.TestType),
                        SweepRate = t.SweepRate,
                        PressureRange = ConvertPressureRangeTwoZero(t.PressureRange),
                        AutoSequence = t.AutoSequence,
                        CurrentTympData = t.CurrentTympData,
                        Compensated = t.Compensated,
                        Admittance = ConvertAdmittanceTwoZero(t.Admittance),
                        DataScaling = ConvertDataScalingTwoZero(t.DataScaling),
                        Items = ConvertTympanometryDataTwoZero(t.Items),
                        Guid = t.Guid,
                        TestTime = t.TestTime
                    };
                    result.Add(group);
                }
            }

            // Null input gives an empty array here as in the other group converters, so a missing
            // group list never reaches the caller as null.
            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml One_One format from One_Zero.
        /// </summary>
        /// <param name="scalingOneZero">The data scaling.</param>
        /// <returns>Schema one-one data scaling</returns>
        private static One_One.DataScaling ConvertDataScaling(One_Zero.DataScaling scalingOneZero)
        {
            // A null scaling means the chart scaling was not stored. Returning null keeps the
            // element absent in the upgraded group instead of creating an empty one.
            if (scalingOneZero == null)
            {
                return null;
            }

            // The X and Y axes are converted independently, so one axis can be null while the
            // other is present.
            return new One_One.DataScaling
            {
                XAxisScaling = ConvertAxisScaling(scalingOneZero.XAxisScaling),
                YAxisScaling = ConvertAxisScaling(scalingOneZero.YAxisScaling)
            };
        }

        /// <summary>
        /// Converts to the Xml One_Two_One format from One_One.
        /// </summary>
        /// <param name="scalingOneOne">The data scaling.</param>
        /// <returns>Schema one-two-one data scaling</returns>
        private static One_Two_One.DataScaling ConvertDataScaling(One_One.DataScaling scalingOneOne)
        {
            // A null check makes the One_One to One_Two_One step tolerate missing scaling, just as
            // the One_Zero step does.
            if (scalingOneOne == null)
            {
                return null;
            }

            // Both axes go through the One_One overload of ConvertAxisScaling, which returns
            // One_Two_One axis scaling.
            return new One_Two_One.DataScaling
            {
                XAxisScaling = ConvertAxisScaling(scalingOneOne.XAxisScaling),
                YAxisScaling = ConvertAxisScaling(scalingOneOne.YAxisScaling)
            };
        }

        /// <summary>
        /// Converts to the Xml Two_Zero format from One_One.
        /// </summary>
        /// <param name="scalingOneOne">The data scaling.</param>
        /// <returns>Schema two-zero data scaling</returns>
        private static Two_Zero.DataScaling ConvertDataScalingTwoZero(One_One.DataScaling scalingOneOne)
        {
            // Suffixed for the same reason as the group converter: a One_One source already maps
            // to One_Two_One under the plain name.
            if (scalingOneOne == null)
            {
                return null;
            }

            // Uses ConvertAxisScalingTwoZero so both axes come out as Two_Zero types matching this
            // DataScaling.
            return new Two_Zero.DataScaling
            {
                XAxisScaling = ConvertAxisScalingTwoZero(scalingOneOne.XAxisScaling),
                YAxisScaling = ConvertAxisScalingTwoZero(scalingOneOne.YAxisScaling)
            };
        }

        /// <summary>
        /// Converts to the Xml Two_Zero format from One_Two_One.
        /// </summary>
        /// <param name="scalingOneTwoOne">The data scaling.</param>
        /// <returns>Schema two-zero data scaling</returns>
        private static Two_Zero.DataScaling ConvertDataScalingTwoZero(One_Two_One.DataScaling scalingOneTwoOne)
        {
            // The One_Two_One entry into Two_Zero scaling. Like its One_One twin, it passes null
            // through unchanged.
            if (scalingOneTwoOne == null)
            {
                return null;
            }

            // The One_Two_One overload of ConvertAxisScalingTwoZero is chosen here by the type of
            // the source axes.
            return new Two_Zero.DataScaling
            {
                XAxisScaling = ConvertAxisScalingTwoZero(scalingOneTwoOne.XAxisScaling),
                YAxisScaling = ConvertAxisScalingTwoZero(scalingOneTwoOne.YAxisScaling)
            };
        }

        /// <summary>
        /// Converts to Xml schema one-one from one-zero.
        /// </summary>
        /// <param name="axisScalingOneZero">The axis scaling.</param>
        /// <returns>Schema one-one axis scaling</returns>
        private static One_One.AxisScaling ConvertAxisScaling(One_Zero.AxisScaling axisScalingOneZero)
        {
            // A null axis stays null, so a group with only one axis described keeps that shape.
            if (axisScalingOneZero == null)
            {
                return null;
            }

            // Max, Min and Precision are copied exactly. Labels and Ticks both use the Position
            // converter, so label and tick placement follow the same rules.
            return new One_One.AxisScaling
            {
                Labels = ConvertPosition(axisScalingOneZero.Labels),
                Max = axisScalingOneZero.Max,
                Min = axisScalingOneZero.Min,
                Precision = axisScalingOneZero.Precision,
                Ticks = ConvertPosition(axisScalingOneZero.Ticks)
            };
        }

        /// <summary>
        /// Converts to Xml schema one-two-one from one-one.
        /// </summary>
        /// <param name="axisScalingOneOne">The axis scaling.</param>
        /// <returns>Schema one-two-one axis scaling</returns>
        private static One_Two_One.AxisScaling ConvertAxisScaling(One_One.AxisScaling axisScalingOneOne)
        {
            // Same null handling for the One_One to One_Two_One step.
            if (axisScalingOneOne == null)
            {
                return null;
            }

            // For example, an axis with Min -400, Max 200 and some Precision reaches One_Two_One
            // with those same three values. Only Labels and Ticks are rebuilt as new objects.
            return new One_Two_One.AxisScaling
            {
                Labels = ConvertPosition(axisScalingOneOne.Labels),
                Max = axisScalingOneOne.Max,
                Min = axisScalingOneOne.Min,
                Precision = axisScalingOneOne.Precision,
                Ticks = ConvertPosition(axisScalingOneOne.Ticks)
            };
        }

        /// <summary>
        /// Converts to Xml schema two-zero from one-two-one.
        /// </summary>
        /// <param name="axisScalingOneTwoOne">The axis scaling.</param>
        /// <returns>Schema two-zero axis scaling</returns>
        private static Two_Zero.AxisScaling ConvertAxisScalingTwoZero(One_Two_One.AxisScaling axisScalingOneTwoOne)
        {
            // Null-in, null-out, so Two_Zero axis scaling mirrors whatever the One_Two_One source
            // held.
            if (axisScalingOneTwoOne == null)
            {
                return null;
            }

            // Labels and Ticks go through the One_Two_One overload of ConvertPositionTwoZero.
            return new Two_Zero.AxisScaling
            {
                Labels = ConvertPositionTwoZero(axisScalingOneTwoOne.Labels),
                Max = axisScalingOneTwoOne.Max,
                Min = axisScalingOneTwoOne.Min,
                Precision = axisScalingOneTwoOne.Precision,
                Ticks = ConvertPositionTwoZero(axisScalingOneTwoOne.Ticks)
            };
        }

        /// <summary>
        /// Converts to Xml schema two-zero from one-one.
        /// </summary>
        /// <param name="axisScalingOneOne">The axis scaling.</param>
        /// <returns>Schema two-zero axis scaling</returns>
        private static Two_Zero.AxisScaling ConvertAxisScalingTwoZero(One_One.AxisScaling axisScalingOneOne)
        {
            // The One_One source overload of the same Two_Zero axis conversion, used by
            // ConvertDataScalingTwoZero when jumping from One_One.
            if (axisScalingOneOne == null)
            {
                return null;
            }

            // The copy rules match the One_Two_One overload, so both paths into Two_Zero produce
            // identical axis values.
            return new Two_Zero.AxisScaling
            {
                Labels = ConvertPositionTwoZero(axisScalingOneOne.Labels),
                Max = axisScalingOneOne.Max,
                Min = axisScalingOneOne.Min,
                Precision = axisScalingOneOne.Precision,
                Ticks = ConvertPositionTwoZero(axisScalingOneOne.Ticks)
            };
        }

        /// <summary>
        /// Converts to the Xml One_One format from One_Zero.
        /// </summary>
        /// <param name="positionOneZero">The position.</param>
        /// <returns>Schema one-one position</returns>
        private static One_One.Position ConvertPosition(One_Zero.Position positionOneZero)
        {
            // Only the Position itself is checked for null. Its Positions child is read without a
            // check, so a non-null Position must carry a non-null Positions, or the Values read
            // throws a NullReferenceException.
            if (positionOneZero == null)
            {
                return null;
            }

            // Intervals and Precision are copied as they are. Positions is rewrapped in the target
            // version's PositionPositions type, with its Values assigned directly.
            return new One_One.Position
            {
                Intervals = positionOneZero.Intervals,
                Positions = new One_One.PositionPositions { Values = positionOneZero.Positions.Values },
                Precision = positionOneZero.Precision
            };
        }

        /// <summary>
        /// Converts to the Xml One_Two_One format from One_One.
        /// </summary>
        /// <param name="positionOneOne">The position.</param>
        /// <returns>Schema one-two-one position</returns>
        private static One_Two_One.Position ConvertPosition(One_One.Position positionOneOne)
        {
            // The One_One to One_Two_One position step. The same precondition holds: a non-null
            // Position needs a non-null Positions.
            if (positionOneOne == null)
            {
                return null;
            }

            // The Values of the One_One PositionPositions are carried into a new One_Two_One
            // PositionPositions wrapper.
            return new One_Two_One.Position
            {
                Intervals = positionOneOne.Intervals,
                Positions = new One_Two_One.PositionPositions { Values = positionOneOne.Positions.Values },
                Precision = positionOneOne.Precision
            };
        }

        /// <summary>
        /// Converts to the Xml Two_Zero format from One_One.
        /// </summary>
        /// <param name="positionOneOne">The position.</param>
        /// <returns>Schema two-zero position</returns>
        private static Two_Zero.Position ConvertPositionTwoZero(One_One.Position positionOneOne)
        {
            // The One_One to Two_Zero position conversion. It is reached from
            // ConvertAxisScalingTwoZero when the source axis is One_One.
            if (positionOneOne == null)
            {
                return null;
            }

            // The structure matches the other position converters: copy Intervals and Precision,
            // then rewrap Values in the Two_Zero wrapper type.
            return new Two_Zero.Position
            {
                Intervals = positionOneOne.Intervals,
                Positions = new Two_Zero.PositionPositions { Values = positionOneOne.Positions.Values },
                Precision = positionOneOne.Precision
            };
        }

        /// <summary>
        /// Converts to the Xml Two_Zero format from One_Two_One.
        /// </summary>
        /// <param name="positionOneTwoOne">The position.</param>
        /// <returns>Schema two-zero position</returns>
        private static Two_Zero.Position ConvertPositionTwoZero(One_Two_One.Position positionOneTwoOne)
        {
            // The One_Two_One to Two_Zero position conversion, with the same null rule and the
            // same non-null Positions precondition.
            if (positionOneTwoOne == null)
            {
                return null;
            }

            // Produces the Two_Zero wrapper, so label and tick values keep the same Intervals,
            // Values and Precision across the version change.
            return new Two_Zero.Position
            {
                Intervals = positionOneTwoOne.Intervals,
                Positions = new Two_Zero.PositionPositions { Values = positionOneTwoOne.Positions.Values },
                Precision = positionOneTwoOne.Precision
            };
        }

        /// <summary>
        /// Converts to the Xml One_One format from One_Zero.
        /// </summary>
        /// <param name="tympDataOneZero">The tympanometry data.</param>
        /// <returns>Schema one-one tympanometry data</returns>
        private static One_One.TympanometryData[] ConvertTympanometryData(
            IEnumerable<One_Zero.TympanometryData> tympDataOneZero)
        {
            // Converts the measurement items of a group. Each source item yields exactly one
            // One_One item, in order, and a null collection yields an empty array.
            var result = new List<One_One.TympanometryData>();
            if (tympDataOneZero != null)
            {
                foreach (var t in tympDataOneZero)
                {
                    // The BG classification object is rebuilt only when present. A null source
                    // stays null, so no empty classification element is created in the output.
                    var bg = t.TympanogramTypeBG == null ? null : new One_One.TympanometryDataTympanogramTypeBG()
                    {
                        type = t.TympanogramTypeBG.type
                    }; 
                    // The Y classification carries both type and subtype. Both are copied, and
                    // null again stays null.
                    var y = t.TympanogramTypeY == null ? null : new One_One.TympanometryDataTympanogramTypeY() 
                    { 
                        type = t.TympanogramTypeY.type,
                        subtype = t.TympanogramTypeY.subtype 
                    };
                    // Peaks, EarSide, ProbeToneFrequency, TestDirection and TestType go through
                    // One_One helpers. Points, gradients, StartPressure, Volume, Guid and TestTime
                    // are copied as they are, so the converted item keeps its measurements and
                    // identity.
                    result.Add(new One_One.TympanometryData
                               {
                                   EarSide = ConvertEarSide(t.EarSide),
                                   Guid = t.Guid,
                                   Peaks = ConvertTympanometryPeaks(t.Peaks),
                                   Points = t.Points,
                                   PressureGradient = t.PressureGradient,
                                   ProbeToneFrequency = ConvertProbeToneFrequency(t.ProbeToneFrequency),
                                   StartPressure = t.StartPressure,
                                   TestDirection = ConvertTestDirection(t.TestDirection),
                                   TestTime = t.TestTime,
                                   TestType = ConvertTestType(t.TestType),
                                   TympanogramTypeBG = bg,
                                   TympanogramTypeY = y,
                                   Volume = t.Volume,
                                   VolumeGradient = t.VolumeGradient,
                               });
                }
            }

            // For example, three One_Zero items, one lacking a Y classification, give three
            // One_One items, and only that one has TympanogramTypeY null.
            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml One_Two_One format from One_One.
        /// </summary>
        /// <param name="tympDataOneOne">The tympanometry data.</param>
        /// <returns>Schema one-two-one tympanometry data.</returns>
        private static One_Two_One.TympanometryData[] ConvertTympanometryData(
            IEnumerable<One_One.TympanometryData> tympDataOneOne)
        {
            // The One_One to One_Two_One step for measurement items. It is called from the One_One
            // group converter through Items.
            var result = new List<One_Two_One.TympanometryData>();
            if (tympDataOneOne != null)
            {
                foreach (var t in tympDataOneOne)
                {
                    // Same rebuild-when-present rule for the BG classification, now producing the
                    // One_Two_One nested type.
                    var bg = t.TympanogramTypeBG == null ? null : new One_Two_One.TympanometryDataTympanogramTypeBG()
                    {
                        type = t.TympanogramTypeBG.type
                    };
                    var y = t.TympanogramTypeY == null ? null : new One_Two_One.TympanometryDataTympanogramTypeY()
                    {
                        type = t.TympanogramTypeY.type,
                        subtype = t.TympanogramTypeY.subtype
                    };
                    // Peaks go through the One_One overload of ConvertTympanometryPeaks, which
                    // returns One_Two_One peaks to fit this item type.
                    result.Add(new One_Two_One.TympanometryData
                               {
                                   EarSide = ConvertEarSide(t.EarSide),
                                   Guid = t.Guid,
                                   Peaks = ConvertTympanometryPeaks(t.Peaks),
                                   Points = t.Points,
                                   PressureGradient = t.PressureGradient,
                                   ProbeToneFrequency = ConvertProbeToneFrequency(t.ProbeToneFrequency),
                                   StartPressure = t.StartPressure,
                                   TestDirection = ConvertTestDirection(t.TestDirection),
                                   TestTime = t.TestTime,
                                   TestType = ConvertTestType(t.TestType),
                                   TympanogramTypeBG = bg,
                                   TympanogramTypeY = y,
                                   Volume = t.Volume,
                                   VolumeGradient = t.VolumeGradient,
                               });
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml Two_Zero format from One_One.
        /// </summary>
        /// <param name="tympDataOneOne">The tympanometry data.</param>
        /// <returns>Schema two-zero tympanometry data.</returns>
        private static Two_Zero.TympanometryData[] ConvertTympanometryDataTwoZero(
            IEnumerable<One_One.TympanometryData> tympDataOneOne)
        {
            // Suffixed because the plain name already maps One_One items to One_Two_One. This
            // version goes straight to Two_Zero for ConvertTympanometryDataGroupTwoZero.
            var result = new List<Two_Zero.TympanometryData>();
            if (tympDataOneOne != null)
            {
                foreach (var t in tympDataOneOne)
                {
                    // The BG and Y classifications are rebuilt in Two_Zero nested types only when
                    // present, matching the other data converters.
                    var bg = t.TympanogramTypeBG == null ? null : new Two_Zero.TympanometryDataTympanogramTypeBG()
                    {
                        type = t.TympanogramTypeBG.type
                    };
                    var y = t.TympanogramTypeY == null ? null : new Two_Zero.TympanometryDataTympanogramTypeY()
                    {
                        type = t.TympanogramTypeY.type,
                        subtype = t.TympanogramTypeY.subtype
                    };
                    // Every converted field uses a TwoZero helper, including
                    // ConvertTympanometryPeaksTwoZero for Peaks, so the item is Two_Zero all the
                    // way down.
                    result.Add(new Two_Zero.TympanometryData
                               {
                                   EarSide = ConvertEarSideTwoZero(t.EarSide),
                                   Guid = t.Guid,
                                   Peaks = ConvertTympanometryPeaksTwoZero(t.Peaks),
                                   Points = t.Points,
                                   PressureGradient = t.PressureGradient,
                                   ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(t.ProbeToneFrequency),
                                   StartPressure = t.StartPressure,
                                   TestDirection = ConvertTestDirectionTwoZero(t.TestDirection),
                                   TestTime = t.TestTime,
                                   TestType = ConvertTestTypeTwoZero(t.TestType),
                                   TympanogramTypeBG = bg,
                                   TympanogramTypeY = y,
                                   Volume = t.Volume,
                                   VolumeGradient = t.VolumeGradient,
                               });
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml Two_Zero format from One_Two_One.
        /// </summary>
        /// <param name="tympDataOneTwoOne">The tympanometry data.</param>
        /// <returns>Schema two-zero tympanometry data.</returns>
        private static Two_Zero.TympanometryData[] ConvertTympanometryDataTwoZero(
            IEnumerable<One_Two_One.TympanometryData> tympDataOneTwoOne)
        {
            // The One_Two_One source overload, reached from the One_Two_One group converter when
            // it builds Two_Zero Items.
            var result = new List<Two_Zero.TympanometryData>();
            if (tympDataOneTwoOne != null)
            {
                foreach (var t in tympDataOneTwoOne)
                {
                    // The classification handling is the same as in the One_One to Two_Zero
                    // converter, so both routes into Two_Zero give the same shape.
                    var bg = t.TympanogramTypeBG == null ? null : new Two_Zero.TympanometryDataTympanogramTypeBG()
                    {
                        type = t.TympanogramTypeBG.type
                    };
                    var y = t.TympanogramTypeY == null ? null : new Two_Zero.TympanometryDataTympanogramTypeY()
                    {
                        type = t.TympanogramTypeY.type,
                        subtype = t.TympanogramTypeY.subtype
                    };
                    // The property mapping is identical to the One_One to Two_Zero version. A
                    // field added to one should be added to the other to keep both upgrade routes
                    // consistent.
                    result.Add(new Two_Zero.TympanometryData
                               {
                                   EarSide = ConvertEarSideTwoZero(t.EarSide),
                                   Guid = t.Guid,
                                   Peaks = ConvertTympanometryPeaksTwoZero(t.Peaks),
                                   Points = t.Points,
                                   PressureGradient = t.PressureGradient,
                                   ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(t.ProbeToneFrequency),
                                   StartPressure = t.StartPressure,
                                   TestDirection = ConvertTestDirectionTwoZero(t.TestDirection),
                                   TestTime = t.TestTime,
                                   TestType = ConvertTestTypeTwoZero(t.TestType),
                                   TympanogramTypeBG = bg,
                                   TympanogramTypeY = y,
                                   Volume = t.Volume,
                                   VolumeGradient = t.VolumeGradient,
                               });
                }
            }

            // A null item list gives an empty Two_Zero array rather than null.
            return result.ToArray();
        }

        /// <summary>
        /// Converts to the Xml One_One format from One_Zero.
        /// </summary>
        /// <param name="tympPeaksOneZero">The tympanometry peaks.</param>
        /// <returns>Schema one-one tympanometry peaks</returns>
        private static One_One.TympanometryPeak[] ConvertTympanometryPeaks(
            IEnumerable<One_Zero.TympanometryPeak> tympPeaksOneZero)
        {
            // Converts peaks for the One_Zero to One_One step. A null peak list becomes an empty
            // array, and each peak keeps its position in the list.
            var result = new List<One_One.TympanometryPeak>();
            if (tympPeaksOneZero != null)
            {
                foreach (var t in tympPeaksOneZero)
                {
                    // Each peak keeps its Value as it is. Only its Admittance needs converting,
                    // because that type differs between schema versions.
                    result.Add(new One_One.TympanometryPeak
                               {
                                   Admittance = ConvertAdmittance(t.Admittance),
                                   Value = t.Value
                               });
                }
            }

            // For example, two One_Zero peaks give a two-element One_One array, with Values
            // unchanged and Admittance converted.
            return result.ToArray();
        }
    }
}
