/*
 * Translates values read from TympStarPro XML, from both the One_Two_One and Two_Zero schemas,
 * into the Ixtador domain types used by the rest of the converter. Most methods scan one of the
 * class's mapper sequences of pairs, match the input against each pair's Item1 with static
 * object.Equals, and return the Item2 of the first match. Because the lookup ends in
 * FirstOrDefault, an unmapped input yields the target type's default value (null for a reference
 * type, the zero value for an enum) instead of an exception. Test direction and frequency text are
 * parsed from strings instead.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One;
using Gender = ValbeLia.IxtadorCore.Domain.Model.Gender;
using PressureRange = ValbeLia.IxtadorTympanometry.Domain.Model.PressureRange;
using StimulusEar = ValbeLia.IxtadorTympanometry.Domain.Model.StimulusEar;
using TestErrorCode = ValbeLia.IxtadorTympanometry.Domain.Model.TestErrorCode;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {
        #region TimFromStimulus to StimulusEvent
        static StimulusEvent GetStimulusEventFromTSP1(TimeFromStimulus timeFromStimulus)
        {
            // The first matching pair wins, so if EventMapperTSP1 lists the same source value
            // twice, any later entry is ignored.
            return (from tuple in EventMapperTSP1
                    where Equals(tuple.Item1, timeFromStimulus)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion

        #region Gradient
        static GradientStatus GetGradientStatus(TympStarPro.Xml.Two_Zero.Gradient gradient)
        {
            // object.Equals boxes both sides, so a pair matches only when Item1 has the same
            // runtime type and value as the gradient passed in.
            return (from tuple in GradientMapper
                    where Equals(tuple.Item1, gradient)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion

        #region TestDirectionType 
        static TympStarPro.Xml.Two_Zero.TestDirection GetTestDirection(string testDirectionString)
        {
            // string.Equals is ordinal and case-sensitive here, so only the exact enum member
            // names match, for example "NegativeToPositive".
            if (Equals(testDirectionString, Two_Zero.TestDirection.NegativeToPositive.ToString()))
            {
                return Two_Zero.TestDirection.NegativeToPositive;
            }

            if (Equals(testDirectionString, Two_Zero.TestDirection.PositiveToNegative.ToString()))
            {
                return Two_Zero.TestDirection.PositiveToNegative;
            }

            // Null, empty or differently cased text reaches this line, and the unmatched text is
            // passed as the exception's parameter name.
            throw new ArgumentOutOfRangeException(testDirectionString);
        }
        #endregion

        #region Reflex Test Results
        static ReflexTestResults GetReflexTestResults(TympStarPro.Xml.Two_Zero.ReflexResult reflexResult)
        {
            return (from tuple in ReflexResultMapper
                    where Equals(tuple.Item1, reflexResult)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion

        #region Pressure Range
        static PressureRange GetPressureRange(TympStarPro.Xml.Two_Zero.PressureRange pressureRange)
        {
            return (from tuple in PressureRangeMapper
                    where Equals(tuple.Item1, pressureRange)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion

        #region Frequencies
        static ObservableCollection<int> GetFrequencies(string frequencies)
        {
            var _frequencies = new ObservableCollection<int>();
            // Example: "250, 500,1000" splits into "250", " 500" and "1000", and trimming turns
            // them into 250, 500 and 1000.
            foreach (var frequencyString in from i in frequencies.Split(',')
                                            select i.Trim())
            {
                // An empty entry such as the one left by a trailing comma in "250," throws
                // FormatException, and a number too large for an int throws OverflowException.
                _frequencies.Add(Convert.ToInt32(frequencyString));
            }

            return _frequencies;
        }
        #endregion

        #region Client Age
        static SuiteClientAge GetClientAge(TympStarPro.Xml.Two_Zero.ClientAge? clientAge)
        {
            if (clientAge.HasValue)
            {
                // Boxing a nullable that has a value boxes the underlying enum, so it compares
                // equal to a matching Item1 of the same enum type.
                return (from tuple in ClientAgeMapper
                        where Equals(tuple.Item1, clientAge)
                        select tuple.Item2).FirstOrDefault();
            }

            // A missing age is passed on as null and is never looked up in ClientAgeMapper.
            return null;
        }

        #endregion

        #region Pressure Sweep Rate
        static PressureRate GetSweepRate(int sweepRate)
        {
            // The int is boxed as Int32, so only pairs whose Item1 is also an Int32 with the same
            // value can match.
            return (from tuple in SweepRateMapper
                    where Equals(tuple.Item1, sweepRate)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion

        #region Reflex Type
        static ReflexTypes GetReflexType(TympStarPro.Xml.Two_Zero.ReflexType reflexType)
        {
            return (from tuple in ReflexTypeMapper
                    where Equals(tuple.Item1, reflexType)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion

        #region Gender
        static Gender GetGender(TympStarPro.Xml.Two_Zero.Gender gender)
        {
            return (from tuple in GenderMapper
                    where Equals(tuple.Item1, gender)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion

        #region Test Data Contralateral Ear Side
        static ContralateralEarSide GetContralateralEarSide(TympStarPro.Xml.Two_Zero.TestDataContralateralEarSide testEarSide)
        {
            return (from tuple in ContralateralEarSideMapper
                    where Equals(tuple.Item1, testEarSide)
                    select tuple.Item2).FirstOrDefault();
        }

        static ContralateralEarSide GetContralateralEarSideFromTSP1(TympStarPro.Xml.One_Two_One.TestDataContralateralEarSide testEarSide)
        {
            return (from tuple in ContralateralEarSideMapperTSP1
                    where Equals(tuple.Item1, testEarSide)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion

        #region Test Error Code
        static TestErrorCode GetTestErrorCode(Two_Zero.TestErrorCode testErrorCode)
        {
            return (from tuple in TestErrorCodeMapper
                    where Equals(tuple.Item1, testErrorCode)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion

        #region Stimulus Ear
        static StimulusEar GetStimulusEar(TympStarPro.Xml.Two_Zero.StimulusEar stimulusEar)
        {
            return (from tuple in StimulusEarMapper
                    where Equals(tuple.Item1, stimulusEar)
                    select tuple.Item2).FirstOrDefault();
        }

        /// <summary>
        /// Get the Stimulus Ear for the Patulous test.
        /// </summary>
        static StimulusEar GetCorrectPatulousEarStimulusData(Two_Zero.StimulusEar stimulusEar)
        {
            // Every value other than Contra is folded into Ipsi, so only Contra or Ipsi ever
            // reaches GetStimulusEar for the patulous test.
            if (!Equals(stimulusEar, Two_Zero.StimulusEar.Contra))
            {
                stimulusEar = Two_Zero.StimulusEar.Ipsi;
            }

            // The stimulusEar value is reused through the normal StimulusEarMapper lookup, so the
            // patulous test maps to the same domain values as other tests.
            return GetStimulusEar(stimulusEar);
        }
        #endregion


        #region Wideband Absorbance
        static WbAbsGraphType GetAbsGraphType(TympStarPro.Xml.Two_Zero.WbGraphType graphType)
        {
            // If a graph type has no pair in WbGraphTypeMapper, this returns the default
            // WbAbsGraphType value.
            return (from tuple in WbGraphTypeMapper
                    where Equals(tuple.Item1, graphType)
                    select tuple.Item2).FirstOrDefault();
        }
        #endregion
    }
}
