using System.Collections.Generic;
using System.ComponentModel;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     This interface extends the <see cref="ISessionInfo" /> class.
    /// </summary>
    public interface IAudiometrySessionInfo : ISessionInfo, INotifyPropertyChanged, ISerializable, IChanged
    {
        /// <summary>
        ///     Gets the phone single syllabic norm curve.
        /// </summary>
        /// <value>
        ///     The phone single syllabic norm curve.
        /// </value>
        IEnumerable<SpeechCurvePoint> PhoneSingleSyllabicNormCurve { get; }

        /// <summary>
        ///     Gets the phone multi syllabic norm curve.
        /// </summary>
        /// <value>
        ///     The phone multi syllabic norm curve.
        /// </value>
        IEnumerable<SpeechCurvePoint> PhoneMultiSyllabicNormCurve { get; }

        /// <summary>
        ///     Gets the free field single syllabic norm curve.
        /// </summary>
        /// <value>
        ///     The free field single syllabic norm curve.
        /// </value>
        IEnumerable<SpeechCurvePoint> FreeFieldSingleSyllabicNormCurve { get; }

        /// <summary>
        ///     Gets the free field multi syllabic norm curve.
        /// </summary>
        /// <value>
        ///     The free field multi syllabic norm curve.
        /// </value>
        IEnumerable<SpeechCurvePoint> FreeFieldMultiSyllabicNormCurve { get; }

        /// <summary>
        ///     Gets the pta frequencies for air conduction
        /// </summary>
        /// <value>
        ///     The frequency.
        /// </value>
        IEnumerable<Frequency> PtaFrequenciesAc { get; }

        /// <summary>
        ///     Gets the pta frequencies for bone conduction
        /// </summary>
        /// <value>
        ///     The frequency.
        /// </value>
        IEnumerable<Frequency> PtaFrequenciesBc { get; }
    }
}
