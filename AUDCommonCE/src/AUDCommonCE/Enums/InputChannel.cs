/*
 * Values 0 to 16 are the local signal sources. Values 17 to 31 are the remote test logic's names,
 * and they take new numbers instead of aliasing, so WN (3) and WhiteNoise (17) are distinct
 * values. GetAsSignalType maps both groups.
 */
namespace AUDCommonCE.Enums
{
    public enum InputChannel
    {
        Undefined = -1, 
        Tone = 0,
		Wable_tone = 1, 
        NB = 2,
		WN = 3,
        TEN_Noise = 4, 
        Mic1 = 5,
		Mic2 = 6,
        CD1 = 7,
		CD2 = 8,
        SN = 9, 
        Wavefile = 10, 
        Wavefile1 = 11, 
        Wavefile2 = 12,
        KnasterNoise = 13, 
        Mic3 = 14,
        Pediatric_Noise = 15,
        TalkForward = 16,
        // The names of the remote test logic.
        WhiteNoise = 17,
        NarrowBandNoise = 18,
        SpeechNoise = 19,
        PediatricNoise = 20,
        MonoMicrophone = 21,
        MonoMicrophoneRemote = 22,
        External2 = 23,
        External4 = 24,
        Informative2 = 25,
        Wave1 = 26,
        Wave2 = 27,
        Noise1000 = 28,
        Noise4000 = 29,
        Signal = 30,
        Wav = 31,
    }
}
