namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
    /// <summary>
    /// Result numbers of a command, published with its id on CommandExecutedStatusEvent. 0 is the
    /// only success; 3 is the same number the facade answers for a command the schema refuses.
    /// CommandQueue reports 2 for a command dropped behind a failed one and 4 for one dropped by
    /// Stop, so no error takes those numbers.
    /// </summary>
    public enum CommandError
    {
        NoError = 0,
        UnkownException = 1,
        CommandNotValid = 3,
        AudiometerNotLoaded = 5,
        FrequencyInvalid = 6,
        InvalidLevel = 7,
        InvalidCalibrationLevel = 8,
        InvalidWaveFile = 9,
        CD_WavefileNotFound = 10,
        CD_WavefileTimeout = 11,
        MissingCDRomSetting = 12,
        MissingWordListSetting = 13,
        SettingInvalidFormat = 14,
        TransducerNotCalibrated = 15,
        FourSpeakerModeExceeded = 16,
        InvalidMultiSpeakerRouting = 17,
        RadioEarSingleSpeakerRouting = 18
    }
}
