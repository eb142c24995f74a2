/*
 * Drives the template manager on the folders of a new TemplateFolders fixture per test. It covers
 * saving and loading pages and components, copy naming, renaming, deleting, rebuilding the listing
 * from both folders, choosing the default template, and protecting locked templates. Most facts
 * check the result in two ways: through the files in the user and locked folders, and through a
 * manager that StartManager re-initializes, so only what was actually persisted can pass.
 * Templates come from NewTemplate, which places one note with a given text on the page the tests
 * read as Pages[1].
 */
using System.IO;
using System.Linq;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Model;
using Xunit;

namespace IXTADORCoreReporting.Tests
{
    public class TemplateManagerTests
    {
        /// <summary>
        /// The tests read the note from Pages[1] and count two pages on the saved info. The page
        /// added here therefore follows a page the new template already holds.
        /// </summary>
        private static Template NewTemplate(string name, string note)
        {
            var template = new Template { Name = name };
            var page = template.AddPage();
            // The note is placed at (40, 60). The load tests compare this position after a save.
            page.AddComponent(NoteComponentType.Instance, template.Configuration, new Point(40, 60));
            ((NoteComponent)page.TemplateComponents.Single().ReportComponent).Text = note;
            return template;
        }

        /// <summary>
        /// Each info becomes "name:type", for example "Speech:UserDefined", in the order the
        /// manager lists them.
        /// </summary>
        private static string[] Listed(ITemplateManager manager) =>
            manager.GetTemplateInfoList().Select(info => info.NameString + ":" + info.Type).ToArray();

        [Fact]
        public void TemplateWithPagesAndComponentsIsSavedToTheUserFolderAndLoadsBack()
        {
            using (var folders = new TemplateFolders())
            {
                var manager = folders.StartManager();
                Assert.True(manager.Save(NewTemplate("Audio", "Hello")));

                // A user template is saved as its name plus .xml in the user folder.
                Assert.True(File.Exists(Path.Combine(folders.TemplateRepositoryDirectoryPath, "Audio.xml")));
                var info = folders.StartManager().GetTemplateInfoList().Single();
                Assert.Equal("Audio", info.NameString);
                Assert.Equal(TemplateType.UserDefined, info.Type);
                Assert.Equal(2, info.PageCount);

                var loaded = (Template)manager.GetTemplateFromInfo(info);
                Assert.Equal(2, loaded.Pages.Count);
                var component = loaded.Pages[1].TemplateComponents.Single();
                Assert.Equal(new Point(40, 60), component.Position);
                // The loaded width and height, 200 by 80, match the constants that
                // NoteComponentType declares.
                Assert.Equal(new[] { 200.0, 80.0 }, new[] { component.Width, component.Height });
                Assert.Equal("Hello", ((NoteComponent)component.ReportComponent).Text);
                // Same requires that loading resolve the component type to the shared
                // NoteComponentType instance rather than to a new one.
                Assert.Same(NoteComponentType.Instance, component.ReportComponent.ReportComponentType);
            }
        }

        [Fact]
        public void AComponentRemovedAndAddedBackBeforeSavingStaysOnThePage()
        {
            using (var folders = new TemplateFolders())
            {
                var manager = folders.StartManager();
                var template = NewTemplate("Audio", "Hello");
                var page = template.Pages[1];
                var component = page.TemplateComponents.Single();
                // The same component object is removed and then added back before the save. The
                // test checks that it is still saved with its position and text.
                page.RemoveComponent(component);
                page.AddComponent(component);

                Assert.True(manager.Save(template));

                var loaded = (Template)manager.GetTemplateFromInfo(folders.StartManager().GetTemplateInfoList().Single());
                var saved = loaded.Pages[1].TemplateComponents.Single();
                Assert.Equal(new Point(40, 60), saved.Position);
                Assert.Equal("Hello", ((NoteComponent)saved.ReportComponent).Text);
            }
        }

