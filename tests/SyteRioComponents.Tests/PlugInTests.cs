using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.SyteRio;
using Xunit;

namespace SyteRioComponents.Tests
{
    /// <summary>
    /// The plug-in as the report manager (IXTADORReporting) loads it: MEF over the "*Components.dll" files beside
    /// the program, and templates read back through the object factories it joins.
    /// </summary>
    public class PlugInTests
    {
        private static readonly CompositionContainer PlugIns =
            new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "*Components.dll"));

        [Fact]
        public void EveryBlockIsWrittenAndReadBackWithItsSettingsThroughThePlugInsObjectFactory()
        {
            var factory = new ObjectFactory();
            // What the report manager registers beside the plug-ins' factories.
            factory.Add("TestInformationConfiguration", source => new TestInformationConfiguration(source));
            factory.Add("TestInformationOptions", source => new TestInformationOptions(source));
            factory.Add(CoreObjectFactory.Instance);
            factory.Add(PlugIns.GetExportedValues<IObjectFactory>().Single());

            foreach (var type in PlugIns.GetExportedValues<IReportComponentType>())
            {
                var component = type.CreateReportComponent();
                var configuration = component.GetType().GetProperty("Configuration").GetValue(component);
                configuration.GetType().GetProperties().FirstOrDefault(p => p.PropertyType == typeof(Ear) && p.CanWrite)?.SetValue(configuration, Ear.Left);
                var written = XElement.Parse(SerializableUtil.Serialize((ISerializable)component));

                IReportComponent read;
                using (var source = new ObjectSource(new XmlDeserializer(written), factory))
                {
                    Assert.True(factory.Deserialize(source, out read), type.Name);
                }

                Assert.IsType(component.GetType(), read);
                Assert.Equal(Settings(written), Settings(XElement.Parse(SerializableUtil.Serialize((ISerializable)read))));
            }
        }

        /// <summary>
        /// A block holds the type that made it, and a copy through that type (as a template copies its blocks) is
        /// of the same kind.
        /// </summary>
        [Fact]
        public void EveryBlockIsCopiedAsItsOwnKindThroughItsType()
        {
            foreach (var type in PlugIns.GetExportedValues<IReportComponentType>())
            {
                var component = type.CreateReportComponent();

                Assert.IsType(type.GetType(), component.ReportComponentType);
                Assert.IsType(component.GetType(), component.ReportComponentType.CopyReportComponent(component));
            }
        }

        /// <summary>
        /// Every element and attribute written, but two that are worked out again on reading (RalvoVex's
        /// and IXTADORCoreReporting's rules): the wide-band report sub-test, and the test information's ordered
        /// options, which then always list the reliability.
        /// </summary>
        private static string Settings(XElement written)
        {
            return string.Join("\n", written.DescendantsAndSelf().Where(e => e.Name != "OrderedOption")
                .Select(e => e.Name + " " + string.Join(" ", e.Attributes().Where(a => a.Name != "ReportSubTestType"))));
        }
    }
}
