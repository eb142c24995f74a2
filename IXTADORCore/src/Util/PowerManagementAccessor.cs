/*
 * Flag values that pick which power setting or scheme to access, plus a parameterless void
 * delegate.
 */
using System;

namespace ValbeLia.IxtadorCore.Util
{
    [Flags]
    public enum PowerDataAccessor
    {
        /// <summary>
        /// Zero is both the default value and the empty flag combination.
        /// </summary>
        AccessAcPowerSettingIndex = 0x00000000,
        AccessDcPowerSettingIndex = 0x00000001,
        AccessScheme = 0x00000010,
        AccessActiveScheme = 0x00000013,
        AccessCreateScheme = 0x00000014,
    }

    /// <summary>
    /// Same signature as System.Action: no parameters and no return value.
    /// </summary>
    public delegate void VoidNoParameterHandler();
}
