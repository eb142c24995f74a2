using System;

namespace ShelbyConfigData.Queries
{
    /// <summary>
    /// Helpers that either throw a configuration exception or return a status code. The config
    /// argument is unused and serves only to allow extension-call syntax.
    /// </summary>
    public static class ProtocolErrorHandling
    {        
        /// <summary>
        /// Check if the object is null. Throw exception if true.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="obj"></param>
        /// <param name="description"></param>
        /// <param name="throwException"></param>
        public static void CheckError(this IxtadorAudConfiguration config, object obj, string description, bool throwException = false)
        {
            // A present node always passes, whatever the throwException flag.
            if (obj != null) return;
            // When throwing is not requested, a missing node is silently accepted and the caller
            // gets no signal.
            if (!throwException) return;
            throw new Exception($"Configuration error: Missing {description} node.");
        }

        /// <summary>
        /// Check if the paramter is true, throw exception.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="invalid"></param>
        /// <param name="description"></param>
        /// <param name="throwException"></param>
        public static int ValidateIt(this IxtadorAudConfiguration config, bool invalid, string description, bool throwException = false)
        {
            // Returns 0 for valid, and 1 for invalid when not throwing.
            if (!invalid) return 0;
            if (!throwException) return 1;
            throw new Exception($"Configuration problem: {description}");
        }

        /// <summary>
        /// Returns 0 when the node is present and 1 when it is missing; it never throws.
        /// </summary>
        public static int CheckWarning(this IxtadorAudConfiguration config, object obj, string name)
        {
            if (obj != null)
            {
                return 0;
            }

            Exception ex = new Exception($"Configuration warning: No {name} node.");
            return 1;
        }

    }
}
