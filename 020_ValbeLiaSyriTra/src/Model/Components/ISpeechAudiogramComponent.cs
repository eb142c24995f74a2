using ValbeLia.GaldaLin;
using ValbeLia.GaldaLin.Speech;
using ValbeLia.SyriTra.Model.Configuration;
using ValbeLia.SyriTra.Model.Data.SideData;
using ValbeLia.SyriTra.Model.Sides;
using ValbeLia.SyriTra.Model.Structs;
using ValbeLia.IxtadorCore.Component;
using ValbeLia.IxtadorSuiteCore.Types.Graphs;

namespace ValbeLia.SyriTra.Model.Components
{
    public interface ISpeechAudiogramComponent
    {
        /// <summary>
        /// Unlike the screening and Stenger components, this setter lets callers swap the whole
        /// configuration, so readers should not cache it.
        /// </summary>
        SpeechAudiogramConfiguration Configuration { get; set; }
    }
}
