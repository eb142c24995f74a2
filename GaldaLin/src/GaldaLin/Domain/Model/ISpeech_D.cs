using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     This interface applies to all speech types
    /// </summary>
    /// <typeparam name="TSpeechMeasure">The type of speech measure.</typeparam>
    public interface ISpeech<TSpeechMeasure> : IAudiometry where TSpeechMeasure : ISpeechMeasure<SpeechPoint>
    {
        /// <summary>
        ///     Gets the stenger.
        /// </summary>
        Stenger Stenger { get; }

        #region ISpeechMeasures

        /// <summary>
        ///     Gets a collection of speech measures
        /// </summary>
        IEnumerable<TSpeechMeasure> SpeechMeasures { get; }

        /// <summary>
        ///     Adds a speech measure.
        /// </summary>
        /// <param name="speechMeasure">The speech measure.</param>
        void Add(TSpeechMeasure speechMeasure);

        /// <summary>
        ///     Adds the specified collection of speech measures
        /// </summary>
        /// <param name="speechMeasures">The speech measures.</param>
        void Add(IEnumerable<TSpeechMeasure> speechMeasures);

        /// <summary>
        ///     Removes the specified speech measure.
        /// </summary>
        /// <param name="speechMeasureMeasure">
        ///     The speech measure.
        /// </param>
        /// <returns>
        ///     True if the remove was successful; otherwise, false.
        /// </returns>
        bool Remove(TSpeechMeasure speechMeasureMeasure);

        #endregion
    }

    /// <summary>
    ///     Generic interface for measured speech data points
    /// </summary>
    public interface ISpeechMeasure<TSpeechPoint> where TSpeechPoint : ISpeechPoint
    {
        #region Logic - Define or Extend Behavior

        /// <summary>
        ///     Gets the ear side
        /// </summary>
        Ear Ear { get; }

        /// <summary>
        ///     Gets the assist
        /// </summary>
        Assist Assist { get; }

        /// <summary>
        ///     Gets the speech measurement
        /// </summary>
        SpeechMeasurement SpeechMeasurement { get; }

        /// <summary>
        ///     Gets the speech sub measurement
        /// </summary>
        SpeechSubMeasurement SpeechSubMeasurement { get; }

        /// <summary>
        ///     Gets the signal
        /// </summary>
        Stimulus Signal { get; }

        /// <summary>
        ///     Gets the masking signal, if applicable
        /// </summary>
        Stimulus MaskingSignal { get; }

        /// <summary>
        ///     property to inidicate if binaural testing was used
        /// </summary>
        bool IsBinaural { get; }


        /// <summary>
        ///     Gets the conduction type
        /// </summary>
        ConductionType ConductionType { get; }

        /// <summary>
        ///     Gets a collection of speech test points
        /// </summary>
        IEnumerable<TSpeechPoint> SpeechPoints { get; }

        /// <summary>
        ///     Gets the rollover index, if applicable
        /// </summary>
        Percent RolloverIndex { get; }

        // Optional fields below
        /// <summary>
        ///     Gets the maximum intensity level, if not null
        /// </summary>
        Percent MaximumIntensityLevel { get; }

        /// <summary>
        ///     Gets the minimum intensity level, if not null
        /// </summary>
        Percent MinimumIntensityLevel { get; }

        /// <summary>
        ///     Gets the type of the syllabic material, if not null
        /// </summary>
        Syllabic SyllabicMaterialType { get; }

        /// <summary>
        ///     Gets the type of the speech material, if not null
        /// </summary>
        SpeechMaterial SpeechMaterialType { get; }

        /// <summary>
        ///     Gets the name of the transducer used to conduct the measurement
        /// </summary>
        string Transducer { get; }

        /// <summary>
        ///     Adds a point to this speech measure.
        /// </summary>
        /// <param name="speechPoint">The speech point.</param>
        void Add(TSpeechPoint speechPoint);

        /// <summary>
        ///     Adds the speech points to this speech measure.
        /// </summary>
        /// <param name="speechPoints">The speech points.</param>
        void Add(IEnumerable<TSpeechPoint> speechPoints);

        /// <summary>
        ///     Removes the specified speech point.
        /// </summary>
        /// <param name="speechPoint">
        ///     The speech point.
        /// </param>
        /// <returns>
        ///     True if the remove happens successfully; otherwise, false.
        /// </returns>
        bool Remove(TSpeechPoint speechPoint);
        #endregion
    }

    /// <summary>
    ///     Generic interface for measured speech data points
    /// </summary>
    public interface ISpeechPoint
    {
        #region Logic - Define or Extend Behavior
        /// <summary>
        ///     Gets the score
        /// </summary>
        Percent Score { get; }

        /// <summary>
        ///     Gets the intensity level
        /// </summary>
        Decibel IntensityLevel { get; }

        /// <summary>
        ///     Gets the intensity masking level; present in masking measures
        /// </summary>
        Decibel IntensityMaskingLevel { get; }

        /// <summary>
        ///     Gets the name of the wordlist
        /// </summary>
        ShortText WordlistName { get; }

        /// <summary>
        ///     Gets the total words repeated correctly
        /// </summary>
        int TotalWordsRepeatedCorrectly { get; }

        /// <summary>
        ///     Gets the status
        /// </summary>
        CompletionStatus Status { get; }
        #endregion
    }
}
