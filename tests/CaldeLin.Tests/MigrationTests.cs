/*
 * Checks that the legacy Testers, Locations and Reliability lists move into the general
 * configuration, and that each list file is then renamed to ".old". Each test writes its lists
 * with WriteNames and calls one or more Migrate methods. It then reloads the result with
 * CreateGeneralConfiguration. The constructor and Dispose both clear every file involved, so each
 * test starts and ends with an empty repository folder. All tests share that one folder on disk.
 */
using System;
using System.IO;
using System.Linq;
using CaldeLin.Source;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Xunit;

namespace CaldeLin.Tests
{
    /// <summary>
    /// The migrations over the legacy name lists and a general configuration, both written by the
    /// test into the suite's repository folder (on Mono under /usr/share), which it empties again.
    /// </summary>
    public class MigrationTests : IDisposable
    {
        /// <summary>
        /// Runs once, before the first instance is made, so Register has been called before any
        /// test builds configuration objects.
        /// </summary>
        static MigrationTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Dispose deletes each of these files and its ".old" copy. The first test expects every
        /// one of them to be renamed by its migration.
        /// </summary>
        private static readonly string[] DatFiles = { "Testers.dat", "Locations.dat", "Reliability.dat" };

        /// <summary>The suite core's own list, which it creates beside the three.</summary>
        private static readonly string PhysiciansFile = ConfigurationCore.BuildPath("Physicians.dat");

        /// <summary>
        /// Calling Dispose here clears files left by an earlier test or an aborted run, so no test
        /// sees another's lists or configuration.
        /// </summary>
        public MigrationTests() => Dispose();

        public void Dispose()
        {
            // Builds the full set: each list file, its ".old" copy, the general configuration file
            // and the physicians list. File.Exists filters the set, so Delete only runs on files
            // that are present.
            foreach (var file in DatFiles.SelectMany(f => new[] { Repository(f), Repository(f + ".old") })
                                         .Concat(new[] { ConfigurationUtil.GeneralConfigurationFilePath, PhysiciansFile }).Where(File.Exists))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The repository folder is created on every call, so a write does not fail when the folder
        /// is missing; CreateDirectory does nothing when the folder already exists.
        /// </summary>
        private static string Repository(string fileName)
        {
            Directory.CreateDirectory(ConfigurationUtil.IxtadorSuiteRepositoryPath);
            return Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, fileName);
        }

        /// <summary>The lists as the suite kept them: a history of short texts, one file each.</summary>
        private static void WriteNames(string fileName, params string[] names)
        {
            // Each AddValue appends one name to the list kept in that file. The migrations that
            // follow read the file back, so the names must be there once the loop ends.
            var list = new PersistentCollectionProperty<ShortText>(Repository(fileName), "Names");
            foreach (var name in names)
            {
                list.AddValue(new ShortText(name));
            }
        }

        [Fact]
        public void NamesMoveIntoTheGeneralConfigurationAndTheFilesBecomeOld()
        {
            // The examiner is saved with a known EntityId before any list is written. Because "Dr.
            // Hale" is also in Testers.dat, the migration must merge this entry and keep its id,
            // not add a second one.
            var existing = new Examiner { Name = "Dr. Hale", EntityId = Guid.NewGuid() };
            var configuration = new GeneralConfiguration();
            configuration.Examiners.Add(existing);
            configuration.Save();
            // The duplicate "Dr. Hale" and the empty name both drop out: only two examiners are
            // expected afterwards.
            WriteNames("Testers.dat", "Dr. Hale", "A. Brown", "");
            WriteNames("Locations.dat", "Room 2");
            // The phrases come from a freshly built configuration. The first of them is written
            // again to Reliability.dat, so it must not be added a second time.
            var defaultPhrases = configuration.Reliabilities.Select(r => r.Name).ToArray();
            WriteNames("Reliability.dat", defaultPhrases[0], "Variable");

            // Each migration reads and updates the configuration saved on disk, so the three calls
            // add to one another's result.
            MigrateExaminers.Migrate();
            MigrateLocations.Migrate();
            MigrateReliabilities.Migrate();

            // The examiners are sorted before comparing, so the test does not depend on the order
            // the migration adds them in.
            var migrated = MigrateExaminers.CreateGeneralConfiguration();
            Assert.Equal(new[] { "A. Brown", "Dr. Hale" }, migrated.Examiners.Select(e => e.Name).OrderBy(n => n));
            Assert.Equal(existing.EntityId, migrated.Examiners.Single(e => e.Name == "Dr. Hale").EntityId);
            Assert.NotEqual(Guid.Empty, migrated.Examiners.Single(e => e.Name == "A. Brown").EntityId);
            Assert.Equal(new[] { "Room 2" }, migrated.Locations.Select(l => l.Name));
            // The default phrases of a new configuration keep their place; only the new phrase joins them.
            Assert.Equal(defaultPhrases.Concat(new[] { "Variable" }), migrated.Reliabilities.Select(r => r.Name));
            foreach (var file in DatFiles)
            {
                Assert.False(File.Exists(Repository(file)));
                Assert.True(File.Exists(Repository(file + ".old")));
            }
        }

        /// <summary>The suite core keeps its lists as strings.</summary>
        [Fact]
        public void AListOfStringsIsMigrated()
        {
            // Setting ExaminerName on a new suite core puts "A. Brown" into the list as a plain
            // string rather than a short text.
            new GeneralConfiguration().Save();
            new ConfigurationCore().ExaminerName = "A. Brown";

            MigrateExaminers.Migrate();

            Assert.Equal(new[] { "A. Brown" }, MigrateExaminers.CreateGeneralConfiguration().Examiners.Select(e => e.Name));
        }

        /// <summary>BradaRen and VelraLin create the suite core, which opens the same files.</summary>
        [Fact]
        public void AListOfShortTextsSurvivesTheSuiteCoreMadeBeforeTheMigration()
        {
            new GeneralConfiguration().Save();
            WriteNames("Locations.dat", "Room 2");

            // The suite core opens Locations.dat before the migration runs. The migration must
            // still find and move the list afterwards.
            Assert.Contains("Room 2", new ConfigurationCore().LocationNames);
            MigrateLocations.Migrate();

            Assert.Equal(new[] { "Room 2" }, MigrateLocations.CreateGeneralConfiguration().Locations.Select(l => l.Name));
        }

        [Fact]
        public void AListStaysWhenTheConfigurationCannotBeReadOrItsOldCopyIsInTheWay()
        {
            // The constructor deleted the general configuration and none is saved here. The
            // migration therefore has nothing to write into and leaves Testers.dat where it is.
            WriteNames("Testers.dat", "A. Brown");
            MigrateExaminers.Migrate();
            Assert.True(File.Exists(Repository("Testers.dat")));

            new GeneralConfiguration().Save();
            WriteNames("Locations.dat", "Room 2");
            File.WriteAllText(Repository("Locations.dat.old"), "earlier");
            MigrateLocations.Migrate();
            Assert.True(File.Exists(Repository("Locations.dat")));
            Assert.Equal(new[] { "Room 2" }, MigrateLocations.CreateGeneralConfiguration().Locations.Select(l => l.Name));
        }
    }
}
