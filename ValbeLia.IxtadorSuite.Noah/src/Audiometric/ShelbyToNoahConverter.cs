/*
 * Converts one audiometric session into a HIMSAAudiometricStandard object. That object holds
 * pure-tone threshold, MCL, UCL and Weber results, SRT, speech discrimination (SDT, WRS, SRS),
 * speech MCL and UCL, measurement notes and PTA frequencies; a separate ACT XML block is built by
 * ExtractACT. CreateHimsaAudiometricStandard reshapes the session once through ShelbyToNoahQueries
 * and passes it to each static converter. Each converter finds its test by type, walks its
 * measurement conditions, gathers the points whose condition GUID matches, and builds target
 * conditions, transducer types and points. Threshold audiograms are then regrouped in a fixed
 * transducer and ear order, and a pair on one output that uses masking is folded into one
 * audiogram. Every section is trimmed to fixed limits held in constants; the class keeps no
 * per-instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EvnoVik;

namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
   /// <summary>
   /// The only instance member is CreateHimsaAudiometricStandard; every other member is static and
   /// takes everything it needs as arguments.
   /// </summary>
   public class ShelbyToNoahConverter : IShelbyToNoahConverter
   {
      #region Constants and Data Members

      /// <summary>
      /// Word-list names are cut to this many characters by TruncateWithMaxLength before being
      /// stored in a speech measurement condition, in SRT, discrimination, MCL and UCL results
      /// alike.
      /// </summary>
      private const int WordListNameMaxLength = 16;
      /// <summary>
      /// Upper bound on speech audiograms per result. SRT stops adding at 12, each discrimination
      /// test type stops at 12 and the SDT/WRS/SRS union is cut to 12 again, and speech MCL and UCL
      /// keep their first 12 entries.
      /// </summary>
      private const int MaxSpeechMeasurementConditions = 12;

      /// <summary>
      /// Outputs treated as bilateral by IsBilateralNoahAudiogram. The masked and unmasked finders
      /// skip any audiogram whose stimulus output is in this list, so these outputs never supply
      /// the halves of a folded audiogram.
      /// </summary>
      private static readonly List<SignalOutput_Type> bilateralSignalOutputs = new List<SignalOutput_Type>
      {
         SignalOutput_Type.AirConductorBinaural,
         SignalOutput_Type.InsertPhoneBinaural,
         SignalOutput_Type.BoneConductorBinaural,
         SignalOutput_Type.FreeFieldBinaural
      };

      /// <summary>
      /// Cap on threshold audiograms after CombineNoahToneAudiogram orders them; the excess is
      /// dropped from the front, so the earliest groups are the ones lost.
      /// </summary>
      private static readonly int intMaxToneAudiogramNumber = 18;
      /// <summary>
      /// Cap on tone points per audiogram. Threshold audiograms are trimmed in
      /// CheckNoahAudiogramPointsNumber and MCL/UCL points before conversion; both keep the last 24
      /// points.
      /// </summary>
      private static readonly int intMaxTonePointsNumber = 24;
      /// <summary>
      /// Cap on MCL and UCL audiograms. When a test has more conditions, they are first sorted by
      /// GetOrderedAudMeasConditionsRecords and the first six are kept.
      /// </summary>
      private static readonly int intToneMaxMCLUCLAudiogramNumber = 6;
      /// <summary>
      /// Cap on Weber points per measurement condition, applied after the points are sorted by
      /// frequency.
      /// </summary>
      private static readonly int intWeberMaxPointsNumber = 8;

      private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

      #endregion Constants and Data Members

      #region Public Methods

      /// <summary>
      /// Assembles the standard from the reshaped session: the four tone sections first, then the
      /// speech sections, then notes and PTA frequencies.
      /// </summary>
      public HIMSAAudiometricStandard CreateHimsaAudiometricStandard(AudSession audSession)
      {
         // A null session or one without data yields null rather than an empty standard, so
         // callers must handle a null result.
         if (audSession == null || !audSession.HasData)
         {
            return null;
         }

         // Every converter below reads this reshaped session, not audSession, so changes in the
         // query helpers affect every section of the result.
         var sessionForNoah = ShelbyToNoahQueries.MergePureToneDataForNoah(ShelbyToNoahQueries.CreateAudSessionForNoah(audSession));

         // Weber conversion returns null when there is no Weber test, and the null-conditional
         // ToArray passes that through as a null WeberPoints. The threshold, MCL and UCL
         // converters return empty lists instead, giving empty arrays.
         var result = new HIMSAAudiometricStandard
         {

            ToneThresholdAudiogram = ConvertPureToneHtlTest(sessionForNoah)?.ToArray(),
            MostComfortableLevel = ConvertPureToneMclTest(sessionForNoah)?.ToArray(),
            UncomfortableLevel = ConvertPureToneUclTest(sessionForNoah)?.ToArray(),
            WeberPoints = ConvertPureToneWeberTest(sessionForNoah)?.ToArray()
         };

         // Tone notes are set only when pure-tone data exists; otherwise ToneNotes stays unset.
         if (sessionForNoah.AudData.HasPureToneData)
         {
            // Tone and speech notes come from the same GetNote call on the same session, so they
            // carry identical device and reliability details but are separate objects.
            result.ToneNotes = GetNote(sessionForNoah);
         }

         // The speech converters never return null, so ToArray is called directly; each returns an
         // empty list when the session has no speech data.
         result.SpeechReceptionThresholdAudiogram = ConvertSrt(sessionForNoah).ToArray();
         result.SpeechDiscriminationAudiogram = ConvertSdtWrsSrs(sessionForNoah).ToArray();

         result.SpeechMostComfortableLevel = ConvertMcl(sessionForNoah).ToArray();
         result.SpeechUncomfortableLevel = ConvertUcl(sessionForNoah).ToArray();

         // Speech notes follow the same rule as tone notes, gated on speech data instead.
         if (sessionForNoah.AudData.HasSpeechData)
         {
            result.SpeechNotes = GetNote(sessionForNoah);
         }

         // Always filled, even without pure-tone or speech data; with no AC PTA frequencies
         // configured, both ear arrays are empty.
         result.FrequenciesUsedForToneAverage = GetPTAFrequencies(sessionForNoah);

         return result;
      }
      
      /// <summary>
      /// Builds one threshold audiogram per condition of the first HL test, then hands them to
      /// CombineNoahToneAudiogram for ordering, masked-pair folding and capping. With no HL test
      /// the empty list returns before any combining.
      /// </summary>
      public static List<HIMSAAudiometricStandardToneThresholdAudiogram> ConvertPureToneHtlTest(
         AudSession audSession)
      {
         var result = new List<HIMSAAudiometricStandardToneThresholdAudiogram>();

         // Only the first test of type HL is converted; any further HL tests in the session are
         // ignored.
         var htlTest = audSession.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.HL);
         if (htlTest == null)
         {
            return result;
         }

         // Conditions are visited in source order, and each yields exactly one audiogram at this
         // stage.
         foreach (var shelbyCondition in htlTest.AudMeasurementConditions)
         {
            var test = new HIMSAAudiometricStandardToneThresholdAudiogram
            {
               AudMeasurementConditions = ConvertMeasurementCondition(shelbyCondition)
            };

            // Points belong to a condition through AudMeasConditionGUID, and their order in
            // AudTonePoint is kept.
            var shelbyPointsForCondition =
               htlTest.AudTonePoint.Where(p => p.AudMeasConditionGUID == shelbyCondition.GUID).ToList();

            // Transducer types for the whole condition are read from this first point only.
            var firstPointInShelbyTest = shelbyPointsForCondition?.ElementAt(0);

            // This is the device's transducer list, the same for every condition;
            // GetNoahTransducerType matches entries in it by GUID.
            var transducerList = audSession.DeviceInfo?.Transducers?.Transducer;
            SetTransducerTypeToNoahMeasCondition(firstPointInShelbyTest, transducerList,
               test.AudMeasurementConditions);

            // Array length equals the number of points for this condition; the loop below fills it
            // by position.
            test.TonePoints = new TonePoints_Type[shelbyPointsForCondition.Count()];

            foreach (var p in shelbyPointsForCondition)
            {
               var testPoint = ConvertPureTonePoint(p);
               // The array slot is the point's position in the condition's list, so TonePoints
               // keeps the source order.
               var i = shelbyPointsForCondition.IndexOf(p);
               test.TonePoints[i] = testPoint;
            }

            result.Add(test);
         }

         // The per-condition list is replaced by the combined one. Conditions whose output or
         // aided state fits none of the groups in CombineNoahToneAudiogram are not carried over.
         result = CombineNoahToneAudiogram(result);

         return result;
      }

      /// <summary>
      /// Rebuilds the threshold list group by group in a fixed order and then enforces the
      /// 18-audiogram cap. Each group goes through MergeOrExtractNoahToneAudiogram, except binaural
      /// bone conduction, which uses the forehead variant. Within each transducer the order is
      /// right, left, binaural, followed by unaided, hearing-aid and implant free field. Audiograms
      /// that match no group are dropped.
      /// </summary>
      public static List<HIMSAAudiometricStandardToneThresholdAudiogram> CombineNoahToneAudiogram(
         List<HIMSAAudiometricStandardToneThresholdAudiogram> noahTests)
      {
         var results = new List<HIMSAAudiometricStandardToneThresholdAudiogram>();

         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.AirConductorRight));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.AirConductorLeft));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.AirConductorBinaural));

         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.InsertPhoneRight));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.InsertPhoneLeft));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.InsertPhoneBinaural));

         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.BoneConductorRight));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.BoneConductorLeft));
         // Binaural bone conduction takes a separate path that merges masked and unmasked points
         // inside one audiogram, frequency by frequency, instead of pairing two audiograms.
         results.AddRange(MergeOrExtractNoahToneBCForeheadAudiogram(noahTests));

         // Unaided Free Field
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.FreeFieldRight));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.FreeFieldLeft));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.FreeFieldBinaural));

         // Aided Free Field with Acoustic HA
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.FreeFieldRight,
            AidedSolutions_Type.AcousticHearingAid));
         // Aided groups also need HearingInstrument_1_Condition Aided1 and a DeviceSolutions whose
         // LeftEarDevice equals the given solution type; the right-ear device is not compared.
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.FreeFieldLeft,
            AidedSolutions_Type.AcousticHearingAid));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.FreeFieldBinaural,
            AidedSolutions_Type.AcousticHearingAid));

         // Aided Free Field with CI
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.FreeFieldRight,
            AidedSolutions_Type.CochlearImplant));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.FreeFieldLeft,
            AidedSolutions_Type.CochlearImplant));
         results.AddRange(MergeOrExtractNoahToneAudiogram(noahTests, SignalOutput_Type.FreeFieldBinaural,
            AidedSolutions_Type.CochlearImplant));

         // Example: 20 audiograms give Skip(2), dropping the first two, which come from the
         // earliest groups in the order above (air conduction right, then left).
         if (results.Count > intMaxToneAudiogramNumber)
         {
            results = results.Skip(results.Count - intMaxToneAudiogramNumber).ToList();
         }

         return results;
      }

      /// <summary>
      /// Rewrites each binaural bone-conduction audiogram in place, grouping its points by
      /// frequency. A frequency with exactly two points, one unmasked and one masked, becomes a
      /// single combined point; groups of any other size are kept unchanged. The returned objects
      /// are the input instances, and no point cap is applied on this path.
      /// </summary>
      private static IEnumerable<HIMSAAudiometricStandardToneThresholdAudiogram> MergeOrExtractNoahToneBCForeheadAudiogram(IEnumerable<HIMSAAudiometricStandardToneThresholdAudiogram> noahTests)
      {
         var results = new List<HIMSAAudiometricStandardToneThresholdAudiogram>();

         // Matches only BoneConductorBinaural, which is also excluded from the generic path, so
         // these audiograms reach the result only through here.
         var bcForeheadAudioGram = noahTests.Where(t => t.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.BoneConductorBinaural).ToArray();

         foreach (var audGram in bcForeheadAudioGram)
         {
            var bcForeheadTonePoints = new List<TonePoints_Type>();
            // GroupBy keeps frequencies in order of first appearance, so the rebuilt point array
            // follows the source order.
            var bcForeTonePointsGroupbyFrequency = audGram.TonePoints.GroupBy(p => p.StimulusFrequency);
            foreach (var bcForeTonePointsGroup_i in bcForeTonePointsGroupbyFrequency)
            {
               // Masked and unmasked are told apart by MaskingLevelSpecified alone, while the
               // two-audiogram path compares MaskingFrequency.
               if (bcForeTonePointsGroup_i.Count() == 2)
               {
                  var unMaskedTonePoint = bcForeTonePointsGroup_i.FirstOrDefault(i => !i.MaskingLevelSpecified);
                  var maskedTonePoint = bcForeTonePointsGroup_i.FirstOrDefault(i => i.MaskingLevelSpecified);
                  // When both points are unmasked or both masked, neither is added, so that
                  // frequency disappears from the audiogram.
                  if (unMaskedTonePoint != null && maskedTonePoint != null)
                  {
                     var combinedBcForeTonepoint = CreateNoahCombinedPoint(unMaskedTonePoint, maskedTonePoint);
                     bcForeheadTonePoints.Add(combinedBcForeTonepoint);
                  }
               }
               else
               {
                  // no real masked points
                  bcForeheadTonePoints.AddRange(bcForeTonePointsGroup_i);
               }
            }

            // Assigns into the input audiogram, so the object held in noahTests changes as well as
            // being returned.
            audGram.TonePoints = bcForeheadTonePoints.ToArray();
            results.Add(audGram);
         }
         return results;

      }

      /// <summary>
      /// Selects the audiograms of one stimulus output and, for free field, one aided state. When
      /// exactly two of them use masking, it folds them into one audiogram; otherwise it returns
      /// them unchanged. Every returned audiogram is capped to 24 points.
      /// </summary>
      private static IEnumerable<HIMSAAudiometricStandardToneThresholdAudiogram> MergeOrExtractNoahToneAudiogram(
         IEnumerable<HIMSAAudiometricStandardToneThresholdAudiogram> noahTests, SignalOutput_Type signalOutputType, AidedSolutions_Type aidedSolutionType = AidedSolutions_Type.None)
      {
         List<HIMSAAudiometricStandardToneThresholdAudiogram> result =
            new List<HIMSAAudiometricStandardToneThresholdAudiogram>();
         // Candidate frequencies as invariant-culture strings. Points are matched only when their
         // StimulusFrequency string equals one of these, so a folded audiogram lists points in
         // this range's order and omits frequencies outside it.
         var toneFrequencies =
            new EvnoVik.Helper.Frequencies().FullRange.Select(i => i.ToString(System.Globalization.CultureInfo.InvariantCulture));

         // An exact output match, so right, left and binaural audiograms of one transducer are
         // never mixed.
         var noahAudioGrams = noahTests.Where(t => t.AudMeasurementConditions.StimulusSignalOutput == signalOutputType).ToArray() ;

         // Free-field outputs are further split by hearing-instrument state; no other output is
         // filtered by aided state.
         if (signalOutputType == SignalOutput_Type.FreeFieldLeft || signalOutputType == SignalOutput_Type.FreeFieldRight
                || signalOutputType == SignalOutput_Type.FreeFieldBinaural)
         {
            if (aidedSolutionType == AidedSolutions_Type.None)
            {
               // It is for unaided free field signal type
               noahAudioGrams =
                  noahAudioGrams.Where(a => a.AudMeasurementConditions.HearingInstrument_1_Condition ==
                                            HearingInstrumentCondition_Type.UnAided)
                     .ToArray();
            }
            else
            {
               // It is for aided free field signal type
               noahAudioGrams = noahAudioGrams.Where(a => 
                  a.AudMeasurementConditions.HearingInstrument_1_Condition == HearingInstrumentCondition_Type.Aided1 &&
                  a.AudMeasurementConditions.DeviceSolutions != null &&
                  a.AudMeasurementConditions.DeviceSolutions.LeftEarDevice == aidedSolutionType)
                  .ToArray();
            }
         }

         // Empty when no audiogram matches, which is what happens for every output not measured in
         // the session.
         if (!noahAudioGrams.Any())
         {
            return result;
         }

         // Folding needs exactly two audiograms; with one, with three or more, or when
         // IsMaskingUsed is false, all are passed through as they are.
         if (noahAudioGrams.Count() == 2 && SuiteToNoahPureTone.IsMaskingUsed(noahAudioGrams))
         {
            var tonePoints = new List<TonePoints_Type>();

            // The folded audiogram takes the conditions of the first masked, non-bilateral source,
            // and this is null when none qualifies. TonePoints is replaced after the loop.
            var oneAudiogram = new HIMSAAudiometricStandardToneThresholdAudiogram
            {
               AudMeasurementConditions = FindMaskedAudMeasurementConditions(noahAudioGrams),
               TonePoints = tonePoints.ToArray()
            };
            // Example: at a given frequency, an unmasked point at 40 and a masked point at 55
            // become one point with StimulusLevel 40 and AdditionalStimulusLevel 55. A frequency
            // with only one of them keeps that point as is, and one with neither adds nothing.
            foreach (var freq in toneFrequencies)
            {
               var unmaskedPoint = FindUnmaskedTonePointAtFrequency(noahAudioGrams, freq);
               var maskedPoint = FindMaskedTonePointAtFrequency(noahAudioGrams, freq);

               if (unmaskedPoint != null && maskedPoint != null)
               {
                  var combinedPoint = CreateNoahCombinedPoint(unmaskedPoint, maskedPoint);

                  tonePoints.Add(combinedPoint);
               }
               else if (unmaskedPoint != null)
               {
                  tonePoints.Add(unmaskedPoint);
               }
               else if (maskedPoint != null)
               {
                  tonePoints.Add(maskedPoint);
               }
            }

            oneAudiogram.TonePoints = tonePoints.ToArray();

            result.Add(oneAudiogram);
         }
         else
         {
            // Unfolded audiograms are the same instances as in the input list.
            result.AddRange(noahAudioGrams);
         }

         // Applied to folded and pass-through audiograms alike.
         foreach (var a in result)
         {
            CheckNoahAudiogramPointsNumber(a);
         }

         return result;
      }

      /// <summary>
      /// The result carries the unmasked point's frequency, level, status and masking flag. The
      /// masked point contributes only its level, masking level and status, placed in
      /// AdditionalMaskingPoint; its masking frequency is not copied, and MaskingFrequency is set
      /// to null.
      /// </summary>
      private static TonePoints_Type CreateNoahCombinedPoint(TonePoints_Type unmaskedTonePoint, TonePoints_Type maskedTonePoint)
      {
         var combinedPoint = new TonePoints_Type
         {
            MaskingLevelSpecified = unmaskedTonePoint.MaskingLevelSpecified,
            StimulusFrequency = unmaskedTonePoint.StimulusFrequency,
            StimulusLevel = unmaskedTonePoint.StimulusLevel,
            TonePointStatus = unmaskedTonePoint.TonePointStatus,
            MaskingFrequency = null,
            AdditionalMaskingPoint = new AdditionalMasking_Type
            {
               AdditionalStimulusLevel = maskedTonePoint.StimulusLevel,
               AdditionalMaskingLevel = maskedTonePoint.MaskingLevel,
               AdditionalMaskingPointStatus = maskedTonePoint.TonePointStatus
            }
         };

         return combinedPoint;
      }

      /// <summary>
      /// Keeps only the last 24 tone points by dropping from the front. Example: 30 points give
      /// Skip(6), leaving points 7 to 30.
      /// </summary>
      private static void CheckNoahAudiogramPointsNumber(HIMSAAudiometricStandardToneThresholdAudiogram a)
      {
         if (a?.TonePoints?.Count() <= intMaxTonePointsNumber)
         {
            return;
         }

         a.TonePoints = a?.TonePoints.Skip(a.TonePoints.Count() - intMaxTonePointsNumber).ToArray();
      }

      /// <summary>
      /// True for the four binaural outputs listed in bilateralSignalOutputs.
      /// </summary>
      private static bool IsBilateralNoahAudiogram(HIMSAAudiometricStandardToneThresholdAudiogram a)
      {
         return bilateralSignalOutputs.Contains(a.AudMeasurementConditions.StimulusSignalOutput);
      }

      /// <summary>
      /// Returns the conditions of the first non-bilateral audiogram whose masking signal type is
      /// anything other than NoSignalApplied, or null when none exists.
      /// </summary>
      private static AudioMetricMeasurementConditions_Type FindMaskedAudMeasurementConditions(
         HIMSAAudiometricStandardToneThresholdAudiogram[] audiograms)
      {
         return audiograms.FirstOrDefault(
               a => a.AudMeasurementConditions.MaskingSignalType != AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied 
               && !IsBilateralNoahAudiogram(a))
            ?.AudMeasurementConditions;
      }

      /// <summary>
      /// Looks in the first non-bilateral audiogram without a masking signal and takes its first
      /// point at the frequency that has no masking frequency. Returns null when either the
      /// audiogram or the point is missing.
      /// </summary>
      private static TonePoints_Type FindUnmaskedTonePointAtFrequency(
         HIMSAAudiometricStandardToneThresholdAudiogram[] audiograms, string frequency)
      {
         var audiogram = audiograms.FirstOrDefault(
             a => a.AudMeasurementConditions.MaskingSignalType == AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied 
             && !IsBilateralNoahAudiogram(a));
         if (audiogram == null)
         {
            return null;
         }

         return audiogram.TonePoints.FirstOrDefault(p =>
            p.StimulusFrequency == frequency && p.MaskingFrequency == null);
      }

      /// <summary>
      /// Searches the masked audiogram chosen by the same rule as
      /// FindMaskedAudMeasurementConditions. The point must have been masked at its own stimulus
      /// frequency, so a point masked at a different frequency is not picked.
      /// </summary>
      private static TonePoints_Type FindMaskedTonePointAtFrequency(
         HIMSAAudiometricStandardToneThresholdAudiogram[] audiograms, string frequency)
      {
         var audiogram = audiograms.FirstOrDefault(
            a => a.AudMeasurementConditions.MaskingSignalType != AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied 
            && !IsBilateralNoahAudiogram(a));
         if (audiogram == null)
         {
            return null;
         }

         return audiogram.TonePoints.FirstOrDefault(p =>
            p.StimulusFrequency == frequency && p.MaskingFrequency == frequency);
      }

      /// <summary>
      /// Sets transducers only when the first point exists, is not free field and the device has
      /// transducers; in any other case the condition keeps its existing transducer values. The
      /// masking transducer is reset to NoTransducerType and replaced only if the first point has a
      /// masking level.
      /// </summary>
      private static void SetTransducerTypeToNoahMeasCondition(AudTonePointRecord firstPointInShelbyTest, List<TransducerListTypeTransducer> transducerList,
         AudioMetricMeasurementConditions_Type audMeasurementConditions)
      {
         if (firstPointInShelbyTest != null && !firstPointInShelbyTest.IsFFConduction)
         {
            if (transducerList != null && transducerList.Any())
            {
               var stTransducer = GetNoahTransducerType(transducerList, firstPointInShelbyTest.TransducerGuid);
               audMeasurementConditions.StimulusTransducerType = stTransducer;
               audMeasurementConditions.MaskingTransducerType = Transducer_Type.NoTransducerType;
               if (firstPointInShelbyTest.MaskingLevelSpecified)
               {
                  var mkTransducer = GetNoahTransducerType(transducerList, firstPointInShelbyTest.MaskingTransducerGuid);
                  audMeasurementConditions.MaskingTransducerType = mkTransducer;
               }
            }
         }
      }

      /// <summary>
      /// Finds the device transducer with the matching GUID, parses its Name into
      /// ShelbyTransducerType and maps that to the target transducer type. With no match, the name
      /// passed on is null.
      /// </summary>
      private static Transducer_Type GetNoahTransducerType(List<TransducerListTypeTransducer> transducerList,
         string transducerGuid)
      {
         return ShelbyNoahConverterUtilities.ToNoahTransducer_Type(
            ShelbyNoahConverterUtilities.ToEnum<ShelbyTransducerType>(
               transducerList.FirstOrDefault(i => i.GUID == transducerGuid)?.Name));
      }

      /// <summary>
      /// Copies the frequency as a database string, the level cast to decimal, and the mapped
      /// status. Masking fields are filled only for a point with a masking level and when
      /// isTENPoint is false; every call here uses the default, so masking is copied whenever
      /// present.
      /// </summary>
      private static TonePoints_Type ConvertPureTonePoint(AudTonePointRecord p, bool isTENPoint = false)
      {
         var test = new TonePoints_Type
         {
            StimulusFrequency = ShelbyNoahConverterUtilities.ToStringForDatabase(p.StimulusFrequency),
            StimulusLevel = (decimal)p.StimulusLevel,
            TonePointStatus = ShelbyNoahConverterUtilities.ToNoahPointStatusType(p.TonePointStatus)
         };

         if (p.MaskingLevelSpecified)
         {
            if (isTENPoint == false)
            {
               test.MaskingFrequency = ShelbyNoahConverterUtilities.ToStringForDatabase(p.MaskingFrequency);
               test.MaskingLevel = (decimal)p.MaskingLevel;
               test.MaskingLevelSpecified = true;
            }
         }

         return test;
      }

      /// <summary>
      /// Maps one source measurement condition to the target form. Masking signal type and masking
      /// output fall back to no signal when MaskingSignalTypeSpecified is false; otherwise masking
      /// is placed on the ear opposite the stimulus. Both dB weightings are HL.
      /// </summary>
      private static AudioMetricMeasurementConditions_Type ConvertMeasurementCondition(AudMeasConditionsRecord c)
      {
         // Warble presentation changes the mapped signal type, so the presentation flag is passed
         // along with the signal type itself.
         var stimulusSignalType = ShelbyNoahConverterUtilities.ToAudioMetricMeasurementConditionsTypeStimulusSignalType(c.StimulusSignalType, c.StimulusSignalPresentationType.IsWarbleTone());

         // This one flag controls both the masking signal type and the masking output below.
         var sMkingNotSpecified = !c.MaskingSignalTypeSpecified;

         var maskingSignalType = sMkingNotSpecified
            ? AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied
            : ShelbyNoahConverterUtilities.ToAudioMetricMeasurementConditionsTypeStimulusSignalType(c.MaskingSignalType, c.MaskingSignalPresentationType.IsWarbleTone());

         var conditions = new AudioMetricMeasurementConditions_Type
         {
            StimulusSignalType = stimulusSignalType,
            MaskingSignalType = maskingSignalType,
            StimulusSignalOutput = ShelbyNoahConverterUtilities.ToNoahSignalOutputType(c.StimulusSignalOutput, c.EarSide,
               c.DualChannelBilateralStimulus),
            MaskingSignalOutput = sMkingNotSpecified
               ? SignalOutput_Type.NoSignalOutput
               : ShelbyNoahConverterUtilities.ToNoahSignalOutputType(c.MaskingSignalOutput,
                  c.EarSide.OppositeSideEar(), c.DualChannelBilateralStimulus),
            StimulusdBWeighting = dBweighting_Type.HL,
            MaskingdBWeighting = dBweighting_Type.HL,
            StimulusPresentationType = ShelbyNoahConverterUtilities.ToAudioMetricMeasurementConditions_TypeStimulusPresentationType(c.StimulusSignalPresentationType),
            MaskingPresentationType = ShelbyNoahConverterUtilities.ToAudioMetricMeasurementConditions_TypeStimulusPresentationType(c.StimulusSignalPresentationType),
            HearingInstrument_1_Condition = ShelbyNoahConverterUtilities.ToNoaHearingInstrument1Condition(c.HearingCondition),
            DeviceSolutions = ShelbyNoahConverterUtilities.ToDeviceSolutionsType(c.HearingCondition)
         };

         // Bone conduction overrides the opposite-ear masking output set above. The test here is
         // MaskingSignalOutputSpecified rather than the signal-type flag used above.
         if (c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor && c.MaskingSignalOutputSpecified)
         {
            // For bone conduction using mastoid as location,
            // the masking ear should be on the same side of the, stimulus ear
            conditions.MaskingSignalOutput = c.EarSide == EarSide.Right? SignalOutput_Type.BoneConductorRight : SignalOutput_Type.BoneConductorLeft;
         }

         return conditions;
      }

      /// <summary>
      /// Re-order audiometric threshold sequence which to be converted to noah order )
      /// </summary>
      /// <param name="orgAudMeasConditionsRecords">The original Shelby audiometric threshold sequence</param>
      /// <returns>A new Shelby audiometric threshold sequence </returns>
      public static List<AudMeasConditionsRecord> GetOrderedAudMeasConditionsRecords(
         List<AudMeasConditionsRecord> orgAudMeasConditionsRecords)
      {
         // Builds the order by appending one filtered group after another. Air conduction comes
         // first, then insert foreground unaided, Aided1 and Aided2, then insert headphone, then
         // bone conductor; each group runs left, right, bilateral. A record that fits no group is
         // dropped, and left comes before right here, while CombineNoahToneAudiogram puts right
         // first.
         var results = new List<AudMeasConditionsRecord>();

         // A condition counts as bilateral when DualChannelBilateralStimulusSpecified is set,
         // whatever its EarSide; such conditions are kept out of the left and right groups.
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.IsACConduction && c.EarSide == EarSide.Left && !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.IsACConduction && c.EarSide == EarSide.Right && !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.IsACConduction && c.DualChannelBilateralStimulusSpecified));

         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertForeground &&
            c.HearingCondition == HearingConditionDevice.Unaided && c.EarSide == EarSide.Left &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertForeground &&
            c.HearingCondition == HearingConditionDevice.Unaided && c.EarSide == EarSide.Right &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertForeground &&
            c.HearingCondition == HearingConditionDevice.Unaided && c.DualChannelBilateralStimulusSpecified));

         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertForeground &&
            c.HearingCondition == HearingConditionDevice.Aided1 && c.EarSide == EarSide.Left &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertForeground &&
            c.HearingCondition == HearingConditionDevice.Aided1 && c.EarSide == EarSide.Right &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertForeground &&
            c.HearingCondition == HearingConditionDevice.Aided1 && c.DualChannelBilateralStimulusSpecified));

         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertForeground &&
            c.HearingCondition == HearingConditionDevice.Aided2 && c.EarSide == EarSide.Left &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertForeground &&
            c.HearingCondition == HearingConditionDevice.Aided2 && c.EarSide == EarSide.Right &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertForeground &&
            c.HearingCondition == HearingConditionDevice.Aided2 && c.DualChannelBilateralStimulusSpecified));

         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertHeadphone && c.EarSide == EarSide.Left &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertHeadphone && c.EarSide == EarSide.Right &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.InsertHeadphone &&
            c.DualChannelBilateralStimulusSpecified));

         // Bone-conductor groups come last, so when MCL or UCL tests are cut to six conditions
         // these are the first to be dropped.
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor && c.EarSide == EarSide.Left &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor && c.EarSide == EarSide.Right &&
            !c.DualChannelBilateralStimulusSpecified));
         results.AddRange(orgAudMeasConditionsRecords.Where(c =>
            c.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor &&
            c.DualChannelBilateralStimulusSpecified));


         return results;
      }

      /// <summary>
      /// Converts the first QUAL test into MCL audiograms, one per measurement condition, with at
      /// most six conditions and 24 points each. Unlike the threshold path, there is no regrouping
      /// or masked-pair folding.
      /// </summary>
      public static List<HIMSAAudiometricStandardMostComfortableLevel> ConvertPureToneMclTest(
         AudSession audSession)
      {
         List<HIMSAAudiometricStandardMostComfortableLevel> result = new List<HIMSAAudiometricStandardMostComfortableLevel>();

         var qualitativeTest =
            audSession.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.QUAL);
         if (qualitativeTest == null)
         {
            return result;
         }

         IEnumerable<AudMeasConditionsRecord> measConditionForTestsLimitedToSix= qualitativeTest.AudMeasurementConditions;

         // Reordering happens only when trimming is needed; with six or fewer conditions the
         // source order is kept. Example: eight conditions are sorted and the first six are taken.
         if (measConditionForTestsLimitedToSix.Count() > intToneMaxMCLUCLAudiogramNumber)
         {
            measConditionForTestsLimitedToSix = GetOrderedAudMeasConditionsRecords(measConditionForTestsLimitedToSix.ToList()).Take(intToneMaxMCLUCLAudiogramNumber);
         }

         foreach (var shelbyCondition in measConditionForTestsLimitedToSix)
         {
            var test = new HIMSAAudiometricStandardMostComfortableLevel
            {
               AudMeasurementConditions = ConvertMeasurementCondition(shelbyCondition)
            };

            var shelbyPointsForCondition =
               qualitativeTest.AudTonePoint.Where(p => p.AudMeasConditionGUID == shelbyCondition.GUID).ToList();

            // As in the threshold path, only the first point decides the transducer types.
            var firstPointInShelbyTest = shelbyPointsForCondition?.ElementAt(0);

            var transducerList = audSession.DeviceInfo?.Transducers?.Transducer;
            SetTransducerTypeToNoahMeasCondition(firstPointInShelbyTest, transducerList,
               test.AudMeasurementConditions);

            test.TonePoints = new TonePoints_Type[shelbyPointsForCondition.Count()];

            // Example: 30 points give Skip(6), so the last 24 are converted and placed from index
            // 0.
            if (shelbyPointsForCondition.Count > intMaxTonePointsNumber)
            {
               shelbyPointsForCondition = shelbyPointsForCondition.Skip(
                  shelbyPointsForCondition.Count - intMaxTonePointsNumber).ToList();
            }

            foreach (var p in shelbyPointsForCondition)
            {
               var testPoint = ConvertPureTonePoint(p);
               // IndexOf is taken in the trimmed list, so indices start again from 0.
               var i = shelbyPointsForCondition.IndexOf(p);
               test.TonePoints[i] = testPoint;
            }

            result.Add(test);
         }

         return result;
      }
      /// <summary>
      /// Applies the same steps as ConvertPureToneMclTest to the first DISC test, producing UCL
      /// audiograms.
      /// </summary>
      public static List<HIMSAAudiometricStandardUncomfortableLevel> ConvertPureToneUclTest(AudSession audSession)
      {

         List<HIMSAAudiometricStandardUncomfortableLevel> result = new List<HIMSAAudiometricStandardUncomfortableLevel>();

         var discomfortTest =
            audSession.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.DISC);
         if (discomfortTest == null)
         {
            return result;
         }

         IEnumerable<AudMeasConditionsRecord> measConditionForTestsLimitedToSix = discomfortTest.AudMeasurementConditions;

         // The same six-condition rule and ordering as MCL.
         if (measConditionForTestsLimitedToSix.Count() > intToneMaxMCLUCLAudiogramNumber)
         {
            measConditionForTestsLimitedToSix = GetOrderedAudMeasConditionsRecords(measConditionForTestsLimitedToSix.ToList()).Take(intToneMaxMCLUCLAudiogramNumber);
         }

         foreach (var shelbyCondition in measConditionForTestsLimitedToSix)
         {
            var test = new HIMSAAudiometricStandardUncomfortableLevel
            {
               AudMeasurementConditions = ConvertMeasurementCondition(shelbyCondition)
            };

            var shelbyPointsForCondition =
               discomfortTest.AudTonePoint.Where(p => p.AudMeasConditionGUID == shelbyCondition.GUID).ToList();

            var firstPointInShelbyTest = shelbyPointsForCondition?.ElementAt(0);

            var transducerList = audSession.DeviceInfo?.Transducers?.Transducer;
            SetTransducerTypeToNoahMeasCondition(firstPointInShelbyTest, transducerList,
               test.AudMeasurementConditions);

            test.TonePoints = new TonePoints_Type[shelbyPointsForCondition.Count()];

            // The same 24-point trim as MCL, keeping the last points.
            if (shelbyPointsForCondition.Count > intMaxTonePointsNumber)
            {
               shelbyPointsForCondition = shelbyPointsForCondition.Skip(
                  shelbyPointsForCondition.Count - intMaxTonePointsNumber).ToList();
            }

            foreach (var p in shelbyPointsForCondition)
            {
               var testPoint = ConvertPureTonePoint(p);
               var i = shelbyPointsForCondition.IndexOf(p);
               test.TonePoints[i] = testPoint;
            }

            result.Add(test);
         }

         return result;

      }

      /// <summary>
      /// Flattens the first Weber test into a single list of points; the measurement condition of
      /// each point is not carried into the result. Returns null, not an empty list, when there is
      /// no Weber test.
      /// </summary>
      public static List<HIMSAAudiometricStandardWeberPoint> ConvertPureToneWeberTest(AudSession audSession)
      {
         var weberTest =
            audSession.AudData?.PureToneData?.PureToneTest?.FirstOrDefault(t => t.TestType == AudTestType.Weber);
         if (weberTest == null)
         {
            return null;
         }

         var results = new List<HIMSAAudiometricStandardWeberPoint>();

         foreach (var shelbyCondition in weberTest.AudMeasurementConditions)
         {
            // Sorting by frequency before the cap decides which points survive. Example: ten
            // points keep the first eight after sorting.
            var shelbyPointsForCondition =
               weberTest.AudTonePoint.Where(p => p.AudMeasConditionGUID == shelbyCondition.GUID)
                  .OrderBy(i => i.StimulusFrequency)
                  .ToList();

            // The cap is per condition, so with several conditions the combined list can hold more
            // than eight points.
            if (shelbyPointsForCondition.Count > intWeberMaxPointsNumber)
            {
               shelbyPointsForCondition = shelbyPointsForCondition.Take(intWeberMaxPointsNumber).ToList();
            }

            foreach (var p in shelbyPointsForCondition)
            {
               var point = new HIMSAAudiometricStandardWeberPoint
               {
                  StimulusFrequency = ShelbyNoahConverterUtilities.ToStringForDatabase(p.StimulusFrequency),
                  StimulusLevel = (decimal) p.StimulusLevel,
                  PointStatus = ShelbyNoahConverterUtilities.ToNoahWeberPointStatusType(p.TonePointStatus)
               };
               results.Add(point);
            }
         }

         return results;
      }


      /// <summary>
      /// Takes reliability from the session data and the audiometer name, serial number and last
      /// calibration date from DeviceInfo. The calibration date is always marked as specified.
      /// </summary>
      public static MeasurementNotes_Type GetNote(AudSession audSession)
      {
         var deviceInfo = audSession.DeviceInfo;
         var measurementNotes_Type = new MeasurementNotes_Type
         {
            TestReliability = audSession?.AudData?.Reliability,
            AudiometerMakeModel = deviceInfo.DeviceName,
            AudiometerSerialNumber = deviceInfo.Serial,
            AudiometerLastCalibrationSpecified = true,
            AudiometerLastCalibration = deviceInfo.LastCalDate
         };

         return measurementNotes_Type;
      }

      /// <summary>
      /// Maps each AC pure-tone-average frequency from the settings and uses the same set for both
      /// ears. Two separate arrays are created from the one list.
      /// </summary>
      public static FrequenciesUsedForToneAverage_Type GetPTAFrequencies(AudSession audSession)
      {
         var settings = audSession.AudSettings;
         var testFrequencies = new List<FrequenciesUsedForToneAverage_TypeLeftEar1>();

         // A null and an empty frequency setting both leave the list empty.
         if (settings.PTAFrequenciesAC != null)
         {
            if (settings.PTAFrequenciesAC.Any())
            {
               foreach (var t in settings.PTAFrequenciesAC)
               {
                  testFrequencies.Add(ShelbyNoahConverterUtilities.ToNoahFrequenciesUsedForToneAverageTypeLeftEar1(t));
               }
            }
         }

         var measurementNotes_Type = new FrequenciesUsedForToneAverage_Type
         {
            LeftEar1 = testFrequencies.ToArray(),
            RightEar1 = testFrequencies.ToArray()
         };

         return measurementNotes_Type;
      }
      
      /// <summary>
      /// Builds SRT audiograms, one per word list within each measurement condition of every SRT
      /// test, and stops adding once 12 exist. Free-field status and transducer types come from the
      /// test's first result point and apply to every audiogram of that test.
      /// </summary>
      public static List<HIMSAAudiometricStandardSpeechReceptionThresholdAudiogram> ConvertSrt(
         AudSession audSession)
      {
         var returnResults = new List<HIMSAAudiometricStandardSpeechReceptionThresholdAudiogram>();

         if (audSession?.AudData?.SpeechData == null)
         {
            return returnResults;
         }

         //This code can be useful if in the future we wanted to support multiple audiograms in Noah
         IEnumerable<SpeechDataSpeechTest> spchTestToConvert = audSession?.AudData?.SpeechData?.SpeechTest?.Where(
            shelbySpeechTest => object.Equals(shelbySpeechTest.TestType, SpeechTestType.SRT)).ToList();

         // This is null only when SpeechTest itself is null.
         var speechDataSpeechTests = spchTestToConvert?.ToList();
         if (speechDataSpeechTests == null)
         {
            return returnResults;
         }

         if (!speechDataSpeechTests.Any())
         {
            return returnResults;
         }

         var transducerList = audSession.DeviceInfo?.Transducers?.Transducer;

         foreach (var speechTest in speechDataSpeechTests)
         {
            // First result point of the test; its condition decides whether the whole test is
            // treated as free field.
            var firstResultPointInSpeechTest = speechTest?.SpeechResultPoint?.ElementAt(0);

            // A test without measurement conditions adds nothing.
            if (speechTest?.SpeechMeasurementConditions != null && speechTest?.SpeechMeasurementConditions.Count > 0)
            {
               var isFreeFieldSignalOutput =
                  SpeechPointAssociatedMeasurementCondition(firstResultPointInSpeechTest, speechTest).IsStimulusSignalOutputFreeField();

               List<string> wordLists = new List<string>();

               foreach (var shelbyCondition in speechTest.SpeechMeasurementConditions)
               {
                  if (wordLists.Count > 0)
                     wordLists.Clear();

                  // Word lists are collected from the result points tied to this condition's GUID,
                  // and each becomes its own audiogram.
                  wordLists = ShelbyNoahConverterUtilities.GetWordListFromSpeechPoint(speechTest.SpeechResultPoint, shelbyCondition.GUID);

                  foreach (string wordListName in wordLists)
                  {
                     var specAudiogram = new HIMSAAudiometricStandardSpeechReceptionThresholdAudiogram();

                     // Converted again for every word list; the name, transducer and masking
                     // changes below are applied to this result.
                     var audConFig = ShelbyNoahConverterUtilities.ConvertSpeechMeasurementCondition(shelbyCondition, SpeechTestType.SRT);

                     // A null word-list name leaves WordListName as the conversion set it.
                     if (wordListName != null)
                     {
                        audConFig.WordListName = ShelbyNoahConverterUtilities.TruncateWithMaxLength(wordListName, ShelbyToNoahConverter.WordListNameMaxLength);
                     }

                     // apply audConFig back into SpecAudiogram Object
                     specAudiogram.AudMeasurementConditions = audConFig;

                     SetSpeechTransducerTypeToNoahMeasCondition(firstResultPointInSpeechTest, transducerList,
                        specAudiogram.AudMeasurementConditions, isFreeFieldSignalOutput);

                     // Points are taken from this test and condition, narrowed to this word list.
                     specAudiogram.SpeechReceptionPoints = ShelbyNoahConverterUtilities.ExtractShelbySpeechPointsGroupByWordListName(speechTest, shelbyCondition.GUID, wordListName).ToArray();
                     
                     // One masked point is enough to keep the masking settings for the whole
                     // audiogram.
                     if (!specAudiogram.SpeechReceptionPoints.Any(x => x.MaskingLevelSpecified))
                     {
                        // if there is no Masking Level, NoaH would omit masking signal type and signal out put values
                        specAudiogram.AudMeasurementConditions.MaskingSignalType =
                           AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
                        specAudiogram.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
                     }

                     // Past 12 audiograms the loops keep running but their results are discarded,
                     // while the discrimination builder breaks out of its word-list loop.
                     if (returnResults.Count < MaxSpeechMeasurementConditions)
                     {
                        returnResults.Add(specAudiogram);
                     }                    
                  }
               }
            }
         }

         return returnResults;
      }

      /// <summary>
      /// Speech version of SetTransducerTypeToNoahMeasCondition. The free-field flag is passed in,
      /// taken from the first point's measurement condition, instead of being read from the point.
      /// </summary>
      private static void SetSpeechTransducerTypeToNoahMeasCondition(SpeechPointsRecord firstPointInShelbyTest, List<TransducerListTypeTransducer> transducerList,
         AudioMetricMeasurementConditions_Type audMeasurementConditions, bool isFFConduction)
      {
         if (firstPointInShelbyTest != null && !isFFConduction)
         {
            if (transducerList != null && transducerList.Any())
            {
               var stTransducer = GetNoahTransducerType(transducerList, firstPointInShelbyTest.TransducerGuid);
               audMeasurementConditions.StimulusTransducerType = stTransducer;
               audMeasurementConditions.MaskingTransducerType = Transducer_Type.NoTransducerType;
               if (firstPointInShelbyTest.MaskingLevelSpecified)
               {
                  var mkTransducer = GetNoahTransducerType(transducerList, firstPointInShelbyTest.MaskingTransducerGuid);
                  audMeasurementConditions.MaskingTransducerType = mkTransducer;
               }
            }
         }
      }

      /// <summary>
      /// Collects SDT, WRS and SRS audiograms through
      /// CreateNoahStandardSpeechDiscriminationAudiogram, each already capped at 12. It appends
      /// them in that order and keeps the first 12 of the union. Returns an empty list when there
      /// is no speech data or none of the three test types is present.
      /// </summary>
      public static List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram> ConvertSdtWrsSrs(
         AudSession audSession)
      {
         List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram> returnResults =
            new List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram>();
         
         // speech data root node verification
         if (audSession?.AudData?.SpeechData == null)
         {
            return returnResults;
         }

         // Get Shelby's SpeechData Node
         SpeechData shelbySpeechData = audSession.AudData.SpeechData;

         #region Single Diagram SDT

         //This code can be useful if in the future we wanted to support multiple audiograms in Noah
         List<SpeechDataSpeechTest> spchTestToConvertSDT = shelbySpeechData?.SpeechTest
            ?.Where(shelbySpeechTest => object.Equals(shelbySpeechTest.TestType, SpeechTestType.SDT)).ToList();

         // create and add corresponding Noah standard speech detection threshold (SDT) audiogram
         List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram> wrsAudiograms =
            CreateNoahStandardSpeechDiscriminationAudiogram(spchTestToConvertSDT, SpeechTestType.SDT,
               audSession);

         #endregion Single Diagram SDT

         #region Single Diagram WRS

         //This code can be useful if in the future we wanted to support multiple audiograms in Noah
         List<SpeechDataSpeechTest> spchTestToConvertWRS = shelbySpeechData?.SpeechTest
            ?.Where(shelbySpeechTest => object.Equals(shelbySpeechTest.TestType, SpeechTestType.WRS)).ToList();

         // create and add corresponding Noah standard word recognition score (WRS) audiogram
         List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram> wrsAudiograms2 =
            CreateNoahStandardSpeechDiscriminationAudiogram(spchTestToConvertWRS, SpeechTestType.WRS,
               audSession);

         #endregion Single Diagram WRS

         #region Single Diagram SRS

         //This code can be useful if in the future we wanted to support multiple audiograms in Noah
         List<SpeechDataSpeechTest> spchTestToConvertSRS = shelbySpeechData?.SpeechTest
            ?.Where(shelbySpeechTest => object.Equals(shelbySpeechTest.TestType, SpeechTestType.SRS)).ToList();

         // create and add corresponding Noah standard sentence recognition score (SRS) audiogram
         List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram> wrsAudiograms3 =
            CreateNoahStandardSpeechDiscriminationAudiogram(spchTestToConvertSRS, SpeechTestType.SRS,
               audSession);

         #endregion Single Diagram SRS

         // Concatenation order sets priority under the cap: SDT first, then WRS, then SRS.
         List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram> wrsAudiograms4 =
            new List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram>();

         // add the word recognition score audiograms is available to the return results
         if (wrsAudiograms != null && wrsAudiograms.Count > 0)
         {
            wrsAudiograms4.AddRange(wrsAudiograms);
         }

         if (wrsAudiograms2 != null && wrsAudiograms2.Count > 0)
         {
            wrsAudiograms4.AddRange(wrsAudiograms2);
         }

         if (wrsAudiograms3 != null && wrsAudiograms3.Count > 0)
         {
            wrsAudiograms4.AddRange(wrsAudiograms3);
         }

         if (wrsAudiograms4.Count == 0)
         {
            return new List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram>();
         }

         // Example: 8 SDT, 6 WRS and 3 SRS give 17. RemoveRange(12, 5) keeps the 8 SDT and the
         // first 4 WRS audiograms, dropping the tail rather than the head as the tone cap does.
         if (wrsAudiograms4.Count > MaxSpeechMeasurementConditions)
         {
            int itemsToRemove = wrsAudiograms4.Count - MaxSpeechMeasurementConditions;
            wrsAudiograms4.RemoveRange(MaxSpeechMeasurementConditions, itemsToRemove);
         }

         return wrsAudiograms4;
      }

      /// <summary>
      /// Shared builder for the three discrimination test types, converting with the given
      /// speechTestType. It makes one audiogram per word list within each measurement condition of
      /// each test. Once 12 audiograms exist, each word-list loop breaks before adding, so nothing
      /// more is added. Masking settings are cleared afterwards on audiograms with no masked point.
      /// </summary>
      private static List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram> CreateNoahStandardSpeechDiscriminationAudiogram(
         List<SpeechDataSpeechTest> speechDataTestList, SpeechTestType speechTestType, AudSession audSession)
      {
         List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram> returnResults =
            new List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram>();

         if (speechDataTestList == null)
         {
            return returnResults;
         }

         if (!speechDataTestList.Any())
         {
            return returnResults;
         }

         var transducerList = audSession.DeviceInfo?.Transducers?.Transducer;

         foreach (SpeechDataSpeechTest speechTest in speechDataTestList)
         {
            if (speechTest.SpeechMeasurementConditions != null && speechTest.SpeechMeasurementConditions.Count > 0)
            {
               // As in ConvertSrt, the first result point fixes free-field status and transducers
               // for every audiogram of this test.
               var firstResultPointInSpeechTest = speechTest?.SpeechResultPoint?.ElementAt(0);
               var isFreeFieldSignalOutput =
                  SpeechPointAssociatedMeasurementCondition(firstResultPointInSpeechTest, speechTest).IsStimulusSignalOutputFreeField();

               List<string> wordLists = new List<string>();

               foreach (var shelbyCondition in speechTest.SpeechMeasurementConditions)
               {
                  if (wordLists.Count > 0)
                     wordLists.Clear();

                  wordLists = ShelbyNoahConverterUtilities.GetWordListFromSpeechPoint(speechTest.SpeechResultPoint, shelbyCondition.GUID);

                  foreach (string wordList in wordLists)
                  {
                     var audConfig = ShelbyNoahConverterUtilities.ConvertSpeechMeasurementCondition(shelbyCondition, speechTestType);
                     HIMSAAudiometricStandardSpeechDiscriminationAudiogram wrsAudiogram =
                  new HIMSAAudiometricStandardSpeechDiscriminationAudiogram();

                     if (wordList != null)
                     {
                        audConfig.WordListName = ShelbyNoahConverterUtilities.TruncateWithMaxLength(wordList,
                           ShelbyToNoahConverter.WordListNameMaxLength);
                     }

                     // apply audConfig back into HIMSAAudiometricStandardSpeechDiscriminationAudiogram Object
                     wrsAudiogram.AudMeasurementConditions = audConfig;

                     SetSpeechTransducerTypeToNoahMeasCondition(firstResultPointInSpeechTest, transducerList,
                        wrsAudiogram.AudMeasurementConditions, isFreeFieldSignalOutput);

                     // update here the wrs points
                     wrsAudiogram.SpeechDiscriminationPoints =
                        ShelbyNoahConverterUtilities.ExtractShelbySpeechPointsGroupByWordListName(speechTest, shelbyCondition.GUID,
                            wordList)
                           .ToArray();

                     // The check runs after the audiogram is built, so a 13th one is built and
                     // then discarded.
                     if (returnResults.Count >= MaxSpeechMeasurementConditions)
                     {
                        break;
                     }

                     returnResults.Add(wrsAudiogram);
                  }
               }
            }
         }

         // Runs only on kept audiograms; an audiogram with any masked point keeps its masking
         // settings.
         foreach (var wrsAudiogram in returnResults)
         {
            if (!wrsAudiogram.SpeechDiscriminationPoints.Any(x => x.MaskingLevelSpecified))
            {
               // If there is no Masking Level, we omit masking signal type and signal output values
               wrsAudiogram.AudMeasurementConditions.MaskingSignalType =
                  AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
               wrsAudiogram.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
            }
         }

         return returnResults;
      }

      /// <summary>
      /// Returns the test's measurement condition whose GUID equals the first point's condition
      /// GUID, or the default value when none matches.
      /// </summary>
      private static SpeechMeasConditionsRecord SpeechPointAssociatedMeasurementCondition(
         SpeechPointsRecord firstPoint, SpeechDataSpeechTest speechTest)
      {
         var speechMeasConditionGuid = firstPoint.SpeechMeasConditionGUID;
         return speechTest.SpeechMeasurementConditions.ToList()
            .Find(x => object.Equals(x.GUID, firstPoint.SpeechMeasConditionGUID));
      }

      /// <summary>
      /// Builds speech MCL entries from MCL tests; each result point of each condition becomes its
      /// own entry holding one point. Entries beyond 12 are dropped with a warning, and masking is
      /// cleared on entries whose point has no masking level.
      /// </summary>
      public static List<HIMSAAudiometricStandardSpeechMostComfortableLevel> ConvertMcl(
         AudSession audSession)
      {
         List<HIMSAAudiometricStandardSpeechMostComfortableLevel> returnResults =
            new List<HIMSAAudiometricStandardSpeechMostComfortableLevel>();

         if (audSession?.AudData?.SpeechData == null)
         {
            return returnResults;
         }

         var spchTestToConvert = audSession.AudData.SpeechData.SpeechTest?.FindAll(t => t.TestType == SpeechTestType.MCL);
         if (spchTestToConvert == null)
         {
            return returnResults;
         }

         if (spchTestToConvert.Count <= 0)
         {
            return returnResults;
         }

         var transducerList = audSession.DeviceInfo?.Transducers?.Transducer;

         foreach (SpeechDataSpeechTest speechTest in spchTestToConvert)
         {
            // Null test entries are skipped here.
            if (speechTest != null)
            {
               var firstResultPointInSpeechTest = speechTest?.SpeechResultPoint?.ElementAt(0);
               var isFreeFieldSignalOutput =
                  SpeechPointAssociatedMeasurementCondition(firstResultPointInSpeechTest, speechTest).IsStimulusSignalOutputFreeField();

               // Split it out for each measurement condition 
               foreach (var speechMeasurementCondition in speechTest.SpeechMeasurementConditions)
               {
                  // create Noah MCL measurement conditions from Shelby 
                  var hearingInstrumentmeasurementConditions =
                     ShelbyNoahConverterUtilities.ConvertSpeechMeasurementCondition(speechMeasurementCondition,
                        SpeechTestType.MCL);

                  // Points are tied to the condition by SpeechMeasConditionGUID; a condition with
                  // no points produces no entry.
                  var speechPoints = speechTest.SpeechResultPoint?.Where(p =>
                        p.SpeechMeasConditionGUID == speechMeasurementCondition.GUID)
                     .ToList();

                  if (speechPoints != null && speechPoints.Count > 0)
                  {
                     foreach (var p in speechPoints)
                     {
                        // The word-list name comes from the point's first track, truncated to 16
                        // characters; a point without tracks leaves the current name.
                        if (p.Track != null && p.Track.Count > 0)
                        {
                           hearingInstrumentmeasurementConditions.WordListName =
                              ShelbyNoahConverterUtilities.TruncateWithMaxLength(p.Track[0].WordlistName,
                                 ShelbyToNoahConverter.WordListNameMaxLength);
                        }

                        // Every entry built for this condition references the same conditions
                        // object, so a change made to it through one entry is seen through all of
                        // them.
                        var specAudiogram = new HIMSAAudiometricStandardSpeechMostComfortableLevel
                        {
                           AudMeasurementConditions = hearingInstrumentmeasurementConditions,
                           SpeechMostComfortablePoint = ShelbyNoahConverterUtilities.ConvertSpeechPoint(p)
                        };

                        SetSpeechTransducerTypeToNoahMeasCondition(firstResultPointInSpeechTest, transducerList,
                           specAudiogram.AudMeasurementConditions, isFreeFieldSignalOutput);

                        returnResults.Add(specAudiogram);
                     }
                  }
               }
            }
         }

         // The cut keeps the first 12 entries in test, condition and point order, and logs a
         // warning naming the MCL type.
         if (returnResults.Count > MaxSpeechMeasurementConditions)
         {
            returnResults.RemoveRange(MaxSpeechMeasurementConditions, returnResults.Count - MaxSpeechMeasurementConditions);
            Logger.Warn("{0} Speech measurements are over Noah maximum limitation in current supported Noah format.", SpeechTestType.MCL.ToString());
         }

         // Done after the cut, so only kept entries are checked, each on the strength of its
         // single point.
         foreach (var mclSpreadSheetRows in returnResults)
         {
            if (!mclSpreadSheetRows.SpeechMostComfortablePoint.MaskingLevelSpecified)
            {
               mclSpreadSheetRows.AudMeasurementConditions.MaskingSignalType =
                  AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
               mclSpreadSheetRows.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
            }
         }

         return returnResults;
      }

      /// <summary>
      /// Same steps as ConvertMcl, for UCL tests, except that null test entries are not skipped.
      /// </summary>
      public static List<HIMSAAudiometricStandardSpeechUncomfortableLevel> ConvertUcl(AudSession audSession)
      {
         List<HIMSAAudiometricStandardSpeechUncomfortableLevel> returnResults =
            new List<HIMSAAudiometricStandardSpeechUncomfortableLevel>();

         if (audSession?.AudData?.SpeechData == null)
         {
            return returnResults;
         }

         var spchTestToConvert = audSession.AudData.SpeechData.SpeechTest?.FindAll(t => t.TestType == SpeechTestType.UCL);
         if (spchTestToConvert == null)
         {
            return returnResults;
         }

         if (spchTestToConvert.Count <= 0)
         {
            return returnResults;
         }

         var transducerList = audSession.DeviceInfo?.Transducers?.Transducer;

         foreach (SpeechDataSpeechTest speechTest in spchTestToConvert)
         {
            // First point of the test, shared by all its entries for transducer and free-field
            // decisions.
            var firstResultPointInSpeechTest = speechTest.SpeechResultPoint?.ElementAt(0);
            var isFreeFieldSignalOutput =
               SpeechPointAssociatedMeasurementCondition(firstResultPointInSpeechTest, speechTest).IsStimulusSignalOutputFreeField();

            // Split it out for each measurement condition 
            foreach (var speechMeasurementCondition in speechTest.SpeechMeasurementConditions)
            {
               // create Noah UCL measurement conditions from Shelby 
               var hearingInstrumentmeasurementConditions =
                  ShelbyNoahConverterUtilities.ConvertSpeechMeasurementCondition(speechMeasurementCondition,
                     SpeechTestType.UCL);

               var speechPoints = speechTest.SpeechResultPoint?.Where(p =>
                     p.SpeechMeasConditionGUID == speechMeasurementCondition.GUID)
                  .ToList();

               if (speechPoints != null && speechPoints.Count > 0)
               {
                  foreach (var p in speechPoints)
                  {
                     if (p.Track != null && p.Track.Count > 0)
                     {
                        hearingInstrumentmeasurementConditions.WordListName =
                           ShelbyNoahConverterUtilities.TruncateWithMaxLength(p.Track[0].WordlistName,
                              ShelbyToNoahConverter.WordListNameMaxLength);
                     }

                     var specAudiogram = new HIMSAAudiometricStandardSpeechUncomfortableLevel
                     {
                        AudMeasurementConditions = hearingInstrumentmeasurementConditions,
                        SpeechUncomfortablePoint = ShelbyNoahConverterUtilities.ConvertSpeechPoint(p)
                     };

                     SetSpeechTransducerTypeToNoahMeasCondition(firstResultPointInSpeechTest, transducerList,
                        specAudiogram.AudMeasurementConditions, isFreeFieldSignalOutput);

                     returnResults.Add(specAudiogram);
                  }
               }
            }
         }

         // The same 12-entry cut and warning as MCL, naming the UCL type.
         if (returnResults.Count > MaxSpeechMeasurementConditions)
         {
            returnResults.RemoveRange(MaxSpeechMeasurementConditions, returnResults.Count - MaxSpeechMeasurementConditions);
            Logger.Warn("{0} Speech measurements are over Noah maximum limitation in current supported Noah format.", SpeechTestType.UCL.ToString());
         }

         // The same masking clearing as MCL, based on each entry's single point.
         foreach (var uclSpreadSheetRows in returnResults)
         {
            if (!uclSpreadSheetRows.SpeechUncomfortablePoint.MaskingLevelSpecified)
            {
               uclSpreadSheetRows.AudMeasurementConditions.MaskingSignalType =
                  AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
               uclSpreadSheetRows.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
            }
         }

         return returnResults;
      }

      /// <summary>
      /// Wraps the ACT threshold in a small XML document attached to a supplementary data block,
      /// with manufacturer, device and software details under a Meta element. Returns null when no
      /// ACT data is given.
      /// </summary>
      public static HIMSAAudiometricStandardSupplementaryData ExtractACT(ACTData shelbyActData, string deviceName,
         string firmwareVersion, string serialNo)
      {
         if (shelbyActData == null)
         {
            return null;
         }

         HIMSAAudiometricStandardSupplementaryData hIMSAAudiometricStandardSupplementaryData =
            new HIMSAAudiometricStandardSupplementaryData();

         HIMSAAudiometricStandardSupplementaryDataInformation hIMSAAudiometricStandardSupplementaryDataInformation =
            new HIMSAAudiometricStandardSupplementaryDataInformation()
            {
               Comments = SupplementalDataInfoComments,
               Version = SupplementalDataInfoVersion
            };

         // The threshold is formatted with the invariant culture, so the decimal separator does
         // not depend on the machine's culture.
         string strACTValue =
            Convert.ToString(shelbyActData.ACTThreshold, System.Globalization.CultureInfo.InvariantCulture);
         string strDeviceName = deviceName;
         // IsNullOrWhiteSpace alone covers both checks; a null or blank device name becomes
         // string.Empty, so the attribute is always given a string.
         if (string.IsNullOrEmpty(strDeviceName) || string.IsNullOrWhiteSpace(strDeviceName))
         {
            strDeviceName = string.Empty;
         }

         string strFirmwareVersion = firmwareVersion;
         if (string.IsNullOrEmpty(strFirmwareVersion) || string.IsNullOrWhiteSpace(strFirmwareVersion))
         {
            strFirmwareVersion = string.Empty;
         }

         string strHardwareSerialNumber = serialNo;
         if (string.IsNullOrEmpty(strHardwareSerialNumber) || string.IsNullOrWhiteSpace(strHardwareSerialNumber))
         {
            strHardwareSerialNumber = string.Empty;
         }

         // Resulting shape: an ACT root with Version and xmlns attributes, a Meta child holding
         // Manufacturer, Device and Software elements, and an NCL element holding the threshold
         // text.
         XmlDocument xmlDoc = new XmlDocument();
         XmlElement parentTag = xmlDoc.CreateElement("ACT");
         xmlDoc.AppendChild(parentTag);

         XmlAttribute attrForVersion = xmlDoc.CreateAttribute(VersionAttribute);
         attrForVersion.Value = SupplementalDataInfoVersion;
         parentTag.Attributes.Append(attrForVersion);

         // The xmlns attribute is appended without a value assigned.
         XmlAttribute attrXmlNameSpace = xmlDoc.CreateAttribute(XMLNameSpace);
         parentTag.Attributes.Append(attrXmlNameSpace);

         XmlElement metaTag = xmlDoc.CreateElement(Meta);
         parentTag.AppendChild(metaTag);

         XmlElement manufacturerTag = xmlDoc.CreateElement(Manufacturer);
         metaTag.AppendChild(manufacturerTag);
         XmlAttribute attrNameManufacturer = xmlDoc.CreateAttribute(Name);
         attrNameManufacturer.Value = ManufacturerName;
         manufacturerTag.Attributes.Append(attrNameManufacturer);

         XmlElement deviceTag = xmlDoc.CreateElement(Device);
         metaTag.AppendChild(deviceTag);
         XmlAttribute attrNameDevice = xmlDoc.CreateAttribute(Name);
         attrNameDevice.Value = strDeviceName;
         deviceTag.Attributes.Append(attrNameDevice);

         XmlAttribute attrFirmwareVersion = xmlDoc.CreateAttribute(FirmwareVersion);
         attrFirmwareVersion.Value = strFirmwareVersion;
         deviceTag.Attributes.Append(attrFirmwareVersion);

         // HardwareVersion is appended with no value assigned, unlike the other device attributes.
         XmlAttribute attrHardwareVersion = xmlDoc.CreateAttribute(HardwareVersion);
         deviceTag.Attributes.Append(attrHardwareVersion);

         XmlAttribute attrHardwareSerialNumber = xmlDoc.CreateAttribute(HardwareSerialNumber);
         attrHardwareSerialNumber.Value = strHardwareSerialNumber;
         deviceTag.Attributes.Append(attrHardwareSerialNumber);

         XmlElement softwareTag = xmlDoc.CreateElement(Software);
         metaTag.AppendChild(softwareTag);
         XmlAttribute attrNameSoftware = xmlDoc.CreateAttribute(Name);
         attrNameSoftware.Value = SoftwareName;
         softwareTag.Attributes.Append(attrNameSoftware);

         XmlAttribute attrVersion = xmlDoc.CreateAttribute(Version);
         attrVersion.Value = CurrentSoftwareVersion;
         softwareTag.Attributes.Append(attrVersion);

         XmlElement nclTag = xmlDoc.CreateElement(NCL);
         nclTag.InnerText = strACTValue;
         parentTag.AppendChild(nclTag);

         // The root element is the only entry in the Any array.
         XmlElement xe1 = xmlDoc.DocumentElement;
         XmlElement[] results = new List<XmlElement>() { xe1 }.ToArray();
         hIMSAAudiometricStandardSupplementaryData.Any = results;

         hIMSAAudiometricStandardSupplementaryData.Information = hIMSAAudiometricStandardSupplementaryDataInformation;

         return hIMSAAudiometricStandardSupplementaryData;
      }

      #endregion Public Methods

      #region Constants and Data Members

      /// <summary>
      /// Fixed names and values that ExtractACT writes into the supplementary information and the
      /// ACT XML.
      /// </summary>
      private const string ManufacturerName = "ValbeLia";
      private const string SoftwareName = "IXTADOR Suite";
      private const string CurrentSoftwareVersion = "2.10";
      private const string SupplementalDataInfoComments = "SupplementaryData with ACT";
      /// <summary>
      /// Used both as the supplementary information Version and as the ACT root's Version
      /// attribute.
      /// </summary>
      private const string SupplementalDataInfoVersion = "1";
      private const string VersionAttribute = "Version";
      private const string Meta = "Meta";
      private const string Manufacturer = "Manufacturer";
      private const string Name = "Name";
      private const string Device = "Device";
      private const string FirmwareVersion = "FirmwareVersion";
      private const string HardwareVersion = "HardwareVersion";
      private const string HardwareSerialNumber = "HardwareSerialNumber";
      private const string Software = "Software";
      private const string Version = "Version";
      private const string NCL = "NCL";
      private const string XMLNameSpace = "xmlns";
      #endregion Constants and Data Members
   }
}
