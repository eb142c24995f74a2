namespace ValbeLia.IxtadorSuite.Util
{
    using System;
    using System.IO;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Fully transparent pictures: the placeholder of an otoscopy image not yet taken.
    /// </summary>
    public static class TransparentImageUtil
    {
        public static BitmapSource CreateTransparentImage(int width, int height)
        {
            var stride = width * 4;
            var image = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, new byte[stride * height], stride);
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The transparent picture as Base64 PNG text, the form an otoscopy detail stores.
        /// </summary>
        public static string CreateTransparentImageString(int height, int width)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(CreateTransparentImage(width, height)));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
