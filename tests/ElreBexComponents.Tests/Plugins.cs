using System;
using System.ComponentModel.Composition.Hosting;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using Xunit;

namespace ElreBexComponents.Tests
{
    /// <summary>
    /// The plug-ins as the report manager meets them: a MEF catalog of the *Components.dll files
    /// beside the program, and its object factory (the option and test-information types it
    /// registers itself, then the factories the plug-ins export).
    /// </summary>
    internal static class Plugins
    {
        public static readonly CompositionContainer Container =
            new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "*Components.dll"));

        private static readonly ObjectFactory Factory = CreateFactory();

        /// <summary>Writes the block as a template saves it and reads it back from the written XML.</summary>
        public static T SavedAndLoaded<T>(T component) where T : IReportComponent
        {
            var serializer = new XmlSerializer();
            component.Serialize(serializer);
            var source = new ObjectSource(new XmlDeserializer(XElement.Parse(serializer.XElement.ToString())), Factory);
            Assert.True(Factory.Deserialize(source, out IReportComponent loaded));
            return Assert.IsType<T>(loaded);
        }

        private static ObjectFactory CreateFactory()
        {
            var factory = new ObjectFactory();
            factory.Add("Option", source => new Option(source));
            factory.Add("OrderedOption", source => new OrderedOption(source));
            factory.Add("TestInformationConfiguration", source => new TestInformationConfiguration(source));
            factory.Add("TestInformationOptions", source => new TestInformationOptions(source));
            foreach (var pluginFactory in Container.GetExportedValues<IObjectFactory>())
            {
                factory.Add(pluginFactory);
            }

            return factory;
        }
    }
}
