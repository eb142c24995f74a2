/*
 * Tests SuiteXmlConverter, which turns a suite patient element into a client with its audiometry
 * sessions and can serialize that client back to XML. The first test parses a sample patient that
 * has pure-tone, Stenger, speech, QuickSIN and BKB tests plus session infos. It follows each value
 * to where it lands in the client. The second test covers a session whose Tests element is empty,
 * and a null element.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using EvnoVik;
using Xunit;

namespace SuiteDataConverter.Tests
{
    public class SuiteXmlConverterTests
    {
        /// <summary>
        /// A suite patient file as the suite writes it: simple values as attributes, lists as an
        /// element with one element per item.
        /// </summary>
        private const string PatientXml = @"
<Patient EntityId=""0f8fad5b-d9cb-469f-a165-70867728950e"">
  <PatientDemographics FirstName=""Ada"" LastName=""Lovelace"" Identifier=""P-1815"" Gender=""Female"" Birthdate=""1984-03-07T00:00:00"" />
  <Sessions>
    <SuiteSession EntityId=""7c9e6679-7425-40de-944b-e07fc1f90ae7"" CreationDate=""2021-03-04T10:20:30"">
      <Tests>
        <SuiteSoundAudiometry CreationDate=""2021-03-04T10:21:00"" ExaminerName=""J. Doe"" InstrumentDescription=""AudioStar Pro"" InstrumentSerialNumber=""SN-42""
            InstrumentCalibrationDate=""2020-03-14T00:00:00"" Reliability=""Good"" SymbolSet=""UK"" Ear=""Right"" Assist=""Unaided"" Purpose=""HearingLevel""
            TransmissionMedium=""Air"" TestType=""PureToneLowFrequency"" SignalType=""WarbleTone"" MaskingSignalType=""NarrowbandNoise"" AllowMaskedUnmaskedCohabit=""false""
            BoneVibratorCalibration=""Forehead"" PureToneAverage=""25"" SII=""0.62"">
          <TestDetails>
            <TestDetail CompletionStatus=""Successful"" Frequency=""500"" TestEarThreshold=""20"" Transducer=""TDH39"" />
            <TestDetail CompletionStatus=""NoResponse"" Frequency=""1000"" TestEarThreshold=""30"" MaskingEarThreshold=""50"" Transducer=""TDH39"" />
          </TestDetails>
        </SuiteSoundAudiometry>
        <SuiteSoundAudiometry Ear=""Left"" Assist=""HearingAid"" Purpose=""MostComfortableLevel"" TransmissionMedium=""SoundField"" SignalType=""Tone"">
          <TestDetails>
            <TestDetail CompletionStatus=""NotTested"" Frequency=""2000"" TestEarThreshold=""60"" Transducer=""Speaker"" />
          </TestDetails>
        </SuiteSoundAudiometry>
        <SuiteSoundAudiometry Ear=""Left"" Purpose=""TEN"" TransmissionMedium=""Air"">
          <TestDetails><TestDetail Frequency=""1000"" TestEarThreshold=""40"" /></TestDetails>
        </SuiteSoundAudiometry>
        <Stenger Stenger=""Positive"" />
        <Speech Stenger=""Negative"">
          <SpeechMeasures>
            <SpeechMeasure Ear=""Right"" ConductionType=""Air"" SpeechMeasurement=""WRSS"" SpeechMaterialType=""Words"" SyllabicMaterialType=""Single""
                Signal=""Recorded"" MaskingSignal=""SpeechNoise"" Transducer=""TDH39"" MaximumIntensityLevel=""80"" MinimumIntensityLevel=""60"" RolloverIndex=""0"">
              <SpeechPoints>
                <SpeechPoint IntensityLevel=""70"" IntensityMaskingLevel=""50"" Score=""80"" Status=""Successful"" WordlistName=""NU-6 1A"" />
              </SpeechPoints>
            </SpeechMeasure>
          </SpeechMeasures>
        </Speech>
        <QuickSIN>
          <Measured>
            <QuickSinMeasured EarSide=""Left"" GroupID=""1"" TotalSNR=""3.5"" Snr50=""5.5"" IntensityHl=""70"" SentenceType=""Hfe"" WordList=""List 1"" TransducerType=""TDH39"" />
          </Measured>
          <Group1><CalculatedValues><LeftEar BasicSNRLossAvg=""2.5"" HfeSNRLossAvg=""3"" /></CalculatedValues></Group1>
        </QuickSIN>
        <BkbTest AgeGroup=""Child710"">
          <Measured><BkbMeasured EarSide=""Both"" GroupID=""2"" TotalSNR=""4"" Snr50=""6"" IntensityHl=""65"" WordList=""BKB 3"" /></Measured>
          <Group2><CalculatedValues RightSnrLossAverage=""1.5"" BothSnrLossAverage=""2"" /></Group2>
        </BkbTest>
      </Tests>
      <SessionInfos>
        <AudiometrySessionInfo>
          <PtaFrequenciesAc><Frequency Value=""500"" /><Frequency Value=""1000"" /><Frequency Value=""2000"" /></PtaFrequenciesAc>
          <PtaFrequenciesBc><Frequency Value=""1000"" /></PtaFrequenciesBc>
          <FreeFieldMultiSyllabicNormCurve><SpeechCurvePoint Score=""50"" IntensityLevel=""20"" /></FreeFieldMultiSyllabicNormCurve>
        </AudiometrySessionInfo>
        <ClinicalSessionInfo Comments=""Cooperative patient."" />
      </SessionInfos>
    </SuiteSession>
  </Sessions>
</Patient>";

        [Fact]
        public void SuitePatientBecomesAClientWithTheSessionAndItsTests()
        {
            var converter = new SuiteXmlConverter();

            // The converter keeps the client it builds; DorrivoClient returns that same instance.
            var client = converter.BuildDorrivoClientObjects(XElement.Parse(PatientXml));

            Assert.Same(client, converter.DorrivoClient);
            // The client Id comes from the Identifier attribute, not from the EntityId GUID.
            Assert.Equal("P-1815", client.Id);
            Assert.Equal(GenderType.Female, client.Gender);
            // The birthdate keeps only its date part, as a year-month-day string.
            Assert.Equal("1984-03-07", client.DateOfBirth);
            var session = Assert.Single(client.Sessions.AudSession);
            // The session GUID is the SuiteSession EntityId copied as a string.
            Assert.Equal("7c9e6679-7425-40de-944b-e07fc1f90ae7", session.SessionGuid);
            Assert.Equal("SN-42", session.DeviceInfo.Serial);
            Assert.Equal(new DateTime(2020, 3, 14), session.DeviceInfo.LastCalDate);
            Assert.Equal("J. Doe", session.AudSettings.Tester);
            Assert.Equal(AudSessionAudSettingsSymbolSet.UK, session.AudSettings.SymbolSet);
            // BoneVibratorCalibration Forehead maps to BoneConductorForehead.
            Assert.Equal(SignalOutputTypeDevice.BoneConductorForehead, session.AudSettings.BCSignalOutput);
            // The AC averaging frequencies are the Value attributes under PtaFrequenciesAc, in
            // document order.
            Assert.Equal(new[] { 500, 1000, 2000 }, session.AudSettings.PTAFrequenciesAC);
            Assert.Equal(20, session.AudSettings.SpeechNormCurves.FFMultiCurve.Single().Intensity);
            // The ClinicalSessionInfo Comments attribute becomes the session comment.
            Assert.Equal("Cooperative patient.", session.AudData.Comment);
            Assert.True(session.HasData);

            // Pure tone: one test per test type; the TEN test has no Shelby type and is left out.
            var pureTone = session.AudData.PureToneData;
            // HearingLevel becomes HL and MostComfortableLevel becomes MCL, so three
            // SuiteSoundAudiometry elements give two tests.
            Assert.Equal(new[] { AudTestType.HL, AudTestType.MCL }, pureTone.PureToneTest.Select(t => t.TestType).ToArray());
            var hl = pureTone.PureToneTest[0];
            // The 500 Hz detail is unmasked. The 1000 Hz detail carries MaskingEarThreshold 50, so
            // it gets a second, masked condition.
            Assert.Equal(2, hl.AudMeasurementConditions.Count);
            var unmasked = hl.AudMeasurementConditions[0];
            Assert.Equal(EarSide.Right, unmasked.EarSide);
            Assert.Equal(SignalOutputTypeDevice.AirConductor, unmasked.StimulusSignalOutput);
            // TransmissionMedium Air becomes AirConductor and WarbleTone becomes FM presentation.
            Assert.Equal(SignalPresentationType.FM, unmasked.StimulusSignalPresentationType);
            // The unmasked condition has no masking signal type even though the element names
            // NarrowbandNoise; that type is only on the masked condition.
            Assert.False(unmasked.MaskingSignalTypeSpecified);
            var maskedPoint = hl.AudTonePoint.Single(p => p.StimulusFrequency == 1000);
            // A point is tied to its measurement condition by the condition's GUID.
            Assert.Equal(hl.AudMeasurementConditions[1].GUID, maskedPoint.AudMeasConditionGUID);
            Assert.Equal(SignalTypeDevice.NarrowBandNoise, hl.AudMeasurementConditions[1].MaskingSignalType);
            Assert.Equal(PointStatus.NoResponse, maskedPoint.TonePointStatus);
            // MaskingEarThreshold 50 becomes the masking level. The masking ear is the ear
            // opposite the tested Right ear.
            Assert.Equal(50, maskedPoint.MaskingLevel);
            Assert.Equal(EarSide.Left, maskedPoint.MaskingEarSide);
            // Transducers are gathered into DeviceInfo, and points refer to them by GUID.
            Assert.Equal("TDH39", session.DeviceInfo.Transducers.Transducer.Single(t => t.GUID == maskedPoint.TransducerGuid).Name);
            var mcl = pureTone.PureToneTest[1];
            // SoundField maps to FreeField and HearingAid to Aided.
            Assert.Equal(SignalOutputTypeDevice.FreeField, mcl.AudMeasurementConditions[0].StimulusSignalOutput);
            Assert.Equal(HearingConditionDevice.Aided, mcl.AudMeasurementConditions[0].HearingCondition);
            // NotTested becomes DidNotTest, and the Speaker transducer gets the Speaker type.
            Assert.Equal(PointStatus.DidNotTest, mcl.AudTonePoint[0].TonePointStatus);
            Assert.Equal(TransducerType.Speaker, session.DeviceInfo.Transducers.Transducer.Single(t => t.GUID == mcl.AudTonePoint[0].TransducerGuid).Type);
            // PureToneAverage 25 is stored as a PTA for the test's ear, Right.
            Assert.Equal(25, pureTone.PTAs.Single(p => p.EarSide == EarSide.Right).PtaValue);
            Assert.Equal(0.62, pureTone.SIIs.Single().SiiValue);
            // The Stenger element's Positive goes to the pure-tone data as Plus. The Speech
            // element's Negative goes to the speech data as Minus.
            Assert.Equal(StengerType.Plus, pureTone.Stenger);

            var speech = session.AudData.SpeechData;
            Assert.Equal(StengerType.Minus, speech.Stenger);
            var wrs = Assert.Single(speech.SpeechTest);
            // WRSS maps to WRS. Words with Single syllabic material map to MonoSyllabicWords.
            Assert.Equal(SpeechTestType.WRS, wrs.TestType);
            Assert.Equal(SpeechType.MonoSyllabicWords, wrs.SpeechMeasurementConditions[0].SpeechType);
            Assert.Equal(SignalTypeDevice.SpeechNoise, wrs.SpeechMeasurementConditions[0].MaskingSignalType);
            // The point's Score and MaximumIntensityLevel are both 80, so this value alone does
            // not show which one PbMax is taken from.
            Assert.Equal(80, wrs.SpeechResultCurve[0].PbMax);
            Assert.Equal(80, wrs.SpeechResultPoint[0].ScorePercent);
            // The word list name is carried on the point's first track.
            Assert.Equal("NU-6 1A", wrs.SpeechResultPoint[0].Track[0].WordlistName);

            var quickSin = Assert.Single(session.AudData.QuickSinData.QuickSinTest);
            Assert.Equal(QuicksinSentenceType.Hfe, quickSin.SentenceType);
            // SNRLoss takes TotalSNR, 3.5, not Snr50, 5.5.
            Assert.Equal(3.5, quickSin.SNRLoss);
            // HfeSNRLossAvg under Group1's LeftEar becomes the Left entry of Group1.Hfe.
            Assert.Equal(3, session.AudData.QuickSinData.CalculatedData.Group1.Hfe.Single(p => p.EarSide == EarSide.Left).SNRLossAvg);
            Assert.Equal(BkbSinDataAgeGroup.Child710, session.AudData.BkbSinData.AgeGroup);
            Assert.Equal(EarSide.Both, session.AudData.BkbSinData.BkbSinTest.Single().EarSide);
            // Group2's two averages become one entry per ear side given, Right then Both.
            Assert.Equal(new[] { EarSide.Right, EarSide.Both }, session.AudData.BkbSinData.CalculatedData.Group2.Select(p => p.EarSide).ToArray());

            // The client the converter built serializes as the session XML.
            var xml = XElement.Parse(converter.GetDorrivoXml());
            Assert.Equal("Client", xml.Name.LocalName);
            // Two PureToneTest elements, matching the HL and MCL tests.
            Assert.Equal(2, xml.Descendants("PureToneTest").Count());
        }

        [Fact]
        public void SessionWithoutTestsGivesASessionWithoutData()
        {
            // EntityId alone gives the session its GUID. An empty Tests element leaves the session
            // without data.
            var session = new SuiteXmlConverter().ConvertSuiteSession(XElement.Parse(@"<SuiteSession EntityId=""e1"" CreationDate=""2021-03-04T10:20:30""><Tests /></SuiteSession>"));

            Assert.Equal("e1", session.SessionGuid);
            Assert.False(session.HasData);
            // A null element gives null instead of throwing.
            Assert.Null(new SuiteXmlConverter().ConvertSuiteSession(null));
        }
    }
}
