/*
 * Turns audiometry data deserialized from XML into domain sessions, tests and sound audiometry
 * results, and maps XML enum values, elements and strings to domain enumerations and value types.
 * ToSessions deserializes the whole document into a DataType with XmlSerializer. ToSession builds
 * one SuiteSession per session element, and ToTests keeps only tests named "Tone".
 * ToSoundAudiometries picks the tone measurements, and ToSoundAudiometry builds a
 * SuiteSoundAudiometry whose details come from ToSoundAudiometryDetails. Most conversion failures
 * here yield null or an enumeration default rather than an exception, so callers must expect null
 * fields in the results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml
{
    public static partial class AudData2Converter
    {
        #region Map LRC data types to IXTADOR Core AMTAS types

        private static AmtasSeverity ToSeverity(XElement element)
        {
            // A null element gives null. Otherwise the first severity whose Moniker equals the
            // element text exactly, case included, is returned, or null when none matches.
            return element == null ? null : Enumeration<AmtasSeverity>.Values.Where(severity => severity.Moniker.Equals(element.Value)).FirstOrDefault();
        }

        private static AmtasSiteOfLesion ToSiteOfLesion(XElement element)
        {
            // Same lookup as ToSeverity: exact, case-sensitive Moniker match, and null for a
            // missing element or unknown text.
            return element == null ? null : Enumeration<AmtasSiteOfLesion>.Values.Where(site => site.Moniker.Equals(element.Value)).FirstOrDefault();
        }

        private static QcPredictionStatus ToPredictionStatus(XElement element)
        {
            // Unlike ToSeverity and ToSiteOfLesion, this lookup ignores case, using the invariant
            // culture, so "good" and "GOOD" find the same status.
            return element == null ? null : Enumeration<QcPredictionStatus>.Values.Where(status => String.Compare(status.Moniker, element.Value, true, CultureInfo.InvariantCulture) == 0).FirstOrDefault();
        }

        /// <summary>
        /// Scans the CustomData children for the first usable high-frequency status entry and
        /// returns Good, Fair or Poor. It returns the default status when the element is null, when
        /// nothing matches, or when the first matching entry is malformed.
        /// </summary>
        private static QcPredictionStatus HFPredictionStatusFromCustomData(XElement automatedAudElement)
        {
            if (automatedAudElement == null)
            {
                return QcPredictionStatus.DefaultValue;
            }
            var xElements = GetAutomatedAudiometryElements( automatedAudElement, "CustomData" );
            foreach( var xElement in xElements )
            {
                if (xElement == null)
                {
                    continue;
                }

                // The first attribute names the custom data entry, and the second attribute, read
                // below, carries its value.
                var firstAttributeValue = xElement.FirstAttribute.Value;
                // Only elements whose first attribute equals the qch name get past this test,
                // because the last clause alone skips every other name.
                if( object.Equals( firstAttributeValue, CustomDataNodeName_Patient_Phone_Number ) ||
                    object.Equals( firstAttributeValue, CustomDataNodeName_Patient_Email ) ||
                    object.Equals( firstAttributeValue, CustomDataNodeName_qcs ) ||
                    object.Equals( firstAttributeValue, CustomDataNodeName_qct ) ||
                    !object.Equals( firstAttributeValue, CustomDataNodeName_qch ) )
                {
                    continue;
                }
                // The value is expected to contain the HF status name, and in the well-formed case
                // it is that name, a '|', and a status word.
                var secondAttributeValue = xElement.FirstAttribute.NextAttribute.Value;
                if( string.IsNullOrEmpty( secondAttributeValue ) || !secondAttributeValue.Contains( CustomDataNodeName_HF_Status ) )
                {
                    continue;
                }
                // For example, the HF status name followed by "|fair" splits into two parts, and
                // the second becomes "FAIR". Three or more parts, or a first part that is not
                // exactly the HF status name, leave the value empty.
                var secondAttributeValues = secondAttributeValue.Split( '|' ).ToList();
                string predictionStatusValue = string.Empty;
                if( secondAttributeValues.Count == 2 && object.Equals( secondAttributeValues[0], CustomDataNodeName_HF_Status ) )
                {
                    predictionStatusValue = secondAttributeValues[1].ToUpper();
                }
                // A malformed qch entry ends the search at once with the default; later CustomData
                // elements are not examined.
                if( string.IsNullOrEmpty( predictionStatusValue ) )
                {
                    return QcPredictionStatus.DefaultValue;
                }
                // Both sides are upper-cased, so the match ignores case. A well-formed value that
                // matches none of Good, Fair or Poor falls through and the loop moves on to the
                // next element.
                if( Object.Equals( predictionStatusValue, QcPredictionStatus.Good.Moniker.ToUpper() ) )
                {
                    return QcPredictionStatus.Good;
                }
                if( Object.Equals( predictionStatusValue, QcPredictionStatus.Fair.Moniker.ToUpper() ) )
                {
                    return QcPredictionStatus.Fair;
                }
                if (Object.Equals(predictionStatusValue, QcPredictionStatus.Poor.Moniker.ToUpper()))
                {
                    return QcPredictionStatus.Poor;
                }
            }
            return QcPredictionStatus.DefaultValue;
        }
 
        /// <summary>
        /// Parses the element text as an EarSide member name with Enum.TryParse, which also accepts
        /// numeric strings, and then maps it through the EarSide table. Text that fails to parse
        /// gives null rather than the table's default ear.
        /// </summary>
        private static IxtadorCore.Domain.Model.Ear ToEar(this XElement element)
        {
            if (element == null)
            {
                return null;
            }

            EarSide earSide;
            return Enum.TryParse(element.Value, out earSide) ? ToEar(earSide) : null;
        }

        /// <summary>
        /// Parses the element text as a ConductionType name and maps it through
        /// ToConductionType(ConductionType); unparseable text gives null.
        /// </summary>
        private static ValbeLia.GaldaLin.Domain.Model.ConductionType ToConductionType(this XElement element)
        {
            if (element == null)
            {
                return null;
            }

            ConductionType conductionType;
            return Enum.TryParse(element.Value, out conductionType) ? ToConductionType(conductionType) : null;
        }

        /// <summary>
        /// A missing element gives the UndefinedValue sentinel, which ToDecibel and ToHertz later
        /// turn into null.
        /// </summary>
        private static double GetDoubleElementValue(XElement element)
        {
            return element == null ? UndefinedValue : ElementValueToDouble(element.Value);
        }

        private static double ElementValueToDouble(string value)
        {
            // The invariant culture makes "1.5" parse the same way on every machine locale.
            // Non-numeric text throws a FormatException to the caller.
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the AgeGroup whose Moniker equals the element text exactly, or null when the
        /// element is missing or nothing matches.
        /// </summary>
        private static AgeGroup ToAgeGroup(this XElement element)
        {
            if (element == null)
            {
                return null;
            }

            foreach (AgeGroup ageGroup in ValbeLia.IxtadorCore.Framework.Enumeration<AgeGroup>.Values)
            {
                if (ageGroup.Moniker == element.Value)
                {
                    return ageGroup;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps the measurement type element to a purpose, then uses the optional subelement to
        /// upgrade some purposes to their bilateral forms. Without a subelement, the plain mapped
        /// purpose is returned.
        /// </summary>
        private static ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType ToPurpose(this XElement element, XElement subelement)
        {
            if (element == null)
            {
                return null;
            }

            MeasurementType measurementType;
            // Unparseable text gives a null purpose. The HL check below uses the parsed enum, and
            // the later checks compare the mapped purposes.
            ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType measurementType1 = Enum.TryParse(element.Value, out measurementType) ? measurementType.ToPurpose() : null;
            if (subelement == null)
            {
                return measurementType1;
            }

            // An HL element becomes HearingLevelBilateral whenever the subelement text differs
            // from the element text.
            if (measurementType == MeasurementType.HL && subelement.Value != element.Value)
            {
                return ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevelBilateral;
            }

            // For most comfortable level, uncomfortable level and tinnitus, a subelement
            // containing "Black", case-sensitive, selects the bilateral variant.
            if (Equals(measurementType1, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.MostComfortableLevel) && subelement.Value.Contains("Black"))
            {
                return ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.MostComfortableLevelBilateral;
            }

            if (Equals(measurementType1, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.UncomfortableLevel) && subelement.Value.Contains("Black"))
            {
                return ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.UncomfortableLevelBilateral;
            }
            if (Equals(measurementType1, ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.Tinnitus) && subelement.Value.Contains("Black"))
            {
                return ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.TinnitusBilateral;
            }
            return measurementType1;
        }

        /// <summary>
        /// Converts XElement to an Assist type
        /// </summary>
        private static Assist ToAssist(this XElement element)
        {
            if (element == null)
            {
                return null;
            }

            THCondidtionType thCondidtionType;
            // Unmapped condition values fall back to the Assist default inside
            // ToAssist(THCondidtionType); only unparseable text gives null.
            return Enum.TryParse(element.Value, out thCondidtionType) ? ToAssist(thCondidtionType) : null;
        }
        
        /// <summary>
        /// Converts XElement to a Stimulus type
        /// </summary>
        private static Stimulus ToStimulus(this XElement element)
        {
            if (element == null)
            {
                return null;
            }

            InputType inputType;
            // Unparseable text gives null; a parsed input type with no table entry also gives null
            // from ToStimulus(InputType).
            return Enum.TryParse(element.Value, out inputType) ? ToStimulus(inputType) : null;
        }
        #endregion

        #region Map DataType to IXTADOR Core SoundAudiometry Types

        /// <summary>
        /// A null document gives null. Otherwise the document must deserialize as a DataType, and
        /// XmlSerializer throws InvalidOperationException when it does not. Sessions are converted
        /// in document order.
        /// </summary>
        public static IEnumerable<ISession<Test>> ToSessions(XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                return null;
            }

            Logger.Debug(string.Format( "In ToSessions, xmlDocument = {0}", xmlDocument ));
            var sessions = new List<ISession<Test>>();
            var deserializer = new XmlSerializer(typeof(DataType));
            // The reader is disposed after deserialization, which is fine because all sessions are
            // converted into the list inside the using block.
            using (var reader = new XmlNodeReader(xmlDocument))
            {
                var dataType = (DataType)deserializer.Deserialize(reader);
                foreach (var session in dataType.Session)
                {
                    sessions.Add(ToSession(session));
                }
            }

            return sessions;
        }

        /// <summary>
        /// Same conversion as the XmlDocument overload, reading through XDocument.CreateReader
        /// instead of an XmlNodeReader.
        /// </summary>
        public static IEnumerable<ISession<Test>> ToSessions(XDocument xDocument)
        {
            if (xDocument == null)
            {
                return null;
            }

            Logger.Debug(string.Format("In ToSessions, xDocument = {0}", xDocument));
            var sessions = new List<ISession<Test>>();
            var serializer = new XmlSerializer(typeof(DataType));
            var codomain = (DataType)serializer.Deserialize(xDocument.CreateReader());
            foreach (var session in codomain.Session)
            {
                sessions.Add(ToSession(session));
            }

            return sessions;
        }

        /// <summary>
        /// Copies the creation date and adds the converted tests of each test element in order. A
        /// null session gives null, and ToSessions adds that null to its list.
        /// </summary>
        public static ISession<Test> ToSession( DataTypeSession dataTypeSession )
        {
            if (dataTypeSession == null)
            {
                return null;
            }

            var session = new ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.SuiteSession
                              {CreationDate = dataTypeSession.Created};
            foreach (var test in dataTypeSession.Test)
            {
                session.Add(ToTests(test));
            }

            return session;
        }

        /// <summary>
        /// Only a test named exactly "Tone", case-sensitive, produces results. Any other test name
        /// gives an empty list, not null.
        /// </summary>
        private static IEnumerable<Test> ToTests( DataTypeSessionTest dataTypeSessionTest )
        {
            if (dataTypeSessionTest == null)
            {
                return null;
            }

            var tests = new List<Test>();
            var testName = dataTypeSessionTest.TestName;
            if ( "Tone".Equals(testName))
            {
                foreach (var testDataTypeRecordedData in dataTypeSessionTest.Data)
                {
                    // A null Measured collection makes ToSoundAudiometries return null, which is
                    // replaced by an empty sequence so AddRange does not receive null.
                    tests.AddRange(ToSoundAudiometries(testDataTypeRecordedData.Measured) ?? Enumerable.Empty<SoundAudiometry>());
                }
            }

            return tests;
        }

        /// <summary>
        /// Keeps only measurements whose Item is a MeasuredDataTypeTone and silently skips every
        /// other kind. Results that convert to null are dropped by AddIfNotNull.
        /// </summary>
        private static IEnumerable<SoundAudiometry> ToSoundAudiometries(IEnumerable<MeasuredDataType> measuredDataType)
        {
            if (measuredDataType == null)
            {
                return null;
            }

            var soundAudiometries = new List<SoundAudiometry>();
            foreach (var measureddatatype in measuredDataType)
            {
                var measuredDataTypeTone = measureddatatype.Item as MeasuredDataTypeTone;
                if (measuredDataTypeTone != null)
                {
                    soundAudiometries.AddIfNotNull(ToSoundAudiometry(measuredDataTypeTone));
                }
            }

            return soundAudiometries;
        }

        private static SoundAudiometry ToSoundAudiometry( MeasuredDataTypeTone measuredDataTypeTone)
        {
            if( measuredDataTypeTone == null )
            {
                return null;
            }

            // Ear and conduction type are computed once and passed into every detail, so each
            // detail carries the same values as its parent audiometry.
            var ear = ToEar( measuredDataTypeTone.Earside);
            var conductionType = ToConductionType( measuredDataTypeTone.ConductionTypes);
            // A null tone point list becomes an empty array. Materializing the array lets
            // GetTestType and Add see the same details without running the conversion twice.
            var soundAudiometryDetails = (ToSoundAudiometryDetails( measuredDataTypeTone.TonePoint, ear, conductionType) ?? Enumerable.Empty<SoundAudiometryDetail>()).ToArray();
            // The audiometry's test type is taken from its details, so it matches the frequency
            // category chosen in ToSoundAudiometryDetails.
            var soundAudiometry = new SuiteSoundAudiometry(GetTestType(soundAudiometryDetails))
                                      {
                                          Ear = ear,
                                          Assist = ToAssist( measuredDataTypeTone.THCondidtion),
                                          TransmissionMedium = conductionType,
                                          Purpose = ToPurpose(measuredDataTypeTone.MeasurementType)
                                      };
            soundAudiometry.Add(soundAudiometryDetails);
           
            return soundAudiometry;
        }

        /// <summary>
        /// Returns the first detail's test type, or high frequency when there are no details. Every
        /// detail from ToSoundAudiometryDetails shares one test type, so the first detail speaks
        /// for all of them.
        /// </summary>
        private static TestType GetTestType(IEnumerable<SoundAudiometryDetail> testDetails)
        {
            var testDetail = testDetails.FirstOrDefault();
            return testDetail?.TestType ?? TestType.PureToneHighFrequency;
        }

        /// <summary>
        /// Works in two passes. The first gathers the distinct frequencies to classify the whole
        /// set as high or low frequency, and the second builds one detail per tone point, each
        /// stamped with that single category.
        /// </summary>
        private static IEnumerable<SoundAudiometryDetail> ToSoundAudiometryDetails( IEnumerable<TonePointType> tonePointTypes, IxtadorCore.Domain.Model.Ear ear, ValbeLia.GaldaLin.Domain.Model.ConductionType conductionType)
        {
            if (tonePointTypes == null)
            {
                return null;
            }

            var hertzCollection = new HashSet<IxtadorCore.Domain.Model.Hertz>();
            foreach (var tonePointType in tonePointTypes)
            {
                // Undefined frequencies give a null Hertz and are left out, so they do not affect
                // the classification. The HashSet removes repeated frequencies.
                hertzCollection.AddIfNotNull(ToHertz(tonePointType.Frequency));
            }
            // Any category other than High, whatever GetFrequencyCategory returns for the set, is
            // treated as low frequency.
            var testType = ValbeLia.GaldaLin.Domain.FrequencyUtil.GetFrequencyCategory(hertzCollection) == FrequencyCategory.High
                               ? TestType.PureToneHighFrequency
                               : TestType.PureToneLowFrequency;
            var soundAudiometryDetails = new List<SoundAudiometryDetail>();
            foreach( var tonePointType in tonePointTypes )
            {
                soundAudiometryDetails.AddIfNotNull(ToSoundAudiometryDetail( tonePointType, ear, conductionType, testType));
            }

            return soundAudiometryDetails;
        }

        private static SoundAudiometryDetail ToSoundAudiometryDetail( TonePointType tonePointType, IxtadorCore.Domain.Model.Ear ear, ValbeLia.GaldaLin.Domain.Model.ConductionType conductionType, TestType testType)
        {
            if( tonePointType == null )
            {
                return null;
            }

            // The Hertz is built directly from the frequency here, without the UndefinedValue
            // check that ToHertz performs.
            var hertz = new IxtadorCore.Domain.Model.Hertz(tonePointType.Frequency);
            Decibel decibel = null;
            Decibel maskingDecibel = null;
            CompletionStatus completionStatus = null;
            // Masking is read only in the MT branch, so a UT-based detail always has a null
            // masking decibel.
            if( tonePointType.IntensityMT != UndefinedValue )
            {   // Use the MT values when present, otherwise the UT values
                // ToDecibel turns UndefinedValue or NaN into null, so a masked MT intensity that
                // is absent gives a null masking value.
                decibel = ToDecibel(tonePointType.IntensityMT);
                maskingDecibel = ToDecibel(tonePointType.IntensityMTMasked);
                completionStatus = ToCompletionStatus(tonePointType.StatusMT);
            }
            else
            {
                decibel = ToDecibel(tonePointType.IntensityUT);
                completionStatus = ToCompletionStatus(tonePointType.StatusUT);
            }
            return new SoundAudiometryDetail(completionStatus, ear, hertz, decibel, maskingDecibel, conductionType, testType);
        }

        /// <summary>
        /// Converts a single AudTonePoint through the shared helpers. Frequency goes through
        /// ToHertz, so an undefined frequency yields a null Hertz instead of throwing.
        /// </summary>
        public static SoundAudiometryDetail ToSoundAudiometryDetail(AudTonePoint audTonePoint, IxtadorCore.Domain.Model.Ear ear, ValbeLia.GaldaLin.Domain.Model.ConductionType transmissionMedium, TestType testType)
        {
            return new SoundAudiometryDetail(ToCompletionStatus(audTonePoint.TonePointStatus), ear, ToHertz(audTonePoint.StimulusFrequency), ToDecibel(audTonePoint.StimulusLevel), ToDecibel(audTonePoint.MaskingLevel), transmissionMedium, testType);
        }
        
        /// <summary>
        /// Converts PointStatus enum type to CompletionStatus type
        /// </summary>
        public static CompletionStatus ToCompletionStatus(PointStatus pointStatus)
        {
            // Linear scan of the mapping table, where the first pair with a matching key wins.
            // Unmapped statuses become NotTested, not the enumeration default.
            foreach (var pointStatusMap in PointStatusMap)
            {
                if (pointStatusMap.Item1 == pointStatus)
                {
                    return pointStatusMap.Item2;
                }
            }

            return CompletionStatus.NotTested;
        }

        /// <summary>
        /// Converts SyllabicType enum type to Syllabic type
        /// </summary>
        public static Syllabic ToSyllabic(SyllabicType syllabicType)
        {
            // Unmapped syllabic types give null rather than a default value.
            foreach (var syllabicTypeMap in SyllabicTypeMap)
            {
                if (syllabicTypeMap.Item1 == syllabicType)
                {
                    return syllabicTypeMap.Item2;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts SpeechMaterialType enum type to SpeechMaterial type
        /// </summary>
        public static SpeechMaterial ToSpeechMaterial(SpeechMaterialType speechMaterialType)
        {
            // Unmapped speech materials give null rather than a default value.
            foreach (var speechMaterialTypeMap in SpeechMaterialTypeMap)
            {
                if (speechMaterialTypeMap.Item1 == speechMaterialType)
                {
                    return speechMaterialTypeMap.Item2;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts InputType enum type to Stimulus type
        /// </summary>
        public static Stimulus ToStimulus(InputType inputType)
        {
            // Unmapped input types give null, so ToStimulus(XElement) also returns null for them.
            foreach (var stimulusTypeMap in InputTypeMap)
            {
                if (stimulusTypeMap.Item1 == inputType)
                {
                    return stimulusTypeMap.Item2;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts ThCondidtionType enum type to Assist enum type
        /// </summary>
        public static Assist ToAssist(THCondidtionType thCondidtionType)
        {
            // Unmapped condition types give the Assist enumeration default instead of null.
            foreach (var thCondidtionTypeMap in ThCondidtionTypeMap)
            {
                if (thCondidtionTypeMap.Item1 == thCondidtionType)
                {
                    return thCondidtionTypeMap.Item2;
                }
            }

            return Enumeration<Assist>.DefaultValue;
        }
        
        /// <summary>
        /// Converts EarSide enum type to Ear enum type
        /// </summary>
        public static IxtadorCore.Domain.Model.Ear ToEar(EarSide earSide)
        {
            // Unmapped ear sides give the Ear enumeration default, while ToEar(XElement) gives
            // null only when parsing fails.
            foreach (var earSideMap in EarSideMap)
            {
                if (earSideMap.Item1 == earSide)
                {
                    return earSideMap.Item2;
                }
            }

            return IxtadorCore.Framework.Enumeration<IxtadorCore.Domain.Model.Ear>.DefaultValue;
        }

        /// <summary>
        /// Converts ConductionType enum type to ConductionType enum type
        /// </summary>
        private static ValbeLia.GaldaLin.Domain.Model.ConductionType ToConductionType(this ConductionType conductionType)
        {
            // Unmapped conduction types give the enumeration default.
            foreach (var conductionTypeMap in ConductionTypeMap)
            {
                if (conductionTypeMap.Item1 == conductionType)
                {
                    return conductionTypeMap.Item2;
                }
            }

            return IxtadorCore.Framework.Enumeration<ValbeLia.GaldaLin.Domain.Model.ConductionType>.DefaultValue;
        }

        /// <summary>
        /// Converts MeasurementType enum type to Purpose type
        /// </summary>
        private static ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType ToPurpose(this MeasurementType measurementType)
        {
            // Unmapped measurement types give the enumeration default. ToPurpose(XElement,
            // XElement) then uses that value for its bilateral checks.
            foreach (var measurementTypeMap in MeasurementTypeMap)
            {
                if (measurementTypeMap.Item1 == measurementType)
                {
                    return measurementTypeMap.Item2;
                }
            }

            return IxtadorCore.Framework.Enumeration<ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType>.DefaultValue;
        }

        /// <summary>
        /// Convert ThresholdStatus to CompletionStatus
        /// </summary>
        /// <param name="completionStatus">completion status of threshold</param>
        /// <returns>corresponding completion status type</returns>
        private static ValbeLia.GaldaLin.Domain.Model.CompletionStatus ToCompletionStatus(this ThresholdStatusType completionStatus)
        {
            // Unmapped threshold statuses give the CompletionStatus enumeration default, unlike
            // the PointStatus overload, which gives NotTested.
            foreach (var thresholdStatusTypeMap in ThresholdStatusTypeMap)
            {
                if (thresholdStatusTypeMap.Item1 == completionStatus)
                {
                    return thresholdStatusTypeMap.Item2;
                }
            }

            return IxtadorCore.Framework.Enumeration<ValbeLia.GaldaLin.Domain.Model.CompletionStatus>.DefaultValue;
        }

        /// <summary>
        /// Converts SpeechMeasurementType enum type to SpeechMeasurement enum type
        /// </summary>
        public static SpeechMeasurement ToSpeechMeasurement(SpeechMeasurementType speechMeasurementType)
        {
            // Unmapped speech measurement types give the SpeechMeasurement enumeration default.
            foreach (var speechMeasurementTypeMap in SpeechMeasurementTypeMap)
            {
                if (speechMeasurementTypeMap.Item1 == speechMeasurementType)
                {
                    return speechMeasurementTypeMap.Item2;
                }
            }

            return IxtadorCore.Framework.Enumeration<SpeechMeasurement>.DefaultValue;
        }

        /// <summary>
        /// Converts AudiostarSpeechMeasurementType enum type to SpeechMeasurement enum type
        /// </summary>
        public static SpeechMeasurement ToSpeechMeasurement(AudiostarSpeechMeasurementType speechMeasurementType)
        {
            // Uses a separate table from the SpeechMeasurementType overload, with the same default
            // for unmapped values.
            foreach (var speechMeasurementTypeMap in AudiostarSpeechMeasurementTypeMap)
            {
                if (speechMeasurementTypeMap.Item1 == speechMeasurementType)
                {
                    return speechMeasurementTypeMap.Item2;
                }
            }

            return IxtadorCore.Framework.Enumeration<SpeechMeasurement>.DefaultValue;
        }

        /// <summary>
        /// Converts SubMeasurementType enum type to SpeechSubMeasurement enum type
        /// </summary>
        public static SpeechSubMeasurement ToSpeechSubMeasurement(SubMeasurementType subMeasurementType)
        {
            // Unmapped sub-measurement types give the SpeechSubMeasurement enumeration default.
            foreach (var subMeasurementTypeMap in SubMeasurementTypeMap)
            {
                if (subMeasurementTypeMap.Item1 == subMeasurementType)
                {
                    return subMeasurementTypeMap.Item2;
                }
            }

            return IxtadorCore.Framework.Enumeration<SpeechSubMeasurement>.DefaultValue;
        }

        private static Decibel ToDecibel(double value)
        {
            // Object.Equals boxes the value and calls Double.Equals, which treats NaN as equal to
            // NaN. For that reason NaN is caught here, whereas value == Double.NaN is always
            // false.
            if (value == UndefinedValue ||
                Object.Equals(value, Double.NaN))
            {   // An invalid case
                return null;
            }
            try
            {
                return new Decibel(value);
            }
            catch (Exception ex)
            {
                // Any value the Decibel constructor rejects is logged and turned into null, so one
                // bad point does not abort the whole conversion.
                Logger.Error(string.Format("ToDecibel method in AudData2Converter throws exception: {0}.  The parameter value {1} can't be converted to Decibel.", ex.Message, value));
                return null;
            }
        }

        /// <summary>
        /// Returns null for UndefinedValue and, silently without logging, for any value the Hertz
        /// constructor rejects. NaN is not filtered first, so it reaches the constructor.
        /// </summary>
        private static IxtadorCore.Domain.Model.Hertz ToHertz(double value)
        {
            if (value == UndefinedValue)
            {   // An invalid case
                return null;
            }
            try
            {
                return new IxtadorCore.Domain.Model.Hertz(value);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Any exception from SignalToNoiseRatio.Convert becomes null. There is no check for the
        /// undefined sentinel string before converting.
        /// </summary>
        public static SignalToNoiseRatio ToSignalToNoiseRatio(string value)
        {
            try
            {
                return SignalToNoiseRatio.Convert(value);
            }
            catch
            {
                return null;
            }
        }

        public static Percent ToPercent(string value)
        {
            try
            {
                // The undefined sentinel string maps to null before parsing, and any parse
                // exception also maps to null.
                return UndefinedValueAsString.Equals(value) ? null : Percent.Convert(value);
            }
            catch
            {
                return null;
            }
        }

        public static Decibel ToDecibel(string value)
        {
            try
            {
                // Same pattern as ToPercent: the sentinel string gives null, as does any value
                // Decibel.Convert rejects.
                return UndefinedValueAsString.Equals(value) ? null : Decibel.Convert(value);
            }
            catch
            {
                return null;
            }
        }

        private static ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry.SignalType ToSignalType(string value)
        {
            try
            {
                // The sentinel string gives null, and any text that Enumeration.Convert cannot
                // match to a SignalType also gives null.
                return UndefinedValueAsString.Equals(value) ? null : Enumeration<ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry.SignalType>.Convert( value );
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static SignalOutputType ToSignalOutputType(string value)
        {
            try
            {
                // The sentinel string gives null, and any text that Enumeration.Convert rejects
                // also gives null.
                return UndefinedValueAsString.Equals(value) ? null : Enumeration<SignalOutputType>.Convert(value);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
    }
}
