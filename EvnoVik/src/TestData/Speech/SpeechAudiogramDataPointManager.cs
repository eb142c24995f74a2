/*
 * Concrete manager that uses SpeechAudiogramCurveManager for curves and builds each result point
 * as a SpeechAudiogramDataItem from its test, condition and result record.
 */
namespace EvnoVik.TestData.Speech
{
    public class SpeechAudiogramDataPointManager : GenericSpeechDataPointManager<SpeechAudiogramCurveManager, BasicSpeechAudiogramCurveItem, SpeechAudiogramDataItem>
    {
		protected override SpeechAudiogramCurveManager CreateCurveManager()
	    {
		    return new SpeechAudiogramCurveManager();
	    }

	    protected override SpeechAudiogramDataItem CreateDataItem(AudSessionAudData audData, SpeechDataSpeechTest test, SpeechMeasConditionsRecord conditions, SpeechPointsRecord speechResult)
	    {
		    return new SpeechAudiogramDataItem(test, conditions, speechResult);
	    }
    }
}
