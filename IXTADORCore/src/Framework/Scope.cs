using System;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Runs a cleanup action once on Dispose. Cancel and Transfer let ownership of that action be
    /// dropped or moved to a new scope.
    /// </summary>
    public sealed class Scope : IDisposable
    {
        /// <summary>
        /// Shared instance with no action, so disposing it any number of times does nothing.
        /// </summary>
        public static readonly Scope Empty = new Scope(null);

        private Action fnDispose;

        private Scope(Action fnDispose)
        {
            this.fnDispose = fnDispose;
        }

        public static Scope Create(Action fnDispose)
        {
            return new Scope(fnDispose);
        }
        
        public void Dispose()
        {
            if (this.fnDispose != null)
            {
                this.fnDispose();
                this.fnDispose = null; // Prevent subsequent calls from repeating.
            }
        }

        public void Cancel()
        {
            this.fnDispose = null; // Cancel execution, make subsequent call do nothing.
        }

        public Scope Transfer()
        {
            // The new scope takes over the action and this one becomes a no-op, so the cleanup
            // still runs exactly once.
            Scope result = new Scope(this.fnDispose);
            this.fnDispose = null; // Cancel execution, make subsequent call do nothing.
            return result; // Return new object
        }

    }
}
