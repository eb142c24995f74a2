using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace EvnoVik
{
   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum EarSide
   {
      Both = 0,
      Left = 1,
      Right = 2,
      Unknown = 3
   }

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum GenderType
   {
      Unknown = 0,
      Male,
      Female,
      Unspecified
   };

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum HearingCondition
   {
      Unknown = 0,
      NoCondition,
      Aided,
      Unaided
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum HearingConditionDevice
   {
      Unknown = 0,
      NoCondition,
      Aided,
      Unaided,
      CochlearImplant,
      Unmasked,
      HearingAidNotTested,
      CochlearImplantNotTested,
      NotTested,
      Aided1,
      Aided2,
      HearingAidComparedWithCI
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum PointStatus
   {
      Unknown = 0,
      Normal = 1,
      NoResponse = 2,
      DidNotTest = 3,
      Unassigned = 4,
      UnassignedNoResponse = 5,
      WeberLeft = 6,
      WeberRight = 7,
      WeberLeftRight = 8,
      NonTestEarOccluded = 9,
      NonTestEarOccludedNoResponse = 10,
      BelowLimit = 11,
      RevCompleted = 12,
      BekesyCompleted = 13,
      WaveFormCompleted = 14,
      Manual = 15,
      NotCompleted = 16,
      AboveLimit = 17
   }

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum SignalType
   {
      Unknown = 0,
      NoSignalApplied,
      PureTone,
      NarrowBandNoise,
      SpeechNoise,
      WhiteNoise,
      AuxiliarySignal,
      Microphone,
      Recorded,
      ExternalA,
      ExternalB
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum SignalTypeDevice
   {
      Unknown = 0,
      NoSignalApplied,
      PureTone,
      NarrowBandNoise,
      SpeechNoise,
      WhiteNoise,
      AuxiliarySignal,
      Wavefile,
      Microphone,
      TEN_Noise,
      PediatricNoise,
      Aux2
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum SignalPresentationType
   {
      Unknown = 0,
      Steady,
      FM,
      Pulsed,
      FMPulsed,
      Gated
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum SiteOfLesion
   {
      Undefined = 0,
      Conductive,
      Sensorineural,
      Mixed,
      SensorineuralOrMixed
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum SpeechType
   {
      Unknown = 0,
      MonoSyllabicWords,
      MultiSyllabicWords,
      Numbers,
      Sentences,
      Multiple,
      Spondees
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum Severity
   {
      Normal,
      [XmlEnum("Normal-Mild")]
      NormalMild,
      [XmlEnum("Normal-Moderate")]
      NormalModerate,
      [XmlEnum("Normal-Severe")]
      NormalSevere,
      Mild,
      [XmlEnum("Mild-Moderate")]
      MildModerate,
      [XmlEnum("Mild-Normal")]
      MildNormal,
      [XmlEnum("Mild-Severe")]
      MildSevere,
      Moderate,
      [XmlEnum("Moderate-Mild")]
      ModerateMild,
      [XmlEnum("Moderate-Normal")]
      ModerateNormal,
      [XmlEnum("Moderate-Severe")]
      ModerateSevere,
      Profound,
      [XmlEnum("Profound-Severe")]
      ProfoundSevere,
      Severe,
      [XmlEnum("Severe-Mild")]
      SevereMild,
      [XmlEnum("Severe-Moderate")]
      SevereModerate,
      [XmlEnum("Severe-Normal")]
      SevereNormal,
      [XmlEnum("Severe-Profound")]
      SevereProfound
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum TransducerType
   {
      Undefined = 0,
      Phone,
      Bone,
      Speaker,
      Insert,
      HFPhone
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum SignalOutputType
   {
      Unknown = 0,
      NoSignalOutput,
      AirConductor,
      BoneConductor,
      BoneMastoidConductor,
      FreeField,
      InsertPhone
   } ;

   [Serializable]
   [GeneratedCode("System.Xml", "4.8.9037.0")]
   [XmlRoot(Namespace = "", IsNullable = false)]
   public enum SignalOutputTypeDevice
   {
      Unknown = 0,
      NoSignalOutput,
      AirConductor,
      BoneConductor,
      FreeField,
      InsertPhone,
      BoneConductorForehead,
      Closed,
      Stereo,
      AirWithMasking,
      AirWithoutMasking,
      BoneWithMasking,
      BoneWithoutMasking,
      InsertForeground,
      InsertHeadphone
   } ;
}
