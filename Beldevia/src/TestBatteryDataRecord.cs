using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.Instruments.Audiometers.Model;

namespace ValbeLia.Instruments.Audiometers.Beldevia
{
    /// <summary>
    /// Parses one fixed-length result record into low and high frequency air, bone and sound-field
    /// tests for both ears, then passes them on as a single test battery.
    /// </summary>
    public class TestBatteryDataRecord : IRemoteRecord
    {
        #region Public

        public const int RecordLength = 1634;

        public TestBatteryDataRecord(string deviceDescription, AudiometerTestBatteryChangeHandler testBatteryChangeHandler, Func<BoneVibrator> specificBoneConductor)
        {
            this.deviceDescription = deviceDescription;
            this.audiometerTestBatteryChangeHandler = testBatteryChangeHandler;
            this.specificBoneConductor = specificBoneConductor;
        }

        /// <summary>
        /// Returns the number of characters consumed: 0 when the record is not this type or has the
        /// wrong length, so the caller can try another record type, otherwise RecordLength.
        /// </summary>
        public int ProcessData(string record)
        {
            // Verify this is the right record type for this instance
            if (RecordLength != record.Length || '6' != record.ElementAt(RecordTypeOffset))
            {
                return 0;
            }

            var audiometries = new List<Audiometry>();
            
            var right = Ear.Right;
            var left = Ear.Left;
            
            // Each ear yields up to six tests. A test with no tested frequency comes back null and
            // is dropped before the battery is built.
            foreach (var ear in new[] { right, left })
            {
                audiometries.Add(ExtractPureToneLowFrequencyTest(record, ear, ConductionType.Air));
                audiometries.Add(ExtractPureToneHighFrequencyTest(record, ear, ConductionType.Air));
                audiometries.Add(ExtractPureToneLowFrequencyTest(record, ear, ConductionType.Bone));
                audiometries.Add(ExtractPureToneHighFrequencyTest(record, ear, ConductionType.Bone));
                audiometries.Add(ExtractPureToneLowFrequencyTest(record, ear, ConductionType.SoundField));
                audiometries.Add(ExtractPureToneHighFrequencyTest(record, ear, ConductionType.SoundField));
            }

            var tests = audiometries.Where(test => null != test).ToList();
            foreach (var test in tests)
            {
                test.OriginatingAudiometer = AudiometerType.Beldevia;
            }

            // With no handler attached the record is still consumed and its tests are discarded.
            audiometerTestBatteryChangeHandler?.Invoke(new TestBattery<Audiometry>(tests, null, null));

            return RecordLength;
        }

        #endregion Public

        #region Private

        // Offsets into a full version of the Record object.
        private const int LeftPureToneLowFrequenciesOffset = 2;
        private const int RightPureToneLowFrequenciesOffset = 816;
        /// <summary>
        /// Each frequency row holds one 4-character field per PureToneField value, so 5 fields give
        /// 20 characters per frequency.
        /// </summary>
        static private readonly int PureToneFieldsSize = System.Enum.GetValues(typeof(PureToneField)).Length * FieldSize;

        static private readonly Hertz[] LowFrequencies = {
			FrequencyUtil.F125, FrequencyUtil.F250, FrequencyUtil.F500, FrequencyUtil.F750,
			FrequencyUtil.F1000, FrequencyUtil.F1500, FrequencyUtil.F2000, FrequencyUtil.F3000,
			FrequencyUtil.F4000, FrequencyUtil.F6000, FrequencyUtil.F8000, FrequencyUtil.F12000
		};

        static private readonly Hertz[] HighFrequencies = {
			FrequencyUtil.F8000, FrequencyUtil.F9000, FrequencyUtil.F10000,  FrequencyUtil.F11200,
			FrequencyUtil.F12500, FrequencyUtil.F14000, FrequencyUtil.F16000, FrequencyUtil.F18000,
			FrequencyUtil.F20000
		};

