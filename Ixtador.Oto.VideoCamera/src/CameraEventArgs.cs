using System;
using System.Windows.Media.Imaging;

namespace Ixtador.Oto.VideoCamera
{
    /// <summary>
    ///     One frame from a camera: the raw 24-bit BGR rows the native library delivered, their
    ///     size and stride, and the picture made from them on the frame queue.
    /// </summary>
    public class CameraEventArgs : EventArgs
    {
        public CameraEventArgs(byte[] imageData, int width, int height, int stride)
        {
            ImageData = imageData;
            Width = width;
            Height = height;
            Stride = stride;
        }

        public byte[] ImageData { get; }

        public int Width { get; }

        public int Height { get; }

        public int Stride { get; }

        public BitmapImage BitmapImage { get; internal set; }
    }
}
