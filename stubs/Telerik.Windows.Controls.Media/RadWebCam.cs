// Stand-in for Telerik UI for WPF's web cam control (RadWebCam and namespace
// Telerik.Windows.MediaFoundation, not served here). Cameras are devices reached through Windows Media
// Foundation, which this stand-in does not drive: it finds no camera, so the code that looks for one
// takes its "no camera" path.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.MediaFoundation;

namespace Telerik.Windows.Controls
{
    public class RadWebCam : Control
    {
        /// <summary>The video capture devices of this machine: none here.</summary>
        public static IEnumerable<MediaFoundationDeviceInfo> GetVideoCaptureDevices()
        {
            return Enumerable.Empty<MediaFoundationDeviceInfo>();
        }

        /// <summary>The formats that <paramref name="device"/> can capture in: none here.</summary>
        public static IEnumerable<MediaFoundationVideoFormatInfo> GetVideoFormats(MediaFoundationDeviceInfo device, bool includeAllFormats)
        {
            return Enumerable.Empty<MediaFoundationVideoFormatInfo>();
        }
    }
}

namespace Telerik.Windows.MediaFoundation
{
    public class MediaFoundationDeviceInfo
    {
        public string FriendlyName { get; set; }
    }

    public class MediaFoundationVideoFormatInfo
    {
        public int FrameSizeWidth { get; set; }

        public int FrameSizeHeight { get; set; }
    }
}
