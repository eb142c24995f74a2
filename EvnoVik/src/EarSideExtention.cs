/*
 * Maps an ear side to its opposite through a two-entry lookup table; any value not in the table
 * yields Both.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace EvnoVik
{
    /// <summary>
    /// not including EarSide None 
    /// </summary>
    public static class EarSideExtention
    {
        public static EarSide OppositeSideEar(this EarSide earSide) {
            EarSide result = EarSide.Both;
            // Only Left and Right are keys, so only they swap.
            if (oppositeDic.Keys.Contains(earSide)) {
                result = oppositeDic[earSide];
            }
            return result;
        }


        private static Dictionary<EarSide, EarSide> oppositeDic = new Dictionary<EarSide, EarSide>()
        {
            {EarSide.Left, EarSide.Right},
            {EarSide.Right, EarSide.Left},
        };

    }
}
