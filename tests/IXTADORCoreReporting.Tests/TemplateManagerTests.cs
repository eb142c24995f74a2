using System.IO;
using System.Linq;
using System.Windows;
using TestSupport;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Model;
using Xunit;

namespace IXTADORCoreReporting.Tests
{
    public class TemplateManagerTests
    {
        static TemplateManagerTests() => MonoWpfEnums.Register();

        private static Template NewTemplate(string name, string note)
        {
            var template = new Template { Name = name };
            var page = template.AddPage();
            page.AddComponent(NoteComponentType.Instance, template.Configuration, new Point(40, 60));
            ((NoteComponent)page.TemplateComponents.Single().ReportComponent).Text = note;
            return template;
        }

        [Fact]
        public void TemplateWithPagesAndComponentsIsSavedToTheUserFolderAndLoadsBack()
        {
            using (var folders = new TemplateFolders())
            {
                var manager = folders.StartManager();
                Assert.True(manager.Save(NewTemplate("Audio", "Hello")));

                Assert.True(File.Exists(Path.Combine(folders.TemplateRepositoryDirectoryPath, "Audio.xml")));
                var info = folders.StartManager().GetTemplateInfoList().Single();
                Assert.Equal("Audio", info.NameString);
                Assert.Equal(TemplateType.UserDefined, info.Type);
                Assert.Equal(2, info.PageCount);

                var loaded = (Template)manager.GetTemplateFromInfo(info);
                Assert.Equal(2, loaded.Pages.Count);
                var component = loaded.Pages[1].TemplateComponents.Single();
                Assert.Equal(new Point(40, 60), component.Position);
                Assert.Equal(new[] { 200.0, 80.0 }, new[] { component.Width, component.Height });
                Assert.Equal("Hello", ((NoteComponent)component.ReportComponent).Text);
                Assert.Same(NoteComponentType.Instance, component.ReportComponent.ReportComponentType);
            }
        }
    }
}
