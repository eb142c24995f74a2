/*
 * Prunes and consolidates the pure-tone and speech data of an audiometric session by editing test,
 * condition and point objects in place; a tone point belongs to a condition when its
 * AudMeasConditionGUID equals that condition's GUID. CreateAudSessionForNoah works on a DeepCopy.
 * It drops vibrotactile, unassigned-BC and off-list-frequency points, and deletes a condition once
 * its last point is gone. It then deletes tests left without conditions and nulls data sections
 * reported empty. The merge methods run per test (HL, MCL, UCL) and per ear, right before left.
 * Each collapses the conditions picked by a predicate into one surviving condition and moves the
 * points of the removed conditions onto it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvnoVik;
using EvnoVik.Helper;
using Frequencies = EvnoVik.Helper.Frequencies;

namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
    /// <summary>
    /// Holds no state; every method edits the passed objects directly, and MergePureToneDataForNoah
    /// returns the same session instance it received.
    /// </summary>
    public static class ShelbyToNoahQueries
    {
        /// <summary>
        /// A null test or null point list yields a null removal list, which
        /// RemovePointsFromPureToneTest skips, so nothing happens.
        /// </summary>
        public static void RemoveVTPoints(PureToneDataPureToneTest htlTest)
        {
            List<AudTonePointRecord> removedPoints = htlTest?.AudTonePoint?.Where(p => p.VibroTactile).ToList();

            RemovePointsFromPureToneTest(htlTest, removedPoints);
        }

        /// <summary>
        /// Drops points flagged IsBCUnassigned, with the same null handling and condition cleanup
        /// as RemoveVTPoints.
        /// </summary>
        public static void RemoveBCUnassignedMastoidPoints(PureToneDataPureToneTest htlTest)
        {
            List<AudTonePointRecord> removedPoints = htlTest?.AudTonePoint?.Where(p => p.IsBCUnassigned).ToList();

            RemovePointsFromPureToneTest(htlTest, removedPoints);
        }

        public static void RemoveFineHzPoints(PureToneDataPureToneTest test)
        {
            Frequencies freqHelper = new Frequencies();
            // Keeps only points whose StimulusFrequency appears in the helper's FullRange list; a
            // point at any other frequency is removed, and its condition goes too if no other
            // point still uses it.
            List<AudTonePointRecord> removedPoints = test?.AudTonePoint?.Where(p => !freqHelper.FullRange.Contains(p.StimulusFrequency)).ToList();
            RemovePointsFromPureToneTest(test, removedPoints);
        }
        /// <summary>
        /// Removes each listed point and then deletes its measurement condition when no remaining
        /// point refers to the same condition GUID, so a condition does not outlive its last point;
        /// a null test is a no-op.
        /// </summary>
        private static void RemovePointsFromPureToneTest(PureToneDataPureToneTest test, List<AudTonePointRecord> removedPoints)
        {
            if (test == null)
                return;
            if (removedPoints != null && removedPoints.Any())
            {
                foreach (var rd in removedPoints)
                {
                    test.AudTonePoint.Remove(rd);
                    // The !p.Equals(rd) guard stops an entry equal to the just-removed point from
                    // counting as a remaining user; GUIDs are compared with ordinal ==, unlike the
                    // case-insensitive compare in the merge methods.
                    if (test.AudTonePoint.FirstOrDefault(p => p != null && p.AudMeasConditionGUID == rd.AudMeasConditionGUID && !p.Equals(rd)) == null)
                    {
                        //remove condition
                        var meas = test.AudMeasurementConditions.FirstOrDefault(c => c != null && c.GUID == rd.AudMeasConditionGUID);
                        test.AudMeasurementConditions.Remove(meas);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the original instance untouched when there is neither pure-tone nor speech data;
        /// otherwise all edits are made on the object returned by DeepCopy, and that object is
        /// returned.
        /// </summary>
        public static AudSession CreateAudSessionForNoah(AudSession orgSession)
        {
            if (!orgSession.AudData.HasPureToneData && !orgSession.AudData.HasSpeechData)
                return orgSession;

            AudSession session = orgSession.DeepCopy();
            ToSpirit_I_ConverterHelper.PreparePureToneDataForConverter(session);

            // Preparation and sound-field processing run before any removal, so the filters below
            // see the points as those two calls leave them.
            EvnoVik.Queries.QueryComponent.ProcessSFPoint(session);
            // Only the first HL test is filtered for VT, unassigned BC and off-list frequencies,
            // in that order, and each removal may delete conditions that became empty.
            PureToneDataPureToneTest htlTest = session.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.HL);
            //remove VT, mastoid_BC_unassigned and fine Hz points
            if (htlTest?.AudTonePoint != null && htlTest.AudTonePoint.Any())
            {
                RemoveVTPoints(htlTest);
                RemoveBCUnassignedMastoidPoints(htlTest);
                RemoveFineHzPoints(htlTest);
            }
            //remove MCL points
            PureToneDataPureToneTest mclTest = session?.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.MCL);
            // MCL and UCL tests are filtered by frequency only; RemoveFineHzPoints returns at once
            // when the test is missing.
            RemoveFineHzPoints(mclTest);

            //remove UCL points
            PureToneDataPureToneTest uclTest = session?.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.UCL);
            RemoveFineHzPoints(uclTest);


            if (session.AudData.HasPureToneData)
            {
                // testList is a snapshot, so removing tests from PureToneTest inside the loop does
                // not disturb the enumeration; tests emptied by the point removals above are
                // dropped here.
                var testList = session.AudData.PureToneData?.PureToneTest?.ToList();

                foreach (PureToneDataPureToneTest test in testList)
                {
                    //remove the test when there is no any measurementCondition
                    if (test.AudMeasurementConditions == null || !test.AudMeasurementConditions.Any())
                    {
                        session.AudData.PureToneData.PureToneTest.Remove(test);
                    }
                }
            }

            // When HasPureToneData reports false after the removals, the section is dropped by
            // setting it to null instead of leaving an empty one.
            if (!session.AudData.HasPureToneData)
                session.AudData.PureToneData = null;

            if (session.AudData.HasSpeechData)
            {
                // Speech tests get no point filtering; only tests without any speech measurement
                // condition are removed, again iterating a snapshot.
                var testList = session.AudData.SpeechData?.SpeechTest?.ToList();

                foreach (SpeechDataSpeechTest test in testList)
                {
                    //remove the test when there is no any measurementCondition
                    if (test.SpeechMeasurementConditions == null || !test.SpeechMeasurementConditions.Any())
                    {
                        session.AudData.SpeechData.SpeechTest.Remove(test);
                    }
                }
            }

            if (!session.AudData.HasSpeechData)
                session.AudData.SpeechData = null;

            return session;
        }

        /// <summary>
        /// Each ear is merged right before left, and the order matters: the left-ear bilateral
        /// sound-field merge looks for the condition the right ear kept. A missing HL, MCL or UCL
        /// test is skipped by the null check at the start of each merge method.
        /// </summary>
        public static AudSession MergePureToneDataForNoah(AudSession session)
        {
            //htl
            PureToneDataPureToneTest htlTest = session.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.HL);

            MergeHtlData(htlTest, EarSide.Right);
            MergeHtlData(htlTest, EarSide.Left);


            //mcl
            PureToneDataPureToneTest mclTest = session.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.MCL);
            MergeMclUclData(mclTest, EarSide.Right);
            MergeMclUclData(mclTest, EarSide.Left);

            //ucl
            PureToneDataPureToneTest uclTest = session.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.UCL);
            MergeMclUclData(uclTest, EarSide.Right);
            MergeMclUclData(uclTest, EarSide.Left);

            return session;
        }


        /// <summary>
        /// Runs one merge per condition group. Each call collapses all matching conditions of this
        /// ear into one and re-points their points. For HL, unmasked AC includes bilateral
        /// conditions, because the target's bilateral flag is cleared. Forehead BC is merged
        /// regardless of masking. Mastoid BC is split into unmasked single and masked groups.
        /// </summary>
        public static void MergeHtlData(PureToneDataPureToneTest htlTest, EarSide ear)
        {

            if (htlTest == null)
                return;
            //ac unmasked
            UpdateACForOneNoahToneAudiogram(htlTest, ear, IsACUnmaskedCondition);
            //ac masked
            UpdateACForOneNoahToneAudiogram(htlTest, ear, IsACMaskedCondition);

            //bc unmasked
            UpdateBCForOneNoahToneAudiogram(htlTest, ear, IsBCUnmaskedCondition);
            //bc masked
            UpdateBCForOneNoahToneAudiogram(htlTest, ear, IsBCMaskedCondition);

            //bc forehead 
            UpdateBCForOneNoahToneAudiogram(htlTest, ear, IsBCForeheadCondition);

            //unaided_unmasked
            UpdateSFForOneNoahToneAudiogram(htlTest, ear, IsSFUnaidedUnmaskedCondition, HearingConditionDevice.Unaided);
            //unaided_masked
            UpdateSFForOneNoahToneAudiogram(htlTest, ear, IsSFUnaidedMaskedCondition, HearingConditionDevice.Unaided);

            //unaided_bilateral
            UpdateSFForOneNoahToneAudiogram(htlTest, ear, IsSFUnaidedBilateralCondition, HearingConditionDevice.Unaided);

            //aided
            UpdateSFForOneNoahToneAudiogram(htlTest, ear, IsSFAidedCondition, HearingConditionDevice.Aided);

            //aided_bilateral
            UpdateSFForOneNoahToneAudiogram(htlTest, ear, IsSFAidedBilateralCondition, HearingConditionDevice.Aided);

            //ci
            UpdateSFForOneNoahToneAudiogram(htlTest, ear, IsSFCICondition, HearingConditionDevice.HearingAidComparedWithCI);

            //ci_bilateral
            UpdateSFForOneNoahToneAudiogram(htlTest, ear, IsSFCIBilateralCondition, HearingConditionDevice.HearingAidComparedWithCI);
        }

        /// <summary>
        /// Differs from the HL merge. AC and forehead BC are split into unmasked single and
        /// unmasked bilateral groups. Masked AC, masked BC and masked unaided SF conditions are not
        /// merged. The surviving condition keeps its bilateral flag, which
        /// UpdateACForOneNoahToneAudiogram clears only for HL tests.
        /// </summary>
        public static void MergeMclUclData(PureToneDataPureToneTest mclUclTest, EarSide ear)
        {
            if (mclUclTest == null)
                return;

            //ac unmasked
            UpdateACForOneNoahToneAudiogram(mclUclTest, ear, IsACUnmaskedConditionForMCLUCL);
            //ac bilateral
            UpdateACForOneNoahToneAudiogram(mclUclTest, ear, IsACBilateralCondition);

            //bc unmasked
            UpdateBCForOneNoahToneAudiogram(mclUclTest, ear, IsBCUnmaskedCondition);

            //bc forehead unmasked
            UpdateBCForOneNoahToneAudiogram(mclUclTest, ear, IsBCForeheadUnmaskedCondition);


            //bc forehead bilateral
            UpdateBCForOneNoahToneAudiogram(mclUclTest, ear, IsBCForeheadBilateralCondition);

            //unaided_unmasked
            UpdateSFForOneNoahToneAudiogram(mclUclTest, ear, IsSFUnaidedUnmaskedCondition, HearingConditionDevice.Unaided);
            //unaided_bilateral
            UpdateSFForOneNoahToneAudiogram(mclUclTest, ear, IsSFUnaidedBilateralCondition, HearingConditionDevice.Unaided);

            //aided
            UpdateSFForOneNoahToneAudiogram(mclUclTest, ear, IsSFAidedCondition, HearingConditionDevice.Aided);

            //aided_bilateral
            UpdateSFForOneNoahToneAudiogram(mclUclTest, ear, IsSFAidedBilateralCondition, HearingConditionDevice.Aided);

            //ci
            UpdateSFForOneNoahToneAudiogram(mclUclTest, ear, IsSFCICondition, HearingConditionDevice.HearingAidComparedWithCI);

            //ci_bilateral
            UpdateSFForOneNoahToneAudiogram(mclUclTest, ear, IsSFCIBilateralCondition, HearingConditionDevice.HearingAidComparedWithCI);
        }

        #region Determine AC/BC/SF condition

        /// <summary>
        /// Each predicate selects one merge group from masking, output device, hearing condition
        /// and DualChannelBilateralStimulusSpecified; a property a predicate does not test lets
        /// both of its values through.
        /// </summary>
        private static bool IsACUnmaskedCondition(AudMeasConditionsRecord c)
        {
            return !c.Masked && c.IsACConduction;
        }

        private static bool IsACMaskedCondition(AudMeasConditionsRecord c)
        {
            return c.Masked && c.IsACConduction;
        }
        //unmasked not bilateral
        private static bool IsACUnmaskedConditionForMCLUCL(AudMeasConditionsRecord c)
        {
            return !c.Masked && c.IsACConduction && !c.DualChannelBilateralStimulusSpecified;
        }
        //unmasked bilateral
        private static bool IsACBilateralCondition(AudMeasConditionsRecord c)
        {
            return !c.Masked && c.IsACConduction && c.DualChannelBilateralStimulusSpecified;
        }
        private static bool IsBCUnmaskedCondition(AudMeasConditionsRecord c)
        {
            return !c.Masked && c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor && !c.DualChannelBilateralStimulusSpecified;
        }

        private static bool IsBCMaskedCondition(AudMeasConditionsRecord c)
        {
            return c.Masked && c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor;
        }

        private static bool IsBCForeheadUnmaskedCondition(AudMeasConditionsRecord c)
        {
            return !c.Masked && c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead && !c.DualChannelBilateralStimulusSpecified;
        }

        private static bool IsBCForeheadBilateralCondition(AudMeasConditionsRecord c)
        {
            return !c.Masked && c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead && c.DualChannelBilateralStimulusSpecified;
        }
        /// <summary>
        /// Ignores masking and the bilateral flag; besides picking the HL forehead group, it tells
        /// UpdateBCForOneNoahToneAudiogram that the chosen target is a forehead condition.
        /// </summary>
        private static bool IsBCForeheadCondition(AudMeasConditionsRecord c)
        {
            return c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead;
        }

        private static bool IsSFUnaidedUnmaskedCondition(AudMeasConditionsRecord c)
        {
            return !c.Masked && c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && c.HearingCondition == HearingConditionDevice.Unaided && !c.DualChannelBilateralStimulusSpecified;
        }

        private static bool IsSFUnaidedMaskedCondition(AudMeasConditionsRecord c)
        {
            return c.Masked && c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && c.HearingCondition == HearingConditionDevice.Unaided;
        }

        private static bool IsSFUnaidedBilateralCondition(AudMeasConditionsRecord c)
        {
            return !c.Masked && c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && c.HearingCondition == HearingConditionDevice.Unaided && c.DualChannelBilateralStimulusSpecified;
        }

        /// <summary>
        /// Aided and CI predicates do not test masking, so masked and unmasked conditions end up in
        /// one group.
        /// </summary>
        private static bool IsSFAidedCondition(AudMeasConditionsRecord c)
        {
            return c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && c.HearingCondition == HearingConditionDevice.Aided && !c.DualChannelBilateralStimulusSpecified;
        }

        private static bool IsSFAidedBilateralCondition(AudMeasConditionsRecord c)
        {
            return c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && c.HearingCondition == HearingConditionDevice.Aided && c.DualChannelBilateralStimulusSpecified;
        }

        private static bool IsSFCICondition(AudMeasConditionsRecord c)
        {
            return c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && c.HearingCondition == HearingConditionDevice.HearingAidComparedWithCI && !c.DualChannelBilateralStimulusSpecified;
        }

        private static bool IsSFCIBilateralCondition(AudMeasConditionsRecord c)
        {
            return c.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && c.HearingCondition == HearingConditionDevice.HearingAidComparedWithCI && c.DualChannelBilateralStimulusSpecified;
        }
        #endregion

        #region Update AC/BC/SF for each type
        private static void UpdateACForOneNoahToneAudiogram(PureToneDataPureToneTest test, EarSide ear, Predicate<AudMeasConditionsRecord> predic)
        {
            // oneSideMeas and measConds are deferred queries over the live list, while both GUID
            // lists are materialised now, before any removal; the point loop at the end relies on
            // these snapshots to still find points of conditions removed in between.
            var oneSideMeas = test.AudMeasurementConditions.Where(i => i.EarSide == ear);
            //one side meas cond guid list
            var oneSideMeasGuidList = oneSideMeas.Select(c => c.GUID).ToList();
            var oneSideAudPoints = test.AudTonePoint.Where(p => oneSideMeasGuidList.Contains(p.AudMeasConditionGUID));
            //the meas cond of specific condition to merge
            var measConds = oneSideMeas.Where(c => predic(c));
            //meas cond guid list
            var measCondsGuidList = measConds.Select(c => c.GUID).ToList();
            if ((measConds == null || !measConds.Any()))
            {
                return;
            }

            // The last matching condition in list order survives. Example: right ear conditions A
            // then B, both unmasked AC, with point p1 on A and p2 on B; B is the target, A is
            // removed, and p1 is re-pointed to B.
            var targetConditon = measConds?.LastOrDefault();

            // For HL the survivor is marked as not bilateral, so the single and bilateral AC
            // conditions merged into it read as one ordinary condition.
            if (test.TestType == AudTestType.HL)
            {
                targetConditon.DualChannelBilateralStimulus = false;
                targetConditon.DualChannelBilateralStimulusSpecified = false;
            }

            // ToList fixes the set before removing, since measConds would otherwise re-read the
            // list being changed; every match is AC under both AC predicates, so all non-target
            // matches go.
            foreach (var i in measConds.ToList())
            {
                //let the target meas to be unmasked, so don't compare the masked here
                if (i.IsACConduction && i != targetConditon)
                    test.AudMeasurementConditions.Remove(i);
            }


            // Points already on the target are skipped using a case-insensitive invariant compare,
            // so a GUID differing only in letter case counts as the target's.
            foreach (var p in oneSideAudPoints.Where(p => measCondsGuidList.Contains(p.AudMeasConditionGUID) && string.Compare(p.AudMeasConditionGUID, targetConditon.GUID, true, CultureInfo.InvariantCulture) != 0))
            {
                p.AudMeasConditionGUID = targetConditon.GUID;
            }
        }

        /// <summary>
        /// Same pattern as the AC merge: snapshot GUIDs, pick one surviving condition, remove the
        /// others, and move their points; the differences are how the target is chosen and that the
        /// bilateral flag is left as it is.
        /// </summary>
        private static void UpdateBCForOneNoahToneAudiogram(PureToneDataPureToneTest test, EarSide ear, Predicate<AudMeasConditionsRecord> predic)
        {
            var oneSideMeas = test.AudMeasurementConditions.Where(i => i.EarSide == ear);
            //one side meas cond guid list
            var oneSideMeasGuidList = oneSideMeas.Select(c => c.GUID).ToList();
            var oneSideAudPoints = test.AudTonePoint.Where(p => oneSideMeasGuidList.Contains(p.AudMeasConditionGUID));
            //the meas cond of bc or bc forehead to merge
            var measConds = oneSideMeas.Where(c => predic(c));
            //meas cond guid list
            var measCondsGuidList = measConds.Select(c => c.GUID).ToList();
            if ((measConds == null || !measConds.Any()))
            {
                return;
            }

            //This will select one of the remaining test points to the target test point, but it really doesn't matter
            var targetConditon = measConds?.LastOrDefault();

            //Guarantuee that one of the Forehead data will remain and not be merged into mastoid conditon
            if (test.TestType == AudTestType.HL && IsBCForeheadCondition(targetConditon))
            {
                // Conditon with BCMaskingSignalOutput
                if (measConds.Any(c => c.MaskingSignalOutputSpecified))
                {
                    // In the HL forehead group, the first condition with
                    // MaskingSignalOutputSpecified replaces the default last one. Example:
                    // forehead F1 with masking output set, then F2 without; F1 is kept and F2's
                    // points move to F1.
                    targetConditon = measConds?.FirstOrDefault(c => c.MaskingSignalOutputSpecified);
                }
            }

            // Under every BC predicate passed in, each match is BC or forehead BC, so all matches
            // except the target are removed.
            foreach (var i in measConds.ToList())
            {
                // remove the other meas condition but BC or BC forehead
                //let the target condition to be unmasked, so don't compare the masked here
                if (i.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor || i.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
                {
                    if (i != targetConditon)
                        test.AudMeasurementConditions.Remove(i);
                }
            }

            foreach (var p in oneSideAudPoints.Where(p => measCondsGuidList.Contains(p.AudMeasConditionGUID) && string.Compare(p.AudMeasConditionGUID, targetConditon.GUID, true, CultureInfo.InvariantCulture) != 0))
            {
                p.AudMeasConditionGUID = targetConditon.GUID;
            }
        }

        /// <summary>
        /// Merges one sound-field group of this ear. Single and right-ear groups collapse into
        /// their own last condition. A left bilateral group is folded into the right ear's
        /// surviving condition when one exists. hearingCondition is used only to confirm which
        /// matches to delete.
        /// </summary>
        private static void UpdateSFForOneNoahToneAudiogram(PureToneDataPureToneTest test, EarSide ear, Predicate<AudMeasConditionsRecord> predic, HearingConditionDevice hearingCondition)
        {
            var oneSideMeas = test.AudMeasurementConditions.Where(i => i.EarSide == ear);
            //one side meas cond guid list
            var oneSideMeasGuidList = oneSideMeas.Select(c => c.GUID).ToList();
            var oneSideAudPoints = test.AudTonePoint.Where(p => oneSideMeasGuidList.Contains(p.AudMeasConditionGUID));
            //the meas cond of sf to merge
            var measConds = oneSideMeas.Where(c => predic(c));
            //meas cond guid list
            var measCondsGuidList = measConds.Select(c => c.GUID).ToList();
            if ((measConds == null || !measConds.Any()))
            {
                return;
            }

            var targetConditon = measConds?.LastOrDefault();
            AudMeasConditionsRecord rightTargetConditon = null;
            //for bilateral, there is a case that only right ear has same masking level of left ear.
            // so don't handle this case.
            bool isBilateral = measConds.ElementAt(0).DualChannelBilateralStimulusSpecified;
            if (isBilateral && ear == EarSide.Left)
            {
                // Searches the whole live list. Once the right ear of this group has been merged,
                // this finds the one right condition that remains.
                var findRightMergetarget = test.AudMeasurementConditions.LastOrDefault(i => i.EarSide == EarSide.Right && predic(i));
                if (findRightMergetarget != null)
                {
                    rightTargetConditon = findRightMergetarget;
                }
            }

            // Handles the case within the ear as in the AC merge: single groups, right or Both,
            // and left bilateral groups with no right condition to join.
            if (!isBilateral || isBilateral && (ear == EarSide.Right || ear == EarSide.Both) || isBilateral && ear == EarSide.Left && rightTargetConditon == null)
            {
                //for monaural, the data from both ear are same, so merge both
                foreach (var i in measConds.ToList())
                {
                    // remove the other meas condition but SF corresoding to specific condition

                    //don't compare the masked here, let the target meas to be unmasked
                    if (i.StimulusSignalOutput == SignalOutputTypeDevice.FreeField && i.HearingCondition == hearingCondition && i != targetConditon)
                        test.AudMeasurementConditions.Remove(i);
                }

                //this means only one condition remains
                foreach (var p in oneSideAudPoints.Where(p => measCondsGuidList.Contains(p.AudMeasConditionGUID)))
                {
                    // Unlike the AC and BC merges, points already on the target are rewritten as
                    // well, which leaves them unchanged.
                    p.AudMeasConditionGUID = targetConditon.GUID;
                }
            }
            else if (isBilateral && ear == EarSide.Left && rightTargetConditon != null)
            {
                //for bilateral, only the data whose masking level are different with right ear fanally are merged
                foreach (var i in measConds.ToList())
                {
                    // Every left match is removed, the left target included, so the left ear keeps
                    // no condition of this group. Example: right R1, R2 bilateral aided were
                    // merged earlier into R2; left L1 and L2 are removed, and all their points
                    // move to R2.
                    test.AudMeasurementConditions.Remove(i);
                }

                // Every point of the removed left conditions, including those on the left target,
                // is moved to the right target.
                foreach (var p in oneSideAudPoints.Where(p => measCondsGuidList.Contains(p.AudMeasConditionGUID)))
                {
                    p.AudMeasConditionGUID = rightTargetConditon.GUID;
                }
            }
        }

        #endregion
    }
}
