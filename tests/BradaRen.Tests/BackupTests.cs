/*
 * Runs the private BackupTemplates step of TemplateToolUtil by reflection against a user folder
 * and a locked template folder created under a fresh temporary root. A successful run adds a
 * timestamp-named folder under the user folder's Backup folder. That folder holds a UserDefined
 * copy of the user folder's files and a Locked copy of the locked folder, while earlier backup
 * folders stay in place. If a folder is missing, the run fails with DirectoryNotFoundException.
 * xUnit calls Dispose after each test, which deletes the whole root.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TestSupport;
using ValbeLia.BradaRen;
using Xunit;

namespace BradaRen.Tests
{
    /// <summary>
    /// The template tool's backup of a user and a locked template folder made by the test.
    /// </summary>
    public class BackupTests : IDisposable
    {
        /// <summary>
        /// Runs once for the class, before its first instance is created.
        /// </summary>
        static BackupTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Each test instance gets its own root. The "N" format gives 32 hex digits with no
        /// hyphens, so the name is a plain folder name and tests never share folders.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "BradaRenTests" + Guid.NewGuid().ToString("N"));

        private string User => Path.Combine(root, "User");

        private string Locked => Path.Combine(root, "Locked");

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private void Backup()
        {
            // BackupTemplates is a non-public instance method, so it is fetched by reflection.
            var backup = typeof(TemplateToolUtil).GetMethod("BackupTemplates", BindingFlags.Instance | BindingFlags.NonPublic);
            try
            {
                backup.Invoke(new TemplateToolUtil(User, Locked), null);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps any exception from the method in TargetInvocationException.
                // Rethrowing the inner one lets Assert.Throws see DirectoryNotFoundException
                // itself.
                throw e.InnerException;
            }
        }

        [Fact]
        public void BothFoldersAreCopiedUnderTheUserFolderByTime()
        {
            // An earlier backup already exists under the user folder, so the test can tell the new
            // run apart from it and check that it is not copied again.
            Directory.CreateDirectory(Path.Combine(User, "Backup", "2020.01.01_00.00.00", "UserDefined"));
            Directory.CreateDirectory(Locked);
            File.WriteAllText(Path.Combine(User, "Mine.xml"), "mine");
            File.WriteAllText(Path.Combine(User, "Directory.xml"), "index");
            File.WriteAllText(Path.Combine(Locked, "Audio.xml"), "audio");

            Backup();

            // Single requires exactly one new run folder besides the earlier one.
            var run = Directory.GetDirectories(Path.Combine(User, "Backup")).Select(Path.GetFileName).Single(d => d != "2020.01.01_00.00.00");
            // The name is a timestamp: a four-digit year, then dotted two-digit fields for the
            // date, an underscore, and the time.
            Assert.Matches(@"^\d{4}\.\d{2}\.\d{2}_\d{2}\.\d{2}\.\d{2}$", run);
            var backup = Path.Combine(User, "Backup", run);
            Assert.Equal(new[] { "Locked", "UserDefined" }, Directory.GetDirectories(backup).Select(Path.GetFileName).OrderBy(n => n));
            // Only the folders' own files: the earlier backups under the user folder are not copied again.
            Assert.Equal(new[] { "Directory.xml", "Mine.xml" }, Directory.GetFileSystemEntries(Path.Combine(backup, "UserDefined")).Select(Path.GetFileName).OrderBy(n => n));
            // The locked folder's file content is copied intact.
            Assert.Equal("audio", File.ReadAllText(Path.Combine(backup, "Locked", "Audio.xml")));
        }

        [Fact]
        public void AMissingFolderStopsTheRun()
        {
            // Only the user folder exists; the locked folder is never created.
            Directory.CreateDirectory(User);

            Assert.Throws<DirectoryNotFoundException>(Backup);
        }
    }
}
