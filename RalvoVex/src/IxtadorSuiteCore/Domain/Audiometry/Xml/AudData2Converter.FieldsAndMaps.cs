/*
 * Holds the static lookup state of AudData2Converter: two sentinel values for missing numbers and
 * dates, a class logger, one XML namespace, and a set of pair tables. Each table links an
 * enumeration value from an XML audiometry format (left item) to a domain model value (right
 * item). The tables are arrays of tuples, not dictionaries, so a key may appear more than once and
 * several keys may share one value. A lookup in either direction can therefore meet several
 * matching pairs. Entries whose right item is null mark format values that have no domain
 * counterpart.
 */
using System;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Framework;
using NLog;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml {

  public static partial class AudData2Converter {
    
    /// <summary>
    /// Cached Type of the converter, read once when the type is initialized.
    /// </summary>
    private static readonly Type ClassType = typeof(AudData2Converter);
    /// <summary>
    /// GetCurrentClassLogger names this logger after the enclosing class, so its entries can be
    /// filtered by that name.
    /// </summary>
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Numeric form of UndefinedValueAsString, parsed with Double.Parse once during static
    /// initialization; a parse failure there would make the whole type fail to initialize.
    /// </summary>
    public static double UndefinedValue = Double.Parse(UndefinedValueAsString);
    /// <summary>
    /// January 1 of year 1 at midnight, which equals DateTime.MinValue and also equals
    /// default(DateTime), so an unset DateTime compares equal to this sentinel.
    /// </summary>
    public static readonly DateTime UndefinedDateTime = new DateTime(1, 1, 1);


    /// <summary>
    /// Unknown pairs with a null Syllabic, so converting it yields no domain value rather than a
    /// default.
    /// </summary>
    private static readonly Tuple<SyllabicType, Syllabic>[] SyllabicTypeMap = {
      CreateTuple(SyllabicType.MultiSyllabic, Syllabic.Multiple),
      CreateTuple(SyllabicType.SingleSyllabic, Syllabic.Single),
      CreateTuple(SyllabicType.Unknown, (Syllabic)null)
    };

    /// <summary>
    /// Numbers, Sentences and Words map one to one; Unknown maps to null.
    /// </summary>
    private static readonly Tuple<SpeechMaterialType, SpeechMaterial>[] SpeechMaterialTypeMap = {
      CreateTuple(SpeechMaterialType.Numbers, SpeechMaterial.Numbers),
      CreateTuple(SpeechMaterialType.Sentences, SpeechMaterial.Sentences),
      CreateTuple(SpeechMaterialType.Words, SpeechMaterial.Words),
      CreateTuple(SpeechMaterialType.Unknown, (SpeechMaterial)null)
    };

    /// <summary>
    /// Four assist conditions map one to one, and Undefined maps to a null Assist.
    /// </summary>
    private static readonly Tuple<THCondidtionType, Assist>[] ThCondidtionTypeMap = {
      CreateTuple(THCondidtionType.Aided, Assist.Aided),
      CreateTuple(THCondidtionType.Unaided, Assist.Unaided),
      CreateTuple(THCondidtionType.HearingAid, Assist.HearingAid),
      CreateTuple(THCondidtionType.CochlearImplant, Assist.CochlearImplant),
      CreateTuple(THCondidtionType.Undefined, (Assist)null)
    };

    /// <summary>
    /// One-to-one mapping of the three ear sides; EarSideMapper holds the same three pairs in a
    /// different order.
    /// </summary>
    private static readonly Tuple<EarSide, Ear>[] EarSideMap = {
      CreateTuple(EarSide.Left, Ear.Left),
      CreateTuple(EarSide.Right, Ear.Right),
      CreateTuple(EarSide.Both, Ear.Both)
    };

    /// <summary>
    /// Not one to one in either direction: BC appears with both Bone and Forehead, Forehead is
    /// reached from both BC and BCForeHead, and Air is reached from both AC and IP. None maps to
    /// null.
    /// </summary>
    private static readonly Tuple<ConductionType, ValbeLia.GaldaLin.Domain.Model.ConductionType>[] ConductionTypeMap = {
      CreateTuple(ConductionType.AC, ValbeLia.GaldaLin.Domain.Model.ConductionType.Air),
      CreateTuple(ConductionType.BC, ValbeLia.GaldaLin.Domain.Model.ConductionType.Bone),
      CreateTuple(ConductionType.BC, ValbeLia.GaldaLin.Domain.Model.ConductionType.Forehead),
      CreateTuple(ConductionType.None, (ValbeLia.GaldaLin.Domain.Model.ConductionType)null),
      CreateTuple(ConductionType.FF, ValbeLia.GaldaLin.Domain.Model.ConductionType.SoundField), 
      CreateTuple(ConductionType.IP, ValbeLia.GaldaLin.Domain.Model.ConductionType.Air), 
      CreateTuple(ConductionType.BCForeHead, ValbeLia.GaldaLin.Domain.Model.ConductionType.Forehead)
    };

    /// <summary>
    /// MCL and UCL each pair with both a monaural and a bilateral domain type. Undefined, SDS1,
    /// SDS2, SDS3 and SRT all pair with null, so those measurements have no domain counterpart
    /// here.
    /// </summary>
    private static readonly Tuple<MeasurementType, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType>[] MeasurementTypeMap = {
      CreateTuple(MeasurementType.HL, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevel),
      CreateTuple(MeasurementType.MCL, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.MostComfortableLevel),
      CreateTuple(MeasurementType.MCL, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.MostComfortableLevelBilateral),
      CreateTuple(MeasurementType.Undefined, (ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType)null),
      CreateTuple(MeasurementType.SDS1, (ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType)null),
      CreateTuple(MeasurementType.SDS2, (ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType)null),
      CreateTuple(MeasurementType.SDS3, (ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType)null),
      CreateTuple(MeasurementType.SRT, (ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType)null),
      CreateTuple(MeasurementType.UCL, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.UncomfortableLevel),
      CreateTuple(MeasurementType.UCL, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.UncomfortableLevelBilateral),
      CreateTuple(MeasurementType.Tinn, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.Tinnitus)
    };

    /// <summary>
    /// Many-to-one: all four Heard variants become Successful, and both NoReaction and NotHeard
    /// become NoResponse. CouldNotTest becomes NotTested, and Undefined becomes null.
    /// </summary>
    private static readonly Tuple<ThresholdStatusType, CompletionStatus>[] ThresholdStatusTypeMap = {
      CreateTuple(ThresholdStatusType.CouldNotTest, CompletionStatus.NotTested),
      CreateTuple(ThresholdStatusType.Heard, CompletionStatus.Successful),
      CreateTuple(ThresholdStatusType.HeardCenter, CompletionStatus.Successful),
      CreateTuple(ThresholdStatusType.HeardLeft, CompletionStatus.Successful),
      CreateTuple(ThresholdStatusType.HeardRight, CompletionStatus.Successful),
      CreateTuple(ThresholdStatusType.NoReaction, CompletionStatus.NoResponse),
      CreateTuple(ThresholdStatusType.NotHeard, CompletionStatus.NoResponse),
      CreateTuple(ThresholdStatusType.Undefined, (CompletionStatus)null)
    };

    /// <summary>
    /// Each format code covers a family of domain measurements. WR1 pairs with three word
    /// recognition variants, WR2 with two sentence variants, and SRT with reception threshold,
    /// uncomfortable and most comfortable listening. Going from domain to format collapses these,
    /// while going from format to domain meets several candidates.
    /// </summary>
    private static readonly Tuple<SpeechMeasurementType, SpeechMeasurement>[] SpeechMeasurementTypeMap = {
      CreateTuple(SpeechMeasurementType.SRT, SpeechMeasurement.SpeechReceptionThreshold),
      CreateTuple(SpeechMeasurementType.WR1, SpeechMeasurement.WordRecognitionScore),
      CreateTuple(SpeechMeasurementType.WR1, SpeechMeasurement.WordRecognitionScoreSingleSyllabic),
      CreateTuple(SpeechMeasurementType.WR1, SpeechMeasurement.WordRecognitionScoreMultiSyllabic),
      CreateTuple(SpeechMeasurementType.WR2, SpeechMeasurement.SentenceRecognitionScore),
      CreateTuple(SpeechMeasurementType.WR2, SpeechMeasurement.SentenceRecognitionScoreAudiogram),
      CreateTuple(SpeechMeasurementType.WR3, SpeechMeasurement.SpeechDetectionThreshold),
      CreateTuple(SpeechMeasurementType.SRT, SpeechMeasurement.UncomfortableListening), 
      CreateTuple(SpeechMeasurementType.SRT, SpeechMeasurement.MostComfortableListening),
      CreateTuple(SpeechMeasurementType.Undefined, (SpeechMeasurement)null)
    };

    /// <summary>
    /// Uses finer codes than SpeechMeasurementTypeMap, with a distinct code for each word and
    /// sentence variant and for UCL and MCL, so a domain value here maps back to a single code.
    /// </summary>
    private static readonly Tuple<AudiostarSpeechMeasurementType, SpeechMeasurement>[] AudiostarSpeechMeasurementTypeMap = {
      CreateTuple(AudiostarSpeechMeasurementType.SRT, SpeechMeasurement.SpeechReceptionThreshold),
      CreateTuple(AudiostarSpeechMeasurementType.WRS, SpeechMeasurement.WordRecognitionScore),
      CreateTuple(AudiostarSpeechMeasurementType.WRSS, SpeechMeasurement.WordRecognitionScoreSingleSyllabic),
      CreateTuple(AudiostarSpeechMeasurementType.WRSM, SpeechMeasurement.WordRecognitionScoreMultiSyllabic),
      CreateTuple(AudiostarSpeechMeasurementType.SRS, SpeechMeasurement.SentenceRecognitionScore),
      CreateTuple(AudiostarSpeechMeasurementType.SRSA, SpeechMeasurement.SentenceRecognitionScoreAudiogram),
      CreateTuple(AudiostarSpeechMeasurementType.SDT, SpeechMeasurement.SpeechDetectionThreshold),
      CreateTuple(AudiostarSpeechMeasurementType.UCL, SpeechMeasurement.UncomfortableListening), 
      CreateTuple(AudiostarSpeechMeasurementType.MCL, SpeechMeasurement.MostComfortableListening),
      CreateTuple(AudiostarSpeechMeasurementType.SDT, SpeechMeasurement.SpeechDetectionThreshold), 
      CreateTuple(AudiostarSpeechMeasurementType.Undefined, (SpeechMeasurement)null)
    };

    /// <summary>
    /// HL, MCL and UCL sub-measurements map one to one; Undefined maps to null.
    /// </summary>
    private static readonly Tuple<SubMeasurementType, SpeechSubMeasurement>[] SubMeasurementTypeMap = {
      CreateTuple(SubMeasurementType.HL, SpeechSubMeasurement.HearingLevel),
      CreateTuple(SubMeasurementType.MCL, SpeechSubMeasurement.MostComfortableListeningLevel),
      CreateTuple(SubMeasurementType.UCL, SpeechSubMeasurement.UncomfortableLoudnessLevel),
      CreateTuple(SubMeasurementType.Undefined, (SpeechSubMeasurement)null)
    };

    /// <summary>
    /// Undefined maps to Stimulus.Undefined instead of null. Wavefile pairs with both Recorded and
    /// ExtA, and CD pairs with both CompactDisc and ExtB, so each of those two inputs has two
    /// stimulus candidates.
    /// </summary>
    private static readonly Tuple<InputType, Stimulus>[] InputTypeMap = {
      CreateTuple(InputType.Wavefile, Stimulus.Recorded),
      CreateTuple(InputType.MIC, Stimulus.Mic),
      CreateTuple(InputType.NB, Stimulus.NarrowbandNoise),
      CreateTuple(InputType.SN, Stimulus.SpeechNoise),
      CreateTuple(InputType.Tone, Stimulus.Tone),
      CreateTuple(InputType.Undefined, Stimulus.Undefined),
      CreateTuple(InputType.WarbleTone, Stimulus.WarbleTone),
      CreateTuple(InputType.CD, Stimulus.CompactDisc),
      CreateTuple(InputType.WN, Stimulus.WhiteNoise),
      CreateTuple(InputType.Wavefile, Stimulus.ExtA),
      CreateTuple(InputType.CD, Stimulus.ExtB),
      CreateTuple(InputType.TEN_Noise, Stimulus.TenNoise),
    };

    /// <summary>
    /// Has no undefined entry, so an output type missing from the table has no match. Air conductor
    /// and insert phone both become Air. The plain bone conductor becomes Forehead, and only the
    /// mastoid variant becomes Bone.
    /// </summary>
    private static readonly Tuple<SignalOutputType, ValbeLia.GaldaLin.Domain.Model.ConductionType>[] SignalOutputTypeMap = {
      CreateTuple(SignalOutputType.AirConductor, ValbeLia.GaldaLin.Domain.Model.ConductionType.Air),
      CreateTuple(SignalOutputType.InsertPhone, ValbeLia.GaldaLin.Domain.Model.ConductionType.Air),
      CreateTuple(SignalOutputType.BoneConductor, ValbeLia.GaldaLin.Domain.Model.ConductionType.Forehead),
      CreateTuple(SignalOutputType.BoneMastoidConductor, ValbeLia.GaldaLin.Domain.Model.ConductionType.Bone),
      CreateTuple(SignalOutputType.FreeField, ValbeLia.GaldaLin.Domain.Model.ConductionType.SoundField)
    };

    /// <summary>
    /// NoCondition, Unknown and Unaided all become Unaided, so only Aided yields an aided result.
    /// </summary>
    private static readonly Tuple<HearingCondition, Assist>[] HearingConditionMap = {
      CreateTuple(HearingCondition.NoCondition, Assist.Unaided),
      CreateTuple(HearingCondition.Unknown, Assist.Unaided),
      CreateTuple(HearingCondition.Unaided, Assist.Unaided),
      CreateTuple(HearingCondition.Aided, Assist.Aided)
    };

    /// <summary>
    /// NoSignalApplied takes the enumeration's DefaultValue, kept apart from Unknown, which takes
    /// Stimulus.Undefined. AuxiliarySignal maps to ExtA.
    /// </summary>
    private static readonly Tuple<SignalType, Stimulus>[] SignalTypeMap = {
      CreateTuple(SignalType.PureTone, Stimulus.Tone),
      CreateTuple(SignalType.NarrowBandNoise, Stimulus.NarrowbandNoise),
      CreateTuple(SignalType.SpeechNoise, Stimulus.SpeechNoise),
      CreateTuple(SignalType.WhiteNoise, Stimulus.WhiteNoise),
      CreateTuple(SignalType.Microphone, Stimulus.Mic),
      CreateTuple(SignalType.AuxiliarySignal, Stimulus.ExtA),
      CreateTuple(SignalType.NoSignalApplied, Enumeration<Stimulus>.DefaultValue),
      CreateTuple(SignalType.PedNoise, Stimulus.PedNoise),
      CreateTuple(SignalType.Unknown, Stimulus.Undefined)
    };
    /// <summary>
    /// Unknown is treated like DidNotTest and becomes NotTested, so an unknown point is never
    /// reported as Successful or NoResponse.
    /// </summary>
    private static readonly Tuple<PointStatus, CompletionStatus>[] PointStatusMap = {
      CreateTuple(PointStatus.Normal, CompletionStatus.Successful),
      CreateTuple(PointStatus.NoResponse, CompletionStatus.NoResponse),
      CreateTuple(PointStatus.DidNotTest, CompletionStatus.NotTested),
      CreateTuple(PointStatus.Unknown, CompletionStatus.NotTested)
    };

    /// <summary>
    /// Built with explicit Tuple constructors instead of CreateTuple; it holds the same pairs as
    /// EarSideMap with Both listed first.
    /// </summary>
    private static readonly Tuple<EarSide, Ear>[] EarSideMapper = {
      new Tuple<EarSide, Ear>(EarSide.Both, Ear.Both),
      new Tuple<EarSide, Ear>(EarSide.Left, Ear.Left),
      new Tuple<EarSide, Ear>(EarSide.Right, Ear.Right),
    };

    /// <summary>
    /// Keyed on EvnoVik.SpeechTestType; its six test types each map to a distinct speech
    /// measurement, so the table is one to one.
    /// </summary>
    private static readonly Tuple<EvnoVik.SpeechTestType, SpeechMeasurement>[] SpeechMeasurementMapper = {
      new Tuple<EvnoVik.SpeechTestType, SpeechMeasurement>(EvnoVik.SpeechTestType.MCL, SpeechMeasurement.MostComfortableListening),
      new Tuple<EvnoVik.SpeechTestType, SpeechMeasurement>(EvnoVik.SpeechTestType.SDT, SpeechMeasurement.SpeechDetectionThreshold),
      new Tuple<EvnoVik.SpeechTestType, SpeechMeasurement>(EvnoVik.SpeechTestType.SRS, SpeechMeasurement.SentenceRecognitionScore),
      new Tuple<EvnoVik.SpeechTestType, SpeechMeasurement>(EvnoVik.SpeechTestType.SRT, SpeechMeasurement.SpeechReceptionThreshold),
      new Tuple<EvnoVik.SpeechTestType, SpeechMeasurement>(EvnoVik.SpeechTestType.UCL, SpeechMeasurement.UncomfortableListening),
      new Tuple<EvnoVik.SpeechTestType, SpeechMeasurement>(EvnoVik.SpeechTestType.WRS, SpeechMeasurement.WordRecognitionScore)
    };

    /// <summary>
    /// Namespace for that format's XML elements. XName values made from it with the + operator
    /// match only elements that carry this exact uuid URI.
    /// </summary>
    private static readonly XNamespace AudiostarXmlNamespace = XNamespace.Get("uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab");
  }
}
