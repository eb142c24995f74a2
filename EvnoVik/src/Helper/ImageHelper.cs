using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace EvnoVik.Helper
{
    public static class ImageHelper
    {
        /// <summary>
        /// Merge two Bitmaps
        /// </summary>
        public static Bitmap MergedBitmaps(Bitmap bmp1, Bitmap bmp2)
        {
            // The canvas takes the larger of the two widths and heights. Where a bitmap is
            // smaller, the area outside it stays white.
            int height = Math.Max(bmp1.Height, bmp2.Height);
            int width = Math.Max(bmp1.Width, bmp2.Width);
            Bitmap bmpNew = new Bitmap(width, height);
            Rectangle rect = new Rectangle(0, 0, width, height);
            using (Graphics g = Graphics.FromImage(bmpNew))
            {
                //define white as transparent color
                g.Clear(Color.White);
                //define draw method
                ImageAttributes imgAttribute = new ImageAttributes();
                // White pixels in either bitmap are skipped, so only non-white marks are combined.
                // bmp1 is drawn last, so it wins where the two overlap.
                imgAttribute.SetColorKey(Color.White, Color.White);
                //draw bitmap one
                g.DrawImage(bmp2, rect, 0, 0, width, height, GraphicsUnit.Pixel, imgAttribute);
                //draw bitmap two
                g.DrawImage(bmp1, rect, 0, 0, width, height, GraphicsUnit.Pixel, imgAttribute);
                imgAttribute.Dispose();
            }
            return bmpNew;
        }

        /// <summary>
        /// Replace the color in transparent zone to target
        /// </summary>
        public static Bitmap TransparentToColor(Bitmap bmp1, Color target)
        {
            Bitmap bmpNew = new Bitmap(bmp1.Width, bmp1.Height);
            Rectangle rect = new Rectangle(0, 0, bmp1.Width, bmp1.Height);
            using (Graphics g = Graphics.FromImage(bmpNew))
            {
                g.Clear(target);
                // Drawing over a filled background replaces transparent pixels with the target
                // colour. Partially transparent pixels are blended with it.
                g.DrawImage(bmp1, 0, 0, rect, GraphicsUnit.Pixel);
            }
            return bmpNew;
        }

        /// <summary>
        /// Crop and Replace bmpTarget with bmpSrc, by their (x,y) pixel corrdinates and size
        /// 
        /// </summary>
        public static void CopyAndReplaceBitmap(Bitmap srcBitmap, Rectangle srcSection, Bitmap targetBitmap, int tgtX0, int tgtY0)
        {
            // Draws onto targetBitmap in place at its pixel size. The Graphics object is not
            // disposed if DrawImage throws.
            Graphics g = Graphics.FromImage(targetBitmap);
            // Replace src: [x0, y0, width, height] => tgt: [tgtX0, tgtY0, width, height]
            g.DrawImage(srcBitmap, tgtX0, tgtY0, srcSection, GraphicsUnit.Pixel);
            g.Dispose();
        }
    }
}