        /// <summary>
        /// The low-frequency block holds 12 frequencies of 20 characters, 240 in all, so the left
        /// high block starts at 2 + 240 = 242 and the right one at 816 + 240 = 1056.
        /// </summary>
        static private readonly int LeftPureToneLowFrequenciesSize = PureToneFieldsSize * LowFrequencies.Count();
        static private readonly int LeftPureToneHighFrequenciesOffset = LeftPureToneLowFrequenciesOffset + LeftPureToneLowFrequenciesSize;
        /// <summary>
        /// The high-frequency blocks use the low-frequency count as well, so they begin right after
        /// 12 rows.
        /// </summary>
        static private readonly int RightPureToneLowFrequenciesSize = PureToneFieldsSize * LowFrequencies.Count();
        static private readonly int RightPureToneHighFrequenciesOffset = RightPureToneLowFrequenciesOffset + RightPureToneLowFrequenciesSize;

        /// <summary>
        /// The order of these values sets the column order inside a frequency row. Reordering them
        /// moves every field read.
        /// </summary>
        enum PureToneField
        {
            AirConductionThresholdTestEar,
            AirConductionThresholdMaskingEar,
            BoneConductionThresholdTestEar,
            BoneConductionThresholdMaskingEar,
            SoundField
        }
        
        private const int FieldSize = 4;
        private const int RecordTypeOffset = 1;
        private const char RecordTypeValue = '6';

        private readonly string deviceDescription;

        private readonly Func<BoneVibrator> specificBoneConductor;

        private readonly AudiometerTestBatteryChangeHandler audiometerTestBatteryChangeHandler;
        
        /// <summary>
        /// Any ear other than Left reads the right-ear block.
        /// </summary>
        private static int GetLowFrequenciesOffset(Ear ear) =>
            ear == IxtadorCore.Domain.Model.Ear.Left ? LeftPureToneLowFrequenciesOffset : RightPureToneLowFrequenciesOffset;

        private static int GetHighFrequenciesOffset(Ear ear) =>
            ear == IxtadorCore.Domain.Model.Ear.Left ? LeftPureToneHighFrequenciesOffset : RightPureToneHighFrequenciesOffset;
        
        private SoundAudiometry ExtractPureToneLowFrequencyTest(string record, Ear ear, ConductionType conductionType)
        {
            var testType = TestType.PureToneLowFrequency;
            // Air and sound-field tests keep the default bone vibrator. Only bone tests read one
            // from the record or the override.
            var boneVibrator = Enumeration<ValbeLia.GaldaLin.Domain.Model.BoneVibrator>.DefaultValue;

            List<SoundAudiometryDetail> details = null;
            if (conductionType == ConductionType.Air)
            {
                details = ExtractPureToneTestDetails(record, GetLowFrequenciesOffset(ear), LowFrequencies,
                    PureToneField.AirConductionThresholdTestEar,
                    PureToneField.AirConductionThresholdMaskingEar,
                    ear, conductionType, testType);
            }
            else if (conductionType == ConductionType.Bone)
            {
                details = ExtractPureToneTestDetails(record, GetLowFrequenciesOffset(ear), LowFrequencies,
                    PureToneField.BoneConductionThresholdTestEar,
                    PureToneField.BoneConductionThresholdMaskingEar,
                    ear, conductionType, testType);
                boneVibrator = ExtractBoneVibratorCalibration(record);
            }
            else if (conductionType == ConductionType.SoundField)
            {
                details = ExtractPureToneTestDetails(record, GetLowFrequenciesOffset(ear), LowFrequencies,
                    PureToneField.SoundField,
                    ear, conductionType, testType);
            }

            // A test where every frequency was "not tested" is returned as null, not as an empty
            // test.
            if (details == null || details.Count == 0)
            {
                return null;
            }

            var result = SoundAudiometryUtil.CreateSoundAudiometry(GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevel, conductionType, GaldaLin.Domain.Model.Assist.Unaided, ear, testType, boneVibrator, null,
                new ShortText(deviceDescription), Stimulus.Tone, true);
            result.Add(details);
            // SII is cleared only on low-frequency tests.
            result.SII = null;

            return result;
        }

