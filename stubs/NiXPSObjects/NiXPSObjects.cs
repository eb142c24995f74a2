// Stand-in for the NiXPS SDK's .NET objects (NiXPSObjects, not served), with only the members that the
// project's code calls. The SDK works only with a valid licence key: this stand-in accepts none, so
// initialising it and every conversion after that fail, as the SDK does without a licence.
using System;

namespace NiXPSObjects
{
    public static class NOLibrary
    {
        public static void Initialize(string licenseKey)
        {
            throw NotLicensed();
        }

        internal static InvalidOperationException NotLicensed()
        {
            return new InvalidOperationException("NiXPS: the licence key is not valid; XPS to PDF conversion is not available.");
        }
    }

    public class NOPackage
    {
        private NOPackage()
        {
        }

        public static NOPackage readPackageFromFile(string path)
        {
            throw NOLibrary.NotLicensed();
        }

        public static void destroyPackage(ref NOPackage package)
        {
            package = null;
        }

        public NODocument getDocument(int index)
        {
            throw NOLibrary.NotLicensed();
        }
    }

    public class NODocument
    {
        private NODocument()
        {
        }

        public void exportToPDF(string path, NOProgressReporter progressReporter)
        {
            throw NOLibrary.NotLicensed();
        }
    }

    public class NOProgressReporter
    {
    }
}
