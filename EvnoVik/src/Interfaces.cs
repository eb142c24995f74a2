/*
 * Declares two contracts. One reports which regional symbol set is active and supplies symbol
 * bitmaps per ear and index. The other builds AudLogicRecord and AudTonePointRecord objects from a
 * settable condition record.
 */
using System.Drawing;

namespace EvnoVik
{
   public interface ISymbolSetInfo
   {
      bool IsUKSet { get; }
      bool IsAustraliaSet { get; }
      bool IsHongKongSet { get; }
      bool IsDefaultSet { get; }
      bool IsChinaSet { get; }
      bool IsIsraelSet { get; }

      /// <summary>
      /// The returned bool has the same type as the usingSecondSymbol argument of GetBitmap, so it
      /// can be passed straight to that call.
      /// </summary>
      bool UsingSecondSymbol(bool isACCoonduct, bool isMasked);
      bool HasBlackMaskedSpeakerSymbol { get; }

      Bitmap GetBitmap(EarSide earside, int index, bool usingSecondSymbol);
   }

   public interface IAudLogicRecordFactory
   {
      AudMeasConditionsRecord Condition { get; set; }
      bool CreateFromXml { get; }
      AudTonePointRecord InnerPoint { get; }

      AudTonePointRecord CreateAudTonePointRecordForAudLogicRecord(bool useSF);

      AudLogicRecord CreateAudLogicRecord();
      AudLogicRecord CreateAudLogicRecordFromAudTonePointRecord();
      bool Vibrotactile { get; set; }
   }
}
