/*
 * Query kinds a command can ask for; with no values assigned they number from zero, so Channel1 is
 * 0 and LastCalibration is 9.
 */
namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    public enum QueryType
    {
        Channel1,
        Channel2,
        Patient,
        SpeechFilter,
        Transducer,
        SpeakerLeftRight,
        WaveFile,
        License,
        NextCalibration,
        LastCalibration
    }
}
