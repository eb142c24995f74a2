using System;
using System.Runtime.InteropServices;

namespace Ixtador.Oto.VideoCamera
{
    /// <summary>
    ///     A camera the native library lists, by its index in that list. Width and height are the
    ///     frame size the library chose when capture started.
    /// </summary>
    public class Camera
    {
        protected readonly CameraMethods cameraMethods;
        protected readonly int index;
        protected int width;
        protected int height;
        private object nativeInterface;

        public Camera(CameraMethods cameraMethods, object nativeInterface, string name, int index)
        {
            this.cameraMethods = cameraMethods;
            this.nativeInterface = nativeInterface;
            this.index = index;
            Name = name;
        }

        public string Name { get; }

        internal virtual void StartCapture()
        {
            cameraMethods.StartCamera(nativeInterface, index, ref width, ref height);
        }

        internal void ShowSettingsDialog(IntPtr mainWindowHandle)
        {
            cameraMethods.ShowPropertiesDialog(nativeInterface, mainWindowHandle);
        }

        /// <summary>
        ///     Releases the native camera object; the camera cannot be started afterwards.
        /// </summary>
        internal void Release()
        {
            if (nativeInterface != null && Marshal.IsComObject(nativeInterface))
            {
                Marshal.ReleaseComObject(nativeInterface);
            }
            nativeInterface = null;
        }
    }
}
