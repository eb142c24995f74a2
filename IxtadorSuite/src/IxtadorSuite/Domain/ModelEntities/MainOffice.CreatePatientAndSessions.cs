/*
 * Builds a read-only compare session that overlays several sessions' sound audiometry and device
 * pure-tone data on one primary session, and creates new patients and empty sessions. It also
 * reacts to configuration changes and checks whether the repository reports the patient as changed
 * elsewhere. Most paths end by writing the shared Session/sessionProperty, Patient,
 * CurrentSelectedTest and CurrentTestFamily state. A pending-changes prompt via AskBeforeDoing
 * comes before any replacement. CanceledNewPatientSessionAction is a one-shot flag checked after
 * Patient or Session is assigned, and cleared to null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Reports;
using ValbeLia.BrisaLor;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using OAEScreenerTest = ValbeLia.IxtadorOAEScreener.ModelEntity.OAEScreenerTest;
using Telerik.Windows.Diagrams.Core;
using Suite = ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    /// <summary>
    ///     Handles <see cref="Patient" />s and their <see cref="Session" />s.
    /// </summary>
    public partial class MainOffice : NotifyPropertyChanged, IMainOffice
    {
        /// <summary>
        ///     Create new compare session from multiple sessions for audiogram.
        /// </summary>
        /// <param name="sessions">All sessions to compare.</param>
        /// <param name="primarySession">Main element audiometry session to compare.</param>
        /// <returns></returns>
        public bool CreateCompareAudiogramSession(IEnumerable<Session> sessions, Session primarySession)
        {
            // Merged and compare sessions skip this prompt. For a normal session with unsaved
            // edits, the user is asked: the first delegate reverts the session, and the cancel
            // action sets a flag that makes the method return false before anything is built.
            if (!Session.IsCompareSession && !Session.IsMergedSession && Session.IsChanged())
            {
                var exitMethod = false;
                Action cancel = () => { exitMethod = true; };
                AskBeforeDoing(
                    () => RevertSessionAndSet(Patient, Session.EntityId, CurrentSelectedTest.EntityId,
                        CurrentTestFamily),
                    null, cancelAction: cancel);
                if (exitMethod)
                    return false;
            }

            // Materializes the sequence once, reusing it when it is already a list, because it is
            // filtered and enumerated several times below.
            var sessionList = sessions as IList<Session> ?? sessions.ToList();
            // A null primary or an empty list returns true without building or publishing a
            // compare session.
            if (primarySession == null || !sessionList.Any()) return true;

            var session = new SuiteSession {IsCompareSession = true};

            // The primary's tests already of type SuiteSoundAudiometry are added as the same
            // objects, only stamped with the primary's id. Other SoundAudiometry tests are wrapped
            // in a new SuiteSoundAudiometry carrying that id.
            foreach (var test in primarySession.FindTests<SoundAudiometry>())
                if (test is SuiteSoundAudiometry)
                {
                    (test as SuiteSoundAudiometry).OriginalSessionId = primarySession.EntityId;
                    session.AddHistoricalTest(test);
                }
                else
                {
                    session.AddHistoricalTest(
                        new SuiteSoundAudiometry(test, false, primarySession.EntityId));
                }

            // Tests from every non-primary session are wrapped, flagged IsSecondary and tagged
            // with their source session id. This keeps them separable from the primary's tests
            // inside the combined session.
            foreach (var s in sessionList.Where(x => x.EntityId != primarySession.EntityId))
                foreach (SoundAudiometry test in s.FindTests<SoundAudiometry>())
                    session.AddHistoricalTest(
                        new SuiteSoundAudiometry(new SoundAudiometry(test), false, s.EntityId)
                        {
                            IsSecondary = true,
                            OriginalSessionId = s.EntityId
                        });
            // If the primary lacks device pure-tone data anywhere along the chain, it is rebuilt
            // before being read.
            if (primarySession?.SpiritIIAudData?.DeviceAudSession?.AudData?.PureToneData == null)
                UpdateSpiritIIAudDataDeviceAudSession(primarySession as SuiteSession);
            if (primarySession.SpiritIIAudData.DeviceAudSession != null)
            {
                var deviceAudSession = primarySession.SpiritIIAudData.DeviceAudSession;
                // The compare session gets its own AudSession object that takes the primary's
                // SessionGuid and AudSettings.
                session.SpiritIIAudData.DeviceAudSession = new EvnoVik.AudSession()
                {
                    SessionGuid = deviceAudSession.SessionGuid,
                    AudSettings = deviceAudSession.AudSettings
                };
                // Works on a serialized copy, so tests appended below land only in the compare
                // session and not in the primary's stored data.
                var primaryPureToneData = GetPureToneDataCopy(primarySession);
                session.SpiritIIAudData.DeviceAudSession.AudData =
                    new EvnoVik.AudSessionAudData() {PureToneData = primaryPureToneData};
                var primaryPureToneTests = session.SpiritIIAudData.DeviceAudSession.AudData.PureToneData.PureToneTest;
                foreach (var otherSession in sessionList.Where(x => x.EntityId != primarySession.EntityId))
                {
                    // Each other session gets the same rebuild attempt. A session still without
                    // pure-tone data after that is skipped by the null check below.
                    if (otherSession?.SpiritIIAudData?.DeviceAudSession?.AudData?.PureToneData == null)
                        UpdateSpiritIIAudDataDeviceAudSession(otherSession as SuiteSession);
                    var otherPureToneData = GetPureToneDataCopy(otherSession);
                    var otherpureToneTests = otherPureToneData?.PureToneTest;
                    if (otherpureToneTests == null) continue;
                    foreach (var pureToneTest in otherpureToneTests)
                    {
                        // Every tone point of the other sessions' tests is marked selected before
                        // the test is appended to the primary's list.
                        foreach (var audTonePointRecord in pureToneTest.AudTonePoint)
                        {
                            audTonePointRecord.IsSelected = true;
                        }

                        primaryPureToneTests.Add(pureToneTest);
                    }
                }
            }

            session.AddHistoricalSessionInfos(primarySession);

            // If the current test is not sound audiometry, selection moves to the primary's
            // audiometry test.
            if (!(CurrentSelectedTest is SoundAudiometry))
            {
                CurrentSelectedTest = primarySession.FindTest<SoundAudiometry>();
            }

            // The combined session is shown read-only.
            session.IsEditable = false;

            // Building the session sets change flags on tests, session infos and the session
            // itself. Clearing all three means the published compare session starts with no
            // pending edits.
            foreach (var test in session.Tests.Where(x => x.IsChanged()))
            {
                test.ResetIsChanged();
            }

            foreach (var sessionInfo in session.SessionInfos.Where(x => x.IsChanged()))
            {
                sessionInfo.ResetIsChanged();
            }

            session.ResetIsChanged();

            // Published last, after every change flag is cleared.
            sessionProperty.Value = session;
            return true;
        }
        /// <summary>
        /// Returns null when any link from the session to its pure-tone data is null. Otherwise it
        /// makes a deep copy by serialize/deserialize round trip and derives audiogram points from
        /// the tone points, using that session's own device info.
        /// </summary>
        private static EvnoVik.PureToneData GetPureToneDataCopy(ValbeLia.IxtadorCore.Domain.Model.ISession session)
        {
            if (session?.SpiritIIAudData?.DeviceAudSession?.AudData?.PureToneData == null)
                return null;
            var result = EvnoVik.PureToneData.Deserialize(session.SpiritIIAudData.DeviceAudSession.AudData.PureToneData.Serialize());
            EvnoVik.PureToneData.CreateAudiogramPointFromTonePoint(result, session.SpiritIIAudData.DeviceAudSession.DeviceInfo);
            return result;
        }
        /// <summary>
        /// The runtime type of a non-null battery must be generic. Its first type argument chooses
        /// the id field: Audiometry sets AudiometrySessionId, Tympanometry sets
        /// TympanometrySessionId, and any other type sets neither, though tests are still refreshed
        /// and logged.
        /// </summary>
        private SuiteSession CreateSession(ITestBattery testBattery)
        {
            var session = SessionUtil.CreateSession(audiometerProxyProperty.Value);
            if (testBattery != null)
            {
                var type = testBattery.GetType().GetGenericArguments()[0];
                if (type == typeof(Audiometry))
                    session.AudiometrySessionId = testBattery.SessionId;
                if (type == typeof(Tympanometry))
                    session.TympanometrySessionId = testBattery.SessionId;
                RefreshSession(testBattery, session);
                UpdateCommonTestInformation(session.Tests);
                LogTransferredTests(testBattery);
                // With a battery, the session is returned without clearing change flags, so
                // transferred tests stay marked changed. Only the empty session has its flags
                // reset.
                return session;
            }

            session.ResetIsChanged();
            return session;
        }

        public void CreateNewPatient(IPatientDemographics patientDemographics = null)
        {
            // Assigning Patient may set CanceledNewPatientSessionAction. When it is true, the flag
            // is reset to null so it is consumed once, and no field is cleared.
            Patient = PatientUtil.CreatePatient(patientDemographics);
            if (CanceledNewPatientSessionAction == true)
            {
                CanceledNewPatientSessionAction = null;
                return;
            }

            // new Guid() is Guid.Empty, the same value CreateNewSession assigns.
            patientDeviceEntityId = new Guid();
            UpdateReliability(String.Empty);
            UpdatePhysician(String.Empty);
            UpdateExaminer(String.Empty);
            UpdateLocation(String.Empty);
            // Raised explicitly, because CurrentTestFamily is not reassigned here but may depend
            // on the new Patient.
            RaisePropertyChangedEvent(CurrentTestFamilyPropertyName);

            // The optional callback runs only after the fields are cleared.
            this.UpdateFourFieldsForNewSession?.Invoke();
        }

        /// <summary>
        ///     Create new <see cref="Session" /> for the <see cref="Patient" />.
        /// </summary>
        public void CreateNewSession()
        {
            // Families outside the list accepted by CanCreateNewSession make this a no-op.
            if (!CanCreateNewSession()) return;

            // With pending edits, the user must confirm. Declining leaves the current session
            // untouched.
            if (CheckSessionHasPendingChanges() &&
                !AskBeforeDoing(() =>
                {
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
                    // The revert target is the first test found in this order: audiometry,
                    // tympanometry, wideband, multi-Hz, OAE screener. With none found, Guid.Empty
                    // is passed.
                    var firstTest =
                        Session.FindTest<Audiometry>() ??
                        Session.FindTest<Tympanometry>() ??
                        Session.FindTest<WideBandTympanometry>() ??
                        Session.FindTest<MultiHzTympanometry>() ??
                        (Test)Session.FindTest<OAEScreenerTest>();
                    var family = GetTestFamily(firstTest);
                    RevertPatientPendingChanges(Patient, Session.EntityId, firstTest?.EntityId ?? Guid.Empty, family);

                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.None);
                }, Properties.Resources.AreYouSureCreatePhrase))
                return;

            // Passing null gives an empty session with change flags already reset.
            Session = CreateSession(null);
            Session.IsNewSessionWithoutTest = true;

            // Same one-shot cancel check as in CreateNewPatient, after the new Session is
            // assigned.
            if (CanceledNewPatientSessionAction == true)
            {
                CanceledNewPatientSessionAction = null;
                return;
            }

            // The new session starts on the audiometry family with no test selected. Unlike
            // CreateNewPatient, location is not cleared here.
            CurrentSelectedTest = null;
            CurrentTestFamily = TestFamily.Audiometry;
            patientDeviceEntityId = Guid.Empty;
            UpdateReliability(String.Empty);
            UpdatePhysician(String.Empty);
            UpdateExaminer(String.Empty);

            this.UpdateFourFieldsForNewSession?.Invoke();
        }



        public bool CanCreateNewSession()
        {
            // True only for these seven families. Any other current family blocks a new session.
            return ObjectUtil.EqualsOneOf(CurrentTestFamily, TestFamily.Audiometry, TestFamily.Tympanometry,
                TestFamily.WideBand,
                TestFamily.MultiHz,
                TestFamily.Reflex, TestFamily.OAE,
                TestFamily.Otoscopy);
        }

        private void OnConfigurationPropertyChangedEvent(object source,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var propertyName = propertyChangedEventArgs.PropertyName;
            // View modes and primary ear are updated even when no session is open.
            if (propertyName == Configuration.AudiometryConfigurationPropertyName)
                isAudiogramDualGraphViewProperty.Value = DefaultViews.Dual.Equals(
                    configuration.AudiometryConfiguration.DefaultView);
            if (propertyName == Configuration.TympanometryConfigurationPropertyName)
                isTympanogramDualGraphViewProperty.Value = DefaultViews.Dual.Equals(
                    configuration.TympanometryConfiguration.DefaultView);
            if (propertyName == Configuration.GeneralConfigurationPropertyName)
                PrimaryEar = configuration.GeneralConfiguration.PrimaryEar;

            // Only if there is a currentlyopen session
            if (sessionProperty == null || sessionProperty.Value == null) return;

            // The PTA recalculations below use the frequency lists currently in configuration.
            var currentSession = sessionProperty.Value;

            // PTAs are recalculated only for a IXTADOR 61 audiometer. A missing proxy skips the
            // recalculation.
            if (Suite.AudiometryConfiguration.AirConductionPureToneAverageFrequenciesPropertyName == propertyName &&
                Equals(audiometerProxyProperty.Value?.AudiometerType, AudiometerType.Beldevia))
            {
                currentSession.CalculateAirConductionPta(
                    configuration.AudiometryConfiguration.AirConductionPureToneAverageFrequencies);
            }

            if (Suite.AudiometryConfiguration.BoneConductionPureToneAverageFrequenciesPropertyName == propertyName &&
                Equals(audiometerProxyProperty.Value?.AudiometerType, AudiometerType.Beldevia))
            {
                currentSession.CalculateBoneConductionPta(
                    configuration.AudiometryConfiguration.BoneConductionPureToneAverageFrequencies);
            }

            if (audiometerProxyProperty.Value != null)
            {
                // Runs on every configuration property change, not only on serial number changes.
                // Only tests that are changed or have an empty serial are overwritten, so saved
                // tests keep their recorded instrument. Audiometers of type Norrinix take the
                // serial from Brinodor9Configuration.
                if (Equals(audiometerProxyProperty.Value.AudiometerType, AudiometerType.Norrinix))
                {
                    foreach (var test in currentSession.FindTests<SoundAudiometry>(x =>
                                 x.IsChanged() || string.IsNullOrEmpty(x.InstrumentSerialNumber)))
                        test.InstrumentSerialNumber = configuration.Brinodor9Configuration.SerialNumber;

                    foreach (var test in currentSession.FindTests<Speech>(x =>
                                 x.IsChanged() || string.IsNullOrEmpty(x.InstrumentSerialNumber)))
                        test.InstrumentSerialNumber = configuration.Brinodor9Configuration.SerialNumber;
                }

                // Beldevia audiometers take the serial from AudiometryConfiguration instead.
                if (Equals(audiometerProxyProperty.Value.AudiometerType, AudiometerType.Beldevia))
                {
                    foreach (var test in currentSession.FindTests<SoundAudiometry>(x =>
                                 x.IsChanged() || string.IsNullOrEmpty(x.InstrumentSerialNumber)))
                        test.InstrumentSerialNumber = configuration.AudiometryConfiguration.AudiometerSerialNumber;

                    foreach (var test in currentSession.FindTests<Speech>(x =>
                                 x.IsChanged() || string.IsNullOrEmpty(x.InstrumentSerialNumber)))
                        test.InstrumentSerialNumber = configuration.AudiometryConfiguration.AudiometerSerialNumber;
                }
            }

            if (tympanometerProxyProperty.Value != null)
            {
                // Tympanometry tests follow the same rule. Norrinix uses the Brinodor9 serial,
                // TympStar uses the tympanometry configuration serial, and other types leave
                // serials unchanged.
                if (Equals(tympanometerProxyProperty.Value.TympanometerType, TympanometerTypes.Norrinix))
                    foreach (var test in currentSession.FindTests<Tympanometry>(x =>
                                 x.IsChanged() || string.IsNullOrEmpty(x.InstrumentSerialNumber)))
                        test.InstrumentSerialNumber = configuration.Brinodor9Configuration.SerialNumber;
                else if (Equals(tympanometerProxyProperty.Value.TympanometerType, TympanometerTypes.TympStar))
                    foreach (var test in currentSession.FindTests<Tympanometry>(x =>
                                 x.IsChanged() || string.IsNullOrEmpty(x.InstrumentSerialNumber)))
                        test.InstrumentSerialNumber = configuration.TympanometryConfiguration.TympanometerSerialNumber;
            }
        }

        /// <summary>
        ///     Check if the current <see cref="Session" /> has been changed by another instrument connected to the session.
        /// </summary>
        /// <returns>True if session has been changed, false otherwise.</returns>
        private bool IsSessionChangedByAnother()
        {
            // When the repository reports no outside change, this returns false without prompting.
            if (!repositoryProperty.Value.IsChangedByAnother(patientProperty.Value))
                return false;

            var isSessionChangedByAnother = true;

            // Confirming clears the flag. So the result is true only when an outside change exists
            // and the user does not confirm.
            Action confirmAction = () => { isSessionChangedByAnother = false; };

            AskBeforeDoing(confirmAction,
                cancelAction: null,
                header: Properties.Resources.AreYouSureCreatePhrase,
                bodyText: Properties.Resources.AreYouSureSavedByAnotherPhrase);

            return isSessionChangedByAnother;
        }

        /// <summary>
        /// Stores the rendered custom report as a Base64 string on the open session's ImageString.
        /// The repository check and a non-null session are both required.
        /// </summary>
        private void SaveXpsDocumentAsSessionImage()
        {
            //only for Otoaccess  
            if (IsOtoAccessRepository && sessionProperty.Value != null)
                sessionProperty.Value.ImageString =
                    CustomReportUtil.ConvertCustomReportToBase64String(ReportingObjectFactory.Instance.ReportingObjects,
                        ComponentFactory.Instance);
        }
    }
}
