/*
 * Builds an XML document for one client and the first audio session in that client's session list,
 * and writes it to a file on request. The constructor does all the work. It adds patient fields
 * under the Client root and adds a Session element. When a session exists, it also fills device
 * info, report text, PTA settings and weights, then one block each for pure tone, high frequency,
 * speech, SISI, QuickSIN and BKB-SIN data, and ends with an imported automated audiometry node. A
 * serialized snapshot of the session, taken early, supplies the report comment and that node.
 * Speech results are collected in a static list before being written, and SaveToFile persists
 * XmlDoc after construction.
 */
using EvnoVik.Queries;
using EvnoVik.Speech;
using EvnoVik.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace EvnoVik
{
    /// <summary>
    /// Defines the Spirit_I_Data_Writer Class
    /// </summary>
    public class Spirit_I_DataWriter
    {
        /// <summary>
        /// Because this list is static, every instance of the writer uses the same list. Its
        /// contents only describe the current session between the Clear call and the write loop
        /// inside one SaveSpeechDataTests run. Each run replaces whatever an earlier writer left in
        /// it.
        /// </summary>
        private static List<EvnoVik.Speech.SpiritISpeechData> SpiritISpeechData = new List<EvnoVik.Speech.SpiritISpeechData>();

        //Remember: this is the spirit1's DateTime Format, not audiometer !!!
        /// <summary>
        /// Gets the EnglishCulture.
        /// </summary>
        public static CultureInfo EnglishCulture { get; } = new CultureInfo("en-us");

        /// <summary>
        /// Gets or sets the XmlDoc
        /// </summary>
        public XmlDocument XmlDoc { get; private set; }

        /// <summary>
        /// Invoke method from External Library according by our report structure
        /// </summary>
        /// <param name="currentClient"></param>
        /// <param name="strDeviceCreatedDate"></param>
        public Spirit_I_DataWriter(Client currentClient, string strDeviceCreatedDate)
        {
            // The document starts with a root element named Client. The next lookup relies on that
            // name to find it again with the absolute XPath "/Client".
            XmlDoc = XmlHelper.CreateDocument("Client");

            // Only the first audio session is exported, and any later ones are ignored. A null
            // result is checked only after the patient data and an empty Session element have been
            // written.
            var currAudioSession = currentClient.Sessions.AudSession.FirstOrDefault();

            XmlElement clientElement = XmlHelper.SelectSingleNode(XmlDoc.DocumentElement, "/Client");

            //Step 2) this will prepare data for Patient
            SavePatientInfo(currentClient, clientElement);

            // Patient fields go directly under Client and are written first. As a result, a client
            // without any audio session still produces a document with patient data and an empty
            // Session.
            XmlElement sessionElement = clientElement.AddElement("Session");

            // Returning here leaves the Session element with no children. SaveSessionInfo, which
            // would otherwise add DeviceInfo, is never reached.
            if (currAudioSession == null)
                return;   //exist when there are no tests available

            // The snapshot is taken before CreatedDate is adjusted and before the Weber test is
            // removed, so it holds the session as received. Only its AudData/Comment and
            // AutomatedAudiometry nodes are read later, by SaveAcWeightsToReportElement and the
            // final block.
            var strAudioSession = currAudioSession.Serialize();
            var xml = new XmlDocument();
            xml.LoadXml(strAudioSession);

            // The created date is put in MST, or set to the device's date where the two differ

            //Notice: at the time of creation one has to have the Date of Birth!!!
            currAudioSession.CreatedDate = ToSpirit_I_ConverterHelper.CheckDateTimeValue(currAudioSession.CreatedDate, strDeviceCreatedDate);

            //Step 3) this will prepare data for Session
            SaveSessionInfo(currentClient, sessionElement);

            XmlElement symbolsetElement = sessionElement.AddElement("SymbolSet");
            // SymbolSet and the masking flag are written as their ToString forms, which are
            // culture-dependent only if they are numeric types.
            symbolsetElement.InnerText = currAudioSession.AudSettings.SymbolSet.ToString();

            XmlElement allowabilityElement = sessionElement.AddElement("AllowMaskedUnmaskedCohabit");
            allowabilityElement.InnerText = currAudioSession.AudSettings.AllowMaskedUnmaskedCohabit.ToString();

            // Both PTA list elements are created even when the lists are empty, so the Session
            // always carries them, possibly with no Frequency children.
            XmlElement ptaFrequenciesAcElement = sessionElement.AddElement("PTAFrequenciesAC");
            XmlElement ptaFrequenciesBcElement = sessionElement.AddElement("PTAFrequenciesBC");

            foreach (var ptaFrequency in currAudioSession.AudSettings.PTAFrequenciesAC)
                ptaFrequenciesAcElement.AddElement("Frequency").InnerText = ptaFrequency.ToString(CultureInfo.InvariantCulture);

            foreach (var ptaFrequency in currAudioSession.AudSettings.PTAFrequenciesBC)
                ptaFrequenciesBcElement.AddElement("Frequency").InnerText = ptaFrequency.ToString(CultureInfo.InvariantCulture);

            // AC weights must be written before BC weights. The AC step rebuilds the Report text
            // from the snapshot comment, and the BC step then appends to whatever Report already
            // holds. Reversing the calls would let the AC step overwrite the BC lines.
            SaveAcWeightsToReportElement(xml, sessionElement, currAudioSession,
                currAudioSession.AudSettings.PtaAcFrequencyWeights);
            SaveBcWeightsToReportElement(sessionElement, currAudioSession, currAudioSession.AudSettings.PtaBcFrequencyWeights);

            // All six data containers are created before any is filled. This fixes their order
            // under Session regardless of which tests have data.
            XmlElement toneElement = sessionElement.AddElement("PureTone");
            XmlElement hiFreqElement = sessionElement.AddElement("HighFrequency");
            XmlElement speechElement = sessionElement.AddElement("SpeechData");
            XmlElement sisiElement = sessionElement.AddElement("SisiData");
            XmlElement quickSinElement = sessionElement.AddElement("QuickSinData");
            XmlElement bkbSinElement = sessionElement.AddElement("BkbSinData");

            //NOTE:
            // +) As per Standard requirements the PureTone data should not have WEBER test !!!
            // + =>hence set these WEBER data to null

            var webertest = currAudioSession.AudData.PureToneData?
                .PureToneTest?.Find(t => t.TestType == AudTestType.Weber);

            // Find returns only the first Weber test, so only one is removed. If a session held
            // two Weber tests, the second would stay in the pure tone data.
            if (webertest!=null)
                currAudioSession.AudData.PureToneData?.PureToneTest?.Remove(webertest);
            // +) As per Standard requirements the PureTone STENGER should be only for Monoaural Tests!!!
            // + =>hence the logic bellow

            ToSpirit_I_ConverterHelper.PreparePureToneDataForConverter(currAudioSession);

            QueryComponent.ProcessSFPoint(currAudioSession);

            SaveToneData(toneElement, currAudioSession);
            SaveHiFreqData(hiFreqElement, currAudioSession);
            SaveSpeechData(speechElement, currAudioSession);
            SaveSISIData(sisiElement, currAudioSession);
            SaveQuickSinData(quickSinElement, currAudioSession);
            SaveBkbSinData(bkbSinElement, currAudioSession);

            // The automated audiometry data is copied verbatim from the serialized snapshot
            // instead of being rebuilt field by field. It becomes the last child of Session.
            if (currAudioSession.HasAutomatedAudiometryData)
            {
                // Both the AudSession root and its AutomatedAudiometry child must exist in the
                // snapshot. If either lookup returns null, nothing is appended.
                var automatedAudiometryNode = xml.SelectSingleNode("AudSession")?.SelectSingleNode("AutomatedAudiometry");
                if (sessionElement.OwnerDocument != null && automatedAudiometryNode != null)
                {
                    // A node from another XmlDocument cannot be appended directly. ImportNode with
                    // deep set to true copies it and all its descendants into this document first.
                    var node = sessionElement.OwnerDocument.ImportNode(automatedAudiometryNode, true);
                    sessionElement.AppendChild(node);
                }
            }
        }

        /// <summary>
        /// Rewrites the Report text as the original session comment followed by one line per AC
        /// frequency and its weight. The weight is matched by the frequency's position in
        /// PTAFrequenciesAC. With frequencies 500, 1000 and weights 0.4, 0.6, it appends "Frequency
        /// = 500, WeightingFactor = 0.4" and "Frequency = 1000, WeightingFactor = 0.6".
        /// </summary>
        private static void SaveAcWeightsToReportElement(XmlDocument xdoc, XmlElement sessionElement,
            AudSession audSession, List<double> weights)
        {
            // With no weights the Report keeps the text SaveSessionInfo gave it. The BC step then
            // appends directly to that text.
            if (weights.Count == 0)
                return;

            // The comment is read from the snapshot's inner XML. If the node is missing it is
            // null, and the StringBuilder starts empty.
            var comment = xdoc.SelectSingleNode("AudSession/AudData/Comment")?.InnerXml;

            var reportElement = XmlHelper.SelectSingleNode(sessionElement, "Report");

            var reportComment = new StringBuilder(comment);

            // Report exists only when the session HasData. Without it, the weights are dropped
            // silently.
            if (reportElement != null)
            {
                reportComment.Append(Environment.NewLine);

                if (audSession.AudSettings.PTAFrequenciesAC.Count > 0)
                {
                    reportComment.AppendLine("Pure Tone AC Frequency Weights");
                    foreach (var frequency in audSession.AudSettings.PTAFrequenciesAC)
                    {
                        // IndexOf returns the first position of the value. If a frequency appears
                        // twice in the list, both lines use the weight at its first position.
                        var i = audSession.AudSettings.PTAFrequenciesAC.IndexOf(frequency);
                        // The weights list must have at least as many entries as there are AC
                        // frequencies. Otherwise ElementAt throws ArgumentOutOfRangeException.
                        var weight = weights.ElementAt(i);
                        reportComment.AppendLine($"Frequency = {frequency}, WeightingFactor = {weight}");
                    }
                }
                // Setting InnerText replaces the whole Report content, so anything written to
                // Report before this call is discarded.
                reportElement.InnerText = reportComment.ToString();
            }
        }

        /// <summary>
        /// Appends a header and one line per BC frequency with its weight to the current Report
        /// content, pairing each frequency with the weight at the same index. It runs after the AC
        /// step, so those lines stay ahead of these.
        /// </summary>
        private static void SaveBcWeightsToReportElement(XmlElement sessionElement, AudSession audSession, List<double> weights)
        {
            if (weights.Count == 0)
                return;

            var reportElement = XmlHelper.SelectSingleNode(sessionElement, "Report");
            if (reportElement != null)
            {
                // Starts from the Report's current inner XML, which already includes the comment
                // and any AC lines. Unlike the AC step, it adds no leading newline, so the header
                // follows directly after the last AC line.
                var reportComment = new StringBuilder(reportElement.InnerXml);

              
                if (audSession.AudSettings.PTAFrequenciesBC.Count > 0)
                {
                    reportComment.AppendLine("Pure Tone BC Frequency Weights");
                    foreach (var frequency in audSession.AudSettings.PTAFrequenciesBC)
                    {
                        var i = audSession.AudSettings.PTAFrequenciesBC.IndexOf(frequency);
                        // As with AC, the weights list must be at least as long as
                        // PTAFrequenciesBC, and a repeated frequency reuses the weight at its
                        // first index.
                        var weight = weights.ElementAt(i);
                        reportComment.AppendLine($"Frequency = {frequency}, WeightingFactor = {weight}");
                    }
                }
                reportElement.InnerText = reportComment.ToString();
            }
        }

        /// <summary>
        /// Save xml data to file Remember: only FI is using Formatting=Indented due to the File Size it will eat up!
        /// </summary>
        /// <param name="nameWithPath"></param>
        public void SaveToFile(string nameWithPath)
        {
            try
            {
                // FileMode.Create creates the file or truncates an existing one, so a previous
                // export at the same path is replaced entirely.
                using (var fs = new FileStream(nameWithPath, FileMode.Create, FileAccess.Write))
                {
                    // UTF8Encoding constructed with false emits no byte order mark, so the file
                    // starts directly with the XML declaration.
                    using (var writer = new XmlTextWriter(fs, new UTF8Encoding(false)))
                    {   // we need to use UTF-8 Encoding WITHOUT ByteOrderMark
                        writer.Formatting = Formatting.Indented;
                        XmlDoc.Save(writer);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is printed to the console and then rethrown with "throw;", which
                // keeps the original exception type and stack trace for the caller.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Save session info
        /// </summary>
        /// <param name="currentClient"></param>
        /// <param name="sessionElement"></param>
        private void SaveSessionInfo(Client currentClient, XmlElement sessionElement)
        {
            // DeviceInfo is added before the null check, so it is always present under Session
            // whenever this method runs.
            XmlElement deviceInfoElement = sessionElement.AddElement("DeviceInfo");

            // Looks the session up again in the same way as the constructor, taking the first
            // entry of the client's audio session list.
            var currAudioSession = currentClient.Sessions.AudSession.FirstOrDefault();

            if (currAudioSession == null)
                return;

            SaveDeviceInfo(currAudioSession.DeviceInfo, deviceInfoElement);

            // Created uses a fixed pattern with seconds precision and no fraction or time zone
            // offset. The value is the CreatedDate already adjusted in the constructor.
            XmlHelper.WriteAttribute(
                sessionElement,
                "Created",
                XmlConvert.ToString(currAudioSession.CreatedDate, "yyyy-MM-ddTHH:mm:ss")
            );

            if (!currAudioSession.HasData)
                return;

            XmlElement guidElement = sessionElement.AddElement("Guid");
            guidElement.InnerText = currAudioSession.SessionGuid;

            XmlElement reportElement = sessionElement.AddElement("Report");
            // A missing AudData or comment becomes an empty Report element, not an absent one. The
            // weight methods rely on this, because they look Report up by name.
            reportElement.InnerText = currAudioSession?.AudData?.Comment ?? string.Empty;

            XmlElement moduleElement = sessionElement.AddElement("Module");
            if (moduleElement != null)
            {
                // The Module attributes repeat DeviceInfo's name and firmware version. They use
                // SetAttribute, while the other session fields are child elements.
                moduleElement.SetAttribute("ModuleName", currAudioSession.DeviceInfo.DeviceName);
                moduleElement.SetAttribute("ModuleVersion", currAudioSession.DeviceInfo.FirmwareVersion);
            }

            XmlElement reliabilityElement = sessionElement.AddElement("Reliability");
            reliabilityElement.InnerText = currAudioSession?.AudData?.Reliability ?? string.Empty;

            XmlElement testerElement = sessionElement.AddElement("Tester");
            //Notice: should be Required!
            if (!string.IsNullOrEmpty(currAudioSession.AudSettings.Tester))
            {
                testerElement.InnerText = currAudioSession.AudSettings.Tester;
            }
        }
        /// <summary>
        /// Save audiometer data
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <param name="deviceInfoElement"></param>
        private void SaveDeviceInfo(DeviceInfoType deviceInfo, XmlElement deviceInfoElement)
        {
            try
            {
                XmlElement serialElement = deviceInfoElement.AddElement("Serial");
                serialElement.InnerText = deviceInfo.Serial;

                XmlElement licenseNumberElement = deviceInfoElement.AddElement("LicenseNumber");
                licenseNumberElement.InnerText = deviceInfo.LicenseNumber;

                XmlElement deviceNameElement = deviceInfoElement.AddElement("DeviceName");
                deviceNameElement.InnerText = deviceInfo.DeviceName;

                XmlElement lastCalDateElement = deviceInfoElement.AddElement("LastCalDate");
                // The "d" format with the invariant culture gives a month/day/year short date with
                // four-digit year, independent of the machine's culture.
                lastCalDateElement.InnerText = deviceInfo.LastCalDate.ToString("d", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // The rethrown exception is a plain Exception carrying only the message. The
                // original exception type, inner exception and stack trace are not kept.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Save patient's information
        /// </summary>
        /// <param name="currentClient"></param>
        private void SavePatientInfo(Client currentClient, XmlElement patientElement)
        {
            try
            {
                //Guid may be used for identification of the Client
                XmlElement guidElement = patientElement.AddElement("Guid");
                guidElement.InnerText = currentClient.GUID;

                XmlElement firstNameElement = patientElement.AddElement("FirstName");
                firstNameElement.InnerText = currentClient.FirstName;

                XmlElement lastNameElement = patientElement.AddElement("LastName");
                lastNameElement.InnerText = currentClient.LastName;

                XmlElement idElement = patientElement.AddElement("Id");
                idElement.InnerText = currentClient.Id;

                XmlElement genderElement = patientElement.AddElement("Gender");
                // Gender is written as its enum member name.
                genderElement.InnerText = currentClient.Gender.ToString();

                XmlElement dateOfBirthElement = patientElement.AddElement("DateOfBirth");
                // DateOfBirth is copied as a string, exactly as the client object holds it, with
                // no date parsing or reformatting.
                dateOfBirthElement.InnerText = currentClient.DateOfBirth;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        #region Spirit_I_Audiometer/Session Element
        /// <summary>
        /// Builds the standard PureTone Data/RecordedData skeleton with its Stenger marker and
        /// Settings, then passes the RecordedData element to the converter helper to fill in the
        /// tone tests.
        /// </summary>
        private static void SaveToneData(XmlElement element, AudSession currentClientAudSession)
        {
            ToSpirit_I_ConverterHelper.SaveToneData(
                AddPTRecordedDataElementWithStenger(element, currentClientAudSession),
                currentClientAudSession);
        }

        /// <summary>
        /// Uses the same skeleton for high-frequency data, so the PureTone and HighFrequency blocks
        /// share the same Stenger value taken from the pure tone data.
        /// </summary>
        private static void SaveHiFreqData(XmlElement hiFreqElement, AudSession currentClientAudSession)
        {
            ToSpirit_I_ConverterHelper.SaveHiFreqData(
                AddPTRecordedDataElementWithStenger(hiFreqElement, currentClientAudSession),
                currentClientAudSession);
        }

        /// <summary>
        /// for the file format 
        /// F1 file format:
        /// 5.4.	PureToneData => 5.4.1.	Data => 5.4.1.1.	RecordedData
        /// Attributes: Stenger (optional) (+ or – or nothing is default)
        /// Contains elements: Test (any number and combination of elements), Settings, SetLastTone
        /// 5.4.1.2.	Test
        /// 5.4.1.3.	Settings
        /// 5.4.1.3.1.	TestStateSettings
        /// </summary>
        /// <param name="hiFreqElement"></param>
        /// <param name="currentClientAudSession"></param>
        /// <returns></returns>
        private static XmlElement AddPTRecordedDataElementWithStenger(XmlElement hiFreqElement, AudSession currentClientAudSession)
        {
            XmlElement dataElement = hiFreqElement.AddElement("Data");
            XmlElement recordedDataElement = dataElement.AddElement("RecordedData");
            {
                // A missing chain of objects falls back to the enum's default value and is then
                // mapped like any other value.
                var stenger = currentClientAudSession?.AudData?.PureToneData?.Stenger ?? default(StengerType);
                // Stenger is written as a child element, not an attribute. Plus gives "+", False
                // gives an empty string, and every other value gives "-".
                recordedDataElement.AddElement(
                    "Stenger",
                    stenger == StengerType.Plus ? "+" : (stenger == StengerType.False ? "" : "-"));
            }
            // The Settings element is added empty here, and the caller's converter may fill it.
            recordedDataElement.AddElement("Settings");
            return recordedDataElement;
        }

        /// <summary>
        /// Save Speech data
        /// </summary>
        /// <param name="speechElement"></param>
        /// <param name="currentClientAudSession"></param>
        private void SaveSpeechData(XmlElement speechElement, AudSession currentClientAudSession)
        {
            XmlElement dataElement = speechElement.AddElement("Data");
            XmlElement recordedDataElement = dataElement.AddElement("RecordedData");

            // Uses the same Stenger mapping as the pure tone block, but reads the marker from the
            // speech data: Plus gives "+", False gives an empty string, anything else gives "-".
            var stenger = currentClientAudSession?.AudData?.SpeechData?.Stenger ?? default(StengerType);
            recordedDataElement.AddElement(
                "Stenger",
                stenger == StengerType.Plus ? "+" : (stenger == StengerType.False ? "" : "-"));

            XmlElement settingsElement = recordedDataElement.AddElement("Settings");
            SaveNormCurves(settingsElement, currentClientAudSession);

            SaveSpeechDataTests(recordedDataElement, currentClientAudSession);
        }

        /// <summary>
        /// save the Speech record of the list to the recorded data elements
        /// </summary>
        /// <param name="recordedDataElement"></param>
        /// <param name="currentClientAudSession"></param>
        private void SaveSpeechDataTests(XmlElement recordedDataElement, AudSession currentClientAudSession)
        {
            // Clearing first is what keeps data from a previous writer's session out of this
            // document, since the list is shared by all instances.
            SpiritISpeechData.Clear();
            var speechTests = currentClientAudSession?.AudData?.SpeechData?.SpeechTest ?? new List<SpeechDataSpeechTest>();
            foreach (var speechTest in speechTests)
            {
                foreach (var conditionsRecord in speechTest.SpeechMeasurementConditions)
                {
                    // The clone is taken before any item is built from this condition. The second
                    // SRS/WRS pass uses the clone instead of the original record.
                    var conditionsRecord_designated = conditionsRecord.Clone();

                    // Points and the curve record are linked to their condition by GUID. If
                    // several curve records match, only the first is used. If none matches, crec
                    // is null and the item's PbMax, PbMin and roll-over values keep their
                    // defaults.
                    var sprecs = speechTest.SpeechResultPoint.Where(x => x.SpeechMeasConditionGUID == conditionsRecord.GUID).ToList();
                    var crec = speechTest.SpeechResultCurve.FirstOrDefault(x => x.SpeechMeasConditionGUID == conditionsRecord.GUID);

                    switch (speechTest.TestType)
                    {
                        // SRT and SDT produce one item per point, each with a one-point curve.
                        // Five points under one condition therefore give five Measured elements.
                        case SpeechTestType.SRT:
                        case SpeechTestType.SDT:
                            foreach (var speechPointsRecord in sprecs)
                                SpiritISpeechData.Add(CreateSpiritISpeechData(currentClientAudSession, speechTest.TestType, conditionsRecord, speechPointsRecord, crec));
                            break;
                        // SRS produces two items per transducer. The first has its measurement
                        // type set to SRSA by the updater, and the second, built from the cloned
                        // condition, keeps the type derived from the test type.
                        case SpeechTestType.SRS:
                            CreateSpiritISpeechData(ref SpiritISpeechData, currentClientAudSession, speechTest.TestType,
                                conditionsRecord, sprecs, crec, UpdateSrsMeasurementType);
                            //NOTE: we already have added at the first step, now designated
                            CreateSpiritISpeechData(ref SpiritISpeechData, currentClientAudSession, speechTest.TestType, conditionsRecord_designated, sprecs, crec, null);
                            break;
                        // WRS likewise yields two items per transducer. The first gets WRSS or
                        // WRSM depending on whether the condition uses monosyllabic words, and the
                        // second keeps the default mapping.
                        case SpeechTestType.WRS:
                            CreateSpiritISpeechData(ref SpiritISpeechData, currentClientAudSession, speechTest.TestType,
                                conditionsRecord, sprecs, crec, UpdateWrsMeasurementType);
                            //NOTE: we already have added at the first step, now designated
                            CreateSpiritISpeechData(ref SpiritISpeechData, currentClientAudSession, speechTest.TestType, conditionsRecord_designated, sprecs, crec, null);
                            break;
                        // MCL and UCL produce a single item per transducer, holding all of that
                        // transducer's points as a curve with no measurement-type update.
                        case SpeechTestType.MCL:
                        case SpeechTestType.UCL:
                            CreateSpiritISpeechData(ref SpiritISpeechData, currentClientAudSession, speechTest.TestType,
                                conditionsRecord, sprecs, crec, null);
                            break;
                        // UnKnown tests add nothing. The switch has no default branch, so any
                        // other enum value also adds nothing.
                        case SpeechTestType.UnKnown:
                            break;
                    }
                }
            }
            foreach (var spiritISpeechData in SpiritISpeechData)
            {
                var measuredElement = recordedDataElement.AddElement("Measured");
                spiritISpeechData.SaveData(measuredElement);
            }
        }

        /// <summary>
        /// Adds one item per distinct transducer found in the points, each carrying that
        /// transducer's points as a curve. If an updater is supplied, it adjusts the item before
        /// the curve is attached.
        /// </summary>
        private void CreateSpiritISpeechData(ref List<EvnoVik.Speech.SpiritISpeechData> spiritISpeechData, AudSession currentClientAudSession
            , SpeechTestType speechTestTestType
            , SpeechMeasConditionsRecord conditionsRecord
            , List<SpeechPointsRecord> points
            , SpeechCurveRecord crec
            , Action<List<SpiritISpeechPoint>, EvnoVik.Speech.SpiritISpeechData> UpdateMeasurementType)
        {
            // Collects the distinct transducers in point order, skipping repeats. With
            // points on transducers A, B, A, C the result is A, B, C.
            var transGuids = new List<string>();

            foreach (var speechPointsRecord in points)
            {
                if (transGuids.Contains(speechPointsRecord.TransducerGuid))
                    continue;
                transGuids.Add(speechPointsRecord.TransducerGuid);
            }

            foreach (var transGuid in transGuids)
            {
                var sd = CreateSpiritISpeechDataItem(currentClientAudSession, speechTestTestType, conditionsRecord, transGuid, crec);

                // Points are sorted by stimulus level, ascending. Levels 40, 20, 30 on one
                // transducer become a curve ordered 20, 30, 40, and OrderBy keeps the input order
                // for equal levels.
                var curve = points.Where(x => transGuid.Equals(x.TransducerGuid))
                    .OrderBy(x => x.StimulusLevel).ToList()
                    .Select(CreateSpiritISpeechPoint)
                    .ToList();

                // A null updater leaves the measurement type exactly as
                // CreateSpiritISpeechDataItem set it. The updaters in this file ignore the curve
                // argument.
                if (UpdateMeasurementType != null)
                    UpdateMeasurementType(curve, sd);

                sd.Curve = curve;

                spiritISpeechData.Add(sd);
            }
        }

        /// <summary>
        /// Forces the SRS measurement type to SRSA and leaves every other property as created.
        /// </summary>
        private static void UpdateSrsMeasurementType(List<SpiritISpeechPoint> curve, EvnoVik.Speech.SpiritISpeechData sd)
        {
            sd.MeasurementType = IXTADORSpeechMeasurementTypes.SRSA;
        }

        private static void UpdateWrsMeasurementType(List<SpiritISpeechPoint> curve, EvnoVik.Speech.SpiritISpeechData sd)
        {
            // MonoSyllabicWords conditions have SyllabicTypesTrue set to Single, so they become
            // WRSS, and every other speech type becomes WRSM. SyllabicTypes is then aligned with
            // that choice, replacing its default Multi, and the WRx comment is cleared.
            sd.MeasurementType = sd.SyllabicTypesTrue == SpiritI_WaveSpeechSyllabicTypes.Single ? IXTADORSpeechMeasurementTypes.WRSS : IXTADORSpeechMeasurementTypes.WRSM;
            sd.SyllabicTypes = sd.MeasurementType == IXTADORSpeechMeasurementTypes.WRSS ? SpiritI_WaveSpeechSyllabicTypes.Single : SpiritI_WaveSpeechSyllabicTypes.Multi;
            sd.WrxComment = string.Empty;
        }

        /// <summary>
        /// Used for SRT and SDT, where each point becomes its own item with a one-element curve.
        /// The transducer is taken from that point.
        /// </summary>
        private EvnoVik.Speech.SpiritISpeechData CreateSpiritISpeechData(AudSession currentClientAudSession,
            SpeechTestType speechTestTestType, SpeechMeasConditionsRecord conditionsRecord, SpeechPointsRecord speechPointsRecord,
            SpeechCurveRecord crec)
        {
            var spiritISpeechData = CreateSpiritISpeechDataItem(currentClientAudSession, speechTestTestType, conditionsRecord,
                speechPointsRecord.TransducerGuid, crec);

            var spiritISpeechPoint = CreateSpiritISpeechPoint(speechPointsRecord);

            spiritISpeechData.Curve = new List<SpiritISpeechPoint>()
            {
                spiritISpeechPoint
            };
            return spiritISpeechData;
        }

        /// <summary>
        /// convert the single Speech record to Point
        /// </summary>
        /// <param name="speechPointsRecord"></param>
        /// <returns></returns>
        private SpiritISpeechPoint CreateSpiritISpeechPoint(SpeechPointsRecord speechPointsRecord)
        {
            // The list name is a single word-list name, "Multiple", or an empty string. The same
            // value goes into both list-name properties.
            var wordlist = DetermineWordListName(speechPointsRecord.Track);

            var spiritISpeechPoint = new SpiritISpeechPoint()
            {
                Score = speechPointsRecord.ScorePercent,
                CorrectCount = speechPointsRecord.ScorePercent * speechPointsRecord.NumberOfWords / 100,
                Intensity = speechPointsRecord.StimulusLevel,
                IntensityMasked = speechPointsRecord.MaskingLevelSpecified ? speechPointsRecord.MaskingLevel : Int32.MinValue,
                Status = speechPointsRecord.SpeechPointStatus.ToThresholdStatus(),
                ISF440ListName = wordlist,
                WordList = wordlist
            };

            //Also the words used for the presentation might have the other names
            foreach (var speechPointsRecordTrack in speechPointsRecord.Track)
            {
                foreach (var wordSpec in speechPointsRecordTrack.Word)
                {
                    // Each word keeps the name of the track it came from, even when the
                    // point-level name is "Multiple".
                    var spiritISpeechWord = new SpiritISpeechWord()
                    {
                        WordList = speechPointsRecordTrack.WordlistName,
                        Word = wordSpec.Text,
                        Score = (wordSpec.Bitmask & 1UL) > 0 ? 3 : 0
                    };
                    spiritISpeechPoint.SpeechWords.Add(spiritISpeechWord);
                }
            }
            return spiritISpeechPoint;
        }

        /// <summary>
        /// Create ISF SpiritISpeechData item tailored for the F1 Screening V7.x.x file format
        /// </summary>
        /// <param name="currentClientAudSession"></param>
        /// <param name="speechTestTestType"></param>
        /// <param name="conditionsRecord"></param>
        /// <param name="transducerGuid"></param>
        /// <param name="crec"></param>
        /// <returns></returns>
        private EvnoVik.Speech.SpiritISpeechData CreateSpiritISpeechDataItem(AudSession currentClientAudSession,
            SpeechTestType speechTestTestType, SpeechMeasConditionsRecord conditionsRecord, string transducerGuid,
            SpeechCurveRecord crec)
        {
            // An unknown or missing transducer GUID leaves transducer null. The item then gets an
            // Undefined transducer type for the conduction mapping and an empty TransducerType
            // name.
            var transducer = currentClientAudSession?.DeviceInfo?.Transducers?.Transducer.FirstOrDefault(x => x.GUID == transducerGuid);

            var sd = new EvnoVik.Speech.SpiritISpeechData()
            {
                EarSide = conditionsRecord.EarSide,
                Ch1EarSide = conditionsRecord.EarSide == EarSide.Both ? SpiritI_EarSide.Both : SpiritI_EarSide.Undefined,
                ThCondition = conditionsRecord.HearingCondition.ToThCondition(),
                Conduction = conditionsRecord.StimulusSignalOutput.ToConductionTypes(transducer?.Type ?? TransducerType.Undefined),
                MeasurementType = speechTestTestType.ToIxtadorMeasurementType(),
                SubMeasurementType = speechTestTestType.ToSubMeasurementType(),
                SignalType = conditionsRecord.StimulusSignalType.ToInputTypes(),
                SignalTypeMasking = conditionsRecord.MaskingSignalTypeSpecified
                    ? conditionsRecord.MaskingSignalType.ToInputTypes()
                    : InputTypes.Undefined,
                TransducerType = transducer?.Name ?? string.Empty,
                SpeechType = speechTestTestType.ToSpiritI_WaveSpeechType(),
                SyllabicTypesTrue = conditionsRecord.SpeechType == SpeechType.MonoSyllabicWords
                    ? SpiritI_WaveSpeechSyllabicTypes.Single
                    : SpiritI_WaveSpeechSyllabicTypes.Multi,
                SyllabicTypes = SpiritI_WaveSpeechSyllabicTypes.Multi,
                WrxComment = speechTestTestType.ToWrxComment(),
            };
            if (crec != null)
            {
                sd.PbMax = crec.PbMax;
                sd.PbMin = crec.PbMin;
                sd.RollOveIndex = crec.RollOverIndex;
            }
            return sd;
        }

        /// <summary>
        /// Returns an empty string for no tracks, the single list name when only one distinct name
        /// is seen before a repeat, and "Multiple" otherwise.
        /// </summary>
        private string DetermineWordListName(List<SpeechPointsRecordTrack> track)
        {
            if (!track.Any())
                return string.Empty;

            var wordlists = new List<string>();
            foreach (var speechPointsRecordTrack in track)
            {
                var wordlist = speechPointsRecordTrack.WordlistName;
                // The scan stops at the first repeated name instead of skipping it. Tracks A, B,
                // A, C stop at the second A with two names, giving "Multiple". Tracks A, A, B stop
                // with only A, giving "A" even though B appears later.
                if (wordlists.Contains(wordlist))
                    break;

                wordlists.Add(wordlist);
            }

            if (wordlists.Count == 1)
                return wordlists[0];

            return "Multiple";
        }

        /// <summary>
        /// Save Norm Curves
        /// </summary>
        /// <param name="settingsElement"></param>
        /// <param name="currentClientAudSession"></param>
        private void SaveNormCurves(XmlElement settingsElement, AudSession currentClientAudSession)
        {
            //Notice: if ok, we could go over when  QuickSin or BkbSin
            var foundMultiPhone = currentClientAudSession?.AudSettings?.SpeechNormCurves?.PhoneMultiCurve
                .Any(x => (x.Intensity > 0 && x.Percentage > 0)) ?? false;
            var foundSinglePhone = currentClientAudSession?.AudSettings?.SpeechNormCurves?.PhoneSingleCurve
                .Any(x => (x.Intensity > 0 && x.Percentage > 0)) ?? false;
            var foundMultiFF = currentClientAudSession?.AudSettings?.SpeechNormCurves?.FFMultiCurve
                .Any(x => (x.Intensity > 0 && x.Percentage > 0)) ?? false;
            var foundSingleFF = currentClientAudSession?.AudSettings?.SpeechNormCurves?.FFSingleCurve
                .Any(x => (x.Intensity > 0 && x.Percentage > 0)) ?? false;

            // ignore when the Norms not exists
            if (!foundMultiPhone && !foundSinglePhone && !foundMultiFF && !foundSingleFF)
                return;

            var normCurvesElement = settingsElement.AddElement("NormCurves");

            // Determine the Phone / Speaker based on the Devices
            var transducerTypes = DetermineTransducerTypeForSpeechTests(currentClientAudSession);
            // Insert, HF phone and phone transducers all select the phone curves. If only
            // unmatched transducers are found, NormCurves stays as an empty element.
            if (transducerTypes.Contains(TransducerType.Insert)
                || transducerTypes.Contains(TransducerType.HFPhone)
                || transducerTypes.Contains(TransducerType.Phone))
            {

                if (foundMultiPhone)
                {
                    var multiCurveElement = normCurvesElement.AddElement("PhoneMultiCurve");
                    // Once a curve qualifies, all of its points are written, including any with
                    // zero intensity or percentage.
                    SaveNormCurvePoints(multiCurveElement, currentClientAudSession?.AudSettings?.SpeechNormCurves?.PhoneMultiCurve);
                }

                if (foundSinglePhone)
                {
                    var singleCurveElement = normCurvesElement.AddElement("PhoneSingleCurve");
                    SaveNormCurvePoints(singleCurveElement, currentClientAudSession?.AudSettings?.SpeechNormCurves?.PhoneSingleCurve);
                }
            }
            if (transducerTypes.Contains(TransducerType.Speaker))
            {
                if (foundMultiFF)
                {
                    var multiCurveElement = normCurvesElement.AddElement("FFMultiCurve");
                    SaveNormCurvePoints(multiCurveElement, currentClientAudSession?.AudSettings?.SpeechNormCurves?.FFMultiCurve);
                }
                if (foundSingleFF)
                {
                    var singleCurveElement = normCurvesElement.AddElement("FFSingleCurve");
                    SaveNormCurvePoints(singleCurveElement, currentClientAudSession?.AudSettings?.SpeechNormCurves?.FFSingleCurve);
                }
            }
        }

        /// <summary>
        /// Save points obtained for the Norms
        /// </summary>
        /// <param name="parentElement"></param>
        /// <param name="curvePoints"></param>
        private void SaveNormCurvePoints(XmlElement parentElement, List<NormCurveDataTypeXYData> curvePoints)
        {
            var normCurveDataTypeXyData = curvePoints;
            foreach (var normCurveData in normCurveDataTypeXyData)
            {
                var xydataElement = parentElement.AddElement("XYData");
                // XmlConvert formats the numbers independent of culture, so decimals always use a
                // period.
                xydataElement.AddElement("Intensity", XmlConvert.ToString(normCurveData.Intensity));
                xydataElement.AddElement("Percentage", XmlConvert.ToString(normCurveData.Percentage));
            }
        }

        /// <summary>
        /// Determine the transducer types to be used in the convenient way
        /// </summary>
        /// <param name="currentClientAudSession"></param>
        /// <returns></returns>
        private List<TransducerType> DetermineTransducerTypeForSpeechTests(AudSession currentClientAudSession)
        {
            // DeviceInfo, Transducers and the Transducer list are dereferenced without null
            // checks, so all three must be present before norm curves can be written.
            var transducers = currentClientAudSession.DeviceInfo.Transducers.Transducer;
            var transducerTypes = new List<TransducerType>();
            var speechTests = currentClientAudSession?.AudData?.SpeechData?.SpeechTest ?? new List<SpeechDataSpeechTest>();
            foreach (var sd_test in speechTests)
            {
                var speechPoints = sd_test?.SpeechResultPoint ?? new List<SpeechPointsRecord>();
                foreach (var pointsRecord in speechPoints)
                {
                    // Matching compares the transducer GUID's string form with the point's GUID
                    // using ordinal, case-sensitive string equality.
                    var transducerType = transducers.FirstOrDefault(x => x.GUID.ToString().Equals(pointsRecord.TransducerGuid))?.Type ?? TransducerType.Undefined;
                    if (!transducerTypes.Contains(transducerType))
                        transducerTypes.Add(transducerType);

                    //Also need to look up at Masking Transducer!!!
                    var maskTransducerType = transducers.FirstOrDefault(x => x.GUID.ToString().Equals(pointsRecord.MaskingTransducerGuid))?.Type ?? TransducerType.Undefined;
                    if (!transducerTypes.Contains(maskTransducerType))
                        transducerTypes.Add(maskTransducerType);
                }
            }
            return transducerTypes;
        }

        /// <summary>
        /// Save the SISI data
        /// </summary>
        /// <param name="sisiElement"></param>
        /// <param name="currentClientAudSession"></param>
        private void SaveSISIData(XmlElement sisiElement, AudSession currentClientAudSession)
        {
            XmlElement dataElement = sisiElement.AddElement("Data");
            XmlElement recordedDataElement = dataElement.AddElement("RecordedData");

            // Settings is added before the null check, so the block keeps its
            // Data/RecordedData/Settings skeleton even without SISI data.
            XmlElement mar = recordedDataElement.AddElement("Settings");
            if (currentClientAudSession?.AudData?.SisiData == null)
                return;

            foreach (var sisiTest in currentClientAudSession?.AudData?.SisiData?.SisiTest)
            {
                XmlElement testElement = recordedDataElement.AddElement("Measured");
                XmlElement measuredElement = testElement.AddElement("SISI");

                // These values use ToString without a culture, so any numeric field is formatted
                // with the machine's current culture, unlike the QuickSIN values.
                measuredElement.AddElement("EarSide", sisiTest.EarSide.ToString());
                measuredElement.AddElement("Frequency", sisiTest.Frequency.ToString());
                measuredElement.AddElement("SISIStep", sisiTest.SisiStep.ToString());
                measuredElement.AddElement("Intensity", sisiTest.Intensity.ToString());

                measuredElement.AddElement("NumberOfResponses", sisiTest.NumberOfResponses.ToString());
                measuredElement.AddElement("NumberPresented", sisiTest.NumberPresented.ToString());
                measuredElement.AddElement("Result", sisiTest.Result.ToString());
            }
        }

        /// <summary>
        /// Save the QuickSin data
        /// </summary>
        /// <param name="quickSinElement"></param>
        /// <param name="currentClientAudSession"></param>
        private void SaveQuickSinData(XmlElement quickSinElement, AudSession currentClientAudSession)
        {
            XmlElement dataElement = quickSinElement.AddElement("Data");
            XmlElement recordedDataElement = dataElement.AddElement("RecordedData");

            var quickSinTests = currentClientAudSession?.AudData?.QuickSinData?.QuickSinTest ?? new List<QuickSinDataQuickSinTest>();
            foreach (var quickSinTest in quickSinTests)
            {
                XmlElement measuredElement = recordedDataElement.AddElement("Measured");
                // An empty transducer list stands in when device info is missing. Each test's
                // TransducerType is then written as an empty string.
                SaveQuickSinDataTest(measuredElement, quickSinTest, currentClientAudSession?.DeviceInfo?.Transducers?.Transducer ?? new List<TransducerListTypeTransducer>());
            }

            XmlElement calculatedElement = recordedDataElement.AddElement("Calculated");

            var quicksinDataGroup = currentClientAudSession?.AudData?.QuickSinData?.CalculatedData?.Group1;
            if (quicksinDataGroup != null)
            {
                XmlElement quicksinGroup1Element = calculatedElement.AddElement("Group1");
                SaveQuicksinGroup(quicksinGroup1Element, quicksinDataGroup);
            }
            var quicksinDataGroup2 = currentClientAudSession?.AudData?.QuickSinData?.CalculatedData?.Group2;
            if (quicksinDataGroup2 != null)
            {
                XmlElement quicksinGroup2Element = calculatedElement.AddElement("Group2");
                SaveQuicksinGroup(quicksinGroup2Element, quicksinDataGroup2);
            }
        }

        /// <summary>
        /// Writes the group's Basic, Hfe and HfeLp results for the right, left and both-ears sides,
        /// always in that order. That is up to nine children, and any combination without data is
        /// skipped.
        /// </summary>
        private void SaveQuicksinGroup(XmlElement groupElement, QuickSinGroup dataGroup)
        {
            SaveQuicksinGroupData(groupElement, EarSide.Right, "Basic",
                dataGroup?.Basic?.FirstOrDefault(x => x.EarSide == EarSide.Right));

            SaveQuicksinGroupData(groupElement, EarSide.Left, "Basic",
                dataGroup?.Basic?.FirstOrDefault(x => x.EarSide == EarSide.Left));

            SaveQuicksinGroupData(groupElement, EarSide.Both, "Basic",
                dataGroup?.Basic?.FirstOrDefault(x => x.EarSide == EarSide.Both));

            SaveQuicksinGroupData(groupElement, EarSide.Right, "Hfe",
                dataGroup?.Hfe?.FirstOrDefault(x => x.EarSide == EarSide.Right));

            SaveQuicksinGroupData(groupElement, EarSide.Left, "Hfe",
                dataGroup?.Hfe?.FirstOrDefault(x => x.EarSide == EarSide.Left));

            SaveQuicksinGroupData(groupElement, EarSide.Both, "Hfe",
                dataGroup?.Hfe?.FirstOrDefault(x => x.EarSide == EarSide.Both));

            SaveQuicksinGroupData(groupElement, EarSide.Right, "HfeLp",
                dataGroup?.HfeLp?.FirstOrDefault(x => x.EarSide == EarSide.Right));

            SaveQuicksinGroupData(groupElement, EarSide.Left, "HfeLp",
                dataGroup?.HfeLp?.FirstOrDefault(x => x.EarSide == EarSide.Left));

            SaveQuicksinGroupData(groupElement, EarSide.Both, "HfeLp",
                dataGroup?.HfeLp?.FirstOrDefault(x => x.EarSide == EarSide.Both));
        }

        /// <summary>
        /// Writes one result as an element named after qsType, holding the ear side and the average
        /// SNR loss. Null data writes nothing.
        /// </summary>
        private void SaveQuicksinGroupData(XmlElement groupElement, EarSide ear, string qsType, BqDataPoint data)
        {
            if (data == null)
                return;

            var qsTypeElement = groupElement.AddElement(qsType);
            // The ear written is the requested side, which matches the data's own side because of
            // the selection in SaveQuicksinGroup.
            qsTypeElement.AddElement("EarSide", ear.ToString());
            qsTypeElement.AddElement("SNRLossAvg", data.SNRLossAvg.ToString(EnglishCulture));
        }

        /// <summary>
        /// Save the QuickSin data for the single test
        /// </summary>
        /// <param name="measuredElement"></param>
        /// <param name="test"></param>
        /// <param name="transducerListTypeTransducers"></param>
        private void SaveQuickSinDataTest(XmlElement measuredElement, QuickSinDataQuickSinTest test, List<TransducerListTypeTransducer> transducerListTypeTransducers)
        {
            measuredElement.AddElement("EarSide", test.EarSide.ToString());
            measuredElement.AddElement("GroupID", test.GroupID.ToString(EnglishCulture));
            // Double.MinValue marks a missing SNR loss. For any ordinary value, subtracting
            // MinValue gives a huge positive number, so the value is printed. Only an exact
            // MinValue gives 0, which produces an empty TotalSNR.
            measuredElement.AddElement("TotalSNR", Math.Abs(test.SNRLoss - Double.MinValue) > 0.0005 ? test.SNRLoss.ToString(EnglishCulture) : "");//override as empty value
            measuredElement.AddElement("SNR50", test.SNR50.ToString(EnglishCulture));
            measuredElement.AddElement("SentenceType", test.SentenceType.ToString());
            measuredElement.AddElement("IntensityHL", test.Intensity.ToString(EnglishCulture));
            var transducer = transducerListTypeTransducers.FirstOrDefault(x => x.GUID == test.TransducerGuid);
            measuredElement.AddElement("TransducerType", transducer == null ? string.Empty : transducer.Name);

            // A test without a track gets no Track element at all.
            if (test.Track == null)
                return;

            SaveSinTrack(measuredElement, test.Track);
        }

        /// <summary>
        /// Writes the track's list and CD names, then each sentence with its text, the
        /// correct-repetition count and both signal-to-noise values. Int32.MinValue is treated as a
        /// missing value.
        /// </summary>
        private void SaveSinTrack(XmlElement measuredElement, SinTrackData track)
        {
            var trackElement = measuredElement.AddElement("Track");
            trackElement.AddElement("Name", track.WordlistName.ToString(EnglishCulture));
            trackElement.AddElement("CdName", track.CdName.ToString(EnglishCulture));
            foreach (var sentence in track.Sentence)
            {
                var sentenceElement = trackElement.AddElement("Sentence");
                sentenceElement.AddElement("Sentence", sentence.Text);
                // A missing count, stored as Int32.MinValue, is written as "0", not left empty.
                sentenceElement.AddElement("CorrectRepeated", (sentence.CorrectRepeated == Int32.MinValue ? 0 : sentence.CorrectRepeated).ToString(EnglishCulture));

                // A missing signal-to-noise value, stored as Int32.MinValue, is written as an
                // empty string. A value of -5 is written as "-5".
                var s1 = sentence.SignalToNoise != Int32.MinValue ? sentence.SignalToNoise.ToString(EnglishCulture) : "";//override as empty value
                sentenceElement.AddElement("SignalToNoise", s1);

                var s2 = sentence.DefaultSignalToNoise != Int32.MinValue ? sentence.DefaultSignalToNoise.ToString(EnglishCulture) : "";//override as empty value
                sentenceElement.AddElement("DefaultSignalToNoise", s2);
            }
        }

        /// <summary>
        /// Save the Bkb Sin data
        /// </summary>
        /// <param name="bkbSinElement"></param>
        /// <param name="currentClientAudSession"></param>
        private void SaveBkbSinData(XmlElement bkbSinElement, AudSession currentClientAudSession)
        {
            XmlElement dataElement = bkbSinElement.AddElement("Data");
            XmlElement recordedDataElement = dataElement.AddElement("RecordedData");

            XmlElement settingsElement = recordedDataElement.AddElement("Settings");
            // Without BKB-SIN data the age group falls back to the enum default, so an AgeGroup
            // element is always written.
            var ageGroup = currentClientAudSession?.AudData?.BkbSinData?.AgeGroup ?? default(BkbSinDataAgeGroup);
            settingsElement.AddElement("AgeGroup", ageGroup.ToString());

            var bkbSinTests = currentClientAudSession?.AudData?.BkbSinData?.BkbSinTest ?? new List<BkbSinDataBkbSinTest>();
            foreach (var bkbSinTest in bkbSinTests)
            {
                XmlElement measuredElement = recordedDataElement.AddElement("Measured");
                SaveBkbsinSinDataTest(measuredElement, bkbSinTest, currentClientAudSession?.DeviceInfo?.Transducers?.Transducer ?? new List<TransducerListTypeTransducer>());
            }

            // Unlike QuickSIN, BKB-SIN results are not nested under a group element. Each ear's
            // result becomes its own sibling named Group1 or Group2 directly under Calculated.
            XmlElement calculatedElement = recordedDataElement.AddElement("Calculated");

            var group1 = currentClientAudSession?.AudData?.BkbSinData?.CalculatedData?.Group1;
            if (group1 != null)
            {
                SaveBkbsinGroup(calculatedElement, "Group1", group1);
            }
            var group2 = currentClientAudSession?.AudData?.BkbSinData?.CalculatedData?.Group2;
            if (group2 != null)
            {
                SaveBkbsinGroup(calculatedElement, "Group2", group2);
            }
        }

        /// <summary>
        /// Writes up to three sibling elements with the same group label, one each for right, left
        /// and both ears, in that order, skipping sides without data.
        /// </summary>
        private void SaveBkbsinGroup(XmlElement calculatedElement, string groupLabel, List<BqDataPoint> dataPoints)
        {
            SaveBkbsinGroupData(calculatedElement, groupLabel, dataPoints, EarSide.Right);
            SaveBkbsinGroupData(calculatedElement, groupLabel, dataPoints, EarSide.Left);
            SaveBkbsinGroupData(calculatedElement, groupLabel, dataPoints, EarSide.Both);
        }

        private void SaveBkbsinGroupData(XmlElement calculatedElement, string groupLabel, List<BqDataPoint> dataPoints, EarSide earSide)
        {
            // Only the first result for the given side is written, and any further results for the
            // same ear are ignored.
            var data = dataPoints.FirstOrDefault(x => x.EarSide == earSide);
            if (data == null)
                return;
            var group1Element = calculatedElement.AddElement(groupLabel);
            group1Element.AddElement("EarSide", data.EarSide.ToString());
            group1Element.AddElement("SNRLossAvg", data.SNRLossAvg.ToString(EnglishCulture));
        }
        /// <summary>
        /// Save the Bkb Sin data for the single test
        /// </summary>
        /// <param name="measuredElement"></param>
        /// <param name="test"></param>
        /// <param name="transducerListTypeTransducers"></param>
        private void SaveBkbsinSinDataTest(XmlElement measuredElement, BkbSinDataBkbSinTest test, List<TransducerListTypeTransducer> transducerListTypeTransducers)
        {
            measuredElement.AddElement("EarSide", test.EarSide.ToString());
            measuredElement.AddElement("GroupID", test.GroupID.ToString(EnglishCulture));
            measuredElement.AddElement("TotalSNR", Math.Abs(test.SNRLoss - Double.MinValue) > 0.0005 ? test.SNRLoss.ToString(EnglishCulture) : "");//override as empty value
            measuredElement.AddElement("SNR50", test.SNR50.ToString(EnglishCulture));
            measuredElement.AddElement("IntensityHL", test.Intensity.ToString(EnglishCulture));
            var transducer = transducerListTypeTransducers.FirstOrDefault(x => x.GUID == test.TransducerGuid);
            measuredElement.AddElement("TransducerType", transducer == null ? string.Empty : transducer.Name);

            if (test.Track == null)
                return;

            SaveSinTrack(measuredElement, test.Track);
        }
        #endregion Spirit_I_Audiometer/Session Element
    }
}
