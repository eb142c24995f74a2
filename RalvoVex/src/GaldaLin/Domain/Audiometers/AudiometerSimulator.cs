/*
 * Simulates an audiometer by generating randomised pure-tone audiograms instead of reading a real
 * instrument. RequestTests starts a 300 ms timer that raises IO activity events for eight ticks
 * and then builds a test battery, which the TestBattery property exposes. The battery comes from
 * the low- and high-frequency generators, which cycle through different outcomes using static call
 * counters shared by all instances, so successive batteries differ in shape. Both generators
 * delegate to the unmasked and masked audiogram builders, which add a random 0 to 14 dB to each
 * given level.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.GaldaLin.Domain.Audiometers
{
    public class AudiometerSimulator : Audiometer, IControllable
    {
        /// <summary>
        /// Shared by every instance and by both audiogram builders, so one noise sequence runs
        /// across all generated tests.
        /// </summary>
        private static readonly Random random;
        /// <summary>
        /// Counts calls to CreateLowFrequencyPureToneTests across all instances; the value after
        /// increment picks the canned outcome. The masked branch of the high-frequency generator
        /// also reads it.
        /// </summary>
        private static int lowFrequencyCount;
        /// <summary>
        /// Counts calls to CreateHighFrequencyPureToneTests across all instances; the value after
        /// increment selects the branch.
        /// </summary>
        private static int highFrequencyCount;
        private static readonly ShortText InstrumentSerialNumber;
        private static readonly ShortText InstrumentDescription;

        private readonly Property<bool> isEnabledProperty;
        private readonly Property<ITestBattery> testBatteryProperty;

        /// <summary>
        /// Non-null while a test request is in progress; RequestTests uses this to ignore
        /// overlapping requests.
        /// </summary>
        private Timer ioActivityTimer;
        /// <summary>
        /// Ticks already handled for the current request; reset to zero when a request starts.
        /// </summary>
        private int ioActivityTimerTickCount;

        /// <summary>
        /// Disposed and cleared by its own tick, which then marks the instrument enabled.
        /// </summary>
        private Timer startupDelayTimer;

        static AudiometerSimulator()
        {
            InstrumentSerialNumber = ShortText.CreateShortText("SIM007");
            InstrumentDescription = ShortText.CreateShortText("Simulator");
            random = new Random();
            lowFrequencyCount = 0;
            highFrequencyCount = 0;
        }

        public override Version FirmwareVersion => new Version(1, 1, 0, 0);

        public override AudiometerType AudiometerType => AudiometerType.Beldevia;

        public override ShortText SerialNumber => InstrumentSerialNumber;

        public override ShortText Description => InstrumentDescription;
        
        /// <summary>
        /// Returns the Clone() of the stored battery, or null while no battery has been produced.
        /// </summary>
        public override ITestBattery TestBattery => this.testBatteryProperty.Value?.Clone();

        public override bool IsEnabled => this.isEnabledProperty.Value;

        public ReadDataType ReadType { get; set; }

        public static List<SoundAudiometry> CreateLowFrequencyPureToneTests()
        {

            // Incremented before branching, so the first call sees 1.
            lowFrequencyCount++;

            var airLevels = (new[] { 20.0, 20.0, 20.0, 15.0, 0.0, 0.0, 10.0, 20.0, 20.0, 20.0, 45.0, 60.0 });
            var boneLevels = (new[] { 30.0, 30.0, 30.0, 25.0, 10.0, 10.0, 20.0, 30.0, 30.0, 30.0, 55.0, 70.0 });
            var fieldLevels = (new[] { 45.0, 50.0, 55.0, 40.0, 40.0, 40.0, 35.0, 80.0, 70.0 });
            var unmaskedFrequencies = new HashSet<Hertz>(new[] { FrequencyUtil.F125, FrequencyUtil.F250, FrequencyUtil.F500, FrequencyUtil.F750, FrequencyUtil.F1000, FrequencyUtil.F1500, FrequencyUtil.F2000, FrequencyUtil.F3000, FrequencyUtil.F4000 });

            List<SoundAudiometry> result = null;

            // Call 1 gives one right-ear air audiogram, call 2 gives no tests, even calls from 4
            // give unmasked air, bone and sound-field audiograms for both ears (six), and odd
            // calls from 3 give masked air and bone audiograms for both ears (four).
            if (lowFrequencyCount == 1)
            {
                var maskedFrequencies7 = new HashSet<Hertz>(new[] { FrequencyUtil.F125, FrequencyUtil.F250, FrequencyUtil.F750, FrequencyUtil.F1500, FrequencyUtil.F2000, FrequencyUtil.F4000, FrequencyUtil.F6000, FrequencyUtil.F8000, FrequencyUtil.F12000 });
                var airLevels7 = (new[] { 20.0, 20.0, 20.0, 15.0, 0.0, 0.0, 10.0, 20.0, 20.0 });
                result = new List<SoundAudiometry>();
                // Nine levels over a nine-entry set, so every frequency gets one detail, taken in
                // the set's enumeration order.
                result.Add(CreateUnmaskedAudiogram(airLevels7, maskedFrequencies7, ConductionType.Air, TestType.PureToneLowFrequency, Ear.Right));
            }
            else if (lowFrequencyCount == 2)
            {
                result = new List<SoundAudiometry>();
            }
            else if (lowFrequencyCount % 2 == 0)
            {
                result = CreateUnmaskedAudiogram(airLevels, FrequencyUtil.SortedLowFrequencies, ConductionType.Air, TestType.PureToneLowFrequency);
                result.AddRange(CreateUnmaskedAudiogram(boneLevels, FrequencyUtil.SortedLowFrequencies, ConductionType.Bone, TestType.PureToneLowFrequency));
                // fieldLevels and unmaskedFrequencies both have nine entries; the builder marks
                // the first two sound-field frequencies as no response.
                result.AddRange(CreateUnmaskedAudiogram(fieldLevels, unmaskedFrequencies, ConductionType.SoundField, TestType.PureToneLowFrequency));
            }
            else
            {
                // Always true here because this branch is reached only at count 3 or above, so
                // masking alternates and the first two points are no response.
                bool everyOtherOne = lowFrequencyCount > 1;
                result = CreateMaskedAudiogram(airLevels, FrequencyUtil.SortedLowFrequencies, ConductionType.Air, 
                                        TestType.PureToneLowFrequency, everyOtherOne);
                result.AddRange(CreateMaskedAudiogram(boneLevels, FrequencyUtil.SortedLowFrequencies, ConductionType.Bone, 
                                        TestType.PureToneLowFrequency, everyOtherOne));
            }
            return result;
        }

        public static List<SoundAudiometry> CreateHighFrequencyPureToneTests()
        {
            highFrequencyCount++;

            var airLevels = (new[] { 15.0, 0.0, 0.0, 10.0, 20.0, 20.0, 20.0, 45.0, 60.0 });

            // Call 1 gives no tests, even calls give unmasked bone plus masked air for both ears,
            // odd multiples of 3 give unmasked air over high frequencies, and the remaining odd
            // calls (5, 7, 11, ...) give masked air.
            if (highFrequencyCount == 1)
            {
                return new List<SoundAudiometry>(); //Do nothing, return the no tests done
            }

            // Checked before the multiple-of-3 test, so call 6 takes this branch rather than the
            // next.
            if (highFrequencyCount % 2 == 0)
            {
                var incompleteAirLevels = (new[] { 10.0, 25.0, 20.0, 15.0, 0.0, 0.0, 10.0, 20.0, 20.0, 20.0, 15.0, 0.0, 0.0, 10.0, 20.0, 20.0, 20.0, 45.0, 60.0 });
                List<SoundAudiometry> result = new List<SoundAudiometry>();
                var incompleteBoneLevels = (new[] { 30.0, 30.0, 30.0, 25.0, 10.0, 10.0, 20.0, 30.0, 30.0, 30.0, 55.0, 70.0 });
                // The bone part is generated with the low-frequency test type and frequency list.
                result.AddRange(CreateUnmaskedAudiogram(incompleteBoneLevels, FrequencyUtil.SortedLowFrequencies, ConductionType.Bone, TestType.PureToneLowFrequency));
                result.AddRange(CreateMaskedAudiogram(incompleteAirLevels, FrequencyUtil.SortedFullFrequencies, ConductionType.Air, 
                                        TestType.PureToneHighFrequency, true));
                return result;
            }
            else if (highFrequencyCount % 3 == 0)
            {
                return CreateUnmaskedAudiogram(airLevels, FrequencyUtil.SortedHighFrequencies, ConductionType.Air, 
                                        TestType.PureToneHighFrequency);
            }
            else
            {
                // Reads the low-frequency counter; when both generators are driven only through
                // CreateTestBattery, that counter equals this one here (for example 5), so the
                // flag is true.
                bool everyOtherOne = lowFrequencyCount > 1;
                return CreateMaskedAudiogram(airLevels, FrequencyUtil.SortedHighFrequencies, ConductionType.Air, 
                                        TestType.PureToneHighFrequency, everyOtherOne);
            }
        }

        // Return list of left and right unmasked audiograms
        public static List<SoundAudiometry> CreateUnmaskedAudiogram(double[] levels, IEnumerable<Hertz> frequencies,
            ConductionType conductionType, TestType testType)
        {
            // Left ear first, then right, each built from the same levels with fresh random noise.
            return new List<SoundAudiometry>
            {
                CreateUnmaskedAudiogram(levels, frequencies, conductionType, testType, Ear.Left),
                CreateUnmaskedAudiogram(levels, frequencies, conductionType, testType, Ear.Right)
            };
        }

        // Return a single left or right unmasked audiogram
        public static SoundAudiometry CreateUnmaskedAudiogram(double[] levels, IEnumerable<Hertz> frequencies,
            ConductionType conductionType, TestType testType, Ear ear)
        {
            var audiogram = SoundAudiometryUtil.CreateSoundAudiometry(MeasurementType.HearingLevel, conductionType, Assist.Unaided, 
                                    ear, testType, Enumeration<BoneVibrator>.DefaultValue, null, new ShortText("Simulator"), Stimulus.Tone,
                                        true);

            // i indexes levels in step with the position in the frequency sequence.
            int i = 0;
            foreach (var frequency in frequencies)
            {
                CompletionStatus status = CompletionStatus.Successful;
                // Sound-field tests record the first two frequencies as no response while still
                // storing a level.
                if ((ConductionType.SoundField == conductionType) && (i < 2))
                {
                    status = CompletionStatus.NoResponse;
                }
                // Each threshold is the given level plus random.Next(15), so 0 to 14 dB is added;
                // a level of 20 becomes 20 to 34.
                var detail = new SoundAudiometryDetail(status, ear, new Hertz(frequency),
                    new Decibel(levels[i] + random.Next(15)), null, conductionType, testType);
                audiogram.Add(detail);
                i++;
                // Stops when levels run out, so a frequency list longer than levels yields only
                // levels.Length details; a shorter list ends at its own length.
                if (i >= levels.Length) break;
            }
            return audiogram;
        }

        // Return a masked left and right audiogram
        public static List<SoundAudiometry> CreateMaskedAudiogram(double[] levels, IEnumerable<Hertz> frequencies,
            ConductionType conductionType, TestType testType, bool everyOtherOne)
        {
            List<SoundAudiometry> result = new List<SoundAudiometry>();
            var leftAudiogram = SoundAudiometryUtil.CreateSoundAudiometry(MeasurementType.HearingLevel, conductionType, Assist.Unaided, 
                                                    Ear.Left, testType, Enumeration<BoneVibrator>.DefaultValue, null, 
                                                    new ShortText("Simulator"), Stimulus.Tone, true);
            int i = 0;
            foreach (var frequency in frequencies)
            {
                // With everyOtherOne, odd positions (second, fourth, ...) carry no mask; other
                // positions get a mask drawn separately from the threshold below, so mask and
                // threshold usually differ.
                var mask = (everyOtherOne && (i % 2) == 1) ? null : new Decibel(levels[i] + random.Next(15));

                CompletionStatus status = CompletionStatus.Successful;
                // With everyOtherOne the first two frequencies are recorded as no response;
                // without it every point is successful.
                if (everyOtherOne && (i < 2))
                {
                    status = CompletionStatus.NoResponse;
                }
                // levels must have at least as many entries as frequencies yields, since each
                // position indexes it directly.
                var detail = new SoundAudiometryDetail(status, Ear.Left, new Hertz(frequency),
                    new Decibel(levels[i] + random.Next(15)), mask, conductionType, testType);
                leftAudiogram.Add(detail);
                i++;
            }
            result.Add(leftAudiogram);

            // Only the right-ear audiogram sets a forehead bone vibrator for bone tests; the left
            // uses the default value.
            var rightAudiogram = SoundAudiometryUtil.CreateSoundAudiometry(MeasurementType.HearingLevel, conductionType, Assist.Unaided, 
                                                Ear.Right, testType, 
                                                ConductionType.Bone == conductionType ? BoneVibrator.Forehead : Enumeration<BoneVibrator>.DefaultValue,
                                                null, new ShortText("Simulator"), Stimulus.Tone, true);
            i = 0;
            foreach (var frequency in frequencies)
            {
                var mask = (everyOtherOne && (i % 2) == 1) ? null : new Decibel(levels[i] + random.Next(15));
                CompletionStatus status = CompletionStatus.Successful;
                if (everyOtherOne && (i < 2))
                {
                    status = CompletionStatus.NoResponse;
                }
                var detail = new SoundAudiometryDetail(status, Ear.Right, new Hertz(frequency),
                    new Decibel(levels[i] + random.Next(15)), mask, conductionType, testType);
                rightAudiogram.Add(detail);
                i++;
            }
            result.Add(rightAudiogram);
            return result;
        }

        private static ITestBattery CreateTestBattery()
        {
            // Low-frequency results come first, then high-frequency; each call advances the static
            // counters, so consecutive batteries differ.
            var audiometryList = new List<Audiometry>(CreateLowFrequencyPureToneTests());
            audiometryList.AddRange(CreateHighFrequencyPureToneTests());
            foreach (var audiogram in audiometryList)
            {
                // Stamps each generated audiogram with the simulator's serial number, description
                // and audiometer type.
                audiogram.InstrumentSerialNumber = InstrumentSerialNumber;
                audiogram.InstrumentDescription = InstrumentDescription;
                audiogram.OriginatingAudiometer = AudiometerType.Beldevia;
            }
            return new TestBattery<Audiometry>(audiometryList, null);
        }

        public void RequestTests()
        {
            // A request already in progress keeps running and this call is ignored.
            if (this.ioActivityTimer != null)
            {
                return;
            }

            this.ioActivityTimerTickCount = 0;
            const int INTERVAL_MILLISECONDS = 300;
            // Due time 0 fires the first tick at once on a thread-pool thread, then every 300 ms.
            this.ioActivityTimer = new Timer(this.IoActivityTimerTick, null, 0, INTERVAL_MILLISECONDS);
        }
        
        public override void Dispose()
        {
        }

        private void IoActivityTimerTick(object o)
        {
            // Raised on every tick, including the final one, giving eight events per request.
            RaiseIoActivityEvent(o, null);

            // Post-increment: ticks seeing counts 0 to 6 return, and the eighth tick (count 7)
            // finishes, about 2.1 s after the request.
            if (this.ioActivityTimerTickCount++ < 7)
            {
                return;
            }

            // Clearing the field lets RequestTests start a new request; the battery is published
            // last.
            this.ioActivityTimer.Dispose();
            this.ioActivityTimer = null;
            this.testBatteryProperty.Value = CreateTestBattery();
        }

        private void StartupDelayTimerTick(object o)
        {
            // The timer disposes itself on its first tick, then marks the simulator enabled.
            this.startupDelayTimer.Dispose();
            this.startupDelayTimer = null;
            this.isEnabledProperty.Value = true;
        }
    }
}
