/*
 * Input types numbered -1 to 8, with a single CD and a single MIC member.
 */
namespace AUDCommonCE.Enums
{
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
      TEN_Noise = 8
    }
}
