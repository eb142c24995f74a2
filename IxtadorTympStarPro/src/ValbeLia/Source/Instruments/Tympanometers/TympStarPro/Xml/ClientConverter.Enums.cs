/*
 * Converts values read from older TympStarPro XML schema versions into the matching types of later
 * versions, one enum kind at a time. Every enum method turns the source value into its member name
 * with ToString, parses that name into the target enum, and puts a fixed member in its place when
 * parsing fails. The 1.0 to 1.1 and 1.1 to 1.2.1 overloads form a chain that must be called in
 * that order, while separate methods go from 1.1 or from 1.2.1 straight to 2.0. The only record
 * conversion copies three members of a 1.2.1 test condition into a new 2.0 object. The methods
 * hold no state, so they can be called in any order.
 */
using System;

namespace ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml
{
    /// <summary>
    /// Each method maps one enum or record from an older XML schema version to the matching type in
    /// a newer one. Enum values are matched by member name, not by numeric value, so reordering or
    /// renumbering members in any version does not change the mapping. Only renaming does.
    /// </summary>
    public partial class ClientConverter
    {
        // 1.1 -> 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestDirection ConvertTestDirectionTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestDirection testDirectionOneOne)
        {
            // TryParse infers its target enum from this variable's type, so changing the declared
            // type here changes which enum the name is parsed into.
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestDirection result;
            // The name produced by ToString must match a Two_Zero member exactly. This TryParse
            // overload is case-sensitive, so "Positivetonegative" would not match. A value with no
            // name in the source enum turns into its digits, and TryParse accepts those digits as
            // that number.
            if (!Enum.TryParse(testDirectionOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestDirection.PositiveToNegative;
            // A member with the same name in both versions keeps its name even if its number
            // differs: a 1.1 value numbered 2 whose 2.0 namesake is numbered 0 comes back as 0.
            return result;
        }
        /// <summary>
        /// This overload does the same as the 1.1 one, but starts from 1.2.1. Both must stay in
        /// step so that files from either version give the same 2.0 direction.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestDirection ConvertTestDirectionTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestDirection testDirectionOneTwoOne)
        {
            // No initializer is needed, because the out argument of TryParse always assigns this
            // variable before it is read.
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestDirection result;
            // Parsing is by name, so a member that 1.2.1 added and 2.0 also declares maps straight
            // across, while a name that 2.0 does not declare reaches the fallback below.
            if (!Enum.TryParse(testDirectionOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestDirection.PositiveToNegative;
            // The result can be any 2.0 member; PositiveToNegative comes from the fallback only
            // for names that 2.0 does not declare, so callers cannot tell a recorded
            // PositiveToNegative from a replaced one.
            return result;
        }
        //1.0 - 1.1 - 1.2.1
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestType ConvertTestType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TestType testTypeOneZero)
        {
            // This is the first hop of the TestType chain, and its result is the parameter type of
            // the 1.1 to 1.2.1 overload, so ConvertTestType(ConvertTestType(x)) takes a 1.0 value
            // to 1.2.1.
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestType result;
            // When 1.1 does not declare the 1.0 name, TryParse returns false and leaves result at
            // the enum's zero value, which the next line replaces with Undefined.
            if (!Enum.TryParse(testTypeOneZero.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestType.Undefined;
            return result;
        }
        /// <summary>
        /// This is the 1.1 to 1.2.1 step of the 1.0 - 1.1 - 1.2.1 chain. A 1.0 value reaches 1.2.1
        /// only by passing through both steps, so it gets a fallback if either version lacks its
        /// name.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestType ConvertTestType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestType testTypeOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestType result;
            // Undefined is the only value a failed parse can produce here, so a 1.2.1 Undefined
            // may be either a recorded Undefined or a name that was lost between versions.
            if (!Enum.TryParse(testTypeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestType.Undefined;
            return result;
        }

        //1.1 - 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestType ConvertTestTypeTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestType testTypeOneOne)
        {
            // This is the direct 1.1 to 2.0 route; it skips 1.2.1, so a name that 1.2.1 lacks but
            // 2.0 declares survives here and would become Undefined on the chained route.
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestType result;
            // The fallback matches the one in the chained TestType steps, so every TestType route
            // gives Undefined for an unknown name.
            if (!Enum.TryParse(testTypeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestType.Undefined;
            return result;
        }
        /// <summary>
        /// This has the same name as the 1.1 overload above, and the compiler picks between them by
        /// the argument's enum type; both fall back to Undefined.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestType ConvertTestTypeTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestType testTypeOneTwoOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestType result;
            if (!Enum.TryParse(testTypeOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestType.Undefined;
            return result;
        }

        //1.0 -1.1 - 1.2.1
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.PressureRange ConvertPressureRange(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.PressureRange pressureRangeOneZero)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.PressureRange result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.PressureRange.Normal; // default;
            // Every 1.0 member whose name 1.1 also declares maps to that 1.1 member; any other
            // value becomes Normal on the next line.
            if (!Enum.TryParse(pressureRangeOneZero.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.PressureRange.Normal;
            return result;
        }
        /// <summary>
        /// This is the second hop of the PressureRange chain: a 1.0 value reaches 1.2.1 as
        /// ConvertPressureRange(ConvertPressureRange(x)), and each hop can fall back to Normal on
        /// its own.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.PressureRange ConvertPressureRange(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.PressureRange pressureRangeOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.PressureRange result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.PressureRange.Normal;
            if (!Enum.TryParse(pressureRangeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.PressureRange.Normal;
            return result;
        }

        //1.1 - 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.PressureRange ConvertPressureRangeTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.PressureRange pressureRangeOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.PressureRange result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.PressureRange.Normal;
            // Normal is the fallback on every PressureRange path, so the result depends on the
            // route only when a name exists in 1.2.1 or 2.0 but not in both.
            if (!Enum.TryParse(pressureRangeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.PressureRange.Normal;
            return result;
        }
        /// <summary>
        /// The 1.2.1 parameter type is what picks this overload over the 1.1 one; the return type
        /// plays no part in choosing an overload.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.PressureRange ConvertPressureRangeTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.PressureRange pressureRangeOneTwoOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.PressureRange result;
            // For example, a 1.2.1 member whose name 2.0 also declares keeps that name, and any
            // other value becomes Normal.
            if (!Enum.TryParse(pressureRangeOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.PressureRange.Normal;
            return result;
        }

        //1.0 - 1.1 - 1.2.1
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexResult ConvertReflexResult(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexResult reflexResultOneZero)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexResult result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexResult.DNT;
            // A name that 1.1 does not declare becomes NR; apart from that case, the result is NR
            // only when the source value is itself named NR.
            if (!Enum.TryParse(reflexResultOneZero.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexResult.NR;
            return result;
        }
        /// <summary>
        /// This is the second ReflexResult hop. Because the 1.2.1 to 2.0 overload shares its name,
        /// three nested ConvertReflexResult calls take a 1.0 value through 1.1 and 1.2.1 to 2.0,
        /// and each hop falls back to NR.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexResult ConvertReflexResult(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexResult reflexResultOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexResult result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexResult.DNT;
            // A 1.1 value passed here yields a 1.2.1 result, not a 2.0 one; callers that want 2.0
            // directly from 1.1 use ConvertReflexResultTwoZero.
            if (!Enum.TryParse(reflexResultOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexResult.NR;
            return result;
        }

        //1.1 - 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexResult ConvertReflexResultTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexResult reflexResultOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexResult result;
            // This direct 1.1 to 2.0 route has the same NR fallback as the chained route, so both
            // routes agree for every name that 1.2.1 keeps.
            if (!Enum.TryParse(reflexResultOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexResult.NR;
            return result;
        }

        /// <summary>
        /// This overload has no TwoZero suffix. The compiler chooses it over
        /// ConvertReflexResultTwoZero only by the 1.2.1 parameter type.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexResult ConvertReflexResult(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexResult reflexResultOneTwoOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexResult result;
            // A 1.2.1 name that 2.0 does not declare becomes NR.
            if (!Enum.TryParse(reflexResultOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexResult.NR;
            return result;
        }
        //1.0 - 1.1 - 1.2.1
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexTiming ConvertReflexTiming(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexTiming reflexTimingOneZero)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexTiming result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexTiming.Auto;
            // Auto takes the place of any 1.0 name that 1.1 does not declare.
            if (!Enum.TryParse(reflexTimingOneZero.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexTiming.Auto;
            return result;
        }
        /// <summary>
        /// This is the middle ReflexTiming hop. Together with the plain-named 1.2.1 overload below,
        /// ConvertReflexTiming applied three times walks a 1.0 value to 2.0.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexTiming ConvertReflexTiming(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexTiming reflexTimingOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexTiming result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexTiming.Auto;
            if (!Enum.TryParse(reflexTimingOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexTiming.Auto;
            return result;
        }
        //1.1 - 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexTiming ConvertReflexTimingTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexTiming reflexTimingOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexTiming result;
            // Auto is the fallback on all four ReflexTiming methods, so a lost name always arrives
            // as Auto, whichever route it took.
            if (!Enum.TryParse(reflexTimingOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexTiming.Auto;
            return result;
        }
        /// <summary>
        /// This maps 1.2.1 to 2.0 under the plain name. It is told apart from the 1.1 to 1.2.1
        /// overload only by its parameter and return types.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexTiming ConvertReflexTiming(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexTiming reflexTimingOneTwoOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexTiming result;
            // For example, a 1.2.1 member named Auto maps to the 2.0 Auto, and so does any 1.2.1
            // name that 2.0 does not declare.
            if (!Enum.TryParse(reflexTimingOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexTiming.Auto;
            return result;
        }
        //1.0 - 1.1 - 1.2.1
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexType ConvertReflexType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.ReflexType reflexTypeOneZero)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexType result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexType.Growth;
            // Threshold takes the place of any 1.0 name that 1.1 does not declare.
            if (!Enum.TryParse(reflexTypeOneZero.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexType.Threshold;
            return result;
        }
        /// <summary>
        /// Both ReflexType paths to 2.0 fall back to Threshold, from 1.2.1 here and from 1.1 in
        /// ConvertReflexTypeTwoZero.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexType ConvertReflexType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexType reflexTypeOneTwoOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexType result;
            // This is the last hop of the ReflexType chain after the two 1.0 and 1.1 steps,
            // reached by calling ConvertReflexType on the 1.2.1 result.
            if (!Enum.TryParse(reflexTypeOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexType.Threshold;
            return result;
        }
        /// <summary>
        /// This is declared after the 1.2.1 to 2.0 overload but is still the middle hop; the order
        /// of declaration has no effect on which overload a call binds to.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexType ConvertReflexType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexType reflexTypeOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexType result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexType.Growth;
            // A 1.1 name that 1.2.1 does not declare becomes Threshold.
            if (!Enum.TryParse(reflexTypeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.ReflexType.Threshold;
            return result;
        }
        //1.1 - 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexType ConvertReflexTypeTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.ReflexType reflexTypeOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexType result;
            // Because this route skips 1.2.1, a 1.1 name that 2.0 declares keeps its name here
            // even if 1.2.1 lacks it.
            if (!Enum.TryParse(reflexTypeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexType.Threshold;
            return result;
        }
        //1.0 - 1.1 - 1.2.1
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Stimulus ConvertStimulus(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Stimulus stimulusOneZero)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Stimulus result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Stimulus.None;
            // None is both what a failed parse gives and an ordinary member, so a None result
            // cannot show whether the name was found.
            if (!Enum.TryParse(stimulusOneZero.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Stimulus.None;
            return result;
        }
        /// <summary>
        /// This is the middle Stimulus hop and binds only for 1.1 arguments; the plain-named
        /// overload with a 1.2.1 parameter continues the chain to 2.0.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Stimulus ConvertStimulus(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Stimulus stimulusOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Stimulus result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Stimulus.None;
            // A 1.1 name that 1.2.1 does not declare becomes None.
            if (!Enum.TryParse(stimulusOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Stimulus.None;
            return result;
        }
        //1.1 - 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Stimulus ConvertStimulusTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.Stimulus stimulusOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Stimulus result;
            // This direct route skips 1.2.1, so it keeps names that 2.0 shares with 1.1 even when
            // 1.2.1 lacks them.
            if (!Enum.TryParse(stimulusOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Stimulus.None;
            return result;
        }
        /// <summary>
        /// This maps 1.2.1 to 2.0 and falls back to None, the same as the 1.1 to 2.0 path.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Stimulus ConvertStimulus(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Stimulus stimulusOneTwoOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Stimulus result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Stimulus.None;
            // For example, a 1.2.1 member whose name 2.0 also declares keeps that name, and any
            // other value becomes None.
            if (!Enum.TryParse(stimulusOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Stimulus.None;
            return result;
        }

        //1.0 - 1.1 - 1.2.1
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar ConvertStimulusEar(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.StimulusEar stimulusEarOneZero)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar.Ipsi;
            // A 1.0 name that 1.1 does not declare becomes None, not Ipsi.
            if (!Enum.TryParse(stimulusEarOneZero.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar.None;
            return result;
        }
        /// <summary>
        /// This is the middle StimulusEar hop; a 1.0 value reaches 2.0 through three nested
        /// ConvertStimulusEar calls, the last one binding to the 1.2.1 overload.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusEar ConvertStimulusEar(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar stimulusEarOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusEar result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusEar.Ipsi;
            // A 1.1 name that 1.2.1 does not declare becomes None.
            if (!Enum.TryParse(stimulusEarOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusEar.None;
            return result;
        }
        //1.1 - 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar ConvertStimulusEarTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusEar stimulusEarOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar result;
            // This direct route gives None for any 1.1 name that 2.0 does not declare.
            if (!Enum.TryParse(stimulusEarOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar.None;
            return result;
        }
        /// <summary>
        /// From 1.2.1 to 2.0 the fallback is also None, matching the other StimulusEar steps.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar ConvertStimulusEar(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusEar stimulusEarOneTwoOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar.Ipsi;
            // For example, a 1.2.1 Ipsi maps to the 2.0 Ipsi, and any name that 2.0 does not
            // declare becomes None.
            if (!Enum.TryParse(stimulusEarOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar.None;
            return result;
        }

        //1.0 - 1.1 - 1.2.1
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusType ConvertStimulusType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.StimulusType stimulusTypeOneZero)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusType result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusType.None;
            // None takes the place of any 1.0 name that 1.1 does not declare.
            if (!Enum.TryParse(stimulusTypeOneZero.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusType.None;
            return result;
        }
        /// <summary>
        /// This is the middle hop of the StimulusType chain and binds only when the argument is a
        /// 1.1 value.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusType ConvertStimulusType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusType stimulusTypeOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusType result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusType.None;
            if (!Enum.TryParse(stimulusTypeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusType.None;
            return result;
        }
        //1.1 - 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType ConvertStimulusTypeTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.StimulusType stimulusTypeOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType result;
            // This route skips 1.2.1, so it keeps a 1.1 name that 2.0 declares even if 1.2.1
            // dropped it.
            if (!Enum.TryParse(stimulusTypeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType.None;
            return result;
        }
        /// <summary>
        /// Calling the plain name with a 1.2.1 argument binds here and returns 2.0, while
        /// ConvertStimulusTypeTwoZero is the way from 1.1 straight to 2.0.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType ConvertStimulusType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.StimulusType stimulusTypeOneTwoOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType.None;
            // A 1.2.1 name that 2.0 does not declare becomes None.
            if (!Enum.TryParse(stimulusTypeOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusType.None;
            return result;
        }

        /// <summary>
        /// This copies type, label and abbreviatedlabel field by field into a new 2.0 object. A
        /// null argument throws NullReferenceException. Any field that exists only in 2.0 keeps
        /// whatever value the 2.0 constructor gives it.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestConditionType ConvertTestConditionType(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestConditionType testConditionTypeOneTwoOne)
        {
            // The object initializer runs after the 2.0 constructor, so these three assignments
            // replace any values that constructor gave the same members.
            return new ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestConditionType()
            { type = testConditionTypeOneTwoOne.type, label = testConditionTypeOneTwoOne.label, abbreviatedlabel = testConditionTypeOneTwoOne.abbreviatedlabel };
        }

        //1.0 - 1.1 - 1.2.1
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestErrorCode ConvertTestErrorCode(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero.TestErrorCode testErrorCodeOneZero)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestErrorCode result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestErrorCode.NoError;
            // A 1.0 code whose name 1.1 does not declare is recorded as NoError.
            if (!Enum.TryParse(testErrorCodeOneZero.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestErrorCode.NoError;
            return result;
        }

        /// <summary>
        /// This is the 1.1 to 1.2.1 step. It falls back to NoError like the 1.0 to 1.1 step.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestErrorCode ConvertTestErrorCode(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestErrorCode testErrorCodeOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestErrorCode result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestErrorCode.NoError;
            // As in the step before it, a name missing from the target is recorded as NoError, so
            // a 1.0 code can become NoError at either hop.
            if (!Enum.TryParse(testErrorCodeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestErrorCode.NoError;
            return result;
        }
        //1.1 - 2.0
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestErrorCode ConvertTestErrorCodeTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One.TestErrorCode testErrorCodeOneOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestErrorCode result;
            // This direct 1.1 to 2.0 route skips 1.2.1, so a 1.1 code that 2.0 declares keeps its
            // name here.
            if (!Enum.TryParse(testErrorCodeOneOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestErrorCode.NoError;
            return result;
        }

        /// <summary>
        /// This overload shares its name with the 1.1 version and is chosen by the 1.2.1 parameter
        /// type. It falls back to NoError.
        /// </summary>
        static ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestErrorCode ConvertTestErrorCodeTwoZero(ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.TestErrorCode testErrorCodeOneTwoOne)
        {
            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestErrorCode result;
            // For example, a 1.2.1 code whose name 2.0 also declares keeps that name, and any
            // other code becomes NoError.
            if (!Enum.TryParse(testErrorCodeOneTwoOne.ToString(), out result))
                result = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestErrorCode.NoError;
            return result;
        }
    }
}
