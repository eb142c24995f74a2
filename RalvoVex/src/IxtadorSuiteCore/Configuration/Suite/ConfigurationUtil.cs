using System;
using System.IO;
using System.Reflection;

namespace ValbeLia.IxtadorSuiteCore.Configuration.Suite
{
    /// <summary>
    /// This class enables the ability to find the location of configuration files and to check for existence.
    /// </summary>
    public class ConfigurationUtil
    {
        #region Constants

        /// <summary>
        /// The name of the manufacturer, which is used in various paths.
        /// </summary>
        private const string ManufacturerName = "ValbeLia";

        /// <summary>
        /// The name of the program, which is used in various paths. 
        /// </summary>
        private const string ProgramName = "IXTADOR Suite";

        /// <summary>
        /// This is the relative path fragment for programs that use the IXTADOR Suite.
        /// </summary>
        public static readonly string IxtadorSuiteApplicationPathFragment = Path.Combine(ManufacturerName, ProgramName);

        /// <summary>
        /// This is the directory for programs that use the IXTADOR Suite.
        /// </summary>
        public static readonly string IxtadorSuiteApplicationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), IxtadorSuiteApplicationPathFragment);

        /// <summary>
        /// This is the common directory for programs that use the IXTADOR Suite.
        /// </summary>
        public static string IxtadorSuiteCommonApplicationPath
        {
            // Because this is a property, IxtadorSuiteRepositoryPath can use it wherever it is
            // declared. The readonly path fields are different: static initializers run top to
            // bottom, so each must stay below the fields it combines, or it would see null.
            get
            {
                // Every branch below overwrites this value, so the initial empty string never
                // reaches Path.Combine.
                string deriveCommonApplicationPath = string.Empty;

                // The folder is looked up again on each read of this property.
                // IxtadorSuiteRepositoryPath, by contrast, takes it once when the type is initialized
                // and keeps it.
                try
                {
                    // With a typical CommonApplicationData of C:\ProgramData, the result is
                    // C:\ProgramData\ValbeLia\IXTADOR Suite, and the repository is that path plus
                    // \IXTADORSuiteRepository. A missing folder gives an empty string here, not an
                    // exception, and the result is then only the relative fragment.
                    deriveCommonApplicationPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }
                catch (Exception)
                {
                    // Any failure of the lookup falls back to the drive name, so this getter
                    // itself never throws.
                    deriveCommonApplicationPath = "C:";
                }

                // The fragment is shared with the per-user path, so the per-user and shared
                // folders differ only in their root.
                return Path.Combine(deriveCommonApplicationPath, IxtadorSuiteApplicationPathFragment);
            }
        }

        /// <summary>
        /// This is the directory (in the Common path) for the IXTADOR Suite Repository.
        /// </summary>
        public static readonly string IxtadorSuiteRepositoryPath = Path.Combine(IxtadorSuiteCommonApplicationPath, IxtadorSuiteRepositoryDirectory);

        /// <summary>
        /// This is the location of the file containing the audiometry configuration.
        /// </summary>
        public static readonly string AudiometryConfigurationFilePath = Path.Combine(IxtadorSuiteRepositoryPath, AudiometryConfigurationFileName);

        /// <summary>
        /// This is the location of the file containing the tympanometry configuration.
        /// </summary>
        public static readonly string TympanometryConfigurationFilePath = Path.Combine(IxtadorSuiteRepositoryPath, TympanometryConfigurationFileName);

        /// <summary>
        /// This is the location of the file containing the IXTADOR-39 configuration.
        /// </summary>
        public static readonly string Brinodor9ConfigurationFilePath = Path.Combine(IxtadorSuiteRepositoryPath, Brinodor9ConfigurationFileName);

        /// <summary>
        /// This is the location of the file containing the Corti configuration.
        /// </summary>
        public static readonly string CortiConfigurationFilePath = Path.Combine(IxtadorSuiteRepositoryPath, CortiConfigurationFileName);

        /// <summary>
        /// This is the location of the file containing the Flex configuration.
        /// </summary>
        public static readonly string FlexConfigurationFilePath = Path.Combine(IxtadorSuiteRepositoryPath, FlexConfigurationFileName);

        /// <summary>
        /// This is the location of the file containing the general configuration.
        /// </summary>
        public static readonly string GeneralConfigurationFilePath = Path.Combine(IxtadorSuiteRepositoryPath, GeneralConfigurationFilePathFileName);

        /// <summary>
        /// This is the location of the file containing the report configuration.
        /// </summary>
        public static readonly string ReportConfigurationFilePath = Path.Combine(IxtadorSuiteRepositoryPath, ReportConfigurationFileName);

        /// <summary>
        /// This is the location of the file containing the facility configuration.
        /// </summary>
        public static readonly string FacilityConfigurationFilePath = Path.Combine(IxtadorSuiteRepositoryPath, FacilityConfigurationFileName);

        /// <summary>
        /// This is the location of the file containing the predefined comments.
        /// </summary>
        public static readonly string PredefinedCommentRepositoryFilePath = Path.Combine(IxtadorSuiteRepositoryPath, PredefinedCommentRepositoryFileName);

        /// <summary>
        /// This is the location of the file containing the video otoscope configuration.
        /// </summary>
        public static readonly string VideoOtoscopeConfigurationFilePath = Path.Combine(IxtadorSuiteRepositoryPath, VideoOtoscopeConfigurationFileName);

        /// <summary>
        /// This is the location where patient data should be stored. This is usually overridden by the facility configuration.
        /// </summary>
        public static readonly string PatientRepositoryPath = Path.Combine(IxtadorSuiteRepositoryPath, PatientRepositoryDirectory);

        /// <summary>
        /// This is the location where logo files should be stored. This is usually overridden by the facility configuration.
        /// </summary>
        public static readonly string LogoFilePath = IxtadorSuiteRepositoryPath;

        /// <summary>
        /// This is the location where the batch data respository is located.
        /// The registration data file should be in this directory.
        /// </summary>
        public static readonly string BatchDataRepositoryPath = Path.Combine(IxtadorSuiteRepositoryPath, BatchDataRepositoryDirectory);

        /// <summary>
        /// This is where the batch data for Corti is located.
        /// The routine data file should be in this directory.
        /// </summary>
        public static readonly string CortiBatchDataPath = Path.Combine(BatchDataRepositoryPath, "Corti");

        /// <summary>
        /// This is where the batch data for audiometry is located.
        /// </summary>
        public static readonly string AudiometryBatchDataPath = Path.Combine(BatchDataRepositoryPath, "Audiometry");

        /// <summary>
        /// This is where the batch data for Flex is located.
        /// </summary>
        public static readonly string FlexBatchDataPath = Path.Combine(AudiometryBatchDataPath, "Flex");

        /// <summary>
        /// This is where the batch data for Allegro is located.
        /// </summary>
        public static readonly string AllegroBatchDataPath = Path.Combine(BatchDataRepositoryPath, "Allegro");

        /// <summary>
        /// This is the name of the audiometry configuration file.
        /// </summary>
        public const string AudiometryConfigurationFileName = "AudiometryConfiguration.xml";

        /// <summary>
        /// This is the name of the tympanometry configuration file.
        /// </summary>
        public const string TympanometryConfigurationFileName = "TympanometryConfiguration.xml";

        /// <summary>
        /// This is the name of the report configuration file.
        /// </summary>
        public const string ReportConfigurationFileName = "ReportConfiguration.xml";

        /// <summary>
        /// This is the name of the facility configuration file.
        /// </summary>
        public const string FacilityConfigurationFileName = "FacilityConfiguration.xml";

        /// <summary>
        /// This is the name of the IXTADOR-39 configuration file.
        /// </summary>
        public const string Brinodor9ConfigurationFileName = "Brinodor9Configuration.xml";

        /// <summary>
        /// This is the name of the Corti configuration file.
        /// </summary>
        public const string CortiConfigurationFileName = "CortiConfiguration.xml";

        /// <summary>
        /// This is the name of the Flex configuration file.
        /// </summary>
        public const string FlexConfigurationFileName = "FlexConfiguration.xml";

        /// <summary>
        /// This is the name of the general configuration file.
        /// </summary>
        public const string GeneralConfigurationFilePathFileName = "GeneralConfiguration.xml";

        /// <summary>
        /// This is the name of the predefined comment repository file.
        /// </summary>
        public const string PredefinedCommentRepositoryFileName = "PredefinedCommentRepository.xml";

        /// <summary>
        /// This is the name of the video otoscope configuration file.
        /// </summary>
        public const string VideoOtoscopeConfigurationFileName = "VideoOtoscopeConfiguration.xml";

        /// <summary>
        /// This is the name of the reliability data file.
        /// </summary>
        public const string ReliabilityFileName = "Reliability.dat";

        /// <summary>
        /// This is the name of the company locations file.
        /// </summary>
        public const string CompanyLocationsFileName = "Locations.dat";

        /// <summary>
        /// This is the name of the IXTADOR Suite Repository directory.
        /// </summary>
        private const string IxtadorSuiteRepositoryDirectory = "IXTADORSuiteRepository";

        /// <summary>
        /// This is the name of the Patient Repository directory.
        /// </summary>
        private const string PatientRepositoryDirectory = "PatientRepository";

        /// <summary>
        /// This is the name of the Batch Data Repository directory.
        /// </summary>
        private const string BatchDataRepositoryDirectory = "BatchDataRepository";

        /// <summary>
        /// This is the name of the directory containing the dictionaries.
        /// </summary>
        private const string IxtadorSuiteDictionaryDirectory = "Dictionaries";

        /// <summary>
        /// This is the location of the dictionaries.
        /// </summary>
        public static string IxtadorSuiteDictionaryPath
        {
            // This is computed on each read and not cached, unlike the repository paths.
            get
            {
                // Every branch below overwrites this value, so the initial empty string never
                // reaches Path.Combine.
                string deriveIxtadorSuiteDictionaryPath = string.Empty;

                // The guard covers both the Location lookup and GetDirectoryName, so a Location it
                // cannot use also falls back to the drive name.
                try
                {
                    // Location is the file of the assembly that holds this class, not of the entry
                    // program. Dictionaries are therefore looked for beside this library, which is
                    // the program folder only when both are deployed together.
                    deriveIxtadorSuiteDictionaryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                catch (Exception)
                {
                    // This fallback is the same as the one used for the common data path, so both
                    // paths fail toward the same drive.
                    deriveIxtadorSuiteDictionaryPath = "C:";
                }

                // With the library in a folder such as D:\App, this gives D:\App\Dictionaries.
                return Path.Combine(deriveIxtadorSuiteDictionaryPath, IxtadorSuiteDictionaryDirectory);
            }
        }

        /// <summary>
        /// This is the name of the default logo file.
        /// </summary>
        public const string LogoFileName = "logo.png";

        #endregion
    }
}
