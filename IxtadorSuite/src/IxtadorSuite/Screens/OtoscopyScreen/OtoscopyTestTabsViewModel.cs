namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.Source.Screens.OtoscopyScreen;
    using ValbeLia.IxtadorSuite.Util;

    /// <summary>
    /// View model of the otoscopy dialog's ear tabs: the image slots of each ear. The snapshot
    /// chosen in the list is assigned to a slot, and an assigned image is taken off its slot again.
    /// </summary>
    public class OtoscopyTestTabsViewModel : ViewModel
    {
        private static readonly Type ClassType = typeof(OtoscopyTestTabsViewModel);

        public static readonly RoutedUICommand AssignImageCommand = GuiUtil.CreateRoutedUICommand(ClassType, Properties.Resources.AssignTestsPhrase);
        public static readonly RoutedUICommand DeleteImageCommand = GuiUtil.CreateRoutedUICommand(ClassType, Properties.Resources.DeletePhrase);

        private const int PlaceholderSize = 128;

        private readonly List<OtoscopyDetail> rightEarDetails;
        private readonly List<OtoscopyDetail> leftEarDetails;
        private string placeholderImage;

        public OtoscopyTestTabsViewModel(List<OtoscopyDetail> rightEarDetails, List<OtoscopyDetail> leftEarDetails)
        {
            this.rightEarDetails = rightEarDetails;
            this.leftEarDetails = leftEarDetails;

            RegisterClassCommandBinding(ClassType, AssignImageCommand, AssignImageExecuted, AssignImageCanExecute);
            RegisterClassCommandBinding(ClassType, DeleteImageCommand, DeleteImageExecuted, DeleteImageCanExecute);
        }

        public event EventHandler<AssignedImageDeletedEventArgs> DeleteAssignedImage;

        /// <summary>
        /// A slot has no image while it holds nothing or the transparent placeholder a new test starts with.
        /// </summary>
        public bool HasOtoscopyDetailWithoutAnImage =>
            rightEarDetails.Concat(leftEarDetails).Any(detail => !HasImage(detail));

        public IEnumerable<OtoscopyDetailViewModel> RightEarDetails => rightEarDetails.Select(d => new OtoscopyDetailViewModel(d, HasImage(d))).ToList();

        public IEnumerable<OtoscopyDetailViewModel> LeftEarDetails => leftEarDetails.Select(d => new OtoscopyDetailViewModel(d, HasImage(d))).ToList();

        /// <summary>
        /// The snapshot chosen in the snapshot list, the one an Assign puts on a slot.
        /// </summary>
        public Snapshot SelectedSnapshot { get; set; }

        public IEnumerable<OtoscopyDetail> GetOtoscopyDetails(Ear ear)
        {
            return Equals(ear, Ear.Left) ? leftEarDetails : rightEarDetails;
        }

        /// <summary>
        /// Puts the snapshot's picture on the slot (Base64 PNG, the form a detail stores) and marks the
        /// snapshot as assigned to it.
        /// </summary>
        public void AssignImage(OtoscopyDetail detail, Snapshot snapshot)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(snapshot.Image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                detail.Image = Convert.ToBase64String(stream.ToArray());
            }

            detail.TimeStamp = snapshot.TimeStamp;
            snapshot.ImageAssignedTo.Add(GetImageId(detail));
            snapshot.ImageAssigned = true;
            RaiseDetailsChanged();
        }

        /// <summary>
        /// Takes the picture off the slot; the snapshots with that picture lose the slot's id.
        /// </summary>
        public void DeleteImage(OtoscopyDetail detail)
        {
            var image = OtoscopyDetailViewModel.ToImage(detail.Image);
            detail.Image = string.Empty;
            RaiseDetailsChanged();
            DeleteAssignedImage?.Invoke(this, new AssignedImageDeletedEventArgs(image, GetImageId(detail)));
        }

        private static string GetImageId(OtoscopyDetail detail)
        {
            return detail.Ear + " " + detail.Label;
        }

        private bool HasImage(OtoscopyDetail detail)
        {
            if (string.IsNullOrEmpty(detail.Image))
            {
                return false;
            }

            placeholderImage = placeholderImage ?? TransparentImageUtil.CreateTransparentImageString(PlaceholderSize, PlaceholderSize);
            return detail.Image != placeholderImage;
        }

        private void RaiseDetailsChanged()
        {
            RaisePropertyChangedEvent(nameof(RightEarDetails));
            RaisePropertyChangedEvent(nameof(LeftEarDetails));
        }

        private void AssignImageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedSnapshot != null && e.Parameter is OtoscopyDetailViewModel;
        }

        private void AssignImageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AssignImage(((OtoscopyDetailViewModel)e.Parameter).Detail, SelectedSnapshot);
        }

        private void DeleteImageCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (e.Parameter as OtoscopyDetailViewModel)?.HasImage == true;
        }

        private void DeleteImageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteImage(((OtoscopyDetailViewModel)e.Parameter).Detail);
        }
    }

    /// <summary>
    /// One image slot of an ear as the dialog shows it: its label and the picture it holds.
    /// </summary>
    public class OtoscopyDetailViewModel
    {
        public OtoscopyDetailViewModel(OtoscopyDetail detail, bool hasImage)
        {
            Detail = detail;
            HasImage = hasImage;
        }

        public OtoscopyDetail Detail { get; }

        public string Label => Detail.Label;

        public bool HasImage { get; }

        public BitmapSource Image => HasImage ? ToImage(Detail.Image) : null;

        public string TimeStamp => HasImage ? Detail.TimeStamp.ToShortDateString() + " " + Detail.TimeStamp.ToShortTimeString() : string.Empty;

        /// <summary>
        /// The picture a detail stores as Base64 text.
        /// </summary>
        internal static BitmapSource ToImage(string image)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(image)))
            {
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
