/*
 * Decides whether the service is installed as expected by checking its registry entries and then
 * its files. The file system object is built from the same registry instance, so its directory is
 * the install path value read at construction. Validate runs both checks even when the first
 * fails, so every detected problem is logged. It returns true only if both pass, and any exception
 * from the checks gives false.
 */
using System;
using Microsoft.Win32;
using NLog;

namespace ValbeLia.IxtadorSuite.Source.Domain.ModelEntities
{
    public sealed class InstrumentServiceValidator
    {
        private readonly InstrumentServiceRegistry instrumentServiceRegistry;
        private readonly InstrumentServiceFileSystem instrumentServiceFileSystem;

        public InstrumentServiceValidator()
        {
            instrumentServiceRegistry = new InstrumentServiceRegistry();
            instrumentServiceFileSystem = new InstrumentServiceFileSystem(instrumentServiceRegistry);
        }

        public bool Validate()
        {
            // Collected rather than returned at once, so the file system check still runs and logs
            // after a registry failure.
            bool isValid = true;

            try
            {
                if (!ValidateInstrumentServiceRegistry())
                {
                    isValid = false;
                }
                if (!ValidateInstrumentServiceFileSystem())
                {
                    isValid = false;
                }
            }
            catch (Exception e)
            {
                Logger.Info("Validate threw the exception: " + e.Message);
                return false;
            }

            return isValid;
        }

        /// <summary>
        /// Checks that the required GalvoTor keys are in the OS Registry.
        /// </summary>
        private bool ValidateInstrumentServiceRegistry()
        {
            bool isValid = true;

            // Stops at a missing key, since each value lookup would then fail too and add four
            // more log lines.
            if (!instrumentServiceRegistry.InstrumentServiceKeyExists())
            {
                Logger.Info("Invalid Instrument Service Registry: " + instrumentServiceRegistry.InstrumentServiceKeyName + " does not exist.");
                return false;
            }
            // Each value is checked only for presence, not for its type or content, and all four
            // are checked so that each missing one is logged.
            if (!instrumentServiceRegistry.InstallPathValueNameExists())
            {
                Logger.Info("Invalid Instrument Service Registry: " + instrumentServiceRegistry.InstallPathKeyValueName + " does not exist.");
                isValid = false;
            }
            if (!instrumentServiceRegistry.ProductCodeValueNameExists())
            {
                Logger.Info("Invalid Instrument Service Registry: " + instrumentServiceRegistry.ProductCodeKeyValueName + " does not exist.");
                isValid = false;
            }
            if (!instrumentServiceRegistry.StandaloneValueNameExists())
            {
                Logger.Info("Invalid Instrument Service Registry: " + instrumentServiceRegistry.StandaloneKeyValueName + " does not exist.");
                isValid = false;
            }
            if (!instrumentServiceRegistry.VersionValueNameExists())
            {
                Logger.Info("Invalid Instrument Service Registry: " + instrumentServiceRegistry.VersionKeyValueName + " does not exist.");
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Checks that the required GalvoTor files are on the file system.
        /// </summary>
        private bool ValidateInstrumentServiceFileSystem()
        {
            // Checks run from broadest to narrowest and stop at the first failure; with an empty
            // install path the first check fails and the logged path is empty.
            if (!instrumentServiceFileSystem.DirectoryExists())
            {
                Logger.Info("Invalid Instrument Service File System: " + instrumentServiceFileSystem.InstrumentServicePath + " does not exist.");
                return false;
            }

            if (!instrumentServiceFileSystem.DirectoryContainsFiles())
            {
                Logger.Info("Invalid Instrument Service File System: " + instrumentServiceFileSystem.InstrumentServicePath + " is empty.");
                return false;
            }

            if (!instrumentServiceFileSystem.InstrumentServiceFilesExist())
            {
                Logger.Info("Invalid Instrument Service File System: One or more expected files are missing.");
                return false;
            }

            return true;
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
