using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     Represents speech threshold test, consisting of <see cref="SpeechAudiometryDetail" /> detail measurements.
    /// </summary>
    [System.Obsolete("ISpeechAudiometry has been deprecated. Please investigate the use of ISpeechMeasure instead.")]
    public interface ISpeechAudiometry : IAudiometry
    {
        #region Logic - Define or Extend Behavior

        /// <summary>
        ///     Gets the presentation.
        /// </summary>
        /// <value>
        ///     The presentation.
        /// </value>
        Presentation Presentation { get; set; }

        /// <summary>
        ///     Gets the speech audiometry details.
        /// </summary>
        /// <value>
        ///     The speech audiometry details.
        /// </value>
        IEnumerable<SpeechAudiometryDetail> SpeechAudiometryDetails { get; }

        /// <summary>
        ///     Adds the specified speech audiometry detail.
        /// </summary>
        /// <param name="speechAudiometryDetail">The speech audiometry detail.</param>
        void Add(SpeechAudiometryDetail speechAudiometryDetail);

        /// <summary>
        ///     Adds the specified speech audiometry detail.
        /// </summary>
        /// <param name="speechAudiometryDetails">The speech audiometry details.</param>
        void Add(IEnumerable<SpeechAudiometryDetail> speechAudiometryDetails);

        #endregion
    }

    /// <summary>
    ///     Interface for description for class SpeechAudiometryDetail
    /// </summary>
    [System.Obsolete("ISpeechAudiometryDetail has been deprecated. Please investigate the use of ISpeechMeasure instead.")]
    public interface ISpeechAudiometryDetail
    {
        /// <summary>
        ///     Gets or sets the Mcl element.
        /// </summary>
        Decibel Mcl { get; set; }

        /// <summary>
        ///     Gets or sets the ucl element.
        /// </summary>
        Decibel Ucl { get; set; }

        /// <summary>
        ///     Gets or sets the srt element.
        /// </summary>
        Decibel Srt { get; set; }

        /// <summary>
        ///     Gets or sets the SD element.
        /// </summary>
        Percent SpeechDiscrimination { get; set; }

        /// <summary>
        ///     Gets the measured SD element.
        /// </summary>
        Decibel SpeechDiscriminationLevel { get; set; }

        /// <summary>
        ///     Gets or sets the ear.
        /// </summary>
        Ear Ear { get; set; }
    }
}
