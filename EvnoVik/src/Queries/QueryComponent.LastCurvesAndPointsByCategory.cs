/*
 * Selects the points of one pure tone curve, or of one curve at one frequency, from audiometer
 * tone data. The last-curve methods take the last point, find its measurement condition by GUID
 * and fetch the test of that condition's type. They then collect the points that share the
 * condition's category (ear side, signal output, masking, hearing condition, bilateral flag),
 * ordered by frequency and then creation index. The by-frequency methods apply the same category
 * choices to one frequency and order newest first, so the first item is the last point. Every
 * category overload ends in GetAllPointsByCategoryInWorking and differs only in which filters it
 * passes and which it leaves null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.Queries
{
    public static partial class QueryComponent
    {
        /// <summary>
        /// Gets the last pure tone teast curve in tone data.
        /// </summary>
        /// <param name="toneData">Tone data.</param>
        /// <param name="maskUnmaskCoexist">Indicates if two tests are drawn together on a curve.</param>
        /// <returns>Point list.</returns>
        public static IEnumerable<AudTonePointRecord> GetLastPureToneCurveInPureToneData(PureToneData toneData, bool maskUnmaskCoexist)
        {
            // The last visible point fixes everything that follows: its condition GUID selects the
            // condition, the condition's test type selects the test, and the condition's category
            // selects the curve.
            var lastPoint = QueryComponent.GetLastVisiblePureTonePointInPureToneData(toneData);
            var lastCondition = QueryComponent.GetAllMeasConditionFromPureToneData(toneData).Where(c => c != null && c.GUID == lastPoint.AudMeasConditionGUID).FirstOrDefault();

            var test = QueryComponent.GetPureToneTest(toneData, lastCondition.TestType);
            // Base curve from the condition; the branches below may replace it or narrow it.
            var curvePoints = GetLastPureToneCurveByCondition(test, lastCondition, maskUnmaskCoexist);

            // For free field tests, the curve is taken from all tone points of the test that match the last point's symbol and condition.
            if (test.TestType == AudTestType.HL && lastPoint.IsFFConduction)
            {
                curvePoints = test.AudTonePoint.Where(i =>
                        i.IsFFConduction
                        && i.UsingBlackSymbol(test.TestType) == lastPoint.UsingBlackSymbol(test.TestType)
                        && i.Wrapper.Condition.EarSide == lastPoint.Wrapper.Condition.EarSide
                        && i.Wrapper.Condition.HearingCondition == lastPoint.Wrapper.Condition.HearingCondition
                        && i.Wrapper.Condition.Masked == lastPoint.Wrapper.Condition.Masked);
            }
            else 
            {
                // Bone conduction curves keep only points whose unassigned state matches the last
                // point's: an unassigned last point keeps only unassigned points, any other keeps
                // only assigned ones. Air conduction curves pass through unchanged.
                if (lastPoint.IsBCConduction && lastPoint.IsBCUnassigned)
                {
                    curvePoints = curvePoints.Where(p => p.IsBCUnassigned);
                }
                else if (lastPoint.IsBCConduction)
                {
                    curvePoints = curvePoints.Where(p => !p.IsBCUnassigned);
                }
            }

            // Reorders whatever the branches produced, so callers always get frequency order, with
            // creation order inside each frequency.
            return OrderByFrequencyThenByCreationIndex(curvePoints);
        }

        /// <summary>
        /// Gets the last [visible] pure tone teast curve (using black symbol/red symbol) in tone data.
        /// </summary>
        /// <param name="toneData">Tone data.</param>
        /// <param name="maskUnmaskCoexist">Indicates if two tests are drawn together on a curve.</param>
        /// <returns>Point list.</returns>
        public static IEnumerable<AudTonePointRecord> GetLastVisiblePureToneCurveInPureToneData(PureToneData toneData, bool maskUnmaskCoexist)
        {
            // The curve is picked from the last visible point, and its hidden points are then
            // dropped.
            return QueryComponent.GetLastPureToneCurveInPureToneData(toneData, maskUnmaskCoexist).Where(p => p.Wrapper.IsVisible);
        }

        /// <summary>
        /// Gets the last test points.
        /// </summary>
        /// <param name="test">Test.</param>
        /// <param name="testCondition">Test condition.</param>
        /// <param name="maskUnmaskCoexist">Indicates if two tests are drawn together on a curve.</param>
        /// <returns>Point list.</returns>
        public static IEnumerable<AudTonePointRecord> GetLastPureToneCurveByCondition(PureToneDataPureToneTest test, AudMeasConditionsRecord testCondition, bool maskUnmaskCoexist)
        {
            IEnumerable<AudTonePointRecord> points = null;
            // HL and TEN tests use the device and masking rules; every other test type is grouped
            // only by ear side and the bilateral flag.
            if (test.TestType == AudTestType.HL || test.TestType == AudTestType.Ten)
            {
                points = GetHLLastPureToneCurveByCondition(test, testCondition, maskUnmaskCoexist);
            }
            else
            {
                points = GetMCLUCLTinnLastPureToneCurveByCondition(test, testCondition);
            }
            return points;
        }

        /// <summary>
        /// Unlike GetLastPureToneCurveInPureToneData, this starts from the last point whether or
        /// not it is visible and applies the HL rules to every test type. It also skips the free
        /// field and bone conduction refinements.
        /// </summary>
        public static IEnumerable<AudTonePointRecord> GetLastPureToneCurveInPureToneData2(PureToneData toneData, bool maskUnmaskCoexist)
        {
            var lastPoint = QueryComponent.GetLastPureTonePointInPureToneData(toneData);
            var lastCondition = QueryComponent.GetAllMeasConditionFromPureToneData(toneData).Where(c => c != null && c.GUID == lastPoint.AudMeasConditionGUID).FirstOrDefault();
            var test = QueryComponent.GetPureToneTest(toneData, lastCondition.TestType);
            var points = GetHLLastPureToneCurveByCondition(test, lastCondition, maskUnmaskCoexist);

            return OrderByFrequencyThenByCreationIndex(points);
        }

		/// <summary>
		/// Gets the last curve of a MCL, UCL or tinnitus test by ear side and bilateral logic.
		/// </summary>
        public static IEnumerable<AudTonePointRecord> GetMCLUCLTinnLastPureToneCurveByCondition(PureToneDataPureToneTest test, AudMeasConditionsRecord testCondition)
        {
            // Ear side and bilateral flag alone pick the points; the transducer and masking are
            // not considered.
            return OrderByFrequencyThenByCreationIndex(GetAllPointsByCategory(test, testCondition.EarSide, testCondition.ApplyBilateralLogic));
        }

        /// <summary>
        /// Gets the last HL/TEN pure tone test curve by condition.
        /// </summary>
        /// <param name="test">Test.</param>
        /// <param name="testCondition">Test condition.</param>
        /// <param name="maskUnmaskCoexist">Indicates if two tests are drawn together on a curve.</param>
        /// <returns>Point list.</returns>
        public static IEnumerable<AudTonePointRecord> GetHLLastPureToneCurveByCondition(PureToneDataPureToneTest test, AudMeasConditionsRecord testCondition, bool maskUnmaskCoexist)
        {
            IEnumerable<AudTonePointRecord> points = null;
            // Air conduction and insert phone points form one curve. For example, a masked
            // right-ear air conduction condition with coexistence off gathers masked right-ear
            // points from both outputs. With coexistence on, masked and unmasked points are
            // gathered together.
            if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor || testCondition.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
            {
                if (!maskUnmaskCoexist)
                {
                    points = GetAllPointsByCategory(test, testCondition.EarSide, new List<SignalOutputTypeDevice> { SignalOutputTypeDevice.AirConductor, SignalOutputTypeDevice.InsertPhone }, testCondition.Masked).ToList();
                }
                else
                {
                    points = GetAllPointsByCategory(test, testCondition.EarSide, new List<SignalOutputTypeDevice> { SignalOutputTypeDevice.AirConductor, SignalOutputTypeDevice.InsertPhone}).ToList();
                }
            }
            else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor)
            {
                if (!maskUnmaskCoexist)
                {
                    points = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked).ToList();
                }
                else
                {
                    points = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput).ToList();               
                }                
            }
            else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
            {
                points = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked).ToList();
            }
            else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField)
            {
                // Free field needs an aided, cochlear implant or unaided condition. Non-bilateral
                // conditions follow the coexistence flag. Bilateral conditions are used only when
                // unmasked, with the bilateral filter added. A bilateral masked condition or any
                // other hearing condition leaves points null.
                if ((testCondition.HearingCondition == HearingConditionDevice.Aided || testCondition.HearingCondition == HearingConditionDevice.CochlearImplant || testCondition.HearingCondition == HearingConditionDevice.Unaided)
                    && !testCondition.ApplyBilateralLogic)
                {
                    if (!maskUnmaskCoexist)
                    {
                        points = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, testCondition.HearingCondition).ToList();
                    }
                    else
                    {
                        points = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.HearingCondition).ToList();
                    }
                }

                if ((testCondition.HearingCondition == HearingConditionDevice.Aided || testCondition.HearingCondition == HearingConditionDevice.CochlearImplant || testCondition.HearingCondition == HearingConditionDevice.Unaided)
                    && testCondition.Masked == false && testCondition.ApplyBilateralLogic == true)
                {
                    points = GetAllPointsByCategory(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, testCondition.HearingCondition, testCondition.ApplyBilateralLogic).ToList();
                }
            }

            return OrderByFrequencyThenByCreationIndex(points);
        }

        /// <summary>
        /// True, with a message, for MCL, UCL and tinnitus tests; false with an empty message for
        /// every other type.
        /// </summary>
        public static bool IsMCLUCLTinn(PureToneDataPureToneTest test, out string msg)
        {
            if (test.TestType == AudTestType.MCL || test.TestType == AudTestType.UCL || test.TestType == AudTestType.Tinn)
            {
                msg = "The operation only applies to a HL or a TEN test.";
                return true;
            }
            msg = "";
            return false;
        }

		#region by category, frequency
		public static IEnumerable<AudTonePointRecord> GetPointsByCategoryAndFrequency(PureToneData toneData, AudMeasConditionsRecord testCondition, int frequency, bool allowMaskUnmaskCoexist)
		{
            // Resolves the test from the condition's test type, then applies the test-level rules.
            return QueryComponent.GetPointsByCategoryAndFrequency(
				GetPureToneTest(toneData, testCondition.TestType), testCondition, frequency, allowMaskUnmaskCoexist);
		}

		/// <summary>
        /// The points in one sweep can be displayed in a curve.
		/// The points are returned ordered by creation index descending, so the last pure tone point comes first.
		/// </summary>
		public static IEnumerable<AudTonePointRecord> GetPointsByCategoryAndFrequency(PureToneDataPureToneTest test, AudMeasConditionsRecord testCondition, int frequency, bool allowMaskUnmaskCoexist, bool blackSymbol = false)
		{
			// A missing test or condition yields null rather than an empty sequence.
			if (testCondition == null || test == null)
                return null;

			IEnumerable<AudTonePointRecord> points = null;
            string msg = "";
            
			// MCL, UCL and tinnitus: one ear's points at the frequency whose symbol colour matches
			// blackSymbol, which is false unless given.
			if (IsMCLUCLTinn(test, out msg))
			{
                points = OrderByFrequencyThenByCreationIndex(
					GetOneSidePointsFromPureToneTest(test, testCondition.EarSide, true).Where(i => 
                          i.StimulusFrequency == frequency && i.UsingBlackSymbol(test.TestType) == blackSymbol));
			}
			// TEN joins air conduction and insert phone points at the frequency with no masking
			// filter. Each query yields null when its category has no points, so both lists are
			// joined, or the non-null one is used, and null comes out when both are null.
			if (test.TestType == AudTestType.Ten)
			{
				var p_ac = GetAllPointsByCategoryAndFrequency(
					test, testCondition.EarSide, SignalOutputTypeDevice.AirConductor, frequency);
				var p_ip = GetAllPointsByCategoryAndFrequency(
					test, testCondition.EarSide, SignalOutputTypeDevice.InsertPhone, frequency);
				if (p_ac != null && p_ip != null)
				{
					points = p_ac.Concat(p_ip);
				}
				else if (p_ip != null)
				{
					points = p_ip;
				}
				else
				{
					points = p_ac;
				}
			}
            if (test.TestType == AudTestType.HL)
				{
					if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor || testCondition.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
					{
						// As in the curve rules, air conduction and insert phone are merged.
						// Masking filters them only when masked and unmasked may not coexist, and
						// passing null for masked leaves it unfiltered.
						if (!allowMaskUnmaskCoexist)
						{
							var p_ac = GetAllPointsByCategoryAndFrequencyInWorking(
							test, testCondition.EarSide, SignalOutputTypeDevice.AirConductor, testCondition.Masked, null, null, frequency);
							var p_ip = GetAllPointsByCategoryAndFrequencyInWorking(
								test, testCondition.EarSide, SignalOutputTypeDevice.InsertPhone, testCondition.Masked, null, null, frequency);
							if (p_ac != null && p_ip != null)
							{
								points = p_ac.Concat(p_ip);
							}
							else if (p_ip != null)
							{
								points = p_ip;
							}
							else
							{
								points = p_ac;
							}
						}
						else
						{
							var p_ac = GetAllPointsByCategoryAndFrequencyInWorking(
								test, testCondition.EarSide, SignalOutputTypeDevice.AirConductor, null, null, null, frequency);
							var p_ip = GetAllPointsByCategoryAndFrequencyInWorking(
								test, testCondition.EarSide, SignalOutputTypeDevice.InsertPhone, null, null, null, frequency);
							if (p_ac != null && p_ip != null)
							{
								points = p_ac.Concat(p_ip);
							}
							else if (p_ip != null)
							{
								points = p_ip;
							}
							else
							{
								points = p_ac;
							}
						}
					}
                    else if(testCondition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor)
					{
						if (!allowMaskUnmaskCoexist)
						{
							points = GetAllPointsByCategoryAndFrequencyInWorking(
							test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, null, null, frequency);
						}
						else
						{
							points = GetAllPointsByCategoryAndFrequencyInWorking(
								test, testCondition.EarSide, testCondition.StimulusSignalOutput, null, null, null, frequency);
						}
					}
					else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
					{
						points = GetAllPointsByCategoryAndFrequencyInWorking(
							test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, null, null, frequency);
					}
					else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField)
					{
						// Free field splits the frequency's points by the bilateral flag. The
						// false query, with the condition's masking, gives unmasked; blackUnmasked
						// holds its black-symbol points and unmaskedBilateral holds the rest. The
						// true query gives bilateral. Other hearing conditions leave points null.
						if ((testCondition.HearingCondition == HearingConditionDevice.Aided || testCondition.HearingCondition == HearingConditionDevice.CochlearImplant || testCondition.HearingCondition == HearingConditionDevice.Unaided))
						{
								List<AudTonePointRecord> blackUnmasked = new List<AudTonePointRecord>();
								var unmasked = GetAllPointsByCategoryAndFrequencyInWorking(
												test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, testCondition.HearingCondition, false, frequency);
								if (unmasked != null)
								{
									blackUnmasked = unmasked.Where(p => p.UsingBlackSymbol(test.TestType)).ToList();
								}
								List<AudTonePointRecord> unmaskedBilateral = unmasked != null ? unmasked.Where(p => !blackUnmasked.Contains(p)).ToList() : new List<AudTonePointRecord>();
								var bilateral = GetAllPointsByCategoryAndFrequencyInWorking(
											   test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, testCondition.HearingCondition, true, frequency);
								List<AudTonePointRecord> bilateralList = null;
								if (bilateral != null)
								{
									bilateralList = bilateral.ToList();
								}
								
								// A masked condition takes every non-bilateral point at this
								// frequency, whatever its symbol colour.
								if (testCondition.Masked)
								{
									points = unmasked;
								}
								else
								{
									if (blackSymbol)
									{
										// Black symbols: non-bilateral black points followed by
										// bilateral points. For example, black [a] and bilateral
										// [b] give a, b before the final sort. With no black
										// points only the bilateral list is used, which may be
										// null.
										if (blackUnmasked.Any() && bilateralList != null && bilateralList.Any())
										{
											points = blackUnmasked.Concat(bilateralList);
										}
										else if(blackUnmasked.Any())
										{
											points = blackUnmasked;
										}
										else
										{
											points = bilateralList;
										}
									}
									else
									{
										// Red symbols: only the non-bilateral points that are not
										// black.
										points = unmaskedBilateral;
									}
								}
						}
					}
				}
			
			if (points == null)
			    return null;
			
			// Newest first: creation indexes 3, 7 and 5 come out as 7, 5, 3, so FirstOrDefault
			// gives the last point measured.
			return points.OrderByDescending(i => i.CreationIndex);
		}
		
		/// <summary>
		/// the points in one sweep can be displayed in a curve.
		/// the last point's curve will be drawn and any condition mark will be done according to the last pure tone point, 
		/// luckly don't have to order here.
		/// </summary>
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, int frequency)
		{
			return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, null, null, null, null, frequency);
		}

		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, bool? bilateral, int frequency)
		{
			return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, null, null, null, bilateral, frequency);
		}
		
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, int frequency)
		{
			return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, null, null, null, frequency);
		}
		
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked, int frequency)
		{
			return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, masked, null, null, frequency);
		}
		
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked, HearingConditionDevice? hearingCondition, int frequency)
		{
			return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, masked, hearingCondition, null, frequency);
		}
		
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, HearingConditionDevice? hearingCondition, int frequency)
		{
			return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, null, hearingCondition, null, frequency);
		}
		
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked, HearingConditionDevice? hearingCondition, bool? bilateral, int frequency)
		{
			return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, masked, hearingCondition, bilateral, frequency);
		}

		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequencyInWorking(PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked, HearingConditionDevice? hearingCondition, bool? bilateral, int frequency)
		{
			IEnumerable<AudTonePointRecord> pointOut = null;
			
			var points = GetAllPointsByCategoryInWorking(pureToneTest, earSide, stimSignalOutput, masked, hearingCondition, bilateral);
			// A category with no points gives null, not an empty sequence, which is why callers
			// check both lists for null.
			if (points.Any())
			{
				// Null entries are skipped before the frequency is compared.
				pointOut = points.Where(p => p != null && p.StimulusFrequency == frequency);
			}
			return pointOut;
		}

		public static AudTonePointRecord GetLastPointByCategoryAndFrequency(
			PureToneData toneData, AudMeasConditionsRecord testCondition, int frequency, bool allowMaskedUnmaskedCoexist)
		{
			IEnumerable<AudTonePointRecord> points = GetPointsByCategoryAndFrequency(toneData, testCondition, frequency, allowMaskedUnmaskedCoexist);
			// Null covers both a missing test or condition and no matching category; an empty
			// result also gives null through FirstOrDefault.
			if (points == null)
				return null;
			return points.FirstOrDefault();
		}
		#endregion

		#region by category only
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
			PureToneDataPureToneTest pureToneTest, EarSide earSide)
		{
			return GetAllPointsByCategoryInWorking(pureToneTest, earSide, null, null, null, null);
		}

		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, bool bilateral)
		{
			// A false flag is passed as null, so it makes the same query as the ear-only overload
			// rather than asking for non-bilateral points only.
			return bilateral ?
				GetAllPointsByCategoryInWorking(
					pureToneTest, earSide, null, null, null, bilateral) :
				GetAllPointsByCategoryInWorking(
					pureToneTest, earSide, null, null, null, null);
		}

		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput, bool masked)
		{
            return GetAllPointsByCategoryInWorking(
				pureToneTest, earSide, signalOutput, masked, null, null);
		}
		
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput)
		{
            return GetAllPointsByCategoryInWorking(
				pureToneTest, earSide, signalOutput, null, null, null);
		}
		
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, List<SignalOutputTypeDevice> signalOutputs, bool masked)
		{
			// Each output is queried in turn with the same ear and masking and appended, so air
			// conduction and insert phone points form one list that is then ordered by frequency
			// and creation index.
			var points = new List<AudTonePointRecord>();
			foreach (var signalOutput in signalOutputs)
			{
				var pointsInSignalOutput = GetAllPointsByCategory(pureToneTest, earSide, signalOutput, masked);
				points = points.Concat(pointsInSignalOutput).ToList();
			}
			return  QueryComponent.OrderByFrequencyThenByCreationIndex(points);
		}

		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, List<SignalOutputTypeDevice> signalOutputs)
		{
			// As above, but without a masking filter, so masked and unmasked points of all listed
			// outputs are merged.
			var points = new List<AudTonePointRecord>();
			foreach (var signalOutput in signalOutputs)
			{
				var pointsInSignalOutput = GetAllPointsByCategory(pureToneTest, earSide, signalOutput);
				points = points.Concat(pointsInSignalOutput).ToList();
			}
			return QueryComponent.OrderByFrequencyThenByCreationIndex(points);
		}
		
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput, bool masked, HearingConditionDevice hearingCondition)
		{
            return GetAllPointsByCategoryInWorking(
				pureToneTest, earSide, signalOutput, masked, hearingCondition, null);
		}
		
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput, HearingConditionDevice hearingCondition)
		{
            return GetAllPointsByCategoryInWorking(
				pureToneTest, earSide, signalOutput, null, hearingCondition, null);
		}
		
		public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
			PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput, bool masked, HearingConditionDevice hearingCondition, bool bilateral)
		{
            // The only by-category overload that sets all five filters at once; the free field
            // bilateral curve relies on it.
            return GetAllPointsByCategoryInWorking(
				pureToneTest, earSide, signalOutput, masked, hearingCondition, bilateral);
		}
		#endregion
    }
}
