using System;
using System.Diagnostics;
using NLog;

namespace ValbeLia.IxtadorCore.Util
{
    public static class MemoryUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Collects garbage, runs the pending finalizers, and collects what they freed.
        /// </summary>
        public static void ForceGarbageCollection()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        public static void LogSystemMemory()
        {
            using (var process = Process.GetCurrentProcess())
            {
                Logger.Info("Memory: managed heap {0:N0} bytes, working set {1:N0} bytes, private {2:N0} bytes.",
                    GC.GetTotalMemory(false), process.WorkingSet64, process.PrivateMemorySize64);
            }
        }
    }
}
