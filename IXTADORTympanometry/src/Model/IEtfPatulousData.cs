/*
 * Holds the settings and results of one ETF patulous measurement as plain settable values:
 * stimulus, ear, immittance, intensity, pressure, probe tone and timing. Decay and Peak are
 * strings, and the three times are whole numbers with no unit given.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using ValbeLia.IxtadorCore.Domain.Model;

    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    public interface IEtfPatulousData
    {
        Stimulus Activator { get; set; }

        string Decay { get; set; }

        Ear Ear { get; set; }

        AdmittanceStatus Immittance { get; set; }

        double IntensityLevel { get; set; }

        int OffTime { get; set; }

        int OnTime { get; set; }

        string Peak { get; set; }

        double Pressure { get; set; }

        int PreStimulusTime { get; set; }

        ProbeTone ProbeTone { get; set; }

        StimulusEar StimulusEar { get; set; }
    }
}
