/*
 * Declares small enumerations for placing pure-tone symbols: overlap kinds, rules for masked and
 * unmasked points sharing a curve, secondary symbol usage and symbol conduction types.
 */
namespace EvnoVik
{
   public enum OverlapType
   {
      /// <summary>
      /// The values are distinct powers of two, so combinations made with bitwise OR can be tested
      /// bit by bit.
      /// </summary>
      NoOverlap = 1,
      SameSide = 2,
      OtherSide = 4,
      SameKindSameSide = 8,
      SameKindOtherSide = 16,
   }

   public enum CohabitRulesOnCurve
	{
		CohabitMaskedAndUnmasked = 0,
		MaskedOnly = 1,
		UnmaskedOnly = 2
  }

   public enum SecondarySymbolUsage
   {
      DontUseSecondary = 0,
      UseSecondary = 1,
      UsingSecondaryButHideIt = 2
   }

   public enum SymbolConductionTypes
   {
      UnDefined = 0,
      Phone = 1,
      HFPhone = 2,
      InsertPhone = 3,
      BC = 4,
      BCForehead = 5,
      FF = 6,
      FFAided = 7,
      FFCI = 8
   }
}
