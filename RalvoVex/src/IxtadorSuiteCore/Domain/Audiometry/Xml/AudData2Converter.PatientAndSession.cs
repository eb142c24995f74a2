/*
 * Turns an audiometry device's XML export, with elements in the AudiostarXmlNamespace namespace,
 * into domain objects: patient demographics, session info, a session Guid and a list of
 * audiometries. FindPatientDemographics expects the Client element itself. The session readers
 * each take the element that holds Session as a direct child and find it again through
 * FindSessionElement. FindAudiometries takes one of two extraction paths, then writes session-wide
 * values such as examiner, symbol set, reliability, creation date, serial number and calibration
 * date onto every audiometry it produced. The class keeps no mutable state, so the public methods
 * can be called in any order.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

#endregion

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    using Audiometry = ValbeLia.GaldaLin.Domain.ModelEntities.Audiometry;

    [SuppressMessage("ReSharper", "StringLiteralTypo")]
    public static partial class AudData2Converter
    {
        /// <summary>
        /// Text forms of int.MinValue and of double.MinValue printed with 15 significant digits,
        /// public so callers can compare raw element text against them.
        /// </summary>
        public const string UndefinedValueAsString = "-2147483648";
        public const string AnotherUndefinedValueAsString = "-1.79769313486232E+308";
        public const string UndefinedMoniker = "Undefined";
        /// <summary>
        /// FindBirthdate tries these three patterns in this order, all with the invariant culture;
        /// FindCalibrationDate accepts only the second.
        /// </summary>
        private const string ExpectedDateFormat1 = "yyyy-MM-dd";
        private const string ExpectedDateFormat2 = "M/d/yyyy";
        private const string ExpectedDateFormat3 = "yyyyMMdd";
        private const int ExpectedNoiseLimitValuesCount = 3;
        private const string AutomatedAudiometryMoniker = "AutomatedAudiometry";
        private const string GuidMoniker = "Guid";
        private const string CreatedDateMoniker = "Created";
        private const string StengerMoniker = "Stenger";

        private const string CustomDataNodeName_Patient_Phone_Number = "PatientPhoneNumber";
        private const string CustomDataNodeName_Patient_Email = "PatientEmail";
        private const string CustomDataNodeName_qcs = "qcs";
        private const string CustomDataNodeName_qct = "qct";
        private const string CustomDataNodeName_qch = "qch";
        private const string CustomDataNodeName_HF_Status = "HF Status:";

        #region Stenger Crap

        /// <summary>
        /// Maps "-" to Stenger.Negative and "+" to Stenger.Positive. Any other text gives null,
        /// including the empty string and a null string, which falls to the default branch.
        /// </summary>
        public static Stenger ToStenger(string value)
        {
            switch (value)
            {
                case "-":
                    return Stenger.Negative;
                case "+":
                    return Stenger.Positive;
                case "":
                    return null;
                default:
                    return null; // if unknown Stenger value shown, we'll just leave it blank
            }
        }

        #endregion

        #region Extracting PatientDemographics

        /// <summary>
        /// Returns null in three cases: xElement is null, it is not itself named Client in the
        /// device namespace (its children are never searched), or all five demographic fields come
        /// out missing.
        /// </summary>
        public static IPatientDemographics FindPatientDemographics(XElement xElement)
        {
            if (xElement is null)
            {
                return null;
            }

            XElement clientElement = FindClientElement(xElement);
            if (clientElement is null)
            {
                return null;
            }

            ShortText firstNameFromDevice = ToShortText(ObjectUtil.GetValue(clientElement.Element(AudiostarXmlNamespace + "FirstName"), x => x.Value));
            ShortText lastNameFromDevice = ToShortText(ObjectUtil.GetValue(clientElement.Element(AudiostarXmlNamespace + "LastName"), x => x.Value));
            ShortText identifierFromDevice = ToShortText(ObjectUtil.GetValue(clientElement.Element(AudiostarXmlNamespace + "Id"), x => x.Value));
            // Gender is left as Enumeration<Gender>.Convert returns it; a null result counts as
            // missing in the check below.
            Gender gender = Enumeration<Gender>.Convert(ObjectUtil.GetValue(clientElement.Element(AudiostarXmlNamespace + "Gender"), x => x.Value));
            DateTime dateOfBirth = FindBirthdate(clientElement);

            // A single present field is enough to keep the record. For example, a Client element
            // with only an Id still yields demographics with null names and gender.
            if (AllMinimumRequiredPatientDemographicDataIsMissing(firstNameFromDevice, lastNameFromDevice, identifierFromDevice, gender, dateOfBirth))
            {
                return null;
            }

            PatientDemographics patientDemographics = new PatientDemographics
            {
                FirstName = firstNameFromDevice,
                LastName = lastNameFromDevice,
                Identifier = identifierFromDevice,
                Gender = gender,
                Birthdate = dateOfBirth
            };

            // The TryParse result is ignored. When the Guid element is absent or unparsable, the
            // out value is Guid.Empty, and that becomes the EntityId.
            Guid.TryParse(ObjectUtil.GetValue(clientElement.Element(AudiostarXmlNamespace + GuidMoniker), x => x.Value), out Guid guid);
            patientDemographics.EntityId = guid;

            return patientDemographics;
        }

        private static bool AllMinimumRequiredPatientDemographicDataIsMissing(ShortText firstNameFromDeivce, ShortText lastNameFromDevice, ShortText identifierFromDevice, Gender gender, DateTime dateOfBirth)
        {
            // A field counts as missing when its text is null or empty, its gender is null, or its
            // birthdate equals UndefinedDateTime; all five must be missing for this to return
            // true.
            return string.IsNullOrEmpty(firstNameFromDeivce) && string.IsNullOrEmpty(lastNameFromDevice) && string.IsNullOrEmpty(identifierFromDevice) && gender is null && Equals(dateOfBirth, UndefinedDateTime);
        }

        /// <summary>
        /// Tries yyyy-MM-dd, then M/d/yyyy, then yyyyMMdd, all exact and invariant, and returns the
        /// first result that differs from UndefinedDateTime. A failed TryParseExact leaves result
        /// at default(DateTime), which the next attempt then overwrites.
        /// </summary>
        private static DateTime FindBirthdate(XElement clientElement)
        {
            string dateOfBirth = ObjectUtil.GetValue(clientElement.Element(AudiostarXmlNamespace + "DateOfBirth"), x => x.Value);
            DateTime.TryParseExact(dateOfBirth, ExpectedDateFormat1, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result);
            if (result != UndefinedDateTime)
            {
                return result;
            }

            DateTime.TryParseExact(dateOfBirth, ExpectedDateFormat2, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            if (result != UndefinedDateTime)
            {
                return result;
            }

            DateTime.TryParseExact(dateOfBirth, ExpectedDateFormat3, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            if (result != UndefinedDateTime)
            {
                return result;
            }

            // The last attempt uses the current culture, so text such as day/month/year with
            // two-digit parts can parse differently on different machines. If it also fails,
            // result is default(DateTime), which is DateTime.MinValue.
            DateTime.TryParse(dateOfBirth, out result);

            return result;
        }

        /// <summary>
        /// Null or empty text becomes null rather than an empty ShortText, so the demographics
        /// fields are either null or hold text.
        /// </summary>
        private static ShortText ToShortText(string text)
        {
            return string.IsNullOrEmpty(text)
                       ? null
                       : ShortText.CreateShortText(text);
        }

        #endregion

        #region Session Info

        /// <summary>
        /// Returns null only when there is no Session element. Curve properties stay unset when
        /// SpeechData or the NormCurves path is missing, and a present NormCurves element without a
        /// given curve child gives null for that curve.
        /// </summary>
        public static AudiometrySessionInfo FindSessionInfo(XElement xElement)
        {
            XElement sessionElement = FindSessionElement(xElement);

            if (sessionElement is null)
            {
                return null;
            }

            AudiometrySessionInfo sessionInfo = new AudiometrySessionInfo();

            string comments = FindReportComments(sessionElement);
            // The Report text takes priority. Only when it is null or empty are the comments read
            // from AutomatedAudiometry/Comments instead.
            sessionInfo.Comments = string.IsNullOrEmpty(comments) ? FindAutomatedAudiometryComments(sessionElement) : comments;

            XElement speechDataElement = sessionElement.Element(AudiostarXmlNamespace + "SpeechData");
            if (speechDataElement is object)
            {
                XElement normCurvesElement = FindNormCurvesElement(speechDataElement);
                if (normCurvesElement is object)
                {
                    sessionInfo.FreeFieldMultiSyllabicNormCurve = ExtractSpeechCurvePoints(normCurvesElement.Element(AudiostarXmlNamespace + "FFMultiCurve"));
                    sessionInfo.FreeFieldSingleSyllabicNormCurve = ExtractSpeechCurvePoints(normCurvesElement.Element(AudiostarXmlNamespace + "FFSingleCurve"));
                    sessionInfo.PhoneMultiSyllabicNormCurve = ExtractSpeechCurvePoints(normCurvesElement.Element(AudiostarXmlNamespace + "PhoneMultiCurve"));
                    sessionInfo.PhoneSingleSyllabicNormCurve = ExtractSpeechCurvePoints(normCurvesElement.Element(AudiostarXmlNamespace + "PhoneSingleCurve"));
                }
            }

            sessionInfo.PtaFrequenciesAc = GetAcPtaFrequencies(sessionElement);
            sessionInfo.PtaFrequenciesBc = GetBcPtaFrequencies(sessionElement);

            return sessionInfo;
        }

        /// <summary>
        /// Looks up AutomatedAudiometry under the session, then Comments under that, and returns an
        /// empty string when either is missing, never null.
        /// </summary>
        private static string FindAutomatedAudiometryComments(XElement sessionElement)
        {
            XElement automatedAudiometryElement = FindAutomatedAudiometryElement(sessionElement, AutomatedAudiometryMoniker);
            if (automatedAudiometryElement is null)
            {
                return string.Empty;
            }

            XElement commentsElement = FindAutomatedAudiometryElement(automatedAudiometryElement, "Comments");
            if (commentsElement is null)
            {
                return string.Empty;
            }

            return commentsElement.Value;
        }

        /// <summary>
        /// A null container gives null, not an empty list. Otherwise every XYData descendant at any
        /// depth becomes a point built from its Percentage and Intensity children, in document
        /// order, except that points whose converted score is below zero are dropped. The result is
        /// materialised with ToList so it is not re-read from the XML later.
        /// </summary>
        private static IEnumerable<SpeechCurvePoint> ExtractSpeechCurvePoints(XElement xyDataElementsContainer)
        {
            return xyDataElementsContainer is null
                ? null
                : xyDataElementsContainer.Descendants(AudiostarXmlNamespace + "XYData")
                                         .Select(xElement => new
                                         {
                                             xElement,
                                             score = ToPercent(ObjectUtil.GetValue(xElement.Element(AudiostarXmlNamespace + "Percentage"), x => x.Value))
                                         })
                                         .Where(c => (DoubleValue)c.score >= 0.0)
                                         .Select(c => new
                                         {
                                             c,
                                             intensityLevel = ToDecibel(ObjectUtil.GetValue(c.xElement.Element(AudiostarXmlNamespace + "Intensity"), x => x.Value))
                                         })
                                         .Select(c => new SpeechCurvePoint(c.c.score, c.intensityLevel))
                                         .ToList();
        }

        /// <summary>
        /// Follows SpeechData/Data/RecordedData/Settings/NormCurves with null-conditional steps, so
        /// a missing level at any depth yields null instead of throwing.
        /// </summary>
        private static XElement FindNormCurvesElement(XElement speechDataElement)
        {
            XElement dataElement = speechDataElement.Element(AudiostarXmlNamespace + "Data")
                                                    ?.Element(AudiostarXmlNamespace + "RecordedData");

            XElement settingsElement = dataElement?.Element(AudiostarXmlNamespace + "Settings");

            return settingsElement?.Element(AudiostarXmlNamespace + "NormCurves");
        }

        /// <returns>
        /// Safe to return null if sessionElement is null
        /// since the value is an optional UI display entry
        /// </returns>
        private static string FindReportComments(XContainer sessionElement)
        {
            return sessionElement is null ? null : ObjectUtil.GetValue(sessionElement.Element(AudiostarXmlNamespace + "Report"), x => x.Value);
        }

        /// <summary>
        /// Gives null only for a null session, otherwise a list that may be empty. If the
        /// classification gives a PTA for either ear, the list is the fixed frequencies 500, 1000
        /// and 2000. Only when that leaves the list empty is the PTAFrequenciesAC element read.
        /// </summary>
        private static IEnumerable<Frequency> GetAcPtaFrequencies(XElement sessionElement)
        {
            if (sessionElement is null)
            {
                return null;
            }

            List<Frequency> ptaFrequenciesAc = new List<Frequency>();

            AudiometryClassification classification = FindAudiometryClassification(sessionElement);
            if (classification is object)
            {
                double? right = GetAmtasPta(classification, Ear.Right);
                double? left = GetAmtasPta(classification, Ear.Left);

                // AmtasPta contains no frequency information; only PTA value
                if (right.HasValue || left.HasValue)
                {
                    // These three fixed frequencies are added once, whether one ear or both have a
                    // value.
                    ptaFrequenciesAc.Add(new Frequency { Value = 500 });
                    ptaFrequenciesAc.Add(new Frequency { Value = 1000 });
                    ptaFrequenciesAc.Add(new Frequency { Value = 2000 });
                }
            }

            if (!ptaFrequenciesAc.Any()) // if We Don't have Amtas Classification PTA Values
            {
                XElement ptaFrequenciesAcElement = sessionElement.Element(AudiostarXmlNamespace + "PTAFrequenciesAC");
                if (ptaFrequenciesAcElement is not null)
                {
                    // Each Frequency child becomes one entry, in document order, with its text
                    // converted by ElementValueToDouble. Duplicates are kept.
                    ptaFrequenciesAc = ptaFrequenciesAcElement.Elements(AudiostarXmlNamespace + "Frequency")
                                                              .Select(freq => new Frequency { Value = ElementValueToDouble(freq.Value) })
                                                              .ToList();
                }
            }

            return ptaFrequenciesAc;
        }

        /// <summary>
        /// Has no classification path: bone conduction frequencies come only from PTAFrequenciesBC.
        /// Without that element the list is empty; it is null only for a null session.
        /// </summary>
        private static IEnumerable<Frequency> GetBcPtaFrequencies(XElement sessionElement)
        {
            if (sessionElement is null)
            {
                return null;
            }

            List<Frequency> ptaFrequenciesBc = new List<Frequency>();

            XElement ptaFrequenciesBcElement = sessionElement.Element(AudiostarXmlNamespace + "PTAFrequenciesBC");
            if (ptaFrequenciesBcElement is not null)
            {
                ptaFrequenciesBc = ptaFrequenciesBcElement.Elements(AudiostarXmlNamespace + "Frequency")
                                                          .Select(freq => new Frequency { Value = ElementValueToDouble(freq.Value) })
                                                          .ToList();
            }

            return ptaFrequenciesBc;
        }

        /// <summary>
        /// Guid.Empty is returned both when there is no session and when its Guid child is missing
        /// or unparsable, so callers cannot tell these cases apart.
        /// </summary>
        public static Guid FindSessionGuid(XElement xElement)
        {
            XElement sessionElement = FindSessionElement(xElement);
            if (sessionElement is null)
            {
                return Guid.Empty;
            }

            Guid.TryParse(ObjectUtil.GetValue(sessionElement.Element(AudiostarXmlNamespace + GuidMoniker), x => x.Value), out Guid guid);
            return guid;
        }

        /// <summary>
        /// Reads the Created attribute of the session, not a child element, and parses it with the
        /// current culture. A missing attribute, an unparsable value or a null session all give
        /// DateTime.Now, the time of the import.
        /// </summary>
        private static DateTime FindSessionDate(XElement sessionElement)
        {
            if (sessionElement is null)
            {
                return DateTime.Now;
            }

            return !DateTime.TryParse(sessionElement.Attribute(CreatedDateMoniker)
                                                   ?.Value, out DateTime sessionCreateDate)
                       ? DateTime.Now
                       : sessionCreateDate;
        }

        #endregion

        #region Audiometries Extraction

        /// <summary>
        /// Always returns a list, which is empty when there is no Session element. Extraction comes
        /// first, and every session-wide value is written afterwards, so all audiometries from
        /// either path receive them.
        /// </summary>
        public static IEnumerable<Audiometry> FindAudiometries(XElement xElement)
        {
            List<Audiometry> audiometries = new List<Audiometry>();
            XElement sessionElement = FindSessionElement(xElement);
            if (sessionElement is not null)
            {
                // When the session counts as automated, only the AutomatedAudiometry element is
                // extracted and the five manual extractors are skipped entirely.
                if (HasAutomatedAudiometry(sessionElement))
                {
                    audiometries.AddRange(ExtractAutomatedAudiometry(FindAutomatedAudiometryElement(sessionElement, AutomatedAudiometryMoniker)));
                }
                else
                {
                    // The manual extractors run in a fixed order, and the result list keeps it:
                    // pure tone, speech, Stenger, QuickSIN, then BKB.
                    audiometries.AddRange(ExtractPureToneAudiometry(sessionElement));
                    audiometries.AddRange(ExtractSpeechAudiometry(sessionElement));
                    audiometries.AddRange(ExtractStengerAudiometry(sessionElement));
                    audiometries.AddRange(ExtractQuickSinAudiometry(sessionElement));
                    audiometries.AddRange(ExtractBkbAudiometry(sessionElement));

                    foreach (Audiometry audiometry in audiometries)
                    {
                        // Only the manual path sets IsFromAmtas to false; on the automated path
                        // the flag stays as ExtractAutomatedAudiometry left it.
                        audiometry.IsFromAmtas = false;
                    }
                }

                ShortText examinerName = GetExaminerName(sessionElement);
                // An empty or missing examiner leaves each audiometry's existing ExaminerName
                // untouched rather than clearing it.
                if (!string.IsNullOrEmpty(examinerName))
                {
                    foreach (Audiometry audiometry in audiometries)
                    {
                        audiometry.ExaminerName = examinerName;
                    }
                }

                string symbolSet = ObjectUtil.GetValue(sessionElement.Element(AudiostarXmlNamespace + "SymbolSet"), x => x.Value);
                if (symbolSet is not null)
                {
                    // Surrounding whitespace and all inner spaces are removed before conversion,
                    // so "A B " is converted as "AB". The result is assigned whatever Convert
                    // returns.
                    symbolSet = symbolSet.Trim().Replace(" ", string.Empty);
                    SymbolSets symbolSetResult = Enumeration<SymbolSets>.Convert(symbolSet);
                    foreach (Audiometry audiometry in audiometries)
                    {
                        audiometry.SymbolSet = symbolSetResult;
                    }
                }

                ShortText reliability = ShortText.CreateShortText(ObjectUtil.GetValue(sessionElement.Element(AudiostarXmlNamespace + "Reliability"), x => x.Value));
                // A null ShortText, an empty one or the literal text "None" leaves Reliability
                // unset on every audiometry.
                if (reliability is object && !reliability.IsEmpty() && "None" != reliability.ToString())
                {
                    foreach (Audiometry audiometry in audiometries)
                    {
                        audiometry.Reliability = reliability;
                    }
                }

                // Read once, so every audiometry of the session shares the same CreationDate, even
                // when it falls back to DateTime.Now.
                DateTime sessionCreateDate = FindSessionDate(sessionElement);
                foreach (Audiometry audiometry in audiometries)
                {
                    audiometry.CreationDate = sessionCreateDate;
                }

                // Serial number and calibration date take the original xElement, not
                // sessionElement, because those methods find the session themselves.
                ShortText deviceSerialNumber = FindSerialNumber(xElement);
                if (deviceSerialNumber is not null && !deviceSerialNumber.IsEmpty())
                {
                    foreach (Audiometry audiometry in audiometries)
                    {
                        audiometry.InstrumentSerialNumber = deviceSerialNumber;
                    }
                }

                DateTime deviceCalibrationDate = FindCalibrationDate(xElement);
                // FindCalibrationDate uses DateTime.MinValue to mean not found or unparsable, so
                // only a real date is written.
                if (deviceCalibrationDate > DateTime.MinValue)
                {
                    foreach (Audiometry audiometry in audiometries)
                    {
                        audiometry.InstrumentCalibrationDate = deviceCalibrationDate;
                    }
                }
            }

            return audiometries;
        }

        /// <summary>
        /// Reads Tester first and falls back to Examiner only when CreateShortText returns null for
        /// it. A non-null empty value does not trigger the fallback.
        /// </summary>
        private static ShortText GetExaminerName(XElement sessionElement)
        {
            if (sessionElement is null)
            {
                return null;
            }

            ShortText examinerName = ShortText.CreateShortText(ObjectUtil.GetValue(sessionElement.Element(AudiostarXmlNamespace + "Tester"), x => x.Value));

            if (examinerName is null)
            {
                examinerName = ShortText.CreateShortText(ObjectUtil.GetValue(sessionElement.Element(AudiostarXmlNamespace + "Examiner"), x => x.Value));
            }

            return examinerName;
        }

        /// <summary>
        /// Reads Session/DeviceInfo/Serial and returns null when the session or DeviceInfo is
        /// missing; the Serial text goes to CreateShortText unchanged.
        /// </summary>
        public static ShortText FindSerialNumber(XElement xElement)
        {
            XElement sessionElement = FindSessionElement(xElement);
            if (sessionElement is null)
            {
                return null;
            }

            XElement deviceInfoElement = sessionElement.Element(AudiostarXmlNamespace + "DeviceInfo");
            return deviceInfoElement is null
                ? null
                : ShortText.CreateShortText(ObjectUtil.GetValue(deviceInfoElement.Element(AudiostarXmlNamespace + "Serial"), x => x.Value));
        }

        /// <summary>
        /// Accepts LastCalDate only in the invariant M/d/yyyy form. A value in year-month-day form
        /// fails and leaves DateTime.MinValue, the same value returned when the session or
        /// DeviceInfo is missing.
        /// </summary>
        public static DateTime FindCalibrationDate(XElement xElement)
        {
            XElement sessionElement = FindSessionElement(xElement);
            if (sessionElement is null)
            {
                return DateTime.MinValue;
            }

            XElement deviceInfoElement = sessionElement.Element(AudiostarXmlNamespace + "DeviceInfo");
            DateTime deviceCalibrationDate = DateTime.MinValue;
            if (deviceInfoElement is not null)
            {
                DateTime.TryParseExact(ObjectUtil.GetValue(deviceInfoElement.Element(AudiostarXmlNamespace + "LastCalDate"), x => x.Value), ExpectedDateFormat2,
                                       CultureInfo.InvariantCulture, DateTimeStyles.None,
                                       out deviceCalibrationDate);
            }

            return deviceCalibrationDate;
        }

        /// <summary>
        /// Session must be a direct child of xElement. A null xElement gives null.
        /// </summary>
        private static XElement FindSessionElement(XElement xElement)
        {
            return xElement?.Element(AudiostarXmlNamespace + "Session");
        }

        /// <summary>
        /// Tests the element's own name rather than searching its children, so callers must pass
        /// the Client element itself.
        /// </summary>
        private static XElement FindClientElement(XElement xElement)
        {
            if (xElement is object)
            {
                return xElement.Name.Equals(AudiostarXmlNamespace + "Client") ? xElement : null;
            }

            return null;
        }

        /// <summary>
        /// Builds one QuickSinTest for each RecordedData found under each Data descendant of
        /// QuickSinData. An empty list means no QuickSinData element or no usable measurements.
        /// </summary>
        private static IEnumerable<Audiometry> ExtractQuickSinAudiometry(XElement sessionElement)
        {
            List<Audiometry> audiometryList = new List<Audiometry>();
            XElement quickSinDataElement = sessionElement.Element(AudiostarXmlNamespace + "QuickSinData");
            if (quickSinDataElement is null)
            {
                return audiometryList;
            }

            foreach (XElement dataElement in quickSinDataElement.Descendants(AudiostarXmlNamespace + "Data"))
            {
                foreach (XElement recordedDataElemenmt in dataElement.Descendants(AudiostarXmlNamespace + "RecordedData"))
                {
                    QuickSinGroup quickSinGroup1 = new QuickSinGroup();
                    QuickSinGroup quickSinGroup2 = new QuickSinGroup();
                    // This is a lazy query, evaluated again by each of the two group loops below.
                    IEnumerable<XElement> calculatedElements = recordedDataElemenmt.Descendants(AudiostarXmlNamespace + "Calculated");
                    foreach (XElement group1 in calculatedElements.Descendants(AudiostarXmlNamespace + "Group1"))
                    {
                        // When several Group1 elements exist, each is applied in turn to the same
                        // quickSinGroup1 object.
                        BuildQuickSinGroup(quickSinGroup1, group1);
                    }

                    foreach (XElement group2 in calculatedElements.Descendants(AudiostarXmlNamespace + "Group2"))
                    {
                        BuildQuickSinGroup(quickSinGroup2, group2);
                    }

                    List<QuickSinMeasured> allMeasures = new List<QuickSinMeasured>();
                    QuickSinTest audiometry = new QuickSinTest { Group1 = quickSinGroup1, Group2 = quickSinGroup2 };

                    foreach (XElement measuredElement in recordedDataElemenmt.Descendants(AudiostarXmlNamespace + "Measured"))
                    {
                        // Measurements whose EarSide text does not parse as an EarSide value are
                        // skipped completely; they are neither recorded nor added to a group.
                        if (Enum.TryParse(ObjectUtil.GetValue(measuredElement.Element(AudiostarXmlNamespace + "EarSide"), x => x.Value), out EarSide earSide))
                        {
                            SignalToNoiseRatio totalSignalToNoiseRatio = ToSignalToNoiseRatio(ObjectUtil.GetValue(measuredElement.Element(AudiostarXmlNamespace + "TotalSNR"), x => x.Value));
                            string group = ObjectUtil.GetValue(measuredElement.Element(AudiostarXmlNamespace + "GroupID"), x => x.Value);
                            // A SentenceType that fails to parse leaves default(SentenceType), and
                            // the measurement is still applied to its group with that value.
                            Enum.TryParse(ObjectUtil.GetValue(measuredElement.Element(AudiostarXmlNamespace + "SentenceType"), x => x.Value), out SentenceType sentenceType);
                            allMeasures.Add(CreateQuickSinMeasured(earSide, measuredElement));
                            // GroupID must be exactly "1" or "2" to update a group. Any other
                            // value, such as " 1", still adds the measurement to Measured but
                            // updates neither group.
                            if (group == "1")
                            {
                                UpdateQuickSin(audiometry.Group1, sentenceType, earSide, totalSignalToNoiseRatio);
                            }

                            if (group == "2")
                            {
                                UpdateQuickSin(audiometry.Group2, sentenceType, earSide, totalSignalToNoiseRatio);
                            }
                        }
                    }

                    audiometry.Measured = allMeasures;
                    // A RecordedData that has only Calculated data, or no measurement with a valid
                    // EarSide, produces no test even if its groups were filled.
                    if (audiometry.Measured.Any())
                    {
                        audiometryList.Add(audiometry);
                    }
                }
            }

            return audiometryList;
        }
        #endregion
    }
}
