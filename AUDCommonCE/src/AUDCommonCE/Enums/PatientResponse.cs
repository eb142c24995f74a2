/*
 * Flags in which Both is Left|Right, or 3, and Either is its own bit, 4.
 */
using System;

namespace AUDCommonCE.Enums
{
    [Flags]
    public enum PatientResponse
    {
        None = 0, 
        Left = 1,
        Right = 2, 
        Either = 4 ,
        Both = Left|Right,
    }
}
