/*
 * Declares the P/Invoke entry points of VideoCamLib.dll for listing capture devices, starting a
 * camera or a video file with frame callbacks, stopping capture and showing a device's property
 * dialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ixtador.Oto.VideoCamera
{
    public static class NativeMethods
    {
        [DllImport("VideoCamLib.dll", EntryPoint = "Initialize")]
        public static extern int VideoCamInitialize();

        [DllImport("VideoCamLib.dll", EntryPoint = "Cleanup")]
        public static extern int VideoCamCleanup();

        [DllImport("VideoCamLib.dll", EntryPoint = "RefreshCameraList")]
        public static extern int VideoCamRefreshCameraList(ref int count);

        [DllImport("VideoCamLib.dll", EntryPoint = "GetCameraDetails")]
        public static extern int VideoCamGetCameraDetails(int index, [MarshalAs(UnmanagedType.Interface)] out object nativeInterface, out IntPtr name);

        [DllImport("VideoCamLib.dll", EntryPoint = "StartCamera")]
        public static extern int VideoCamStartCamera([In][MarshalAs(UnmanagedType.Interface)] object nativeInterface, CaptureCallbackProc lpCaptureFunc, CaptureCallbackProc lpCaptureFunc2, int sminwidth, int minheight, ref int width, ref int height, ref int stride);

        [DllImport("VideoCamLib.dll", EntryPoint = "StartVideoFile")]
        public static extern int VideoCamStartVideoFile([In][MarshalAs(UnmanagedType.LPWStr)] StringBuilder wFileName, CaptureCallbackProc lpCaptureFunc, ref int width, ref int height, ref int stride);

        [DllImport("VideoCamLib.dll", EntryPoint = "StopCamera")]
        public static extern int VideoCamStopCamera();

        [DllImport("VideoCamLib.dll", EntryPoint = "DisplayCameraPropertiesDialog")]
        public static extern int VideoCamDisplayCameraPropertiesDialog([In][MarshalAs(UnmanagedType.Interface)] object nativeInterface, IntPtr hwnd);

        /// <summary>
        /// SizeParamIndex 0 makes the marshaller copy dwSize bytes into a new managed array on each
        /// call.
        /// </summary>
        public delegate void CaptureCallbackProc(int dwSize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, ArraySubType = UnmanagedType.I1)] byte[] abData);
    }
}
