/*
 * Five Option values for audiogram display parts: AudiogramGraph, MaskingTable, SiiPta, Transducer
 * and AudReference.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model
{
    public interface IAudiogramOptions
    {
        Option AudiogramGraph { get; set; }
        Option MaskingTable { get; set; }
        Option SiiPta { get; set; }
        Option Transducer { get; set; }
        Option AudReference { get; set; }
    }
}
