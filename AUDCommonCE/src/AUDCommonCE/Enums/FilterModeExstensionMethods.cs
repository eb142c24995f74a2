/*
 * Maps each FilterMode member to a hardware FilterType. FF_Equiv becomes WideBand and the other
 * two keep their names. Any value outside the three members throws ArgumentOutOfRangeException.
 */
using System;
using ZALNERO.Common.GeneralHardware.Audiometer;

namespace AUDCommonCE.Enums
{
    public static class FilterModeExstensionMethods
    {
        public static FilterType GetAsFilterType(this FilterMode filterMode)
        {
            switch (filterMode)
            {
                case FilterMode.Linear:
                    return FilterType.Linear;
                case FilterMode.FF_Equiv:
                    return FilterType.WideBand;
                case FilterMode.Non_Linear:
                    return FilterType.Non_Linear;
                // Reached only by casts to undefined numbers, such as (FilterMode)3.
                default:
                    throw new ArgumentOutOfRangeException("filterMode");
            }
        }
    }
}
