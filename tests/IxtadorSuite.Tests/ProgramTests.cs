using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteRestoreToolApplication;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Repositories;
using Xunit;

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// The program's jobs beside the office: the repository backup and its restore, and the report
    /// manager loaded by MEF from the program's folder.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void ABackupOfTheRepositoryIsRestoredIntoAnEmptyRepository()
        {
            // The repository is the suite's own folder (on Mono under /usr/share); the patients are
            // kept in a folder of the test's own within it.
            var patients = Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, "BackupTest" + Guid.NewGuid().ToString("N"));
            var backupFolder = Path.Combine(Path.GetTempPath(), "SuiteBackup" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(backupFolder);
            var zip = string.Empty;
            try
            {
                new FileSystemPatientRepository(patients, new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance)
                    .Save(ValbeLia.IxtadorCore.Domain.PatientUtil.CreatePatient(new PatientDemographics { Identifier = ShortText.CreateShortText("B1"), LastName = ShortText.CreateShortText("Jones") }), false);

                zip = FileRepositoryBackupRestore.BackupRepository(backupFolder);
                Assert.True(File.Exists(zip));
                Directory.Delete(patients, true);

                var restore = typeof(IxtadorSuiteRestoreToolApp).GetMethod("RestoreConfiguration", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.True((bool)restore.Invoke(new IxtadorSuiteRestoreToolApp(), new object[] { zip }));

                var found = new FileSystemPatientRepository(patients, new CryptoTextReaderWriterFactory(), SuiteObjectFactory.Instance).Find("B1");
                Assert.Equal("Jones", (string)found.LastName);
            }
            finally
            {
                if (Directory.Exists(patients))
                {
                    Directory.Delete(patients, true);
                }
                Directory.Delete(backupFolder, true);
                if (zip.Length > 0)
                {
                    File.Delete(zip);
                }
            }
        }

        [Fact]
        public void TheReportManagerIsLoadedFromTheProgramsFolder()
        {
            // The program looks in its base folder: here the test's, which holds IxtadorSuite.exe with
            // all that the program's references bring beside it.
            object reportManager;
            using (new NoInstruments())
            {
                reportManager = LoadReportManager();
            }

            Assert.IsAssignableFrom<IReportManagerPlugin>(reportManager);
        }

        /// <summary>
        /// The report manager as the program loads it, by MEF from its folder.
        /// </summary>
        internal static object LoadReportManager()
        {
            var app = (IxtadorSuiteApp)FormatterServices.GetUninitializedObject(typeof(IxtadorSuiteApp));
            typeof(IxtadorSuiteApp).GetMethod("LoadReportPlugin", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(app, null);
            return typeof(IxtadorSuiteApp).GetField("reportManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(app);
        }
    }
}