        private SoundAudiometry ExtractPureToneHighFrequencyTest(string record, Ear ear, ConductionType conductionType)
        {
            var testType = TestType.PureToneHighFrequency;
            var boneVibrator = Enumeration<ValbeLia.GaldaLin.Domain.Model.BoneVibrator>.DefaultValue;

            List<SoundAudiometryDetail> details = null;
            if (conductionType == ConductionType.Air)
            {
                details = ExtractPureToneTestDetails(record, GetHighFrequenciesOffset(ear), HighFrequencies,
                    PureToneField.AirConductionThresholdTestEar,
                    PureToneField.AirConductionThresholdMaskingEar,
                    ear, conductionType, testType);
            }
            else if (conductionType == ConductionType.Bone)
            {
                details = ExtractPureToneTestDetails(record, GetHighFrequenciesOffset(ear), HighFrequencies,
                    PureToneField.BoneConductionThresholdTestEar,
                    PureToneField.BoneConductionThresholdMaskingEar,
                    ear, conductionType, testType);
                boneVibrator = ExtractBoneVibratorCalibration(record);
            }
            else if (conductionType == ConductionType.SoundField)
            {
                details = ExtractPureToneTestDetails(record, GetHighFrequenciesOffset(ear), HighFrequencies,
                    PureToneField.SoundField,
                    ear, conductionType, testType);
            }

            if (details == null || details.Count == 0)
            {
                return null;
            }

            var result = SoundAudiometryUtil.CreateSoundAudiometry(GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevel, conductionType, GaldaLin.Domain.Model.Assist.Unaided, ear, testType, boneVibrator, null,
                new ShortText(deviceDescription), Stimulus.Tone, true);
            result.Add(details);

            return result;
        }

        /// <summary>
        /// Extract boneVibrator from the X_X column ( (ie bytes 422-423)) in test box output
        /// </summary>
        private BoneVibrator ExtractBoneVibratorCalibration(string record)
        {
            // A supplied bone conductor takes precedence over the record. If the delegate returns
            // null, the value is read from the record.
            if (null != specificBoneConductor)
            {
                var bp = specificBoneConductor();
                if (null != bp)
                {
                    return bp;
                }
            }

            const int boneTypeOffset = 422;
            const int boneTypeLength = 2;
            var boneTypeEncoded = record.Substring(boneTypeOffset, boneTypeLength);
            // Only the exact text " 0" maps to Forehead. Any other two characters, including
            // blanks, map to Mastoid.
            return !boneTypeEncoded.Equals(" 0") ? BoneVibrator.Mastoid : BoneVibrator.Forehead;
        }

        /// <summary>
        /// Extracts test details from the test compiler result.
        /// </summary>
        /// <param name="record">The test compiler result.</param>
        /// <param name="recordOffset">Pure tone records offset into the resulting record.</param>
        /// <param name="frequencies">Frequencies to expect in the test record.</param>
        /// <param name="testEarPureToneField">Pure tone field for the test ear.</param>
        /// <param name="maskingEarPureToneField">Pure tone field for the masking ear.</param>
        /// <param name="ear">Ear.</param>
        /// <param name="conductionType">Conduction type.</param>
        /// <param name="testType">Test type.</param>
        /// <returns>Test details extracted from the test compiler result.</returns>
        private static List<SoundAudiometryDetail> ExtractPureToneTestDetails(string record, int recordOffset, Hertz[] frequencies,
            PureToneField testEarPureToneField, PureToneField maskingEarPureToneField, Ear ear,
            ConductionType conductionType, TestType testType)
        {
            var details = new List<SoundAudiometryDetail>();
            // Frequencies are read in array order, and the index selects the row. The arrays must
            // list frequencies in the same order the device lays out its rows.
            for (var i = 0; i < frequencies.Length; i++)
            {
                var testEarEncodedValue = record.Substring(CalculateOffset(i, recordOffset, testEarPureToneField), FieldSize);
                // The masking column is read even when the test ear was not tested, so both fields
                // must lie within the record.
                var maskingEarEncodedValue = record.Substring(CalculateOffset(i, recordOffset, maskingEarPureToneField), FieldSize);
                var detail = ToTestDetail(testEarEncodedValue, maskingEarEncodedValue, ear, frequencies[i], conductionType, testType);

                // Add non-null detail to the test details.
                if (null != detail)
                    details.Add(detail);
            }

            return details;
        }

