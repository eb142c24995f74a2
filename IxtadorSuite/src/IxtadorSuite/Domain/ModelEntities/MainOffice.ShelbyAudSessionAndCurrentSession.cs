/*
 * Keeps a session's device-format audiometry data (SpiritIIAudData.DeviceAudSession) in step with
 * its tests, and also handles current session info, test names and patient/session selection.
 * SetShelbyAudSession acts only when the session holds an Audiometry test. For sessions not from
 * Noah it calls UpdateSpiritIIAudDataDeviceAudSession, which standardizes speech monikers,
 * serializes the session, converts it with SuiteXmlConverter and attaches the result. For Noah
 * sessions it unlocks the session and removes any ACT and Weber tests so the conversion skips
 * them. It builds device records for those tests by hand, puts the original tests back and clears
 * the change flag. The remaining members read and write the shared patientProperty,
 * sessionProperty and sessionHolder state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Util;

using NLog;
using EvnoVik;
using SuiteDataConverter;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    using EvnoVik;
    using SuiteDataConverter;

    public partial class MainOffice : NotifyPropertyChanged, IMainOffice
    {
        public void SetShelbyAudSession()
        {
            // A null session or a null Tests list ends the call with nothing done; the next two
            // checks do the same for an empty list and for a list with no Audiometry.
            if (Session?.Tests == null)
            {
                return;
            }

            if (!Session.Tests.Any())
            {
                return;
            }

            if (!Session.Tests.OfType<Audiometry>().Any())
            {
                return;
            }

            // The OfType check above guarantees the list holds at least one Audiometry for Find to
            // locate.
            var aud = TestUtil.Find<Audiometry>(Session.Tests.ToList());
            // Check if Audiometer Type is AudioStar Pro 2 or Pello 2 + Point is from Amtas
            if (Equals(aud.OriginatingAudiometer, AudiometerType.AudioStarPro2) ||
                Equals(aud.OriginatingAudiometer, AudiometerType.Pello2))
            {
                // Only these two audiometer types are filtered here, and they go on only if the
                // data came from Amtas; other types, including a null OriginatingAudiometer, pass
                // through.
                if (!aud.IsFromAmtas)
                {
                    return;
                }
            }

            // Non-Noah sessions get only the generic conversion; the ACT and Weber hand-mapping
            // below is done for Noah sessions alone.
            if (!Session.IsSessionFromNoah)
            {
                UpdateSpiritIIAudDataDeviceAudSession();
                return;
            }

            // Get the ACT test if it exists
            // From the ACT test, get the ACT value and put that in the SpiritIIAudData.DeviceAudSession.AudData.ACTData.ACTThreshold
            var actTest = TestUtil.Find<AcousticContrastThresholdTest>(Session.Tests.ToList());
            bool hasActTest = actTest != null;

            // Get the from game pure tone tests (weber only)
            // How to map:
            // Test detail                  Shelby tone point
            // TestEarThreshold             =	StimulusLevel
            // Frequency                    =	StimulusFrequency
            // CompletionStatus             =	TonePointStatus
            var fromGamePureTones = TestUtil.Find<SoundAudiometry>(Session.Tests.ToList(),
                x => x.Purpose.Equals(MeasurementType.Weber));

            bool hasFromGameSoundAud = fromGamePureTones != null;

            if (Session.IsSessionFromNoah)
            {

                // keep a copy of the original list
                var ogTestsList = Session.Tests.ToList();

                ACTData actData = null;
                PureToneDataPureToneTest fromGamePureTone = null;

                // Unlocking happens only when a Remove is coming, since those calls edit the test
                // list.
                if (hasActTest || hasFromGameSoundAud)
                {
                    Session.Unlock();
                }

                if (hasActTest)
                {
                    // Removing the ACT test keeps it out of the serialized session that
                    // UpdateSpiritIIAudDataDeviceAudSession converts; its threshold is carried
                    // over through ACTData instead.
                    Session.Remove(actTest);
                    actData = new ACTData
                    {
                        ACTThreshold = actTest.ACTThreshold
                    };
                }

                if (hasFromGameSoundAud)
                {
                    Session.Remove(fromGamePureTones);

                    fromGamePureTone = new PureToneDataPureToneTest
                    {
                        TestType = AudTestType.Weber
                    };

                    // make some meas conditions
                    var measConditions = new List<AudMeasConditionsRecord>();
                    // Each tone point below refers back to this condition through
                    // AudMeasConditionGUID, so the GUID must be set before the points are built;
                    // each call makes a new one.
                    AudMeasConditionsRecord record = new AudMeasConditionsRecord
                    {
                        EarSide = EarSide.Unknown,
                        StimulusSignalType = SignalTypeDevice.PureTone,
                        StimulusSignalOutput = SignalOutputTypeDevice.Closed,
                        HearingCondition = HearingConditionDevice.Unmasked,
                        // VERY IMPORTANT
                        GUID = Guid.NewGuid().ToString()
                    };

                    measConditions.Add(record);
                    fromGamePureTone.AudMeasurementConditions = measConditions;

                    // process all the SoundAudPts
                    var tonePoints = new List<AudTonePointRecord>();
                    var speechDetails = fromGamePureTones.TestDetails.ToList();
                    var tonePointIdx = 0;
                    // Example: a detail with Frequency 1000, TestEarThreshold 35.0 and
                    // CompletionStatus WeberLeft gives StimulusFrequency 1000, StimulusLevel 35
                    // and TonePointStatus WeberLeft, with CreationIndex 0 for the first detail and
                    // 1 for the next. The frequency goes through ToString, so its text must parse
                    // as an integer or Convert.ToInt32 throws a FormatException.
                    // Convert.ToInt32(double) rounds halves to even, so 35.5 becomes 36 and 34.5
                    // becomes 34.
                    foreach (var speechDetail in speechDetails)
                    {
                        var tonePoint = new AudTonePointRecord
                        {
                            AudMeasConditionGUID = record.GUID,
                            StimulusFrequency = Convert.ToInt32(speechDetail.Frequency.ToString()),
                            StimulusLevel = Convert.ToInt32((double)(DoubleValue)speechDetail.TestEarThreshold),
                            TonePointStatus = ConvertEarToShelbyTonePointStatus(speechDetail.CompletionStatus),
                            CreationIndex = tonePointIdx
                        };
                        tonePoints.Add(tonePoint);
                        tonePointIdx++;
                    }
                    fromGamePureTone.AudTonePoint = tonePoints;

                }

                // Conversion runs only if tests remain after the removals; if ACT and Weber were
                // the only tests, the containers the hand-built data needs are created below
                // instead.
                if (Session.Tests.ToList().Count > 0)
                {
                    UpdateSpiritIIAudDataDeviceAudSession();
                }

                if (actData != null)
                {
                    // A missing DeviceAudSession or AudData is created with empty settings and
                    // device info so that the ACT data has somewhere to go.
                    if (Session.SpiritIIAudData.DeviceAudSession == null)
                    {
                        Session.SpiritIIAudData.DeviceAudSession = new AudSession
                        {
                            AudSettings = new AudSessionAudSettings(),
                            DeviceInfo = new DeviceInfoType()
                        };

                    }

                    if (Session.SpiritIIAudData.DeviceAudSession.AudData == null)
                    {
                        Session.SpiritIIAudData.DeviceAudSession.AudData = new AudSessionAudData();
                    }

                    Session.SpiritIIAudData.DeviceAudSession.AudData.ACTData = actData;
                }


                if (fromGamePureTone != null)
                {
                    // The same container creation as for ACT, carried down to the PureToneTest
                    // list. The Weber test is appended, so pure-tone tests that came from the
                    // conversion are kept.
                    if (Session.SpiritIIAudData.DeviceAudSession == null)
                    {
                        Session.SpiritIIAudData.DeviceAudSession = new AudSession
                        {
                            AudSettings = new AudSessionAudSettings(),
                            DeviceInfo = new DeviceInfoType()
                        };


                    }

                    if (Session.SpiritIIAudData.DeviceAudSession.AudData == null)
                    {
                        Session.SpiritIIAudData.DeviceAudSession.AudData = new AudSessionAudData();
                    }

                    if (Session.SpiritIIAudData.DeviceAudSession.AudData.PureToneData == null)
                    {
                        Session.SpiritIIAudData.DeviceAudSession.AudData.PureToneData = new PureToneData();

                    }

                    if (Session.SpiritIIAudData.DeviceAudSession.AudData.PureToneData.PureToneTest == null)
                    {
                        Session.SpiritIIAudData.DeviceAudSession.AudData.PureToneData.PureToneTest = new List<PureToneDataPureToneTest>();
                    }

                    Session.SpiritIIAudData.DeviceAudSession.AudData.PureToneData.PureToneTest.Add(fromGamePureTone);

                }

                // We are going to do this at the end - it's conditionalized on AudiogramPoints already having been created
                // Refreshing to create shelby audiogram points for audiograms for weber testing
                PureToneData.CreateAudiogramPointFromTonePoint(Session.SpiritIIAudData.DeviceAudSession?.AudData?.PureToneData,
                    Session.SpiritIIAudData.DeviceAudSession?.DeviceInfo);

                // Add them back in
                if (hasActTest || hasFromGameSoundAud)
                {
                    // The full snapshot is handed back, not only the tests that were removed.
                    Session.Add(ogTestsList);
                }

                // Clearing the flag keeps the remove/add round trip and the attached device data
                // from counting as user edits.
                Session.ResetIsChanged();

                // Lock is called only in public-data-only mode or when the audiometry has no
                // originating audiometer, whether or not the session was unlocked above; otherwise
                // an unlocked session stays unlocked.
                if (InternalTestModeUtil.UsePublicDataOnlyMode || aud.OriginatingAudiometer == null)
                {
                    Session.Lock();
                }
            }
        }

        // Conversion from enum from test detail > Shelby Audiogram Point 
        private EvnoVik.PointStatus ConvertEarToShelbyTonePointStatus(ValbeLia.GaldaLin.Domain.Model.CompletionStatus completionStatus)
        {
            // Note defaulting to a poor point status
            EvnoVik.PointStatus tonePointStatus = EvnoVik.PointStatus.NoResponse;

            // Each match overwrites the NoResponse default; any status other than these four ends
            // as NoResponse.
            if (Equals(completionStatus, CompletionStatus.WeberLeft))
            {
                tonePointStatus = EvnoVik.PointStatus.WeberLeft;
            }

            if (Equals(completionStatus, CompletionStatus.WeberRight))
            {
                tonePointStatus = EvnoVik.PointStatus.WeberRight;
            }

            if (Equals(completionStatus, CompletionStatus.WeberLeftRight))
            {
                tonePointStatus = EvnoVik.PointStatus.WeberLeftRight;
            }

            if (Equals(completionStatus, CompletionStatus.NoResponse))
            {
                tonePointStatus = EvnoVik.PointStatus.NoResponse;
            }

            return tonePointStatus;
        }

        /// <summary>
        /// With no argument this works on the current Session. A session unchanged before the call
        /// ends unchanged, because rewriting monikers and attaching device data are not user edits.
        /// </summary>
        private void UpdateSpiritIIAudDataDeviceAudSession(SuiteSession updatedSession = null)
        {
            if (updatedSession == null)
            {
                updatedSession = Session;
            }

            // The flag is read before monikers are rewritten and data attached, so it can be
            // restored at the end.
            var wasChanged = updatedSession.IsChanged();

            var speechTests = updatedSession.FindTests<Speech>();

            // Precursor - check for different representations of speech measure and speech material type here to convert 

            // Look through everything (in Session) to see if there's a Speech test - which looks through all the tests to determine
            // if there are any tests of CompoundTestType.Speech or of ConcreteTestType.Speech
            if (speechTests.Count > 0)
            {

                // For each speech test, look through measures
                foreach (var speechTest in speechTests)
                {
                    // Check speech measure first
                    var speechMeasures = speechTest.SpeechMeasures?.ToList();
                    // Tests with null or empty SpeechMeasures are skipped. Otherwise each
                    // measure's measurement and material monikers are replaced in place by their
                    // English form, so the converter sees one representation.
                    if (speechMeasures != null && speechMeasures.Count > 0)
                    {
                        foreach (var measure in speechMeasures)
                        {
                            if (measure.SpeechMeasurement != null)
                            {
                                // Standardize on the English moniker
                                var moniker = SpeechMeasurement.GetEnglishMoniker(measure.SpeechMeasurement.Moniker);
                                measure.SpeechMeasurement.Moniker = moniker;
                            }

                            if (measure.SpeechMaterialType != null)
                            {
                                // Standardize on the English moniker
                                var moniker = SpeechMaterial.GetEnglishMoniker(measure.SpeechMaterialType.Moniker);
                                measure.SpeechMaterialType.Moniker = moniker;
                            }
                        }
                    }
                }
            }

            // get the session into xelement
            var session = updatedSession.GetSerializedValue();

            var converter = new SuiteXmlConverter();
            var acSessionAudOnly2 = converter.ConvertSuiteSession(session);
            // This object is created even if the conversion yields nothing, so SpiritIIAudData is
            // non-null after every completed call.
            if (updatedSession.SpiritIIAudData == null)
            {
                updatedSession.SpiritIIAudData = new SpiritIIAudData();
            }

            if (acSessionAudOnly2 != null && acSessionAudOnly2.HasData && acSessionAudOnly2.AudData != null)
            {
                PureToneData.CreateAudiogramPointFromTonePoint(acSessionAudOnly2.AudData.PureToneData, acSessionAudOnly2.DeviceInfo);
                updatedSession.SpiritIIAudData.DeviceAudSession = acSessionAudOnly2;
                updatedSession.SpiritIIAudData.WasAutoGenerated = true;
                RefreshAudiometryGraphDisplay?.Invoke();
            }
            // This only clears the flag; a session that was already changed before the call stays
            // changed.
            if (!wasChanged)
            {
                updatedSession.ResetIsChanged();
            }
        }

        public void SetTympanometerTestBattery(ITestBattery testBattery)
        {
            // A public entry point that delegates unchanged to the private update.
            UpdateTympanometerTestBattery(testBattery);
        }

        private void UpdateTympanometerTestBattery(ITestBattery testBattery)
        {
            // The scaling check runs before the battery's tests are dispatched.
            this.CheckForScalingAlignment(testBattery);

            // A battery without patient demographics is routed as legacy-device input; one with
            // demographics is routed separately. Both paths then run the optional tympanometry and
            // reflex callbacks if assigned.
            if (testBattery.PatientDemographics == null)
            {
                OnNewTestsFromLegacyDevice(testBattery);
            }
            else
            {
                OnNewTestsWithDemographics(testBattery);
            }

            if (CheckCurrentActiveTympanometryView != null)
                CheckCurrentActiveTympanometryView();

            if (CheckReflexMultiHzTests != null)
                CheckReflexMultiHzTests();
        }

        public bool IsSessionUnassigned()
        {
            // Returns true only when there is no patient, or one with an empty identifier, while
            // the current session holds at least one test. A patient with an identifier gives
            // false whatever the session holds.
            if (patientProperty.Value == null ||
                string.IsNullOrEmpty(patientProperty.Value.Identifier))
            {
                return sessionProperty.Value != null && sessionProperty.Value.Tests.Any();
            }

            return false;
        }

        private void UpdateCurrentSessionInfo()
        {
            // Both info properties follow the principal session; with no principal session both
            // are cleared.
            var activeSession = sessionHolder.Principal;

            if (activeSession == null)
            {
                currentClinicalSessionInfoProperty.Value = null;
                currentGeneralSessionInfoProperty.Value = null;
                return;
            }

            currentClinicalSessionInfoProperty.Value = activeSession.FindSessionInfo<ValbeLia.IxtadorCore.Domain.ModelEntities.ClinicalSessionInfo>();
            currentGeneralSessionInfoProperty.Value = activeSession.FindSessionInfo<GeneralSessionInfo>();

            // Missing infos are created and added to the session, so both properties are non-null
            // whenever an active session exists.
            if (currentClinicalSessionInfoProperty.Value == null)
            {
                currentClinicalSessionInfoProperty.Value = new ValbeLia.IxtadorCore.Domain.ModelEntities.ClinicalSessionInfo();
                activeSession.Add(currentClinicalSessionInfoProperty.Value);
            }

            if (currentGeneralSessionInfoProperty.Value != null)
            {
                return;
            }
            currentGeneralSessionInfoProperty.Value = new GeneralSessionInfo();
            activeSession.Add(currentGeneralSessionInfoProperty.Value);
        }

        private void UpdateNames()
        {
            // Any exception is logged and the remaining assignments are skipped, so earlier
            // properties may already hold the new test's values.
            try
            {
                if (CurrentSelectedTest == null) return;

                // A null examiner becomes an empty string and a null facility falls back to the
                // configured location; reliability and physician are copied as they are, including
                // null.
                examinerNameProperty.Value = CurrentSelectedTest.ExaminerName ?? string.Empty;
                locationNameProperty.Value = CurrentSelectedTest.FacilityName ?? configuration.LocationName;
                reliabilityProperty.Value = CurrentSelectedTest.Reliability;
                physicianNameProperty.Value = CurrentSelectedTest.PhysicianName;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public void IfUnsavedWorkAskBeforeDoing(Action noAction)
        {
            var selectedPatient = patientProperty.Value;
            var selectedSession = sessionProperty.Value;
            // No prompt is shown when a patient is selected and unchanged with no session, or when
            // the session is unchanged, merged or a compare session. In every other case,
            // including no patient and no session, AskBeforeDoing receives noAction.
            if ((selectedPatient != null && !selectedPatient.IsChanged() && selectedSession == null) ||
                (selectedSession != null && (!selectedSession.IsChanged() || selectedSession.IsMergedSession ||
                 selectedSession.IsCompareSession)))
            {
                return;
            }

            AskBeforeDoing(DoNothingAction, string.Empty, null, noAction, false);
        }

        public void SetPatientSession(Session session)
        {
            if (session == null)
            {
                return;
            }

            // The current patient stays selected and only the session id changes; Guid.Empty and
            // null fill the remaining arguments.
            SetPatientAndSessionAndTestImpl(
                patientProperty.Value,
                session.EntityId,
                Guid.Empty,
                null);
        }

        public void SetPatientNewestSessionWithAudiology()
        {
            // The last session in list order that is not a compare session and holds audiometry is
            // chosen; if there is none, nothing changes.
            var lastSessionWithAudiology = patientProperty.Value.Sessions.LastOrDefault(x => !x.IsCompareSession && x.FindTests<Audiometry>().Any());
            if (lastSessionWithAudiology != null)
            {
                SetPatientAndSessionAndTestImpl(
                    patientProperty.Value,
                    lastSessionWithAudiology.EntityId,
                    Guid.Empty,
                    null);
            }
        }

        public void RefreshCurrentPatient(Guid sessionGuid, Test testToSet, TestFamily testFamily = null)
        {
            // Any missing input, such as a patient without an identifier, no sessions, an empty
            // guid or a null test, ends the call with nothing done.
            if (Patient?.Identifier == null || !Patient.Sessions.Any() || sessionGuid == Guid.Empty || testToSet == null)
            {
                return;
            }

            // An unknown guid falls back to the patient's last session.
            var targetSession = Patient.Sessions.FirstOrDefault(s => s.EntityId.Equals(sessionGuid)) ?? Patient.Sessions.LastOrDefault();
            if (Equals(targetSession, Session))
            {
                SetCurrentTest(testToSet, testFamily);
            }
            else
            {
                // For another session, the test and family are set before sessionProperty changes,
                // and then a Session change is raised. A missing family is looked up from the
                // test.
                CurrentSelectedTest = testToSet;
                CurrentTestFamily = testFamily ?? GetTestFamily(testToSet);
                sessionProperty.Value = (SuiteSession)targetSession;
                OnPropertyChangedEvent(this, new PropertyChangedEventArgs(nameof(Session)));
            }
        }

        public bool IsCurrentPatientLoadedAndEditable { get; set; }
    }

}
