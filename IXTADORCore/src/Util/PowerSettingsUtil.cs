namespace ValbeLia.IxtadorCore.Util
{
    /// <summary>
    /// The states of the USB selective suspend setting of the active power plan.
    /// </summary>
    public static class PowerSettingsUtil
    {
        public enum UsbSelectiveSuspendState
        {
            Disabled = 0,
            Enabled = 1,

            /// <summary>
            /// A group policy keeps the setting from being read or changed.
            /// </summary>
            ErrorAccessDisabledByPolicy = 2
        }
    }
}
