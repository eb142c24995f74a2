using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Util
{
    public static class MonikerUtil
    {
        /// <summary>
        /// The moniker a value is stored under; null for a null value, so that no attribute is
        /// written for it.
        /// </summary>
        public static string ToMoniker(IMoniker value)
        {
            return value?.Moniker;
        }
    }
}
