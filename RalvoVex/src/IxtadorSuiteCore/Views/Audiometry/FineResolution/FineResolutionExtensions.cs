/*
 * Converts one audiometry tone-point record into a flat data point for the fine-resolution table.
 * Switch-based extension methods map the record's device-side codes (hearing condition, test type,
 * conduction symbol and point status) onto domain enums. The constructor applies each mapping in
 * turn. It takes the transducer name as an argument, which callers can look up beforehand with
 * GetTransducerName from the session's device info.
 */
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using EvnoVik;
using Assist = ValbeLia.GaldaLin.Domain.Model.Assist;
using CompletionStatus = ValbeLia.GaldaLin.Domain.Model.CompletionStatus;
using ConductionType = ValbeLia.GaldaLin.Domain.Model.ConductionType;
using MeasurementType = ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution
{
    public class FineResolutionDataPoint
    {
        /// <summary>
        /// Every mapped value is computed once here, so later changes to the record are not
        /// reflected in this point.
        /// </summary>
        public FineResolutionDataPoint(AudTonePointRecord pointRecord, string transducerName)
        {
            Assist = pointRecord.Wrapper.Condition.HearingCondition.ToAssist();
            Frequency = new Hertz(pointRecord.StimulusFrequency);
            TestType = pointRecord.Wrapper.Condition.TestType.ToMeasurementType();
            TransmissionMedium = pointRecord.ConductionType.ToConductionType();
            Transducer = transducerName;
            CompletionStatus = pointRecord.TonePointStatus.ToCompletionStatus();
            Threshold = new Decibel(pointRecord.StimulusLevel);
            // TransmissionMedium is assigned above, so the mapped conduction type is ready before
            // it is passed here.
            AdditionalDetails = pointRecord.ToAdditionalDetails(TransmissionMedium);
            // When no masking level is recorded, MaskingThreshold keeps its default value rather
            // than holding a level of zero.
            if (pointRecord.MaskingLevelSpecified)
            {
                MaskingThreshold = new Decibel(pointRecord.MaskingLevel);
            }
        }
 
            public string Transducer { get; set; }
            public MeasurementType TestType { get; set; }
            public Hertz Frequency { get; set; }
            public Decibel Threshold { get; set; }
            public Decibel MaskingThreshold { get; set; }
            public ConductionType TransmissionMedium { get; set; }
            public Assist Assist { get; set; }
            public CompletionStatus CompletionStatus { get; set; }
            public string AdditionalDetails { get; set; }
    }

    
    public static class EvnoVikExtensions
    {
        /// <summary>
        /// The device is still reported when it was not tested, so CochlearImplantNotTested gives
        /// CochlearImplant. Plain NotTested and any unlisted value give Unaided.
        /// </summary>
        public static Assist ToAssist(this HearingConditionDevice hearingCondition)
        {
            switch (hearingCondition)
            {
                case HearingConditionDevice.Aided:
                case HearingConditionDevice.HearingAidNotTested:
                    return Assist.HearingAid;
                case HearingConditionDevice.CochlearImplant:
                case HearingConditionDevice.CochlearImplantNotTested:
                    return Assist.CochlearImplant;
                case HearingConditionDevice.NotTested:
                    default:
                    return Assist.Unaided;
            }
        }
        /// <summary>
        /// HL and any code not listed become HearingLevel, so an unknown test type is shown as an
        /// ordinary threshold.
        /// </summary>
        public static MeasurementType ToMeasurementType(this AudTestType testType)
        {
            switch (testType)
            {
                case AudTestType.MCL:
                    return MeasurementType.MostComfortableLevel;
                case AudTestType.UCL:
                    return MeasurementType.UncomfortableLevel;
                case AudTestType.Tinn:
                    return MeasurementType.Tinnitus;
                case AudTestType.Ten:
                    return MeasurementType.Ten;
                case AudTestType.Weber:
                    return MeasurementType.Weber;
                case AudTestType.HL:
                default:
                    return MeasurementType.HearingLevel;
            }
        }
        /// <summary>
        /// Every earphone becomes Air, because masking is carried separately by
        /// MaskingThreshold. UnDefined and unknown codes give null, so TransmissionMedium can be
        /// null.
        /// </summary>
        public static ConductionType ToConductionType(this SymbolConductionTypes conductionType)
        {
            switch (conductionType)
            {
                case SymbolConductionTypes.Phone:
                case SymbolConductionTypes.HFPhone:
                case SymbolConductionTypes.InsertPhone:
                    return ConductionType.Air;
                case SymbolConductionTypes.BC:
                    return ConductionType.Bone;
                case SymbolConductionTypes.BCForehead:
                    return ConductionType.Forehead;
                case SymbolConductionTypes.FF:
                case SymbolConductionTypes.FFAided:
                case SymbolConductionTypes.FFCI:
                    return ConductionType.SoundField;
                case SymbolConductionTypes.UnDefined:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Free-field is checked first. Anything neither free-field nor bone, including
        /// UnDefined, falls back to AC.
        /// </summary>
        public static TransducerTypes ToTransducerTypes(this SymbolConductionTypes conductionTypes)
        {
            if (conductionTypes.IsFFConduction())
            {
                return TransducerTypes.Speakers;
            }
            else if (conductionTypes.IsBCConduction())
            {
                return TransducerTypes.BC;
            }

            return TransducerTypes.AC;
        }
        /// <summary>
        /// Collapses the detailed point states into three outcomes. A limit reached above range
        /// (AboveLimit) counts as NoResponse, while BelowLimit counts as Successful. DidNotTest and
        /// unlisted states give NotTested.
        /// </summary>
        public static CompletionStatus ToCompletionStatus(this PointStatus pointStatus)
        {
            switch (pointStatus)
            {
                case PointStatus.Normal:
                case PointStatus.BelowLimit:
                case PointStatus.RevCompleted:
                case PointStatus.BekesyCompleted:
                case PointStatus.WaveFormCompleted:
                case PointStatus.Manual:
                    return CompletionStatus.Successful;
                case PointStatus.NoResponse:
                case PointStatus.NotCompleted:
                case PointStatus.AboveLimit:
                    return CompletionStatus.NoResponse;
                case PointStatus.DidNotTest:
                default:
                    return CompletionStatus.NotTested;
            }
        }

        /// <summary>
        /// Vibrotactile is checked first, so a point that is both vibrotactile and an unassigned
        /// bone point reports only "Vibrotactile". The flag is honoured only when its Specified
        /// companion is also set. With neither case, the result is an empty string, never null.
        /// </summary>
        public static string ToAdditionalDetails(this AudTonePointRecord pointRecord, ConductionType type)
        {
            if (pointRecord.VibroTactileSpecified && pointRecord.VibroTactile)
            {
                return "Vibrotactile";
            }

            if (pointRecord.IsBCUnassigned)
            {
                return "Unassigned";
            }

            return "";
        }

        public static string GetTransducerName(this AudTonePointRecord audTonePointRecord,
            AudSession parentSession)
        {
            // Each null-conditional step makes the result null when the session, device info or
            // transducer list is missing, or when no GUID matches. With duplicate GUIDs, the first
            // entry wins.
            return parentSession?.DeviceInfo?.Transducers?.Transducer?.FirstOrDefault(x => x.GUID ==
                audTonePointRecord.TransducerGuid)?.Name;
        }
    }
}
