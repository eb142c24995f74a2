/*
 * Supplies one exported session as XML text and, through LoadSession, as a deserialized session
 * ready for drawing. Xml is built by splicing the Points string, which Point produces, between the
 * pure-tone conditions and the end of the test. Each tone point refers back to its condition by
 * GUID and to a device transducer by GUID, and speech points refer to their speech conditions the
 * same way. Tests either parse Xml themselves or call LoadSession to get the first session with
 * its drawing records built.
 */
using EvnoVik;

namespace EvnoVik.Tests
{
    /// <summary>
    /// A session XML as an audiometer exports it: right ear air conduction (unmasked, and masked at
    /// 2000 Hz), left ear air (2000 Hz missing) and mastoid bone conduction, two right sound-field
    /// points, speech (SRT and WRS), and automated (AMTAS) results.
    /// </summary>
    internal static class SessionSample
    {
        /// <summary>
        /// The property is expression-bodied, so the string is rebuilt on every access and Points
        /// is read at that moment. By then the static field initializer has run, so the order of
        /// Xml and Points in the class does not matter. Other tests assert on these values: the
        /// right air PTA of 35, Stenger Plus, the narrow-band masking, the three PTA frequencies
        /// with weight 1, the WRS points with 25 words at 80 and 60 percent, and the automated
        /// left-ear level of 25. Changing a value here means checking those tests.
        /// </summary>
        public static string Xml => @"<?xml version=""1.0"" encoding=""utf-8""?>
<Client>
  <GUID>0f8fad5b-d9cb-469f-a165-70867728950e</GUID>
  <FirstName>Ada</FirstName>
  <LastName>Lovelace</LastName>
  <Id>P-1815</Id>
  <Gender>Female</Gender>
  <DateOfBirth>1984-03-07</DateOfBirth>
  <Sessions>
    <AudSession CreatedDate=""2021-03-04T10:20:30"">
      <SessionGuid>7c9e6679-7425-40de-944b-e07fc1f90ae7</SessionGuid>
      <DeviceInfo>
        <DeviceName>AudioStar Pro</DeviceName>
        <Serial>SN-42</Serial>
        <LicenseNumber>LIC-7</LicenseNumber>
        <FirmwareVersion>2.1.0</FirmwareVersion>
        <LastCalDate>2020-03-14T00:00:00</LastCalDate>
        <Transducers>
          <Transducer GUID=""t-phone""><Name>TDH39</Name><Type>Phone</Type></Transducer>
          <Transducer GUID=""t-bone""><Name>B71</Name><Type>Bone</Type></Transducer>
          <Transducer GUID=""t-speaker""><Name>Speaker</Name><Type>Speaker</Type></Transducer>
        </Transducers>
      </DeviceInfo>
      <AudSettings>
        <SymbolSet>USA</SymbolSet>
        <FrequencyRange>Standard</FrequencyRange>
        <GraphOrientation>LeftRight</GraphOrientation>
        <PTAFrequenciesAC><Frequency>500</Frequency><Frequency>1000</Frequency><Frequency>2000</Frequency></PTAFrequenciesAC>
        <PTAFrequenciesBC><Frequency>500</Frequency><Frequency>1000</Frequency><Frequency>2000</Frequency></PTAFrequenciesBC>
        <AllowMaskedUnmaskedCohabit>true</AllowMaskedUnmaskedCohabit>
        <BCSignalOutput>BoneConductor</BCSignalOutput>
        <SpeechNormCurves>
          <PhoneMultiCurve><XYData><Intensity>20</Intensity><Percentage>50</Percentage></XYData></PhoneMultiCurve>
        </SpeechNormCurves>
        <Tester>J. Doe</Tester>
        <PtaAcFrequencyWeights><FreqWeight>1</FreqWeight><FreqWeight>1</FreqWeight><FreqWeight>1</FreqWeight></PtaAcFrequencyWeights>
        <PtaBcFrequencyWeights><FreqWeight>1</FreqWeight><FreqWeight>1</FreqWeight><FreqWeight>1</FreqWeight></PtaBcFrequencyWeights>
      </AudSettings>
      <AudData>
        <PureToneData>
          <Stenger>Plus</Stenger>
          <PTAs><Pta><PtaValue>35</PtaValue><EarSide>Right</EarSide><StimulusSignalOutput>AirConductor</StimulusSignalOutput></Pta></PTAs>
          <SIIs><Sii><SiiValue>0.41</SiiValue><EarSide>Right</EarSide></Sii></SIIs>
          <PureToneTest TestType=""HL"">
            <AudMeasurementConditions GUID=""c-r-ac""><EarSide>Right</EarSide><StimulusSignalType>PureTone</StimulusSignalType><StimulusSignalPresentationType>Steady</StimulusSignalPresentationType><StimulusSignalOutput>AirConductor</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition></AudMeasurementConditions>
            <AudMeasurementConditions GUID=""c-r-acm""><EarSide>Right</EarSide><StimulusSignalType>PureTone</StimulusSignalType><StimulusSignalPresentationType>Steady</StimulusSignalPresentationType><StimulusSignalOutput>AirConductor</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition><MaskingSignalType>NarrowBandNoise</MaskingSignalType><MaskingSignalOutput>AirConductor</MaskingSignalOutput></AudMeasurementConditions>
            <AudMeasurementConditions GUID=""c-r-ff""><EarSide>Right</EarSide><StimulusSignalType>PureTone</StimulusSignalType><StimulusSignalPresentationType>FM</StimulusSignalPresentationType><StimulusSignalOutput>FreeField</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition></AudMeasurementConditions>
            <AudMeasurementConditions GUID=""c-l-ac""><EarSide>Left</EarSide><StimulusSignalType>PureTone</StimulusSignalType><StimulusSignalPresentationType>Steady</StimulusSignalPresentationType><StimulusSignalOutput>AirConductor</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition></AudMeasurementConditions>
            <AudMeasurementConditions GUID=""c-l-bc""><EarSide>Left</EarSide><StimulusSignalType>PureTone</StimulusSignalType><StimulusSignalPresentationType>Steady</StimulusSignalPresentationType><StimulusSignalOutput>BoneConductor</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition></AudMeasurementConditions>
" + Points + @"
          </PureToneTest>
        </PureToneData>
        <SpeechData>
          <SpeechTest TestType=""SRT"">
            <SpeechMeasurementConditions GUID=""s-srt""><EarSide>Right</EarSide><StimulusSignalType>Wavefile</StimulusSignalType><StimulusSignalOutput>AirConductor</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition><SpeechType>MultiSyllabicWords</SpeechType></SpeechMeasurementConditions>
            <SpeechResultPoint CreateDate=""2021-03-04T10:30:00""><SpeechMeasConditionGUID>s-srt</SpeechMeasConditionGUID><StimulusLevel>25</StimulusLevel><ScorePercent>50</ScorePercent><SpeechPointStatus>Normal</SpeechPointStatus><TransducerGuid>t-phone</TransducerGuid></SpeechResultPoint>
          </SpeechTest>
          <SpeechTest TestType=""WRS"">
            <SpeechMeasurementConditions GUID=""s-wrs""><EarSide>Right</EarSide><StimulusSignalType>Wavefile</StimulusSignalType><StimulusSignalOutput>AirConductor</StimulusSignalOutput><HearingCondition>Unaided</HearingCondition><SpeechType>MonoSyllabicWords</SpeechType></SpeechMeasurementConditions>
            <SpeechResultPoint CreateDate=""2021-03-04T10:35:00""><SpeechMeasConditionGUID>s-wrs</SpeechMeasConditionGUID><StimulusLevel>70</StimulusLevel><ScorePercent>80</ScorePercent><SpeechPointStatus>Normal</SpeechPointStatus><NumberOfWords>25</NumberOfWords><TransducerGuid>t-phone</TransducerGuid><Track><WordlistName>NU-6 1A</WordlistName><Word><Text>bean</Text><Bitmask>1</Bitmask></Word></Track></SpeechResultPoint>
            <SpeechResultPoint CreateDate=""2021-03-04T10:36:00""><SpeechMeasConditionGUID>s-wrs</SpeechMeasConditionGUID><StimulusLevel>50</StimulusLevel><ScorePercent>60</ScorePercent><SpeechPointStatus>Normal</SpeechPointStatus><NumberOfWords>25</NumberOfWords><TransducerGuid>t-phone</TransducerGuid><Track><WordlistName>NU-6 1A</WordlistName></Track></SpeechResultPoint>
            <SpeechResultCurve><SpeechMeasConditionGUID>s-wrs</SpeechMeasConditionGUID><PbMax>80</PbMax><PbMin>60</PbMin><RollOverIndex>0</RollOverIndex></SpeechResultCurve>
          </SpeechTest>
        </SpeechData>
        <Comment>Reliable responses.</Comment>
        <Reliability>Good</Reliability>
      </AudData>
      <AutomatedAudiometry ApplicationID=""AMTAS"">
        <ToneThresholdAudiogram>
          <AudMeasurementConditions><EarSide>Left</EarSide></AudMeasurementConditions>
          <AudTonePoints><AudTonePoint><StimulusFrequency>1000</StimulusFrequency><StimulusLevel>25</StimulusLevel></AudTonePoint></AudTonePoints>
        </ToneThresholdAudiogram>
        <Comments>Automated run</Comments>
      </AutomatedAudiometry>
    </AudSession>
  </Sessions>
</Client>";

