using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.GaldaLin.Domain.Model
{
    #region ISoundAudiometryDetail

    /// <summary>
    ///     Models a test frequency that is part of a <see cref="ISoundAudiometry{T}" />.  It introduces
    ///     pure tone test specific concepts such as masking.
    /// </summary>
    public interface ISoundAudiometryDetail
    {
        /// <summary>
        ///     Gets the completion status.
        /// </summary>
        /// <value>
        ///     The completion status.
        /// </value>
        CompletionStatus CompletionStatus { get; }

        /// <summary>
        ///     Gets the frequency.
        /// </summary>
        /// <value>
        ///     The frequency.
        /// </value>
        Hertz Frequency { get; }

        /// <summary>
        ///     Gets the test ear intensity threshold.
        /// </summary>
        /// <value>
        ///     The test ear threshold.
        /// </value>
        Decibel TestEarThreshold { get; }

        /// <summary>
        ///     Gets the masking ear intensity threshold.
        /// </summary>
        /// <value>
        ///     The masking ear threshold.
        /// </value>
        Decibel MaskingEarThreshold { get; }

        /// <summary>
        ///     Gets the ear used for testing.
        /// </summary>
        /// <value>
        ///     The ear.
        /// </value>
        Ear Ear { get; }

        /// <summary>
        ///     Gets the transmission medium.
        /// </summary>
        /// <value>
        ///     The transmission medium.
        /// </value>
        ConductionType TransmissionMedium { get; }

        /// <summary>
        ///     Gets the type of the test.
        /// </summary>
        /// <value>
        ///     The type of the test.
        /// </value>
        TestType TestType { get; }

        /// <summary>
        ///     Gets the transducer.
        /// </summary>
        /// <value>
        ///     The transducer.
        /// </value>
        string Transducer { get; }

        /// <summary>
        ///     Gets if hertz resolution is standard version or floating resolution type.
        /// </summary>
        bool IsStandardHzResFreq { get; }
    }

    #endregion

    #region ISoundAudiometry

    /// <summary>
    ///     Represents a pure tone threshold test composed of <see cref="ISoundAudiometryDetail" /> frequency measurements.
    /// </summary>
    public interface ISoundAudiometry<T> : IAudiometry where T : ISoundAudiometryDetail
    {
        /// <summary>
        ///     Gets or sets the pure tone average.
        /// </summary>
        /// <value>
        ///     The pure tone average.
        /// </value>
        Decibel PureToneAverage { get; set; }

        /// <summary>
        ///     Gets or sets the bone vibrator.
        /// </summary>
        /// <value>
        ///     The bone vibrator.
        /// </value>
        BoneVibrator BoneVibratorCalibration { get; set; }

        /// <summary>
        ///     Gets or sets the assist.
        /// </summary>
        /// <value>
        ///     The assist.
        /// </value>
        Assist Assist { get; set; }

        /// <summary>
        ///     Gets or sets the ear.
        /// </summary>
        /// <value>
        ///     The ear.
        /// </value>
        Ear Ear { get; set; }

        /// <summary>
        ///     Gets or sets the purpose.
        /// </summary>
        /// <value>
        ///     The purpose.
        /// </value>
        ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType Purpose { get; set; }

        /// <summary>
        ///     Gets or sets the transmission medium.
        /// </summary>
        /// <value>
        ///     The transmission medium.
        /// </value>
        ConductionType TransmissionMedium { get; set; }

        /// <summary>
        ///     Gets the test details.
        /// </summary>
        /// <value>
        ///     The test details.
        /// </value>
        IEnumerable<T> TestDetails { get; }

        /// <summary>
        ///     Gets the signal.
        /// </summary>
        /// <value>
        ///     The signal.
        /// </value>
        Stimulus SignalType { get; }

        /// <summary>
        ///     Gets the masking signal.
        /// </summary>
        /// <value>
        ///     The masking signal.
        /// </value>
        Stimulus MaskingSignalType { get; }

        /// <summary>
        ///     Gets the SII for this audiogram.
        /// </summary>
        /// <value>
        ///     The SII .
        /// </value>
        double? SII { get; }

        /// <summary>
        ///     Model of the air conduction transducer.
        /// </summary>
        string ACTransducerModel { get; }

        /// <summary>
        ///     Gets or sets whether masked and unmasked points are allowed to exist together on the audiogram
        /// </summary>
        bool AllowMaskedUnmaskedCohabit { get; set; }

        /// <summary>
        ///     Adds SoundAudiometryDetail this instance.
        /// </summary>
        /// <param name="soundAudiometryDetail">The sound audiometry detail.</param>
        void Add(T soundAudiometryDetail);
    }

    #endregion
}
