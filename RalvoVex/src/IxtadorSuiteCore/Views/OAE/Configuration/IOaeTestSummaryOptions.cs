/*
 * Eight summary fields, Ear through PassSnr, each typed OrderedOption instead of the plain Option
 * used in the sibling option interfaces.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration
{
    public interface IOaeTestSummaryOptions
    {
        OrderedOption Ear { get; set; }
        OrderedOption Result { get; set; }
        OrderedOption Protocol { get; set; }
        OrderedOption AvgTime { get; set; }
        OrderedOption ProbeSerial { get; set; }
        OrderedOption PassFrequencies { get; set; }
        OrderedOption MinAmplitude { get; set; }
        OrderedOption PassSnr { get; set; }
    }
}
