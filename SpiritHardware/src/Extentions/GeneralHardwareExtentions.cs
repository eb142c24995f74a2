using System;
using ZALNERO.Common.GeneralHardware;

namespace ZALNERO.Spirit.SpiritHardware.Extentions
{
    /// <summary>
    /// Contains IGeneralHardware specific extensions.
    /// </summary>
    public static class GeneralHardwareExtentions
    {
        /// <summary>
        /// Safe checks to see if the IGeneralHardware contains an instance of T1 and executes the evaluate func.  
        /// Against the T1 interface.
        /// </summary>
        public static T2 SafeCheck<T1, T2>(this IGeneralHardware hardware, Func<T1, T2> evaluateFunc)
            where T1 : class
        {
            var interf = hardware.GetInterface<T1>();

            // A missing interface gives default(T2), so a false, zero or null result cannot be
            // told apart from a real one.
            if (interf == null)
            {
                return default;
            }

            try
            {
                // Any exception from the delegate is swallowed and also turns into default(T2).
                return evaluateFunc(interf);
            }
            catch (Exception)
            {
                return default;
            }
        }
    }
}
