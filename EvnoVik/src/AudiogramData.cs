/*
 * Defines integer-backed enumerations for audiogram measurement settings and results: conditions,
 * conduction and input types, pulse modes, measurement kinds, ear sides, speech material and
 * threshold statuses. Most of them start with an Undefined member set to -1, so the first real
 * member gets 0.
 */
using System;

namespace EvnoVik
{       
    public enum ThCondition
    {
        /// <summary>
        /// Undefined is -1, so implicit numbering makes Unaided 0, HearingAid 1 and CochlearImplant
        /// 2.
        /// </summary>
        Undefined = -1,
        Unaided,
        HearingAid,
        CochlearImplant
    }

   public enum ConductionTypes
   {
      AC = 0,
      BC = 1,
      FF = 2,
      IP = 3,
      /// <summary>
      /// None is 4, placed between IP and HiFreqPhone rather than last, and this enum has no -1
      /// member, so a stored 4 means None.
      /// </summary>
      None = 4,
      HiFreqPhone = 5,
      BCForeHead = 6
   }

   public enum InputTypes
   {
      Undefined = -1,
      Tone = 0,
      WarbleTone = 1,
      NB = 2,
      WN = 3,
      SN = 4,
      CD = 5,
      MIC = 6,
      Wavefile = 7,
      TEN_Noise = 8,
      IP = 9,
      InsertPhone = 10
   }

   public enum PulseType
   {
      Multi = 0,
      Single = 1,
      Continuous = 2,
      FM = 3
   }

   public enum SubMeasurementTypes
   {
      Undefined = -1,
      HL = 0,
      MCL = 1,
      UCL = 2,
      TT = 3,
      WR1 = 4,
      WR2 = 5,
      WR3 = 6,
      TENNoise = 7,
      MCLBlack = 8,
      UCLBlack = 9,
      HlSpeakerBilateral = 10,
      Tinn = 11,
      TinnBlack = 12
   }

   public enum ToneMeasurementTypes
   {
      Undefined = -1,
      HL = 0,
      MCL = 1,
      UCL = 2,
      Tinn = 3
   }

   public enum IXTADORSpeechMeasurementTypes
   {
      Undefined = -1,
      SRT = 0,
      SDT = 1,
      WRS = 2,
      SRS = 3,
      MCL = 4,
      UCL = 5,
      WRSS = 6,
      WRSM = 7,
      QuickSin = 8,
      SRSA = 9,
      BKBSIN = 10
   }

   public enum SpiritI_EarSide
   {
      /// <summary>
      /// In EarSide, Both is 0, Left 1 and Right 2, while here Right is 0 and Left 1, so casting
      /// one enum's number into the other mixes up the sides.
      /// </summary>
      Undefined = -1,
      Right = 0,
      Left = 1,
      Both = 2
   }

   public enum SpiritI_WaveSpeechType
   {
      Undefined = -1,
      Numbers = 0,
      Words = 1,
      Sentences = 2,
      QuickSIN = 3,
      BkbSIN = 4,
      Amtas = 5
   }

   public enum SpiritI_WaveSpeechSyllabicTypes
   {
      Undefined = -1,
      Multi = 0,
      Single = 1
   }

   public enum ThresholdStatus
   {
      Undefined = -1,
      Heard = 0,
      NotHeard = 1,
      NoReaction = 2,
      HeardCenter = 3,
      HeardRight = 4,
      HeardLeft = 5,
      CouldNotTest = 6,
      DidNotTest = 7
   }
}