        /// <summary>
        /// Extracts test details from the test compiler result.
        /// </summary>
        /// <param name="record">The test compiler result.</param>
        /// <param name="recordOffset">Pure tone records offset into the resulting record.</param>
        /// <param name="frequencies">Frequencies to expect in the test record.</param>
        /// <param name="testEarPureToneField">Pure tone field for the test ear.</param>
        /// <param name="ear">Ear.</param>
        /// <param name="conductionType">Conduction type.</param>
        /// <param name="testType">Test type.</param>
        /// <returns>Test details extracted from the test compiler result.</returns>
        private static List<SoundAudiometryDetail> ExtractPureToneTestDetails(string record, int recordOffset,
            Hertz[] frequencies, PureToneField testEarPureToneField, Ear ear, ConductionType conductionType, TestType testType)
        {
            // Sound field has no masking column, so only the test-ear field is read.
            var details = new List<SoundAudiometryDetail>();
            for (var i = 0; i < frequencies.Length; i++)
            {
                var testEarEncodedValue = record.Substring(CalculateOffset(i, recordOffset, testEarPureToneField), FieldSize);
                var detail = ToTestDetail(testEarEncodedValue, ear, frequencies[i], conductionType, testType);

                // Add non-null detail to the test details.
                if (null != detail)
                    details.Add(detail);
            }

            return details;
        }

        /// <summary>
        /// Calculates the starting offset of the given field relative to the given record.
        /// </summary>
        /// <param name="frequencyIndex">Index of the frequency.</param>
        /// <param name="recordOffset">Row in the table for this value.</param>
        /// <param name="pureToneField">Column in the table for this value.</param>
        /// <returns>The starting offset of the given record and Pure Tone field.</returns>
        private static int CalculateOffset(int frequencyIndex, int recordOffset, PureToneField pureToneField)
        {
            // Example: index 2 in the right low block, bone test-ear field gives 816 + 2*20 + 2*4
            // = 864.
            return recordOffset + frequencyIndex * PureToneFieldsSize + ((int)pureToneField) * FieldSize;
        }

        /// <summary>
        /// Determines if a test result is the not tested value.
        /// </summary>
        /// <param name="value">The value to test.</param>
        /// <returns>true if the value represents not tested, false otherwise.</returns>
        private static bool IsNotTestedValue(int value)
        {
            // These two sentinels are the extremes of a signed 16-bit value.
            return (-32768 == value) || (32767 == value);
        }

        /// <summary>
        /// Determines if a test result is the no response value.
        /// </summary>
        /// <param name="value">The value to test.</param>
        /// <returns>true if the value represents no response, false otherwise.</returns>
        private static bool IsNoResponseValue(int value)
        {
            // Values from 260 to 540 carry a no-response level offset by 300. For example, 400
            // decodes to 100, which is 50 dB after halving.
            return (value >= 260) && (value <= 540);
        }

        /// <summary>
        /// Decodes the no response value.
        /// </summary>
        /// <param name="value">The value to decode.</param>
        /// <returns>The decoded value.</returns>
        private static int DecodeNoResponseValue(int value)
        {
            return value - 300;
        }