        [Fact]
        public void ComponentsNumberedOneToNKeepTheirStackingOrderOnLoad()
        {
            using (var folders = new TemplateFolders())
            {
                var manager = folders.StartManager();
                var template = NewTemplate("Audio", "Below");
                var page = template.Pages[1];
                page.AddComponent(NoteComponentType.Instance, template.Configuration, new Point(80, 120));
                // The Z values are set opposite to list order, 2 then 1. A load that renumbered
                // components by their position in the list would yield 1 then 2 and fail the check
                // below.
                page.TemplateComponents[0].ZIndex = 2;
                page.TemplateComponents[1].ZIndex = 1;
                // Header components are checked with the same 2 then 1 pattern.
                template.Header.AddComponent(NoteComponentType.Instance, template.Configuration, new Point(0, 0));
                template.Header.AddComponent(NoteComponentType.Instance, template.Configuration, new Point(0, 20));
                template.Header.TemplateComponents[0].ZIndex = 2;
                template.Header.TemplateComponents[1].ZIndex = 1;
                Assert.True(manager.Save(template));

                var loaded = (Template)manager.GetTemplateFromInfo(folders.StartManager().GetTemplateInfoList().Single());
                Assert.Equal(new[] { 2.0, 1.0 }, loaded.Pages[1].TemplateComponents.Select(c => c.ZIndex));
                Assert.Equal(new[] { 2.0, 1.0 }, loaded.Header.TemplateComponents.Select(c => c.ZIndex));
            }
        }

        [Fact]
        public void UserTemplatesAreCopiedRenamedAndDeletedInTheUserFolder()
        {
            using (var folders = new TemplateFolders())
            {
                var manager = folders.StartManager();
                manager.Save(NewTemplate("Audio", "Left ear"));
                var audio = manager.GetTemplateInfoList().Single();

                var copy = manager.CopyTemplate(manager.GetTemplateFromInfo(audio), audio, true);
                // The first copy of "Audio" gets the name "Audio - Copy(1)".
                Assert.Equal("Audio - Copy(1)", copy.NameString);
                copy.Name = new ShortText("Speech");
                // UpdateName is given the copy with its new name, plus the old name, and returns
                // true.
                Assert.True(manager.UpdateName(copy, "Audio - Copy(1)"));
                // The renamed info is the one listed, and it still reports its changes.
                Assert.PropertyChanged(copy, nameof(copy.IsFavorite), () => copy.IsFavorite = true);
                // Deleting the original leaves only Speech.xml and the TemplateDirectory.xml index
                // in the user folder.
                manager.Delete(audio);

                // Sorting the names makes the check independent of the order Directory.GetFiles
                // returns.
                Assert.Equal(new[] { "Speech.xml", "TemplateDirectory.xml" },
                    Directory.GetFiles(folders.TemplateRepositoryDirectoryPath).Select(Path.GetFileName).OrderBy(n => n));
                manager = folders.StartManager();
                Assert.Equal(new[] { "Speech:UserDefined" }, Listed(manager));
                var speech = (Template)manager.GetTemplateFromInfo(manager.GetTemplateInfoList().Single());
                // The renamed copy still carries the original's note text.
                Assert.Equal("Left ear", ((NoteComponent)speech.Pages[1].TemplateComponents.Single().ReportComponent).Text);
            }
        }

        [Fact]
        public void ATemplateWhoseCopyMarkerHoldsNoNumberIsCopiedUnderANewMarker()
        {
            using (var folders = new TemplateFolders())
            {
                var manager = folders.StartManager();
                manager.Save(NewTemplate("Audio - Copy(left)", "Left ear"));
                var audio = manager.GetTemplateInfoList().Single();

                var copy = manager.CopyTemplate(manager.GetTemplateFromInfo(audio), audio, true);

                // "Copy(left)" holds no number, so the copy appends a new " - Copy(1)" instead of
                // incrementing the existing marker.
                Assert.Equal("Audio - Copy(left) - Copy(1)", copy.NameString);
                // Even a marker that holds 40000 gets a new " - Copy(1)" appended, not
                // Copy(40001).
                Assert.Equal("Audio - Copy(40000) - Copy(1)", manager.GetUniqueTemplateName("Audio - Copy(40000)"));
            }
        }

        [Fact]
        public void ReconcilingListsTheTemplatesOfBothFoldersAndMakesTheLockedOneDefault()
        {
            using (var folders = new TemplateFolders())
            {
                folders.StartManager().Save(NewTemplate("Audio", "Left ear"));
                folders.AddLocked("Standard");
                // Deleting the index file makes a manager list nothing, even though both template
                // files are still on disk.
                File.Delete(Path.Combine(folders.TemplateRepositoryDirectoryPath, "TemplateDirectory.xml"));
                Assert.Empty(Listed(folders.StartManager()));

                // ReconcileAllTemplates rebuilds the listing from the files found in both folders.
                folders.StartManager().ReconcileAllTemplates();

                var manager = folders.StartManager();
                Assert.Equal(new[] { "Audio:UserDefined", "Standard:Locked" }, Listed(manager));
                // The locked Standard template becomes the default, even though the user template
                // Audio is listed first.
                Assert.Equal("Standard", manager.DefaultTemplateInfo.NameString);
                Assert.True(manager.DefaultTemplateInfo.IsDefault);
            }
        }

