using System.IO;

namespace ValbeLia.IxtadorSuiteCore.Util
{
    /// <summary>
    /// Provide access to certain testing modes that are for internal use only.  These
    ///  activated through the use of configuration files or environment variables.
    /// </summary>
    public static class InternalTestModeUtil
    {
        /// <summary>
        /// File used to set/trigger NOAH "Public Data Only/Third Party Upgrade" testing mode.
        /// </summary>
        public const string UsePublicDataOnlyFile = "UsePublicDataOnly.ixtador";

        /// <summary>
        /// File used to set/trigger Downcast TSP2 "Third Party Upgrade" testing mode.
        /// </summary>
        public const string TestDowncastTsp2DataFile = "TestDowncastTSP2Data.ixtador";
        private static bool _suiteRunningAsNoahModuleMode;

        /// <summary>
        /// Runs once per AppDomain, so the marker files are checked only at first use of this type;
        /// adding or removing a file later needs a restart.
        /// </summary>
        static InternalTestModeUtil()
        {
            _suiteRunningAsNoahModuleMode = false;

            // The marker files are looked up in the application base directory, not the working
            // directory.
            UsePublicDataOnlyMode = File.Exists(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
                UsePublicDataOnlyFile));
            TestDowncastTsp2DataMode = !NoahPublicDataOnlyMode && File.Exists(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
                TestDowncastTsp2DataFile));
        }

        /// <summary>
        /// App should inform us if running as noah module, so we can handle specific test modes accordingly.
        /// </summary>
        /// <param name="suiteRunningAsNoahModuleMode"></param>
        public static void SuiteRunningAsNoahModule(bool suiteRunningAsNoahModuleMode)
        {
            // This flag affects only NoahPublicDataOnlyMode and the title. UsePublicDataOnlyMode
            // and TestDowncastTsp2DataMode have no setter and keep the values from type
            // initialization.
            _suiteRunningAsNoahModuleMode = suiteRunningAsNoahModuleMode;
        }

        /// <summary>
        /// Trigger to determine if we are in NOAH "Public Data Only/Third Party Upgrade" testing mode.
        /// </summary>
        public static bool UsePublicDataOnlyMode { get; }

        /// <summary>
        /// Trigger to determine if we are in Downcast TSP2 "Third Party Upgrade" testing mode.
        /// </summary>
        public static bool TestDowncastTsp2DataMode { get; }

        /// <summary>
        /// Public-data mode counts only when the app runs as a NOAH module and the marker file
        /// exists.
        /// </summary>
        private static bool NoahPublicDataOnlyMode
        {
            get { return _suiteRunningAsNoahModuleMode && UsePublicDataOnlyMode; }
        }

        public static string InternalTestModeTitle
        {
            get { return GetInternalTestModeTitle(); }
        }

        private static string GetInternalTestModeTitle()
        {
            // If both modes apply, the public-data title wins. With neither mode, the result is
            // empty so it can be appended to a window title unchanged.
            if (NoahPublicDataOnlyMode)
            {
                return " [PUBLIC DATA MODE - FOR INTERNAL USE ONLY!]";
            }
            if (TestDowncastTsp2DataMode)
            {
                return " [TEST DOWNCAST TSP2 DATA MODE - FOR INTERNAL USE ONLY!]";
            }
            return string.Empty;
        }
    }
}
