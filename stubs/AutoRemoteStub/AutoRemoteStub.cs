// Stand-in for AutoRemoteStub.dll (not served): the errors that the remote objects of an instrument
// raise. Only the types that the project's code catches.
using System;

namespace ZALNERO.Common.AutoRemoteStub
{
    /// <summary>The instrument could not carry out a command.</summary>
    public class CommandFailedException : Exception
    {
        public CommandFailedException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The instrument answered a call with its general error.</summary>
    public class GeneralErrorException : Exception
    {
    }

    /// <summary>The remote object no longer exists on the instrument.</summary>
    public class ObjectInvalidException : Exception
    {
    }
}