        ///<summary>
        ///Maps value back to audiogram result internal format: 01 => 1, FFFC => -4, etc.
        ///the encoded value is a hex string & values may be more than 2 bytes, so we need to use our own converter.
        ///</summary>
        /// <param name="value">The value to decode.</param>
        /// <returns>The decoded value.</returns>
        private static int DecodeValue(string value)
        {
            // The text is parsed as a 16-bit two's complement hex value, so "FFFC" gives -4. Text
            // that is not hex, or that exceeds four digits, throws a FormatException or
            // OverflowException that propagates to ProcessData's caller.
            return (int)short.Parse(value, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Converts test record to test value (test level and masking level.
        /// </summary>
        /// <param name="testEarEncodedValue">The test level encoded information.</param>
        /// <param name="maskingEarEncodedValue">The masking level encoded information.</param>
        /// <param name="ear">Ear.</param>
        /// <param name="frequency">Frequency.</param>
        /// <param name="conductionType">Conduction type.</param>
        /// <param name="testType">Test type.</param>
        /// <returns>The converted test result.</returns>
        private static SoundAudiometryDetail ToTestDetail(string testEarEncodedValue, string maskingEarEncodedValue, Ear ear, Hertz frequency,
			ConductionType conductionType, TestType testType)
        {
            var testEarEncodedValueAsInt = DecodeValue(testEarEncodedValue);
            if (IsNotTestedValue(testEarEncodedValueAsInt))
            {
                return null;
            }

            var completionStatus = CompletionStatus.Successful;
            Decibel testEarValue = null;
            if (IsNoResponseValue(testEarEncodedValueAsInt))
            {
                completionStatus = CompletionStatus.NoResponse;
                testEarEncodedValueAsInt = DecodeNoResponseValue(testEarEncodedValueAsInt);
            }
            // Decoded values are in half-decibel steps: 21 becomes 10.5 dB.
            testEarValue = new Decibel(testEarEncodedValueAsInt / 2.0);

            Decibel maskingEarValue = null;
            var maskingEarValueAsInt = DecodeValue(maskingEarEncodedValue);
            if (!IsNotTestedValue(maskingEarValueAsInt))
            {
                if (IsNoResponseValue(maskingEarValueAsInt))
                {
                    // A no-response masking level marks the whole detail as NoResponse, even when
                    // the test ear responded.
                    completionStatus = CompletionStatus.NoResponse;
                    maskingEarValueAsInt = DecodeNoResponseValue(maskingEarValueAsInt);
                }
                // A masking value that was not tested stays null rather than 0 dB.
                maskingEarValue = new Decibel(maskingEarValueAsInt / 2.0);
            }

            return new SoundAudiometryDetail(completionStatus, ear, frequency, testEarValue, maskingEarValue, conductionType, testType);
        }

        /// <summary>
        /// Converts test record to test value (test level only)
        /// </summary>
        /// <param name="testEarEncodedValue">The test level encoded information.</param>
        /// <param name="ear">Ear.</param>
        /// <param name="frequency">Frequency.</param>
        /// <param name="conductionType">Conduction type.</param>
        /// <param name="testType">Test type.</param>
        /// <returns>The converted test result.</returns>
        private static SoundAudiometryDetail ToTestDetail(string testEarEncodedValue, Ear ear, Hertz frequency, ConductionType conductionType, TestType testType)
        {
            var testEarEncodedValueAsInt = DecodeValue(testEarEncodedValue);
            if (IsNotTestedValue(testEarEncodedValueAsInt))
            {
                return null;
            }

            var completionStatus = CompletionStatus.Successful;
            Decibel testEarValue = null;
            if (IsNoResponseValue(testEarEncodedValueAsInt))
            {
                completionStatus = CompletionStatus.NoResponse;
                testEarEncodedValueAsInt = DecodeNoResponseValue(testEarEncodedValueAsInt);
            }
            testEarValue = new Decibel(testEarEncodedValueAsInt / 2.0);

            return new SoundAudiometryDetail(completionStatus, ear, frequency, testEarValue, null, conductionType, testType);
        }

		#endregion Private object
    }
}
