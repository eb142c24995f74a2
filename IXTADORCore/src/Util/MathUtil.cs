using System.Linq;

namespace ValbeLia.IxtadorCore.Util
{
    public static class MathUtil
    {
        /// <summary>
        /// The smallest of the given values.
        /// </summary>
        public static double Min(params double[] values)
        {
            return values.Min();
        }

        /// <summary>
        /// The largest of the given values.
        /// </summary>
        public static double Max(params double[] values)
        {
            return values.Max();
        }
    }
}
