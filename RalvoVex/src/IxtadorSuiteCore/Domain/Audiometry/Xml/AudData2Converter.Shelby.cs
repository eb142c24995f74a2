/*
 * Converts an instrument client file into suite audiometry records, plus patient demographics,
 * session settings, a session GUID and the raw session. The client file is loaded first, and the
 * first audiometry session in it supplies almost every value. Pure-tone, Stenger, speech,
 * QuickSIN, BKB-SIN and ACT records are built first, each only when its data is present. One loop
 * then stamps the shared instrument, reliability and symbol-set fields on all of them. Automated
 * results, parsed from a separate XML element, are added last and carry their own instrument
 * fields. Private helpers map device names, ear sides, symbol sets and ACT data to suite types.
 */
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using EvnoVik;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    using SignalOutputType = ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry.SignalOutputType;

    public static partial class AudData2Converter
    {
        /// <summary>
        /// Find the Audiometries from the instrument file.
        /// </summary>
        /// <remarks>
        /// Returns null when the file name is empty, or when the file or its audiometry session cannot be loaded.
        /// </remarks>
        /// <param name="instrumentFileName"></param>
        /// <param name="automatedAudiometryElement"></param>
        /// <param name="audiometerType"></param>
        /// <param name="errorMsg">Error message. Return String.Empty if conversion is successful.</param>
        /// <param name="patientDemographics"></param>
        /// <param name="audiometrySessionInfo"></param>
        /// <param name="sessionGuid"></param>
        /// <param name="audSession">An audiometry session from the instrument file.</param>
        /// <returns>A list of Ixtador Suite audiometries.</returns>
        public static IEnumerable<GaldaLin.Domain.ModelEntities.Audiometry> FindShelbyAudiometriesFromFile(string instrumentFileName, XElement automatedAudiometryElement, AudiometerType audiometerType, out string errorMsg, out PatientDemographics patientDemographics, out AudiometrySessionInfo audiometrySessionInfo, out Guid sessionGuid, out AudSession audSession)
        {
            // Null, empty and whitespace-only names are all rejected here, before any file access.
            // Every out parameter is set before the early return, as C# requires.
            if (string.IsNullOrEmpty(instrumentFileName) || string.IsNullOrWhiteSpace(instrumentFileName))
            {
                errorMsg = "From FindShelbyAudiometriesFromFile method in AudData2Converter.cs: Instrument file name is empty or null or white space";
                NLog.LogManager.GetCurrentClassLogger().Error(errorMsg);
                patientDemographics = null;
                audiometrySessionInfo = null;
                sessionGuid = Guid.Empty;
                audSession = null;
                return null;
            }

            //Client object might be null due to tympanometer asr still in progress.
            var shelbyClient = Client.LoadFromFile(instrumentFileName);
            // A null client ends the conversion with a logged error and null outputs rather than
            // an exception.
            if (shelbyClient == null)
            {
                errorMsg = "From FindShelbyAudiometriesFromFile method in AudData2Converter.cs: The return value from EvnoVik.Client.LoadFromFile is null object";
                NLog.LogManager.GetCurrentClassLogger().Error(errorMsg);
                patientDemographics = null;
                audiometrySessionInfo = null;
                sessionGuid = Guid.Empty;
                audSession = null;
                return null;
            }


            // Only the first session in the file is converted. The null-conditional yields null
            // when Sessions is missing, so that case takes the branch below.
            audSession = shelbyClient.Sessions?.AudSession[0];
            // audSession already holds null here, so only the other out values are cleared before
            // returning.
            if (audSession == null)
            {
                errorMsg = "From FindShelbyAudiometriesFromFile method in AudData2Converter.cs: AudSession object from ShelbyClient.Sessions.AudSession[0] is null object";
                NLog.LogManager.GetCurrentClassLogger().Error(errorMsg);
                patientDemographics = null;
                audiometrySessionInfo = null;
                sessionGuid = Guid.Empty;
                return null;
            }



            var gender = ConvertToSuiteGender(shelbyClient.Gender);
            patientDemographics = new PatientDemographics()
            {
                FirstName = new ShortText(shelbyClient.FirstName),
                LastName = new ShortText(shelbyClient.LastName),
                Identifier = new ShortText(shelbyClient.Id),
                Gender = gender
            };        
           
            // A null or Unknown type is resolved from the session's device name. The resolved
            // value then feeds OriginatingAudiometer and InstrumentDescription on every
            // non-automated record.
            if(audiometerType == null || Equals(audiometerType, AudiometerType.Unknown))
            {
                audiometerType = ConvertShelbyFamilyToSuiteAudiometerType(audSession);
                
            }

            // Convert.ToDateTime parses with the current culture and throws FormatException on
            // text it cannot read. Blank values leave Birthdate unset.
            if (!string.IsNullOrEmpty(shelbyClient.DateOfBirth) && !string.IsNullOrWhiteSpace(shelbyClient.DateOfBirth))
                patientDemographics.Birthdate = Convert.ToDateTime(shelbyClient.DateOfBirth);





            //Session
            //PTA Frequencies
            List<int> ptaFrequencyAC = audSession.AudSettings.PTAFrequenciesAC;
            // Each air-conduction PTA frequency becomes one Frequency in the same order; for
            // example, [500, 1000, 2000] gives three Frequency objects with those values.
            var coreDbFrequenciesAC = new List<Frequency>();

            foreach (var item in ptaFrequencyAC)
            {
                var frequency = new Frequency() { Value = item };
    
                coreDbFrequenciesAC.Add(frequency);
            }

            // Bone-conduction PTA frequencies are copied the same way into their own list.
            List<int> ptaFrequencyBC = audSession.AudSettings.PTAFrequenciesBC;
            var encoreDbFrequenciesBC = new List<Frequency>();

            foreach (var item in ptaFrequencyBC)
            {
                var frequency = new Frequency() { Value = item };
                encoreDbFrequenciesBC.Add(frequency);
            }

            //Free field AudSessionAudSettingsSpeechNormCurves.FFMultiCurve
            var fFMultiCurve = audSession.AudSettings?.SpeechNormCurves?.FFMultiCurve;
            // Each norm-curve list starts empty, so the session info gets an empty list rather
            // than null when the file has no curve.
            var freeFieldMultiSyllabicNormCurve = new List<SpeechCurvePoint>();

            if ((fFMultiCurve != null) && (fFMultiCurve.Count > 0))
            {
                foreach (var item in fFMultiCurve)
                {
                    var percentage = item.Percentage;
                    var decibelDouble = item.Intensity;

                    // A curve point pairs the entry's percentage with its intensity as decibels;
                    // an entry of 50 and 30 becomes a point at 50% and 30 dB.
                    var point = new SpeechCurvePoint(new Percent(percentage), new Decibel(decibelDouble));
                    freeFieldMultiSyllabicNormCurve.Add(point);
                }
            }

            //Free field AudSessionAudSettingsSpeechNormCurves.FFSingleCurve
            var fFSingleCurve = audSession.AudSettings.SpeechNormCurves?.FFSingleCurve;
            var freeFieldSingleSyllabicNormCurve = new List<SpeechCurvePoint>();

            if ((fFSingleCurve != null) && (fFSingleCurve.Count > 0))
            {
                foreach (var item in fFSingleCurve)
                {
                    var percentage = item.Percentage;
                    var decibelDouble = item.Intensity;

                    var point = new SpeechCurvePoint(new Percent(percentage), new Decibel(decibelDouble));
                    freeFieldSingleSyllabicNormCurve.Add(point);
                }
            }

            //Phone AudSessionAudSettingsSpeechNormCurves.PhoneMultiCurve
            List<EvnoVik.NormCurveDataTypeXYData> phoneMultiCurve = audSession.AudSettings?.SpeechNormCurves?.PhoneMultiCurve;
            // The phone curves are read with null-conditionals throughout, like the free-field
            // ones.
            var phoneMultiSyllabicNormCurve = new List<SpeechCurvePoint>();

            if ((phoneMultiCurve != null) && (phoneMultiCurve.Count > 0))
            {                
                foreach (var item in phoneMultiCurve)
                {
                    var percentage = item.Percentage;
                    var decibelDouble = item.Intensity;

                    var point = new SpeechCurvePoint(new Percent(percentage), new Decibel(decibelDouble));
                    phoneMultiSyllabicNormCurve.Add(point);
                }
            }

            //Phone AudSessionAudSettingsSpeechNormCurves.PhoneSingleCurve
            List<EvnoVik.NormCurveDataTypeXYData> phoneSingleCurve = audSession.AudSettings?.SpeechNormCurves?.PhoneSingleCurve;
            var phoneSingleSyllabicNormCurve = new List<SpeechCurvePoint>();

            if ((phoneSingleCurve != null) && (phoneSingleCurve.Count > 0))
            {
                foreach (var item in phoneSingleCurve)
                {
                    var percentage = item.Percentage;
                    var decibelDouble = item.Intensity;

                    var point = new SpeechCurvePoint(new Percent(percentage), new Decibel(decibelDouble));
                    phoneSingleSyllabicNormCurve.Add(point);
                }
            }

            //Create an audiometry session object to hold properties
            var audiometrySessionInfoFromBioData = new AudiometrySessionInfo
            {
                Comments = audSession.AudData?.Comment,
                FreeFieldMultiSyllabicNormCurve = freeFieldMultiSyllabicNormCurve,
                FreeFieldSingleSyllabicNormCurve = freeFieldSingleSyllabicNormCurve,
                PhoneMultiSyllabicNormCurve = phoneMultiSyllabicNormCurve,
                PhoneSingleSyllabicNormCurve = phoneSingleSyllabicNormCurve,
                PtaFrequenciesAc = coreDbFrequenciesAC,
                PtaFrequenciesBc = encoreDbFrequenciesBC
            };
            // This out value is set only after all four curves and both frequency lists are built.
            audiometrySessionInfo = audiometrySessionInfoFromBioData;

            //Create a session guid from client object
            sessionGuid = new Guid(shelbyClient.GUID);

            //Audiometries
            var audiometries = new List<GaldaLin.Domain.ModelEntities.Audiometry>();
            // The null-conditionals let each test section below skip cleanly when the session has
            // no AudData.
            var audData = audSession.AudData;
            var pureToneData = audData?.PureToneData;
            var actData = audData?.ACTData;
            var bkbSinData = audData?.BkbSinData;
            var quickSinData = audData?.QuickSinData;
            var speechData = audData?.SpeechData;
            var automatedAudiometry = audSession?.AutomatedAudiometry;
            // Reliability and examiner default to empty strings, so the loop below never assigns
            // null for them.
            var reliability = string.Empty;

            if (!string.IsNullOrEmpty(audData?.Reliability))
            {
                reliability = audData.Reliability;
            }

            var deviceSerialNumber = audSession.DeviceInfo?.Serial;
            var testExaminer = string.Empty;

            if (audSession?.AudSettings?.Tester != null)
            {
                testExaminer = audSession.AudSettings.Tester;
            }

            //Pure tone audiometry - start time is the time on the audiogram, used to determine if a pure tone audiometry was done
            if (pureToneData?.PureToneTest != null && pureToneData.PureToneTest.Count > 0)
            {
                // MinValue marks "no tone point found" so the Stenger record below can fall back
                // to the session date.
                var pureToneStartTime = DateTime.MinValue;

                var pureToneAudiometry = new SoundAudiometry(TestType.PureToneLowFrequency)
                {
                    ExaminerName = testExaminer, // Added in version 5.6.4.
                    OriginatingAudiometer = audiometerType
                };

                // The CreationDate comes from the first tone point of the first pure-tone test.
                // When that test has no points, CreationDate stays unset on the pure-tone record.
                if (pureToneData?.PureToneTest[0].AudTonePoint != null && pureToneData?.PureToneTest[0].AudTonePoint.Count > 0)
                {
                    if (pureToneData.PureToneTest[0].AudTonePoint?.Count > 0)
                    {
                        pureToneStartTime = pureToneData.PureToneTest[0].AudTonePoint[0].CreateDate;
                        pureToneAudiometry.CreationDate = pureToneStartTime;
                    }
                    else
                    {
                        pureToneAudiometry.CreationDate = audSession.CreatedDate;
                    }
                }

                // The pure-tone and Stenger records are always added together. Example: if the
                // first tone point was created at 10:05, both get 10:05; with no points, the
                // Stenger record gets the session's CreatedDate.
                audiometries.Add(pureToneAudiometry);

                //Stenger - start time must be time on the audiogram test date/time defaults to date time now.
                var stengerAudiometry = new StengerTest
                {
                    CreationDate = pureToneStartTime != DateTime.MinValue ? pureToneStartTime : audSession.CreatedDate,
                    ExaminerName = testExaminer, // Added in version 5.6.4.
                    OriginatingAudiometer = audiometerType,
                    Stenger = ConvertToSuiteStenger(pureToneData.Stenger)
                };

                audiometries.Add(stengerAudiometry);
            }


            //Always make a speech test, since the speech testing sets stenger type
            if (speechData != null)
            {
                // Tracks whether a result point supplied the date, which decides below whether the
                // speech record is kept at all.
                bool foundCreationDate = false;
                var speechTestAudiometry = new Speech
                {
                    //This string is not created from a Shelby object, since there is no test examiner object in Shelby.
                    ExaminerName = testExaminer, // Added in version 5.6.4.
                    OriginatingAudiometer = audiometerType,
                    Stenger = ConvertToSuiteStenger(speechData.Stenger),
                    SpeechMeasures = null //This is empty for now
                };

                // The date comes from the first result point of the first speech test only.
                if ((speechData.SpeechTest != null) && (speechData.SpeechTest.Count > 0) && (speechData.SpeechTest[0].SpeechResultPoint != null) && (speechData.SpeechTest[0].SpeechResultPoint.Count > 0))
                {
                    speechTestAudiometry.CreationDate = speechData.SpeechTest[0].SpeechResultPoint[0].CreateDate;
                    foundCreationDate = true;
                }

                // One SpeechMeasure is added per measurement condition in each test. Its ear comes
                // from the condition and its measurement kind from the test's type.
                foreach (SpeechDataSpeechTest test in speechData.SpeechTest)
                {
                    foreach (SpeechMeasConditionsRecord speechMeasurementCondition in test.SpeechMeasurementConditions)
                    {
                        // EarSideMapper and SpeechMeasurementMapper are searched for the first
                        // tuple whose first item matches. With no match, FirstOrDefault gives the
                        // default value, null for reference types.
                        Ear ear = EarSideMapper.Where(tuple => Equals(tuple.Item1, speechMeasurementCondition.EarSide)).Select(tuple => tuple.Item2).FirstOrDefault();
                        SpeechMeasurement speechMeasurement = SpeechMeasurementMapper.Where(tuple => Equals(tuple.Item1, test.TestType)).Select(tuple => tuple.Item2).FirstOrDefault();

                        SpeechMeasure measure = new SpeechMeasure();
                        // The measure is added before its Ear and SpeechMeasurement are set.
                        // Setting them afterwards still changes this same object, because the
                        // measure is a reference type.
                        speechTestAudiometry.Add(measure);
                        measure.Ear = ear;
                        measure.SpeechMeasurement = speechMeasurement;
                    }
                }

                // With no result-point date, the speech record is kept only for the Eighty or
                // EightyOne Stenger values, dated from the session. Any other Stenger value drops
                // it, even when it has measures.
                if (foundCreationDate)
                {
                    audiometries.Add(speechTestAudiometry);
                }
                else if (Equals(speechData.Stenger, StengerType.Eighty) || Equals(speechData.Stenger, StengerType.EightyOne))
                {
                    speechTestAudiometry.CreationDate = audSession.CreatedDate;
                    audiometries.Add(speechTestAudiometry);
                }
            }

            //QuickSIN
            if ((audData != null) && audData.HasQuickSinData && (quickSinData != null))
            {
                // The Group fields are deliberately left null.
                var quick = new QuickSinTest
                {
                    Group1 = null, //No observable group, they are always null.
                    Group2 = null, //No observable group, they are always null.
                    ExaminerName = testExaminer, // Added in version 5.6.4.
                    OriginatingAudiometer = audiometerType,
                };

                // An empty test list falls back to the session's creation date. A null list leaves
                // CreationDate unset.
                if (quickSinData.QuickSinTest != null)
                {
                    quick.CreationDate = (quickSinData.QuickSinTest.Count > 0) ? audData.QuickSinData.QuickSinTest[0].CreateDate : audSession.CreatedDate;
                }

                audiometries.Add(quick);
            }

            //BKB-SIN
            if ((audData != null) && audData.HasBkbSinData && (bkbSinData != null))
            {
                var bKBTest = new BkbTest
                {
                    Group1 = null, //No observable group, they are always null.
                    Group2 = null, //No observable group, they are always null.
                    ExaminerName = testExaminer, // Added in version 5.6.4.
                    OriginatingAudiometer = audiometerType,
                };

                // The date is taken from the first BKB-SIN test only when the list has entries.
                // Otherwise CreationDate stays unset.
                if (bkbSinData.BkbSinTest != null && bkbSinData.BkbSinTest.Count > 0)
                {
                    bKBTest.CreationDate = (bkbSinData.BkbSinTest.Count > 0) ? audData.BkbSinData.BkbSinTest.First().CreateDate : audSession.CreatedDate;
                }


                audiometries.Add(bKBTest);
            }


            //ACT Acoustic contrast threshold audiometry.
            AcousticContrastThresholdTest actTest;

            // ConvertActTest gives null when there is no ACT data. A non-null result therefore
            // guarantees actData is non-null for the CreateDate read below.
            ConvertActTest(actData, out actTest);

            if (actTest != null)
            {
                {
                    actTest.ExaminerName = testExaminer; // Added in version 5.6.4.
                    actTest.OriginatingAudiometer = audiometerType;
                    actTest.CreationDate = actData.CreateDate;

                    audiometries.Add(actTest);
                }
            }



            //Iterate through all of the above added audiometries and add session information
            foreach (var audiometry in audiometries)
            {
                //Instrument information
                audiometry.InstrumentSerialNumber = new ShortText(deviceSerialNumber);
                // The description is the string form of the audiometer type, which may have been
                // resolved from the device name earlier.
                audiometry.InstrumentDescription = new ShortText(audiometerType.ToString());

                // The calibration date is copied only when the device info is present and has one.
                // Otherwise the record keeps its existing value.
                if (audSession.DeviceInfo?.LastCalDate != null)
                {
                    audiometry.InstrumentCalibrationDate = audSession.DeviceInfo.LastCalDate;
                }

                audiometry.Reliability = reliability;

                //Symbol set         
                audiometry.SymbolSet = ConvertToSuiteSymbolSet(audSession.AudSettings.SymbolSet);

                audiometry.IsFromAmtas = false;
            }


            
            // Automated records are parsed from the XML element passed in, not from the session
            // object. They are added only when the session reports automated data and that data is
            // present.
            if (audSession.HasAutomatedAudiometryData && (automatedAudiometry != null) && (automatedAudiometry.HasData))
            {
                AudSession audSession2 = null;
                var automatedAudiometries = ExtractAutomatedAudiometry(automatedAudiometryElement)?.ToList();

                foreach (var automatedResult in automatedAudiometries)
                {
                    // Unlike the records above, the originating audiometer is always derived from
                    // the device name here, ignoring the audiometerType argument. IsFromAmtas is
                    // set to true.
                    automatedResult.OriginatingAudiometer = ConvertShelbyFamilyToSuiteAudiometerType(audSession);
                    automatedResult.IsFromAmtas = true;
                    automatedResult.InstrumentSerialNumber = new ShortText(audSession.DeviceInfo.Serial);
                    automatedResult.InstrumentDescription = new ShortText(automatedResult.OriginatingAudiometer.ToString());
                    automatedResult.InstrumentCalibrationDate = audSession.DeviceInfo.LastCalDate;
                    var sessionReliability = audData?.Reliability;
                    automatedResult.Reliability = sessionReliability ?? string.Empty;
                    // Reliability and examiner are re-read from the session and default to empty
                    // strings, matching the earlier defaults.
                    automatedResult.ExaminerName = audSession?.AudSettings?.Tester ?? string.Empty;
                    automatedResult.SymbolSet = ConvertToSuiteSymbolSet(audSession.AudSettings.SymbolSet);
                                        
                    audiometries.Add(automatedResult);
                }

                audSession = audSession2;
            }



            // An empty error message signals success, even when no audiometries were found and the
            // list is empty.
            errorMsg = string.Empty;
            return audiometries;
        }

        /// <summary>
        /// The device name is compared with two resource strings. Any other name, including a null
        /// one, falls back to AudioStarPro2; only a missing session or DeviceInfo gives Unknown.
        /// </summary>
        private static AudiometerType ConvertShelbyFamilyToSuiteAudiometerType(AudSession audSession)
        {
            if (audSession?.DeviceInfo == null)
                return AudiometerType.Unknown;

            if (Equals(audSession.DeviceInfo.DeviceName, Resources.AudioStarPro))
            {
                return AudiometerType.AudioStarPro2;
            }
            if (Equals(audSession.DeviceInfo.DeviceName, Resources.PelloPhrase))
            {
                return AudiometerType.Pello2;
            }
            return AudiometerType.AudioStarPro2;//Default to AudioStarPro2
        }

        /// <summary>
        /// A null source gives a null test, and callers check for that. Otherwise every channel,
        /// audiogram, intensity, point and threshold value is copied field by field.
        /// </summary>
        private static void ConvertActTest(ACTData audActData, out AcousticContrastThresholdTest actTest)
        {
            if (audActData == null)
            {
                actTest = null;
                return;
            }

            actTest = new AcousticContrastThresholdTest();
            Ear ear;

            // The same local is reused for both channels. Each call assigns it afresh, so channel
            // 1's value does not leak into channel 2.
            ConvertToSuiteEar(audActData.Channel1EarSide, out ear);
            actTest.Channel1EarSide = ear;

            ConvertToSuiteEar(audActData.Channel2EarSide, out ear);
            actTest.Channel2EarSide = ear;

            SignalOutputType signalOutput;

            // Signal outputs are converted the same way for each channel, reusing one local.
            ConvertToSuiteSignalOutput(audActData.Channel1SignalOutput, out signalOutput);
            actTest.Channel1SignalOutput = signalOutput;

            ConvertToSuiteSignalOutput(audActData.Channel2SignalOutput, out signalOutput);
            actTest.Channel2SignalOutput = signalOutput;

            // Transducer GUIDs, audiogram data, intensities, points and the threshold are assigned
            // directly without conversion.
            actTest.Channel1TransducerGuid = audActData.Channel1TransducerGuid;
            actTest.Channel2TransducerGuid = audActData.Channel2TransducerGuid;
            actTest.RightAudiogramData = audActData.RightAudiogramData;
            actTest.LeftAudiogramData = audActData.LeftAudiogramData;
            actTest.LeftIntensity = audActData.LeftIntensity;
            actTest.RightIntensity = audActData.RightIntensity;
            actTest.Points = audActData.Points;
            actTest.ACTThreshold = audActData.ACTThreshold;
        }

        /// <summary>
        /// Six enum values map one-to-one to suite symbol sets. Any other value leaves the initial
        /// null as the result.
        /// </summary>
        private static SymbolSets ConvertToSuiteSymbolSet(AudSessionAudSettingsSymbolSet shelbySymbolSet)
        {
            SymbolSets symbolSet = null;

            switch (shelbySymbolSet)
            {
                case AudSessionAudSettingsSymbolSet.USA:
                    symbolSet = SymbolSets.USA;
                    break;

                case AudSessionAudSettingsSymbolSet.Australia:
                    symbolSet = SymbolSets.Australia;
                    break;

                case AudSessionAudSettingsSymbolSet.China:
                    symbolSet = SymbolSets.China;
                    break;

                case AudSessionAudSettingsSymbolSet.HongKong:
                    symbolSet = SymbolSets.HongKong;
                    break;

                case AudSessionAudSettingsSymbolSet.UK:
                    symbolSet = SymbolSets.UK;
                    break;

                case AudSessionAudSettingsSymbolSet.Israel:
                    symbolSet = SymbolSets.Israel;
                    break;
            }

            return symbolSet;
        }

        /// <summary>
        /// Left and Right map directly and Unknown maps to Both. Any other ear side leaves the out
        /// value null.
        /// </summary>
        private static void ConvertToSuiteEar(EvnoVik.EarSide earSide, out Ear ear)
        {
            ear = null;

            switch (earSide)
            {
                case EvnoVik.EarSide.Left:
                    ear = Ear.Left;
                    break;

                case EvnoVik.EarSide.Right:
                    ear = Ear.Right;
                    break;

                case EvnoVik.EarSide.Unknown:
                    ear = Ear.Both;
                    break;
            }
        }
    }
}
