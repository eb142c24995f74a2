using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Ixtador.Oto.VideoCamera
{
    /// <summary>
    ///     The calls into the native camera library (VideoCamLib.dll). Creating it initializes the
    ///     library and disposing it cleans the library up. The capture callbacks are held in fields
    ///     so that they live as long as this instance, which native code may call back on.
    /// </summary>
    public class CameraMethods : IDisposable
    {
        private readonly NativeMethods.CaptureCallbackProc videoFrameCallback;
        private readonly NativeMethods.CaptureCallbackProc imageCallback;
        private int width;
        private int height;
        private int stride;
        private bool disposed;

        public CameraMethods()
        {
            videoFrameCallback = (size, data) => VideoFrame?.Invoke(new CameraEventArgs(data, width, height, stride));
            imageCallback = (size, data) => Image?.Invoke(new CameraEventArgs(data, width, height, stride));
            Check(NativeMethods.VideoCamInitialize(), "Initialize");
        }

        /// <summary>
        ///     Raised on the native thread for each frame of the running camera or video file.
        /// </summary>
        internal event Action<CameraEventArgs> VideoFrame;

        /// <summary>
        ///     Raised on the native thread for a still the camera took.
        /// </summary>
        internal event Action<CameraEventArgs> Image;

        internal int DesiredWidth { get; set; }

        internal int DesiredHeight { get; set; }

        /// <summary>
        ///     Lists the cameras attached now; empty when the library finds none.
        /// </summary>
        public IReadOnlyCollection<Camera> RefreshCameraList()
        {
            var cameras = new List<Camera>();
            var count = 0;
            if (!Check(NativeMethods.VideoCamRefreshCameraList(ref count), "RefreshCameraList"))
            {
                return cameras;
            }

            for (var index = 0; index < count; index++)
            {
                if (Check(NativeMethods.VideoCamGetCameraDetails(index, out var nativeInterface, out var name), "GetCameraDetails"))
                {
                    cameras.Add(new Camera(this, nativeInterface, Marshal.PtrToStringUni(name), index));
                }
            }
            return cameras;
        }

        internal void StartCamera(object nativeInterface, int index, ref int frameWidth, ref int frameHeight)
        {
            IxtadorCameraLogger.Log(IxtadorCameraLogType.Info, "Starting camera " + index);
            var result = NativeMethods.VideoCamStartCamera(nativeInterface, videoFrameCallback, imageCallback,
                DesiredWidth, DesiredHeight, ref width, ref height, ref stride);
            frameWidth = width;
            frameHeight = height;
            Verify(result, "StartCamera");
        }

        internal void StartVideoFile(VideoFile cam, int index, ref int frameWidth, ref int frameHeight)
        {
            IxtadorCameraLogger.Log(IxtadorCameraLogType.Info, "Starting video file " + cam.FileName + " as camera " + index);
            var result = NativeMethods.VideoCamStartVideoFile(new StringBuilder(cam.FileName), videoFrameCallback,
                ref width, ref height, ref stride);
            frameWidth = width;
            frameHeight = height;
            Verify(result, "StartVideoFile");
        }

        public void StopCamera()
        {
            Check(NativeMethods.VideoCamStopCamera(), "StopCamera");
        }

        internal void ShowPropertiesDialog(object nativeInterface, IntPtr hwnd)
        {
            Check(NativeMethods.VideoCamDisplayCameraPropertiesDialog(nativeInterface, hwnd), "DisplayCameraPropertiesDialog");
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            Check(NativeMethods.VideoCamCleanup(), "Cleanup");
        }

        /// <summary>
        ///     The library answers 0 for success; any other answer is logged as an error.
        /// </summary>
        private static bool Check(int result, string call)
        {
            if (result == 0)
            {
                return true;
            }
            IxtadorCameraLogger.Log(IxtadorCameraLogType.Error, string.Format("VideoCamLib {0} failed with {1}", call, result));
            return false;
        }

        /// <summary>
        ///     A camera that does not start is an error the caller sees.
        /// </summary>
        private static void Verify(int result, string call)
        {
            if (!Check(result, call))
            {
                throw new InvalidOperationException(string.Format("VideoCamLib {0} failed with {1}", call, result));
            }
        }
    }
}
