/*
 * Holds the stimulus, masking and condition settings for one pure-tone point and turns them into
 * an AudTonePointRecord. CreateAudTonePointRecordForAudLogicRecord fills the shared fields and
 * then runs a fixed sequence of overridable steps: masking, tag, symbol image, dashed line and
 * line colour. Subclasses supply the real AudLogicRecord builders and the tag, HL-symbol and
 * vibrotactile steps, which do nothing here. The image indexes are kept on the factory and copied
 * onto each built point, so they carry over between builds. A factory made from an existing point
 * record reports CreateFromXml until a point is built, which clears that link.
 */
using System.Collections.Generic;
using EvnoVik;
using System;

namespace EvnoVik.TestData.PureTone
{
    public class AudLogicRecordFactory : IAudLogicRecordFactory
    {
        /// <summary>
        /// Stores every setting and starts both ear symbols as Undefined, so a point whose symbol
        /// step sets nothing still gets a defined value.
        /// </summary>
        public AudLogicRecordFactory(AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
            int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
        {
            this.Condition = cond;
            this.MeasurementType = measurementType;

            stimulusFrequency = stimFreq;
            stimulusLevel = stimLevel;
            stimulusTransducerGuid = stimTransducerGuid;
            maskingFrequency = maskingFreq;
            this.maskingLevel = maskingLevel;
            this.maskingTransducerGuid = maskingTransducerGuid;
            this.maskingEarSide = maskingEarSide;

            pointStatus = ptStatus;

            this.RightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined;
            this.LeftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined;
        }

        /// <summary>
        /// Same as the base constructor, plus an explicit CreationIndex that Tag and the built
        /// point both use.
        /// </summary>
        public AudLogicRecordFactory(int index, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
            int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus)
            : this(cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel,
            maskingTransducerGuid, maskingEarSide, ptStatus)
        {
            CreationIndex = index;
        }

        /// <summary>
        /// Wraps an existing tone point record: it becomes InnerPoint, which makes CreateFromXml
        /// true, and its CreationIndex is reused.
        /// </summary>
        public AudLogicRecordFactory(AudTonePointRecord rd, AudMeasConditionsRecord cond, AudTestType measurementType, int stimFreq, int stimLevel, string stimTransducerGuid,
            int maskingFreq, int maskingLevel, string maskingTransducerGuid, EarSide maskingEarSide, PointStatus ptStatus) 
            : this(cond, measurementType, stimFreq, stimLevel, stimTransducerGuid, maskingFreq, maskingLevel, maskingTransducerGuid, maskingEarSide, ptStatus)
        {
            InnerPoint = rd;
            CreationIndex = rd.CreationIndex;
        }

        protected AudLogicRecord AudPoint { get; set; }

        /// <summary>
        /// Builds a tag from test type, ear side, an optional Bilateral or Masked marker and the
        /// creation index, keeping a literal {0} placeholder for a later String.Format. For
        /// example, HL on the Left ear with bilateral logic and index 3 gives
        /// "HL_Left_Bilateral_{0}_3". Bilateral wins over Masked when both are set.
        /// </summary>
        public string Tag
        {
            get
            {
                if (Condition.ApplyBilateralLogic)
                {
                    return String.Format("{0}_", MeasurementType.ToString()) +
                        String.Format("{0}_Bilateral_", Condition.EarSide.ToString()) + "{0}_" +
                        String.Format("{0}", CreationIndex);
                }
                else if (Condition.Masked)
                {
                    return String.Format("{0}_", MeasurementType.ToString()) +
                        String.Format("{0}_Masked_", Condition.EarSide.ToString()) + "{0}_" +
                        String.Format("{0}", CreationIndex);
                }
                else
                {
                    return String.Format("{0}_", MeasurementType.ToString()) +
                        String.Format("{0}_", Condition.EarSide.ToString()) + "{0}_" +
                        String.Format("{0}", CreationIndex);
                }
            }
        }

        public SymbolImages.TEST_SYMBOL_RightEar RightImageIndex { get; set; }
        public SymbolImages.TEST_SYMBOL_LeftEar LeftImageIndex { get; set; }

        public int CreationIndex { get; set; }

        public AudTestType MeasurementType { get; set; }
        public bool Vibrotactile { get; set; }

        public AudMeasConditionsRecord Condition { get; set; }

        /// <summary>
        /// True only while an existing point record is attached; building a point clears it.
        /// </summary>
        public bool CreateFromXml
        {
            get { return InnerPoint != null; }
        }

        public AudTonePointRecord InnerPoint { get; set; }

        public virtual KeyValuePair<string, string> MaskTransducerGuidPair { get; set; }

        public virtual KeyValuePair<string, string> StimTransducerGuidPair { get; set; }

        int stimulusFrequency;
        int stimulusLevel;
        string stimulusTransducerGuid;
        int maskingFrequency;
        int maskingLevel;
        string maskingTransducerGuid;
        EarSide maskingEarSide;
        PointStatus pointStatus;

        public virtual AudLogicRecord CreateAudLogicRecord()
        {
            return null;
        }

        public virtual AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord()
        {
            return null;
        }

        /// <summary>
        /// Builds a new tone point from the stored settings. CreateDate is local time, and
        /// VibroTactileSpecified follows Vibrotactile, so the flag is marked as specified only when
        /// it is true. The steps then run in order and each may overwrite fields on the same
        /// record; the symbol step reads the TonePointStatus set here.
        /// </summary>
        public virtual AudTonePointRecord CreateAudTonePointRecordForAudLogicRecord(bool useSF)
        {
            AudTonePointRecord retAudTonePointRecord = new AudTonePointRecord
            {
                CreateDate = DateTime.Now,
                AudMeasConditionGUID = Condition.GUID,
                CreationIndex = CreationIndex,
                StimulusFrequency = stimulusFrequency,
                StimulusLevel = stimulusLevel,
                TonePointStatus = pointStatus,
                TransducerGuid = stimulusTransducerGuid,
                VibroTactile = Vibrotactile,
                VibroTactileSpecified = Vibrotactile,
                LeftImageIndex = SymbolImages.TEST_SYMBOL_LeftEar.SymLeft_Undefined,
                RightImageIndex = SymbolImages.TEST_SYMBOL_RightEar.SymRight_Undefined,
            };

            ApplyMaskingToPoint(retAudTonePointRecord);
            SetTag(retAudTonePointRecord);
            SetImageIndex(MeasurementType, retAudTonePointRecord, useSF);
            SetLineToDashedLine(retAudTonePointRecord);
            SetLineToBlackColor(retAudTonePointRecord);

            //set this to null so we don't create a new record for it again
            InnerPoint = null;

            // By this point InnerPoint has been cleared, so CreateFromXml reports false from now
            // on.
            return retAudTonePointRecord;
        }

        /// <summary>
        /// Copies masking only when the condition has a masking signal type; otherwise the point's
        /// masking fields keep their defaults. The masking frequency is taken from the point's
        /// stimulus frequency.
        /// </summary>
        protected virtual void ApplyMaskingToPoint(AudTonePointRecord point)
        {
            if (AudMeasConditionsRecord.HasMaskingSignalType(Condition))
            {
                point.MaskingFrequency = point.StimulusFrequency;
                point.MaskingLevel = maskingLevel;
                point.MaskingTransducerGuid = maskingTransducerGuid;
                point.MaskingEarSide = maskingEarSide;
            }
        }

        protected virtual void SetVibroTactile(AudTonePointRecord point)
        {
        }

        protected virtual void SetTag(AudTonePointRecord point)
        {
        }

        /// <summary>
        /// HL points go to SetHLImageIndex, which sets nothing here, so they keep Undefined symbols
        /// unless a subclass overrides it.
        /// </summary>
        protected void SetImageIndex(AudTestType measurementType, AudTonePointRecord point, bool useSF)
        {
            if (measurementType == AudTestType.HL)
            {
                SetHLImageIndex(point);
            }
            else
            {
                SetImageIndexForNonHTL(point, useSF);
            }
        }

        protected virtual void SetHLImageIndex(AudTonePointRecord point)
        {   
        }

        /// <summary>
        /// Chooses the symbol from this.MeasurementType and the condition's ear. A Left ear sets
        /// only the left index; any other ear sets only the right index. The untouched side keeps
        /// whatever value the factory already holds.
        /// </summary>
        protected virtual void SetImageIndexForNonHTL(AudTonePointRecord point, bool useSF)
        {
            switch (this.MeasurementType)
            {
                case AudTestType.MCL:
                    if (Condition.EarSide == EarSide.Left)
                    {
                        LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetMclImageIndex(
                            Condition.EarSide,
                            Condition.ApplyBilateralLogic,
                            useSF,
                            point.TonePointStatus);
                    }
                    else
                    {
                        RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetMclImageIndex(
                            Condition.EarSide,
                            Condition.ApplyBilateralLogic,
                            useSF,
                            point.TonePointStatus);
                    }
                    break;
                case AudTestType.UCL:
                    if (Condition.EarSide == EarSide.Left)
                    {
                        LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetUclImageIndex(
                            Condition.EarSide,
                            Condition.ApplyBilateralLogic,
                            useSF,
                            point.TonePointStatus);
                    }
                    else
                    {
                        RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetUclImageIndex(
                            Condition.EarSide,
                            Condition.ApplyBilateralLogic,
                            useSF,
                            point.TonePointStatus);
                    }
                    break;
                case AudTestType.Tinn:
                    if (Condition.EarSide == EarSide.Left)
                    {
                        LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetTinnImageIndex(
                            Condition.EarSide,
                            Condition.ApplyBilateralLogic,
                            useSF,
                            point.TonePointStatus);
                    }
                    else
                    {
                        RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetTinnImageIndex(
                            Condition.EarSide,
                            Condition.ApplyBilateralLogic,
                            useSF,
                            point.TonePointStatus);
                    }
                    break;
                // TEN symbols depend only on whether the point is a no-response.
                case AudTestType.Ten:
                    if (Condition.EarSide == EarSide.Left)
                    {
                        LeftImageIndex = (SymbolImages.TEST_SYMBOL_LeftEar)SymbolType.GetTenImageIndex(Condition.EarSide,
                            point.TonePointStatus == PointStatus.NoResponse);
                    }
                    else
                    {
                        RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetTenImageIndex(Condition.EarSide,
                            point.TonePointStatus == PointStatus.NoResponse);
                    }
                    break;
                // Weber sets a symbol only for the Right ear; for any other ear neither index
                // changes in this switch.
                case AudTestType.Weber:
                    if (Condition.EarSide == EarSide.Right)
                    {
                        RightImageIndex = (SymbolImages.TEST_SYMBOL_RightEar)SymbolType.GetWeberImageIndex(Condition.EarSide,
                            point.TonePointStatus);
                    }
                    break;
            }

            // Copies the factory's indexes onto the point after the switch, so both sides are
            // always written, including the one the switch did not set.
            point.LeftImageIndex = LeftImageIndex;
            point.RightImageIndex = RightImageIndex;
        }



        /// <summary>
        /// A dashed line needs a loaded symbol set that is the Australia set and a Left-ear
        /// condition; the null check stops a missing symbol set from throwing.
        /// </summary>
        protected virtual void SetLineToDashedLine(AudTonePointRecord point)
        {
            point.IsDashedLine = SymbolImages.SymbolSet != null && SymbolImages.SymbolSet.IsAustraliaSet &&
                                 Condition.EarSide == EarSide.Left;
        }

        /// <summary>
        /// The base step always clears the black-line flag.
        /// </summary>
        protected virtual void SetLineToBlackColor(AudTonePointRecord point)
        {
            point.IsBlackLine = false;
        }
    }
}
