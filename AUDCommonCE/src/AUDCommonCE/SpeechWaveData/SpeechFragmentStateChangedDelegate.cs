/*
 * Callback signature that passes a SpeechFragment and a SpeechFragmentState.
 */
namespace AUDCommonCE.SpeechWaveData
{
    public delegate void SpeechFragmentStateChangedDelegate(SpeechFragment sender, SpeechFragmentState state);
}
