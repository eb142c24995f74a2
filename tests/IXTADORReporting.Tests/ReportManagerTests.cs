using System.IO;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.BrisaLor;
using ValbeLia.BrisaLor.Services;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using Xunit;

namespace IXTADORReporting.Tests
{
    public class ReportManagerTests
    {
        private static Template NewTemplate(string name)
        {
            var template = new Template { Name = name };
            template.AddPage();
            template.Configuration.MarginSettings.LeftMargin = 1.5;
            return template;
        }

        [Fact]
        public void TheSuitesCatalogFindsTheReportManager()
        {
            using (var host = new ReportingHost())
            {
                Assert.IsType<ReportManager>(host.ReportManager);
            }
        }

        [Fact]
        public void ATemplateIsSavedListedReadBackAndDeletedThroughTheTemplateService()
        {
            using (var host = new ReportingHost())
            {
                var service = (TemplateService)host.Start().TemplateService;

                Assert.True(service.SaveTemplate(NewTemplate("Audio")));

                var info = service.GetTemplateInfoList().Single();
                Assert.Equal("Audio", info.NameString);
                Assert.True(File.Exists(Path.Combine(host.TemplateRepositoryDirectoryPath, "Audio.xml")));
                var loaded = (Template)service.GetTemplateFromInfo(info);
                Assert.Equal(2, loaded.Pages.Count);
                Assert.Equal(1.5, loaded.Configuration.MarginSettings.LeftMargin);

                service.DeleteTemplate(new TemplateBrowseViewModel(info, service));

                Assert.Empty(service.GetTemplateInfoList());
                Assert.False(File.Exists(Path.Combine(host.TemplateRepositoryDirectoryPath, "Audio.xml")));
            }
        }

        [Fact]
        public void TheReportBuilderFactoryRebuildsASavedTemplate()
        {
            using (var host = new ReportingHost())
            {
                host.Start();
                var xml = SerializableUtil.Serialize(NewTemplate("Speech"));

                using (var source = new ObjectSource(new XmlDeserializer(XElement.Parse(xml)), ReportBuilderObjectFactory.Instance))
                {
                    Assert.True(ReportBuilderObjectFactory.Instance.Deserialize(source, out Template rebuilt));
                    Assert.Equal("Speech", rebuilt.Name);
                    Assert.Equal(2, rebuilt.Pages.Count);
                    Assert.Equal(1.5, rebuilt.Configuration.MarginSettings.LeftMargin);
                }
            }
        }
    }
}
