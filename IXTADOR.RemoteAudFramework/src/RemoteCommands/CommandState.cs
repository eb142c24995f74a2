namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
    /// <summary>
    /// State published for a command that ran without a reply; it shares the numbers of
    /// CommandError, so Passed is NoError.
    /// </summary>
    public enum CommandState
    {
        Passed = CommandError.NoError
    }
}
