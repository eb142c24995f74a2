using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.Instruments.Audiometers.Beldevia;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output;
using ValbeLia.Instruments.Legacy.Communication;
using ValbeLia.Instruments.Legacy.Messages.Output;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using TestSupport;
using Xunit;

namespace Beldevia.Tests
{
    public class TestBatteryRecordTests
    {
        static TestBatteryRecordTests() => MonoWpfTypes.Register();

        /// <summary>
        /// One ear of an IXTADOR 61 test-battery record: 21 frequency rows (the 12 low frequencies,
        /// then the 9 high ones) of five 4-digit measurements (air test ear, air masking ear, bone
        /// test ear, bone masking ear, sound field), the 2-character bone vibrator, the speech
        /// result (test ear 4, masking ear 4, masking noise 2, words presented 2, words correct 2),
        /// 21 SISI rows (threshold 4, pulse height 2, presented 2, responses 2) and 21 alternate rows
        /// (test ear 4, masking ear 4). A measurement is a signed count of half decibels in
        /// hexadecimal, 300 more when there was no response; "8000" is not tested and "7FFF" is no
        /// masking beside a tested ear.
        /// </summary>
        private static string EarText(Dictionary<(int row, int column), string> pureTone, string speech)
        {
            var text = new StringBuilder();
            for (var row = 0; row < 21; row++)
            {
                for (var column = 0; column < 5; column++)
                {
                    var isMaskingBesideTestedEar = (column == 1 || column == 3) && pureTone.ContainsKey((row, column - 1));
                    text.Append(pureTone.TryGetValue((row, column), out var value) ? value : isMaskingBesideTestedEar ? "7FFF" : "8000");
                }
            }
            text.Append(" 0").Append(speech);
            text.Insert(text.Length, "8000 0 0 0", 21);
            text.Insert(text.Length, "80008000", 21);
            return text.ToString();
        }

        private static string Record(string leftEar, string rightEar)
        {
            var text = ":6" + leftEar + rightEar;
            return text + ChecksumAlgorithms.CalculateArithmeticSumChecksum(Encoding.ASCII.GetBytes(text)).ToString("X2") + "\r\n";
        }

        private static SoundAudiometryDetail Single(IEnumerable<Test> tests, Ear ear, ConductionType conductionType) =>
            tests.OfType<SoundAudiometry>().Single(test => Equals(test.Ear, ear) && Equals(test.TransmissionMedium, conductionType)).TestDetails.Single();

        [Fact]
        public void ATestBatteryRecordDecodesIntoItsPureToneTestsAndItsValuesEncodeBackToTheSameText()
        {
            // Left: bone conduction at 500 Hz (row 2), no response at 30 dB, masked at 50 dB.
            // Right: air conduction at 1000 Hz (row 4) at 20 dB; speech threshold 25 dB in white
            // noise, 0x19 words presented and 0x14 correct.
            var record = Record(
                EarText(new Dictionary<(int, int), string> { [(2, 2)] = " 168", [(2, 3)] = "  64" }, "80008000 0 0 0"),
                EarText(new Dictionary<(int, int), string> { [(4, 0)] = "  28" }, "  328000 11914"));
            ITestBattery received = null;

            var consumed = new TestBatteryDataRecord("IXTADOR 61", battery => received = battery, null).ProcessData(record);

            Assert.Equal(TestBatteryDataRecord.RecordLength, consumed);
            Assert.Equal(2, received.Count());
            var rightAir = Single(received, Ear.Right, ConductionType.Air);
            Assert.Equal(FrequencyUtil.F1000, rightAir.Frequency);
            Assert.Equal(new Decibel(20), rightAir.TestEarThreshold);
            Assert.Null(rightAir.MaskingEarThreshold);
            Assert.Equal(CompletionStatus.Successful, rightAir.CompletionStatus);
            var leftBone = Single(received, Ear.Left, ConductionType.Bone);
            Assert.Equal(FrequencyUtil.F500, leftBone.Frequency);
            Assert.Equal(new Decibel(30), leftBone.TestEarThreshold);
            Assert.Equal(new Decibel(50), leftBone.MaskingEarThreshold);
            Assert.Equal(CompletionStatus.NoResponse, leftBone.CompletionStatus);

            var message = new TestBatteryDataMessage();
            var leftBoneData = message.LeftEarTestBattery.PureToneTestPart.LowFrequencyMeasurement(FrequencyUtil.F500);
            leftBoneData.BoneConductionTestEar = new Measurement(new Decibel(30), true);
            leftBoneData.BoneConductionMaskingEar = new Measurement(new Decibel(50), false);
            message.RightEarTestBattery.PureToneTestPart.LowFrequencyMeasurement(FrequencyUtil.F1000).AirConductionTestEar = new Measurement(new Decibel(20), false);
            var speech = message.RightEarTestBattery.SpeechTestPart;
            speech.TestEarThreshold = new Measurement(new Decibel(25), false);
            speech.MaskingType = Stimulus.WhiteNoise;
            speech.NumberPresented = 25;
            speech.NumberCorrect = 20;
            var writer = new StringWriter();
            message.Encode(writer);

            Assert.Equal(record.Substring(1, record.Length - 5), writer.ToString());
        }

        [Fact]
        public void ARecordOfAnotherTypeOrLengthIsLeftToTheOtherRecordTypes()
        {
            var record = Record(EarText(new Dictionary<(int, int), string>(), "80008000 0 0 0"), EarText(new Dictionary<(int, int), string>(), "80008000 0 0 0"));
            var handled = false;
            var testBatteryDataRecord = new TestBatteryDataRecord("IXTADOR 61", battery => handled = true, null);

            Assert.Equal(0, testBatteryDataRecord.ProcessData(":5" + record.Substring(2)));
            Assert.Equal(0, testBatteryDataRecord.ProcessData(record.Substring(1)));
            Assert.False(handled);
        }
    }
}
