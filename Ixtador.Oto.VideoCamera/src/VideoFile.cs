/*
 * Video-file variant of Camera whose capture start is routed to StartVideoFile.
 */
namespace Ixtador.Oto.VideoCamera
{
    public class VideoFile : Camera
    {
        /// <summary>
        /// The nativeInterface argument is not passed on; the base receives null.
        /// </summary>
        public VideoFile(CameraMethods cameraMethods, object nativeInterface, string name, int index)
            : base(cameraMethods, null, name, index) {
        }

        public string FileName { get; set; }

        internal override void StartCapture()
        {
            cameraMethods.StartVideoFile(this, index, ref width, ref height);
        }
    }
}
