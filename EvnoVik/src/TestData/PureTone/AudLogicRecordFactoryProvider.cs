/*
 * Chooses and builds the record factory for one pure-tone test point, based on the stimulus output
 * device and, for free field, the hearing condition. The provider is built once with stimulus and
 * masking settings, a measurement condition record and a test type. Those values go unchanged to
 * whichever concrete factory is picked. The two entry points differ only in what seeds the factory
 * (an integer index or an existing tone point record) and where the vibrotactile flag comes from.
 * Both return null when no branch matches.
 */
namespace EvnoVik.TestData.PureTone
{
    /// <summary>
    /// Holds the settings shared by every factory it creates, so callers pass only per-point data
    /// to the two Get methods.
    /// </summary>
    public class AudLogicRecordFactoryProvider : IAudLogicRecordFactoryProvider
    {
        /// <summary>
        /// These fields are set only in the constructor and never reassigned, so repeated calls see
        /// the same settings.
        /// </summary>
        int stimulusFrequency;
        int stimulusLevel;
        string stimulusTransducerGuid;
        int maskingFrequency;
        int maskingLevel;
        string maskingTransducerGuid;
        EarSide maskingEarSide;
        PointStatus pointStatus;
        /// <summary>
        /// Both Get methods read this before any null check, so a null condition makes them throw
        /// instead of returning null.
        /// </summary>
        AudMeasConditionsRecord condition;
        AudTestType audTestType;

        public AudLogicRecordFactoryProvider(int stimFreq, int stimLevel, string stimTranGuid
            , int maskingFreq, int maskingLevel, string maskingTranGuid, EarSide maskingEarSide
            , PointStatus ptStatus, AudMeasConditionsRecord cond, AudTestType testType)
        {
            this.stimulusFrequency = stimFreq;
            this.stimulusLevel = stimLevel;
            this.stimulusTransducerGuid = stimTranGuid;
            this.maskingFrequency = maskingFreq;
            this.maskingLevel = maskingLevel;
            this.maskingTransducerGuid = maskingTranGuid;
            this.maskingEarSide = maskingEarSide;
            this.pointStatus = ptStatus;
            this.condition = cond;
            this.audTestType = testType;
        }

        /// <summary>
        /// Builds a factory for a new point identified by index, with the vibrotactile flag
        /// supplied by the caller.
        /// </summary>
        public IAudLogicRecordFactory GetCreateAudLogicRecordByToneConditionFactory(int index, bool isHFPhone, bool vibrotactile)
        {
            IAudLogicRecordFactory factory = null;
            // The else after the PhoneRecordFactory line belongs to this outer if, because the
            // inner if on isHFPhone already has its else. So isHFPhone matters only for air
            // conduction, and an insert phone output ignores it.
            if (condition.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor)
                if (isHFPhone)
                    factory = new HFPhoneRecordFactory(index, condition, audTestType
                        , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                        , maskingTransducerGuid, maskingEarSide, pointStatus);
                else
                    factory = new PhoneRecordFactory(index, condition, audTestType
                        , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                        , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
                factory = new InsertPhoneRecordFactory(index, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor)
                factory = new BoneMastoidRecordFactory(index, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
                factory = new BoneForeheadRecordFactory(index, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField
                && condition.HearingCondition == HearingConditionDevice.Aided)
                factory = new FFAidedRecordFactory(index, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField
                && condition.HearingCondition == HearingConditionDevice.CochlearImplant)
                factory = new FFCIRecordFactory(index, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField)
                factory = new FFRecordFactory(index, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);

            // A stimulus output that matches no branch leaves factory null, so the flag is set
            // only on a factory that was actually created.
            if (factory != null)
            {
                factory.Vibrotactile = vibrotactile;
            }

            // May be null for an unhandled output device, and callers must check for that.
            return factory;
        }

        /// <summary>
        /// Mirrors the index-based method but seeds the factory with an existing tone point record.
        /// The branch order and the dangling-else behaviour are the same, so a change to device
        /// selection in one method must be made in the other too.
        /// </summary>
        public IAudLogicRecordFactory GetCreateAudLogicRecordFromAudTonePointRecordFactory(AudTonePointRecord rd, bool isHfPhone)
        {
            IAudLogicRecordFactory factory = null;
            if (condition.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor)
                if (isHfPhone)
                    factory = new HFPhoneRecordFactory(rd, condition, audTestType
                        , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                        , maskingTransducerGuid, maskingEarSide, pointStatus);
                else
                    factory = new PhoneRecordFactory(rd, condition, audTestType
                        , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                        , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
                factory = new InsertPhoneRecordFactory(rd, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor)
                factory = new BoneMastoidRecordFactory(rd, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
                factory = new BoneForeheadRecordFactory(rd, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField
                && condition.HearingCondition == HearingConditionDevice.Aided)
                factory = new FFAidedRecordFactory(rd, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField
                && condition.HearingCondition == HearingConditionDevice.CochlearImplant)
                factory = new FFCIRecordFactory(rd, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);
            else if (condition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField)
                factory = new FFRecordFactory(rd, condition, audTestType
                    , stimulusFrequency, stimulusLevel, stimulusTransducerGuid, maskingFrequency, maskingLevel
                    , maskingTransducerGuid, maskingEarSide, pointStatus);

            if (factory != null)
            {
                // Here the vibrotactile flag comes from the record rather than from a parameter,
                // so it keeps the value stored with that point.
                factory.Vibrotactile = rd.VibroTactile;
            }

            // As with the index-based method, this is null when the stimulus output matches none
            // of the handled devices.
            return factory;
        }
    }
}
