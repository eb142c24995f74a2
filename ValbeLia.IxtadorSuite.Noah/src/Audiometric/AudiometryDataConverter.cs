/*
 * Converts audiometry in both directions between the suite's internal model and the Noah
 * HIMSAAudiometricStandard XML model. Public static tuple tables pair Noah enum values with
 * internal values for lookups. ToSignalOutputType and its name-check helpers derive a Noah signal
 * output from an ear, a transducer name and a conduction type. GetTests takes a deserialised Noah
 * session, gathers tests from the pure-tone and speech extractors, and stamps each with one
 * creation date. CreateHimsaAudiometricStandard goes the other way, using either a device-session
 * converter or per-test exporters. Serialize, Deserialize and GetBlob move the Noah model to and
 * from an XmlDocument and UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
    /// <summary>
    /// Every member is static, so the class keeps no instance state. The readonly modifier fixes
    /// only the array references: slots in these public arrays can still be reassigned, so the
    /// tables are shared by everything that reads them.
    /// </summary>
    public class AudiometryDataConverter
    {
        /// <summary>
        /// The maps for internal constructs
        /// </summary>
        public static readonly Tuple<SignalOutput_Type, Ear>[] EarMap = new[]
                                                                            {
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.AirConductorLeft, Ear.Left),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.AirConductorRight, Ear.Right),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.AirConductorBinaural, Ear.Both),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.BoneConductorLeft, Ear.Left),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.BoneConductorRight, Ear.Right),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.BoneConductorBinaural, Ear.Both),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.FreeFieldLeft, Ear.Left),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.FreeFieldRight, Ear.Right),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.FreeFieldBinaural, Ear.Both),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.InsertPhoneLeft, Ear.Left),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.InsertPhoneRight, Ear.Right),
                                                                                new Tuple<SignalOutput_Type, Ear>(SignalOutput_Type.InsertPhoneBinaural, Ear.Both)
                                                                            };

        /// <summary>
        /// Maps each signal output to a conduction type by transducer family. Air and insert-phone
        /// outputs give Air, and free-field outputs give SoundField. Bone outputs give Bone for one
        /// ear but Forehead for binaural, which mirrors ToSignalOutputType turning a Forehead
        /// medium into BoneConductorBinaural for any ear.
        /// </summary>
        public static readonly Tuple<SignalOutput_Type, ConductionType>[] ConductionTypeMap = new[]
                                                                                                  {
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.AirConductorBinaural, ConductionType.Air),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.AirConductorLeft, ConductionType.Air),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.AirConductorRight, ConductionType.Air),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.BoneConductorBinaural, ConductionType.Forehead),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.BoneConductorLeft, ConductionType.Bone),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.BoneConductorRight, ConductionType.Bone),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.FreeFieldBinaural, ConductionType.SoundField),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.FreeFieldLeft, ConductionType.SoundField),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.FreeFieldRight, ConductionType.SoundField),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.InsertPhoneBinaural, ConductionType.Air),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.InsertPhoneLeft, ConductionType.Air),
                                                                                                      new Tuple<SignalOutput_Type, ConductionType>(SignalOutput_Type.InsertPhoneRight, ConductionType.Air)
                                                                                                  };

        /// <summary>
        /// Pairs hearing-instrument conditions with assist kinds. Aided1 appears with three assist
        /// values (Aided, HearingAid, CochlearImplant), and Unaided is paired with five conditions,
        /// so neither column is a unique key. Aided2 pairs only with the generic Aided value.
        /// </summary>
        public static readonly Tuple<HearingInstrumentCondition_Type, Assist>[] AssistMap = new[]
                                                                                                {
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.Aided1, Assist.Aided),
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.Aided1, Assist.HearingAid),
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.Aided1, Assist.CochlearImplant),
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.Aided2, Assist.Aided),
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.UnAided, Assist.Unaided),
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.NoCondition, Assist.Unaided),
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.Unknown, Assist.Unaided),
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.User1, Assist.Unaided),
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.User2, Assist.Unaided),
                                                                                                    new Tuple<HearingInstrumentCondition_Type,
                                                                                                        Assist>(HearingInstrumentCondition_Type.User3, Assist.Unaided)
                                                                                                };

        /// <summary>
        /// Maps Noah stimulus signal types to internal stimuli. AuxiliarySignal occurs in four
        /// pairs, with Recorded, ExtA, ExtB and AuxiliarySignal, so several internal stimuli share
        /// that one Noah type. Each of the other Noah types appears once.
        /// </summary>
        public static readonly Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType, Stimulus>[] StimulusMap = new[]
                                                                                                                           {
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.AuxiliarySignal, Stimulus.Recorded),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.AuxiliarySignal, Stimulus.ExtA),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.AuxiliarySignal, Stimulus.ExtB),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.Microphone, Stimulus.Mic),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.NarrowBandNoise,
                                                                                                                                       Stimulus.NarrowbandNoise),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.PureTone, Stimulus.Tone),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.SpeechNoise, Stimulus.SpeechNoise),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.Warble, Stimulus.WarbleTone),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.WhiteNoise, Stimulus.WhiteNoise),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.Unknown, Stimulus.Undefined),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied, Stimulus.NoSignalApplied),
                                                                                                                               new Tuple<AudioMetricMeasurementConditions_TypeStimulusSignalType,
                                                                                                                                   Stimulus>(AudioMetricMeasurementConditions_TypeStimulusSignalType.AuxiliarySignal,
                                                                                                                                       Stimulus.AuxiliarySignal)
                                                                                                                           };

        /// <summary>
        /// Reduces Noah point statuses to three completion results. Normal and AlwaysResponse count
        /// as Successful, and NoResponse stays NoResponse. Every other status, including Unknown,
        /// NotMeasurable and the user values, becomes NotTested, so the original status cannot be
        /// recovered from NotTested.
        /// </summary>
        public static readonly Tuple<PointStatus_Type, CompletionStatus>[] CompletionStatusMap = new[]
                                                                                                      {
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.Unknown, CompletionStatus.NotTested),
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.Normal, CompletionStatus.Successful),
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.AlwaysResponse, CompletionStatus.Successful),
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.NoResponse, CompletionStatus.NoResponse),
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.NotMeasurable, CompletionStatus.NotTested),
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.DidNotTest, CompletionStatus.NotTested),
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.CouldNotTest, CompletionStatus.NotTested),
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.User1, CompletionStatus.NotTested),
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.User2, CompletionStatus.NotTested),
                                                                                                          new Tuple<PointStatus_Type, CompletionStatus>(PointStatus_Type.User3, CompletionStatus.NotTested)
                                                                                                      };

        /// <summary>
        /// Gives the numeric frequency for each tone-average enum item, e.g. Item1000 gives 1000
        /// and Item12000 gives 12000. The eleven entries run in ascending order from 125 up to
        /// 16000.
        /// </summary>
        public static readonly Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1, int>[] FrequenciesForToneAverageMapper = new[]
                                                                                                           {
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item125, 125),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item250, 250),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item500, 500),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item750, 750),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item1000, 1000),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item2000, 2000),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item4000, 4000),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item6000, 6000),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item8000, 8000),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item12000, 12000),
                                                                                                               new Tuple<FrequenciesUsedForToneAverage_TypeLeftEar1,
                                                                                                                   int>(FrequenciesUsedForToneAverage_TypeLeftEar1.Item16000, 16000)
                                                                                                           };

        /// <summary>
        /// Maps speech-test auxiliary parameters to speech material. Mono- and multi-syllabic words
        /// both give Words, so the syllable count is carried separately by SyllabicMapper.
        /// ToAuxiliaryParameterType does the reverse by combining both values.
        /// </summary>
        public static readonly Tuple<AuxiliaryParameter_Type, SpeechMaterial>[] SpeechMaterialMapper = new[]
                                                                                                           {
                                                                                                               new Tuple<AuxiliaryParameter_Type,
                                                                                                                   SpeechMaterial>(AuxiliaryParameter_Type.SentenceMaterial, SpeechMaterial.Sentences),
                                                                                                               new Tuple<AuxiliaryParameter_Type,
                                                                                                                   SpeechMaterial>(AuxiliaryParameter_Type.MonoSyllabicWords, SpeechMaterial.Words),
                                                                                                               new Tuple<AuxiliaryParameter_Type,
                                                                                                                   SpeechMaterial>(AuxiliaryParameter_Type.MultiSyllabicWords, SpeechMaterial.Words),
                                                                                                               new Tuple<AuxiliaryParameter_Type,
                                                                                                                   SpeechMaterial>(AuxiliaryParameter_Type.Numerals, SpeechMaterial.Numbers),
                                                                                                           };

        /// <summary>
        /// Supplies the syllable count that SpeechMaterialMapper drops for word lists. Only the two
        /// word parameters have entries; sentences and numerals have none here.
        /// </summary>
        public static readonly Tuple<AuxiliaryParameter_Type, Syllabic>[] SyllabicMapper = new[]
                                                                                               {
                                                                                                   new Tuple<AuxiliaryParameter_Type,
                                                                                                       Syllabic>(AuxiliaryParameter_Type.MonoSyllabicWords, Syllabic.Single),
                                                                                                   new Tuple<AuxiliaryParameter_Type,
                                                                                                       Syllabic>(AuxiliaryParameter_Type.MultiSyllabicWords, Syllabic.Multiple),
                                                                                               };

        /// <summary>
        /// Gives the Noah transducer name for each transducer type; only HDA200, EARTONE3A, B71,
        /// TDH50 and IP30 get a name and all others map to string.Empty. Those names are ones the
        /// transducer checks behind ToSignalOutputType look for, and an empty name makes that
        /// method fall back to the conduction type. The constants declared further down can be used
        /// here because const values are fixed at compile time, unlike static readonly fields,
        /// which are initialised in textual order.
        /// </summary>
        public static readonly Tuple<Transducer_Type, string>[] TransducerTypesMapper = new[]
                                                                                      {
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.Unknown, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.NoTransducerType, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.TDH39, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.HDA200, TransducerHda200String),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.EARTONE3A, TransducerEar3AString),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.DT48, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.TDH39, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.B71, TransducerB71String),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.B72, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.Beoton, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.Holmberg, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.User1, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.User2, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.User3, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.EARTONE5A, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.Eartone3AABR, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.TDH50, TransducerTdh50String),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.IP30, TransducerIp30String),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.DD45, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.B81, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.DD65, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.Holmco_PD81, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.Holmco_PD95, string.Empty),
                                                                                          new Tuple<Transducer_Type, string>(Transducer_Type.HDA280, string.Empty)
                                                                                      };

        /// <summary>
        /// Collapses aided-solution kinds into assist values. None and EarOccluded become Unaided,
        /// an acoustic hearing aid becomes HearingAid and a cochlear implant becomes
        /// CochlearImplant. The remaining bone and implant solutions all become the generic Aided.
        /// </summary>
        public static readonly Tuple<AidedSolutions_Type, Assist>[] AidedSolutionsTypesMapper = new[]
                                                                                            {
                                                                                                new Tuple<AidedSolutions_Type, Assist>(AidedSolutions_Type.None, Assist.Unaided),
                                                                                                new Tuple<AidedSolutions_Type, Assist>(AidedSolutions_Type.EarOccluded,
                                                                                                    Assist.Unaided),
                                                                                                new Tuple<AidedSolutions_Type, Assist>(AidedSolutions_Type.AcousticHearingAid,
                                                                                                    Assist.HearingAid),
                                                                                                new Tuple<AidedSolutions_Type, Assist>(AidedSolutions_Type.BoneConductionHearingAid,
                                                                                                    Assist.Aided),
                                                                                                new Tuple<AidedSolutions_Type, Assist>(AidedSolutions_Type.BoneAnchoredHearingAid,
                                                                                                    Assist.Aided),
                                                                                                new Tuple<AidedSolutions_Type, Assist>(AidedSolutions_Type.CochlearImplant,
                                                                                                    Assist.CochlearImplant),
                                                                                                new Tuple<AidedSolutions_Type, Assist>(AidedSolutions_Type.ElectroacousticStimulation,
                                                                                                    Assist.Aided),
                                                                                                new Tuple<AidedSolutions_Type, Assist>(AidedSolutions_Type.MiddleEarImplant,
                                                                                                    Assist.Aided),
                                                                                                new Tuple<AidedSolutions_Type, Assist>(AidedSolutions_Type.AuditoryBrainstemImplant,
                                                                                                    Assist.Aided)
                                                                                            };

        #region Noah equivalency constants

        /// <summary>
        /// Exact names for free-field transducers. IsFreeFieldTransducer compares against these
        /// with whole-string equality, not with the Contains test the other families use.
        /// </summary>
        private const string TransducerFreeFieldLineString = "FreeFieldLine";
        private const string TransducerFreeFieldPowerString = "FreeFieldPower";
        /// <summary>
        /// EAR3A and IP30 mark insert phones in IsInsertPhoneTransducer, and they are also the
        /// names TransducerTypesMapper emits for EARTONE3A and IP30.
        /// </summary>
        private const string TransducerEar3AString = "EAR3A";
        private const string TransducerIp30String = "IP30";
        /// <summary>
        /// B71 and B81 mark bone conductors in IsBoneConductorTransducer; of the two, only B71 is
        /// emitted by TransducerTypesMapper.
        /// </summary>
        private const string TransducerB71String = "B71";
        private const string TransducerB81String = "B81";
        /// <summary>
        /// TDH50, HDA200 and HDA300 mark air-conductor headphones in IsAirConductorTransducer.
        /// TDH50 and HDA200 are emitted by TransducerTypesMapper, while HDA300 is only recognised.
        /// </summary>
        private const string TransducerTdh50String = "TDH50";
        private const string TransducerHda200String = "HDA200";
        private const string TransducerHda300String = "HDA300";
        /// <summary>
        /// Not a transducer family of its own. The first ToSignalOutputType overload looks for it,
        /// ignoring case, inside the transducer name to decide whether a masked measurement counts
        /// as binaural.
        /// </summary>
        private const string TransducerForeheadString = "Forehead";
        #endregion
        #region custom mapping methods

        /// <summary>
        /// Calculate the Noah SignalOutput_Type from IXTADOR constructs.
        /// </summary>
        /// <param name="ear"></param>
        /// <param name="transducer"></param>
        /// <param name="transmissionMedium"></param>
        /// <param name="purpose">HL, MCL or UCL</param>
        /// <param name="hasMaskedPoints"></param>
        public static SignalOutput_Type ToSignalOutputType(Ear ear, string transducer, ConductionType transmissionMedium, GaldaLin.GaldaLin.Domain.Model.MeasurementType purpose = null, bool hasMaskedPoints = false)
        {
            // Binaural when the purpose is one of the three bilateral measurement types, or when
            // the transducer name contains Forehead in any case and masked points exist. Because
            // && binds tighter than ||, the Forehead name alone is not enough: "Forehead" with a
            // null purpose and hasMaskedPoints false gives false, and with hasMaskedPoints true
            // gives true. A null purpose or a null transducer just turns off its own side of the
            // test.
            var isBinaural = purpose != null &&
                ObjectUtil.EqualsOneOf(purpose, GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevelBilateral, GaldaLin.GaldaLin.Domain.Model.MeasurementType.MostComfortableLevelBilateral, GaldaLin.GaldaLin.Domain.Model.MeasurementType.UncomfortableLevelBilateral) ||
                transducer != null && transducer.ToLower().Contains(TransducerForeheadString.ToLower()) && hasMaskedPoints;
            // The ear is passed on unchanged; once isBinaural is true, the other overload no
            // longer looks at it.
            return ToSignalOutputType(ear, transducer, transmissionMedium, isBinaural);
        }

        /// <summary>
        /// Calculate the Noah SignalOutputType from IXTADOR constructs.
        /// </summary>
        /// <param name="ear"></param>
        /// <param name="transducer"></param>
        /// <param name="transmissionMedium"></param>
        /// <param name="isBinaural"></param>
        public static SignalOutput_Type ToSignalOutputType(Ear ear, string transducer, ConductionType transmissionMedium, bool isBinaural)
        {
            // Stays Unknown only when the ear is none of Left, Right or Both and the call is not
            // binaural. Every branch that runs starts from its air-conductor output.
            SignalOutput_Type outputType = SignalOutput_Type.Unknown;

            // The Right and Left branches run only for non-binaural calls, and the Both branch
            // runs for Ear.Both or for any binaural call. So at most one branch assigns a result.
            if (Equals(ear, Ear.Right) && !isBinaural)
            {
                outputType = SignalOutput_Type.AirConductorRight;

                // A transducer name takes precedence: when one is given, the conduction type is
                // never consulted. If no name check then matches, the air-conductor default stays.
                if (!string.IsNullOrEmpty(transducer))
                {
                    // Checks run in a fixed order, free field, then insert phone, then bone, then
                    // air, and the first match wins; e.g. "IP30" gives InsertPhoneRight. A match
                    // in the last check gives the same value as the default.
                    if (IsFreeFieldTransducer(transducer))
                        outputType = SignalOutput_Type.FreeFieldRight;
                    else if (IsInsertPhoneTransducer(transducer))
                        outputType = SignalOutput_Type.InsertPhoneRight;
                    else if (IsBoneConductorTransducer(transducer))
                        outputType = SignalOutput_Type.BoneConductorRight;
                    else if (IsAirConductorTransducer(transducer))
                        outputType = SignalOutput_Type.AirConductorRight;
                }
                else if (transmissionMedium != null)
                {
                    // With no transducer name, the medium decides. Bone and SoundField give
                    // right-ear outputs, and Forehead gives BoneConductorBinaural although one ear
                    // was asked for. Air, or any other value, keeps AirConductorRight.
                    if (transmissionMedium.Equals(ConductionType.Bone))
                        outputType = SignalOutput_Type.BoneConductorRight;
                    else if (transmissionMedium.Equals(ConductionType.SoundField))
                        outputType = SignalOutput_Type.FreeFieldRight;
                    else if (transmissionMedium.Equals(ConductionType.Forehead))
                        outputType = SignalOutput_Type.BoneConductorBinaural;
                }
            }

            // Mirror of the right-ear branch using left-ear outputs; e.g. ConductionType.Bone with
            // no transducer name gives BoneConductorLeft.
            if (Equals(ear, Ear.Left) && !isBinaural)
            {
                outputType = SignalOutput_Type.AirConductorLeft;

                if (!string.IsNullOrEmpty(transducer))
                {
                    if (IsFreeFieldTransducer(transducer))
                        outputType = SignalOutput_Type.FreeFieldLeft;
                    else if (IsInsertPhoneTransducer(transducer))
                        outputType = SignalOutput_Type.InsertPhoneLeft;
                    else if (IsBoneConductorTransducer(transducer))
                        outputType = SignalOutput_Type.BoneConductorLeft;
                    else if (IsAirConductorTransducer(transducer))
                        outputType = SignalOutput_Type.AirConductorLeft;
                }
                else if (transmissionMedium != null)
                {
                    // Forehead again gives the binaural bone output, matching ConductionTypeMap's
                    // pairing of BoneConductorBinaural with Forehead.
                    if (transmissionMedium.Equals(ConductionType.Bone))
                        outputType = SignalOutput_Type.BoneConductorLeft;
                    else if (transmissionMedium.Equals(ConductionType.SoundField))
                        outputType = SignalOutput_Type.FreeFieldLeft;
                    else if (transmissionMedium.Equals(ConductionType.Forehead))
                        outputType = SignalOutput_Type.BoneConductorBinaural;
                }
            }

            // The non-short-circuit | on two bools gives the same result as ||. This branch runs
            // whatever the ear once the call is binaural; e.g. Ear.Left with isBinaural true lands
            // here.
            if (Equals(ear, Ear.Both) | isBinaural)
            {
                // Binaural default, kept when there is no recognised transducer name and no Bone,
                // SoundField or Forehead medium.
                outputType = SignalOutput_Type.AirConductorBinaural;

                if (!string.IsNullOrEmpty(transducer))
                {
                    // Both the FreeFieldLine and FreeFieldPower names are recognised as free
                    // field here, as for the single-ear cases.
                    if (IsFreeFieldTransducer(transducer))
                        outputType = SignalOutput_Type.FreeFieldBinaural;
                    else if (IsInsertPhoneTransducer(transducer))
                        outputType = SignalOutput_Type.InsertPhoneBinaural;
                    else if (IsBoneConductorTransducer(transducer))
                        outputType = SignalOutput_Type.BoneConductorBinaural;
                    else if (IsAirConductorTransducer(transducer))
                        outputType = SignalOutput_Type.AirConductorBinaural;
                }
                else if (transmissionMedium != null)
                {
                    // In the binaural branch, Bone and Forehead both give BoneConductorBinaural.
                    if (transmissionMedium.Equals(ConductionType.Bone))
                        outputType = SignalOutput_Type.BoneConductorBinaural;
                    else if (transmissionMedium.Equals(ConductionType.SoundField))
                        outputType = SignalOutput_Type.FreeFieldBinaural;
                    else if (transmissionMedium.Equals(ConductionType.Forehead))
                        outputType = SignalOutput_Type.BoneConductorBinaural;
                }
            }

            // Unknown comes back only when no branch ran, e.g. a null ear with isBinaural false,
            // because the static Equals returns false for null against any Ear value.
            return outputType;
        }

        /// <summary>
        /// Whole-string, case-sensitive match. The static object.Equals defers to string equality,
        /// which compares characters ordinally, so "freefieldline" or "FreeFieldLine 1" does not
        /// match.
        /// </summary>
        private static bool IsFreeFieldTransducer(string transducer)
        {
            return Equals(transducer, TransducerFreeFieldLineString) ||
                    Equals(transducer, TransducerFreeFieldPowerString);
        }

        /// <summary>
        /// Uses StringUtil.Contains rather than the exact equality of IsFreeFieldTransducer, so
        /// that helper's matching rules decide which names count. This check runs second in
        /// ToSignalOutputType, after free field.
        /// </summary>
        private static bool IsInsertPhoneTransducer(string transducer)
        {
            return StringUtil.Contains(transducer, TransducerEar3AString)
                    || StringUtil.Contains(transducer, TransducerIp30String);
        }

        /// <summary>
        /// True for names matched against B71 or B81. It runs after the free-field and insert-phone
        /// checks, so those take priority for a name that would satisfy more than one.
        /// </summary>
        private static bool IsBoneConductorTransducer(string transducer)
        {
            return StringUtil.Contains(transducer, TransducerB71String) || StringUtil.Contains(transducer, TransducerB81String);
        }

        /// <summary>
        /// Recognises TDH50, HDA200 and HDA300 names. A match gives the same air-conductor output
        /// each branch of ToSignalOutputType already starts from.
        /// </summary>
        private static bool IsAirConductorTransducer(string transducer)
        {
            return StringUtil.Contains(transducer, TransducerTdh50String) || StringUtil.Contains(transducer, TransducerHda200String) ||
                   StringUtil.Contains(transducer, TransducerHda300String);
        }

        /// <summary>
        /// Compares the output with the four binaural values listed; Unknown and the single-ear
        /// outputs are not among them.
        /// </summary>
        public static bool IsBinaural(SignalOutput_Type outputType)
        {
            return ObjectUtil.EqualsOneOf(outputType, SignalOutput_Type.AirConductorBinaural,
                        SignalOutput_Type.BoneConductorBinaural, SignalOutput_Type.FreeFieldBinaural,
                        SignalOutput_Type.InsertPhoneBinaural);
        }

        /// <summary>
        /// Calculate the Noah AuxiliaryParameter_Type from IXTADOR constructs.
        /// </summary>
        /// <param name="speechMaterial"></param>
        /// <param name="syllabic"></param>
        public static AuxiliaryParameter_Type ToAuxiliaryParameterType(GaldaLin.Domain.Model.SpeechMaterial speechMaterial, GaldaLin.Domain.Model.Syllabic syllabic)
        {
            // The result is Unknown for a null material, for Words without a usable syllabic
            // value, and for any material other than Words, Sentences or Numbers.
            AuxiliaryParameter_Type outputType = AuxiliaryParameter_Type.Unknown;

            if (speechMaterial == null)
                return outputType;

            // Words needs a non-null syllabic to map. Words with a null syllabic fails this test
            // and then also fails the Sentences and Numbers tests below, so it ends as Unknown;
            // (Words, Multiple), for example, gives MultiSyllabicWords.
            if (speechMaterial.Equals(GaldaLin.Domain.Model.SpeechMaterial.Words) && syllabic != null)
            {
                if (syllabic.Equals(GaldaLin.Domain.Model.Syllabic.Single))
                    outputType = AuxiliaryParameter_Type.MonoSyllabicWords;
                else if (syllabic.Equals(GaldaLin.Domain.Model.Syllabic.Multiple))
                    outputType = AuxiliaryParameter_Type.MultiSyllabicWords;
            }
            else if (speechMaterial.Equals(GaldaLin.Domain.Model.SpeechMaterial.Sentences))
                outputType = AuxiliaryParameter_Type.SentenceMaterial;
            else if (speechMaterial.Equals(GaldaLin.Domain.Model.SpeechMaterial.Numbers))
                outputType = AuxiliaryParameter_Type.Numerals;

            return outputType;
        }

        /// <summary>
        /// Calculate the Noah SpeechThreshold_Type from IXTADOR constructs.
        /// </summary>
        /// <param name="speechMeasure"></param>
        public static SpeechThreshold_Type ToSpeechThresholdType(GaldaLin.Domain.ModelEntities.SpeechMeasure speechMeasure)
        {
            // Any measurement other than a detection or a reception threshold gives NotUsed.
            var outputType = SpeechThreshold_Type.NotUsed;

            // speechMeasure and its SpeechMeasurement are used without a null check, so the caller
            // must supply both.
            if (speechMeasure.SpeechMeasurement.Equals(GaldaLin.Domain.Model.SpeechMeasurement.SpeechDetectionThreshold))
                outputType = SpeechThreshold_Type.SDT;
            else if (speechMeasure.SpeechMeasurement.Equals(GaldaLin.Domain.Model.SpeechMeasurement.SpeechReceptionThreshold))
                outputType = SpeechThreshold_Type.SRT;

            return outputType;
        }

        /// <summary>
        /// Gets a list of tests completed on the source HIMSAAudiometricStandard
        /// </summary>
        /// <param name="noahSession">The Noah session to process</param>
        /// <param name="createDate">The file create date of the source HIMSAAudiometricStandard</param>
        public static List<Test> GetTests(HIMSAAudiometricStandard noahSession, DateTime createDate)
        {
            // Counts as empty only when every listed audiogram, each level array and WeberPoints
            // are all null; an empty but non-null array counts as present.
            var audiometryIsEmpty = NoahSessionAudiometryTestsAreEmpty(noahSession);
            // A null return, not an empty list, means there is nothing to convert. A session that
            // passes this test can still give an empty list when every extractor finds nothing, so
            // callers must handle both cases.
            if (audiometryIsEmpty && noahSession.SupplementaryData == null)
                return null;

            var suiteTests = new List<Test>();

            //  pure-tone, speech discrimination, speech SRT, speech mcl & speech ucl tests
            if (!audiometryIsEmpty)
            {
                // Pure-tone tests are added first, then at most one speech test; a null speech
                // result is dropped rather than added.
                suiteTests.AddRange(NoahToSuitePureTone.ExtractAudiometry(noahSession));
                var speech = NoahToSuiteSpeech.ExtractSpeech(noahSession);
                if (speech != null)
                    suiteTests.Add(speech);
            }

            //  Weber test
            if (noahSession.WeberPoints != null && noahSession.WeberPoints.Length > 0)
            {
                // Runs only for a non-empty WeberPoints array. A session holding only Weber points
                // is not empty by NoahSessionAudiometryTestsAreEmpty, so the pure-tone and speech
                // extractors above also run for it.
                var suiteWeberTest = NoahToSuitePureTone.ExtractWeberTest(noahSession);
                if (suiteWeberTest != null)
                    suiteTests.Add(suiteWeberTest);
            }

            //  ACT test
            if (noahSession.SupplementaryData != null)
            {
                // Supplementary data is checked independently of the audiometry test, so a session
                // with only supplementary data still returns a list, which is empty if the ACT
                // extractor gives null.
                var actTest = NoahToSuiteSpeech.ExtractACTTest(noahSession);
                if (actTest != null)
                    suiteTests.Add(actTest);
            }

            //  update the creation dates
            foreach (var test in suiteTests)
            {
                // Every test gets the file's creation date, replacing any date the extractors set.
                // This loop must come after all the Add calls so that every collected test is
                // stamped.
                test.CreationDate = createDate;
            }

            return suiteTests;
        }

        private static bool NoahSessionAudiometryTestsAreEmpty(HIMSAAudiometricStandard noahSession)
        {
            // A null session throws here, before GetTests does anything else. WeberPoints is part
            // of this test even though GetTests also handles Weber points in a separate step.
            return noahSession.ToneThresholdAudiogram == null &&
                    noahSession.SpeechDiscriminationAudiogram == null &&
                        noahSession.SpeechReceptionThresholdAudiogram == null &&
                            noahSession.SpeechMostComfortableLevel == null &&
                                noahSession.SpeechUncomfortableLevel == null &&
                                    noahSession.MostComfortableLevel == null &&
                                        noahSession.UncomfortableLevel == null &&
                                            noahSession.WeberPoints == null;
        }

        /// <summary>
        /// Create a Noah HIMSAAudiometricStandard from a Suite ISession
        /// </summary>
        /// <param name="suiteSession">The Suite ISession to convert</param>
        public static HIMSAAudiometricStandard CreateHimsaAudiometricStandard(ISession<Test> suiteSession)
        {
            //  Sessions recorded on an AudioStar Pro 2 or Pello 2 are exported using the ASP2 converter

            var isAsp2Session = false;
            // Only the first Audiometry test found decides the export path; any later tests do not
            // change the choice.
            var audSessions = suiteSession.FindTests<GaldaLin.Domain.ModelEntities.Audiometry>();
            if (audSessions != null && audSessions.Count > 0)
            {
                // The static object.Equals is used, so a null OriginatingAudiometer simply gives
                // false and the session takes the direct path.
                isAsp2Session = Equals(audSessions[0].OriginatingAudiometer, GaldaLin.Domain.Model.AudiometerType.AudioStarPro2) ||
                    Equals(audSessions[0].OriginatingAudiometer, GaldaLin.Domain.Model.AudiometerType.Pello2);
            }

            if (isAsp2Session)
            {
                //  Do export of EvnoVik using ASP2 converter
                var deviceAudSession = suiteSession.SpiritIIAudData?.DeviceAudSession;

                // On the device path the whole Noah model is built from the raw device session,
                // not from the suite tests. deviceAudSession is null when SpiritIIAudData is null,
                // and the converter receives it as it is.
                var converter = new ShelbyToNoahConverter();
                var session = converter.CreateHimsaAudiometricStandard(deviceAudSession);

                // ACT data is attached only when the suite session contains an ACT test and the
                // device session carries ACT data; otherwise SupplementaryData keeps whatever the
                // converter produced.
                if (suiteSession.FindTest<GaldaLin.Domain.ModelEntities.AcousticContrastThresholdTest>() != null)
                {
                    var actData = suiteSession?.SpiritIIAudData.DeviceAudSession?.AudData?.ACTData;
                    if (actData != null)
                    {
                        // Device name, firmware version and serial each come from a null-tolerant
                        // chain, so any of them may reach ExtractACT as null.
                        var deviceName = suiteSession?.SpiritIIAudData.DeviceAudSession?.DeviceInfo?.DeviceName;
                        var firmwareVersion = suiteSession?.SpiritIIAudData.DeviceAudSession?.DeviceInfo?.FirmwareVersion;
                        var serial = suiteSession?.SpiritIIAudData.DeviceAudSession?.DeviceInfo?.Serial;
                        session.SupplementaryData = ShelbyToNoahConverter.ExtractACT(actData, deviceName, firmwareVersion, serial);
                    }
                }

                // The device path returns here, so none of the per-test exporters below run for
                // these sessions.
                return session;
            }

            //  Otherwise convert the suite tests directly

            var pureToneExporter = SuiteToNoahPureTone.PureToneTests(suiteSession);
            // Each exporter collects one kind of result from the suite session, and each result is
            // turned into an array with ToArray for the model properties below.
            var mclExporter = SuiteToNoahPureTone.ExtractMclTests(suiteSession);
            var uclExporter = SuiteToNoahPureTone.ExtractUclTests(suiteSession);
            var speechSrtExporter = SuiteToNoahSpeech.ExtractSrt(suiteSession);
            var speechDiscExporter = SuiteToNoahSpeech.ExtractWrs(suiteSession);
            var speechMclExporter = SuiteToNoahSpeech.ExtractMcl(suiteSession);
            var speechUclExporter = SuiteToNoahSpeech.ExtractUcl(suiteSession);

            // Only these properties are filled on the direct path; all others, including
            // SupplementaryData and WeberPoints, keep their default values.
            return new HIMSAAudiometricStandard
            {
                ToneThresholdAudiogram = pureToneExporter.ToArray(),
                MostComfortableLevel = mclExporter.ToArray(),
                UncomfortableLevel = uclExporter.ToArray(),
                ToneNotes = SuiteToNoahPureTone.GetNotes(suiteSession),
                SpeechReceptionThresholdAudiogram = speechSrtExporter.ToArray(),
                SpeechDiscriminationAudiogram = speechDiscExporter.ToArray(),
                SpeechMostComfortableLevel = speechMclExporter.ToArray(),
                SpeechUncomfortableLevel = speechUclExporter.ToArray(),
                SpeechNotes = SuiteToNoahSpeech.GetNotes(suiteSession),
                FrequenciesUsedForToneAverage = SuiteToNoahPureTone.ExtractPtaFrequencies(suiteSession.FindSessionInfo<GaldaLin.Domain.ModelEntities.AudiometrySessionInfo>())
            };
        }

        /// <summary>
        /// Writes the model straight into an XmlDocument through the navigator's appending writer.
        /// The appended nodes are committed only when that writer is closed, so the using block
        /// must end before the document is returned.
        /// </summary>
        public static XmlDocument Serialize(HIMSAAudiometricStandard session)
        {
            var doc = new XmlDocument();
            using (var w = doc.CreateNavigator().AppendChild())
            {
                // A new serializer is built for each call. Deserialize uses the same root type, so
                // a document produced here can be read back there.
                var serial = new XmlSerializer(typeof(HIMSAAudiometricStandard));
                serial.Serialize(w, session);
            }
            return doc;
        }

        public static HIMSAAudiometricStandard Deserialize(byte[] data)
        {
            // A null byte array makes MemoryStream throw ArgumentNullException. Both the stream
            // and the reader are disposed when the method returns, including when deserialisation
            // throws.
            using (var ms = new MemoryStream(data))
            using (var xr = XmlReader.Create(ms))
            {
                var serializer = new XmlSerializer(typeof (HIMSAAudiometricStandard));
                // Malformed XML, or a root element that does not match the type, makes
                // XmlSerializer.Deserialize throw InvalidOperationException.
                return (HIMSAAudiometricStandard) serializer.Deserialize(xr);
            }
        }

        public static byte [] GetBlob(HIMSAAudiometricStandard session)
        {
            // OuterXml flattens the whole document, root element included, into one string, which
            // is then encoded. Passing these bytes to Deserialize reads the model back, so GetBlob
            // and Deserialize form a round trip through bytes.
            var text = Serialize(session).OuterXml;
            // UTF-8 without a byte order mark, which is what the reader in Deserialize assumes
            // when the bytes carry no other encoding information.
            return Encoding.UTF8.GetBytes(text);
        }

        #endregion
    }
}
