/*
 * Reads QuickSIN and BKB speech-in-noise results from XML elements in the AudiostarXmlNamespace
 * and writes them into domain objects. For QuickSIN, each Basic, Hfe or HfeLp entry in a group
 * element has its ear side parsed, and its SNR loss average is passed through two switches: one
 * picks the ear object and the other picks the field. For BKB, one BkbTest is built for each
 * RecordedData element under BkbSinData. Its Group1 and Group2 calculated averages are filled per
 * ear. Each Measured entry becomes a BkbMeasured and also fills the matching group's per-ear slot.
 * Entries whose EarSide text does not parse are skipped everywhere, and tests that end up with no
 * measured entries are dropped.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

#endregion

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    public static partial class AudData2Converter
    {
        /// <summary>
        /// Mutates quickSinGroup in place and returns nothing. Descendants matches elements at any
        /// depth, not only direct children. When two elements share an ear and a sentence type, the
        /// later one in document order overwrites the earlier value.
        /// </summary>
        private static void BuildQuickSinGroup(QuickSinGroup quickSinGroup, XElement groupElement)
        {
            // One out variable is shared by all three loops; each TryParse call reassigns it, and
            // it is only read inside the branch where the parse succeeded.
            EarSide earSide;

            // Basic maps to SentenceType.Basic, which UpdateQuickSinEar stores in BasicSNRLossAvg. Hfe
            // maps to Hfe (HfeSNRLossAvg) and HfeLp maps to HfeLp (HfeLpSNRLossAvg).
            // Changing a SentenceType here moves the value into a different field.
            foreach (var basicElement in groupElement.Descendants(AudiostarXmlNamespace + "Basic"))
            if (Enum.TryParse<EarSide>(ObjectUtil.GetValue(basicElement.Element(AudiostarXmlNamespace + "EarSide"), x => x.Value), out earSide))
            {
                // The SNRLossAvg text goes straight to ToSignalToNoiseRatio, so an element that
                // lacks SNRLossAvg still reaches UpdateQuickSinGroup with whatever that conversion
                // yields.
                var signalToNoiseRatio = ToSignalToNoiseRatio(ObjectUtil.GetValue(basicElement.Element(AudiostarXmlNamespace + "SNRLossAvg"), x => x.Value));
                UpdateQuickSinGroup(quickSinGroup, earSide, SentenceType.Basic, signalToNoiseRatio);
            }

            foreach (var hfeElement in groupElement.Descendants(AudiostarXmlNamespace + "Hfe"))
            if (Enum.TryParse<EarSide>(ObjectUtil.GetValue(hfeElement.Element(AudiostarXmlNamespace + "EarSide"), x => x.Value), out earSide))
            {
                var signalToNoiseRatio = ToSignalToNoiseRatio(ObjectUtil.GetValue(hfeElement.Element(AudiostarXmlNamespace + "SNRLossAvg"), x => x.Value));
                UpdateQuickSinGroup(quickSinGroup, earSide, SentenceType.Hfe, signalToNoiseRatio);
            }

            foreach (var hfeLpElement in groupElement.Descendants(AudiostarXmlNamespace + "HfeLp"))
            if (Enum.TryParse<EarSide>(ObjectUtil.GetValue(hfeLpElement.Element(AudiostarXmlNamespace + "EarSide"), x => x.Value), out earSide))
            {
                var signalToNoiseRatio = ToSignalToNoiseRatio(ObjectUtil.GetValue(hfeLpElement.Element(AudiostarXmlNamespace + "SNRLossAvg"), x => x.Value));
                UpdateQuickSinGroup(quickSinGroup, earSide, SentenceType.HfeLp, signalToNoiseRatio);
            }
        }

        /// <summary>
        /// There is no default case, so an EarSide outside Left, Right and Both is silently
        /// ignored. For example, Enum.TryParse accepts the numeric text "7" as (EarSide)7, which
        /// matches no case here.
        /// </summary>
        private static void UpdateQuickSinGroup(QuickSinGroup quickSinGroup, EarSide earSide, SentenceType sentenceType, SignalToNoiseRatio signalToNoiseRatio)
        {
            switch (earSide)
            {
                case EarSide.Left:
                    UpdateQuickSinEar(quickSinGroup.CalculatedValues.LeftEar, sentenceType, signalToNoiseRatio);
                    break;

                case EarSide.Right:
                    UpdateQuickSinEar(quickSinGroup.CalculatedValues.RightEar, sentenceType, signalToNoiseRatio);
                    break;

                case EarSide.Both:
                    UpdateQuickSinEar(quickSinGroup.CalculatedValues.BothEars, sentenceType, signalToNoiseRatio);
                    break;
            }
        }

        /// <summary>
        /// Assigns exactly one of the three average fields and leaves the other two untouched. A
        /// SentenceType that matches no case changes nothing.
        /// </summary>
        private static void UpdateQuickSinEar(QuickSinEar quickSinEar, SentenceType sentenceType, SignalToNoiseRatio signalToNoiseRatio)
        {
            switch (sentenceType)
            {
                case SentenceType.Basic:
                    quickSinEar.BasicSNRLossAvg = signalToNoiseRatio;
                    break;

                case SentenceType.Hfe:
                    quickSinEar.HfeSNRLossAvg = signalToNoiseRatio;
                    break;

                case SentenceType.HfeLp:
                    quickSinEar.HfeLpSNRLossAvg = signalToNoiseRatio;
                    break;
            }
        }

        private static void UpdateQuickSin(QuickSinGroup quickSinGroup, SentenceType sentenceType, EarSide ear, SignalToNoiseRatio signalToNoiseRatio)
        {
        }

        /// <summary>
        /// Builds one measured QuickSIN record from a measurement element. Unlike the group parsing
        /// above, SentenceType is kept as the raw element text rather than parsed into the enum.
        /// The ear passed in is converted to the Ear type by ToEar.
        /// </summary>
        private static QuickSinMeasured CreateQuickSinMeasured(EarSide ear, XElement measurementElement)
        {
            var groupId = ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "GroupID"), x => x.Value);
            var totalSNR = ToSignalToNoiseRatio(ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "TotalSNR"), x => x.Value));
            var snr50 = ToSignalToNoiseRatio(ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "SNR50"), x => x.Value));
            var sentenceType = ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "SentenceType"), x => x.Value);
            var intensityHl = ToDecibel(ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "IntensityHL"), x => x.Value));
            var transducerType = ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "TransducerType"), x => x.Value);
            var trackElement = measurementElement.Element(AudiostarXmlNamespace + "Track");
            // Track is optional: when it is absent, the word list becomes an empty string instead
            // of reading a Name child.
            var wordList = trackElement == null ? string.Empty : ObjectUtil.GetValue(trackElement.Element(AudiostarXmlNamespace + "Name"), x => x.Value);

            return new QuickSinMeasured
            {
                EarSide = ToEar(ear),
                GroupID = groupId,
                TotalSNR = totalSNR,
                Snr50 = snr50,
                SentenceType = sentenceType,
                IntensityHl = intensityHl,
                TransducerType = transducerType,
                WordList = wordList
            };
        }

        /// <summary>
        /// Returns an empty list when the session has no direct BkbSinData child, because Element
        /// only looks at immediate children. Data and RecordedData, by contrast, are searched at
        /// any depth below it.
        /// </summary>
        private static IEnumerable<ValbeLia.GaldaLin.Domain.ModelEntities.Audiometry> ExtractBkbAudiometry(XElement sessionElement)
        {
            var audiometries = new List<ValbeLia.GaldaLin.Domain.ModelEntities.Audiometry>();
            var bkbSinDataElement = sessionElement.Element(AudiostarXmlNamespace + "BkbSinData");

            if (bkbSinDataElement == null)
                return audiometries;

            foreach (var dataElement in bkbSinDataElement.Descendants(AudiostarXmlNamespace + "Data"))
            foreach (var recordedDataElement in dataElement.Descendants(AudiostarXmlNamespace + "RecordedData"))
            {
                EarSide earSide;

                // New groups are created for each RecordedData element, so averages and ear data
                // from one recorded test never carry into the next.
                var group1 = new BkbGroup();
                var group2 = new BkbGroup();

                // Settings is read without a null check, so a RecordedData element lacking a
                // Settings child throws a NullReferenceException here and aborts the whole
                // extraction.
                var ageGroup = ToAgeGroup(recordedDataElement.Element(AudiostarXmlNamespace + "Settings").Element(AudiostarXmlNamespace + "AgeGroup"));
                // This is a lazy query. Calling Descendants on the sequence finds Group1 and
                // Group2 elements nested anywhere under any Calculated element, so several
                // Calculated blocks all feed the same two groups.
                var calculatedElements = recordedDataElement.Descendants(AudiostarXmlNamespace + "Calculated");

                foreach (var group1Element in calculatedElements.Descendants(AudiostarXmlNamespace + "Group1"))
                if (Enum.TryParse<EarSide>(ObjectUtil.GetValue(group1Element.Element(AudiostarXmlNamespace + "EarSide"), x => x.Value), out earSide))
                {
                    var snr = ToSignalToNoiseRatio(ObjectUtil.GetValue(group1Element.Element(AudiostarXmlNamespace + "SNRLossAvg"), x => x.Value));
                    UpdateBkbCalculated(group1.CalculatedValues, earSide, snr);
                }

                foreach (var group2Element in calculatedElements.Descendants(AudiostarXmlNamespace + "Group2"))
                if (Enum.TryParse<EarSide>(ObjectUtil.GetValue(group2Element.Element(AudiostarXmlNamespace + "EarSide"), x => x.Value), out earSide))
                {
                    var snr = ToSignalToNoiseRatio(ObjectUtil.GetValue(group2Element.Element(AudiostarXmlNamespace + "SNRLossAvg"), x => x.Value));
                    UpdateBkbCalculated(group2.CalculatedValues, earSide, snr);
                }

                // The test holds references to group1 and group2, so the UpdateBkbGroup calls
                // below fill the same objects that were just given calculated values.
                var audiometry = new BkbTest {Group1 = group1, Group2 = group2, AgeGroup = ageGroup};
                var measured = new List<BkbMeasured>();

                // Each Measured entry whose ear parses is always added to the measured list. It
                // also fills per-ear group data when its GroupID text is exactly "1" or "2". Text
                // such as "01" or " 1" matches neither, and such an entry appears only in the
                // list.
                foreach (var measuredElement in recordedDataElement.Descendants(AudiostarXmlNamespace + "Measured"))
                if (Enum.TryParse<EarSide>(ObjectUtil.GetValue(measuredElement.Element(AudiostarXmlNamespace + "EarSide"), x => x.Value), out earSide))
                {
                    var groupId = ObjectUtil.GetValue(measuredElement.Element(AudiostarXmlNamespace + "GroupID"), x => x.Value);

                    // The record is created before the group check, so the list keeps entries
                    // whose group id matches neither group.
                    measured.Add(CreateMeasured(earSide, measuredElement));

                    if (groupId == "1")
                        UpdateBkbGroup(audiometry.Group1, earSide, measuredElement);
                    if (groupId == "2")
                        UpdateBkbGroup(audiometry.Group2, earSide, measuredElement);
                }

                audiometry.Measured = measured;

                // A test whose Measured entries are all absent or unparseable is discarded, even
                // when Group1 or Group2 hold calculated averages.
                if (audiometry.Measured.Any())
                {
                    audiometries.Add(audiometry);
                }
            }

            return audiometries;
        }

        /// <summary>
        /// Same three-way ear routing as the QuickSIN ear switch. An ear value outside Right, Left
        /// and Both leaves every average unchanged, and a repeated ear overwrites the earlier
        /// value.
        /// </summary>
        private static void UpdateBkbCalculated(BkbCalculated bkbCalculated, EarSide earSide, SignalToNoiseRatio signalToNoiseRatio)
        {
            switch (earSide)
            {
                case EarSide.Right:
                    bkbCalculated.RightSnrLossAverage = signalToNoiseRatio;
                    break;

                case EarSide.Left:
                    bkbCalculated.LeftSnrLossAverage = signalToNoiseRatio;
                    break;

                case EarSide.Both:
                    bkbCalculated.BothSnrLossAverage = signalToNoiseRatio;
                    break;
            }
        }

        /// <summary>
        /// Reads the same measurement fields as CreateMeasured, then stores a BkbEar in the group
        /// slot chosen by the ear. A later Measured entry for the same group and ear replaces the
        /// earlier slot.
        /// </summary>
        private static void UpdateBkbGroup(BkbGroup bkbGroup, EarSide ear, XElement measurementElement)
        {
            var groupId = ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "GroupID"), x => x.Value);
            var totalSNR = ToSignalToNoiseRatio(ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "TotalSNR"), x => x.Value));
            var snr50 = ToSignalToNoiseRatio(ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "SNR50"), x => x.Value));
            var intensityHl = ToDecibel(ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "IntensityHL"), x => x.Value));
            var transducerType = ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "TransducerType"), x => x.Value);
            var trackElement = measurementElement.Element(AudiostarXmlNamespace + "Track");
            var wordList = trackElement == null ? string.Empty : ObjectUtil.GetValue(trackElement.Element(AudiostarXmlNamespace + "Name"), x => x.Value);
            var measured = new BkbMeasured {GroupID = groupId, TotalSNR = totalSNR, Snr50 = snr50, IntensityHl = intensityHl, TransducerType = transducerType, WordList = wordList};
            // Only total SNR, SNR50 and transducer type reach the group's ear entry; intensity and
            // word list are not part of it.
            var earDefinition = new BkbEar {TotalSNR = totalSNR, Snr50 = snr50, TransducerType = transducerType};

            switch (ear)
            {
                case EarSide.Right:
                    bkbGroup.RightEar = earDefinition;
                    measured.EarSide = Ear.Right;
                    break;

                case EarSide.Left:
                    bkbGroup.LeftEar = earDefinition;
                    measured.EarSide = Ear.Left;
                    break;

                case EarSide.Both:
                    bkbGroup.BothEars = earDefinition;
                    measured.EarSide = Ear.Both;
                    break;
            }
        }

        /// <summary>
        /// Mirrors the QuickSIN measured builder but has no sentence type. The result is what
        /// ExtractBkbAudiometry collects into each test's Measured list, one record per Measured
        /// element with a parsable ear.
        /// </summary>
        private static BkbMeasured CreateMeasured(EarSide ear, XElement measurementElement)
        {
            var groupId = ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "GroupID"), x => x.Value);
            var totalSNR = ToSignalToNoiseRatio(ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "TotalSNR"), x => x.Value));
            var snr50 = ToSignalToNoiseRatio(ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "SNR50"), x => x.Value));
            var intensityHl = ToDecibel(ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "IntensityHL"), x => x.Value));
            var transducerType = ObjectUtil.GetValue(measurementElement.Element(AudiostarXmlNamespace + "TransducerType"), x => x.Value);
            var trackElement = measurementElement.Element(AudiostarXmlNamespace + "Track");
            // As in the QuickSIN builder, a missing Track element yields an empty word list rather
            // than a lookup of Name.
            var wordList = trackElement == null ? string.Empty : ObjectUtil.GetValue(trackElement.Element(AudiostarXmlNamespace + "Name"), x => x.Value);

            return new BkbMeasured
            {
                EarSide = ToEar(ear),
                GroupID = groupId,
                TotalSNR = totalSNR,
                Snr50 = snr50,
                IntensityHl = intensityHl,
                TransducerType = transducerType,
                WordList = wordList
            };
        }
    }
}
