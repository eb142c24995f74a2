/*
 * Writes a print logo and a symbol file into the device's system folder through the assigned
 * IFileHandler. The logo is scaled into a fixed 945×190 24-bit bitmap on a white background and
 * stored as BMP. The symbol stream is copied byte for byte. FileHandler is set from outside, and
 * both writes depend on it.
 */
using System;
using System.Drawing;
using System.IO;
using ZALNERO.Common.GeneralHardware.Auxiliary;

namespace ZALNERO.Spirit.SpiritHardware
{
    internal class ImageFilesTransfer : IImageFilesTransfer
    {
        #region IImageFilesTransfer Members

        public bool CanTransferPrintLogo
        {
            get { return true; }
        }

        public IFileHandler FileHandler { get; set; }

        public void TransferPrintLogo(Stream imageStream)
        {
            using (Image origImage = Image.FromStream(imageStream))
            {
                using (var newImage = new Bitmap(945, 190, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                using (Graphics graphics = Graphics.FromImage(newImage))
                {
                    // Without a handler the image is still decoded and the canvas built, but
                    // nothing is written and the call returns silently.
                    if (FileHandler==null)
                    {
                        return;
                    }
                    float imageWidth = origImage.Width;
                    float imageHeight = origImage.Height;
                    // This is the largest scale that fits both dimensions while keeping
                    // proportions: a 500×500 logo gives min(0.38, 1.89) = 0.38, so it is drawn
                    // 190×190 at the top-left and the rest stays white.
                    float ratio = Math.Min(newImage.Height / imageHeight, 
                        newImage.Width / imageWidth);

                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.FillRectangle(Brushes.White, 0, 0, newImage.Width, newImage.Height);
                    graphics.DrawImage(origImage, 0, 0, imageWidth * ratio, imageHeight * ratio);
                    var ms = new MemoryStream();
                    newImage.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                    ms.Flush();
                    ms.Position = 0;
                    var buffer = new byte[ms.Length];
                    ms.Read(buffer, 0, buffer.Length);
                    var filename = FileHandler.GetFolderPath(DirectoryLocation.System) + "PrintLogo.bmp";
                    FileHandler.SetFile(filename, buffer);

                }
            }
        }

        public bool CanTransferSymbols
        {
            get { return true; }
        }

        public void TransferSymbols(Stream symbolStream)
        {
            // Reads the whole stream in one call from its current position, so the stream must
            // report a Length.
            var arr = new byte[symbolStream.Length];
            symbolStream.Read(arr, 0, arr.Length);
            string saveName = FileHandler.GetFolderPath(DirectoryLocation.System) + "User Defined.iasymbin";
            FileHandler.SetFile(saveName, arr);
        }
        #endregion
    }
}
