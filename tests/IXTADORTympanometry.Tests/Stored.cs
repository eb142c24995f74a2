using System.Xml.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Xunit;

namespace IXTADORTympanometry.Tests
{
    /// <summary>
    /// Writes a test as the suite stores it (its XML element) and rebuilds it through an object
    /// factory, by default the tympanometry one.
    /// </summary>
    internal static class Stored
    {
        /// <summary>
        /// The suite's object factory (RalvoVex's) joins the tympanometry factory with the names under
        /// which a multi-Hz test holds its parts and the delta lines; this one does the same.
        /// </summary>
        public static readonly IObjectFactory SuiteFactory = CreateSuiteFactory();

        private static IObjectFactory CreateSuiteFactory()
        {
            var factory = new ObjectFactory();
            factory.Add("StandardTympanometry", source => new MultiHzStandardTympanometry(source));
            factory.Add("Delta", source => new MultiHzDelta(source));
            factory.Add("MultiHzDeltaLine", source => new MultiHzDeltaLine(source));
            factory.Add("ResonanceTympanometry", source => new MultiHzResonanceTympanometry(source));
            factory.Add("MultiHzLiveTympanometry", source => new MultiHzRawTympanometry(source));
            factory.Add(TympanometryObjectFactory.Instance);
            return factory;
        }

        public static XElement Write(ISerializable value)
        {
            return XElement.Parse(SerializableUtil.Serialize(value));
        }

        public static T Read<T>(XElement stored, IObjectFactory factory = null)
        {
            factory = factory ?? TympanometryObjectFactory.Instance;
            using (var source = new ObjectSource(new XmlDeserializer(stored), factory))
            {
                Assert.True(factory.Deserialize(source, out object read), "the factory could not rebuild " + stored.Name);
                return Assert.IsAssignableFrom<T>(read);
            }
        }

        public static T ReadBack<T>(ISerializable value, IObjectFactory factory = null)
        {
            return Read<T>(Write(value), factory);
        }
    }
}
