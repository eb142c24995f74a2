/*
 * Saves the current patient together with the open session, and deletes chosen groups of tests
 * from that session after the user confirms. LockSessionAndSavePatient and SavePatient both lead
 * into SavePatientImpl. SavePatientImpl copies the current comment infos into the session, stores
 * the session image, checks session and patient rules and saves the patient through the
 * repository. After a save it updates the general configuration and clears change flags. The two
 * delete methods gather matching tests, build a phrase for the prompt and the log, run
 * DeleteSessionTests through AskBeforeDoing and log only when that returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Ixtador.Wpf.Services;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.Rules;
using NLog;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
public partial class MainOffice : NotifyPropertyChanged, IMainOffice
{
  /// <summary>
  /// The session is locked before saving and stays locked only if the save succeeds. If the save
  /// returns false or throws, the lock taken here is released again.
  /// </summary>
  public void LockSessionAndSavePatient()
  {
    if (IsSessionChangedByAnother())
    {
      return;
    }

    SuiteSession session = sessionProperty.Value;
    // lockedHere is true only when this call does the locking. A session that is already locked,
    // or a null session, gives false, so a failed save never unlocks a lock it did not set.
    bool lockedHere = session != null && !session.IsLocked;
    if (lockedHere)
    {
      session.Lock();
    }

    try
    {
      if (!SavePatientImpl())
      {
        if (lockedHere)
        {
          session.Unlock();
        }
        return;
      }
    }
    catch (Exception)
    {
      if (lockedHere)
      {
        session.Unlock();
      }
      // The lock is released before rethrowing, and the exception then goes on to the caller
      // unchanged.
      throw;
    }

    // This is reached only after a successful save, and the session is left locked.
    StatusEvent?.Invoke(Resources.SessionLockedAndSavedPhrase);
  }

  /// <summary>
  /// On success it also clears the change flag held by sessionProperty, beyond the session's own
  /// flag that SavePatientImpl clears. The status message is raised only on success.
  /// </summary>
  public bool SavePatient()
  {
    var savedSuccessfully = SavePatientNoFeedback();
    if (savedSuccessfully)
    {
      sessionProperty.ResetIsChanged();
      StatusEvent?.Invoke(Resources.SessionDraftSavedPhrase);
    }

    return savedSuccessfully;
  }

  private bool SavePatientNoFeedback()
  {
    // The && short-circuits, so if IsSessionChangedByAnother returns true, no rules are checked,
    // nothing is saved and no message is shown here.
    bool sessionIsNotChanged = !IsSessionChangedByAnother();
    return sessionIsNotChanged && SavePatientImpl();
  }

        /// <summary>
        /// Returns false in three cases, each after showing a message box: rule violations, a
        /// FrameworkException, or any other exception. Comment infos and the session image are
        /// added before the rules run, so verification sees the session as it will be saved.
        /// </summary>
        private bool SavePatientImpl()
        {
            SetSessionInfo();
            SaveXpsDocumentAsSessionImage();

            var sessionSaveViolations = new List<Violation>();
            // Session and patient violations are gathered into one list so that the user gets a
            // single warning with one violation per line.
            sessionSaveViolations.AddRange(SessionRules.Verify(sessionProperty.Value));
            sessionSaveViolations.AddRange(PatientRules.Verify(patientProperty.Value, repositoryProperty.Value));

            if (sessionSaveViolations.Any())
            {
                var concatenatedViolations = new StringBuilder();
                foreach (var violation in sessionSaveViolations)
                {
                    concatenatedViolations.AppendLine(violation.ToString());
                }
                
                MessageBoxUtil.ShowWarning(concatenatedViolations.ToString());

                return false;
            }

            // The session is captured once here so that the post-save steps and the flag reset all
            // work on the same instance.
            SuiteSession currentSession = sessionProperty.Value;
            try
            {
                // Sessions flagged as merged are taken off the patient before the current session
                // is added and the patient is saved.
                var existingMergedSessionsPatient = patientProperty.Value.Sessions.ToList().FindAll(s=>s.IsMergedSession);
                patientProperty.Value.Remove(existingMergedSessionsPatient);

                patientProperty.Value.Add(sessionProperty.Value);
                repositoryProperty.Value.Save(patientProperty.Value, false);
            }
            catch(FrameworkException ex)
            {
                Logger.Warn(ex.Message);
                MessageBoxUtil.ShowWarning(ex.Message);

                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                MessageBoxUtil.ShowError(string.Format(Resources.FailedToSavePatient, patientProperty.Value.Identifier));

                return false;
            }

            // These steps run only after the repository save has succeeded.
            if (currentSession != null)
            {
                var generalConfig = IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance.GeneralConfiguration;

                // All four checks are computed before the if, so each category is examined even
                // when an earlier one already matched. Tests with a null or empty value are
                // skipped. The configuration is saved once if any category reports a new entry.
                bool hasNewExaminer = currentSession.FindTests<Test>(test => !string.IsNullOrEmpty(test.ExaminerName) && generalConfig.CheckForNewExaminer(test.ExaminerName)).Any();
                bool hasNewLocation = currentSession.FindTests<Test>(x => !string.IsNullOrEmpty(x.FacilityName) && generalConfig.CheckForNewLocation(x.FacilityName)).Any();
                bool hasNewReliability = currentSession.FindTests<Test>(x => !string.IsNullOrEmpty(x.Reliability) && generalConfig.CheckForNewReliability(x.Reliability)).Any();
                bool hasNewPhysician = currentSession.FindTests<Test>(x => !string.IsNullOrEmpty(x.PhysicianName) && generalConfig.CheckForNewPhysician(x.PhysicianName)).Any();

                if (hasNewExaminer || hasNewLocation || hasNewReliability || hasNewPhysician)
                {
                    Configuration.Instance.GeneralConfiguration.Save();
                }

                // Only the audiometry test returned by FindTest feeds UpdateExaminer. A null
                // examiner name is passed on as an empty string.
                var audiometry = currentSession.FindTest<Audiometry>();
                if (audiometry != null)
                {
                    string examinerName = audiometry.ExaminerName;
                    UpdateExaminer(string.IsNullOrEmpty(examinerName) ? string.Empty : examinerName);
                }
            }

            // The handler receives null when there is no session or the session has no clinical
            // info.
            UpdateClinicalComment?.Invoke(sessionProperty.Value?.FindSessionInfo<ClinicalSessionInfo>()?.Comments);
            currentSession?.ResetIsChanged();

            SessionHolderPrinciple?.ResetIsChanged();

            return true;
        }

        /// <summary>
        /// Adds new info objects holding copies of the current clinical and general comments.
        /// Nothing is added for a null session or null comments, but an empty comment string is
        /// still added.
        /// </summary>
        private void SetSessionInfo()
        {
            SuiteSession currentSession = sessionProperty.Value;

            if (currentSession == null)
            {
                return;
            }

            if (CurrentClinicalSessionInfo?.Comments != null)
            {
                ClinicalSessionInfo sessionInfo = new ClinicalSessionInfo { Comments = string.Copy(CurrentClinicalSessionInfo?.Comments) };
                currentSession.Add(sessionInfo);
            }

            if (CurrentGeneralSessionInfo?.Comments != null)
            {
                GeneralSessionInfo sessionInfo = new GeneralSessionInfo { Comments = string.Copy(CurrentGeneralSessionInfo?.Comments) };
                currentSession.Add(sessionInfo);
            }
        }

        /// <summary>
        /// A null testType returns at once, before any lookup or prompt.
        /// </summary>
        public void DeleteAudiometryTests(TestType testType)
        {
            if (testType == null)
            {
                return;
            }

            string testTypePhrase;
            if (Equals(testType, TestType.PureToneLowFrequency))
            {
                testTypePhrase = Resources.StandardAudiogram;
            }
            else if (Equals(testType, TestType.PureToneHighFrequency))
            {
                testTypePhrase = Resources.HighFrequencyAudiogram;
            }
            else
            {
                testTypePhrase = testType.LinguaFranca;
            }

            // Besides tests of the given type, related tests are appended. PureToneLowFrequency
            // also takes high-frequency audiometry, and Speech also takes BKB, QuickSIN and
            // acoustic contrast threshold tests.
            var testsToDelete = Session.FindTests<Audiometry>(x => Equals(x.TestType, testType));

            // collect all associated tests
            if (testType.Equals(TestType.PureToneLowFrequency))
            {
                testsToDelete.AddRange(Session.FindTests<Audiometry>(x => Equals(x.TestType, TestType.PureToneHighFrequency)));
            }
            else if (testType.Equals(TestType.Speech))
            {
                testsToDelete.AddRange(Session.FindTests<BkbTest>());
                testsToDelete.AddRange(Session.FindTests<QuickSinTest>());
                testsToDelete.AddRange(Session.FindTests<AcousticContrastThresholdTest>());
            }
            // Classification, noise monitoring and Stenger tests are added for every type. The
            // list can therefore be non-empty, and a prompt shown, even when no test of the
            // requested type exists.
            testsToDelete.AddRange(Session.FindTests<AudiometryClassification>());
            testsToDelete.AddRange(Session.FindTests<NoiseMonitoring>());
            testsToDelete.AddRange(Session.FindTests<StengerTest>());

            // With nothing to delete, only an error is logged and no prompt appears.
            if (!testsToDelete.Any())
            {
                LogTestDeleteFailure(testTypePhrase);
                return;
            }

            string confirmationMessage = string.Format(Resources.AreYouSureDeleteTestsPhrase, testTypePhrase);

            bool success = AskBeforeDoing(() => { DeleteSessionTests(testsToDelete); }, Resources.DeleteTestsMessageBoxTitle, confirmationMessage);

            if (success)
            {
                // The logged count includes the associated tests. For example, one low-frequency
                // and one high-frequency audiogram give "2 <phrase> tests deleted".
                Logger.Info(string.Format("{0} {1} tests deleted", testsToDelete.Count, testTypePhrase));
            }
        }

        private static void LogTestDeleteFailure(string testTypePhrase)
        {
            Logger.Error("Failed to find " + testTypePhrase + " test to delete");
        }

        /// <summary>
        /// Tests are matched by exact type equality. All branches filter by probe tone except
        /// EtfPerforatedTympanometry, whose messages also leave the tone out. A type matching no
        /// branch leaves the list empty and the phrase empty.
        /// </summary>
        public void DeleteTympanometryTests(Type testType, ProbeTone probeTone)
        {
            if (testType == null)
            {
                return;
            }

            List<Test> testsToDelete = new List<Test>();
            string confirmationMessage = string.Empty;
            string messagePhrase = string.Empty;
            // probeTone is read before the type is checked, so it has to be non-null for every
            // type, including the perforated one that ignores it.
            string probeToneLinguaFranca = probeTone.LinguaFranca;
            string testTypePhrase = string.Empty;

            if (testType == typeof(DiagnosticTympanometry))
            {
                // Each typed result is cast to Test so that every branch can share the one
                // List<Test> variable.
                testsToDelete = Session.FindTests<DiagnosticTympanometry>(x => Equals(x.ProbeTone, probeTone)).Select(test => test as Test).ToList();
                testTypePhrase = Resources.TympanogramPhrase;
                confirmationMessage = GetAskBeforeDeleteTympanometryMessage(testTypePhrase, probeToneLinguaFranca);
                // The log message is built now, with the count at collection time, and is used
                // only if the deletion is confirmed.
                messagePhrase = GetDeleteTympanometryTestMessage(testTypePhrase, testsToDelete.Count, probeToneLinguaFranca);
            }
            else if (testType == typeof(EtfIntactTympanometry))
            {
                testsToDelete = Session.FindTests<EtfIntactTympanometry>(x => Equals(x.ProbeTone, probeTone)).Select(test => test as Test).ToList();
                testTypePhrase = Resources.ETFIntactPhrase;
                confirmationMessage = GetAskBeforeDeleteTympanometryMessage(testTypePhrase, probeTone.LinguaFranca);
                messagePhrase = GetDeleteTympanometryTestMessage(testTypePhrase, testsToDelete.Count, probeToneLinguaFranca);
            }
            else if (testType == typeof(EtfPerforatedTympanometry))
            {
                testsToDelete = Session.FindTests<EtfPerforatedTympanometry>().Select(test => test as Test).ToList();
                testTypePhrase = Resources.ETFPerforatedPhrase;
                confirmationMessage = GetAskBeforeDeleteTympanometryMessage(testTypePhrase);
                messagePhrase = GetDeleteTympanometryTestMessage(testTypePhrase, testsToDelete.Count);
            }
            else if (testType == typeof(ScreeningTympanometry))
            {
                testsToDelete = Session.FindTests<ScreeningTympanometry>(x => Equals(x.ProbeTone, probeTone)).Select(test => test as Test).ToList();
                testTypePhrase = Resources.TympanometryScreeningPhrase;
                confirmationMessage = GetAskBeforeDeleteTympanometryMessage(testTypePhrase, probeTone.LinguaFranca);
                messagePhrase = GetDeleteTympanometryTestMessage(testTypePhrase, testsToDelete.Count, probeToneLinguaFranca);
            }
            else if (testType == typeof(EtfPatulousTympanometry))
            {
                testsToDelete = Session.FindTests<EtfPatulousTympanometry>(x => Equals(x.ProbeTone, probeTone)).Select(test => test as Test).ToList();
                testTypePhrase = Resources.PatulousETFPhrase;
                confirmationMessage = GetAskBeforeDeleteTympanometryMessage(testTypePhrase, probeTone.LinguaFranca);
                messagePhrase = GetDeleteTympanometryTestMessage(testTypePhrase, testsToDelete.Count, probeToneLinguaFranca);
            }

            if (!testsToDelete.Any())
            {
                LogTestDeleteFailure(testTypePhrase);
                return;
            }

            bool success = AskBeforeDoing(() => { DeleteSessionTests(testsToDelete); }, Resources.DeleteTestsMessageBoxTitle, confirmationMessage);

            if (success)
            {
                Logger.Info(messagePhrase);
            }
        }

        /// <summary>
        /// The overload without a probe tone uses the same confirmation format as the audiometry
        /// deletion.
        /// </summary>
        private static string GetAskBeforeDeleteTympanometryMessage(string testTypePhrase)
        {
            return string.Format(Resources.AreYouSureDeleteTestsPhrase, testTypePhrase);
        }

        private static string GetAskBeforeDeleteTympanometryMessage(string testTypePhrase, string probeToneLinguaFranca)
        {
            return string.Format(Resources.AreYouSureDeleteTestsForProbeTonePhrase, testTypePhrase, probeToneLinguaFranca);
        }

        private static string GetDeleteTympanometryTestMessage(string testTypePhrase, int testCount)
        {
            return string.Format("{0} {1} tests deleted", testCount, testTypePhrase);
        }

        /// <summary>
        /// For example, a count of 2 with phrase P and tone T gives "2 P tests (T) deleted".
        /// </summary>
        private static string GetDeleteTympanometryTestMessage(string testTypePhrase, int testCount, string probeToneLinguaFranca)
        {
            return string.Format("{0} {1} tests ({2}) deleted", testCount, testTypePhrase, probeToneLinguaFranca);
        }

    }
}
