using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace ValbeLia.IxtadorCore.Diagnostics
{
    /// <summary>
    ///     Convenience helpers that time a block of code with a per-thread stopwatch and hand back the elapsed time.
    /// </summary>
    public static class StopwatchBlock
    {
        /// <summary>
        /// Stopwatches are keyed by managed thread id, so nested or concurrent timings on different
        /// threads do not share a stopwatch. Entries are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<int, Stopwatch> Stopwatches =
            new ConcurrentDictionary<int, Stopwatch>();

        /// <summary>
        ///     Captures the elapsed time for the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        /// <remarks>
        ///     This method is isolates the timing context in most cases...most cases because if this method is called in a
        ///     callback context there may be some weirdness about callbacks being called from the wrong thread.
        /// </remarks>
        public static System.TimeSpan CaptureElapsed(System.Action action)
        {
            // Timings on the same thread reuse one stopwatch, so a nested call restarts the outer
            // one.
            var sw = GetStopwatch();

            try
            {
                sw.Restart();
                action();
            }
            finally
            {
                // The stopwatch stops even if the action throws. In that case no elapsed time is
                // returned.
                sw.Stop();
            }

            return sw.Elapsed;
        }

        /// <summary>
        ///     Captures the elapsed.
        /// </summary>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="func">The function.</param>
        /// <param name="elapsed">The elapsed time for the function.</param>
        /// <returns>The result of the function.</returns>
        public static TResult CaptureElapsed<TResult>(System.Func<TResult> func, out System.TimeSpan elapsed)
        {
            var sw = GetStopwatch();

            try
            {
                sw.Restart();
                return func();
            }
            finally
            {
                sw.Stop();
                // elapsed is assigned in finally, so it is set even when func throws.
                elapsed = sw.Elapsed;
            }
        }

        private static Stopwatch GetStopwatch()
        {
            var threadId = Thread.CurrentThread.ManagedThreadId;
            // Only the current thread writes its own key, so the separate check and store cannot
            // collide with another thread's write.
            if (!Stopwatches.TryGetValue(threadId, out var stopwatch))
            {
                Stopwatches[threadId] = stopwatch = new Stopwatch();
            }

            return stopwatch;
        }
    }
}
