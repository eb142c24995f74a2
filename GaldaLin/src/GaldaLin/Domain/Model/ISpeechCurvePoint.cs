using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     speech norm curve point interface
    /// </summary>
    public interface ISpeechCurvePoint
    {
        /// <summary>
        ///     score
        /// </summary>
        Percent Score { get; }

        /// <summary>
        ///     intensity level
        /// </summary>
        Decibel IntensityLevel { get; }
    }
}
