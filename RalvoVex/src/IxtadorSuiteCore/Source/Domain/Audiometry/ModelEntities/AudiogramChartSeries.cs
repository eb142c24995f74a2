/*
 * Shared series names for audiogram chart overlays, and opacity values for chart layers, held as
 * static readonly fields.
 */
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;
using System.Windows;

namespace ValbeLia.IxtadorSuiteCore.Source.Domain.Audiometry.ModelEntities
{
   public class AudiogramChartSeriesNames
   {
      /// <summary>
      /// Each name's value is the same text as its field name.
      /// </summary>
      public static readonly string SpeechBananaOverlay = "SpeechBananaOverlay";
      public static readonly string PhonemeOverlay = "PhonemeOverlay";
      public static readonly string CommonSoundsOverlay = "CommonSoundsOverlay";
      public static readonly string HearingLossOverlay = "HearingLossOverlay";
   }

   /// <summary>
   /// Each opacity lies between 0 and 1, from 0.6 for the banana and hearing-loss layers up to 0.9
   /// for gridlines.
   /// </summary>
   public class AudiogramChartSeriesOpacities
   {
      public static readonly double Gridlines = 0.9;
      public static readonly double SpeechBanana = 0.6;
      public static readonly double HearingLoss = 0.6;
      public static readonly double CommonSounds = 0.8;
   }
}
