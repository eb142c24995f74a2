/*
 * Exports a general configuration holding one examiner to a zip through the export view model,
 * deletes the configuration, then imports the zip into a fresh one and checks that the examiner
 * comes back after the merge. The constructor and Dispose both delete the configuration file, so
 * the test neither sees nor leaves one. Both view models get the same file dialog, which always
 * answers with the zip. The import model's private dialog field and browse handler are reached by
 * reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXTADORCoreReporting.Tests;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.ExportImport;
using Xunit;

namespace RalvoVex.Tests
{
    /// <summary>
    /// The configuration dialog's export and import view models over the suite's general
    /// configuration (on Mono under /usr/share), which the test deletes again; the file dialogs
    /// answer with the test's zip in its template folder.
    /// </summary>
    public class ExportImportTests : IDisposable
    {
        static ExportImportTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Clearing in the constructor as well keeps a file left by an earlier test out of this
        /// one.
        /// </summary>
        public ExportImportTests() => Dispose();

        public void Dispose()
        {
            File.Delete(ConfigurationUtil.GeneralConfigurationFilePath);
        }

        /// <summary>
        /// A file dialog whose ShowDialog always reports a choice, so a view model reads whatever
        /// FileName holds.
        /// </summary>
        private sealed class ChosenFile : IFileNameDialogService
        {
            public string FileName { get; set; }
            public string DefaultExt { get; set; }
            public string Filter { get; set; }
            public int FilterIndex { get; set; }
            public bool ShowDialog() => true;
        }

        [Fact]
        public void TheImportDialogReadsAnExportAndMergesItsNames()
        {
            using (var folders = new TemplateFolders())
            {
                var manager = folders.StartManager();
                var zip = Path.Combine(Directory.CreateDirectory(folders.TemplateRepositoryDirectoryPath).FullName, "Export.zip");
                var exported = new GeneralConfiguration();
                exported.Examiners.Add(new Examiner { Name = "A. Brown", EntityId = Guid.NewGuid() });
                // The suite repository folder is made first, so Save has a folder to write into.
                Directory.CreateDirectory(ConfigurationUtil.IxtadorSuiteRepositoryPath);
                exported.Save();
                var chosen = new ChosenFile { FileName = zip };
                using (var export = new TemplateExportViewModel(manager, null) { OpenFileDialogService = chosen, IsExportExaminersChecked = true })
                {
                    export.ExportFilePath.Value = zip;
                    Assert.True(export.ExportTasks());
                }
                // Removing the saved configuration makes the examiner absent before the import, so
                // finding it at the end shows that the merge wrote it.
                File.Delete(ConfigurationUtil.GeneralConfigurationFilePath);

                var target = GeneralConfiguration.CreateGeneralConfiguration();
                using (var import = new TemplateImportViewModel(manager, target, null))
                {
                    // The dialog field is private, so the file dialog is set by reflection; the
                    // browse handler is then called with null for both of its arguments.
                    typeof(TemplateImportViewModel).GetField("openFileDialogService", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(import, chosen);
                    typeof(TemplateImportViewModel).GetMethod("ImportBrowseExecuted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(import, new object[] { null, null });
                    Assert.Equal(zip, import.ImportFilePath.Value);
                    Assert.True(import.FileContainsExaminers);
                    Assert.False(import.FileContainsLocations);
                    Assert.True(import.MergeTasks());
                }

                // The configuration is read again from disk, so the merged name must have been
                // saved, not only held in memory.
                Assert.Equal(new[] { "A. Brown" }, GeneralConfiguration.CreateGeneralConfiguration().Examiners.Select(e => e.Name));
            }
        }
    }
}
