/*
 * Keeps a patient's sessions in step with the running test battery and builds merged sessions from
 * several earlier ones. RefreshSession reconciles a session's tests with the battery, adds fresh
 * general and clinical comment records, and then folds the battery's session-info comments into
 * the session's stored records. When it folds comments in, it converts RTF input to plain text
 * before appending it to RTF, and it reports the result through the UI comment callbacks. The
 * CurrentGeneralSessionInfo and CurrentClinicalSessionInfo comments serve as the base text
 * whenever a stored record is still empty. MergePatientSessions builds a locked SuiteSession from
 * the test each merge entry supplies, combines their RTF comments through MergeSessionInfos, adds
 * the session to the patient and selects it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    public partial class MainOffice : NotifyPropertyChanged, IMainOffice
    {
        /// <summary>
        /// Silently does nothing when either argument is null, so the session's tests and comment
        /// records stay as they were.
        /// </summary>
        private void RefreshSession(ITestBattery testBattery, Session session)
        {
            if (session == null || testBattery == null)
            {
                return;
            }

            // Delete orphaned test models and add missing ones.
            session.Refresh(testBattery);

            // Always add general and clinical info to keep the entire history.
            var generalInfo = new GeneralSessionInfo { Comments = CurrentGeneralSessionInfo?.Comments };
            // Both records are seeded from the current comments, so each refresh adds one more
            // general and one more clinical record to the session.
            var clinicalInfo = new ClinicalSessionInfo { Comments = CurrentClinicalSessionInfo?.Comments };
            session.Add(generalInfo);
            session.Add(clinicalInfo);

            // Update session information.
            var session_info = testBattery.SessionInfo;
            // With no battery session info, the refresh ends here and only the two records just
            // added hold comments.
            if (session_info == null)
            {
                return;
            }

            #region Audiometry-specific session information.

            // The audiometry branch ends with its own return, so the tympanometry, general and
            // clinical checks below are skipped for audiometry info.
            if (session_info is AudiometrySessionInfo info)
            {
                var audiometrySessionInfo = session.FindSessionInfo<AudiometrySessionInfo>();
                // The audiometry record is created and added only once; later refreshes reuse the
                // one found and overwrite its norm fields.
                if (audiometrySessionInfo == null)
                {
                    audiometrySessionInfo = new AudiometrySessionInfo();
                    session.Add(audiometrySessionInfo);
                }

                // Norms are copied from teh result of the most recently executed audiometry test.
                audiometrySessionInfo.FreeFieldMultiSyllabicNormCurve = info.FreeFieldMultiSyllabicNormCurve;
                audiometrySessionInfo.FreeFieldSingleSyllabicNormCurve = info.FreeFieldSingleSyllabicNormCurve;
                audiometrySessionInfo.PhoneMultiSyllabicNormCurve = info.PhoneMultiSyllabicNormCurve;
                audiometrySessionInfo.PhoneSingleSyllabicNormCurve = info.PhoneSingleSyllabicNormCurve;
                audiometrySessionInfo.PtaFrequenciesAc = info.PtaFrequenciesAc;
                audiometrySessionInfo.PtaFrequenciesBc = info.PtaFrequenciesBc;

                // The clinical comment is built in four cases. When the stored text is non-empty,
                // the audiometry comment is appended to it. When the stored text is empty, it is
                // appended to the current clinical comment, or converted on its own if there is
                // none. When both texts are empty, the result is empty. For example, a stored "A"
                // in RTF with an incoming plain "B" gives "A" followed by "B" in RTF.
                var clinical_info = session.FindSessionInfo<ClinicalSessionInfo>();
                if (clinical_info == null)
                {
                    // A record created here is only attached to the session at the Add call after
                    // the branches, and its comments skip the RTF conversion.
                    clinical_info = new ClinicalSessionInfo { Comments = info.Comments };
                }
                else if (!string.IsNullOrEmpty(clinical_info.Comments))
                {
                    if (!string.IsNullOrEmpty(info.Comments))
                    {
                        // AppendPlainTextToRtf takes plain text, so RTF input is first reduced to
                        // plain text; the same conversion is used in the later branches.
                        if (StringUtil.IsRtfText(info.Comments))
                        {
                            var formatted_text = StringUtil.RtfToPlainText(info.Comments);
                            clinical_info.Comments = StringUtil.AppendPlainTextToRtf(clinical_info.Comments, formatted_text);
                        }
                        else
                        {
                            clinical_info.Comments = StringUtil.AppendPlainTextToRtf(clinical_info.Comments, info.Comments);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(info.Comments))
                {
                    // When the stored comment is empty, the in-memory current clinical comment
                    // becomes the base text, so earlier edits made in the UI are not lost.
                    if (CurrentClinicalSessionInfo?.Comments != null)
                    {
                        if (StringUtil.IsRtfText(info.Comments))
                        {
                            var comment = StringUtil.RtfToPlainText(info.Comments);
                            clinical_info.Comments = StringUtil.AppendPlainTextToRtf(CurrentClinicalSessionInfo?.Comments, comment);
                        }
                        else
                        {
                            clinical_info.Comments = StringUtil.AppendPlainTextToRtf(CurrentClinicalSessionInfo?.Comments, info.Comments);
                        }
                    }
                    else
                    {
                        clinical_info.Comments = StringUtil.PlainTextToRtf(info.Comments);
                    }
                }
                else
                {
                    clinical_info.Comments = string.Empty;
                }

                // Clearing the audiometry record's comment leaves the clinical record as the only
                // place these comments live.
                audiometrySessionInfo.Comments = string.Empty;
                session.Add(clinical_info);

                //Update the UI
                UpdateClinicalComment?.Invoke(clinical_info.Comments);
                return;
            }

            #endregion

            // For tympanometry, the code only makes sure a record exists; no fields are copied.
            if (session_info is TympanometrySessionInfo)
            {
                var tymSession = session.FindSessionInfo<TympanometrySessionInfo>();
                if (tymSession == null)
                {
                    tymSession = new TympanometrySessionInfo();
                    session.Add(tymSession);
                }
            }

            // The checks on session_info are separate type tests, so any that match run one after
            // another.
            if (session_info is GeneralSessionInfo generalSessionInfo)
            {
                var info_session = session.FindSessionInfo<GeneralSessionInfo>();
                if (info_session == null)
                {
                    info_session = new GeneralSessionInfo();
                    session.Add(info_session);
                }

                if (!string.IsNullOrEmpty(info_session.Comments))
                {
                    // When the stored general comment already has text, the incoming comment is
                    // appended as plain text. For example, a stored RTF "X" plus an incoming "Y"
                    // becomes "X" then "Y".
                    var comment = StringUtil.IsRtfText(generalSessionInfo.Comments) ? StringUtil.RtfToPlainText(generalSessionInfo.Comments) : generalSessionInfo.Comments;
                    info_session.Comments = StringUtil.AppendPlainTextToRtf(info_session.Comments, comment);
                }
                else
                {
                    var comment = StringUtil.IsRtfText(generalSessionInfo.Comments) ? StringUtil.RtfToPlainText(generalSessionInfo.Comments) : generalSessionInfo.Comments;
                    // An empty stored comment is rebuilt from the current general comment when
                    // that is non-null, or else converted from plain text to RTF.
                    if (CurrentGeneralSessionInfo?.Comments != null)
                    {
                        info_session.Comments = StringUtil.AppendPlainTextToRtf(CurrentGeneralSessionInfo?.Comments, comment);
                    }
                    else
                    {
                        info_session.Comments = StringUtil.PlainTextToRtf(comment);
                    }
                }

                //Update the UI
                UpdateGeneralComment?.Invoke(info_session.Comments);
            }

            if (session_info is ClinicalSessionInfo clinicalSessionInfo)
            {
                var info_clinical = session.FindSessionInfo<ClinicalSessionInfo>();
                if (info_clinical == null)
                {
                    info_clinical = new ClinicalSessionInfo();
                    session.Add(info_clinical);
                }

                if (!string.IsNullOrEmpty(info_clinical.Comments))
                {
                    var comment = StringUtil.IsRtfText(clinicalSessionInfo.Comments) ? StringUtil.RtfToPlainText(clinicalSessionInfo.Comments) : clinicalSessionInfo.Comments;
                    info_clinical.Comments = StringUtil.AppendPlainTextToRtf(info_clinical.Comments, comment);
                    // The log shows the comment as plain text, not the raw RTF.
                    Logger.Debug("RefreshSession method: append current clinical session info comment.  New value is:"+StringUtil.RtfToPlainText(info_clinical.Comments));
                }
                else
                {
                    var comment = StringUtil.IsRtfText(clinicalSessionInfo.Comments) ? StringUtil.RtfToPlainText(clinicalSessionInfo.Comments) : clinicalSessionInfo.Comments;
                    // This is the same fallback as in the general branch: the current clinical
                    // comment is the base text, and without it the new text alone is turned into
                    // RTF.
                    if (CurrentClinicalSessionInfo?.Comments != null)
                    {
                        info_clinical.Comments = StringUtil.AppendPlainTextToRtf(CurrentClinicalSessionInfo.Comments, comment);
                    }
                    else
                    {
                        info_clinical.Comments = StringUtil.PlainTextToRtf(comment);
                    }
                    Logger.Debug("RefreshSession method: set clinical session info comment.  New value is:" + StringUtil.RtfToPlainText(info_clinical.Comments));
                }

                //Update the UI
                UpdateClinicalComment?.Invoke(info_clinical.Comments);
            }
        }

        /// <summary>
        /// Fills shared examiner, facility and physician details on each test from the
        /// configuration and the office properties.
        /// </summary>
        private void UpdateCommonTestInformation(IEnumerable<Test> tests)
        {
            // The sequence is materialized once so it is not enumerated twice; an input that is
            // already a list is reused as is.
            var resultTests = tests as IList<Test> ?? tests?.ToList();
            if (tests == null || !resultTests.Any())
            {
                return;
            }

            var examinerLicense = string.Empty;
            foreach (var session in resultTests)
            {
                var testExaminerName = session.ExaminerName;
                // Matching is an exact string comparison on the examiner name, and the first
                // configured examiner wins.
                var examiner = configuration.Examiners.FirstOrDefault(x => x.Name.Equals(testExaminerName));
                // The license is reset for every test, so a match from an earlier test never
                // carries over to a test with no matching examiner.
                examinerLicense = examiner != null ? examiner.License : string.Empty;

                if (!string.IsNullOrEmpty(examinerLicense) && !string.IsNullOrEmpty(session.ExaminerName))
                    session.ExaminerLicense = ShortText.CreateShortText(examinerLicense);

                // Facility and physician are only filled in when the test has no value yet, so
                // names already saved on a test are kept.
                if (string.IsNullOrEmpty(session.FacilityName) && !string.IsNullOrEmpty(locationNameProperty.Value))
                    session.FacilityName = locationNameProperty.Value;

                if (string.IsNullOrEmpty(session.PhysicianName) && !string.IsNullOrEmpty(physicianNameProperty.Value))
                    session.PhysicianName = physicianNameProperty.Value;
            }
        }

        /// <summary>
        ///     Merge two sessions using the selected test.
        ///     Populate the new session with tests from the source session then add
        ///     test(s) from the selected session.
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="sessionsToMerge"></param>
        public void MergePatientSessions(Patient patient, List<MergeSession> sessionsToMerge)
        {
            // Each merge entry supplies one selected test from its source session, along with that
            // session's clinical and general comment records.
            var clinicalInfoList = new List<SessionInfo>();
            var generalInfoList = new List<SessionInfo>();
            var newSession = new SuiteSession();
            // The new session always ends up with a SpiritIIAudData object, even when no
            // audiometry test is merged.
            if (newSession.SpiritIIAudData == null)
            {
                newSession.SpiritIIAudData = new SpiritIIAudData();
            }

            sessionsToMerge.ForEach(s =>
            {
               
                // The second argument is true only when the selected test is an OAEScreenerTest.
                newSession.Add(s.GetTestToBeMerged(), s.SelectedTestType == typeof(OAEScreenerTest));
                if (s.SelectedTestType == typeof(Audiometry))//this is assuming that any Norrinix session used to copy spiritIIAudData will have an audiometry test
                {
                    // A missing device session is rebuilt from the source session's serialized
                    // form through the XML converter.
                    if (s.SelectedSession.SpiritIIAudData?.DeviceAudSession == null)
                    {
                        //this indicates an old SUV1 session that didn't save possible spiritIIAudData, so we lazy generate it.
                        var serializedSession = ((SuiteSession)s.SelectedSession).GetSerializedValue();
                        // This cast assumes the selected session is a SuiteSession.
                        var convertedSession = new SuiteDataConverter.SuiteXmlConverter().ConvertSuiteSession(serializedSession);
                        if (s.SelectedSession.SpiritIIAudData == null)
                            s.SelectedSession.SpiritIIAudData = new SpiritIIAudData();
                        // The converted session is attached only when it has data and audio data;
                        // WasAutoGenerated marks it as rebuilt rather than saved.
                        if (convertedSession != null && convertedSession.HasData && convertedSession.AudData != null)
                        {
                            s.SelectedSession.SpiritIIAudData.DeviceAudSession = convertedSession;
                            s.SelectedSession.SpiritIIAudData.WasAutoGenerated = true;
                        }

                        
                    }
                    //if it isn't null lets attempt to use it...
                    newSession.SpiritIIAudData = s.SelectedSession.SpiritIIAudData;
                    
                }
                // Sessions without a clinical or general record add nothing to these lists.
                clinicalInfoList.AddIfNotNull(s.SelectedSession.FindSessionInfo<ClinicalSessionInfo>());
                generalInfoList.AddIfNotNull(s.SelectedSession.FindSessionInfo<GeneralSessionInfo>());
            });

            // The merged comments are built only after every entry has been processed, so all
            // source comments are combined into one record of each kind.
            var clinical_info = new ClinicalSessionInfo {Comments = MergeSessionInfos(clinicalInfoList)};
            var general_info = new GeneralSessionInfo {Comments = MergeSessionInfos(generalInfoList)};

            newSession.Add(general_info);
            newSession.Add(clinical_info);

            // Change tracking is cleared before locking, so the new session starts out with no
            // pending changes.
            newSession.ResetIsChanged();
            newSession.Lock();
            newSession.IsMergedSession = true;

            patient.Add(newSession);
            patient.ResetIsChanged();
            // The caller's list is emptied, so the same list object reads as empty after the
            // merge.
            sessionsToMerge.Clear();

            // The test to select is chosen in priority order: audiometry, then tympanometry, then
            // OAE screener, then otoscopy. If none is present, Guid.Empty is passed.
            Test test = newSession.FindTest<Audiometry>();
            test = test ?? newSession.FindTest<Tympanometry>();
            test = test ?? newSession.FindTest<OAEScreenerTest>();
            test = test ?? newSession.FindTest<Otoscopy>();

            SetPatientAndSessionAndTest(patient, newSession.EntityId, test?.EntityId ?? Guid.Empty,null,false);
        }

        #region Private Methods

        /// <summary>
        ///     Helper method to merger session info rich text strings
        /// </summary>
        /// <param name="infos"></param>
        /// <returns></returns>
        private string MergeSessionInfos(List<SessionInfo> infos)
        {
            // Only comments that are RTF are passed to the merge, so plain-text comments are left
            // out of the result. For example, from "{\rtf1 A}" and "B", only the first is merged.
            return RtfUtil.MergeRtfStrings(infos
                .FindAll(info => StringUtil.IsRtfText(info.Comments))
                .Select(info => info.Comments)
                .ToList());
        }

        #endregion
    }
}
