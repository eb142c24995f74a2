/*
 * Features numbered 0 to 17 consecutively rather than as powers of two, so OR-ing two features
 * gives another member: ISF440 | MultiFrequency is 3, which is TEN.
 */
namespace AUDCommonCE.Enums
{
    public enum FeatureType
    {
        Undefined = 0,
        ISF440 = 1,
        MultiFrequency = 2,
        TEN = 3,
        ClinicalVersion = 4,
        KeyboardAttached = 5,
        CallistoHardware = 6,
        AffinityEquinoxHardware = 7,
        FixedProtocol = 8,
        ProgrammableKeyboard = 9,
        HighFrequency = 10,
        ShowLevelCalibrationForTalkforward = 11,
        TransferMode = 12,
        OnlineMode = 13,
        PcControledMode = 14,
        Ledindicator = 15,
        LiveVoiceFilterring = 16,
        WaveRecordingCapebilety = 17
    }
}
