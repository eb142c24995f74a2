/*
 * Bit flags 1, 2 and 4; no member names the empty value 0.
 */
using System;

namespace AUDCommonCE.Enums
{
    [Flags]
    public enum IntensityBehaviour
    {
        Okay = 0x01,
        Flash = 0x02,
        NoResponse = 0x04,
    }
}
