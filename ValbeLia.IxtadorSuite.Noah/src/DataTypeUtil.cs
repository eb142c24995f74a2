/*
 * Extension method that treats two Noah data types as equivalent when Code, Format and FormatExt
 * match; two nulls are equivalent, one null is not.
 */
using Himsa.Noah.Modules;


namespace ValbeLia.IxtadorSuite.Noah
{
    public static class DataTypeUtil
    {
        public static bool IsEquivalent(this DataType d0, DataType d1)
        {
            if (d0 == null && d1 == null) return true;
            if (d0 == null || d1 == null) return false;
            return d0.Code == d1.Code &&
                   d0.Format == d1.Format &&
                   d0.FormatExt == d1.FormatExt;
        }
    }
}
