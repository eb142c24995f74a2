/*
 * Holds two property bags for a tone point. AudLogicRecordInfo carries the stimulus and masking
 * frequency, level and transducer id, the point status and the measurement conditions.
 * AudMeasConditionsRecordInfo describes the ear and the signal and output settings, and from them
 * works out whether masking is on and whether bilateral logic applies.
 */
namespace EvnoVik.TestData.PureTone
{
    #region AudLogicRecordInfo

    public class AudLogicRecordInfo
    {
        public int StimFreq { get; set; }
        public int StimLevel { get; set; }
        public string StimTranGuid { get; set; }
        public int MaskingFreq { get; set; }
        public int MaskingLevel { get; set; }
        public string MaskingTranGuid { get; set; }
        public EarSide MaskingEarSide { get; set; }
        public PointStatus PtStatus { get; set; }
        public AudMeasConditionsRecord MeasCondition { get; set; }
        public AudMeasConditionsRecordInfo MeasCondInfo { get; set; }
        public string MeasConditionDisplayName { get; set; }
        public bool IsTENMaskingOn { get; set; }
        public bool Vibrotactile { get; set; }
    }

    #endregion

    #region AudMeasConditionsRecordInfo

    public class AudMeasConditionsRecordInfo
    {
        public EarSide EarSide { get; set; }
        public SignalTypeDevice StimSignalType { get; set; }
        public SignalPresentationType StimPresentationType { get; set; }
        public SignalOutputTypeDevice StimOutputType { get; set; }
        /// <summary>
        /// Defaults to no output, so a new instance reports Masked as false until a mask output is
        /// set.
        /// </summary>
        public SignalOutputTypeDevice MaskOutputType { get; set; } = SignalOutputTypeDevice.NoSignalOutput;
        public SignalTypeDevice MaskSignalType { get; set; }
        public SignalPresentationType MaskPresentationType { get; set; }
        public HearingConditionDevice HearingCondition { get; set; }
        public bool DualChannelstim { get; set; }

        /// <summary>
        /// Returns true only when the stimulus is dual-channel with a tone primary signal and
        /// either the test is HL through free field or the test is MCL, UCL or Tinn. For example,
        /// an HL test through a non free-field output gives false, and a UCL test through any
        /// output gives true.
        /// </summary>
        public bool ApplyBilateralLogic(AudTestType testType)
        {
            if (DualChannelstim && SignalTypeExtention.IsCertainTonePrimarySignal(StimSignalType))
            {
                if ((testType == AudTestType.HL && StimOutputType == SignalOutputTypeDevice.FreeField) ||
                (testType == AudTestType.MCL || testType == AudTestType.UCL || testType == AudTestType.Tinn))
                {
                    return true;
                }
            }

            return false;
        }

        public bool Masked
        {
            get
            {
                return !(MaskOutputType == SignalOutputTypeDevice.NoSignalOutput);
            }
        }
    }

    #endregion
}
