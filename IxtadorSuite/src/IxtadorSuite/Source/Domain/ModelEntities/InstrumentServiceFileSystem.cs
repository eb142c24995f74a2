/*
 * Describes an installed service directory and checks its contents on disk. Each constructor fixes
 * the directory path from a default constant, from caller arguments, or from the install path
 * value read through InstrumentServiceRegistry. It then builds the full paths of the expected
 * files by plain string concatenation. DirectoryExists gates each of the other checks, and every
 * check catches exceptions, logs them at Info level and returns false instead of throwing. Because
 * paths are joined with +, the directory string must end in a backslash for the built paths to
 * name real files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;

namespace ValbeLia.IxtadorSuite.Source.Domain.ModelEntities
{
    /// <summary>
    /// GalvoTor file information.
    /// </summary>
    public sealed class InstrumentServiceFileSystem
    {
        /// <summary>
        /// Install directory, joined to file names by string concatenation, so its trailing
        /// separator is part of the value, as in DefaultFileSystemLocation.
        /// </summary>
        private string filePath;
        private string processFileName;

        /// <summary>
        /// File names relative to filePath; InstrumentServiceFilesExist returns true only when
        /// every one of them is present, and extra files in the directory are ignored.
        /// </summary>
        private IEnumerable<string> expectedFileNames = new List<string>
        {
            "AUDCommonCE.dll",
            "AudLogic.dll",
            "AutoRemoteStub.dll",
            "AxInterop.VSPortLib.dll",
            "Castle.Core.dll",
            "CommonInterfaceDefs.dll",
            "CommonTools.dll",
            "CommunicationTools.dll",
            "DotNetZip.dll",
            "GeneralHardware.dll",
            "IXTADOR.RemoteAudFramework.dll",
            "Ixtador.Spirit.ClinicInformation.dll",
            "Ixtador.Spirit.DataStructuresPC.dll",
            "Ixtador.Spirit.XmlTools.dll",
            "Beldevia.dll",
            "GaldaLin.dll",
            "IXTADORCore.dll",
            "GalvoTor.exe",
            "GalvoTor.exe.config",
            "IXTADORLegacyCore.dll",
            "DraveLor.dll",
            "IXTADORPublicInterface.dll",
            "IxtadorSpiritDevicesCommon.dll",
            "IXTADORTympanometry.dll",
            "IxtadorTympStarPro.dll",
            "InterfaceRemoteControl.dll",
            "Interop.VSPortLib.dll",
            "License.rtf",
            "LicenseInterface.dll",
            "MathNet.Numerics.dll",
            "Microsoft.Practices.Prism.PubSubEvents.dll",
            "Microsoft.Practices.ServiceLocation.dll",
            "NLog.dll",
            "ResetBus.exe",
            "SharpCompress.dll",
            "EvnoVik.dll",
            "SpiritDeviceConnector.dll",
            "SpiritHardware.dll",
            "StandardCommunication.dll",
            "SumatraPDF-3.4.6-64.exe",
            "UsbCommunication.dll",
            "XmlHelper.dll"
        };

        private IEnumerable<string> expectedFiles = new List<string>();

        public InstrumentServiceFileSystem()
        {
            filePath = DefaultFileSystemLocation;
            processFileName = ProcessFileName;
            expectedFiles = UpdateExpectedFiles();
        }

        /// <summary>
        /// Empty or white-space strings are rejected with ArgumentNullException just like null
        /// ones.
        /// </summary>
        public InstrumentServiceFileSystem(string path, string fileName)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException("path", "Argument is null, empty string or white space.");
            }
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentNullException("fileName", "Argument is null, empty string or white space.");
            }

            filePath = path;
            processFileName = fileName;
            expectedFiles = UpdateExpectedFiles();
        }

        /// <summary>
        /// The path is whatever the registry returns, and it is not checked here as in the string
        /// constructor. When the key or value is missing that is an empty string, so the expected
        /// paths become bare file names and DirectoryExists returns false.
        /// </summary>
        public InstrumentServiceFileSystem(InstrumentServiceRegistry registry)
        {
            if (registry == null)
            {
                throw new ArgumentNullException("registry", "Argument is null");
            }

            filePath = registry.GetInstallPathValue();
            processFileName = ProcessFileName;
            expectedFiles = UpdateExpectedFiles();
        }

        public string InstrumentServicePath
        {
            get { return filePath; }
        }

        public string InstrumentServiceFullPath
        {
            // For example, the default directory joined with "GalvoTor.exe" gives the
            // full executable path.
            get { return filePath + processFileName; }
        }

        /// <summary>
        /// ToList fixes the paths at construction, in the order of expectedFileNames; for example
        /// the default directory plus "NLog.dll" gives the full path of NLog.dll under that
        /// directory.
        /// </summary>
        private IEnumerable<string> UpdateExpectedFiles()
        {
            return expectedFileNames.Select(fileName => filePath + fileName).ToList();
        }

        /// <summary>
        /// Directory.Exists itself returns false for missing or inaccessible paths; the catch turns
        /// anything it still throws into false.
        /// </summary>
        public bool DirectoryExists()
        {
            try
            {
                return Directory.Exists(filePath);
            }
            catch (Exception e)
            {
                Logger.Info("DirectoryExists threw the exception: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Counts only files directly in the directory, so a directory holding nothing but
        /// subdirectories gives false.
        /// </summary>
        public bool DirectoryContainsFiles()
        {
            try
            {
                if (!DirectoryExists())
                {
                    return false;
                }
                return Directory.EnumerateFiles(filePath).Any();
            }
            catch (Exception e)
            {
                Logger.Info("DirectoryContainsFiles threw the exception: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// processFileName is used as the search pattern of EnumerateFiles, so a wildcard in it
        /// would match other files too.
        /// </summary>
        public bool ProcessFileExists()
        {
            try
            {
                if (!DirectoryExists())
                {
                    return false;
                }
                return Directory.EnumerateFiles(filePath, processFileName).Any();
            }
            catch (Exception e)
            {
                Logger.Info("ProcessFileExists threw the exception: " + e.Message);
                return false;
            }
        }

        public bool InstrumentServiceFilesExist()
        {
            try
            {
                if (!DirectoryExists())
                {
                    return false;
                }

                // Lazy sequence of full paths, and each Contains call below enumerates the
                // directory again. Contains uses default string equality, which is case-sensitive.
                // A file whose name differs only in case, or a filePath spelled differently from
                // how EnumerateFiles rebuilds it, therefore counts as missing.
                var actualFiles = Directory.EnumerateFiles(filePath);

                if (expectedFiles.Any(expectedFile => !actualFiles.Contains(expectedFile)))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Info("InstrumentServiceFilesExist threw the exception: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ends with a backslash so that concatenation with a file name yields a full path.
        /// </summary>
        private const string DefaultFileSystemLocation = @"C:\Program Files (x86)\ValbeLia\GalvoTor\";
        public const string ProcessFileName = "GalvoTor.exe";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
