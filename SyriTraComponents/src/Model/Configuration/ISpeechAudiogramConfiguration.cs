using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.SyriTra.Model.Configuration
{
    /// <summary>
    /// The speech audiogram's configuration: a header and no values of its own.
    /// </summary>
    public interface ISpeechAudiogramConfiguration : IComponentConfiguration
    {
    }
}
