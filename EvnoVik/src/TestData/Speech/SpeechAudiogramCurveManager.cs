/*
 * Curve manager for plain speech audiogram points; it creates a BasicSpeechAudiogramCurveItem for
 * each new measurement-condition GUID.
 */
namespace EvnoVik.TestData.Speech
{
    public class SpeechAudiogramCurveManager : GenericCurveManager<BasicSpeechAudiogramCurveItem, SpeechAudiogramDataItem>
    {
        protected override BasicSpeechAudiogramCurveItem CreateCurveItem(SpeechAudiogramDataItem speechItem)
        {
            return new BasicSpeechAudiogramCurveItem(speechItem);
        }
    }
}
