namespace ValbeLia.IxtadorSuite.Source.Screens.OtoscopyScreen
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media.Imaging;
    using ValbeLia.IxtadorCore.Framework.Property;

    /// <summary>
    /// One still captured from the video otoscope: the picture, when it was taken, and the ids of
    /// the otoscopy details it has been assigned to (it counts as assigned while any remain).
    /// </summary>
    public class Snapshot : NotifyPropertyChanged
    {
        private bool imageAssigned;

        public BitmapSource Image { get; set; }

        public DateTime TimeStamp { get; set; }

        public string ShortTimestamp => TimeStamp.ToShortDateString() + " " + TimeStamp.ToLongTimeString();

        public List<string> ImageAssignedTo { get; } = new List<string>();

        public bool ImageAssigned
        {
            get => imageAssigned;
            set
            {
                imageAssigned = value;
                RaisePropertyChangedEvent(nameof(ImageAssigned));
            }
        }
    }

    /// <summary>
    /// Raised when the number of captured snapshots changes.
    /// </summary>
    public class CapturedImagesChangedEventArgs : EventArgs
    {
        public CapturedImagesChangedEventArgs(int capturedImagesCount, bool reachedMaximumCapturedImages)
        {
            CapturedImagesCount = capturedImagesCount;
            ReachedMaximumCapturedImages = reachedMaximumCapturedImages;
        }

        public int CapturedImagesCount { get; }

        public bool ReachedMaximumCapturedImages { get; }
    }

    /// <summary>
    /// Raised when an image assigned to an otoscopy detail is deleted: the picture and the id it
    /// was assigned under.
    /// </summary>
    public class AssignedImageDeletedEventArgs : EventArgs
    {
        public AssignedImageDeletedEventArgs(BitmapSource image, string imageId)
        {
            Image = image;
            ImageId = imageId;
        }

        public BitmapSource Image { get; }

        public string ImageId { get; }
    }

    /// <summary>
    /// Asks the live video to start the named camera.
    /// </summary>
    public class InitializeCameraEventArgs : EventArgs
    {
        public InitializeCameraEventArgs(string cameraName)
        {
            CameraName = cameraName;
        }

        public string CameraName { get; }
    }
}
