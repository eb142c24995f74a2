/*
 * Describes a positioned symbol bitmap with X and Y, an anchor point, a tag, a position comparison
 * and image replacement.
 */
using System.Drawing;

namespace EvnoVik.TestData.PureTone {
   public interface IPosition {
      int X { get; }
      int Y { get; }

      Point ImageAnchorToUpperLeftPoint { get; }
      Bitmap Image { get; set; }
      string Tag { get; }
      bool IsSamePosition( IPosition other );
      void UpdateImage( Bitmap newImage );
   }
}
