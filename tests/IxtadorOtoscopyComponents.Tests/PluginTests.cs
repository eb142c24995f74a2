/*
 * Checks that the otoscopy report components survive a round trip through XML as the reporting
 * host performs it. LoadPlugins finds the plug-in assemblies by MEF in the folder of the assembly
 * holding OtoscopyComponent. ReadBack serializes a component and reads it back through one
 * ObjectFactory. That factory joins the core factory, two named test information registrations and
 * every IObjectFactory the plug-ins export. Each test moves one option away from its default and
 * checks that it comes back, along with an option left alone.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TestSupport;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorOtoscopy.Domain.Model;
using ValbeLia.IxtadorOtoscopy.Model.Components;
using ValbeLia.IxtadorOtoscopy.Models.Components;
using Xunit;

namespace IxtadorOtoscopyComponents.Tests
{
    /// <summary>
    /// The plug-in as the reporting host loads it: by MEF from the "*Components.dll" files of the
    /// program's folder, its object factory joined with the host's own registrations.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// Runs once before the class's first test, so the registration precedes building and
        /// reading components.
        /// </summary>
        static PluginTests() => MonoWpfTypes.Register();

        private static CompositionContainer LoadPlugins()
        {
            // The folder is that of the built assembly, so the catalog sees whichever Components
            // assemblies sit beside it in the output.
            var folder = Path.GetDirectoryName(typeof(OtoscopyComponent).Assembly.Location);
            return new CompositionContainer(new DirectoryCatalog(folder, "*Components.dll"));
        }

        private static T ReadBack<T>(ISerializable component)
        {
            var factory = new ObjectFactory();
            // The core factory goes in first, then the two test information types keyed by name,
            // then every plug-in factory, so the read can resolve both core and plug-in type
            // names.
            factory.Add(CoreObjectFactory.Instance);
            factory.Add("TestInformationConfiguration", source => new TestInformationConfiguration(source));
            factory.Add("TestInformationOptions", source => new TestInformationOptions(source));
            foreach (var pluginFactory in LoadPlugins().GetExportedValues<IObjectFactory>())
            {
                factory.Add(pluginFactory);
            }
            // The component is written to an XML string, parsed into an XElement and read through
            // the deserializer; the using disposes the ObjectSource once the object is read.
            using (var source = new ObjectSource(new XmlDeserializer(XElement.Parse(SerializableUtil.Serialize(component))), factory))
            {
                // Deserialize reports success as a bool and hands the object out, so a failed read
                // shows as a failed assertion rather than a later null.
                Assert.True(factory.Deserialize(source, out T read));
                return read;
            }
        }

        [Fact]
        public void OtoscopyComponentIsReadBackWithItsEarImageTypeAndOptions()
        {
            var component = new OtoscopyComponent();
            component.Configuration.Layout = Ear.Left;
            component.Configuration.ImageType = ImageType.OuterEar2;
            // Comments is turned off while DateTime keeps its value, so the read-back can show one
            // changed option and one untouched one.
            component.Configuration.OtoscopyGraphOptions.Comments.IsSelected = false;

            var read = ReadBack<OtoscopyComponent>(component);

            Assert.Same(OtoscopyComponentType.Instance, read.ReportComponentType);
            Assert.Same(Ear.Left, read.Configuration.Layout);
            Assert.Same(ImageType.OuterEar2, read.Configuration.ImageType);
            Assert.False(read.Configuration.OtoscopyGraphOptions.Comments.IsSelected);
            Assert.True(read.Configuration.OtoscopyGraphOptions.DateTime.IsSelected);
            // A freshly read component must not count as changed, or the host would treat a loaded
            // report as edited.
            Assert.False(read.IsChanged());
        }

        [Fact]
        public void TestInformationComponentIsReadBackWithItsOptions()
        {
            var component = new OtoscopyTestInformationComponent();
            component.Configuration.TestInformationOptions.Examiner.IsSelected = false;

            var read = ReadBack<OtoscopyTestInformationComponent>(component);

            Assert.Same(OtoscopyTestInformationComponentType.Instance, read.ReportComponentType);
            // The test never sets IsFromOtoscopy, so its true value comes from the component
            // itself and must survive the trip.
            Assert.True(read.Configuration.IsFromOtoscopy);
            Assert.False(read.Configuration.TestInformationOptions.Examiner.IsSelected);
            Assert.True(read.Configuration.TestInformationOptions.Location.IsSelected);
        }
    }
}
