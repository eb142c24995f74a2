/*
 * Starts and stops the service process. TryStart first runs InstrumentServiceValidator, which
 * builds its own registry and file system objects. It then treats any running process with the
 * service name as success, and otherwise launches the executable at the registry-derived path and
 * records its id. TryStop() kills the process with that recorded id, so it can only succeed after
 * this instance has itself launched the process.
 */
using System;
using System.Diagnostics;
using System.Linq;
using NLog;

namespace ValbeLia.IxtadorSuite.Source.Domain.ModelEntities
{
    /// <summary>
    /// GalvoTor process interface.
    /// </summary>
    public class InstrumentServiceProcess
    {
        /// <summary>
        /// Stays 0 until TryStart launches the process, and TryStop treats 0 as no process.
        /// </summary>
        public int ProcessId { get; private set; }

        private readonly InstrumentServiceFileSystem instrumentServiceFileSystem;
        private readonly InstrumentServiceValidator instrumentServiceValidator;

        private const string InstrumentServiceProcessName = "galvotor";

        public InstrumentServiceProcess()
        {
            instrumentServiceFileSystem = new InstrumentServiceFileSystem(new InstrumentServiceRegistry());
            instrumentServiceValidator = new InstrumentServiceValidator();
        }

        public static bool InstrumentServiceProcessActive()
        {
            var processes = Process.GetProcessesByName(InstrumentServiceProcessName);
            return processes.Any();
        }

        /// <summary>
        /// Tries starting the GalvoTor process.
        /// </summary>
        /// <returns>True if the process started successfully.</returns>
        public bool TryStart()
        {
            if (!instrumentServiceValidator.Validate())
            {
                Logger.Info("GalvoTor is not installed as expected");
                return false;
            }

            // Returns true without recording an id, so a later TryStop() on this instance logs and
            // returns false.
            if (InstrumentServiceProcessActive())
            {
                return true;
            }

            try
            {
                // The using block disposes only the Process handle; the launched process keeps
                // running.
                using (Process process = new Process())
                {
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.FileName = instrumentServiceFileSystem.InstrumentServiceFullPath;
                    process.StartInfo.CreateNoWindow = true;

                    Logger.Info("Starting GalvoTor");

                    // Start returns false when no new process is started, which falls through to
                    // the final return false.
                    if (process.Start())
                    {
                        Logger.Info("GalvoTor started");

                        ProcessId = process.Id;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Info("Exception starting GalvoTor: " + e.Message);
                return false;
            }
            return false;
        }

        public bool TryStop()
        {
            return TryStop(ProcessId);
        }

        /// <summary>
        /// TryStop stops the GalvoTor process.
        /// </summary>
        /// <param name="id">The process ID of the GalvoTor.</param>
        /// <returns>True if the process was successfully stopped.</returns>
        public bool TryStop(int id)
        {
            if (id == 0)
            {
                Logger.Info(string.Format("Invalid Process Id {0}. Unable to stop GalvoTor.", id));
                return false;
            }

            try
            {
                // GetProcessById throws ArgumentException when no process has this id, and that is
                // the only exception caught here; exceptions from Kill reach the caller.
                Process process = Process.GetProcessById(id);
                process.Kill();
                process.Close();
                return true;
            }
            catch (ArgumentException e)
            {
                Logger.Info("Exception stopping GalvoTor: " + e.Message);
                return false;
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
