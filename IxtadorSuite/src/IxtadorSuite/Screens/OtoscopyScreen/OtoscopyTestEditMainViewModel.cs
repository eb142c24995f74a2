/*
 * Drives the otoscopy test edit screen. It tracks which of the two configured video cameras is
 * connected, offers commands to switch, refresh, capture, delete snapshots and save, and writes
 * both ear tests into the patient's session. A CameraWatcher reports USB insertions and removals.
 * Each one re-checks the cameras, picks a camera phrase and raises InitializeCameraExecuted with
 * the chosen camera name. A camera counts as connected only if its name appears both in a
 * CameraFrameSource and in the watcher's active cameras. Child view models for live video,
 * snapshots and test tabs are created in the constructor and torn down in Dispose.
 */
namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Threading;
   using System.Threading.Tasks;
   using System.Windows.Input;
   using Ixtador.Oto.VideoCamera;
   using ValbeLia.IxtadorCore.Domain.Model;
   using ValbeLia.IxtadorCore.Framework;
   using ValbeLia.IxtadorCore.Framework.Property;
   using ValbeLia.IxtadorCore.Util;
   using ValbeLia.IxtadorSuite.Domain.ModelEntities;
   using ValbeLia.IxtadorSuite.Properties;
   using ValbeLia.IxtadorSuite.Source.Screens.OtoscopyScreen;
   using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
   using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
   using ValbeLia.IxtadorSuiteCore.Util;
   using ValbeLia.GaldeRix;
   using CameraProperties = ValbeLia.GaldeRix.CameraProperties;
   using CameraEventArgs = ValbeLia.GaldeRix.CameraEventArgs;

   public class OtoscopyTestEditMainViewModel : ViewModel
   {
      #region constants

      private const string CameraPhrasePropertyName = "CameraPhrase";
      private const string ForceUiRefreshPropertyName = "ForceUiRefresh";

      #endregion constants

      #region data members

      /// <summary>
      /// Serializes UsbCameraConnectivityChanged, so two insert or remove notifications arriving
      /// together cannot interleave their phrase updates and events.
      /// </summary>
      private readonly object connectivityLock;

      private static readonly Type ClassType;
      public static readonly RoutedUICommand ToggleCameraCommand;
      public static readonly RoutedUICommand RefreshCommand;
      public static readonly RoutedUICommand CaptureImageCommand;
      public static readonly RoutedUICommand SaveTestCommand;
      public static readonly RoutedUICommand DeleteSnapshotsCommand;

      private PropertyFactory<OtoscopyTestEditMainViewModel> propertyFactory;
      private readonly Property<string> cameraPhraseProperty;
      private readonly Property<bool> forceUiRefreshProperty;
      /// <summary>
      /// Fed by the connectivity and capture-count handlers; its two callbacks set
      /// forceUiRefreshProperty to true and to false.
      /// </summary>
      private readonly EventHystereses isBusyHysteresis;
      /// <summary>
      /// Set by UpdateConfiguredCameraActiveProperties. It is true when the configured primary
      /// camera name is in both the frame-source list and the watcher's active list; the command
      /// CanExecute handlers read this flag and the next one.
      /// </summary>
      private bool isPrimaryConfiguredCameraActive;
      private bool isSecondaryConfiguredCameraActive;
      /// <summary>
      /// Copied from CapturedImagesChangedEventArgs; while it is true,
      /// CaptureImageCommandCanExecute disables capturing.
      /// </summary>
      private bool reachedMaximumCapturedImages;
      private readonly IVideoOtoscopeConfiguration videoOtoscopeConfiguration;
      private CameraWatcher cameraWatcher;
      private IxtadorOtoscopy.Domain.ModelEntities.Otoscopy rightEarOtoscopyTest;
      private IxtadorOtoscopy.Domain.ModelEntities.Otoscopy leftEarOtoscopyTest;

      #endregion data members

      #region instance methods

      #region construction and finalization

      /// <summary>
      /// Creates the five routed commands once for the type, labelled with resource phrases; each
      /// instance constructor then binds them to this class's handlers.
      /// </summary>
      static OtoscopyTestEditMainViewModel()
      {
         ClassType = typeof(OtoscopyTestEditMainViewModel);

         ToggleCameraCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.CameraPhrase);
         RefreshCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.RefreshPhrase);
         CaptureImageCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.CapturePhrase);
         SaveTestCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.SavePhrase);
         DeleteSnapshotsCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.DeletePhrase);
      }

      public OtoscopyTestEditMainViewModel(
         IVideoOtoscopeConfiguration videoOtoscopeConfiguration,
         IxtadorOtoscopy.Domain.ModelEntities.Otoscopy rightEarOtoscopy,
         IxtadorOtoscopy.Domain.ModelEntities.Otoscopy leftEarOtoscopy)
      {
         this.connectivityLock = new object();
         this.videoOtoscopeConfiguration = videoOtoscopeConfiguration;
         this.rightEarOtoscopyTest = rightEarOtoscopy;
         this.leftEarOtoscopyTest = leftEarOtoscopy;

         cameraWatcher = new CameraWatcher(
            videoOtoscopeConfiguration.PrimaryCamera,
            videoOtoscopeConfiguration.SecondaryCamera);
         // The cameras must be initialized here, because InitializeCameraPhrase, a few lines
         // below, queries cameraWatcher.ActiveCameras.
         cameraWatcher.InitializeCameras();

         RegisterClassCommandBinding(ClassType, ToggleCameraCommand, ToggleCameraCommandExecuted, ToggleCameraCommandCanExecute);
         RegisterClassCommandBinding(ClassType, RefreshCommand, RefreshCommandExecuted);
         RegisterClassCommandBinding(ClassType, CaptureImageCommand, CaptureImageCommandExecuted, CaptureImageCommandCanExecute);
         RegisterClassCommandBinding(ClassType, SaveTestCommand, SaveTestCommandExecuted);
         RegisterClassCommandBinding(ClassType, DeleteSnapshotsCommand, DeleteSnapshotsCommandExecuted, DeleteSnapshotsCommandCanExecute);

         propertyFactory = new PropertyFactory<OtoscopyTestEditMainViewModel>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(ForceUiRefreshPropertyName, out forceUiRefreshProperty);
         // InitializeCameraPhrase recomputes the camera flags and can block for up to ten seconds
         // while waiting for a camera. The phrase property must exist before GetActiveCameraName
         // runs, since that method reads CameraPhrase.
         propertyFactory.CreateProperty(CameraPhrasePropertyName, out cameraPhraseProperty, InitializeCameraPhrase());

         // The live video view model is built first because the snapshots list takes it as a
         // constructor argument. The name passed in is empty when the selected camera is not
         // connected.
         LiveVideoViewModel = new LiveVideoViewModel(this, GetActiveCameraName());
         OtoscopySnapshotsListViewModel = new OtoscopySnapshotsListViewModel(LiveVideoViewModel);
         OtoscopySnapshotsListViewModel.CapturedImagesCountChanged += OnCapturedImagesCountChanged;

         OtoscopyTestTabsViewModel = new OtoscopyTestTabsViewModel(
            rightEarOtoscopy.OtoscopyDetails.ToList(),
            leftEarOtoscopy.OtoscopyDetails.ToList());
         OtoscopyTestTabsViewModel.DeleteAssignedImage += DeleteAssignedImage;

         isBusyHysteresis = new EventHystereses(
            () => forceUiRefreshProperty.Value = true,
            () => forceUiRefreshProperty.Value = false,
            2000);

         // Subscribing last means no insert or remove handler runs before the property factory,
         // the child view models and the hysteresis exist.
         cameraWatcher.UsbCameraInserted += OnUsbCameraInserted;
         cameraWatcher.UsbCameraRemoved += OnUsbCameraRemoved;
      }

      #endregion construction and finalization

      /// <summary>
      /// Raised after a toggle, a refresh or a USB change. It carries the camera name from
      /// GetActiveCameraName, which may be empty.
      /// </summary>
      public event EventHandler<InitializeCameraEventArgs> InitializeCameraExecuted;

      #endregion instance methods

      #region instance properties/indexers

      public LiveVideoViewModel LiveVideoViewModel { get; private set; }
      public OtoscopySnapshotsListViewModel OtoscopySnapshotsListViewModel { get; private set; }
      public OtoscopyTestTabsViewModel OtoscopyTestTabsViewModel { get; private set; }

      public string CameraPhrase
      {
         get
         {
            return cameraPhraseProperty.Value;
         }

         private set
         {
            cameraPhraseProperty.Value = value;
         }
      }

      /// <summary>
      /// The getter ignores forceUiRefreshProperty and always returns true. Its effect is to ask
      /// WPF's CommandManager to re-run every CanExecute handler, so each read refreshes command
      /// enabled states.
      /// </summary>
      public bool ForceUiRefresh
      {
         get
         {
            CommandManager.InvalidateRequerySuggested();
            return true;
         }
      }

      #endregion instance properties/indexers

      #region event handling methods

      private void ToggleCameraCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.Handled = true;
         // Switching is allowed only when both configured cameras are connected; with one camera
         // or none, the command stays disabled.
         e.CanExecute = isPrimaryConfiguredCameraActive && isSecondaryConfiguredCameraActive;
      }

      private void ToggleCameraCommandExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         e.Handled = true;

         // The phrase changes first so that GetActiveCameraName, which reads CameraPhrase, returns
         // the newly selected camera.
         CameraPhrase = TryToggleCameraPhrase(CameraPhrase);
         OnInitializeCameraExecuted(new InitializeCameraEventArgs(GetActiveCameraName()));
      }

      private void RefreshCommandExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         e.Handled = true;
         OnInitializeCameraExecuted(new InitializeCameraEventArgs(GetActiveCameraName()));
      }

      private void CaptureImageCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.Handled = true;
         // Example: with the primary connected, the secondary absent and the limit not reached,
         // this gives true. Once the snapshots list reports the maximum, it gives false whatever
         // the cameras.
         e.CanExecute = !reachedMaximumCapturedImages && (isPrimaryConfiguredCameraActive || isSecondaryConfiguredCameraActive);
      }

      private void CaptureImageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         e.Handled = true;
         LiveVideoViewModel.CaptureImageExecuted();
      }

      private void SaveTestCommandExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         e.Handled = true;

         // The order matters: a session must exist before UpdateOtoscopyTestsForCurrentSession
         // reads MainOffice.Instance.Session.
         EnsurePatientHasSession();
         UpdateOtoscopyTestsForCurrentSession();
         MainOffice.Instance.SavePatient();
      }

      private void DeleteSnapshotsCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         // Returning without setting Handled leaves CanExecute at its default of false. This
         // covers queries that arrive before the list view model exists or after Dispose clears
         // it.
         if (OtoscopySnapshotsListViewModel == null)
         {
            return;
         }

         e.Handled = true;
         e.CanExecute = OtoscopySnapshotsListViewModel.Snapshots.Any();
      }

      private void DeleteSnapshotsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
      {
         e.Handled = true;
         OtoscopySnapshotsListViewModel.DeleteSnapshots();
      }

      /// <summary>
      /// Picks the starting phrase: Camera1 if the primary is connected, otherwise Camera2 if the
      /// secondary is. It falls back to Camera1 when no camera is connected.
      /// </summary>
      private string InitializeCameraPhrase()
      {
         RefreshActiveAvailableCameras();

         if (isPrimaryConfiguredCameraActive)
         {
            return Resources.Camera1Phrase;
         }

         if (isSecondaryConfiguredCameraActive)
         {
            return Resources.Camera2Phrase;
         }

         return Resources.Camera1Phrase;
      }

      /// <summary>
      /// Waits, at most about ten seconds, until some camera is listed, then recomputes both
      /// configured-camera flags.
      /// </summary>
      private void RefreshActiveAvailableCameras()
      {
         TryWaitForActiveAvailableCameraSynchronization();
         UpdateConfiguredCameraActiveProperties();
      }

      private void OnUsbCameraInserted(object sender, CameraEventArgs e)
      {
         UsbCameraConnectivityChanged();
      }

      private void OnUsbCameraRemoved(object sender, CameraEventArgs e)
      {
         UsbCameraConnectivityChanged();
      }

      private void UsbCameraConnectivityChanged()
      {
         lock (connectivityLock)
         {
            // Reports the event to the hysteresis before the slower camera re-check below.
            isBusyHysteresis.OnEvent();

            // GetCameraPhrase re-checks the cameras while the lock is held, which can take up to
            // ten seconds. The event then carries the camera name for the possibly changed phrase.
            CameraPhrase = GetCameraPhrase(CameraPhrase);
            OnInitializeCameraExecuted(new InitializeCameraEventArgs(GetActiveCameraName()));
         }
      }

      private void OnCapturedImagesCountChanged(object sender, CapturedImagesChangedEventArgs e)
      {
         reachedMaximumCapturedImages = e.ReachedMaximumCapturedImages;
         isBusyHysteresis.OnEvent();
      }

      private void DeleteAssignedImage(object sender, AssignedImageDeletedEventArgs e)
      {
         this.OtoscopySnapshotsListViewModel.UpdateSnapshots(e);
      }

      #endregion event handling methods

      #region session methods

      private void EnsurePatientHasSession()
      {
         if (MainOffice.Instance.Session == null)
         {
            var session = new SuiteSession();
            MainOffice.Instance.Patient.Add(session);
            MainOffice.Instance.SetPatientSession(session);
         }
      }

      private void UpdateOtoscopyTestsForCurrentSession()
      {
         // Copies the tab contents into the two tests first, so the tests put into the session
         // carry the current details.
         AssignEarDetails();

         var session = MainOffice.Instance.Session;
         
         // Any Otoscopy test for the ear triggers a removal, but the object passed to Remove is
         // this view model's own test. Both tests are then added.
         if (session.Tests.ByType<IxtadorOtoscopy.Domain.ModelEntities.Otoscopy>().Any(t => t.Ear.Equals(Ear.Right)))
         {
            session.Remove(rightEarOtoscopyTest);
         }

         if (session.Tests.ByType<IxtadorOtoscopy.Domain.ModelEntities.Otoscopy>().Any(t => t.Ear.Equals(Ear.Left)))
         {
            session.Remove(leftEarOtoscopyTest);
         }

         session.Add(rightEarOtoscopyTest);
         session.Add(leftEarOtoscopyTest);
      }

      private void AssignEarDetails()
      {
         rightEarOtoscopyTest.OtoscopyDetails = OtoscopyTestTabsViewModel.GetOtoscopyDetails(Ear.Right);
         leftEarOtoscopyTest.OtoscopyDetails = OtoscopyTestTabsViewModel.GetOtoscopyDetails(Ear.Left);
      }

      #endregion session methods

      #region helper methods

      /// <summary>
      /// Moves from Camera1 to Camera2 only when the secondary is connected; any other input,
      /// Camera2 included, yields Camera1. Example: Camera1 with the secondary connected gives
      /// Camera2, and toggling again gives Camera1.
      /// </summary>
      private string TryToggleCameraPhrase(string currentCameraPhrase)
      {
         if (string.Equals(currentCameraPhrase, Resources.Camera1Phrase) && isSecondaryConfiguredCameraActive)
         {
            return Resources.Camera2Phrase;
         }

         return Resources.Camera1Phrase;
      }

      /// <summary>
      /// Keeps the current phrase if its camera is still connected. Otherwise it falls back to
      /// whichever camera is connected, preferring Camera1, and to Camera1 if none is. Example:
      /// current phrase Camera2, secondary unplugged, primary connected gives Camera1.
      /// </summary>
      private string GetCameraPhrase(string currentCameraPhrase)
      {
         RefreshActiveAvailableCameras();

         if (string.Equals(currentCameraPhrase, Resources.Camera1Phrase) && isPrimaryConfiguredCameraActive)
         {
            return Resources.Camera1Phrase;
         }
         
         if (string.Equals(currentCameraPhrase, Resources.Camera2Phrase) && isSecondaryConfiguredCameraActive)
         {
            return Resources.Camera2Phrase;
         }

         if (isPrimaryConfiguredCameraActive)
         {
            return Resources.Camera1Phrase;
         }

         if (isSecondaryConfiguredCameraActive)
         {
            return Resources.Camera2Phrase;
         }

         return Resources.Camera1Phrase;
      }

      private void TryWaitForActiveAvailableCameraSynchronization()
      {
         // Polling runs on a worker task so the wait can be bounded by the timeout below.
         var checkAnyActiveAvailableCameras = Task.Run(() => CheckAnyActiveAvailableCameras());

         try
         {
            // The method returns normally whether the cameras appear or the wait times out,
            // because the thrown TimeoutException is caught right below. Callers then read
            // whatever camera lists exist at that moment.
            if (checkAnyActiveAvailableCameras.Wait(TimeSpan.FromSeconds(10)))
            {
               return;
            }

            throw new TimeoutException();
         }
         catch (TimeoutException)
         {
         }
      }

      /// <summary>
      /// Loops once per second until the frame source lists some camera and the watcher reports
      /// some active camera; the two need not be the same device. The frame source is disposed when
      /// the loop returns.
      /// </summary>
      private void CheckAnyActiveAvailableCameras()
      {
         using (var cameraFrameSource = new CameraFrameSource())
         {
            while (true)
            {
               if (cameraFrameSource.AvailableCameras.Any() && cameraWatcher.ActiveCameras().Any())
               {
                  return;
               }

               Thread.Sleep(1000);
            }
         }
      }

      private string GetActiveCameraName()
      {
         // The phrase Camera1 selects the primary configured name; any other phrase selects the
         // secondary.
         string activeCameraName = CameraPhrase.Equals(Resources.Camera1Phrase)
            ? videoOtoscopeConfiguration.PrimaryCamera
            : videoOtoscopeConfiguration.SecondaryCamera;

         using (var cameraFrameSource = new CameraFrameSource())
         {
            // The configured name is returned only if it appears in both the frame-source list and
            // the watcher's active list; otherwise the result is string.Empty. Example: phrase
            // Camera2 with the secondary unplugged returns an empty name.
            var firstActiveAvailableCamera = GetActiveAvailableCameras(
               cameraFrameSource.AvailableCameras, cameraWatcher.ActiveCameras())
                  .ToList()
                  .FirstOrDefault(camera => camera.Name.Equals(activeCameraName));

            return firstActiveAvailableCamera != null ? firstActiveAvailableCamera.Name : string.Empty;
         }
      }

      private IEnumerable<Ixtador.Oto.VideoCamera.Camera> GetActiveAvailableCameras(
         IReadOnlyCollection<Ixtador.Oto.VideoCamera.Camera> availableCameras, IReadOnlyCollection<CameraProperties> activeCameras)
      {
         // Keeps the available cameras whose name passes EqualsOneOf against the array of active
         // camera names, and materializes the result with ToList.
         return availableCameras
            .Where(availableCamera => availableCamera.Name.EqualsOneOf(
               activeCameras.Select(activeCamera => activeCamera.Name).ToArray())).ToList();
      }

      protected virtual void OnInitializeCameraExecuted(InitializeCameraEventArgs e)
      {
         InitializeCameraExecuted?.Invoke(this, e);
      }

      private void UpdateConfiguredCameraActiveProperties()
      {
         using (var cameraFrameSource = new CameraFrameSource())
         {
            var activeAvailableCameras =
               GetActiveAvailableCameras(cameraFrameSource.AvailableCameras, cameraWatcher.ActiveCameras())
                  .ToList();

            // Both flags come from one snapshot of the lists, taken with a fresh CameraFrameSource
            // that is disposed afterwards.
            isPrimaryConfiguredCameraActive =
               activeAvailableCameras.Any(camera => camera.Name.Equals(videoOtoscopeConfiguration?.PrimaryCamera));

            isSecondaryConfiguredCameraActive =
               activeAvailableCameras.Any(camera => camera.Name.Equals(videoOtoscopeConfiguration?.SecondaryCamera));
         }
      }

      /// <summary>
      /// The view calls this when its window closes. It is true only when a test detail lacks an
      /// image and unassigned snapshots exist at the same time.
      /// </summary>
      public bool MatchesUnassignedSnapshotRule()
      {
         bool hasOtoscopyDetailWithoutAnImage = OtoscopyTestTabsViewModel.HasOtoscopyDetailWithoutAnImage;
         bool hasUnassignedSnapshots = OtoscopySnapshotsListViewModel.HasUnassignedSnapshots;

         return hasOtoscopyDetailWithoutAnImage && hasUnassignedSnapshots;
      }

      /// <summary>
      /// Each child's handlers are detached before that child is disposed and its reference
      /// cleared. The watcher's handlers are removed before the watcher is disposed, and
      /// base.Dispose runs last.
      /// </summary>
      public override void Dispose()
      {
         propertyFactory.Dispose();
         propertyFactory = null;

         OtoscopyTestTabsViewModel.DeleteAssignedImage -= DeleteAssignedImage;
         OtoscopyTestTabsViewModel.Dispose();
         OtoscopyTestTabsViewModel = null;

         OtoscopySnapshotsListViewModel.CapturedImagesCountChanged -= OnCapturedImagesCountChanged;
         OtoscopySnapshotsListViewModel.Dispose();
         OtoscopySnapshotsListViewModel = null;

         LiveVideoViewModel.Dispose();
         LiveVideoViewModel = null;

         cameraWatcher.UsbCameraInserted -= OnUsbCameraInserted;
         cameraWatcher.UsbCameraRemoved -= OnUsbCameraRemoved;
         cameraWatcher.Dispose();
         cameraWatcher = null;

         base.Dispose();
      }

      #endregion helper methods
   }
}
