/*
 * Maps Left to Right and any other ear to Left; null stays null.
 */
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorCore.Util;

public static class EarUtil
{
    public static Ear GetOtherEar(this Ear ear)
    {
        if (ear == null)
        {
            return null;
        }

        return ear == Ear.Left ? Ear.Right : Ear.Left;
    }
}