        /// <summary>
        /// Seventeen points with indexes 0 to 16 in order, so CreationIndex rises through the whole
        /// test. Right air covers six frequencies. Its 2000 Hz point at 40 is paired with the
        /// masked point at 55 with 60 of masking on the left ear, which the writer test expects to
        /// hide the unmasked one. The sound-field points use the speaker transducer, and the one at
        /// 1000 Hz is NonTestEarOccluded. Left air has no 2000 Hz, and the bone points use the bone
        /// transducer.
        /// </summary>
        private static readonly string Points =
            Point(0, "c-r-ac", 250, 10) + Point(1, "c-r-ac", 500, 20) + Point(2, "c-r-ac", 1000, 30) + Point(3, "c-r-ac", 2000, 40) +
            Point(4, "c-r-ac", 4000, 50) + Point(5, "c-r-ac", 8000, 60) +
            Point(6, "c-r-acm", 2000, 55, "<MaskingEarSide>Left</MaskingEarSide><MaskingFrequency>2000</MaskingFrequency><MaskingLevel>60</MaskingLevel>") +
            Point(7, "c-r-ff", 500, 35, transducer: "t-speaker") +
            Point(8, "c-r-ff", 1000, 40, status: "NonTestEarOccluded", transducer: "t-speaker") +
            Point(9, "c-l-ac", 250, 10) + Point(10, "c-l-ac", 500, 15) + Point(11, "c-l-ac", 1000, 30) +
            Point(12, "c-l-ac", 4000, 45) + Point(13, "c-l-ac", 8000, 50) +
            Point(14, "c-l-bc", 500, 10, transducer: "t-bone") + Point(15, "c-l-bc", 1000, 20, transducer: "t-bone") +
            Point(16, "c-l-bc", 2000, 30, transducer: "t-bone");

