/*
 * Returns the value unchanged for chaining, or throws ArgumentNullException naming the value's
 * type and the variable when it equals null.
 */
using System;

namespace ValbeLia.IxtadorCore.Util
{
    public static class ArgumentUtil
    {
        public static TValue VerifyMandatoryArgument<TValue>(this TValue value, string variableName)
        {
            if (Equals(value, null))
            {
                throw new ArgumentNullException("(" + typeof (TValue).Name + ") " + variableName);
            }

            return value;
        }
    }
}
