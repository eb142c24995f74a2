/*
 * Drives the reporting side with the component plug-ins loaded. It covers the component factory's
 * list of types, and saving, listing, reading and deleting templates through a ReportingHost's
 * template service. It also covers saving a component's edited configuration and rebuilding a
 * serialized template with the report builder's factory. NewTemplate gives each template a second
 * page with a plug-in Text block and a left margin of 1.5. Text reads that block's text back, so
 * each round trip checks one page setting and one component value.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Ixtador.Wpf.Model;
using ValbeLia.BrisaLor;
using ValbeLia.BrisaLor.Services;
using ValbeLia.ElreBex.Model.Components;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.SyriTra.Model.Components;
using Xunit;

namespace IXTADORReporting.Tests
{
    public class ReportManagerTests
    {
        /// <summary>A template with a second page holding a plug-in's text block.</summary>
        private static Template NewTemplate(string name)
        {
            var template = new Template { Name = name };
            var page = template.AddPage();
            // 1.5 is an exact binary fraction, so the margin compares exactly after reading.
            template.Configuration.MarginSettings.LeftMargin = 1.5;
            // Single fails if no plug-in, or more than one, offers a type named Text.
            var textType = ComponentFactory.Instance.ComponentTypes.Single(type => type.Name == "Text");
            page.AddComponent(textType, template.Configuration, new Point(40, 60));
            ((TextComponent)page.TemplateComponents.Single().ReportComponent).Configuration.Text = "Normal hearing";
            return template;
        }

        private static string Text(Template template) =>
            ((TextComponent)template.Pages[1].TemplateComponents.Single().ReportComponent).Configuration.Text;

        [Fact]
        public void TheComponentFactoryListsTheTypesOfEveryPluginByCategoryAndLabel()
        {
            var types = ComponentFactory.Instance.ComponentTypes.ToList();

            // Every assembly beside the tests whose name ends in Components.dll counts as a
            // plug-in. Each must contribute at least one type, and no type may come from any other
            // assembly.
            var plugins = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*Components.dll").Select(Path.GetFileNameWithoutExtension);
            Assert.Equal(plugins.OrderBy(name => name), types.Select(type => type.GetType().Assembly.GetName().Name).Distinct().OrderBy(name => name));
            // The factory's own list must already be ordered by category DisplayOrder, then Label;
            // OrderBy and ThenBy are stable, so fully equal keys keep their place.
            Assert.Equal(types.OrderBy(type => type.Category.DisplayOrder).ThenBy(type => type.Label), types);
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
                // Read back through the reporting object factory with the plug-ins' factories.
                var loaded = (Template)service.GetTemplateFromInfo(info);
                Assert.Equal(2, loaded.Pages.Count);
                Assert.Equal(1.5, loaded.Configuration.MarginSettings.LeftMargin);
                Assert.Equal("Normal hearing", Text(loaded));

                service.DeleteTemplate(new TemplateBrowseViewModel(info, service));

                // After the delete, both the list entry and the user file are gone.
                Assert.Empty(service.GetTemplateInfoList());
                Assert.False(File.Exists(Path.Combine(host.TemplateRepositoryDirectoryPath, "Audio.xml")));
            }
        }

        [Fact]
        public void AChoiceChangedInAComponentsConfigurationIsSavedIntoIt()
        {
            using (var host = new ReportingHost())
            {
                var service = (TemplateService)host.Start().TemplateService;
                var template = new Template { Name = "Table" };
                var tableType = ComponentFactory.Instance.ComponentTypes.Single(type => type.Name == "AudiogramTable");
                template.AddPage().AddComponent(tableType, template.Configuration, new Point(40, 60));
                var table = (AudiogramTableComponent)template.Pages[1].TemplateComponents.Single().ReportComponent;

                // The view model the editor's component dialog shows under the component's own settings.
                var viewModel = (ComponentConfigurationViewModel)table.CreateReportComponentConfigurationViewModel();
                var layout = viewModel.ConfigurationItems.OfType<EnumerationItemViewModel<Ear>>().Single();
                var transducer = viewModel.ConfigurationItems.OfType<ListItemViewModel<TransducerTypes>>().Single();
                // Right is listed first and is the starting value.
                Assert.Equal(new[] { Ear.Right, Ear.Left }, layout.Item.ValueChoices);
                Assert.Equal(Ear.Right, layout.Item.Value);
                // Nothing counts as changed until a value is set; after both edits IsChanged turns
                // true.
                Assert.False(viewModel.IsChanged());

                layout.Item.Value = Ear.Left;
                transducer.Item.Value = TransducerTypes.Speakers;
                Assert.True(viewModel.IsChanged());
                // SaveChanges writes the edited values into the component's own configuration.
                viewModel.SaveChanges();

                // Assert.Same: the ear and transducer values are compared as shared instances.
                Assert.Same(Ear.Left, table.Configuration.Layout);
                Assert.Same(TransducerTypes.Speakers, table.Configuration.TransducerType);

                // An Ambient Noise block's option is read back from the saved template, not defaulted.
                var ambientType = ComponentFactory.Instance.ComponentTypes.OfType<AmbientComponentType>().Single();
                template.Pages[1].AddComponent(ambientType, template.Configuration, new Point(40, 300));
                ((AmbientNoiseComponent)template.Pages[1].TemplateComponents.Last().ReportComponent).Configuration.AmbientTableOptions.ShowLimits.IsSelected = false;
                Assert.True(service.SaveTemplate(template));
                // Reopened through the service, so the option's value comes from the saved file.
                var reopened = (Template)service.GetTemplateFromInfo(service.GetTemplateInfoList().Single());
                var ambient = reopened.Pages[1].TemplateComponents.Select(component => component.ReportComponent).OfType<AmbientNoiseComponent>().Single();
                Assert.False(ambient.Configuration.AmbientTableOptions.ShowLimits.IsSelected);
            }
        }

        [Fact]
        public void TheReportBuilderFactoryRebuildsASavedTemplate()
        {
            using (var host = new ReportingHost())
            {
                host.Start();
                var xml = SerializableUtil.Serialize(NewTemplate("Speech"));

                // The template, its pages and settings; the blocks' own types are the plug-ins'.
                using (var source = new ObjectSource(new XmlDeserializer(XElement.Parse(xml)), ReportBuilderObjectFactory.Instance))
                {
                    // Only the template's name, page count and margin are checked; the blocks
                    // inside depend on the plug-ins' own types.
                    Assert.True(ReportBuilderObjectFactory.Instance.Deserialize(source, out Template rebuilt));
                    Assert.Equal("Speech", rebuilt.Name);
                    Assert.Equal(2, rebuilt.Pages.Count);
                    Assert.Equal(1.5, rebuilt.Configuration.MarginSettings.LeftMargin);
                }
            }
        }
    }
}
