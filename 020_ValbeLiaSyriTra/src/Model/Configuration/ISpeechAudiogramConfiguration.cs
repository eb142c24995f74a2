using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.SyriTra.Model.Configuration
{
    /// <summary>
    /// The speech audiogram's configuration: a header and no values of its own, saved and
    /// change-tracked like the other component configurations.
    /// </summary>
    public interface ISpeechAudiogramConfiguration : IComponentConfiguration, ICustomSerializable, IChanged
    {
    }
}
