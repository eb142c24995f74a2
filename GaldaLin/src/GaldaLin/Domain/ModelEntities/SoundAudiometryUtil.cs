namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelProperties;

    /// <summary>
    /// Defines helpers for dealing with sound audiometry.
    /// </summary>
    public static class SoundAudiometryUtil
    {
        /// <summary>
        /// Method to create a sound audiometry from to minimum required info.
        /// </summary>
        /// <param name="measurementType">The measurement type.</param>
        /// <param name="source">The conduction medium, air or bone.</param>
        /// <param name="assist">The hearing assist device.</param>
        /// <param name="ear">The ear under test.</param>
        /// <param name="testType">The test/sound method for the test.</param>
        /// <param name="boneVibrationCalibration">The bone vibrator cal setting.</param>
        /// <param name="pureToneAverage">The pure tone average.</param>
        /// <param name="description">The equipment description.</param>
        /// <param name="signalType">The type of stimulus.</param>
        /// <param name="allowMaskedUnmaskedCohabit">Indicates if unmasked points can exist on the same curve as masked.</param>
        /// <returns>The new ISoundAudiometry.</returns>
        public static SoundAudiometry CreateSoundAudiometry(
            MeasurementType measurementType,
            ConductionType source,
            Assist assist,
            Ear ear,
            TestType testType,
            BoneVibrator boneVibrationCalibration,
            Decibel pureToneAverage,
            ShortText description,
            Stimulus signalType,
            bool allowMaskedUnmaskedCohabit = true)
        {
            // The test type goes through the constructor, while every other setting is assigned
            // afterwards by the object initializer. By default, masked and unmasked points may
            // coexist on the same curve unless the caller passes false.
            return new SoundAudiometry(testType)

            {
                Purpose = measurementType,
                TransmissionMedium = source,
                Assist = assist,
                Ear = ear,
                BoneVibratorCalibration = boneVibrationCalibration,
                PureToneAverage = pureToneAverage,
                InstrumentDescription = description,
                SignalType = signalType,
                AllowMaskedUnmaskedCohabit = allowMaskedUnmaskedCohabit,
            };
        }
    }
}
