using System;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
    /// <summary>
    ///     Invoker Exception. Invokers throw an exception containing a defined error number.
    /// </summary>
    internal class InvokerException : Exception
    {
        /// <summary>
        /// Carries a defined error number so the caller can report it rather than a message.
        /// </summary>
        public InvokerException(CommandError err)
        {
            ErrorNo = err;
        }

        public CommandError ErrorNo { get; private set; }
    }
}
