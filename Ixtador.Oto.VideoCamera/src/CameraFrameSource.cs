using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ixtador.Oto.VideoCamera
{
    /// <summary>
    ///     Runs one camera of the native library and hands its frames on as pictures. Frames are
    ///     turned into pictures on a frame queue, which drops live frames it cannot keep up with;
    ///     stills are never dropped. The frame rate keeps a share of the live frames.
    /// </summary>
    public class CameraFrameSource : IFrameSource, IDisposable
    {
        private readonly CameraMethods cameraMethods;
        private readonly ThreadedQueue<FrameCommand> frameQueue = new ThreadedQueue<FrameCommand>("CameraFrameSource frame queue");
        private readonly List<Camera> listedCameras = new List<Camera>();
        private CameraEventArgs lastFrame;
        private int frameNumber;
        private bool capturing;

        public CameraFrameSource()
        {
            cameraMethods = new CameraMethods { DesiredWidth = DesiredWidth, DesiredHeight = DesiredHeight };
            cameraMethods.VideoFrame += OnVideoFrame;
            cameraMethods.Image += OnImage;
            frameQueue.OnDequeue += command => command.Execute();
        }

        public event Action<CameraEventArgs> NewVideoFrame;

        public event Action<CameraEventArgs> NewImage;

        /// <summary>
        ///     The cameras attached now, listed afresh on each read.
        /// </summary>
        public IReadOnlyCollection<Camera> AvailableCameras
        {
            get
            {
                var cameras = cameraMethods.RefreshCameraList();
                listedCameras.AddRange(cameras);
                return cameras;
            }
        }

        public Camera Camera { get; set; }

        public IxtadorCameraFrameRate FrameRate { get; set; }

        public int DesiredWidth => 640;

        public int DesiredHeight => 480;

        public void StartFrameCapture()
        {
            if (Camera == null || capturing)
            {
                return;
            }
            frameNumber = 0;
            lastFrame = null;
            frameQueue.StartThread();
            Camera.StartCapture();
            capturing = true;
        }

        public void StopFrameCapture()
        {
            if (!capturing)
            {
                return;
            }
            capturing = false;
            cameraMethods.StopCamera();
            frameQueue.StopThread();
            frameQueue.Clear();
        }

        public void ShowSettingsDialog(IntPtr mainWindowHandle)
        {
            Camera?.ShowSettingsDialog(mainWindowHandle);
        }

        /// <summary>
        ///     Hands on the last live frame as a still.
        /// </summary>
        public void SaveFrame()
        {
            var frame = lastFrame;
            if (frame != null)
            {
                frameQueue.Enqueue(new FrameCommand(() => PublishImage(frame)));
            }
        }

        public void DisposeCameras()
        {
            StopFrameCapture();
            Camera = null;
            listedCameras.ForEach(camera => camera.Release());
            listedCameras.Clear();
        }

        public void Dispose()
        {
            DisposeCameras();
            frameQueue.Dispose();
            cameraMethods.VideoFrame -= OnVideoFrame;
            cameraMethods.Image -= OnImage;
            cameraMethods.Dispose();
        }

        /// <summary>
        ///     Whether the frame of this number is kept at the given rate: every frame at full rate,
        ///     one of two at half, one of three at a third, two of three at two thirds.
        /// </summary>
        private static bool IsFrameKept(IxtadorCameraFrameRate frameRate, int frameNumber)
        {
            switch (frameRate)
            {
                case IxtadorCameraFrameRate.HalfFrameRate:
                    return frameNumber % 2 == 0;
                case IxtadorCameraFrameRate.OneThirdFrameRate:
                    return frameNumber % 3 == 0;
                case IxtadorCameraFrameRate.TwoThirdFrameRate:
                    return frameNumber % 3 != 2;
                default:
                    return true;
            }
        }

        private void OnVideoFrame(CameraEventArgs frame)
        {
            lastFrame = frame;
            if (!IsFrameKept(FrameRate, frameNumber++))
            {
                return;
            }
            frameQueue.Enqueue(new FrameCommand(() =>
            {
                frame.BitmapImage = ToBitmapImage(frame);
                NewVideoFrame?.Invoke(frame);
            }) { MayDropFrame = true });
        }

        private void OnImage(CameraEventArgs image)
        {
            frameQueue.Enqueue(new FrameCommand(() => PublishImage(image)));
        }

        private void PublishImage(CameraEventArgs image)
        {
            image.BitmapImage = image.BitmapImage ?? ToBitmapImage(image);
            NewImage?.Invoke(image);
        }

        /// <summary>
        ///     The rows are encoded as a bitmap and read back, so the picture is a frozen
        ///     BitmapImage that any thread may use.
        /// </summary>
        private static BitmapImage ToBitmapImage(CameraEventArgs frame)
        {
            var source = BitmapSource.Create(frame.Width, frame.Height, 96, 96, PixelFormats.Bgr24, null, frame.ImageData, frame.Stride);
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        ///     One job of the frame queue.
        /// </summary>
        private class FrameCommand : IQueuedCommandExecutor
        {
            private readonly Action action;

            public FrameCommand(Action action)
            {
                this.action = action;
            }

            public Guid Guid { get; } = Guid.NewGuid();

            public bool MayDropFrame { get; set; }

            public void Execute()
            {
                action();
            }
        }
    }
}
