/*
 * An exception type with only a parameterless constructor, so it carries no message, inner
 * exception or other data.
 */
using System;

namespace ValbeLia.IxtadorCore.Domain.Communication
{
    public class IncompatibleStreamContentException : Exception
    {
        public IncompatibleStreamContentException()
        {
        }
    }
}
