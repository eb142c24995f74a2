/*
 * Legend settings: the primary ear, a legend option set and the chosen symbol set.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration
{
    public interface IAudiometryLegendConfiguration
    {
        Ear PrimaryEar { get; set; }

        AudiometryLegendOptions AudiometryLegendOptions { get; set; }

        SymbolSets SymbolSet { get; set; }
    }
}
