/*
 * Four overlay Option values plus a pair of methods to query and reset a changed state.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model
{
    public interface IAudiogramOverlayOptions
    {
        Option SpeechBanana { get; set; }
        Option Letters { get; set; }
        Option CommonSounds { get; set; }
        Option SeverityLevels { get; set; }

        bool IsChanged();
        void ResetIsChanged();
    }
}
