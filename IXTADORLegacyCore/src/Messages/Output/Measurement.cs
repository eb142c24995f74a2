using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.Instruments.Legacy.Messages.Output;

/// <summary>
/// One audiometric result: the hearing level reached and whether the subject gave no response
/// there.
/// </summary>
public class Measurement
{
    public Measurement(Decibel hearingLevel, bool hasNoResponse)
    {
        HearingLevel = hearingLevel;
        HasNoResponse = hasNoResponse;
    }

    public Decibel HearingLevel { get; }

    public bool HasNoResponse { get; }

    /// <summary>
    /// A heard level written as text; no text gives no measurement.
    /// </summary>
    public static Measurement CreateMeasurement(string hearingLevel)
    {
        var decibel = Decibel.Convert(hearingLevel);
        return decibel == null ? null : new Measurement(decibel, false);
    }

    public static Measurement Convert(string hearingLevel) => CreateMeasurement(hearingLevel);

    public override bool Equals(object obj) =>
        obj is Measurement other && Equals(HearingLevel, other.HearingLevel) && HasNoResponse == other.HasNoResponse;

    public override int GetHashCode() => ObjectUtil.CalculateHashCode(HearingLevel, HasNoResponse);

    public override string ToString() => HasNoResponse ? $"{HearingLevel} (no response)" : $"{HearingLevel}";
}
