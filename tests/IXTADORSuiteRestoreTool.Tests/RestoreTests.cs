/*
 * Runs the restore tool's private RestoreConfiguration on zip files built by the test. Each
 * entry's content is "restored " plus its own name, so the tests can see which files came from the
 * backup. Entry names resolve from the repository path: "RestoreToolTest/..." lands in Restored,
 * and "../RestoreToolTest.txt" would land beside the repository at Outside. One test expects
 * backed-up files overwritten and others left alone. The other expects a backup with an escaping
 * entry to be refused, with nothing written.
 */
using System;
using System.IO;
using System.Reflection;
using Ionic.Zip;
using TestSupport;
using ValbeLia.IxtadorSuite.IxtadorSuiteRestoreToolApplication;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using Xunit;

namespace IXTADORSuiteRestoreTool.Tests
{
    /// <summary>
    /// The restore tool's unzip of a backup made by the test into the suite's repository folder (on
    /// Mono under /usr/share), in a folder of its own that the test removes again.
    /// </summary>
    public class RestoreTests : IDisposable
    {
        static RestoreTests() => MonoWpfTypes.Register();

        private const string Folder = "RestoreToolTest";
        private static readonly string Restored = Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, Folder);
        private static readonly string Outside = Path.Combine(Path.GetDirectoryName(ConfigurationUtil.IxtadorSuiteRepositoryPath), Folder + ".txt");
        private readonly string zipPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");

        /// <summary>
        /// xUnit builds a new instance per test and disposes it afterwards, so calling Dispose here
        /// also clears anything left at these paths before the test begins.
        /// </summary>
        public RestoreTests() => Dispose();

        public void Dispose()
        {
            // Directory.Delete throws for a missing folder, hence the check; File.Delete does
            // nothing for a missing file.
            if (Directory.Exists(Restored))
            {
                Directory.Delete(Restored, true);
            }
            File.Delete(Outside);
            File.Delete(zipPath);
        }

        private bool Restore(params string[] entries)
        {
            using (var zip = new ZipFile())
            {
                foreach (var entry in entries)
                {
                    zip.AddEntry(entry, "restored " + entry);
                }
                zip.Save(zipPath);
            }
            // The method is private, so it is found and called by reflection; its bool result
            // tells whether the restore went ahead.
            var restore = typeof(IxtadorSuiteRestoreToolApp).GetMethod("RestoreConfiguration", BindingFlags.Instance | BindingFlags.NonPublic);
            return (bool)restore.Invoke(new IxtadorSuiteRestoreToolApp(), new object[] { zipPath });
        }

        [Fact]
        public void TheBackupIsUnzippedIntoTheRepositoryOverTheFilesThere()
        {
            // These files exist before the restore: p1.xml is also in the backup, kept.xml is not.
            Directory.CreateDirectory(Path.Combine(Restored, "Patients"));
            File.WriteAllText(Path.Combine(Restored, "Patients", "p1.xml"), "current");
            File.WriteAllText(Path.Combine(Restored, "kept.xml"), "kept");

            Assert.True(Restore(Folder + "/Patients/p1.xml", Folder + "/GeneralConfiguration.xml"));

            Assert.Equal("restored " + Folder + "/Patients/p1.xml", File.ReadAllText(Path.Combine(Restored, "Patients", "p1.xml")));
            Assert.Equal("restored " + Folder + "/GeneralConfiguration.xml", File.ReadAllText(Path.Combine(Restored, "GeneralConfiguration.xml")));
            // A file that the backup does not hold stays as it was.
            Assert.Equal("kept", File.ReadAllText(Path.Combine(Restored, "kept.xml")));
        }

        [Fact]
        public void ABackupWithAnEntryOutsideTheRepositoryIsRefusedWhole()
        {
            // The refusal ends in the tool's warning box (here its MessageBox fallback, which shows nothing).
            Assert.False(Restore(Folder + "/GeneralConfiguration.xml", "../" + Folder + ".txt"));

            Assert.False(File.Exists(Outside));
            // Even the valid entry was not written, so the whole backup is checked before anything
            // is extracted.
            Assert.False(Directory.Exists(Restored));
        }
    }
}
