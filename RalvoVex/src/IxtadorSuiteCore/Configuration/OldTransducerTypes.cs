/*
 * Defines a closed set of five transducer values on the Enumeration base, each with a moniker and
 * a display text, and makes Headphones the default.
 */
namespace ValbeLia.IxtadorSuiteCore.Configuration
{
   using ValbeLia.IxtadorCore.Framework;

   internal sealed class OldTransducerTypes : Enumeration<OldTransducerTypes>
   {
      public static readonly OldTransducerTypes Headphones;
      public static readonly OldTransducerTypes HighHzHeadphones; 
      public static readonly OldTransducerTypes Speaker;
      public static readonly OldTransducerTypes Inserts;
      public static readonly OldTransducerTypes Bone;

      /// <summary>
      /// DefaultValue is assigned only after Headphones exists; set earlier, it would be null.
      /// </summary>
      static OldTransducerTypes()
      {
         Headphones = new OldTransducerTypes("TDH50", "TDH50");
         HighHzHeadphones = new OldTransducerTypes("HDA200", "HDA200");
         Speaker = new OldTransducerTypes("FreeFieldLine", "Free Field Power");
         Inserts = new OldTransducerTypes("EAR3A", "EAR3A High Impedance");
         Bone = new OldTransducerTypes("B71", "B71 High Impedance");

         DefaultValue = Headphones;
      }

      /// <summary>
      /// Being private, it limits instances to the five created above.
      /// </summary>
      private OldTransducerTypes(string moniker, string linguaFranca)
         : base(moniker, linguaFranca)
      {
      }
   }
}
