/*
 * Streams frames from a named camera into the bindable VideoFrameImage and turns captured stills
 * into ImageCapturedEvent notifications. CameraFrameSource frames pass through this class's own
 * NewVideoFrame and NewCaptureImage events, to which it subscribes itself. The handlers then queue
 * the work on the application dispatcher. The camera is switched whenever the main otoscopy view
 * model raises InitializeCameraExecuted.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuite.Source.Screens.OtoscopyScreen;
using NLog;
using Ixtador.Oto.VideoCamera;
using Camera = Ixtador.Oto.VideoCamera.Camera;

namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
	public class LiveVideoViewModel : ViewModel
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly PropertyFactory<LiveVideoViewModel> propertyFactory;
		private const string VideoFrameImagePropertyName = "VideoFrameImage";
		private readonly Property<BitmapImage> videoFrameImageProperty;
		public event EventHandler<ImageCapturedEventArgs> ImageCapturedEvent;
		public event Action<BitmapImage> NewVideoFrame;
		public event Action<BitmapImage> NewCaptureImage;
		private readonly OtoscopyTestEditMainViewModel viewModel;
		private readonly CameraFrameSource frameSource;

		public LiveVideoViewModel(OtoscopyTestEditMainViewModel otoscopyTestEditMainViewModel, string cameraName)
		{
			viewModel = otoscopyTestEditMainViewModel;
			viewModel.InitializeCameraExecuted += OnToggleCameraButtonExecuted;
			propertyFactory = new PropertyFactory<LiveVideoViewModel>(OnPropertyChangedEvent);
			propertyFactory.CreateProperty(VideoFrameImagePropertyName, out videoFrameImageProperty);

			// Outside subscribers to these public events receive each image before it is queued to
			// the dispatcher.
			NewVideoFrame += OnNewVideoImage;
			NewCaptureImage += OnNewCaptureImage;

			frameSource = new CameraFrameSource();
			frameSource.NewVideoFrame += OnNewVideoFrame;
			frameSource.NewImage += OnNewImage;

			// Handlers are attached first so frames arriving as soon as capture starts reach them.
			InitializeCamera(cameraName);
		}

		public BitmapImage VideoFrameImage
		{
			get { return videoFrameImageProperty.Value; }
			private set { videoFrameImageProperty.Value = value; }
		}
		
		private void OnNewVideoImage(BitmapImage image)
		{
			// BeginInvoke runs the assignment on the UI thread, where WPF bindings expect changes,
			// and the camera side does not wait for it.
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				VideoFrameImage = image;
			}));
		}

		private void OnNewCaptureImage(BitmapImage image)
		{
			var eventArgs = new ImageCapturedEventArgs(image);
			Application.Current.Dispatcher.BeginInvoke(new Action(() =>
			{
				ImageCapturedEvent?.Invoke(this, eventArgs);
			}));
		}

		private void OnNewVideoFrame(CameraEventArgs cameraEventArgs)
		{
			NewVideoFrame?.Invoke(cameraEventArgs.BitmapImage);
		}

		private void OnNewImage(CameraEventArgs cameraEventArgs)
		{
			NewCaptureImage?.Invoke(cameraEventArgs.BitmapImage);
		}

		public void CaptureImageExecuted()
		{
			frameSource.SaveFrame();
		}

		private void OnToggleCameraButtonExecuted(object sender, InitializeCameraEventArgs e)
		{
			InitializeCamera(e.CameraName);
		}

		private void InitializeCamera(string cameraName)
		{
			// A null or empty name leaves the current camera and capture untouched.
			if (string.IsNullOrEmpty(cameraName))
			{
				return;
			}
			frameSource.StopFrameCapture();
			frameSource.Camera = null;
			// The name must match an available camera exactly with case-sensitive Equals;
			// otherwise First throws InvalidOperationException, which is outside the try below.
			frameSource.Camera = frameSource.AvailableCameras.First(camera => camera.Name.Equals(cameraName));
			frameSource.FrameRate = IxtadorCameraFrameRate.High;
			try
			{
				frameSource.StartFrameCapture();
			}
			catch (Exception ex)
			{

				Logger.Error(ex.Message);
			}
			
		}

		public override void Dispose()
		{
			base.Dispose();
			propertyFactory.Dispose();

			// Detaching keeps the main view model from calling into this instance after disposal.
			viewModel.InitializeCameraExecuted -= OnToggleCameraButtonExecuted;
			frameSource?.StopFrameCapture();
			try
			{
				frameSource?.Dispose();
			}
			catch (NullReferenceException) { }
		}
	}
}
