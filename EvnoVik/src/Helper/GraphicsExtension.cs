/*
 * Draws an image with one exact color keyed out as transparent, either scaling the whole image
 * into a rectangle or copying a region of it to the origin.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace EvnoVik.Helper

{
    public static class GraphicsExtension
    {
        public static void DrawImageTransparent(this Graphics gx, Image image, Rectangle destRect, Color transpColor)
        {
            ImageAttributes imageAttributes = new ImageAttributes();
            // Equal low and high keys make only that exact color transparent.
            imageAttributes.SetColorKey(transpColor, transpColor);
            gx.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
            imageAttributes.Dispose();
        }

        public static void DrawImageTransparentInverted(this Graphics gx, Image image, Rectangle destRect, Color transpColor)
        {
            var imageAttributes = new ImageAttributes();
            imageAttributes.SetColorKey(transpColor, transpColor);
            // Here destRect selects the source region, which is drawn unscaled at (0, 0) of the
            // surface.
            gx.DrawImage(image, new Rectangle(0, 0, destRect.Width, destRect.Height), destRect.X, destRect.Y, destRect.Width, destRect.Height, GraphicsUnit.Pixel, imageAttributes);
            imageAttributes.Dispose();
        }
    }
}
