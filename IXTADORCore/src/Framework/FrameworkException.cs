using System;
using NLog;

namespace ValbeLia.IxtadorCore.Framework
{
    public class FrameworkException : ApplicationException
    {
        /// <summary>
        /// Overload resolution prefers the single-string constructor when no arguments are given,
        /// so string.Format runs only with arguments and braces in a lone message stay as written.
        /// </summary>
        public FrameworkException(string message, params object[] args) : base(string.Format(message, args)) { englishMessage = string.Format(message, args); }
        public FrameworkException(string message) : base(message) { englishMessage = message; }
        public FrameworkException(string message, Exception innerException) : base(message, innerException) { englishMessage = message; }
       
        /// <summary>
        /// Leaves the English message null, so ToEnglish returns null and LogException logs null.
        /// </summary>
        public FrameworkException() { }
        public string ToEnglish() { return englishMessage; }

        public virtual void PerformInformativeAction() { }
        public virtual void LogException(Logger logger) { logger?.Info(englishMessage); }
        
        private readonly string englishMessage;
    }
}