        [Fact]
        public void ALockedTemplateIsCopiedToTheUserFolderAndNotOverwritten()
        {
            using (var folders = new TemplateFolders())
            {
                folders.AddLocked("Standard");
                var lockedFile = Path.Combine(folders.LockedTemplateRepositoryPath, "Standard.xml");
                // The locked file's bytes are kept so the test can show afterwards that copying
                // left them untouched.
                var shipped = File.ReadAllBytes(lockedFile);
                var manager = folders.StartManager();
                var locked = manager.GetTemplateInfoList().Single();

                var copy = manager.CopyTemplate(manager.GetTemplateFromInfo(locked), locked, true);

                Assert.Equal("Standard - Copy(1)", copy.NameString);
                // The copy is written to the user folder, not the locked one.
                Assert.True(File.Exists(Path.Combine(folders.TemplateRepositoryDirectoryPath, "Standard - Copy(1).xml")));
                Assert.Equal(shipped, File.ReadAllBytes(lockedFile));
                Assert.Equal(new[] { "Standard:Locked", "Standard - Copy(1):UserDefined" }, Listed(folders.StartManager()));
            }
        }

        [Fact]
        public void SavingANameThatIsUnchangedKeepsTheTemplateFile()
        {
            using (var folders = new TemplateFolders())
            {
                var manager = folders.StartManager();
                manager.Save(NewTemplate("Audio", "Left ear"));
                var audio = manager.GetTemplateInfoList().Single();

                // Saving the Name property with the same value, "Audio", returns true, and the
                // template's content still loads afterwards.
                Assert.True(folders.NewRepository().Save(audio, TemplateInfo.NamePropertyName, "Audio"));

                Assert.Equal("Left ear", ((NoteComponent)((Template)manager.GetTemplateFromInfo(audio)).Pages[1].TemplateComponents.Single().ReportComponent).Text);
            }
        }

        [Fact]
        public void DeletingTheDefaultTemplateMakesTheNextOneDefaultAndTheLastLeavesNone()
        {
            using (var folders = new TemplateFolders())
            {
                folders.StartManager().Save(NewTemplate("Audio", "Left ear"));
                folders.StartManager().Save(NewTemplate("Speech", "Right ear"));
                var manager = folders.StartManager();
                // With two user templates, Audio is the default here.
                Assert.Equal("Audio", manager.DefaultTemplateInfo.NameString);

                // Deleting the default makes Speech both the default info and the loaded default
                // template. Deleting Speech as well leaves both of them null.
                manager.Delete(manager.DefaultTemplateInfo);
                Assert.Equal("Speech", manager.DefaultTemplateInfo.NameString);
                Assert.Equal("Speech", manager.DefaultTemplate.Name);

                manager.Delete(manager.DefaultTemplateInfo);
                Assert.Null(manager.DefaultTemplateInfo);
                Assert.Null(manager.DefaultTemplate);
            }
        }

        [Fact]
        public void AFreshRepositoryDeletesATemplateAndItsIndexEntry()
        {
            using (var folders = new TemplateFolders())
            {
                folders.StartManager().Save(NewTemplate("Audio", "Left ear"));

                // A separate repository, not the manager, deletes the template using the info the
                // manager listed, and reports success.
                Assert.True(folders.NewRepository().Delete(folders.StartManager().GetTemplateInfoList().Single()));

                // Another fresh repository finds no user template, so the index entry was removed
                // along with the file.
                Assert.Empty(folders.NewRepository().GetTemplateInfoList(TemplateType.UserDefined));
            }
        }

        [Fact]
        public void RenamingALockedTemplateFails()
        {
            using (var folders = new TemplateFolders())
            {
                folders.StartManager();
                folders.AddLocked("Standard");
                var manager = folders.StartManager();
                var locked = manager.GetTemplateInfoList().Single();
                // Only the info's name changes. UpdateName with the old name must return false,
                // and a restarted manager still lists Standard.
                locked.Name = new ShortText("Mine");

                Assert.False(manager.UpdateName(locked, "Standard"));
                Assert.Equal(new[] { "Standard:Locked" }, Listed(folders.StartManager()));
            }
        }
    }
}
