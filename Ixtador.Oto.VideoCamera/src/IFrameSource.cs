using System;

namespace Ixtador.Oto.VideoCamera
{
    public interface IFrameSource
    {
        /// <summary>
        ///     CameraEventArgs contains the byte* to image data that is native shared memory.
        /// </summary>
        event Action<CameraEventArgs>  NewVideoFrame;
        event Action<CameraEventArgs> NewImage;
        int DesiredWidth { get; }
        int DesiredHeight { get; }
        void StartFrameCapture();
        void StopFrameCapture();
        /// <summary>
        /// Takes a raw window handle, like the IntPtr hwnd the native properties dialog call
        /// accepts.
        /// </summary>
        void ShowSettingsDialog(IntPtr mainWindowHandle);
        void SaveFrame();
        void DisposeCameras();
    }
}
