/*
 * Handles the main screen's routed commands. Each CanExecute handler gates its command on the busy
 * flag, the session's lock, compare or merge state, the repository and whether a dialog service is
 * set. The matching Executed handler then either calls into mainOffice or opens that service's
 * dialog. The graph-swap handlers cycle the shared mainOffice flags IsPrimaryEarFirst,
 * IsAudiogramDualGraphView and IsTympanogramDualGraphView through fixed sequences. The transfer
 * handlers check device capability and versions before asking the device for tests. Several
 * handlers call isBusyHystereses.OnEvent before starting work that sets the busy state the
 * CanExecute handlers read.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Windows;
  using System.Windows.Input;
  using ValbeLia.GaldaLin.Domain.Model;
  using ValbeLia.IxtadorCore;
  using ValbeLia.IxtadorCore.Domain.Model;
  using ValbeLia.IxtadorCore.Domain.ModelEntities;
  using ValbeLia.IxtadorCore.Framework;
  using ValbeLia.IxtadorCore.Framework.Property;
  using ValbeLia.IxtadorCore.Repositories;
  using ValbeLia.IxtadorCore.Services;
  using ValbeLia.IxtadorCore.Util;
  using ValbeLia.IxtadorCoreReporting.Data;
  using ValbeLia.IxtadorCoreReporting.Interfaces;
  using ValbeLia.IxtadorCoreReporting.Services;
  using ValbeLia.IxtadorCoreReporting.Views;
  using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
  using ValbeLia.IxtadorSuite.Domain.ModelEntities;
  using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
  using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
  using ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel;
  using ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz;
  using ValbeLia.IxtadorSuite.Screens.MainScreen.Reflex;
  using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
  using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
  using ValbeLia.IxtadorSuiteCore.Services;
  using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
  using ValbeLia.IxtadorSuiteCore.Util;
  using ValbeLia.IxtadorTympanometry.Domain.Model;
  using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
  using Ixtador.Wpf.Services;
  using Path = System.IO.Path;

  public partial class PrimaryViewModel : ViewModel
  {
    #region Methods

    /// <summary>
    /// Forces the dual-graph layout with the primary ear first in two cases: on the tympanometry
    /// tab when the diagnostic data can be shown neither as TympStarPro data nor in the combined
    /// view, and on the MultiHz tab. The flags change only when the tympanogram is not already
    /// dual, so an existing swapped order is kept.
    /// </summary>
    private void OnCheckCurrentActiveTympanometryView()
    {
      if (SelectedTabItemIndex == TympanometryTabIndex)
      {
        if (!tympanometryViewModelProperty.Value.DiagnosticTympanogramViewModel.CombinedTympViewModel.IsTympStarProData() &&
          !tympanometryViewModelProperty.Value.DiagnosticTympanogramViewModel.CombinedTympViewModel.IsTympDataCanBeDispalyedInCombinedView())
        {
          if (mainOffice.IsTympanogramDualGraphView == false)
          {
            mainOffice.IsPrimaryEarFirst = true;
            mainOffice.IsTympanogramDualGraphView = true;
            mainOffice.IsAudiogramDualGraphView = true;
          }
        }
      }
      if (SelectedTabItemIndex == MultiHzTabIndex)
      {
        if (mainOffice.IsTympanogramDualGraphView == false)
        {
          mainOffice.IsPrimaryEarFirst = true;
          mainOffice.IsTympanogramDualGraphView = true;
          mainOffice.IsAudiogramDualGraphView = true;
        }
      }
    }

    /// <summary>
    /// Chooses a swap strategy from the current test. Diagnostic and screening tympanometry use the
    /// restricted cycle only on the tympanometry tab when their data cannot go into the combined
    /// view. Otoscopy and OAE just flip the ear order. Everything else uses the normal three-state
    /// cycle.
    /// </summary>
    private void LeftRightGraphsSwapExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (MainOffice.Instance.CurrentSelectedTest is DiagnosticTympanometry)
      {
        if (SelectedTabItemIndex == TympanometryTabIndex && !tympanometryViewModelProperty.Value.DiagnosticTympanogramViewModel.CombinedTympViewModel.IsTympStarProData() &&
          !tympanometryViewModelProperty.Value.DiagnosticTympanogramViewModel.CombinedTympViewModel.IsTympDataCanBeDispalyedInCombinedView())
        {          
          HandleTympDataGraphViewNotEnabledInCombinedView(Tympanometries.Diagnostic);          
        }
        else
          HandleDataGraphView();
      }
      else if(MainOffice.Instance.CurrentSelectedTest is ScreeningTympanometry)
      {
        if (SelectedTabItemIndex == TympanometryTabIndex && !tympanometryViewModelProperty.Value.ScreeningTympanogramViewModel.CombinedTympViewModel.IsTympStarProData() &&
            !tympanometryViewModelProperty.Value.ScreeningTympanogramViewModel.CombinedTympViewModel.IsTympDataCanBeDispalyedInCombinedView())
        {          
          HandleTympDataGraphViewNotEnabledInCombinedView(Tympanometries.Screening);          
        }
        else
          HandleDataGraphView();
      }
      else if (MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.Otoscopy) || MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.OAE))
      {
        mainOffice.IsPrimaryEarFirst = !mainOffice.IsPrimaryEarFirst;
      }
      else
      {
        HandleDataGraphView();
      }
    }

    /// <summary>
    /// Cycles through three layouts, written as (primaryFirst, audiogramDual, tympanogramDual).
    /// Starting from (true, false, false), the else branch gives (true, true, true). The first
    /// branch then gives (false, true, true), and the !IsPrimaryEarFirst branch returns to (true,
    /// false, false).
    /// </summary>
    private void HandleDataGraphView()
    {
      // All three flags set means dual view with the primary ear first, so the next step only
      // swaps the order.
      if (mainOffice.IsPrimaryEarFirst && mainOffice.IsAudiogramDualGraphView && mainOffice.IsTympanogramDualGraphView)
      {
        mainOffice.IsPrimaryEarFirst = !mainOffice.IsPrimaryEarFirst;
        return;
      }

      if (!mainOffice.IsPrimaryEarFirst)
      {
        mainOffice.IsAudiogramDualGraphView = false;
        mainOffice.IsTympanogramDualGraphView = false;
        mainOffice.IsPrimaryEarFirst = true;
      }
      else
      {
        mainOffice.IsAudiogramDualGraphView = true;
        mainOffice.IsTympanogramDualGraphView = true;
      }
    }

    /// <summary>
    /// Like HandleDataGraphView, but the tympanogram cannot drop to a single combined graph. From
    /// (false, true, true) the middle branch sets audiogramDual false. It sets tympanogramDual to
    /// the negation of the combined-view check, which is true whenever the caller's condition held,
    /// giving (true, false, true). From there the else branch flips to (false, true, true), so the
    /// two states alternate.
    /// </summary>
    private void HandleTympDataGraphViewNotEnabledInCombinedView(Tympanometries tympType)
    {
      if (mainOffice.IsPrimaryEarFirst && mainOffice.IsAudiogramDualGraphView && mainOffice.IsTympanogramDualGraphView)
      {
        mainOffice.IsPrimaryEarFirst = !mainOffice.IsPrimaryEarFirst;
        return;
      }

      if (!mainOffice.IsPrimaryEarFirst)
      {
        mainOffice.IsAudiogramDualGraphView = false;
        if (tympType == Tympanometries.Diagnostic)
        {
          // Dual stays on exactly when the diagnostic data cannot be shown in the combined view.
          mainOffice.IsTympanogramDualGraphView = !tympanometryViewModelProperty.Value.DiagnosticTympanogramViewModel.CombinedTympViewModel.IsTympDataCanBeDispalyedInCombinedView();
        }
        else if (tympType == Tympanometries.Screening)
        {
          mainOffice.IsTympanogramDualGraphView = !tympanometryViewModelProperty.Value.ScreeningTympanogramViewModel.CombinedTympViewModel.IsTympDataCanBeDispalyedInCombinedView();
        }
        mainOffice.IsPrimaryEarFirst = true;

        // The information message is shown once per view-model lifetime for each tympanometry
        // kind. Diagnostic and screening keep separate flags, so each can show it once.
        if (tympType == Tympanometries.Diagnostic)
        {
          if (!ShownTympClassicDataNotMatchWarning)
          {
            MessageBoxUtil.ShowInformation(ValbeLia.IxtadorSuite.Properties.Resources.TympStarClassicDataNotMatchWarningPhrase, null, ValbeLia.IxtadorSuite.Properties.Resources.InformationPhrase);
            ShownTympClassicDataNotMatchWarning = true;
          }
        }
        else if (tympType == Tympanometries.Screening)
        {
          if (!ShownScreeningTympClassicDataNotMatchWarning)
          {
            MessageBoxUtil.ShowInformation(ValbeLia.IxtadorSuite.Properties.Resources.TympStarClassicDataNotMatchWarningPhrase, null, ValbeLia.IxtadorSuite.Properties.Resources.InformationPhrase);
            ShownScreeningTympClassicDataNotMatchWarning = true;
          }
        }
      }
      else
      {
        // IsPrimaryEarFirst is true here, so flipping it always lands on the swapped dual layout
        // (false, true, true).
        mainOffice.IsAudiogramDualGraphView = true;
        mainOffice.IsTympanogramDualGraphView = true;
        mainOffice.IsPrimaryEarFirst = !mainOffice.IsPrimaryEarFirst;
      }
    }

    private void LeftRightGraphsSwapCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// Creating a patient hides the optional MultiHz and Reflex tabs and marks the new patient as
    /// not yet loaded and editable.
    /// </summary>
    private void NewPatientExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      isBusyHystereses.OnEvent();
      mainOffice.CreateNewPatient();
      IsMultiHzTabVisible = false;
      IsReflexTabVisible = false;
      mainOffice.IsCurrentPatientLoadedAndEditable = false;
    }

    private void NewPatientCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      IPatientRepository<Patient> patientRepository = mainOffice.Repository;
      // Disabled when no repository is configured, when the repository cannot save new patients,
      // or while busy.
      e.CanExecute = patientRepository != null && patientRepository.CanSaveNewPatient && !isBusy;
    }

    private void NewSessionExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Repeats the guard so the handler does nothing even when it runs without a prior CanExecute
      // query.
      if (!CanCreateNewSession())
      {
        return;
      }

      isBusyHystereses.OnEvent();

      mainOffice.CreateNewSession();

      // Switches to the tab for whatever test family mainOffice reports after the session has been
      // created.
      SelectedTabItemIndex = GetTabIndexForTestFamily(MainOffice.Instance.CurrentTestFamily);
    }

    private void NewSessionCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = CanCreateNewSession() && !isBusy;
    }

    /// <summary>
    /// False when there is no session, or when the session is a compare or merged view, besides
    /// mainOffice's own check.
    /// </summary>
    private bool CanCreateNewSession()
    {
      return mainOffice.CanCreateNewSession() && sessionHolder.Principal != null && !sessionHolder.Principal.IsCompareSession && !sessionHolder.Principal.IsMergedSession;
    }

    private void SelectPatientExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (PatientSelectionService == null)
      {
        return;
      }

      // Patient-selection mode is on only when mainOffice reports the current session as
      // unassigned.
      IsPatientSelection = MainOffice.Instance.IsSessionUnassigned();
      isBusyHystereses.OnEvent();

      // With an OtoAccess repository the repository performs the selection itself, and the
      // selection dialog is skipped.
      if (TrySelectPatient())
      {
        return;
      }

      PatientSelectionService.ShowDialog();
    }

    private void SelectPatientCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = PatientSelectionService != null && !isBusy;
    }

    /// <summary>
    /// Returns true only when the OtoAccess repository handled the selection, which tells the
    /// caller to stop.
    /// </summary>
    private bool TrySelectPatient()
    {
      if (!mainOffice.IsOtoAccessRepository)
      {
        return false;
      }

      // Special treatment for OtoAccess.
      mainOffice.Repository.SelectPatient();
      return true;
    }

    private void SelectSessionCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Session selection is available only with an OtoAccess repository; busy state is not
      // checked here.
      e.CanExecute = mainOffice.IsOtoAccessRepository;
    }
    
    private void SelectSessionExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (PatientSelectionService == null)
      {
        return;
      }

      // Opens the same selection dialog as patient selection, but with IsPatientSelection cleared.
      IsPatientSelection = false;
      isBusyHystereses.OnEvent();
      PatientSelectionService.ShowDialog();
    }

    private void CreatePatientListExecute(object sender, ExecutedRoutedEventArgs e)
    {
      if (CreatePatientListService == null)
      {
        return;
      }

      isBusyHystereses.OnEvent();
      CreatePatientListService.ShowDialog();
    }

    private void CreatePatientListCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = CreatePatientListService != null && !isBusy;
    }

    private void ConfigurationExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (ConfigurationDialogService != null)
      {
        ConfigurationDialogService.ShowDialog();
      }
    }

    private void ConfigurationCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = ConfigurationDialogService != null && !isBusy;
    }

    private void ManageTemplatesExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      ReportManager.ManageTemplatesFromPrimaryView(IxtadorSuiteApp.Current.MainWindow);
    }

    /// <summary>
    /// Shows the template browser modally and returns null when the dialog is cancelled or closed.
    /// On OK it returns the selected template's info, or a new empty TemplateInfo if nothing was
    /// selected. viewOnly is written only on OK. The view model is disposed when the using block
    /// ends, after its values have been read.
    /// </summary>
    public ITemplateInfo BrowseTemplates(bool browseAndEditMode, ref bool viewOnly, Window owner)
    {
      TemplateInfo templateInfo = null;

      using (var viewModel = new TemplateBrowserViewModel(settings.TemplateBrowserSettings, templateService, browseAndEditMode))
      {
        // A null owner falls back to the template editor window.
        if (owner == null)
          owner = templateEditorWindow;
        var window = WindowBuilder.CreateWindow(browseAndEditMode ? "Template Manager" : Properties.Resources.BrowsePhrase,
          new TemplateBrowserView(), viewModel, owner: owner);

        window.ResizeMode = ResizeMode.CanResize;
        // Browse-and-edit mode gets a taller window, 650 instead of 550, at a fixed width of 800.
        window.Height = browseAndEditMode ? 650 : 550;
        window.Width = 800;
        bool? dialogResult = window.ShowDialog();
        // The last browsed category is saved whatever the dialog result, so even a cancelled
        // browse remembers it.
        settings.TemplateBrowserSettings.LastBrowsedCategory = viewModel.Category;

        if (dialogResult != null && dialogResult == true)
        {
          templateInfo = (viewModel.SelectedTemplate != null) ? viewModel.SelectedTemplate.TemplateInfo : new TemplateInfo();
          viewOnly = viewModel.ViewOnly;
        }
      }
      return templateInfo;
    }

    private void ManageTemplatesCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = ReportManager.TemplateService.EnableManageTemplateMenuItem;
    }

    /// <summary>
    /// Deletes the tests of the current family, using the type of the active test on that family's
    /// tab. The tympanometry and reflex branches also pass the selected probe tone. A family with
    /// no branch deletes nothing, but tab visibility is still refreshed and the cursor reset.
    /// </summary>
    private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      Mouse.SetCursor(Cursors.Wait);

      if (Equals(mainOffice.CurrentTestFamily, TestFamily.Audiometry))
      {
        mainOffice.DeleteAudiometryTests(AudiometryViewModel.CurrentTest.MyType);
      }
      else if (Equals(mainOffice.CurrentTestFamily, TestFamily.Tympanometry))
      {
        mainOffice.DeleteTympanometryTests(tympanometryViewModelProperty.Value.CurrentTest.MyType, tympanometryViewModelProperty.Value.ProbeTone);
      }
      else if (Equals(mainOffice.CurrentTestFamily, TestFamily.WideBand))
      {
        mainOffice.DeleteWideBandTympTests();
      }
      else if (Equals(mainOffice.CurrentTestFamily, TestFamily.MultiHz))
      {
        mainOffice.DeleteMultiHzTests(multiHzViewModelProperty.Value.CurrentTest.MyType);
      }
      else if (Equals(mainOffice.CurrentTestFamily, TestFamily.Reflex))
      {
        mainOffice.DeleteReflexTests(reflexViewModelProperty.Value.CurrentTest, reflexViewModelProperty.Value.ProbeTone);
      }
      else if (Equals(mainOffice.CurrentTestFamily, TestFamily.OAE))
      {
        mainOffice.DeleteOaeTest();
      }
      else if (Equals(mainOffice.CurrentTestFamily, TestFamily.Otoscopy))
      {
        mainOffice.DeleteOtoscopyTest();
      }

      // Refreshes the optional tabs, which can depend on which tests remain after the deletion.
      OnUpdateOptionalTabsVisibility();
      Mouse.SetCursor(Cursors.None);
    }

    /// <summary>
    /// Disabled outright while fine-resolution audiometry data is selected on the audiometry tab.
    /// Otherwise it needs a session that is unlocked, not a compare or merged session, and holds at
    /// least one test, and the view must not be busy.
    /// </summary>
    private void DeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      Session session = sessionHolder.Principal;

      if (audiometryViewModelProperty.Value.FineResolutionData.IsSelected && IsAudiometryTabSelected)
      {
        e.CanExecute = false;
        return;
      }

      bool hasTests = sessionHolder.Principal != null && sessionHolder.Principal.Tests.Any();

      e.CanExecute = session != null && !session.IsLocked && !isBusy &&
        (sessionHolder.Principal == null || !sessionHolder.Principal.IsCompareSession && !sessionHolder.Principal.IsMergedSession);

      if (!e.CanExecute)
      {
        return;
      }

      if (!hasTests)
      {
        e.CanExecute = false;
      }
    }

    /// <summary>
    /// Toggles counsel mode and copies the new value to the information panel, so the two flags
    /// stay equal.
    /// </summary>
    private void CounselExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      isCounselModeProperty.Value = !isCounselModeProperty.Value;
      informationPanelViewModelProperty.Value.IsCounselMode = isCounselModeProperty.Value;
    }

    private void ConfigureCounselCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Audiogram overlays are refreshed only when the counsel configuration dialog returns true.
      if (CounselConfigurationDialogService != null && CounselConfigurationDialogService.ShowDialog())
      {
        AudiometryViewModel.UpdateOverlays();
      }
    }

    private void ConfigureCounselCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = CounselConfigurationDialogService != null;
    }

    private static void CounselCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    private void AboutExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (AboutService != null)
      {
        AboutService.ShowDialog();
      }
    }

    private void AboutCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = AboutService != null;
    }

    /// <summary>
    /// Each rule is evaluated into a local first, so every check runs on each query, including the
    /// enumeration of video capture devices in OtoscopeBusinessRulesMet. All must hold and the
    /// new-test dialog service must be set.
    /// </summary>
    private void NewOtoscopyTestCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      bool videoOtoscopeConnectionSelected = Configuration.Instance.GeneralConfiguration.VideoOtoscopeConnectionSelected;
      bool currentPatientPresent = MainOffice.Instance.IsCurrentPatientLoadedAndEditable;
      bool otoscopeMeetsBusinessRules = OtoscopeBusinessRulesMet();
      bool otoscopyNewTestMeetsBusinessRules = OtoscopyNewTestBusinessRulesMet();
      bool sessionMeetsBusinessRules = SessionBusinessRulesMet();
      bool repositoryMeetsBusinessRules = RepositoryBusinessRulesMet();

      e.CanExecute = videoOtoscopeConnectionSelected &&
                     currentPatientPresent &&
                     otoscopeMeetsBusinessRules &&
                     otoscopyNewTestMeetsBusinessRules &&
                     sessionMeetsBusinessRules &&
                     repositoryMeetsBusinessRules &&
                     NewOtoscopyTestService != null;
    }

    private void NewOtoscopyTestCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      NewOtoscopyTestService.ShowDialog();
    }

    /// <summary>
    /// Same gate as for a new otoscopy test, except that an otoscopy test made with the matching
    /// instrument must already exist.
    /// </summary>
    private void EditOtoscopyTestCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      bool videoOtoscopeConnectionSelected = Configuration.Instance.GeneralConfiguration.VideoOtoscopeConnectionSelected;
      bool currentPatientPresent = MainOffice.Instance.IsCurrentPatientLoadedAndEditable;
      bool otoscopeMeetsBusinessRules = OtoscopeBusinessRulesMet();
      bool otoscopyEditMeetsBusinessRules = OtoscopyEditTestBusinessRulesMet();
      bool sessionMeetsBusinessRules = SessionBusinessRulesMet();
      bool repositoryMeetsBusinessRules = RepositoryBusinessRulesMet();

      e.CanExecute = videoOtoscopeConnectionSelected &&
                     currentPatientPresent &&
                     otoscopeMeetsBusinessRules &&
                     otoscopyEditMeetsBusinessRules &&
                     sessionMeetsBusinessRules &&
                     repositoryMeetsBusinessRules &&
                     EditOtoscopyTestService != null;
    }

    private void EditOtoscopyTestCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      EditOtoscopyTestService.ShowDialog();
    }

    /// <summary>
    /// True only when the session holds an otoscopy test whose instrument description text equals
    /// the AlviNoName resource string; false with no session.
    /// </summary>
    private bool OtoscopyEditTestBusinessRulesMet()
    {
      if (mainOffice.Session != null)
      {
        return mainOffice.Session.Tests.Any(t => t is IxtadorOtoscopy.Domain.ModelEntities.Otoscopy && t.InstrumentDescription.ToString().Equals(Properties.Resources.AlviNoName));
      }
      
      return false;
    }

    /// <summary>
    /// With no session the rule passes. With a session it passes only while the session has no
    /// otoscopy test, so each session gets at most one.
    /// </summary>
    private bool OtoscopyNewTestBusinessRulesMet()
    {
      if (mainOffice.Session != null)
      {
        if (mainOffice.Session != null)
        {
          return !mainOffice.Session.Tests.Any(t => t is IxtadorOtoscopy.Domain.ModelEntities.Otoscopy);
        }

        return false;
      }
      
      return true;
    }

    private bool SessionBusinessRulesMet()
    {
      // A missing session passes; otherwise the session must not be blocked and the view must not
      // be busy.
      return mainOffice.Session == null || (!IsSessionBlocked() && !isBusy);
    }

    private bool RepositoryBusinessRulesMet()
    {
      // Needs a repository that can lock patient sessions, or a Noah repository outside
      // public-data-only mode.
      return mainOffice.Repository != null && (mainOffice.Repository.CanLockPatientSession || (mainOffice.IsNoahRepository && !IsNoahPublicDataOnlyMode));
    }

    /// <summary>
    /// False when neither a primary nor a secondary camera is configured. Otherwise true if any
    /// capture device's friendly name equals either configured name exactly.
    /// </summary>
    private bool OtoscopeBusinessRulesMet()
    {
      IVideoOtoscopeConfiguration videoOtoscopeConfiguration = Configuration.Instance.VideoOtoscopeConfiguration;

      if (videoOtoscopeConfiguration.PrimaryCamera.Equals(string.Empty) && videoOtoscopeConfiguration.SecondaryCamera.Equals(string.Empty))
      {
        return false;
      }

      return Telerik.Windows.Controls.RadWebCam.GetVideoCaptureDevices().Any(d => d.FriendlyName.Equals(videoOtoscopeConfiguration.PrimaryCamera)
                                                                              || d.FriendlyName.Equals(videoOtoscopeConfiguration.SecondaryCamera));
    }

    /// <summary>
    /// Runs the same guard as CanExecute, then the version checks, and returns silently on any
    /// failure. Only a device implementing IControllable is asked for its tests, after the busy
    /// hysteresis has started.
    /// </summary>
    private void TransferExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (!CanTransferExecute())
      {
        return;
      }

      if (IsInvalidAudiometer())
      {
        return;
      }

      if (IsInvalidTympanometer())
      {
        return;
      }
      
      var selectedDevice = selectedDeviceHolder.Principal as IControllable;
      if (selectedDevice == null)
      {
        return;
      }
      
      isBusyHystereses.OnEvent();

      selectedDevice.RequestTests();
    }

    /// <summary>
    /// True only for an audiometer whose version check fails while the instrument service version
    /// check passes. If the service version itself is invalid, this method does not block the
    /// transfer.
    /// </summary>
    private bool IsInvalidAudiometer()
    {
      return selectedDeviceHolder.Principal is ValbeLia.GaldaLin.Domain.Model.IAudiometer &&
      !mainOfficeHolder.Principal.IsAudiometerVersionValid() && mainOffice.IsInstrumentServiceVersionValid();
    }

    /// <summary>
    /// The same rule as IsInvalidAudiometer, applied to a tympanometer proxy and its own version
    /// check.
    /// </summary>
    private bool IsInvalidTympanometer()
    {
      return (selectedDeviceHolder.Principal is ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers.TympanometerProxy) &&
      !mainOfficeHolder.Principal.IsTympanometerVersionValid() && mainOffice.IsInstrumentServiceVersionValid();
    }

    private void TransferCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = CanTransferExecute();
    }

    /// <summary>
    /// The otoscopy family depends only on the selected hardware. Every other family needs an
    /// enabled IControllable device, a session that is absent or unlocked, no busy state and a
    /// collapsed compare-audiogram panel. The accepted read data types depend on the branch taken.
    /// </summary>
    private bool CanTransferExecute()
    {
      TestFamily selectedTestFamily = mainOffice.CurrentTestFamily;
      bool allegroConnection = Configuration.Instance.GeneralConfiguration.AllegroConnectionSelected;
      bool canTransferExecute;

      IDevice selectedDevice = selectedDeviceHolder.Principal;
      Session session = sessionHolder.Principal;
      bool audiogramIsExpanded = informationPanelViewModelProperty.Value.CompareAudiogramViewModel.IsExpanded;

      if (selectedTestFamily.Equals(TestFamily.Otoscopy))
      {
        return OtoscopyEnabledHardwareSelected();
      }

      // For tympanometry or reflex over an Allegro connection, the AllegroTymp read type is
      // accepted as well as All and Tympanometry.
      if (selectedTestFamily.EqualsOneOf(TestFamily.Tympanometry, TestFamily.Reflex) && allegroConnection)
      {
        canTransferExecute = (selectedDevice is IControllable
        && selectedDevice.IsEnabled
        && (selectedDevice.ReadDataType == ReadDataType.All ||
            selectedDevice.ReadDataType == ReadDataType.Tympanometry ||
            selectedDevice.ReadDataType == ReadDataType.AllegroTymp)
        && (session == null || !session.IsLocked)
        && !isBusy
        && !audiogramIsExpanded);
      }
      else
      {

        canTransferExecute = (selectedDevice is IControllable
        && selectedDevice.IsEnabled
        && (selectedDevice.ReadDataType == ReadDataType.All ||
            selectedDevice.ReadDataType == ReadDataType.Tympanometry)
        && (session == null || !session.IsLocked)
        && !isBusy
        && !audiogramIsExpanded);

      }

      return canTransferExecute;
    }

    /// <summary>
    /// Matches the device description text against an enum member's name. Otoscopy is enabled only
    /// when that model's FirmwareVersion compares strictly greater than the stored threshold for
    /// the model, so a device exactly at the threshold is rejected.
    /// </summary>
    private bool OtoscopyEnabledHardwareSelected()
    {
      IDevice selectedDevice = selectedDeviceHolder.Principal;
      if (selectedDevice == null)
      {
        return false;
      }

      if (selectedDevice.Description.ToString().Equals(AudiometerType.AudioStarPro2.ToString()) && selectedDevice.FirmwareVersion.CompareTo(otoscopyEnabledAudioStarPro2FirmwareVersion) > 0)
      {
        return true;
      }

      if (selectedDevice.Description.ToString().Equals(AudiometerType.Pello2.ToString()) && selectedDevice.FirmwareVersion.CompareTo(otoscopyEnabledPello2FirmwareVersion) > 0)
      {
        return true;
      }

      if (selectedDevice.Description.ToString().Equals(TympanometerTypes.TympStarPro2.ToString()) && selectedDevice.FirmwareVersion.CompareTo(otoscopyEnabledTympStarPro2FirmwareVersion) > 0)
      {
        return true;
      }

      return false;
    }

    private void SingleTransferCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Unlike the device transfer, this command needs no selected device, only that the view is
      // not busy and any session is not blocked.
      e.CanExecute = !isBusy && (mainOffice.Session == null || !IsSessionBlocked());
    }

    private void SingleTransferExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // The transfer is wrapped in an action so it can run directly or after a successful save of
      // a new patient.
      Action singleTransferAction = TransferSingleFile;

      // Starts the IO activity hysteresis before saving and transfers only if SavePatient returns
      // true. On a failed save the hysteresis is expired so the activity state does not linger.
      Action savePatientIfNeededAction = () =>
        {
          ioActivityEventHystereses.OnEvent();
          if (mainOffice.SavePatient())
          {
            singleTransferAction();
          }
          else
          {
            ioActivityEventHystereses.Expire();
          }
        };
      
      // An unsaved new patient triggers a prompt that defaults to yes, and the save-then-transfer
      // action runs through mainOffice.AskBeforeDoing.
      if(mainOffice.HasNewPatient())
      {
        mainOffice.AskBeforeDoing(savePatientIfNeededAction, ValbeLia.IxtadorSuite.Properties.Resources.SingleFileTransferMessageTitle, ValbeLia.IxtadorSuite.Properties.Resources.DoYouWantToSaveTheNewPatient, owner: null, defaultVal: true);
      }
      else
      {
        singleTransferAction();
      }    
    }

    #endregion
  }
}
