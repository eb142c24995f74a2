/*
 * Handles test batteries that arrive from instruments and merges them into the current suite
 * session. OnNewTestsFromLegacyDevice decides whether a battery is rejected by a tympanometry
 * rule, accepted directly, or accepted only after the user confirms. UpdateSessionAction then
 * writes the battery into the existing session or a newly created one, picks the test to show, and
 * raises change notifications for the family and the selected test. The session held in
 * sessionProperty, CurrentTestFamily and CurrentSelectedTest are shared by all of these methods,
 * so changing one affects the family checks and comparisons in the others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorOtoscopy.Model;
using ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers;
using ValbeLia.IxtadorSuite.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.Rules;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Common;
using Ixtador.Wpf.Services;
using NLog;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorCore.Framework.Command;
using Telerik.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
  public partial class MainOffice : NotifyPropertyChanged, IMainOffice
  {
    #region Private Methods

    /// <summary>
    /// True only when both the current session and the given tests contain a test of the type that
    /// the current family maps to. Tympanometry, Reflex and MultiHz all map to Tympanometry tests,
    /// and any family not listed (for example WideBand) yields false.
    /// </summary>
    private bool HasTestsForCurrentFamily(IEnumerable<Test> tests)
    {      
      if (tests == null)
        return false;

      bool result = false;

      // Example: with the family set to Audiometry, a session holding an Audiometry and a battery
      // holding only Tympanometry gives false.
      if (Equals(CurrentTestFamily, TestFamily.Audiometry))
        result = sessionProperty.Value?.Tests?.Any(x => x is Audiometry) == true && tests.Any(x => x is Audiometry) == true;
      else if (ObjectUtil.EqualsOneOf(CurrentTestFamily, TestFamily.Tympanometry, TestFamily.Reflex, TestFamily.MultiHz))
        result = sessionProperty.Value?.Tests?.Any(x => x is Tympanometry) == true && tests.Any(x => x is Tympanometry) == true;
      else if (Equals(CurrentTestFamily, TestFamily.OAE))
        result = sessionProperty.Value?.Tests?.Any(x => x is OAEScreenerTest) == true && tests.Any(x => x is OAEScreenerTest) == true;
      else if (Equals(CurrentTestFamily, TestFamily.Otoscopy))
        result = sessionProperty.Value?.Tests?.Any(x => x is Otoscopy) == true && tests.Any(x => x is Otoscopy) == true;

      return result;
    }

    /// <summary>
    /// Returns true when the battery's first and last names equal the patient's, ignoring case. On
    /// a mismatch it warns the user and returns false.
    /// </summary>
    private bool DoNamesMatch(Patient patient, IPatientDemographics testBatteryDemographics)
    {
      bool result = string.Compare(testBatteryDemographics.FirstName, patient.FirstName, StringComparison.CurrentCultureIgnoreCase) != 0 ||
          string.Compare(testBatteryDemographics.LastName, patient.LastName, StringComparison.CurrentCultureIgnoreCase) != 0;

      if (result)
      {
        // string.Compare treats null and "" as different, so when each name is empty on both sides
        // the mismatch is cleared and the names count as matching.
        bool patientFirstNameIsNullOrEmpty = string.IsNullOrEmpty(patient.FirstName) && string.IsNullOrEmpty(testBatteryDemographics.FirstName);
        bool patientLastNameIsNullOrEmpty = string.IsNullOrEmpty(patient.LastName) && string.IsNullOrEmpty(testBatteryDemographics.LastName);

        if (patientFirstNameIsNullOrEmpty && patientLastNameIsNullOrEmpty)
          result = false;
      }
        

      if (!result)
        return true;

      // The text is built with {0} and {1} left open, so the string.Format below can put the two
      // duplicate-ID phrases above and below both patients' identifiers and full names.
      var warningMessageSb = "{0}" + Environment.NewLine + Environment.NewLine + Environment.NewLine;
      warningMessageSb += string.Format(Resources.SuitePatientInfoPhrase, patient.Identifier, PatientUtil.GetFullName(patient));
      warningMessageSb += Environment.NewLine + Environment.NewLine;
      warningMessageSb += string.Format(Resources.InstrumentPatientInfoPhrase, testBatteryDemographics.Identifier, PatientUtil.GetFullName(testBatteryDemographics));
      warningMessageSb += Environment.NewLine + Environment.NewLine + Environment.NewLine;

      string warningMessage = string.Format(warningMessageSb + "{1}", Resources.DuplicateDatabasePatientIDPhrase1, Resources.DuplicateDatabasePatientIDPhrase2);
      MessageBoxUtil.ShowWarning(warningMessage, Application.Current.MainWindow, Resources.DuplicateDatabasePatientIDTitle);

      return false;
    }

    /// <summary>
    /// Compares the originating device of the first matching test in the session with the one in
    /// the incoming battery. This is done only for Audiometry and Tympanometry.
    /// </summary>
    private bool IsFromDifferentDevice(ITestBattery testBattery)
    {
      // Passing the session's own tests makes this check only that the session holds a test of the
      // current family.
      if (!HasTestsForCurrentFamily(sessionProperty.Value?.Tests))
        return false;

      bool result = false;

      if (Equals(CurrentTestFamily, TestFamily.Audiometry))
      {
        var foundAudiometry = sessionProperty.Value?.Tests.FirstOrDefault(x => x is Audiometry) as Audiometry;
        var newAudiometry = testBattery.FirstOrDefault(x => x is Audiometry) as Audiometry;

        // The static Equals accepts nulls, so when both devices are null they count as the same
        // device.
        result = !Equals(foundAudiometry?.OriginatingAudiometer, newAudiometry?.OriginatingAudiometer);
      }
      else if (Equals(CurrentTestFamily, TestFamily.Tympanometry))
      {
        var foundTympanometry = sessionProperty.Value?.Tests.FirstOrDefault(x => x is Tympanometry) as Tympanometry;
        var newTympanometry = testBattery.FirstOrDefault(x => x is Tympanometry) as Tympanometry;

        result = !Equals(foundTympanometry?.OriginatingDevice, newTympanometry?.OriginatingDevice);
      }
      // Reflex, MultiHz and the other families pass the check above but still return false here.
      return result;
    }

    private void UpdateSessionAction(ITestBattery testBattery, SuiteSession session)
    {
      // Validate input
      if (testBattery == null || testBattery.Any() != true)
        return;

      // Log transferred tests
      LogTransferredTests(testBattery);

      // Update common fields
      UpdateCommonTestInformation(testBattery);

      // Create a new session, if none provided
      bool existingSession = session != null;
      // existingSession is captured before this assignment, so a newly created session is not
      // passed to RefreshSession below.
      session ??= CreateSession(testBattery);
      // Add Audiogram related Data to the Session
      Type testType = testBattery.GetType().GetGenericArguments()[0];
      // The battery's runtime type must be generic, because its first type argument decides
      // whether audiometer session data is attached.
      AddSessionSpiritIiAudData(testBattery, session, testType);

      // Switch the screen after adding data
      Test selectedTest = GetTestFromTestBattery(testBattery, CurrentTestFamily, true) ??
                          GetTestFromTestBattery(testBattery, TestFamily.Audiometry, false) ??
                          GetTestFromTestBattery(testBattery, TestFamily.WideBand, false) ??
                          GetTestFromTestBattery(testBattery, TestFamily.MultiHz, false) ??
                          GetTestFromTestBattery(testBattery, TestFamily.Tympanometry, false) ??
                          GetTestFromTestBattery(testBattery, TestFamily.Reflex, false) ??
                          GetTestFromTestBattery(testBattery, TestFamily.OAE, false) ??
                          GetTestFromTestBattery(testBattery, TestFamily.Otoscopy, false);
      // The preferred choice is a test of the current family, looked up with the true flag. If
      // there is none, the families are tried in the fixed order above, and the first one present
      // in the battery wins.
      CurrentSelectedTest = selectedTest;

      TestFamily testFamily = GetTestFamily(CurrentSelectedTest);
      // The family notification is raised only when the family changes, but the selected-test
      // notification below is raised every time.
      if (!Equals(testFamily, CurrentTestFamily))
      {
        CurrentTestFamily = testFamily;
        RaisePropertyChangedEvent(CurrentTestFamilyPropertyName);
      }
      RaisePropertyChangedEvent(CurrentSelectedTestPropertyName);

      // Refresh the existing session
      if (existingSession)
        RefreshSession(testBattery, session);

      // When the target is already the displayed session, only the comment callbacks are
      // refreshed. Otherwise the whole session is replaced.
      if (Equals(session, Session))
      {
        UpdateClinicalComment?.Invoke(sessionProperty.Value.FindSessionInfo<ClinicalSessionInfo>(null)?.Comments);
        UpdateGeneralComment?.Invoke(sessionProperty.Value.FindSessionInfo<GeneralSessionInfo>(null)?.Comments);
        // Like the two invokes above, these lines check FindSessionInfo for null, so a missing
        // session info is logged as an empty value.
        Logger.Debug("UpdateSessionAction method: update clinical session comment within same session: new value: " + sessionProperty.Value.FindSessionInfo<ClinicalSessionInfo>(null)?.Comments.RtfToPlainText());
        Logger.Debug("UpdateSessionAction method: update general session comment within same session: new value: " + sessionProperty.Value.FindSessionInfo<GeneralSessionInfo>(null)?.Comments.RtfToPlainText());
      }
      else
      {
        sessionProperty.Value = session;
      }
    }

    /// <summary>
    /// Only for Audiometry batteries: moves the device session from the watcher's current audiogram
    /// source into the suite session, creating SpiritIIAudData if it is missing.
    /// </summary>
    private void AddSessionSpiritIiAudData(ITestBattery testBattery, SuiteSession session, Type testType)
    {
      if (testType != typeof(Audiometry))
        return;

      var aSource = audiometerWatcher.CurrentAudiogramSourceAudiometer;

      if (aSource?.DeviceAudSession != null)
      {
        session.SpiritIIAudData ??= new SpiritIIAudData();
        session.SpiritIIAudData.DeviceAudSession = aSource.DeviceAudSession;

        // Clearing the source means a later battery finds null here and skips the move, so the
        // same device session is handed over only once.
        aSource.DeviceAudSession = null;
      }
    }

    private void OnNewTestsFromLegacyDevice(ITestBattery testBattery)
    {
      if (testBattery == null || testBattery.Any() != true)
        return;

      // Runs only when the principal tympanometer is a TympStar, and only for tympanometry tests
      // that came from a TympStar.
      if (tympanometerHolder.Principal != null && Equals(tympanometerHolder.Principal.TympanometerType, TympanometerTypes.TympStar))
      {
        foreach (Tympanometry foundTymp in testBattery.Where(test => test is Tympanometry).Select(test => test as Tympanometry))
        {
          if (foundTymp.OriginatingDevice.Equals(TympanometerTypes.TympStar))
          {
            Violation violation = TympanometryRules.Verify(foundTymp);
            if (violation != null)
            {
              Logger.Info($"Tympanometry rule violation: {violation}");
              ViolationEvent?.Invoke(violation);
              // The first violation rejects the whole battery, so none of its tests are accepted.
              return;
            }
          }
        }

      }

      SuiteSession session = sessionProperty.Value;
      // With no session loaded, there is nothing to overwrite, so the battery is accepted without
      // a prompt.
      if (session == null)
      {
        AcceptNewTestsFromDevice(testBattery);
        return;
      }

      // A session that cannot be edited is not changed in place. The user is asked whether to make
      // a new session, and declining calls brinodor9NewTestHystereses.OnEvent.
      if (session.IsEditable == false)
      {
        lock (TheLocker2)
        {
          // While ignoreTymp is true, the battery is dropped without a prompt.
          if (ignoreTymp == false)
          {
            AskBeforeDoing(() => AcceptNewTestsFromDevice(testBattery),
                   "",
                   Resources.DoYouWantToMakeNewSessionPhrase,
                   () => brinodor9NewTestHystereses.OnEvent(),
                   false);
          }
        }

        return;
      }

      // The overwrite prompt appears only when the session already has tests, both the session and
      // the battery hold tests of the current family, and AskBeforeRefresh is on. Declining keeps
      // the session as it is.
      if (sessionProperty.Value.Tests != null &&
          sessionProperty.Value.Tests.Any() &&
          HasTestsForCurrentFamily(testBattery) &&
          configuration.GeneralConfiguration.AskBeforeRefresh)
      {
        AskBeforeDoing(() => AcceptNewTestsFromDevice(testBattery),
                 "",
                 Resources.OverwriteCurrentSessionAreYouSurePhrase,
                 DoNothingAction,
                 false);

        return;
      }

      // Whether or not the session's tests have changed, the battery is accepted.
      if (sessionProperty.Value.IsChanged(ValbeLia.IxtadorCore.Domain.ModelEntities.Session.TestsPropertyName) == false)
        AcceptNewTestsFromDevice(testBattery);
      else
        AcceptNewTestsFromDevice(testBattery);
    }

    #endregion

    #region Private Event Handlers

    /// <summary>
    /// Compare and merged sessions are not synced back into the current session info.
    /// </summary>
    private void OnSessionInfosChangedEvent(object sender, PropertyChangedEventArgs e)
    {
      if (sessionProperty.Value.IsCompareSession || sessionProperty.Value.IsMergedSession)
        return;

     UpdateCurrentSessionInfo();
    }

    /// <summary>
    /// Names are updated only for a normal session that has a selected test.
    /// </summary>
    private void OnSessionTestsChangedEvent(object sender, PropertyChangedEventArgs e)
    {
      if (sessionProperty.Value.IsCompareSession || sessionProperty.Value.IsMergedSession)
        return;

      if (CurrentSelectedTest == null)
        return;

      UpdateNames();
    }

    #endregion
  }
}
