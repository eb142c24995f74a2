/*
 * Lets the user choose up to two video capture devices for the video otoscope and rename two
 * free-text labels, starting from the shared VideoOtoscopeConfiguration. RefreshDevices fills the
 * device lists with only the cameras that offer a 640 by 480 format, putting an empty entry first.
 * It then reselects the configured camera, or falls back to that empty entry. The Refresh command
 * reruns this scan, and the Reset command puts the labels back to their default phrases. Nothing
 * is stored until SaveChanges puts a new configuration, built from the old one, into
 * Configuration.Instance and disposes the old one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using Telerik.Windows.Controls;
using Telerik.Windows.MediaFoundation;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    public class VideoOtoscopeViewModel : ViewModel
    {
        #region Statics

        /// <summary>
        /// Caps the length of the two labels. It reaches the view through OtherLabelMaxLength and
        /// is formatted into LabelMaxLengthToolTip.
        /// </summary>
        private const int LabelMaxLength = 20;
        /// <summary>
        /// Frame size that every listed camera must support. FindSupportedVideoDevices drops any
        /// device without an exact 640 by 480 format.
        /// </summary>
        private const int FrameSizeWidth = 640;
        private const int FrameSizeHeight = 480;
        public static readonly string PrimaryVideoCaptureDeviceNamePropertyName = "PrimaryVideoCaptureDevice";
        public static readonly string SecondaryVideoCaptureDeviceNamePropertyName = "SecondaryVideoCaptureDevice";
        private static readonly Type ClassType = typeof(VideoOtoscopeViewModel);

        /// <summary>
        /// Captured once in the constructor. On every refresh, both Try methods compare against the
        /// camera names this instance held when the view model was made.
        /// </summary>
        private readonly ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities.IVideoOtoscopeConfiguration videoOtoscopeConfiguration;

        #endregion

        private readonly ViewModelPropertyFactory<VideoOtoscopeViewModel> propertyFactory;
        private readonly ViewModelProperty<string> primaryVideoCaptureDeviceProperty;
        private readonly ViewModelProperty<string> secondaryVideoCaptureDeviceProperty;
        private string other1LabelProperty;
        private string other2LabelProperty;


        /// <summary>
        /// The static commands are created once per type, and each instance binds its own handlers
        /// to them in its constructor.
        /// </summary>
        static VideoOtoscopeViewModel()
        {
            RefreshCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.RefreshPhrase);
            ResetCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.ResetPhrase);
        }

        public VideoOtoscopeViewModel()
        {
            Name = Resources.VideoOtoscopePhrase;

            RegisterClassCommandBinding(typeof(VideoOtoscopeViewModel), RefreshCommand, RefreshCommandExecuted, RefreshCommandCanExecute);
            RegisterClassCommandBinding(typeof(VideoOtoscopeViewModel), ResetCommand, ResetCommandExecuted, ResetCommandCanExecute);

            // The collections must exist before CreateProperty runs, because it receives them as
            // the choice lists.
            PrimaryVideoCaptureDevices = new ObservableCollection<string>();
            SecondaryVideoCaptureDevices = new ObservableCollection<string>();
            // This holds a shared reference.
            videoOtoscopeConfiguration = Configuration.Instance.VideoOtoscopeConfiguration;
            
            propertyFactory = new ViewModelPropertyFactory<VideoOtoscopeViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(PrimaryVideoCaptureDeviceNamePropertyName, Resources.Camera1Phrase,
                Resources.AvailableVideoCaptureDevicesTooltip, out primaryVideoCaptureDeviceProperty,
                PrimaryVideoCaptureDevices, videoOtoscopeConfiguration.PrimaryCamera);
            
            propertyFactory.CreateProperty(SecondaryVideoCaptureDeviceNamePropertyName, Resources.Camera2Phrase,
                Resources.AvailableVideoCaptureDevicesTooltip, out secondaryVideoCaptureDeviceProperty,
                SecondaryVideoCaptureDevices, videoOtoscopeConfiguration.SecondaryCamera);

            // A missing or blank stored label falls back to the default phrase. For example, a
            // stored value of three spaces shows Other1Phrase.
            Other1Label = string.IsNullOrWhiteSpace(videoOtoscopeConfiguration.Other1) ? Resources.Other1Phrase : videoOtoscopeConfiguration.Other1;
            Other2Label = string.IsNullOrWhiteSpace(videoOtoscopeConfiguration.Other2) ? Resources.Other2Phrase : videoOtoscopeConfiguration.Other2;
            
            // Runs last, after both properties exist, because selecting a camera sets their Value.
            RefreshDevices();
        }

        public static RoutedUICommand RefreshCommand { get; }
        public static RoutedUICommand ResetCommand { get; }

        public IViewModelProperty<string> PrimaryVideoCaptureDevice { get { return primaryVideoCaptureDeviceProperty; } }
        public IViewModelProperty<string> SecondaryVideoCaptureDevice { get { return secondaryVideoCaptureDeviceProperty; } }

        public string Other1Label
        {
            get { return other1LabelProperty; }
            set
            {
                other1LabelProperty = value;
                RaisePropertyChangedEvent("Other1Label");
            }
        }
        public string Other2Label
        {
            get { return other2LabelProperty; }
            set
            {
                other2LabelProperty = value;
                RaisePropertyChangedEvent("Other2Label");
            }
        }

        public int OtherLabelMaxLength { get { return LabelMaxLength; } }
        public string LabelMaxLengthToolTip => string.Format(Resources.FieldLabelMaxLabelLengthToolTip, LabelMaxLength);

        public Collection<string> PrimaryVideoCaptureDevices { get; }
        public ObservableCollection<string> SecondaryVideoCaptureDevices { get; }

        private static void RefreshCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void RefreshCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RefreshDevices();
        }

        private static void ResetCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Only the labels are reset; the camera choices stay as they are.
        /// </summary>
        private void ResetCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Other1Label = Resources.Other1Phrase;
            Other2Label = Resources.Other2Phrase;
        }
        
        #region Private Methods

        /// <summary>
        /// Both lists are rebuilt from scratch and receive the same devices. Index 0 is always an
        /// empty string, which the Try methods use as the fallback when no camera is chosen.
        /// </summary>
        private void RefreshDevices()
        {
            Mouse.SetCursor(Cursors.Wait);
        
            PrimaryVideoCaptureDevices.Clear();
            SecondaryVideoCaptureDevices.Clear();
        
            PrimaryVideoCaptureDevices.Add(string.Empty);
            SecondaryVideoCaptureDevices.Add(string.Empty);
            // The scan runs once per refresh, and its result feeds both lists.
            foreach (var device in FindSupportedVideoDevices(FrameSizeWidth, FrameSizeHeight))
            {
                PrimaryVideoCaptureDevices.Add(device.FriendlyName);
                SecondaryVideoCaptureDevices.Add(device.FriendlyName);
            }
        
            // Reselection is needed because Clear may have removed the string that the property
            // held.
            TrySelectPrimaryCamera();
            TrySelectSecondaryCamera();
        
            Mouse.SetCursor(Cursors.None);
        }
        
        private Collection<MediaFoundationDeviceInfo> FindSupportedVideoDevices(int frameSizeWidth, int frameSizeHeight)
        {
            var devices = new Collection<MediaFoundationDeviceInfo>();
            // A device is kept if any of its formats matches both the width and the height
            // exactly.
            foreach (var device in RadWebCam.GetVideoCaptureDevices())
            {
                if (RadWebCam.GetVideoFormats(device, false).Any(d => d.FrameSizeWidth == frameSizeWidth && d.FrameSizeHeight == frameSizeHeight))
                {
                    devices.Add(device);
                }
            }
        
            return devices;
        }
        
        public void SaveChanges()
        {
            var config = Configuration.Instance;
            var previousVideoConfiguration = config.VideoOtoscopeConfiguration;
            // Copies the previous configuration and takes the two camera names and both labels
            // from this screen. An empty string means no camera was picked.
            var videoConfiguration = new VideoOtoscopeConfiguration(previousVideoConfiguration)
            {
                PrimaryCamera = PrimaryVideoCaptureDevice.Value,
                SecondaryCamera = SecondaryVideoCaptureDevice.Value,
                Other1 = Other1Label,
                Other2 = Other2Label
            };
            config.VideoOtoscopeConfiguration = videoConfiguration;
            // Disposed only after the replacement has been built from it and installed.
            previousVideoConfiguration.Dispose();
        }

        private void TrySelectPrimaryCamera()
        {
            // The stored camera is reselected only if the latest scan still lists it; otherwise
            // the empty first entry is chosen. The null-conditional operator also covers a null
            // configuration.
            if (videoOtoscopeConfiguration?.PrimaryCamera != null &&
                PrimaryVideoCaptureDevices.Contains(videoOtoscopeConfiguration.PrimaryCamera))
            {
                PrimaryVideoCaptureDevice.Value = videoOtoscopeConfiguration.PrimaryCamera;
            }
            else
            {
                PrimaryVideoCaptureDevice.Value = PrimaryVideoCaptureDevices.First();
            }
        }

        /// <summary>
        /// Same rule as TrySelectPrimaryCamera, applied to the secondary list.
        /// </summary>
        private void TrySelectSecondaryCamera()
        {
            if (videoOtoscopeConfiguration?.SecondaryCamera != null &&
                SecondaryVideoCaptureDevices.Contains(videoOtoscopeConfiguration.SecondaryCamera))
            {
                SecondaryVideoCaptureDevice.Value = videoOtoscopeConfiguration.SecondaryCamera;
            }
            else
            {
                SecondaryVideoCaptureDevice.Value = SecondaryVideoCaptureDevices.First();
            }
        }

        #endregion

        /// <summary>
        /// The factory is released after the base class. The shared configuration is disposed only
        /// in SaveChanges, not here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