        /// <summary>
        /// Builds one AudTonePoint element followed by a newline. The masking argument is raw XML
        /// placed between the status and the transducer and defaults to nothing. The status
        /// defaults to Normal and the transducer to the phone GUID, so every point shares one
        /// element order.
        /// </summary>
        private static string Point(int index, string condition, int frequency, int level, string masking = "", string status = "Normal", string transducer = "t-phone")
        {
            // The minute's last digit is index % 10, so index 3 and index 13 both give minute 23.
            // CreateDate therefore repeats after ten points, and only CreationIndex keeps them
            // apart in order.
            return $@"<AudTonePoint CreateDate=""2021-03-04T10:2{index % 10}:00""><AudMeasConditionGUID>{condition}</AudMeasConditionGUID><CreationIndex>{index}</CreationIndex><StimulusFrequency>{frequency}</StimulusFrequency><StimulusLevel>{level}</StimulusLevel><TonePointStatus>{status}</TonePointStatus>{masking}<TransducerGuid>{transducer}</TransducerGuid></AudTonePoint>
";
        }

        /// <summary>
        /// The sample's session, with the drawing records of its tone points built as the suite does
        /// after loading.
        /// </summary>
        public static AudSession LoadSession()
        {
            // Takes the only AudSession in the sample.
            var session = Client.Deserialize(Xml).Sessions.AudSession[0];
            // Runs on the loaded tone data together with the session's device info, which holds
            // the transducers that the points name by GUID. Callers that read the drawing records
            // depend on this call having run before the session is returned.
            PureToneData.CreateAudiogramPointFromTonePoint(session.AudData.PureToneData, session.DeviceInfo);
            return session;
        }
    }
}
