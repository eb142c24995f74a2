/*
 * Checks that serialized core data survives reading back. A newer data version must be refused
 * with the standard newer-data message, a custom serializable value must come back as its own type
 * with every field, and a norm point must read back the same under another culture. Source parses
 * the serializer's text again and reads it with the core factory.
 */
using TestSupport;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using Xunit;

namespace IXTADORCore.Tests
{
    public class SerializationTests
    {
        static SerializationTests() => MonoWpfTypes.Register();

        private static ObjectSource Source(XmlSerializer serializer) =>
            new ObjectSource(new XmlDeserializer(XElement.Parse(serializer.XElement.ToString())), CoreObjectFactory.Instance);

        [Fact]
        public void NewerDataVersionIsRefusedWithTheNewerDataMessage()
        {
            var serializer = new XmlSerializer();
            new WideBandNormDataPoint(1000, 1, 2, 3, 4).Serialize(serializer);
            // A version of 9.9 on the element makes the reader refuse it.
            serializer.XElement.SetAttributeValue(SerializableUtil.VersionMoniker, "9.9");

            var exception = Assert.Throws<FrameworkException>(() => new WideBandNormDataPoint(Source(serializer)));

            // The message must be exactly NewerDataPhrase formatted with the moniker, not just
            // contain a phrase.
            Assert.Equal(string.Format(SerializableUtil.NewerDataPhrase, WideBandNormDataPoint.Moniker), exception.Message);
            Assert.Contains("newer version", exception.Message);
        }

        [Fact]
        public void CustomSerializablePropertyIsRebuiltFromItsTypedWrapper()
        {
            var margins = new MarginSettings { LeftMargin = 1.5, TopMargin = 2, RightMargin = 3, BottomMargin = 4.25 };
            var serializer = new XmlSerializer("Report");
            serializer.WriteValue("Margins", margins);

            // ChooseSerializable must return true and rebuild MarginSettings with all four
            // fractional margins.
            Assert.True(Source(serializer).ChooseSerializable("Margins", out MarginSettings read));

            Assert.Equal(new[] { 1.5, 2, 3, 4.25 }, new[] { read.LeftMargin, read.TopMargin, read.RightMargin, read.BottomMargin });
        }

        [Fact]
        public void ANormPointReadsBackTheSameWhateverTheCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // This culture writes decimals with a comma, so a value like 1234.5 only reads back if
            // writing and reading ignore the thread culture. The finally block restores the old
            // culture for the tests that follow.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var point = new WideBandNormDataPoint { Frequency = 1000, P1 = 1234.5, P2 = 0.25 };
                var serializer = new XmlSerializer();
                point.Serialize(serializer);

                var read = new WideBandNormDataPoint(Source(serializer));

                Assert.Equal(new[] { 1234.5, 0.25 }, new[] { read.P1, read.P2 });
                Assert.Equal(1000, read.Frequency);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
