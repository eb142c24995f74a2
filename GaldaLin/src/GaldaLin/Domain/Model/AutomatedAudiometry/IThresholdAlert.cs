using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     Threshold alert.
    /// </summary>
    public interface IThresholdAlert : ICustomSerializableEx
    {
        /// <summary>
        ///     Ear in which the threshold has been picked.
        /// </summary>
        Ear Ear { get; }

        /// <summary>
        ///     Conductive tone in which the threshold has been picked.
        /// </summary>
        ConductionType ToneType { get; }

        /// <summary>
        ///     Frequency of the threshold.
        /// </summary>
        int Frequency { get; }

        /// <summary>
        ///     Threshold value.
        /// </summary>
        int Threshold { get; }

        /// <summary>
        ///     NoiseLevel of the threshold.
        /// </summary>
        double NoiseLevel { get; }
    }
}
